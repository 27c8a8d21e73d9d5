using System;
using System.Collections.Generic;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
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
    }
}
