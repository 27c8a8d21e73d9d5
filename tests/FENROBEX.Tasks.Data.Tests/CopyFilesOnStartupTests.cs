using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FENROBEX.CopyFilesOnStartup;
using Xunit;

namespace FENROBEX.Tasks.Data.Tests
{
    public class CopyFilesOnStartupTests
    {
        // The user's data folder under a roaming folder made by the test (XDG_CONFIG_HOME is Mono's ApplicationData).
        private static string MakeFolders(out string setupDir)
        {
            string root = Path.Combine(Path.GetTempPath(), "cfos-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "roaming"));
            string appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FENROBEX");
            setupDir = Path.Combine(root, "setup");
            string defaults = Path.Combine(setupDir, "FENROBEX_Default_Files", UpgradeTags.CONFIGURATION_DIRECTORY_NAME);
            Directory.CreateDirectory(defaults);
            File.WriteAllText(Path.Combine(defaults, "Tags.xml"), "<Tags>default</Tags>");
            File.WriteAllText(Path.Combine(defaults, "New.xml"), "<Tags>new</Tags>");
            string user = Path.Combine(appData, UpgradeTags.CONFIGURATION_DIRECTORY_NAME);
            Directory.CreateDirectory(user);
            File.WriteAllText(Path.Combine(user, "Tags.xml"), "<Tags>mine</Tags>");
            File.WriteAllText(Path.Combine(user, "Mine.xml"), "<Tags>only mine</Tags>");
            return appData;
        }

        [Fact]
        public void TagsFolderIsMergedForACurrentUserAndRebuiltForAnOldOne()
        {
            string appData = MakeFolders(out string setupDir);
            string user = Path.Combine(appData, UpgradeTags.CONFIGURATION_DIRECTORY_NAME);

            // A user newer than the upgrade version keeps the own files and gets the missing defaults.
            Assert.True(UpgradeTags.UpgradeClientTags(setupDir, false, appData, new Version(1, 0, 5, 0)));
            Assert.Equal("<Tags>mine</Tags>", File.ReadAllText(Path.Combine(user, "Tags.xml")));
            Assert.True(File.Exists(Path.Combine(user, "Mine.xml")));
            Assert.Equal("<Tags>new</Tags>", File.ReadAllText(Path.Combine(user, "New.xml")));

            // A user at or below the upgrade version gets the folder rebuilt from the defaults.
            Assert.True(UpgradeTags.UpgradeClientTags(setupDir, false, appData, new Version(1, 0, 0, 59)));
            Assert.Equal("<Tags>default</Tags>", File.ReadAllText(Path.Combine(user, "Tags.xml")));
            Assert.False(File.Exists(Path.Combine(user, "Mine.xml")));
        }

        [Fact]
        public void LocalServerVersionIsRaisedNeverLowered()
        {
            string file = Path.Combine(Path.GetTempPath(), "cfos-" + Guid.NewGuid().ToString("N") + ".config");
            UpdateFENROBEXLocalVersion.UpdateLocalServerVersion(file, new Version(1, 0, 4, 29));
            Assert.Contains("<ServerVersion>1.0.4.29</ServerVersion>", File.ReadAllText(file));
            UpdateFENROBEXLocalVersion.UpdateLocalServerVersion(file, new Version(1, 0, 5, 10));
            UpdateFENROBEXLocalVersion.UpdateLocalServerVersion(file, new Version(1, 0, 2, 0));
            Assert.Equal(new Version(1, 0, 5, 10), global::CopyFilesOnStartup.CopyFilesUtility.GetServerVersion(file));
        }

        [Fact]
        public void UnitConfigurationsOfACurrentUserGetTheMissingDefaultsInAWellFormedFile()
        {
            string appData = MakeFolders(out string setupDir);
            const string address = "<Item><Name>STD_DEVICE_IP</Name><Value>127.0.0.1</Value><Writeable>True</Writeable></Item>";
            const string port = "<Item><Name>J_PORT</Name><Value>80</Value><Writeable>True</Writeable></Item>";
            string defaults = Path.Combine(setupDir, "FENROBEX_Default_Files", UpgradeUnitConfigurations.CONFIGURATION_DIRECTORY_NAME);
            Directory.CreateDirectory(defaults);
            File.WriteAllText(Path.Combine(defaults, "G4_Fix.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Parameters>\n" + address + "\n" + port + "\n</Parameters>\n");
            // The user's file is longer than the merged one that replaces it (a long note of the user's).
            string user = Path.Combine(appData, UpgradeUnitConfigurations.CONFIGURATION_DIRECTORY_NAME);
            Directory.CreateDirectory(user);
            string userFile = Path.Combine(user, "G4_Fix.xml");
            File.WriteAllText(userFile, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Parameters>\n<!-- " + new string('n', 4000) + " -->\n" + address + "\n</Parameters>\n");

            Assert.True(UpgradeUnitConfigurations.UpgradeClientUnitConfigurations(setupDir, false, appData, new Version(1, 0, 5, 20)));
            XDocument merged = XDocument.Load(userFile);
            Assert.Equal(new[] { "STD_DEVICE_IP", "J_PORT" }, merged.Root.Elements("Item").Select(i => i.Element("Name").Value));
        }

        [Fact]
        public void WorkspaceOfAnOldUserIsUpdatedInTheUsersDataFolder()
        {
            string appData = MakeFolders(out string setupDir);
            string workspace = Path.Combine(appData, UpdateWorkspace.FENROBEX_CLIENT_WORKSPACE_NAME);
            File.WriteAllText(workspace, "<Workspace><DebugLogLevel>Info</DebugLogLevel></Workspace>");

            Assert.True(UpdateWorkspace.UpdateClientWorkspace(new Version(1, 0, 2, 0)));
            Assert.Contains("<DebugLogLevel>Error</DebugLogLevel>", File.ReadAllText(workspace));
        }
    }
}
