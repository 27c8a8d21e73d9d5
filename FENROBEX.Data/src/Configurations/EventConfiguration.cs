using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Data.Configurations
{
    /// <summary>
    /// Event Configuration class
    /// </summary>
    public class EventConfiguration : StandardConfiguration
    {
        /// <summary>
        /// Constructor of Event Configuration
        /// </summary>
        /// <param name="configuration">Standard Configuration object</param>
        /// <param name="eventNumber">The event number</param>
        public EventConfiguration(StandardConfiguration configuration, uint eventNumber) : base(configuration.ParameterEnum, configuration.ParameterType)
        {
            // Only the enum and type are taken from the given configuration; its Details are not
            // carried over.
            this.EventNumber = eventNumber;
        }

        /// <summary>
        /// Constructor of Event Configuration
        /// </summary>
        /// <param name="standardEnum">Enumeration of static parameters, used as the name</param>
        /// <param name="type">Type of the data</param>
        /// <param name="eventNumber">The event number</param>
        public EventConfiguration(StandardConfigurationEnum standardEnum, FENROBEXType type, uint eventNumber) : base(standardEnum, type)
        {
            this.EventNumber = eventNumber;
        }

        /// <summary>
        /// Event number
        /// </summary>
        public uint EventNumber { get; private set; }

        /// <summary>
        /// Used for debug 
        /// </summary>
        /// <returns>Config Name</returns>
        public override string ToString()
        {
            // Example: parameter X with event 3 gives "X_EV_3".
            return this.ParameterEnum.ToString() + "_EV_" + EventNumber.ToString();
        }


        /// <summary>
        /// override equal function specilaity for this class
        /// </summary>
        /// <param name="obj">Another object to compare with.</param>
        /// <returns>true if the event number and the parameter are the same.</returns>
        public override bool Equals(object obj)
        {
            EventConfiguration parameter = obj as EventConfiguration;
            if (parameter == null)
            {
                return false;
            }
            // base.Equals compares only the parameter enum, so equality here means same enum and
            // same event number.
            return (parameter.EventNumber.Equals(this.EventNumber) && base.Equals(obj));
        }

        /// <summary>
        /// override HashCode function specilaity for this class
        /// </summary>
        /// <returns>The HashCode</returns>
        public override int GetHashCode()
        {
            // Adding the two hashes can overflow; in an unchecked context this wraps around rather
            // than throwing.
            return this.EventNumber.GetHashCode() + base.GetHashCode();
        }
    }
}
