using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.PQZIP.SignalDescriptors
{
    /// <summary>
    /// Common header shared by every signal descriptor; subclasses add the fields specific to their
    /// signal kind.
    /// </summary>
    public class SignalDescriptor
    {
        public BinaryParameter Paramater;
        public PQZIPEnumerations.DescriptorType DescType;
        public PQZIPEnumerations.SignalBaseType SignalType;
        public int ParameterCode;
        public ushort LengthOfRemainderOfDescriptor;
    }
}
