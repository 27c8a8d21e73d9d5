/*
 * Describes a parameter code that also carries a temperature type. The type is set once in the
 * constructor and only read after that. Equals first checks the object's type and then the
 * temperature type, and passes the remaining checks to ParameterCode. Clone makes a new instance
 * from the current property values.
 */
using System;

namespace FENROBEX.Server.Common.Data.Codes
{
    /// <summary>
    /// Temperature parameter code - store code details and its type
    /// </summary>
    public class TemperatureCode : ParameterCode
    {
        /// <summary>
        /// Has no setter, so the temperature type of an instance stays fixed after construction.
        /// </summary>
        private CodeTemperatureType _TemperatureType;

        /// <summary>
        /// Initializes a new instance of the TemperatureCode
        /// </summary>
        /// <param name="CodeName"></param>
        /// <param name="CodeGroup"></param>
        /// <param name="CodeAvailableAttributes"></param>
        /// <param name="CodeQuantityUnit"></param>
        /// <param name="TemperatureType"></param>
        public TemperatureCode(string CodeName, CodesGroup CodeGroup, CodesAttribute CodeAvailableAttributes,
            CodesQuantityUnit CodeQuantityUnit, CodeTemperatureType TemperatureType,
            AvgCalculationType AvgType)
            : base(CodeName, CodeGroup, CodeAvailableAttributes, CodeQuantityUnit, AvgType)
        {
            _TemperatureType = TemperatureType;
        }


        /// <summary>
        /// Returns temperature type of the code
        /// </summary>
        public CodeTemperatureType TemperatureType { get { return _TemperatureType; } }


        public override bool Equals(object obj)
        {
            // The `is` test fails for null, so null and objects of other types return false before
            // the cast below can throw.
            if (!(obj is TemperatureCode))
                return false;

            TemperatureCode otherCode = (TemperatureCode)obj;
            CodeTemperatureType otherCodeTemperatureType = otherCode.TemperatureType;

            // Two codes with different temperature types are unequal even when every base field
            // matches, and the base comparison is then skipped.
            if (otherCodeTemperatureType != TemperatureType)
                return false;

            return base.Equals(obj);
        }

        public override object Clone()
        {
            // build the new clone
            string clonedCodeName = CodeName;
            CodesGroup clonedCodeGroup = Group;
            CodesAttribute clonedCodeParameterAttribute = ParameterAttribute;
            CodesQuantityUnit clonedCodeQuantityUnit = QuantityUnit;
            AvgCalculationType clonedAvgCalculationType = AvgType;
            CodeTemperatureType clonedCodeTemperatureType = TemperatureType;

            // The constructor takes the temperature type before the averaging type, which is the
            // reverse of the order in which they are read above.
            TemperatureCode clonedCode = new TemperatureCode(clonedCodeName, clonedCodeGroup,
                                                    clonedCodeParameterAttribute, clonedCodeQuantityUnit,
                                                    clonedCodeTemperatureType, clonedAvgCalculationType);

            return clonedCode;
        }

    }
}
