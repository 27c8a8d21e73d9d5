/*
 * Base signal descriptor fields, with constants giving the byte widths of the descriptor type,
 * parameter code and remainder-length fields.
 */
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.PQZIP.SignalDescriptors
{
    public class SignalDescriptor
    {
        public const byte DESCRIPTOR_TYPE_LENGTH = 1;
        public const byte PARAMETER_CODE_LENGTH = 2;
        public const byte LENGTH_OF_REMAINDER_OF_DESCRIPTOR_LENGTH = 1;

        public BinaryParameter Paramater;
        public PQZIPEnumerations.DescriptorType DescType;
        public PQZIPEnumerations.SignalBaseType SignalType;
        public int ParameterCode;
        public ushort LengthOfRemainderOfDescriptor;
    }
}
