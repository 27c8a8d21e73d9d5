using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Data.Measurements.Enums;
using Xunit;

namespace FENROBEX.ClientInfrastructure.Tests
{
    public class ChartUtilsTests
    {
        [Fact]
        public void VoltageAndCurrentChannelQuantitiesComeBackFromTheirChartKinds()
        {
            // The parameter page lists a channel's chart kinds and looks the parameter up by the kind converted back.
            Assert.Equal(QuantityEnum.Current, QuantityEnum.Current.ConvertQuantityEnumToQuantityType().ConvertQuantityEnumFromQuantityType());
            Assert.Equal(QuantityEnum.Voltage, QuantityEnum.Voltage.ConvertQuantityEnumToQuantityType().ConvertQuantityEnumFromQuantityType());
        }
    }
}
