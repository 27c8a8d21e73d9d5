using System.IO;
using System.Text;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.G4.Json;
using FENROBEX.G4.Json.Enums;
using Xunit;

namespace FENROBEX.IO.Tests
{
    public class G4JsonMapTests
    {
        [Fact]
        public void MapKeepsConfigurationsWithANumericCodeOnly()
        {
            const string xml = @"<Map>
  <Item IsConfiguration=""True""><ParamName>VTDeviceRatio</ParamName><Code>17</Code><ValueType>REAL4</ValueType></Item>
  <Item IsConfiguration=""true""><ParamName>PhaSel</ParamName><Code>x80</Code><ValueType>UINT1</ValueType></Item>
  <Item Other=""1"" IsConfiguration=""true""><ParamName>Trigger</ParamName><Code>87</Code><ValueType>UINT1</ValueType></Item>
</Map>";
            var map = new G4JsonMap();
            map.LoadMapFromDisc(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

            Assert.True(map.TryGetConfiguration("VTDeviceRatio", out JsonParameterBase ratio));
            Assert.Equal(new object[] { "17", FENROBEXType.REAL4, JsonParameterType.Configuration }, new object[] { ratio.Code, ratio.ParameterType, ratio.JParameterType });
            Assert.False(map.TryGetConfiguration("PhaSel", out _));
            // IsConfiguration counts only as the first attribute: this item is read as a parameter
            Assert.False(map.TryGetConfiguration("Trigger", out _));
            Assert.True(map.TryGetParameter("Trigger", out JsonParameter trigger));
            Assert.Equal("87", trigger.Code);
        }
    }
}
