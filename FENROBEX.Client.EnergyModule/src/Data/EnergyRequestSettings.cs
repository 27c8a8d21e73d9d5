/*
 * Describes an energy data request: its time range, resolution and sub-resolution, comparison
 * flag, requested point count and energy interval.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Data.TOU;
using TelroLor;
using FENROBEX.Client.EnergyModule.Data.Enums;

namespace FENROBEX.Client.EnergyModule.Data
{
        public class EnergyRequestSettings
    {
        public PQZDateTime Start { get; set; }
        public PQZDateTime End { get; set; }
        public Enums.Resolution Resolution { get; set; }
        public Enums.Resolution SubResolution { get; set; }
        public bool CompareTo { get; set; }
        public int WhishedPoints { get; set; }
        public EnergyIntervalEnum Interval { get; set; }


        /// <summary>
        /// Maps the current Interval value to its synchronized interval through EnergyUtils each
        /// time it is called.
        /// </summary>
        public IntervalSynchronized GetIntervalSync()
        {
            return EnergyUtils.ConvertEnergyIntervalToSyncInterval(Interval);
        }
    }
}
