using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Modbus;
using FENROBEX.Modbus.Connections;
using FENROBEX.Modbus.Models;
using Xunit;

namespace FENROBEX.IO.Tests
{
    /// <summary>
    /// A configuration value read from a Modbus TCP device: the test plays the device on 127.0.0.1.
    /// </summary>
    public class ModbusTests
    {
        private const int SlaveId = 7;

        // a 4-byte float at register 100, read with function 3 (16-bit registers)
        private static readonly ModbusParameter Nominal = new ModbusParameter(4, FENROBEXType.REAL4, 3, 100, 0, false, string.Empty, 1f, CalculationBase.SOURCE, FENROBEXType.REAL4);

        [Theory]
        [InlineData(new byte[] { 0x43, 0x66, 0x80, 0x00 }, true)]   // 230.5, high word first
        [InlineData(new byte[] { 0x80, 0x00, 0x43, 0x66 }, false)]  // 230.5, low word first
        public void ReadsAFloatRegisterPairAsADouble(byte[] registers, bool isHighWordFirst)
        {
            byte[] request = null;
            BaseValue value = Exchange(req =>
            {
                request = req;
                // mbap (transaction id echoed, protocol 0, length 7), unit, function, byte count, data
                return new byte[] { req[0], req[1], 0, 0, 0, 7, SlaveId, 3, 4, registers[0], registers[1], registers[2], registers[3] };
            }, proxy => proxy.GetConfigurationValue(Nominal, FENROBEXType.REAL8, true, isHighWordFirst));

            Assert.Equal(new byte[] { 0, 0, 0, 6, SlaveId, 3, 0, 100, 0, 2 }, new ArraySegment<byte>(request, 2, 10));
            Assert.Equal(230.5, ((FENROBEXValue<double>)value).Value);
        }

        [Fact]
        public void AnExceptionReplyFailsTheReadWithItsName()
        {
            var ex = Assert.Throws<Exception>(() => Exchange(
                req => new byte[] { req[0], req[1], 0, 0, 0, 3, SlaveId, 0x83, 0x02 },
                proxy => proxy.GetConfigurationValue(Nominal, FENROBEXType.REAL8, true, true)));

            Assert.Equal("IllegalDataAddress", ex.InnerException.Message);
        }

        /// <summary>
        /// Runs read against a ModbusProxy on a ModbusTCP connection to a one-request device that
        /// answers the 12-byte read request with reply(request).
        /// </summary>
        private static BaseValue Exchange(Func<byte[], byte[]> reply, Func<ModbusProxy, BaseValue> read)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var device = Task.Run(() =>
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var request = new byte[12];
                        for (int read_ = 0; read_ < request.Length;)
                            read_ += stream.Read(request, read_, request.Length - read_);
                        var answer = reply(request);
                        stream.Write(answer, 0, answer.Length);
                        stream.Read(new byte[1], 0, 1); // until the client closes
                    }
                });
                var connection = new ModbusTCP { IP = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port, SlaveId = SlaveId };
                try
                {
                    return read(new ModbusProxy(connection, false, 16, 16));
                }
                finally
                {
                    Assert.True(device.Wait(5000));
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
