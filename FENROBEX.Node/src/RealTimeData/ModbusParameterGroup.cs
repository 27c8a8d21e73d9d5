/*
 * Describes one Modbus read group: its name, start address for function code 0x04, number of
 * parameters, bytes per value and value type, all set once in the constructor and exposed only
 * through getters.
 */
namespace FENROBEX.Node.RealTimeData
{
    class ModbusParameterGroup
    {
        private ModbusGroupName _GroupName;
        private int _FunctionCode4StartAddress; // Function code 0x04 representation of a bit address.
        private int _NumberOfParametersToRead; // NumberOfParametersToRead is a register
        private int _ParameterValueSizeInBytes; // The size of the variable
        private ValueType _ValueType;

        /// <summary>
        /// Arguments are stored as given with no range or null checks, and with no setters a group
        /// cannot change after construction.
        /// </summary>
        public ModbusParameterGroup(ModbusGroupName GroupName, int FunctionCode4StartAddress, int NumberOfParametersToRead, int ParameterValueSizeInBytes, ValueType ValueType)
        {
            _GroupName = GroupName;
            _FunctionCode4StartAddress = FunctionCode4StartAddress;
            _NumberOfParametersToRead = NumberOfParametersToRead;
            _ParameterValueSizeInBytes = ParameterValueSizeInBytes;
            _ValueType = ValueType;
        }

        public ModbusGroupName GroupName { get { return _GroupName; } }
        public int FunctionCode4StartAddress { get { return _FunctionCode4StartAddress; } }
        public int NumberOfParametersToRead { get { return _NumberOfParametersToRead; } }
        public int ParameterValueSizeInBytes { get { return _ParameterValueSizeInBytes; } }
        public ValueType ValueType { get { return _ValueType; } }

    }
}
