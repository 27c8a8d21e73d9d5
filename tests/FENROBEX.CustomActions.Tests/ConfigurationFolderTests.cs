using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace FENROBEX.CustomActions.Tests
{
    /// <summary>
    /// The upgrade custom actions of the configuration folders. The service actions bring
    /// ProgramData\FENROBEX\folder up to the defaults beside the setup, the client actions bring the
    /// user's AppData\FENROBEX\folder up to the defaults under APPDIR.
    /// </summary>
    public class ConfigurationFolderTests : InstallerRun
    {
        public static TheoryData<string, Func<Session, ActionResult>> ServiceActions => new TheoryData<string, Func<Session, ActionResult>>
        {
            { "Configurations/Filters", UpgradeFiltersCustomActions.CustomActions.UpgradeServiceFilters },
            { "Configurations/UnitsConfiguration", UpgradeUnitConfigurationsCustomAction.CustomActions.UpgradeServiceUnitConfigurations },
            { "Events", UpgradeEventsCustomActions.CustomActions.UpgradeServiceEvents },
            { "Configurations/UnitParameters", UpgradeUnitParametersCustomAction.CustomActions.UpgradeServiceUnitParameters },
            { "Configurations/ProtocolMapping", UpgradeProtocolMappingCustomAction.CustomActions.UpgradeServiceProtocolMapping },
            { "Configurations/Labels", UpgradeLablesCustomActions.CustomActions.UpgradeServiceLables },
            { "Configurations/Tags", UpgradeTagsCustomActions.CustomActions.UpgradeServiceTags },
            { "Compliance", UpgradeComplianceCustomActions.CustomActions.UpgradeServiceCompliance },
            { "Configurations/Icons", UpgradeIconsCustomActions.CustomActions.UpgradeServiceIcons },
        };

        public static TheoryData<string, Func<Session, ActionResult>> ClientActions => new TheoryData<string, Func<Session, ActionResult>>
        {
            { "Configurations/Filters", UpgradeFiltersCustomActions.CustomActions.UpgradeClientFilters },
            { "Configurations/UnitsConfiguration", UpgradeUnitConfigurationsCustomAction.CustomActions.UpgradeClientUnitConfigurations },
            { "Events", UpgradeEventsCustomActions.CustomActions.UpgradeClientsEvents },
            { "Configurations/UnitParameters", UpgradeUnitParametersCustomAction.CustomActions.UpgradeClientUnitParameters },
            { "Configurations/ProtocolMapping", UpgradeProtocolMappingCustomAction.CustomActions.UpgradeClientProtocolMapping },
            { "Configurations/Labels", UpgradeLablesCustomActions.CustomActions.UpgradeClientLables },
            { "Configurations/Tags", UpgradeTagsCustomActions.CustomActions.UpgradeClientTags },
            { "Compliance", UpgradeComplianceCustomActions.CustomActions.UpgradeClientCompliance },
            { "Configurations/Icons", UpgradeIconsCustomActions.CustomActions.UpgradeClientIcons },
        };

        /// <summary>Folders whose upgrade keeps the user's files when the installed version is newer.</summary>
        public static TheoryData<string, Func<Session, ActionResult>, Func<Session, ActionResult>> KeepingActions => new TheoryData<string, Func<Session, ActionResult>, Func<Session, ActionResult>>
        {
            { "Configurations/Filters", UpgradeFiltersCustomActions.CustomActions.UpgradeServiceFilters, UpgradeFiltersCustomActions.CustomActions.UpgradeClientFilters },
            { "Events", UpgradeEventsCustomActions.CustomActions.UpgradeServiceEvents, UpgradeEventsCustomActions.CustomActions.UpgradeClientsEvents },
            { "Configurations/Tags", UpgradeTagsCustomActions.CustomActions.UpgradeServiceTags, UpgradeTagsCustomActions.CustomActions.UpgradeClientTags },
            { "Compliance", UpgradeComplianceCustomActions.CustomActions.UpgradeServiceCompliance, UpgradeComplianceCustomActions.CustomActions.UpgradeClientCompliance },
            { "Configurations/Icons", UpgradeIconsCustomActions.CustomActions.UpgradeServiceIcons, UpgradeIconsCustomActions.CustomActions.UpgradeClientIcons },
        };

        [Theory]
        [MemberData(nameof(ServiceActions))]
        public void ServiceFolderIsRebuiltFromTheDefaultsOnAFirstInstall(string folder, Func<Session, ActionResult> action)
        {
            Write(Path.Combine(SetupDir, "FENROBEX_Default_Files", folder, "a.xml"), "new");
            Write(Path.Combine(ServiceData, folder, "a.xml"), "old");
            Write(Path.Combine(ServiceData, folder, "stale.xml"), "old");

            Assert.Equal(ActionResult.Success, action(Session));
            Assert.Equal("new", Read(Path.Combine(ServiceData, folder, "a.xml")));
            Assert.False(File.Exists(Path.Combine(ServiceData, folder, "stale.xml")));
        }

        [Theory]
        [MemberData(nameof(ClientActions))]
        public void UserFolderIsRebuiltFromTheDefaultsWhenNoLocalVersionIsKnown(string folder, Func<Session, ActionResult> action)
        {
            Write(Path.Combine(MainDir, "FENROBEX_Default_Files", folder, "a.xml"), "new");
            Write(Path.Combine(UserData, folder, "a.xml"), "old");
            Write(Path.Combine(UserData, folder, "stale.xml"), "old");

            Assert.Equal(ActionResult.Success, action(Session));
            Assert.Equal("new", Read(Path.Combine(UserData, folder, "a.xml")));
            Assert.False(File.Exists(Path.Combine(UserData, folder, "stale.xml")));
        }

        [Theory]
        [MemberData(nameof(KeepingActions))]
        public void NewerInstalledVersionKeepsTheUsersFilesAndAddsTheMissingDefaults(string folder, Func<Session, ActionResult> service, Func<Session, ActionResult> client)
        {
            WriteInstalledVersion(Path.Combine(ServiceData, "FENROBEX.config"), "9.0.0.0");
            WriteInstalledVersion(Path.Combine(UserData, "FENROBEXLocal.config"), "9.0.0.0");
            foreach (string defaults in new[] { Path.Combine(SetupDir, "FENROBEX_Default_Files", folder), Path.Combine(MainDir, "FENROBEX_Default_Files", folder) })
            {
                Write(Path.Combine(defaults, "a.xml"), "new");
                Write(Path.Combine(defaults, "b.xml"), "new");
            }
            foreach (string data in new[] { Path.Combine(ServiceData, folder), Path.Combine(UserData, folder) })
            {
                Write(Path.Combine(data, "a.xml"), "user");
                Write(Path.Combine(data, "mine.xml"), "user");
            }

            Assert.Equal(ActionResult.Success, service(Session));
            Assert.Equal(ActionResult.Success, client(Session));
            foreach (string data in new[] { Path.Combine(ServiceData, folder), Path.Combine(UserData, folder) })
            {
                Assert.Equal("user", Read(Path.Combine(data, "a.xml")));
                Assert.Equal("user", Read(Path.Combine(data, "mine.xml")));
                Assert.Equal("new", Read(Path.Combine(data, "b.xml")));
            }
        }

        [Fact]
        public void ProtocolMappingAndLabelsAreReplacedEvenUnderANewerInstalledVersion()
        {
            WriteInstalledVersion(Path.Combine(ServiceData, "FENROBEX.config"), "9.0.0.0");
            WriteInstalledVersion(Path.Combine(UserData, "FENROBEXLocal.config"), "9.0.0.0");
            Write(Path.Combine(SetupDir, "FENROBEX_Default_Files", "Configurations/ProtocolMapping", "a.xml"), "new");
            Write(Path.Combine(ServiceData, "Configurations/ProtocolMapping", "a.xml"), "user");
            Write(Path.Combine(MainDir, "FENROBEX_Default_Files", "Configurations/Labels", "a.xml"), "new");
            Write(Path.Combine(UserData, "Configurations/Labels", "a.xml"), "user");

            Assert.Equal(ActionResult.Success, UpgradeProtocolMappingCustomAction.CustomActions.UpgradeServiceProtocolMapping(Session));
            Assert.Equal(ActionResult.Success, UpgradeLablesCustomActions.CustomActions.UpgradeClientLables(Session));
            Assert.Equal("new", Read(Path.Combine(ServiceData, "Configurations/ProtocolMapping", "a.xml")));
            Assert.Equal("new", Read(Path.Combine(UserData, "Configurations/Labels", "a.xml")));
        }

        [Fact]
        public void EventsListedForTheInstalledVersionAreReplacedByTheDefaults()
        {
            // 1.0.4.0 is newer than the events' upgrade version 1.0.0.79, so the folder is kept; the files
            // listed under 1.0.4.29 are deleted and copied again, those under 1.0.0.79 stay the user's.
            WriteInstalledVersion(Path.Combine(ServiceData, "FENROBEX.config"), "1.0.4.0");
            Write(Path.Combine(SetupDir, "FENROBEX_Default_Files", "Events", "DIP_Channels.xml"), "new");
            Write(Path.Combine(SetupDir, "FENROBEX_Default_Files", "Events", "LongCurrentDistortionTHD_Channels.xml"), "new");
            Write(Path.Combine(ServiceData, "Events", "DIP_Channels.xml"), "user");
            Write(Path.Combine(ServiceData, "Events", "LongCurrentDistortionTHD_Channels.xml"), "user");

            Assert.Equal(ActionResult.Success, UpgradeEventsCustomActions.CustomActions.UpgradeServiceEvents(Session));
            Assert.Equal("new", Read(Path.Combine(ServiceData, "Events", "DIP_Channels.xml")));
            Assert.Equal("user", Read(Path.Combine(ServiceData, "Events", "LongCurrentDistortionTHD_Channels.xml")));
        }

        [Fact]
        public void MissingDefaultsFolderFailsTheServiceActionAndNotTheClientAction()
        {
            // The service action lets the copy's exception reach its catch; the client upgrade in
            // FENROBEX.CopyFilesOnStartup catches it itself and the action still reports success.
            Assert.Equal(ActionResult.Failure, UpgradeFiltersCustomActions.CustomActions.UpgradeServiceFilters(Session));
            Assert.Equal(ActionResult.Success, UpgradeFiltersCustomActions.CustomActions.UpgradeClientFilters(Session));
            Assert.False(Directory.Exists(Path.Combine(ServiceData, "Configurations/Filters")));
        }
    }
}
