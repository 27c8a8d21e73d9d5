/*
 * Picks a calculation base automatically and converts between calculation bases and their lengths
 * in seconds. GetBestCalcBaseForRealTimeParameter ranks the candidate bases by the seconds that
 * GetTimeOfCalcBaseInSec gives them. It takes either the shortest base or the closest fit under
 * the sync interval. GetCalculationBaseFromTimeSeconds maps a length back to a base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.Measurements.Utils
{
    public static class GetBestCalcBaseInAutoCase
    {

        /// <summary>
        /// Always returns a member of optionalCalcBase. The set must not be empty, since First()
        /// throws on an empty sequence, and any member without a case in GetTimeOfCalcBaseInSec
        /// makes the call throw NotSupportedException.
        /// </summary>
        public static CalculationBase GetBestCalcBaseForRealTimeParameter(SyncInterval syncInterval, HashSet<CalculationBase> optionalCalcBase, QuantityEnum quantity)
        {
            // The first enumerated member is the starting candidate, so it is the result when no
            // other member beats it.
            CalculationBase bestCalcBase = optionalCalcBase.First();
            double bestCalcBaseSeconds = GetTimeOfCalcBaseInSec(bestCalcBase);
            double bestTimeRest = syncInterval.TimeIntervalInSec - bestCalcBaseSeconds ;

            // Waveform and QMAX quantities ignore the sync interval and take the shortest base.
            if(quantity == QuantityEnum.Q_WAVEFORM || quantity == QuantityEnum.QMAX)
            {
                foreach (CalculationBase calcBase in optionalCalcBase)
                {
                    double calcBaseTimeInSec = GetTimeOfCalcBaseInSec(calcBase);
                    if (calcBaseTimeInSec < bestCalcBaseSeconds)
                    {
                        bestCalcBase = calcBase;
                        bestCalcBaseSeconds = calcBaseTimeInSec;

                    }
                }
            }
            else
            {
                // Other quantities take the longest base that still fits the interval, meaning the
                // smallest non-negative remainder. For example, a 10 s interval with B1SEC, B3SEC
                // and B10MIN gives remainders 9, 7 and -590, so B3SEC wins.
                foreach (CalculationBase calcBase in optionalCalcBase)
                {
                    double calcBaseTimeInSec = GetTimeOfCalcBaseInSec(calcBase);
                    double timeRest = syncInterval.TimeIntervalInSec - calcBaseTimeInSec;

                    if(timeRest >= 0)
                    {
                        // A negative bestTimeRest means the starting candidate is longer than the
                        // interval, so any fitting base replaces it. If none fits, the first
                        // member is returned although it is too long.
                        if(timeRest < bestTimeRest || bestTimeRest < 0)
                        {
                            bestCalcBase = calcBase;
                            bestCalcBaseSeconds = calcBaseTimeInSec;
                            bestTimeRest = timeRest;
                        }
                    }

                }
            }


            return bestCalcBase;
        }

        /// <summary>
        /// BU counts as double.MaxValue seconds, so it never fits a sync interval and never counts
        /// as shortest while another base is present. Any base without a case, BAUTO included,
        /// throws.
        /// </summary>
        public static double GetTimeOfCalcBaseInSec(CalculationBase calcBase)
        {
            switch (calcBase)
            {
                case CalculationBase.BU:
                    return double.MaxValue;
                case CalculationBase.BHCYC:
                    return TelroLor.PQZTimeSpan.FromMilliseconds(10).TotalSeconds;
                case CalculationBase.BCYC:
                    return TelroLor.PQZTimeSpan.FromMilliseconds(20).TotalSeconds;
                case CalculationBase.B200MS:
                    return TelroLor.PQZTimeSpan.FromMilliseconds(200).TotalSeconds;
                case CalculationBase.B3SEC:
                    return 3;
                case CalculationBase.B10SEC:
                    return 10;
                case CalculationBase.B10MIN:
                    return 600;
                case CalculationBase.B2HOUR:
                    return 7200;
                case CalculationBase.B1MIN:
                    return 60;
                case CalculationBase.B5MIN:
                    return 300;
                case CalculationBase.B15MIN:
                    return 900;
                case CalculationBase.B30MIN:
                    return 1800;
                case CalculationBase.B1HOUR:
                    return 3600;
                case CalculationBase.B1SEC:
                    return 1;
                default:
                    throw new NotSupportedException();
            }
        }

        public static CalculationBase GetCalculationBaseFromTimeSeconds(double seconds)
        {
            // Constant patterns on a double match only exact values, so 120 or 0.019999 falls
            // through to BAUTO, as does double.MaxValue from BU.
            switch (seconds)
            {
                case 0.01:
                    return CalculationBase.BHCYC;
                case 0.02:
                    return CalculationBase.BCYC;
                case 0.2:
                    return CalculationBase.B200MS;
                case 1:
                    return CalculationBase.B1SEC;
                case 3:
                    return CalculationBase.B3SEC;
                case 10:
                    return CalculationBase.B10SEC;
                case 60:
                    return CalculationBase.B1MIN;
                case 300:
                    return CalculationBase.B5MIN;
                case 600:
                    return CalculationBase.B10MIN;
                case 900:
                    return CalculationBase.B15MIN;
                case 1800:
                    return CalculationBase.B30MIN;
                case 3600:
                    return CalculationBase.B1HOUR;
                case 7200:
                    return CalculationBase.B2HOUR;

            }
            return CalculationBase.BAUTO;
        }

    }
}
