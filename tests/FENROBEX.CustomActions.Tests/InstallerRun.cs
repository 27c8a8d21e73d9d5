using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

// Every test changes the process's AppData folder and the machine-wide FENROBEX folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENROBEX.CustomActions.Tests
{
    /// <summary>
    /// The folders of one installer run, made under a temporary folder: the setup folder (AI_SETUPEXEPATH),
    /// APPDIR, and the user's roaming AppData (XDG_CONFIG_HOME under Mono). The machine-wide data folder is
    /// fixed by Mono at /usr/share: a FENROBEX folder already there is moved aside and put back after.
    /// </summary>
    public abstract class InstallerRun : IDisposable
    {
        protected static readonly string ServiceData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "FENROBEX");
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "fenrobex-ca-" + Guid.NewGuid().ToString("N"));
        protected readonly Session Session = new Session();
        private readonly string savedServiceData;

        protected string SetupDir => Path.Combine(Root, "setup");
        protected string MainDir => Path.Combine(Root, "app", "FENROBEX Sapphire");
        protected string UserData => Path.Combine(Root, "appdata", "FENROBEX");

        protected InstallerRun()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
            if (Directory.Exists(ServiceData))
            {
                savedServiceData = ServiceData + "-saved-" + Guid.NewGuid().ToString("N");
                Directory.Move(ServiceData, savedServiceData);
            }
            Directory.CreateDirectory(SetupDir);
            Session["AI_SETUPEXEPATH"] = Path.Combine(SetupDir, "setup.exe");
            Session["APPDIR"] = Path.Combine(Root, "app");
            Session["AppDataFolder"] = Path.Combine(Root, "appdata");
            Session["MsiLogFileLocation"] = Path.Combine(Root, "install.log");
        }

        public void Dispose()
        {
            if (Directory.Exists(ServiceData))
            {
                Directory.Delete(ServiceData, true);
            }
            if (savedServiceData != null)
            {
                Directory.Move(savedServiceData, ServiceData);
            }
            Directory.Delete(Root, true);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        }

        protected static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        protected static string Read(string path) => File.Exists(path) ? File.ReadAllText(path) : null;

        /// <summary>FENROBEX.config (service) or FENROBEXLocal.config (client) of an installed version.</summary>
        protected static void WriteInstalledVersion(string configFile, string version) =>
            Write(configFile, "<Configuration><ServerVersion>" + version + "</ServerVersion></Configuration>");
    }
}
