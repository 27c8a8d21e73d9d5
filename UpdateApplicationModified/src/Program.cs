using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;

namespace UpdateApplicationModified
{
    /// <summary>
    /// Starts App as the generated WPF entry point does. Where WPF is missing (Mono), App cannot load; the
    /// `version` command is then answered here the way App.OnStartup answers it.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                RunApplication();
            }
            catch (FileNotFoundException) when (args.Length > 0 && args[0].ToLower() == "version")
            {
                var version = ((UpdateNumberAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(UpdateNumberAttribute), false)[0]).Version();
                Console.WriteLine(Utils.ConvertUpdateVersionToString(version));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunApplication()
        {
            var app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
