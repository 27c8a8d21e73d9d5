using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Common.EventDetectionModule.IEEE519
{
    /// <summary>
    /// Selects the Isc/Il limit table by nominal voltage, then applies the IEEE 519 harmonic
    /// scaling.
    /// </summary>
    public class NominalToThresholds
    {  /// <summary>
       /// Dictionary of ValRange(explain category) to class IEEE519EventsLimits
       /// </summary>
       
        public Dictionary<ValRange, IEEE519EventsLimits> NominalRangeToLimitsMap { get; private set; }

        public NominalToThresholds(Dictionary<ValRange, IEEE519EventsLimits> nominalRangeToLimit)
        {
            this.NominalRangeToLimitsMap = nominalRangeToLimit;
        }
        /// <summary>
        /// Gets the harmonic limits for the given harmonic number.
        /// </summary>
        /// <param name="harmonicNum">The harmonic number.</param>
        /// <param name="Isc">The isc value (given by user via OS-UR)</param>
        /// <param name="evenHarmonicMultFactor">The even harmonic mult factor.set at config class to multiply the odd harmonic outputs's</param>
        /// <param name="oddHarmonicMultFactor">The odd harmonic mult factor.set at config class to multiply the pulses transfors after it goes through general calculations</param>
        /// <param name="Il">The il value(given by user via os-ur)</param>
        /// <param name="isNeedToMultOddHarmonic">In cases where the pulses is bigger then 6 needs to mutiply the odd harmonics as well</param>
        /// <param name="harmonicLimit">The harmonic limit after calculations</param>
        public void GetHarmonicLimits(int harmonicNum, float Isc, float evenHarmonicMultFactor, float oddHarmonicMultFactor
            , float Il, float nominalVal, bool isNeedToMultOddHarmonic, out float harmonicLimit)
        {

           // If no nominal range matches, valRange is null and the dictionary indexer throws
           // ArgumentNullException.
           ValRange valRange= GetRelevantNominalRange(nominalVal, NominalRangeToLimitsMap);
           IEEE519EventsLimits limits = NominalRangeToLimitsMap[valRange];

            double IscDevidedByIl = double.NaN;
            if (float.IsNaN(Isc))
            {
                // An unknown Isc uses a fixed ratio of 50. An Isc with Il = 0 gives infinity
                // instead, which can match only an unbounded range.
                IscDevidedByIl = 50;
            }
            else 
            {
                IscDevidedByIl = Isc / Il;
            }
            float harmonicTempLimitVal = limits.GetRelavantThresholdLimit(IscDevidedByIl);

            // The table value is scaled according to whether the harmonic is odd or even. A NaN
            // from the table passes through as NaN.
            harmonicLimit = GetFinalHarmonicLimit(harmonicNum, harmonicTempLimitVal, oddHarmonicMultFactor, evenHarmonicMultFactor, isNeedToMultOddHarmonic);
           
        }
        /// <summary>
        /// Gets the distortion limits.
        /// </summary>
        /// <param name="Isc">The isc value (given by user via OS-UR)</param>
        /// <param name="Il">The Il value (given by user via OS-UR)</param>
        /// <param name="nominalVal">The nominal value.</param>
        /// <param name="distortionLimit">The distortion limit.</param>
        public void GetDistortionLimits(float Isc,float Il,float nominalVal, out float distortionLimit)
        {
                ValRange valRange = GetRelevantNominalRange(nominalVal, NominalRangeToLimitsMap);

               IEEE519EventsLimits limits = NominalRangeToLimitsMap[valRange];

            double IscDevidedByIl = double.NaN;
            // This uses the same ratio fallback as the harmonic path: 50 when Isc is NaN.
            if (float.IsNaN(Isc))
            {
                IscDevidedByIl = 50;
            }
            else
            {
                IscDevidedByIl = Isc / Il;
            }
            distortionLimit = limits.GetRelavantThresholdLimit(IscDevidedByIl);

        }
        /// <summary>
        /// Gets the relevant nominal range for the explain based on the given nominal nominal voltage 
        /// </summary>
        /// <param name="nominalVal">The nominal value.</param>
        /// <param name="nominalRangeToLimits">The nominal range to limits.</param>
        /// <returns>The relevant nomianl voltage for the explain in set</returns>
        private ValRange GetRelevantNominalRange(float nominalVal, Dictionary<ValRange, IEEE519EventsLimits> nominalRangeToLimits)
        {
            // The first nominal range that contains the voltage is used. For example, 250 V picks
            // whichever range covers 250.
            foreach (KeyValuePair<ValRange, IEEE519EventsLimits> pair in nominalRangeToLimits)
            {
                ValRange valRange = pair.Key;
                switch (valRange.RangeType)
                {

                    case RangeEnum.OpenOpen:
                        if (valRange.MinVal < nominalVal && nominalVal < valRange.MaxVal)
                        {
                            return valRange;
                        }
                        break;
                    case RangeEnum.OpenClosed:
                        if (valRange.MinVal < nominalVal && nominalVal <= valRange.MaxVal)
                        {
                            return valRange;
                        }
                        break;
                    case RangeEnum.ClosedOpen:
                        if (valRange.MinVal <= nominalVal && nominalVal < valRange.MaxVal)
                        {
                            return valRange;
                        }
                        break;
                    case RangeEnum.ClosedClosed:
                        if (valRange.MinVal <= nominalVal && nominalVal <= valRange.MaxVal)
                        {
                            return valRange;
                        }
                        break;
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the final harmonic limit.
        /// </summary>
        /// <param name="harmonicNum">The harmonic number.</param>
        /// <param name="harmonicTempLimitVal">The harmonic temporary limit value.</param>
        /// <param name="oddHarmonicMultFactor">The odd harmonic mult factor.set at config class to multiply the odd harmonic outputs's.</param>
        /// <param name="evenHarmonicMultFactor">The even harmonic mult factor.set at config class to multiply the pulses transfors after it goes through general calculations.</param>
        /// <param name="isNeedToMultOddHarmonic">In cases where the pulses is bigger then 6 needs to mutiply the odd harmonics as well.</param>
        /// <returns>The final harmonic limit</returns>
        private float GetFinalHarmonicLimit(int harmonicNum, float harmonicTempLimitVal, float oddHarmonicMultFactor, float evenHarmonicMultFactor, bool isNeedToMultOddHarmonic)
        {
            //(i.Even harmonic orders  current   from standard tableMultiple value of even harmonics by 0.25 except when the system has 5 % or more DC components as a result of solid state uses.
            //    6 pulse converter systems have 12 harmonic order characteristics
            //    12 pulse converter systems have 24 harmonic order characteristics
            //   If system has 5 % or more DC components: Tabulated values in Table 10.3 shall be not changed (multiplying factor = 0.25)
            //    If System has 5 % AC components: Multiply the values shown in Table 10.3 by 0.25 to determine the even harmonic values

            //iii.Odd harmonic  higher than the 10-12 harmonic( general 37-71 depend on  pulse converter systems) current  from standard table
            //    If system has up to 5 % AC or DC characteristics (general 5.3-37 depend on pulse converter systems) :  multiply the values shown in Table 10.3 by 0.85.
            //    Even order harmonics are limited to 25 % of the odd harmonic limits above.
            //    Current distortions that result in a direct current offset (e.g., half-wave converters) are not allowed.

            float finalHarmonicLimit = float.NaN;
            // Even harmonics always get the even factor, so with a table value of 4.0 and 0.25 the
            // limit is 1.0.
            if (harmonicNum % 2 == 0)
            {
                finalHarmonicLimit = harmonicTempLimitVal * evenHarmonicMultFactor;
            }
            else // if its an odd harmonic - need to check if it needs to be multiplied by a factor
            {
                if (isNeedToMultOddHarmonic)
                {
                    // For 12 pulses, 4.0 × sqrt(2) gives about 5.66.
                    finalHarmonicLimit = harmonicTempLimitVal * oddHarmonicMultFactor;
                }
                else
                {
                    finalHarmonicLimit = harmonicTempLimitVal;
                }
            }

            return finalHarmonicLimit;
        }
    }
}
