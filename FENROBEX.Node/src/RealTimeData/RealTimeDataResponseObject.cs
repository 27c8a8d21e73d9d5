/*
 * Carries the raw result of one Modbus read for a real-time parameter. It holds the received
 * bytes, how many registers were asked for and how many bytes came back. It also holds the value
 * type to decode them as, the function code used, the parameter's code and the time of the value.
 * Everything is fixed at construction and exposed read-only.
 */
using System;

namespace FENROBEX.Node.RealTimeData
{
    internal class RealTimeDataResponseObject
    {
        private Byte[] _Buffer;
        private Int32 _NumOfRegistersToRead;
        private Int32 _NumberOfBytesInAnswer;
        private ValueType _ParameterValueType;
        private ModbusFunctionCode _ModbusType;
        private DateTime _ValueTime;
        private FENROBEX.Server.Common.Node.RealTimeDataParameterCode _ParameterName;

        public RealTimeDataResponseObject(Byte[] Buffer, Int32 NumOfRegistersToRead, Int32 NumberOfBytesInAnswer, ValueType ParameterValueType, ModbusFunctionCode ModbusType,
            DateTime ValueTime, FENROBEX.Server.Common.Node.RealTimeDataParameterCode ParameterName)
        {
            this._Buffer = Buffer;
            this._NumOfRegistersToRead = NumOfRegistersToRead;
            this._NumberOfBytesInAnswer = NumberOfBytesInAnswer;
            this._ParameterValueType = ParameterValueType;
            this._ModbusType = ModbusType;
            this._ParameterName = ParameterName;
            this._ValueTime = ValueTime;
        }
        /// <summary>
        /// The array is kept and returned by reference, so writes to it by any holder are seen by
        /// all others.
        /// </summary>
        public Byte[] Buffer
        {
            get
            {
                return this._Buffer;
            }
        }
        public Int32 NumOfRegistersToRead
        {
            get
            {
                return this._NumOfRegistersToRead;
            }
        }
        /// <summary>
        /// Modbus registers are two bytes each, so a read of 2 registers carries 4 data bytes. Both
        /// counts are stored as given and are not related to each other here.
        /// </summary>
        public Int32 NumberOfBytesInAnswer
        {
            get
            {
                return this._NumberOfBytesInAnswer;
            }
        }
        public ValueType ParameterValueType
        {
            get
            {
                return this._ParameterValueType;
            }
        }
        public ModbusFunctionCode ModbusType
        {
            get { return this._ModbusType; }
        }
        public FENROBEX.Server.Common.Node.RealTimeDataParameterCode ParameterName
        {
            get
            {
                return this._ParameterName;
            }
        }
        public DateTime ValueTime
        {
            get { return _ValueTime; }
        }

    }

}
