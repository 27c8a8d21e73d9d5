using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationGroups;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.PQZxml;
using UpdateApplicationModified;
using Xunit;

namespace FENROBEX.Updater.Tests
{
    /// <summary>
    /// The updater's job as `update &lt;installPath&gt;` starts it: App sets MainViewModel's switches, MainWindow calls Init, which
    /// finds what needs updating and runs the update. Under Mono the roaming AppData folder follows XDG_CONFIG_HOME; the
    /// service is not found here (no WMI), so the client alone is updated.
    /// </summary>
    public class UpdateTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
            Directory.Delete(_root, true);
        }

        [Fact]
        public void UpdateCopiesTheEmbeddedFilesIntoTheClientAndMergesTheUsersUnitConfigurationAndParameters()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _root);
            string data = Path.Combine(_root, "FENROBEX");
            string install = Path.Combine(data, "FENROBEX Sapphire");
            Directory.CreateDirectory(Path.Combine(data, "AddOns"));
            Directory.CreateDirectory(install);
            File.WriteAllText(Path.Combine(install, "FENROBEX.Client.exe"), "");
            // the installed Sapphire 1.0.5.22 without an update number
            var server = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("FENROBEX.Server") { Version = new Version(1, 0, 5, 22) }, AssemblyBuilderAccess.Save, install);
            server.DefineDynamicModule("FENROBEX.Server.dll", "FENROBEX.Server.dll");
            server.Save("FENROBEX.Server.dll");
            string unitsConfiguration = Path.Combine(data, "Configurations", "UnitsConfiguration", "G5.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(unitsConfiguration));
            using (FileStream file = File.Create(unitsConfiguration))
            {
                var mine = new ConfigurationOfUnit(new ConfigurationParameterAndValue(new CustomConfiguration("MY_SETTING", FENROBEXType.BOOL)), false, true, "General", false, "", -1);
                PQZxmlWriter.WriteUnitConfigurations(new List<ConfigurationOfUnit> { mine }, file);
            }
            // the user fetches STD_V every 60 s; the update ships it with 5 s and adds STD_NEW
            string unitParameters = Path.Combine(data, "Configurations", "UnitParameters", "G5.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(unitParameters));
            File.WriteAllText(unitParameters, "<Parameters><Item><ParamName>STD_V</ParamName><Quantity>0</Quantity><Interval>10MIN</Interval><SupportChannelTypeEnum>Voltage</SupportChannelTypeEnum>" +
                "<SupportInstant>NotSupported</SupportInstant><FetchDataMethodFlag>NO_FETCH_AND_CALC</FetchDataMethodFlag><SupportFetchingMethodFlag>NONE</SupportFetchingMethodFlag>" +
                "<FetchingPeriod>60</FetchingPeriod><Resolution2>False</Resolution2><Resolution3>False</Resolution3></Item></Parameters>");

            MainViewModel.StartUpdateAutomaticly = true;
            MainViewModel.InstallationPath = install;
            MainViewModel.DoCloseAfterFinish = false;
            var viewModel = new MainViewModel();
            var finished = new ManualResetEventSlim();
            // the update's last step offers to close
            viewModel.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(MainViewModel.RunButtonCaption)) finished.Set(); };
            viewModel.Init();

            Assert.True(finished.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(StatusEnum.Finished, viewModel.Status);
            Assert.Equal(File.ReadAllBytes(Path.Combine(install, "TelroLor.dll")), File.ReadAllBytes(typeof(TelroLor.PQZDateTime).Assembly.Location));
            Assert.True(File.Exists(Path.Combine(install, "FENROBEX.PQZ_XML.dll")));
            Assert.True(File.Exists(Path.Combine(install, "FENROBEX.Client.exe.config")));
            Assert.True(File.Exists(Path.Combine(data, "AddOns", "Tasks", "ExportComtrade", "FENROBEX.Tasks.ExportComtradeTask.dll")));
            Assert.True(File.Exists(Path.Combine(data, "AddOnsUI", "Tasks", "ExportComtrade", "FENROBEX.Tasks.ExportComtradeMessages.dll")));
            using (FileStream file = File.OpenRead(unitsConfiguration))
            {
                Assert.Equal(new[] { "MY_SETTING", "PUSH_FILES_ENABLE" }, PQZxmlReader.BuildUnitConfiguration(file, out string error).Select(u => u.configurationAndValue.ConfigurationParameter.ParameterCode));
            }
            var merged = ParameterOfUnitUtils.ReadParameterOfUnits(File.ReadAllText(unitParameters));
            Assert.Equal(new[] { "STD_V", "STD_NEW" }, merged.Select(p => p.ParameterName));
            Assert.Equal(60, merged[0].FetchPeriod);
            Assert.Contains("<UpdateNumber>1.0</UpdateNumber>", File.ReadAllText(Path.Combine(data, "FENROBEXLocal.config")));
        }
    }
}
