/*
 * Groups the PQZIP format enumerations in one holder class: record kinds, signal and descriptor
 * kinds, simple parameter value types and byte order. SignalBaseType and DescriptorType take their
 * values 0 to 4 from SignalRecordType, so all three agree by number up to 4 and diverge above.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public class PQZIPEnumerations
    {
        #region Public Enumerations

        public enum SignalRecordType
        {
            SimpleRMS = 0,
            Complex = 1,
            Frequency = 2,
            DigitalInputOutputAndRelay = 3,
            Integer16Bit = 4,
            SimpleParameters = 5,
            SimpleParametersWithLossyCompression = 6,
            Transients = 7
        }

        /// <summary>
        /// From 5 on, numbering departs from SignalRecordType: SimpleParameters, for example, is 5
        /// there and 6 here.
        /// </summary>
        public enum SignalBaseType
        {
            Simple16 = SignalRecordType.SimpleRMS,
            Complex32 = SignalRecordType.Complex,
            Frequency = SignalRecordType.Frequency,
            DigitalInput = SignalRecordType.DigitalInputOutputAndRelay,
            DSPTimer = SignalRecordType.Integer16Bit,
            Frequency64Bit = 5,
            SimpleParameters = 6,
            SimpleParametersWithLossyCompression = 7,
            DigitalInputOuputAndRelay2 = 8,
            Transients = 60,
            /// <summary>
            /// Events has no explicit value, so it is 61, one past Transients.
            /// </summary>
            Events
        }

        /// <summary>
        /// Matches SignalBaseType by number from 0 to 8, but Transients is 9 here and 60 there, so
        /// a cast between the two does not carry Transients across.
        /// </summary>
        public enum DescriptorType
        {
            SimpleRMS = SignalRecordType.SimpleRMS,
            Harmonics = SignalRecordType.Complex,
            Frequency = SignalRecordType.Frequency,
            DigitalInput = SignalRecordType.DigitalInputOutputAndRelay,
            Integer16Bit = SignalRecordType.Integer16Bit,
            Frequency64Bit = 5,
            SimpleParameters = 6,
            SimpleParametersWithLossyCompression = 7,
            DigitalInputOutputAndRelay2 = 8,
            Transients = 9,
            Unknown = 10
        }

        public enum SimpleParameterType
        {
            Float32 = 0,
            Double = 1,
            Integer = 2,
            Ushort = 3,
            /// <summary>
            /// From Undefined on, values are implicit: Undefined is 4 and tempreture is 8.
            /// </summary>
            Undefined,
            unsigned,
            voltage,
            signed,
            tempreture
        }

        public enum Endian
        {
            Big = 0,
            Little = 1
        }

        /// <summary>
        /// Record kinds start at 1, so 0 is not a valid kind; Data2 follows EOF at 7, and Debug
        /// stands alone at 69.
        /// </summary>
        public enum PQZIPRecordType
        {
            Info = 1,
            Data = 2,
            Note = 3,
            Energy = 4,
            Event = 5,
            EOF = 6,
            Data2 = 7,
            Debug = 69
        }

        #endregion
    }
}
