/*
 * Holds the IEEE 519 settings read from the component's last configuration, with defaults for
 * values that are missing. The engine builds it only while ConfigurationsIEEE519Individual is
 * still null. It uses the five-argument constructor for harmonic phase magnitude measurements and
 * the three-argument one otherwise. It later reads the short-circuit current, load current, pulse
 * count and even-harmonic factor from it to compute a current distortion limit.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.EventDetectionModule.IEEE519
{
    public class CalculatedConfigIEEE519Individual : CalculatedConfigurations
    {
        public double VoltageLevel { get; private set; }
        public int NumOfPulsesInPCC { get; private set; }
        public float EvenHarmonicMultFactor { get; private set; }
        public float ShortCircuitCurrent { get; private set; }
        public LoadCurrentIntervalEnum DemandIntervalInMinType { get; private set; }
        /// <summary>
        /// Neither constructor sets this, so it stays 0 until assigned; the engine passes it as Il
        /// to the limit lookups.
        /// </summary>
        public float MaximumDemandLoadCurrent { get; set; }
        public float LowLimitCategory { get; set; }
        public Dictionary<PhaseMeasurementEnum, double> PhaseToIlValMap { get; set; }//If Phase is null Each phase will have the same Val = Calculated IL
        /// <summary>
        /// of ISC / IL
        /// </summary>
        public float IscIlRatioVal { get; private set; }

        public CalculatedConfigIEEE519Individual(double voltageLevel, LoadCurrentIntervalEnum demandIntervalInMinType, float shortCircuitCurrent)
        {
            // A NaN voltage level, the engine's value when none is configured, falls back to 250.
            this.VoltageLevel = double.IsNaN(voltageLevel) ? 250 : voltageLevel;
            this.DemandIntervalInMinType = demandIntervalInMinType == LoadCurrentIntervalEnum.SyncInterval15MIN ? LoadCurrentIntervalEnum.SyncInterval15MIN : demandIntervalInMinType;
            this.ShortCircuitCurrent = shortCircuitCurrent;
        }

        public CalculatedConfigIEEE519Individual(double voltageLevel, int numOfPulsesInPCC, float evenHarmonicMultFactor, float shortCircuitCurrent, LoadCurrentIntervalEnum demandIntervalInMinType)
            : this(voltageLevel, demandIntervalInMinType, shortCircuitCurrent)
        {
            // A pulse count of 0 becomes 6. With 6 pulses the engine's odd-harmonic factor
            // sqrt(6/6) is 1 and is not applied. The three-argument constructor leaves this at 0.
            this.NumOfPulsesInPCC = (numOfPulsesInPCC == 0) ? 6 : numOfPulsesInPCC;
            this.EvenHarmonicMultFactor = float.IsNaN(evenHarmonicMultFactor) ? .25f : evenHarmonicMultFactor;//Even order harmonics are limited to 25 % of the odd harmonic limits above. 
        }

        /// <summary>
        /// Calculate Isc/Il
        /// </summary>
        /// <param name="Il">The il.</param>
        /// <param name="shortCircuitCurrent">The short circuit current.</param>
        public void CalculateIlIscRatio(float Il, float shortCircuitCurrent)
        {
            // A NaN load current or a zero short-circuit current gives the default ratio 50. A
            // zero Il with a non-zero current reaches the division and gives infinity.
            if (float.IsNaN(Il) || shortCircuitCurrent == 0)
            {
                IscIlRatioVal = 50;
                return;
            }
            // Example: 1000 / 20 gives 50.
            this.IscIlRatioVal = shortCircuitCurrent / Il;
        }
    }
}
