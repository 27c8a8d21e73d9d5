using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;

namespace FENROBEX.Modbus.Contracts
{
    /// <summary>
    /// One Modbus link to a device (TCP, RTU or ASCII), as ModbusProxy drives it: frame a read or
    /// write request, send it, read the reply and turn its value bytes into values.
    /// </summary>
    public interface IModbusConnection
    {
        ModbusConnectionTypeEnum ModbusConnectionType { get; }

        bool IsConnected { get; }

        bool Connect();

        void Disconnect();

        /// <summary>
        /// Probes the device with a one-register read; false on any failure.
        /// </summary>
        bool ValidateConnection();

        byte[] BuildRequest(int startAddress, int numOfRegisters, int functionCode);

        /// <summary>
        /// Size of the whole reply frame that carries totalNumOfValueBytes value bytes.
        /// </summary>
        int CalcResponseBufferSize(int totalNumOfValueBytes);

        void CalcNumOfBytesToReadInResponse(int numberOfRegistersToRead, int numOfBytesInOneRegister, int functionCode, FENROBEXType parameterValueType, out int numberOfBytesInOneParamAnswer, out int numberOfRegistersToReadInResponse, out int resposeBuffferSize);

        byte[] ReadResponse(int bufferSize, out PQZDateTime dateTime);

        void SendRequest(byte[] request);

        /// <summary>
        /// Sends the request and returns the reply frame of bufferSize bytes.
        /// </summary>
        byte[] SendRequest(byte[] request, int bufferSize);

        /// <summary>
        /// Writes byteValue (low byte first in each register) from startAddress on.
        /// </summary>
        void WriteValue(int startAddress, byte[] byteValue);

        BaseValue[] ParseResponse(byte[] responseBuffer, int numOfRegistersToRead, int numberOfBytesInOneParamAnswer, FENROBEXType parameterValueType, int functionCode, float factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType paramTypeInScada);

        BaseValue[] ParseResponseMultipleParametersTypes(byte[] responseBuffer, int[] numberOfBytesInOneParamAnswer, FENROBEXType[] parameterValueType, int functionCode, float[] factor, bool isHighByteFirst, bool isHighWordFirst, FENROBEXType[] parameterTypeInScada);
    }
}
