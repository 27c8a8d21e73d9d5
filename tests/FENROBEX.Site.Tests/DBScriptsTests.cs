using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.Server.DBScripts;
using FENROBEX.Server.DBScripts.Upgrade.SqlServer;
using Xunit;
using Version = System.Version;

namespace FENROBEX.Site.Tests
{
    /// <summary>
    /// FENROBEX.Server.DBScripts: finding the embedded creation and upgrade scripts and the code
    /// steps, and the order the upgrade steps run in.
    /// </summary>
    public class DBScriptsTests
    {
        [Fact]
        public void UpgradeSetsJoinScriptsAndCodeStepsOfOneVersionPairAndSortByVersions()
        {
            List<Resources.UpgradeDirectoryRecord> sets = Resources.GetUpgradeFileList(Resources.DatabaseType.SqlServer);
            sets.Sort();

            Assert.Equal(2, sets.Count);
            // A three-part From is padded with revision int.MaxValue, a three-part To with 0.
            Assert.Equal(new Version(3, 2, 0, int.MaxValue), sets[0].FromVersion);
            Assert.Equal(new Version(3, 3, 0, 0), sets[0].ToVersion);
            Assert.EndsWith("Upgrade_Common.sql", sets[0].CommonResourceName);
            Assert.IsType<UpgradeJobData>(Assert.Single(sets[0].CodeUpgradeResource));
            Assert.Null(sets[0].NodeResourceName);

            Assert.Equal(new Version(4, 0, 0, int.MaxValue), sets[1].FromVersion);
            Assert.EndsWith("Upgrade_Node.sql", sets[1].NodeResourceName);
            Assert.Null(sets[1].CommonResourceName);
            Assert.Equal(new[] { "Upgrade_HarmonicsTables", "Upgrade_SupportedParameters" },
                sets[1].CodeUpgradeResource.Select(i => i.GetType().Name).OrderBy(n => n));

            using (StreamReader script = new StreamReader(Resources.GetFileData(sets[1].NodeResourceName)))
                Assert.Contains("CREATE PROCEDURE [dbo].[Sig_Summary_Update_SupportedParams_Status]", script.ReadToEnd());
        }

        [Fact]
        public void UpgradeStepsOrderByFromVersionThenToVersion()
        {
            var padded = new Resources.UpgradeDirectoryRecord { FromVersion = new Version(4, 0, 0, int.MaxValue), ToVersion = new Version(4, 1, 0, 0) };
            var fourPart = new Resources.UpgradeDirectoryRecord { FromVersion = new Version(4, 0, 0, 7), ToVersion = new Version(4, 2, 0, 0) };
            var longer = new Resources.UpgradeDirectoryRecord { FromVersion = new Version(3, 2, 0, 0), ToVersion = new Version(4, 0, 0, 0) };
            var shorter = new Resources.UpgradeDirectoryRecord { FromVersion = new Version(3, 2, 0, 0), ToVersion = new Version(3, 3, 0, 0) };
            var steps = new List<Resources.UpgradeDirectoryRecord> { padded, fourPart, longer, shorter };

            steps.Sort();

            // A padded three-part From (4.0.0) runs after every four-part 4.0.0.x step.
            Assert.Equal(new[] { shorter, longer, fourPart, padded }, steps);
            Assert.Equal(0, shorter.CompareTo(new Resources.UpgradeDirectoryRecord { FromVersion = new Version(3, 2, 0, 0), ToVersion = new Version(3, 3, 0, 0) }));
        }

        [Fact]
        public void CreationScriptsAreListedPerFolderAndSortByFolderThenIndex()
        {
            List<Resources.CreateFileRecord> common = Resources.GetCreationFileList(Resources.DatabaseType.SqlServer, Resources.CreateDirectoryType.Common);
            List<Resources.CreateFileRecord> all = Resources.GetCreationFileList(Resources.DatabaseType.SqlServer, Resources.CreateDirectoryType.All);
            common.Sort();
            all.Sort();

            Assert.Equal(new[] { 1, 2, 3 }, common.Select(r => r.FileIndex));
            Assert.Equal("Table_002_Conf_Configurations.sql", common[1].FileName);
            Assert.Equal(new[] { "Common1", "Common2", "Common3", "Node1", "Node2", "Site1" }, all.Select(r => r.DirName + r.FileIndex));
            Assert.Empty(Resources.GetCreationFileList(Resources.DatabaseType.SqlServer, Resources.CreateDirectoryType.Server));
            foreach (Resources.CreateFileRecord record in all)
                using (StreamReader script = new StreamReader(Resources.GetFileData(record.ResourceName)))
                    Assert.StartsWith("CREATE", script.ReadToEnd().Split('\n').First(l => !l.StartsWith("--")));
        }
    }
}
