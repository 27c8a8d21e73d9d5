namespace FENROBEX.Data.Configurations
{
    using System;

    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations.Enums;

    /// <summary>
    /// A parameter together with its current value, status and optional timestamp. Equality covers
    /// all four, so two entries with the same value but different timestamps are not equal.
    /// </summary>
    public class ConfigurationParameterAndValue
    {
        #region Properties

        public ConfigurationParameterBase ConfigurationParameter { get; private set; }

        public BaseValue ConfigurationValue { get; set; }

        public PQZStatus Status { get; set; }

        public long? Timestamp { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Init a new instance of <see cref="ConfigurationParameterAndValue"/>.
        /// </summary>
        /// <param name="configParam"> configuration parameter object.</param>
        /// <param name="configValue"> configuration value object. </param>
        /// <param name="status"> status of the current configuration.</param>
        /// <param name="timestamp"> time stamp in utc format.</param>
        public ConfigurationParameterAndValue(ConfigurationParameterBase configParam, BaseValue configValue, PQZStatus status = PQZStatus.OK, long? timestamp = null)
        {
            this.ConfigurationParameter = configParam;
            this.ConfigurationValue = configValue;
            this.Timestamp = timestamp;
            this.Status = status;
        }

        /// <summary>
        /// Init a new instance of <see cref="ConfigurationParameterAndValue"/>.
        /// </summary>
        /// <param name="configParam"> configuration parameter object</param>
        /// <param name="status"> status of the current configuration.</param>
        /// <param name="timestamp"> time stamp in utc format. </param>
        public ConfigurationParameterAndValue(ConfigurationParameterBase configParam, PQZStatus status = PQZStatus.OK, long? timestamp = null)
        {
            this.ConfigurationParameter = configParam;
            this.Status = status;
            this.Timestamp = timestamp;
        }

        /// <summary>
        /// Init a new instance of <see cref="ConfigurationParameterAndValue"/>.
        /// </summary>
        /// <param name="stdParam"> standard configuration enum.</param>
        /// <param name="configValue"> configuration value object.</param>
        /// <param name="timestamp"> time stamp in utc format.</param>
        public ConfigurationParameterAndValue(StandardConfigurationEnum stdParam, BaseValue configValue, long? timestamp = null)
        {
            this.ConfigurationParameter = StandardConfigurationMapping.Instance.GetParameterBase(stdParam);
            this.ConfigurationValue = configValue;
            this.Timestamp = timestamp;
        }

        /// <summary>
        /// Init a new instance of <see cref="ConfigurationParameterAndValue"/>.
        /// </summary>
        /// <param name="paramValue"> a <see cref="ConfigurationParameterAndValue"/> to copy data from.</param>
        public ConfigurationParameterAndValue(ConfigurationParameterAndValue paramValue)
        {
            // Shallow copy: the parameter and value objects are shared with the source, not
            // duplicated.
            this.ConfigurationParameter = paramValue.ConfigurationParameter;
            this.ConfigurationValue = paramValue.ConfigurationValue;
            this.Status = paramValue.Status;
            this.Timestamp = paramValue.Timestamp;
        }
        #endregion

        #region public methods

        public override bool Equals(object obj)
        {
            ConfigurationParameterAndValue paramValue = obj as ConfigurationParameterAndValue;
            if (paramValue == null)
            {
                return false;
            }

            if (!this.ConfigurationParameter.Equals(paramValue.ConfigurationParameter))
            {
                return false;
            }

            if (!this.Status.Equals(paramValue.Status))
            {
                return false;
            }

            // Two null values count as equal; one null and one non-null do not.
            if (this.ConfigurationValue == null || paramValue.ConfigurationValue == null)
            {
                if (this.ConfigurationValue != null || paramValue.ConfigurationValue != null)
                {
                    return false;
                }                
            }
            else if (!this.ConfigurationValue.Equals(paramValue.ConfigurationValue))    
            {
                return false;
            }

            if (this.Status != paramValue.Status)
            {
                return false;
            }

            if (!this.Timestamp.Equals(paramValue.Timestamp))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // A null value is left out of the hash so that entries without a value can still be
            // hashed.
            if (this.ConfigurationValue != null)
            {
                return this.ConfigurationParameter.GetHashCode() ^ this.Status.GetHashCode() ^ this.ConfigurationValue.GetHashCode() ^ this.Timestamp.GetHashCode();
            }

            return this.ConfigurationParameter.GetHashCode() ^ this.Status.GetHashCode() ^ this.Timestamp.GetHashCode();
        }

        public void UpdateValue(BaseValue value)
        {
            this.ConfigurationValue = value;
        }

        public override string ToString()
        {
            // Throws NullReferenceException when no value has been set.
            return this.ConfigurationValue.ToString();
        }
        #endregion
    }
}
