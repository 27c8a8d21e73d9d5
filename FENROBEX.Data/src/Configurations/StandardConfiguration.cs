using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Data.Configurations
{
    /// <summary>
    /// Standard Configuration class
    /// </summary>
    public class StandardConfiguration : ConfigurationParameterBase
    {
        /// <summary>
        /// Standard Configuration parameter Enum
        /// </summary>
        private StandardConfigurationEnum _ParameterEnum;

        /// <summary>
        /// Constructor of StandardConfiguration
        /// </summary>
        /// <param name="standardEnum">Enumeration of Standard Configuration</param>
        /// <param name="type">Parameter data type</param>
        public StandardConfiguration(StandardConfigurationEnum standardEnum, FENROBEXType type) : base(standardEnum.ToString(), type)
        {
            // The name passed to the base is the enum's text, so the name and the enum stay in
            // step at construction.
            this._ParameterEnum = standardEnum;
        }

        /// <summary>
        /// Constructor of StandardConfiguration
        /// </summary>
        /// <param name="standardEnum">Enumeration of Standard Configuration.</param>
        /// <param name="type">Parameter data type.</param>
        /// <param name="details">Parameter details</param>
        public StandardConfiguration(StandardConfigurationEnum standardEnum, FENROBEXType type, ConfigurationParameterDetails details) : base(standardEnum.ToString(), type, details)
        {
            this._ParameterEnum = standardEnum;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="configuration">Object to copy.</param>
        public StandardConfiguration(StandardConfiguration configuration) : base(configuration.ParameterEnum.ToString(), configuration.ParameterType, configuration.Details)
        {
            // Copies the enum, type and Details; Details is passed on as the same reference.
            this._ParameterEnum = configuration.ParameterEnum;
        }

        /// <summary>
        /// Used for debug.
        /// </summary>
        /// <returns>Name of configuration.</returns>
        public override string ToString()
        {
            return ParameterEnum.ToString();
        }

        /// <summary>
        /// override Equals
        /// </summary>
        /// <param name="obj">Another object to compare with.</param>
        /// <returns>true if exactly similar.</returns>
        public override bool Equals(object obj)
        {
            StandardConfiguration parameter = obj as StandardConfiguration;
            if (parameter == null)
            {
                return false;
            }

            // Only the enum is compared; type and details are ignored, and a subclass instance
            // with the same enum can equal a plain one, while the subclass's own Equals would
            // return false the other way.
            return (this._ParameterEnum == parameter._ParameterEnum);
        }

        /// <summary>
        /// Hash code override.
        /// </summary>
        /// <returns>hash code value.</returns>
        public override int GetHashCode()
        {
            // Relies on the base hash; the enum can be changed by its setter while the base name
            // stays the same, so this hash may stop matching what Equals compares.
            return base.GetHashCode();
        }

        /// <summary>
        /// Return a clone.
        /// </summary>
        /// <returns>A copy of this configuration.</returns>
        public override ConfigurationParameterBase Clone()
        {
            // Always returns a plain StandardConfiguration, so event or network/feeder subclasses
            // lose their number and kind unless they override Clone.
            return new StandardConfiguration(this._ParameterEnum, this.ParameterType, this.Details);
        }
        /// <summary>
        /// Getter and setter to parameter enum
        /// </summary>
        public StandardConfigurationEnum ParameterEnum { get => _ParameterEnum; set => _ParameterEnum = value; }
    }
}
