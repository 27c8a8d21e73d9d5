/*
 * Converts between CalculationBase values and IntervalSynchronized values wrapped in SyncInterval,
 * in both directions. GetSync wraps the matching enum value in a new SyncInterval. GetCalcBase
 * reads only SyncIntervalEnum and picks the calculation base whose case pairs with it.
 * IsSyncEqualToCalcBase uses GetSync to compare a parameter's two settings. The class keeps no
 * state, so the methods can be called in any order.
 */
using FENROBEX.Data.Measurements.Enums;
using System;
using System.Xml.Serialization;

namespace FENROBEX.Data.Measurements.Utils
{
    /// <summary>
    /// Maps each calculation interval to the sync interval of the same length and back, so that a
    /// parameter can be checked for matching settings.
    /// </summary>
    public static class GetEqualSyncAndCalcBase
    {

        /// <summary>
        /// Every calculation interval except BU and BAUTO has its own sync interval. BU, BAUTO and
        /// any unlisted value give an unsynchronised (NONE) interval, so this never throws.
        /// </summary>
        public static SyncInterval GetSync(CalculationBase calcBase)
        {
            // Each call builds a new SyncInterval, so callers do not share one instance. For
            // example, B15MIN selects IS15MIN, and the result wraps that value.
            switch (calcBase)
            {
                // BU is mapped to ISN here, and BAUTO and the default branch map to ISN too. So
                // three kinds of input give one output, and the reverse map cannot tell them
                // apart.
                case CalculationBase.BU:
                    return new SyncInterval(IntervalSynchronized.ISN);
                case CalculationBase.B3SEC:
                    return new SyncInterval(IntervalSynchronized.IS3SEC);
                case CalculationBase.B10SEC:
                    return new SyncInterval(IntervalSynchronized.IS10SEC);
                case CalculationBase.B10MIN:
                    return new SyncInterval(IntervalSynchronized.IS10MIN);
                case CalculationBase.B2HOUR:
                    return new SyncInterval(IntervalSynchronized.IS2HOUR);
                case CalculationBase.B1MIN:
                    return new SyncInterval(IntervalSynchronized.IS1MIN);
                case CalculationBase.B5MIN:
                    return new SyncInterval(IntervalSynchronized.IS5MIN);
                case CalculationBase.B15MIN:
                    return new SyncInterval(IntervalSynchronized.IS15MIN);
                case CalculationBase.B30MIN:
                    return new SyncInterval(IntervalSynchronized.IS30MIN);
                case CalculationBase.B1HOUR:
                    return new SyncInterval(IntervalSynchronized.IS1HOUR);
                case CalculationBase.B1SEC:
                    return new SyncInterval(IntervalSynchronized.IS1SEC);
                case CalculationBase.B200MS:
                    return new SyncInterval(IntervalSynchronized.IS200MS);
                case CalculationBase.BHCYC:
                    return new SyncInterval(IntervalSynchronized.ISHC);
                case CalculationBase.BCYC:
                    return new SyncInterval(IntervalSynchronized.ISCYC);
                case CalculationBase.B1DAY:
                    return new SyncInterval(IntervalSynchronized.IS1DAY);
                // The SPC calculation bases pair with the PC sync values of the same count, such
                // as B16SPC with IS16PC, up to B1024SPC with IS1024PC.
                case CalculationBase.B16SPC:
                    return new SyncInterval(IntervalSynchronized.IS16PC);
                case CalculationBase.B32SPC:
                    return new SyncInterval(IntervalSynchronized.IS32PC);
                case CalculationBase.B64SPC:
                    return new SyncInterval(IntervalSynchronized.IS64PC);
                case CalculationBase.B128SPC:
                    return new SyncInterval(IntervalSynchronized.IS128PC);
                case CalculationBase.B256SPC:
                    return new SyncInterval(IntervalSynchronized.IS256PC);
                case CalculationBase.B512SPC:
                    return new SyncInterval(IntervalSynchronized.IS512PC);
                case CalculationBase.B1024SPC:
                    return new SyncInterval(IntervalSynchronized.IS1024PC);
                // BAUTO shares the default branch. A CalculationBase member that has no case here
                // therefore gives ISN quietly instead of raising an error.
                case CalculationBase.BAUTO:
                default:
                    return new SyncInterval(IntervalSynchronized.ISN);
            }
        }

