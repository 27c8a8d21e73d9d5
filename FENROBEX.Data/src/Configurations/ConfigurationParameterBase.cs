namespace FENROBEX.Data.Configurations
{
    using System;

    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Units;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations.ConfigurationValues;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Configurations.Utilities;

    /// <summary>
    /// Abstruct class for all configuration parameters
    /// </summary>
    public abstract class ConfigurationParameterBase : IComparable
    {
        /// <summary>
        /// Parameter identified by its code and type. CompareTo only reports equal or not equal; it
        /// does not define an ordering.
        /// </summary>
        public abstract ConfigurationParameterBase Clone();

        public ConfigurationParameterBase(string parameterName, FENROBEXType parameterType)
        {
            this.ParameterCode = parameterName;
            this.ParameterType = parameterType;
            this.Details = null;
        }

        public ConfigurationParameterBase(string parameterName, FENROBEXType parameterType, ConfigurationParameterDetails details)
        {
            this.ParameterCode = parameterName;
            this.ParameterType = parameterType;
            this.Details = details;
        }

        public ConfigurationParameterBase(ConfigurationParameterBase config)
        {
            this.ParameterCode = config.ParameterCode;
            this.ParameterType = config.ParameterType;
            // Details are deep-copied; a null source gives an empty details object, not null.
            this.Details = new ConfigurationParameterDetails(config.Details);
            this.Nominal = config.Nominal;
            this.TimeStamp = config.TimeStamp;
        }

        public ConfigurationParameterBase(CustomConfiguration config)
        {
            this.ParameterCode = config.ParameterCode;
            this.ParameterType = config.ParameterType;
            // Details are shared with the source custom configuration, not copied.
            this.Details = config.Details;
            this.Nominal = config.Nominal;
            this.TimeStamp = config.TimeStamp;
        }

        /// <summary>
        /// Type of the current parameter
        /// </summary>
        public FENROBEXType ParameterType { get; set; }

        /// <summary>
        /// Details for the current parameter.
        /// </summary>
        public ConfigurationParameterDetails Details { get; set; }

        /// <summary>
        /// Nominal value for the current parameter or null if there is no nominal value.
        /// </summary>
        public Nullable<float> Nominal { get; set;}

        /// <summary>
        /// The general time stamp for a configuration or null if there isn't a timestamp (Mainly for standard configurations).
        /// </summary>
        public Nullable<long> TimeStamp { get; set; }

        /// <summary>
        /// Code of the current parameter.
        /// </summary>
        public string ParameterCode { get; set; }

        /// <summary>
        /// compares two FENROBEXConfigurationParameterBase
        /// </summary>
        /// <param name="obj">Object to compare to</param>
        /// <returns>0 If both this and obj are equal <br/>
        /// Positive if this is greater than obj <br/>
        /// negative if this is less than obj </returns>
        public int CompareTo(object obj)
        {
            ConfigurationParameterBase otherParam = obj as ConfigurationParameterBase;
            if (otherParam == null)
                return 1;

            // Any difference returns 1, so sorting with this comparer gives no meaningful order.
            if (otherParam.ParameterCode != this.ParameterCode)
                return 1;

            if (otherParam.ParameterType != this.ParameterType)
                return 1;
            
            return 0;
        }

        public override bool Equals(object obj)
        {
            if (this.CompareTo(obj) == 0)
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            // Hashing uses only the code, matching Equals, which also requires the type;
            // parameters with the same code and a different type share a bucket. A null code
            // throws here.
            return this.ParameterCode.GetHashCode();
        }

        public override string ToString()
        {
            return ParameterCode;
        }
    }
}
