using System;
using System.Collections.Generic;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.GatewayUtilities.Belnorel;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Common;
using System.Globalization;
using System.Threading;
using FENROBEX.Data.Solution;
using Xunit;

namespace FENROBEX.Data.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void ContainerKeepsStandardAndCustomValues()
        {
            var container = new ConfigurationParameterAndValueContainer();
            container.AddParamWithValue(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, 50.0);
            container.AddParamWithValue("GATEWAY_NAME", FENROBEXType.STRING, "north");
            container.AddParamWithValue(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, 60.0);

            Assert.Equal(2, container.Count);
            Assert.Equal(60.0, container.GetConfigurationValue<double>(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY));
            Assert.True(container.TryGetConfigurationValue(new CustomConfiguration("GATEWAY_NAME", FENROBEXType.STRING), out string name));
            Assert.Equal("north", name);
            Assert.False(container.TryGetConfigurationValue(StandardConfigurationEnum.STD_RES_PT_PRI, out double _));
        }

        [Fact]
        public void MostUpdatedChannelValueAtATimeIsReturned()
        {
            var collection = new IDConfigurationCollection<double>();
            collection.AddIDData(3, StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, new ConfigurationValueAndTimes<double>(50.0, 100));
            collection.AddIDData(3, StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, new ConfigurationValueAndTimes<double>(60.0, 200));

            Assert.Equal(50.0, collection.GetMostUpdatedConfigurationData(3, StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, 150).Value);
        }

        [Fact]
        public void FeederNamesAndNetworksWrittenToXmlReadBack()
        {
            var feederToNetwork = new Dictionary<uint, uint> { { 1, 1 }, { 2, 3 } };
            var names = new Dictionary<uint, string> { { 1, "Main" }, { 2, "Pump & fan" } };

            string xml = XMLSystemElectricalMappingUtils.WriteToXMLString(feederToNetwork, names, true);
            XMLSystemElectricalMappingUtils.ReadFeedersNamesAndNetworks(xml, out Dictionary<uint, Tuple<string, uint>> read);

            Assert.Equal(2, read.Count);
            Assert.Equal(Tuple.Create("Main", 1u), read[1]);
            Assert.Equal(Tuple.Create("Pump & fan", 3u), read[2]);
        }
        [Fact]
        public void ChannelUnitsWrittenToXmlStayWithTheirChannels()
        {
            var channelToType = new Dictionary<uint, ChannelTypeEnum> { { 3, ChannelTypeEnum.ElectricalVoltage }, { 7, ChannelTypeEnum.ElectricalVoltage } };
            var channelToUnits = new Dictionary<uint, string> { { 7, "STD_VOLT" } };

            string xml = XMLSystemElectricalMappingUtils.WriteToXMLString(new Dictionary<uint, string>(), channelToType, new Dictionary<uint, TopologyEnum>(),
                new Dictionary<uint, uint>(), new List<uint>(), new Dictionary<uint, TagConfigEnum>(), new Dictionary<uint, string>(), new Dictionary<uint, string>(),
                channelToUnits, new HashSet<uint> { 3, 7 }, true);
            XMLSystemElectricalMappingUtils.ReadNetworksWithFeedersMap(xml, out _, out _, out _, out _, out _, out _, out _, out _,
                out Dictionary<uint, FENROBEX.Data.Common.Units.UnitBase> readUnits, out _);

            Assert.Equal("Default", readUnits[3].Name);
            Assert.Equal("STD_VOLT", readUnits[7].Name);
        }

        [Fact]
        public void ComponentWithoutFeedersWrittenToXmlKeepsTheNextComponent()
        {
            Guid first = Guid.NewGuid();
            Guid second = Guid.NewGuid();
            var components = new Dictionary<Guid, List<uint>> { { first, new List<uint>() }, { second, new List<uint> { 4, 5 } } };

            string xml = XMLComponentsAndFeedersListUtils.WriteToXMLString(components);
            Dictionary<Guid, List<uint>> read = XMLComponentsAndFeedersListUtils.ReadComponentsAndFeedersFromString(xml);

            Assert.Equal(2, read.Count);
            Assert.Empty(read[first]);
            Assert.Equal(new List<uint> { 4, 5 }, read[second]);
        }

        [Fact]
        public void BelnorelDeviceWithoutFeedersWrittenToXmlKeepsTheNextDevice()
        {
            var map = new BelnorelDevicesAndFeeders();
            map.BelnorelDeviceToFeedersMap.Add(new BelnorelDevice("A", 1), new List<BelnorelFeeder>());
            map.BelnorelDeviceToFeedersMap.Add(new BelnorelDevice("B", 2), new List<BelnorelFeeder> { new BelnorelFeeder("F", 9) });

            var read = BelnorelDeviceMapUtility.ParseBelnorelDeviceMapString(BelnorelDeviceMapUtility.GetXMLBelnorelDeviceMapString(map)).BelnorelDeviceToFeedersMap;

            Assert.Equal(2, read.Count);
            Assert.Empty(read[new BelnorelDevice("A", 1)]);
            Assert.Equal(9, Assert.Single(read[new BelnorelDevice("B", 2)]).FeederID);
        }

        [Fact]
        public void MostUpdatedValueWithEmptyEnableSettingCountsAsDisabled()
        {
            var collection = new IDConfigurationCollectionByTime<BaseValue>();
            collection.Add(StandardConfigurationEnum.STD_ENABLED);
            collection.Add(StandardConfigurationEnum.STD_TAG, new ConfigurationValueAndTimes<BaseValue>(new FENROBEXValue<byte>(1, FENROBEXType.UINT1), 100));

            IDConfigurationsSortedByTime<BaseValue> result = collection.GetMostUpdatedData(StandardConfigurationEnum.STD_TAG, out bool isDisabled);

            Assert.Equal(0, result.Count);
            Assert.True(isDisabled);
        }
        [Fact]
        public void CollectionWithDisabledPeriodsEqualsItself()
        {
            var collection = new IDConfigurationCollection<BaseValue>();
            collection.AddIDData(1, StandardConfigurationEnum.STD_ENABLED, new ConfigurationValueAndTimes<BaseValue>(new FENROBEXValue<bool>(true, FENROBEXType.BOOL), 0));
            collection.AddIDData(1, StandardConfigurationEnum.STD_ENABLED, new ConfigurationValueAndTimes<BaseValue>(new FENROBEXValue<bool>(false, FENROBEXType.BOOL), 100));
            collection.AddIDData(1, StandardConfigurationEnum.STD_TAG, new ConfigurationValueAndTimes<BaseValue>(new FENROBEXValue<byte>(1, FENROBEXType.UINT1), 0));
            collection.AddIDData(2, StandardConfigurationEnum.STD_ENABLED, new ConfigurationValueAndTimes<BaseValue>(new FENROBEXValue<bool>(false, FENROBEXType.BOOL), 0));
            collection.AddIDData(2, StandardConfigurationEnum.STD_TAG, new ConfigurationValueAndTimes<BaseValue>(new FENROBEXValue<byte>(1, FENROBEXType.UINT1), 0));

            Assert.True(collection.Equals(collection));
        }

        [Fact]
        public void PermissionRulesReadBackAndMatchTimestampedValues()
        {
            var part = new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_TAG, new FENROBEXValue<byte>(1, FENROBEXType.UINT1));
            var permission = new Permission();
            permission.Rules.AddRule(new PermissionRule(PermissionLevel.Read));
            permission.Rules.AddRule(new PermissionRule(PermissionLevel.Write, new[] { part }));
            Assert.Equal(2, new Permission(permission.GetXMLString()).Rules.Count);

            var values = new ConfigurationParameterAndValueContainer();
            values.Add(new ConfigurationParameterAndValue(part.ConfigurationParameter, new FENROBEXValue<byte>(1, FENROBEXType.UINT1), PQZStatus.OK, 100));
            Assert.True(new PermissionRule(PermissionLevel.Write, new[] { part }).DoObeyRull(values));
        }

        [Fact]
        public void SolutionSavedUnderCommaCultureReadsBackUnderDotCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                string xml = SolutionXMLUtils.WriteXML(new List<SolutionConfigurations> { new SolutionConfigurations { NetworkVoltageNominal = 230.5f } });
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                Assert.Equal(230.5f, SolutionXMLUtils.ReadXML(xml)[0].NetworkVoltageNominal);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
