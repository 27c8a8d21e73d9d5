using System.Text;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Modbus;
using FENROBEX.Modbus.Connections;
using Xunit;

namespace FENROBEX.IO.Tests
{
    /// <summary>
    /// Modbus ASCII frames as the Modbus gateway builds and parses them through ModbusProxy: slave 7, a 4-byte
    /// float at register 100 read with function 3.
    /// </summary>
    public class ModbusAsciiTests
    {
        private static ModbusProxy Proxy() => new ModbusProxy(new ModbusASCII { SlaveId = 7 }, false, 16, 16);

        [Fact]
        public void ARequestCarriesSlaveFunctionAddressCountAndLrc()
        {
            // 07 03 0064 0002 sum to 0x70, so the LRC is 0x90.
            Assert.Equal(":07030064000290\r\n", Encoding.ASCII.GetString(Proxy().BuidRequestParameters(100, 2, 3)));
        }

        [Fact]
        public void AReplyIsReadAsHexPairs()
        {
            // 07 03 04 43668000 (230.5) sum to 0x137, so the LRC is 0xC9.
            byte[] reply = Encoding.ASCII.GetBytes(":07030443668000C9\r\n");
            ModbusProxy proxy = Proxy();

            Assert.Equal(reply.Length, proxy.CalcResponseBufferSize(4));
            BaseValue single = proxy.ParseResponse(reply, 1, 4, FENROBEXType.REAL4, 3, 1f, true, true, FENROBEXType.REAL4)[0];
            BaseValue multiple = proxy.ParseResponseMultipleParametersType(reply, new[] { 4 }, new[] { FENROBEXType.REAL4 }, 3, new[] { 1f }, true, true, new[] { FENROBEXType.REAL4 })[0];
            Assert.Equal(230.5f, ((FENROBEXValue<float>)single).Value);
            Assert.Equal(230.5f, ((FENROBEXValue<float>)multiple).Value);
        }
    }
}
