using System;
using FENROBEX.Client.Infrastructers.Data.Parameters;
using FENROBEX.Client.Infrastructers.Enums.MeasurementParameters;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using Xunit;

namespace FENROBEX.ClientInfrastructure.Tests
{
    public class ComponentAvailableParametersContainerTests
    {
        [Theory]
        [InlineData(AvailableParameterQuantityFilter.MinMaxAvg)]
        [InlineData(AvailableParameterQuantityFilter.MinMaxAvgSum)]
        public void MinMaxAvgFiltersLoadTheMaximumBesideTheMinimumAndAverage(AvailableParameterQuantityFilter filter)
        {
            // A meter whose channel 1 current is recorded as minimum, maximum and average.
            var parameters = new ListValuesContainer<string>();
            parameters.Add("STD_RMS_IS1SEC_CH_1#QMIN#QMAX#QAVG");
            var configs = new ConfigurationParameterAndValueContainer();
            configs.Add(new StandardConfiguration(StandardConfigurationEnum.MeasurmentsParameters, FENROBEXType.VSTRING), new FENROBEXValue<ListValuesContainer<string>>(parameters, FENROBEXType.VSTRING));
            configs.Add(new StandardConfiguration(StandardConfigurationEnum.CustomParametersPath, FENROBEXType.STRING), new FENROBEXValue<string>("<Items></Items>", FENROBEXType.STRING));

            var container = new ComponentAvailableParametersContainer("url", Guid.NewGuid(), PQZStatus.OK, configs, false, filter);

            Assert.NotNull(container.GetSelectedChannelParameter(Group.RMS, 1, CalculationBase.Selected, QuantityEnum.QMIN));
            Assert.NotNull(container.GetSelectedChannelParameter(Group.RMS, 1, CalculationBase.Selected, QuantityEnum.QMAX));
        }
    }
}
