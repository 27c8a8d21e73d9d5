using System;

namespace FENROBEX.Server.Common.Data.Codes
{
    /// <summary>
    /// User value parameter code - a binary based code of one user value channel. The channel takes
    /// part in equality.
    /// </summary>
    public class UserValueCode : BinaryBaseCode
    {
        private int _Channel;

        public UserValueCode(string CodeName, CodesGroup CodeGroup, BinaryBasedBasicCodesType CodeBinaryBasedBasicCodes,
            CodesAttribute CodeAvailableAttributes, CodesQuantityUnit CodeQuantityUnit, CodesComputationType ComputationType,
            int Channel, AvgCalculationType AvgType)
            : base(CodeName, CodeGroup, CodeBinaryBasedBasicCodes, CodeAvailableAttributes, CodeQuantityUnit, ComputationType, AvgType)
        {
            _Channel = Channel;
        }

        /// <summary>
        /// Channel Number for this user value code
        /// </summary>
        public int Channel
        {
            get { return _Channel; }
        }

        public override object Clone()
        {
            return new UserValueCode(CodeName, Group, BinaryBasedBasicCodes, ParameterAttribute, QuantityUnit, ComputationType,
                Channel, AvgType);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is UserValueCode))
                return false;

            if (((UserValueCode)obj).Channel != Channel)
                return false;

            return base.Equals(obj);
        }
    }
}
