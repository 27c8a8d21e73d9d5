/*
 * Describes one real-time parameter as read over Modbus. It holds the parameter's code, value size
 * in bytes, value type and its function 3 (holding registers) and function 4 (input registers)
 * start addresses. It also holds the function code to use, its group and its position in that
 * group. All values are set once in the constructor and exposed through read-only properties, so
 * an instance cannot change after creation.
 */
using System;
using FENROBEX.Server.Common.Node;

namespace FENROBEX.Node.RealTimeData
{
    internal class ParameterInfo
    {
        private RealTimeDataParameterCode _Name;
        private int _ParameterValueSizeInBytes;
        private ValueType _ValueType;
        private int _ModbusFC4StartAddress;
        private int _ModbusFC3StartAddress;
        private ModbusFunctionCode _ActiveFunctionCode;
        private ModbusParameterGroup _Group;
        private int _ParameterIndexInTheGroup;


        /// <summary>
        /// The FC3 address comes before the FC4 address in the argument list, the reverse of the
        /// field order. Swapping them at a call site compiles silently because both are int.
        /// </summary>
        public ParameterInfo(RealTimeDataParameterCode mName, int mParameterValueSizeInBytes, ValueType mType, int mModbusFC3StartAddress, int mModbusFC4StartAddress, ModbusFunctionCode ActiveFunctionCode, 
            ModbusParameterGroup Group, int ParameterIndexInTheGroup)
        {
            this._Name = mName;
            this._ParameterValueSizeInBytes = mParameterValueSizeInBytes;
            this._ValueType = mType;
            this._ModbusFC4StartAddress = mModbusFC4StartAddress;
            this._ModbusFC3StartAddress = mModbusFC3StartAddress;
            this._ActiveFunctionCode = ActiveFunctionCode;
            this._Group = Group;
            this._ParameterIndexInTheGroup = ParameterIndexInTheGroup;
        }

        public RealTimeDataParameterCode Name
        {
            get
            {
                return this._Name;
            }
        }
        public int ParameterValueSizeInBytes
        {
            get
            {
                return this._ParameterValueSizeInBytes;
            }
        }
        public ValueType ParameterValueType
        {
            get
            {
                return this._ValueType;
            }
        }
        public int ModbusFC4StartAddress
        {
            get
            {
                return this._ModbusFC4StartAddress;
            }
        }
        public int ModbusFC3StartAddress
        {
            get
            {
                return this._ModbusFC3StartAddress;
            }
        }
        public ModbusFunctionCode ActiveFunctionCode
        {
            get
            {
                return this._ActiveFunctionCode;
            }
        }
        /// <summary>
        /// Group and index together place the parameter within a group of parameters; both are
        /// stored as passed, unchecked.
        /// </summary>
        public ModbusParameterGroup Group
        {
            get { return this._Group; }
        }

        public int ParameterIndexInTheGroup
        {
            get { return this._ParameterIndexInTheGroup; }
        }
    }

}
