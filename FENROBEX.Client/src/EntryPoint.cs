using FENROBEX.CommonUI.Utils;
using System;

namespace FENROBEX.Client
{
    /// <summary>
    /// Creates new instance of <see cref="SingleInstanceManager"/>.
    /// </summary>
    public class EntryPoint
    {
        /// <summary>
        /// The main entry of the application.
        /// </summary>
        /// <param name="args">
        /// The list of arguments.
        /// </param>
        [STAThread]
        public static void Main(string[] args)
        {
            // Every launch goes through the single-instance manager, so a second launch hands its
            // command line to the first process instead of starting a new one.
            SingleInstanceManager manager = new SingleInstanceManager();
            manager.Run(args);
        }
    }
}
