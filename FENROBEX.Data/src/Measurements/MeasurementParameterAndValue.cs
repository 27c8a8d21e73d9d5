namespace FENROBEX.Data.Measurements
{
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;

    /// <summary>The measurement parameter and value.</summary>
    public class MeasurementParameterAndValue
    {
        /// <summary>Initializes a new instance of the <see cref="MeasurementParameterAndValue"/> class.</summary>
        /// <param name="param">The param.</param>
        /// <param name="value">The value.</param>
        /// <param name="status">The status.</param>
        public MeasurementParameterAndValue(MeasurementParameterBase param, BaseValue value, PQZStatus status = PQZStatus.OK)
        {
            this.MeasurementParameter = param;
            this.MeasurementValue = value;
            this.Status = status;
        }

        /// <summary>Initializes a new instance of the <see cref="MeasurementParameterAndValue"/> class.</summary>
        /// <param name="param">The param.</param>
        /// <param name="status">The status.</param>
        public MeasurementParameterAndValue(MeasurementParameterBase param, PQZStatus status = PQZStatus.OK)
        {
            // MeasurementValue stays null with this constructor.
            this.MeasurementParameter = param;
            this.Status = status;
        }

        /// <summary>Gets the measurement parameter.</summary>
        public MeasurementParameterBase MeasurementParameter { get; private set; }

        /// <summary>Gets the measurement value.</summary>
        public BaseValue MeasurementValue { get; private set; }

        /// <summary>Gets the status.</summary>
        public PQZStatus Status { get; private set; }

        /// <summary>The get base data value.</summary>
        /// <returns>The <see cref="BaseDataValue{T}"/>.</returns>
        public BaseDataValue<T> GetBaseDataValue<T>()
        {
            // Returns null when there is no value or the value is not a BaseDataValue<T>.
            return this.MeasurementValue as BaseDataValue<T>;
        }

        #region equal code
        /// <summary>The equals.</summary>
        /// <param name="obj">The obj.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool Equals(object obj)
        {
            // The parameter and status must match. Values are compared only when both sides have
            // one, so a missing value matches any value.
            var other = obj as MeasurementParameterAndValue;
            if (other == null)
            {
                return false;
            }

            if (!this.MeasurementParameter.Equals(other.MeasurementParameter))
            {
                return false;
            }

            if (!this.Status.Equals(other.Status))
            {
                return false;
            }

            if (!this.Status.Equals(other.Status))
            {
                return false;
            }

            if (this.MeasurementValue != null && other.MeasurementValue != null)
            {
                if (!this.MeasurementValue.Equals(other.MeasurementValue))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>The get hash code.</summary>
        /// <returns>The <see cref="int"/>.</returns>
        public override int GetHashCode()
        {
            // The value contributes to the hash only when present.
            if (this.MeasurementValue != null)
            {
                return this.MeasurementParameter.GetHashCode() ^
                       this.Status.GetHashCode() ^
                       this.MeasurementValue.GetHashCode();
            }

            return this.MeasurementParameter.GetHashCode() ^ this.Status.GetHashCode();
        }
        #endregion
    }
}
