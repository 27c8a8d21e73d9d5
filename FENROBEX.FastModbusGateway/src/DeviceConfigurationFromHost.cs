using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Modbus.Enums;
using System;
using System.IO.Ports;

namespace FENROBEX.FastModbusGateway
{
    public class DeviceConfigurationFromHost
    {
        /// <summary>
        /// Every setting gets a default here, so a host that sends only some fields still gets a
        /// usable configuration.
        /// </summary>
        public DeviceConfigurationFromHost(Guid componentID)
        {
            ComponentID = componentID;
            // Empty strings rather than null, so callers can read these without null checks.
            IpWithPort = "";
            ModbusMapName = "";
            TimeZoneID = "";
            SerialPortName = "";

            // 502 is the standard Modbus TCP port.
            Port = 502;
            SlaveID = 159;
            NumBitsFC4 = 16;
            NumBitsFC3 = 16;
            // Caps how many registers one read request may cover; larger blocks must be split into
            // several requests.
            MaxRegistersInRequest = 100;
            SerialPortBaudrate = 19200;

            IsDegreesForAngleParam = true;
            // With both flags true, a 32-bit value is read big-endian across its two registers,
            // high word first.
            IsHighByteFirst = true;
            IsHighWordFirst = true;
            IsDeviceTimeGMT = false;
            IsNeedToChangePFRangeTo2minus2 = false;
            IsNeedMultFactorForEnergy = false;
            IsPhasorPhasesAreDiffrentioal = false;
            IsFetchParametersFromGatewayBuffer = false;

            TimeParseType = TimeParseTypeEnum.Full;
            SerialPortParity = Parity.None;
            // StopBits.None is rejected by System.IO.Ports.SerialPort, so a serial connection
            // needs this set before opening the port.
            SerialPortStopBits = StopBits.None;
            SerialPortDataBits = 8;
            // Serial is the default connection type, so a TCP device must set this along with
            // IpWithPort.
            ConnectionType = ModbusConnectionTypeEnum.RTU;
        }

        public Guid ComponentID { get; set; }
        public string IpWithPort { get; set; }
        public string ModbusMapName { get; set; }
        public string TimeZoneID { get; set; }
        public string SerialPortName { get; set; }

        public int Port { get; set; }
        public int SlaveID { get; set; }
        
        /// <summary>
        /// Number of 16-bits for FC4 request (read input)
        /// </summary>
        public int NumBitsFC4 { get; set; }
        /// <summary>
        /// Number of 16-bits for FC3 request (read holding)
        /// </summary>
        public int NumBitsFC3 { get; set; }
        public int MaxRegistersInRequest { get; set; }
        public int SerialPortBaudrate { get; set; }

        /// <summary>
        /// If the angle params are: Degrees (-180 - 180, if false they will come in Radians)
        /// </summary>
        public bool IsDegreesForAngleParam { get; set; }
        /// <summary>
        /// Set the buffer by little endian or big endian
        /// if the first byte is most significant => IsHighByteFirst = true (=> BigEndian)
        /// </summary>
        public bool IsHighByteFirst { get; set; }
        /// <summary>
        /// If the device sends the least significant 16-bits before the most significant 16-bits
        /// IsHighWordFirst = false
        /// </summary>
        public bool IsHighWordFirst { get; set; }
        /// <summary>
        /// If is device time is GMT. If false => the timeZone will be parsed from the map
        /// If the timeZone is UnSpecifiedTimeZone => The parameters will not be converted to DateTime
        /// </summary>
        public bool IsDeviceTimeGMT { get; set; }
        /// <summary>
        /// If need to change range 0 - 2 to -2 - 2
        /// </summary>
        public bool IsNeedToChangePFRangeTo2minus2 { get; set; }
        public bool IsNeedMultFactorForEnergy { get; set; }
        public bool IsPhasorPhasesAreDiffrentioal { get; set; }

        /// <summary>
        /// Some devices place Time parameters in a strange order.
        /// Some of them place milliseconds before seconds and minutes
        /// This settings tell the fetch time function what parameters to fetch and how to place them into the pqzAbsoluteFromModbus variables
        /// </summary>
        public TimeParseTypeEnum TimeParseType { get; set; }
        public Parity SerialPortParity { get; set; }
        public StopBits SerialPortStopBits { get; set; }
        public byte SerialPortDataBits { get; set; }
        public ModbusConnectionTypeEnum ConnectionType { get; set; }
        /// <summary>
        /// True: the parameters will be fetched only from recording instance time/gateway buffer time
        /// and every parameter will be fetched in the same time
        /// False: Every parameter will fetch time from it's parameter time
        /// </summary>
        public bool IsFetchParametersFromGatewayBuffer { get; set; }
        /// <summary>
        /// Not set in the constructor, so it starts false like TimeBetweenFetchData starts at zero.
        /// </summary>
        public bool IsUsingLocalTimestamp { get; set; }
        /// <summary>
        /// In seconds
        /// </summary>
        public double TimeBetweenFetchData { get; set; }
    }
}
