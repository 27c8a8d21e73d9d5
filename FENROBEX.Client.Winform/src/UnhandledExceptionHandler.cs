// Written from its caller (Program.Main keeps one for the whole run; the original file is not in the sources):
// reports exceptions that nothing else catches, on the UI thread and on other threads, to the client's log
// and to the user.
using System;
using System.Threading;
using System.Windows.Forms;

using FENROBEX.Logger;

namespace FENROBEX.Client.Winform
{
    public class UnhandledExceptionHandler
    {
        public UnhandledExceptionHandler()
        {
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Report(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Report(e.ExceptionObject as Exception);
        }

        private void Report(Exception ex)
        {
            if (ex == null) return;

            Globals.Log.Report(LogType.Error, "Unhandled exception", ex, "system");
            MessageBox.Show(null, ex.Message, "PQSCADA Management", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
