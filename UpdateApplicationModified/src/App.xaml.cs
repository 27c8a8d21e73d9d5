/*
 * Reads the command-line arguments when the WPF application starts and stores them in static
 * settings on MainViewModel before the window appears. The first argument picks the mode:
 * "version" prints the assembly's update number to the launching console, and "update" turns on
 * automatic updating. The second argument is the installation path, with its surrounding quotes
 * removed. An optional boolean after the path sets whether the application closes when it
 * finishes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;

namespace UpdateApplicationModified
{
    /// <summary>
    /// Interakční logika pro App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Reset first, so the update only starts automatically when the mode argument is
            // "update".
            MainViewModel.StartUpdateAutomaticly = false;
            var args = e.Args;
            if (args != null && args.Count() > 0)
            {
                var mode = args[0];
                // Attaching to the parent process's console lets Console.WriteLine output reach
                // the shell that started this GUI program.
                App.AttachConsole(ATTACH_PARENT_PROCESS);
                if (args.Count() > 0 && args[0].ToLower() == "version")
                {
                    var promise = ((UpdateNumberAttribute) Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(UpdateNumberAttribute), false)[0]).Version();
                    var text = Utils.ConvertUpdateVersionToString(promise);
                    App.AttachConsole(ATTACH_PARENT_PROCESS);
                    Console.WriteLine(text);
                    Application.Current.Shutdown();
                }
                // Writes the second argument, or an empty string, to the Application event log as
                // an Error entry with event id 3000 and category 1.
                EventLog.WriteEntry("Application", "args " + (args.Count() > 1 ? args[1] : String.Empty), EventLogEntryType.Error, 3000, 1);
                if (mode.ToLower() == "update")
                {
                    MainViewModel.StartUpdateAutomaticly = true;
                }
                if (args.Count() > 1)
                {
                    MainViewModel.InstallationPath = CleanPath(args[1]);
                }
                if (args.Count() > 2)
                {
                    bool noClose;
                    var parseResult = Boolean.TryParse(args[2], out noClose);
                    // A non-boolean third argument is treated as part of a path that contains
                    // spaces. The arguments from args[1] onward are joined with spaces, and a
                    // boolean in the last position is kept out of the path. For example, update,
                    // C:\Program, Files\App, true gives the path "C:\Program Files\App" and a
                    // close flag of true.
                    if (!parseResult)
                    {
                        noClose = false;
                        var builder = new StringBuilder(args[1]);
                        for (int i = 2; i < args.Length; i++)
                        {
                            if (Boolean.TryParse(args[i], out noClose))
                            {
                                if (i == args.Length - 1)
                                    break;
                            }
                            builder.Append(" ");
                            builder.Append(args[i]);
                        }
                        MainViewModel.InstallationPath = CleanPath(builder.ToString());
                    }
                    MainViewModel.DoCloseAfterFinish = noClose;
                }
                else
                {
                    MainViewModel.DoCloseAfterFinish = false;
                }
            }
            base.OnStartup(e);
        }

        /// <summary>
        /// Removes at most one leading and one trailing double quote, each checked separately. A
        /// null or empty path returns an empty string.
        /// </summary>
        private string CleanPath(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return String.Empty;
            }
            if (path[0] == '"')
            {
                path = path.Substring(1);
            }
            if (path[path.Length-1] == '"')
            {
                path = path.Substring(0, path.Length - 1);
            }
            return path;
        }

        private const int ATTACH_PARENT_PROCESS = -1;

        [DllImport("kernel32.dll")]
        static extern bool AttachConsole(int dwProcessId);
    }
}
