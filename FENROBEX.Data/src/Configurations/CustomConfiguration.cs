namespace FENROBEX.Data.Configurations
{
    using System;

    using FENROBEX.Data.Configurations.Enums;
    /// <summary>
    /// Parameter defined by a free-form code rather than the standard mapping.
    /// </summary>
    public class CustomConfiguration : ConfigurationParameterBase
    {
        /// <summary>
        /// Init a new instance of <see cref="CustomConfiguration"/>.
        /// </summary>
        /// <param name="ParameterCode">The parameter code</param>
        /// <param name="ParameterType">The parameter type.</param>
         public CustomConfiguration(string ParameterCode, FENROBEXType ParameterType)
             : base(ParameterCode, ParameterType)
        {
        }

        /// <summary>
        /// Init a new instance of <see cref="CustomConfiguration"/>.
        /// </summary>
        /// <param name="ParameterCode">The parameter code</param>
        /// <param name="ParameterType">The parameter type.</param>
        /// <param name="details">The parameter details.</param>
        public CustomConfiguration(string ParameterCode, FENROBEXType ParameterType, ConfigurationParameterDetails details)
            : base(ParameterCode, ParameterType, details)
        {
        }

        /// <summary>
        /// Init a new instance of <see cref="CustomConfiguration"/>.
        /// </summary>
        /// <param name="ParameterCode">The parameter code</param>
        /// <param name="ParameterType">The parameter type.</param>
        public CustomConfiguration(CustomConfigurationEnum ParameterCode, FENROBEXType ParameterType)
            : base(ParameterCode.ToString(), ParameterType)
        {
        }

        /// <summary>
        /// Init a new instance of <see cref="CustomConfiguration"/>.
        /// </summary>
        /// <param name="ParameterCode">The parameter code</param>
        /// <param name="ParameterType">The parameter type.</param>
        /// <param name="details">The parameter details.</param>
        public CustomConfiguration(CustomConfigurationEnum ParameterCode, FENROBEXType ParameterType, ConfigurationParameterDetails details)
            : base(ParameterCode.ToString(), ParameterType, details)
        {
        }

        public override ConfigurationParameterBase Clone()
        {
            // The code is passed through ToString, which returns ParameterCode. Details are cloned
            // when present. Nominal and TimeStamp are not carried over.
            return new CustomConfiguration(this.ToString(), this.ParameterType, Details?.Clone());
        }

        /// <summary>
        /// Get the custom config enum.
        /// </summary>
        public CustomConfigurationEnum? ParameterEnum
        {
            get
            {
                CustomConfigurationEnum param;
                // Enum.TryParse also accepts numeric strings, so a code such as "5" maps to an
                // enum value even when it is not a defined name. Codes that do not parse give
                // null.
                if (Enum.TryParse(ParameterCode, out param))
                    return param;
                return null;
            }
        }
    }
}
