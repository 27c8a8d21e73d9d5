/*
 * Holds descriptive metadata for a configuration parameter: allowed values, range, units,
 * description, group, limits and edit flags. The copy constructor, which Clone also uses, gives
 * the copy its own Values list and its own range object, and the list keeps the same value
 * elements. Equals compares the values as an unordered collection with matching counts, plus the
 * range, units, description and two of the flags.
 */
namespace FENROBEX.Data.Configurations
{
    using System.Collections.Generic;

    using FENROBEX.Data.Common.Units;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations.Utilities;

    /// <summary>
    /// Details of a configuration parameter.
    /// </summary>
    public class ConfigurationParameterDetails
    {
        /// <summary>
        /// Init a new instance of <see cref="ConfigurationParameterDetails"/>.
        /// </summary>
        public ConfigurationParameterDetails()
        {
            this.IsDeviceParameter = false;
            this.IsAdminCanEdit = false;
        }

        /// <summary>
        /// Init a new instance of <see cref="ConfigurationParameterDetails"/>.
        /// </summary>
        /// <param name="details"> details to copy data from.</param>
        public ConfigurationParameterDetails(ConfigurationParameterDetails details)
        {
            // With a null source every property keeps its default, so Values and Range are null
            // and the flags are false.
            if (details != null)
            {
                // A null source list becomes an empty list, and Equals treats null and empty
                // Values as different, so such a copy does not equal its source.
                if (details.Values == null)
                {
                    this.Values = new List<BaseValue>();
                }
                else
                {
                    this.Values = new List<BaseValue>(details.Values);
                }

                this.IsValuesExtendable = details.IsValuesExtendable;
                if (details.Range != null)
                {
                    // The copy gets a new range built from the source's From and To; a null source
                    // range stays null.
                    this.Range = new ConfigurationRange(details.Range.From, details.Range.To);
                }

                // Group, MinValue and MaxValue are not carried over, so they are null in the copy.
                this.Units = details.Units;
                this.Description = details.Description;
                this.IsDeviceParameter = details.IsDeviceParameter;
                this.IsAdminCanEdit = details.IsAdminCanEdit;
            }
        }

        internal ConfigurationParameterDetails Clone()
        {
            return new ConfigurationParameterDetails(this);
        }

        public List<BaseValue> Values { get; set; }

        public bool IsValuesExtendable { get; set; }

        public ConfigurationRange Range { get; set; }

        public UnitBase Units { get; set; }

        public string Description { get; set; }

        public bool IsDeviceParameter { get; set; }

        public bool IsAdminCanEdit { get; set; }

        public string Group { get; set; }

        public BaseValue MinValue { get; set; }

        public BaseValue MaxValue { get; set; }

        public override bool Equals(object obj)
        {
            ConfigurationParameterDetails other = obj as ConfigurationParameterDetails;
            if (other == null)
            {
                return false;
            }

            // Null Values on both sides count as equal; null on only one side makes the objects
            // unequal.
            if (this.Values == null || other.Values == null)
            {
                if (this.Values != null || other.Values != null)
                {
                    return false;
                }
            }
            else
            {
                if (this.Values.Count != other.Values.Count)
                {
                    return false;
                }

                // Order is ignored because each element is looked up with Contains. With equal
                // counts, repeated elements can match: [a, b, b] and [a, a, b] compare equal.
                foreach (BaseValue value in other.Values)
                {
                    if (!this.Values.Contains(value))
                    {
                        return false;
                    }
                }
            }

            if (!this.IsValuesExtendable.Equals(other.IsValuesExtendable))
            {
                return false;
            }

            // Null on one side only makes the objects unequal; otherwise the range's own Equals
            // decides.
            if (this.Range == null || other.Range == null)
            {
                if (this.Range != null || other.Range != null)
                {
                    return false;
                }
            }
            else if (!this.Range.Equals(other.Range))
            {
                return false;
            }

            if (this.Units == null || other.Units == null)
            {
                if (this.Units != null || other.Units != null)
                {
                    return false;
                }
            }
            else if (!this.Units.Equals(other.Units))
            {
                return false;
            }

            if (this.Description == null || other.Description == null)
            {
                if (this.Description != null || other.Description != null)
                {
                    return false;
                }
            }
            else if (!this.Description.Equals(other.Description))
            {
                return false;
            }

            // IsAdminCanEdit, Group, MinValue and MaxValue take no part in equality.
            if (!this.IsDeviceParameter.Equals(other.IsDeviceParameter))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Uses the reference-based hash inherited from object, not the fields that Equals
            // compares.
            return base.GetHashCode();
        }
    }
}