        /// <summary>
        /// The reverse map falls back to BU, not BAUTO, for NONE or any unlisted value. Because of
        /// this, GetSync(BAUTO) followed by GetCalcBase gives BU, so the round trip does not return
        /// BAUTO.
        /// </summary>
        public static CalculationBase GetCalcBase(SyncInterval sync)
        {
            // Only the enum inside the interval decides the result. Any other state the
            // SyncInterval may hold has no effect.
            switch (sync.SyncIntervalEnum)
            {
                // These cases are listed in a different order from GetSync. The order does not
                // change any result, because each constant is matched exactly once.
                case IntervalSynchronized.IS1DAY:
                    return CalculationBase.B1DAY;
                case IntervalSynchronized.IS2HOUR:
                    return CalculationBase.B2HOUR;
                case IntervalSynchronized.IS1HOUR:
                    return CalculationBase.B1HOUR;
                case IntervalSynchronized.IS30MIN:
                    return CalculationBase.B30MIN;
                case IntervalSynchronized.IS15MIN:
                    return CalculationBase.B15MIN;
                case IntervalSynchronized.IS10MIN:
                    return CalculationBase.B10MIN;
                case IntervalSynchronized.IS5MIN:
                    return CalculationBase.B5MIN;
                case IntervalSynchronized.IS1MIN:
                    return CalculationBase.B1MIN;
                case IntervalSynchronized.IS10SEC:
                    return CalculationBase.B10SEC;
                case IntervalSynchronized.IS1SEC:
                    return CalculationBase.B1SEC;
                case IntervalSynchronized.IS3SEC:
                    return CalculationBase.B3SEC;
                case IntervalSynchronized.IS200MS:
                    return CalculationBase.B200MS;
                case IntervalSynchronized.ISHC:
                    return CalculationBase.BHCYC;
                case IntervalSynchronized.ISCYC:
                    return CalculationBase.BCYC;
                case IntervalSynchronized.IS16PC:
                    return CalculationBase.B16SPC;
                case IntervalSynchronized.IS32PC:
                    return CalculationBase.B32SPC;
                case IntervalSynchronized.IS64PC:
                    return CalculationBase.B64SPC;
                case IntervalSynchronized.IS128PC:
                    return CalculationBase.B128SPC;
                case IntervalSynchronized.IS256PC:
                    return CalculationBase.B256SPC;
                case IntervalSynchronized.IS512PC:
                    return CalculationBase.B512SPC;
                case IntervalSynchronized.IS1024PC:
                    return CalculationBase.B1024SPC;
                // ISN and any unlisted enum value land here. For every listed case,
                // GetCalcBase(GetSync(x)) gives back x, for example B5MIN to IS5MIN to B5MIN.
                // Going the other way, ISN gives BU, and GetSync(BU) gives ISN again.
                default:
                    return CalculationBase.BU;
            }
        }

        /// <summary>
        /// The check depends on SyncInterval.Equals. A parameter set to BAUTO or BU matches only
        /// when its sync interval equals a NONE interval.
        /// </summary>
        public static bool IsSyncEqualToCalcBase(MeasurementParameterBase param)
        {
            // A null param throws a NullReferenceException on this property access, before any
            // mapping happens. For example, CalcultionBase B10MIN gives an IS10MIN interval to
            // compare against.
            var equalSync = GetEqualSyncAndCalcBase.GetSync(param.CalcultionBase);
            // The newly built interval is the receiver of Equals and the parameter's stored
            // interval is the argument. With B10MIN, the result is true only when the stored
            // interval counts as equal to an IS10MIN interval.
            return equalSync.Equals(param.SyncInterval);
        }
    }
}
