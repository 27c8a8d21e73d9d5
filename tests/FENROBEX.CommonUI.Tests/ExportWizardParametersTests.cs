using System.Collections.Generic;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Measurements.Enums;
using Xunit;

namespace FENROBEX.CommonUI.Tests
{
    public class ExportWizardParametersTests
    {
        [Fact]
        public void FeederHarmonicRangeOfAPhaseWithOnlyMean95IsReadFromThatParameter()
        {
            // Feeder 1, offering harmonics 2..40 of V1N as Mean95 only.
            string map = XMLSystemElectricalMappingUtils.WriteToXMLString(new Dictionary<uint, string>(), new Dictionary<uint, ChannelTypeEnum>(), new Dictionary<uint, TopologyEnum> { { 1, TopologyEnum.SINGLE_LN } },
                new Dictionary<uint, uint>(), new List<uint> { 1 }, new Dictionary<uint, TagConfigEnum>(), new Dictionary<uint, string>(), new Dictionary<uint, string> { { 1, "Main" } },
                new Dictionary<uint, string>(), new HashSet<uint>(), true);
            var configs = new ConfigurationParameterAndValueContainer();
            configs.AddParamWithValue(StandardConfigurationEnum.SCADA_ElectricMapping, map);
            configs.AddParamWithValue(StandardConfigurationEnum.SCADA_CommonAlarms, new ListValuesContainer<string>(new[] { "MULTI_STD_HRMS_2:40_IS10MIN_BAUTO_Mean95_UV1N_FEEDER_1#Mean95" }));
            configs.AddParamWithValue(StandardConfigurationEnum.PathToCustomExportMeasurementParameters, "<Items></Items>");
            var parameters = new ComponentAvailableParametersContainerData(configs, 1, false);

            parameters.GetNetworkFeederHarmonicParameterMinMaxRange(Group.HRMS, PhaseMeasurementEnum.UV1N, out int min, out int max);

            Assert.Equal(2, min);
            Assert.Equal(40, max);
        }
    }
}
