using System;
using System.Windows.Forms;

namespace FENROBEX.PQZIP.Viewer
{
    /// <summary>
    /// Written for the build (the part came without its start): opens the main form; a folder given
    /// as the first argument is scanned at once.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain(args.Length > 0 ? args[0] : null));
        }
    }
}
