using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Data.Common.Values
{
    /// <summary>
    /// NoValue type is used to send config without real Value in JSON format
    /// </summary>
    public class NoValue : BaseValue
    {
        #region C Ctors

        public NoValue(FENROBEXType type) : base(type)
        {
        }

        public NoValue(string fenrobexTypeString) : base(fenrobexTypeString)
        {
        }

        #endregion C Ctors

        #region Methods

        public override int GetNumOfValues()
        {
            return 0;
        }

        #region override

        public static readonly string NO_VALUE_STRING = "NoValue";

        public override bool Equals(object obj)
        {
            // Only another NoValue can be equal, and then only if it has the same FENROBEXType.
            if (!(obj is NoValue))
            {
                return false;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The toString of the same Type
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return NoValue.NO_VALUE_STRING;
        }

        #endregion override

        /// <summary>
        /// NoValue string that is the JSON string
        /// </summary>
        public static string NoValueString
        {
            get
            {
                return NoValue.NO_VALUE_STRING;
            }
        }

        public override string ToStringOneWord()
        {
            return ToString();
        }

        /// <summary>
        /// NoValue is equal to itself (and to null) and smaller than any other value
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override int CompareTo(BaseValue other)
        {
            // Null counts as equal here, unlike BaseValue where null sorts last.
            if (other == null || other is NoValue)
            {
                return 0;
            }
            return -1;
        }

        #endregion Methods
    }
}
