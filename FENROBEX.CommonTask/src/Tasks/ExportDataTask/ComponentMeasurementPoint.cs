using System;

namespace FENROBEX.Data.Tasks.ExportDataTask
{
    /// <summary>
    /// Class which contains the selected component ID and the feeder ID.
    /// </summary>
    public class ComponentMeasurementPoint : IEquatable<ComponentMeasurementPoint>
    {
        /// <summary>
        /// Gets/Sets the Feeder ID.
        /// </summary>
        public uint FeederID { get; set; }
        /// <summary>
        /// Gets/Sets the Selected Component ID.
        /// </summary>
        public Guid SelectedCompID { get; set; }

        /// <summary>
        /// Constructor that receives the selected component ID and the feeder ID.
        /// </summary>
        public ComponentMeasurementPoint(Guid selectedCompID, uint feederID)
        {
            SelectedCompID = selectedCompID;
            FeederID = feederID;
        }

        /// <summary>
        /// Compares based on the feeder ID and the selected component ID.
        /// </summary>
        public bool Equals(ComponentMeasurementPoint other)
        {
            // A null argument is never equal.
            if (other != null)
            {
                // Two points are equal only when both the feeder and the component match, the same
                // two fields the hash uses.
                if (FeederID == other.FeederID)
                {
                    return SelectedCompID.Equals(other.SelectedCompID);
                }

                return false;
            }
            else return false;
        }

        /// <summary>
        /// Returns the hash code of this instance.
        /// </summary>
        /// <returns>The hash code of this instance</returns>
        public override int GetHashCode()
        {
            // Keeps the uint-to-int cast from throwing in a checked build; 4294967295 becomes -1.
            unchecked
            {
                // The properties have setters, so changing one after the point is stored in a
                // hashed collection makes it unfindable.
                return (int)FeederID ^ SelectedCompID.GetHashCode();
            }
        }
    }
}
