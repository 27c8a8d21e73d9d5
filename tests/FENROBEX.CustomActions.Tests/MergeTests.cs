using System.IO;
using System.Linq;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.PQZxml;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace FENROBEX.CustomActions.Tests
{
    /// <summary>
    /// The upgrades that merge the user's XML file with the shipped default instead of copying files.
    /// </summary>
    public class MergeTests : InstallerRun
    {
        private static void WriteCustomConfiguration(string path, params string[] codes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream file = File.Create(path))
            {
                PQZxmlWriter.WriteConfigurationParametersListToStream(codes.Select(c => new CustomConfiguration(c, FENROBEXType.INT2)), file, false, true, false);
            }
        }

        private static string ParameterItem(string name, int fetchingPeriod) =>
            "<Item><ParamName>" + name + "</ParamName><Quantity>0</Quantity><Interval>10MIN</Interval><SupportChannelTypeEnum>Voltage</SupportChannelTypeEnum>" +
            "<SupportInstant>NotSupported</SupportInstant><FetchDataMethodFlag>NO_FETCH_AND_CALC</FetchDataMethodFlag><SupportFetchingMethodFlag>NONE</SupportFetchingMethodFlag>" +
            "<FetchingPeriod>" + fetchingPeriod + "</FetchingPeriod><Resolution2>False</Resolution2><Resolution3>False</Resolution3></Item>";

        [Fact]
        public void CustomConfigurationMergeKeepsTheUsersParametersAddsNewOnesAndDropsObsoleteOnes()
        {
            // An installed 1.0.5.0 is at or below 1.0.5.10, so the obsolete G3 parameters go.
            WriteInstalledVersion(Path.Combine(UserData, "FENROBEXLocal.config"), "1.0.5.0");
            WriteCustomConfiguration(Path.Combine(MainDir, "FENROBEX_Default_Files", "Configurations", "CustomConfiguration.xml"), "SHARED", "NEW_ONE");
            WriteCustomConfiguration(Path.Combine(UserData, "Configurations", "CustomConfiguration.xml"), "MINE", "SHARED", "G3_ALARM_STATUS");

            Assert.Equal(ActionResult.Success, UpgradeCustomConfigurationCustomActions.CustomActions.UpgradeClientCustomConfiguration(Session));
            using (FileStream file = File.OpenRead(Path.Combine(UserData, "Configurations", "CustomConfiguration.xml")))
            {
                Assert.Equal(new[] { "MINE", "SHARED", "NEW_ONE" }, PQZxmlReader.ReadConfigurationList(file).Select(p => p.ParameterCode));
            }
        }

        [Fact]
        public void CustomConfigurationIsCopiedWhenTheServiceHasNone()
        {
            WriteCustomConfiguration(Path.Combine(SetupDir, "FENROBEX_Default_Files", "Configurations", "CustomConfiguration.xml"), "NEW_ONE");
            Directory.CreateDirectory(Path.Combine(ServiceData, "Configurations"));

            Assert.Equal(ActionResult.Success, UpgradeCustomConfigurationCustomActions.CustomActions.UpgradeServiceCustomConfiguration(Session));
            Assert.Equal(File.ReadAllText(Path.Combine(SetupDir, "FENROBEX_Default_Files", "Configurations", "CustomConfiguration.xml")),
                Read(Path.Combine(ServiceData, "Configurations", "CustomConfiguration.xml")));
        }

        [Fact]
        public void UnitParametersMergeKeepsTheUsersSettingsAddsNewParametersAndDropsObsoleteOnes()
        {
            // 1.0.4.0 is newer than the upgrade version 1.0.1.8 (the folder is kept and merged) and at
            // or below 1.0.4.29 (STD_IL15_BHCYC_CH_# is obsolete).
            WriteInstalledVersion(Path.Combine(ServiceData, "FENROBEX.config"), "1.0.4.0");
            Write(Path.Combine(SetupDir, "FENROBEX_Default_Files", "Configurations", "UnitParameters", "G5.xml"),
                "<Parameters>" + ParameterItem("STD_V", 5) + ParameterItem("STD_NEW", 5) + "</Parameters>");
            Write(Path.Combine(ServiceData, "Configurations", "UnitParameters", "G5.xml"),
                "<Parameters>" + ParameterItem("STD_V", 60) + ParameterItem("STD_IL15_BHCYC_CH_#", 5) + "</Parameters>");

            Assert.Equal(ActionResult.Success, UpgradeUnitParametersCustomAction.CustomActions.UpgradeServiceUnitParameters(Session));
            var merged = ParameterOfUnitUtils.ReadParameterOfUnits(File.ReadAllText(Path.Combine(ServiceData, "Configurations", "UnitParameters", "G5.xml")));
            Assert.Equal(new[] { "STD_V", "STD_NEW" }, merged.Select(p => p.ParameterName));
            Assert.Equal(60, merged[0].FetchPeriod);
        }
    }
}
