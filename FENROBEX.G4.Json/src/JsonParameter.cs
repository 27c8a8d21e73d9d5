using FENROBEX.Data.Measurements.Enums;
using FENROBEX.G4.Json.Enums;

namespace FENROBEX.G4.Json
{
    /// <summary>
    /// Json Parameter
    /// </summary>
    public class JsonParameter : JsonParameterBase
    {
        public JsonParameter()
        {
            // Every parameter starts as Common. Only a recognised measurement group in
            // TryParseParameter changes it.
            JParameterType = JsonParameterType.Common;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is reactive power.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is reactive power; otherwise, <c>false</c>.
        /// </value>
        public bool IsReactivePower { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is power factor
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is power factor; otherwise, <c>false</c>.
        /// </value>
        public bool IsPF { get; set; }


        /// <summary>
        /// Gets the CalculationBase.
        /// </summary>
        /// <value>
        /// The calculation base.
        /// </value>
        public CalculationBase Base { get; set; }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            JsonParameter parm = obj as JsonParameter;
            if ((object)parm == null)
            {
                return false;
            }
            // Equality uses only Name and Code, with ordinal comparison. The type, flags and Base
            // are not compared, which keeps Equals consistent with GetHashCode.
            if (this.Name == parm.Name && this.Code == parm.Code)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Name and Code must both be non-null, or this throws NullReferenceException.
            return this.Name.GetHashCode() ^ this.Code.GetHashCode();
        }

    }
}
