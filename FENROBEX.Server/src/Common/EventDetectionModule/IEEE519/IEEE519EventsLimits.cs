/*
 * Maps ranges of the Isc/Il ratio to one current limit for a single nominal voltage band.
 * NominalToThresholds first picks the band by voltage, then calls the lookup here with the ratio,
 * or with 50 when the short-circuit current is NaN. The lookup is a linear scan that returns the
 * limit of the first range containing the ratio.
 */
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.EventDetectionModule.IEEE519
{
    public class IEEE519EventsLimits
    {
        /// <summary>
        /// Dictionary of ValRange(exlpain category) to Isc/Il(float value of exlpain range)
        /// </summary>
        public Dictionary<ValRange,float> ValRangeToLimitMap { get; private set; }

        public IEEE519EventsLimits(Dictionary<ValRange,float> valRangeToLimitMap)
        {
            this.ValRangeToLimitMap = valRangeToLimitMap;
        }

        /// <summary>
        /// Gets the relevant Ieee 519 threshold limit.
        /// </summary>
        /// <param name="IscDevidedByIl">IscDevidedByIl value (given by user via os-ur)</param>
        /// <returns></returns>
        public float GetRelavantThresholdLimit(double IscDevidedByIl)
        {
            // Ranges are tested in dictionary enumeration order and the first match wins. So when
            // two ranges both include a shared bound, the entry enumerated earlier decides.
            foreach (KeyValuePair<ValRange, float> pair in ValRangeToLimitMap)
            {
                ValRange valRange = pair.Key;

                float loadCurrentThresholdLimitVal = pair.Value;
                // RangeType sets which bounds are inclusive. For a ratio of exactly 20, a (20,50]
                // range fails and a [20,50) range matches. An entry whose RangeType is none of
                // these four is skipped.
                switch (valRange.RangeType)
                {
                    case RangeEnum.OpenOpen:
                        if (valRange.MinVal < IscDevidedByIl && IscDevidedByIl < valRange.MaxVal)
                        {
                            return loadCurrentThresholdLimitVal;
                        }
                        break;
                    case RangeEnum.OpenClosed:
                        if (valRange.MinVal < IscDevidedByIl && IscDevidedByIl <= valRange.MaxVal)
                        {
                            return loadCurrentThresholdLimitVal;
                        }
                        break;
                    case RangeEnum.ClosedOpen:
                        if (valRange.MinVal <= IscDevidedByIl && IscDevidedByIl < valRange.MaxVal)
                        {
                            return loadCurrentThresholdLimitVal;
                        }
                        break;
                    case RangeEnum.ClosedClosed:
                        if (valRange.MinVal <= IscDevidedByIl && IscDevidedByIl <= valRange.MaxVal)
                        {
                            return loadCurrentThresholdLimitVal;
                        }
                        break;
                }
            }
        
            // This is also reached for a NaN ratio, since every comparison with NaN is false.
            return float.NaN;
        }
    }
}
