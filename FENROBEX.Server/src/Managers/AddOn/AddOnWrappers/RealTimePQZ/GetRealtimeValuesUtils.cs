/*
 * Looks up a parameter's value in a measurement container and, if the exact parameter is not
 * there, tries once more with a related phase. GetParamAndVal does the direct lookup first. Only
 * for network-feeder parameters in the Network group does ShouldTryGroundOrLinePhase map A, B and
 * C to AN, BN and CN (or back); a clone carrying that phase is then looked up instead.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Server.Managers.AddOn.AddOnWrappers.RealTimePQZ
{
    /// <summary>
    /// Extensions methods for containers 
    /// </summary>
    public static class GetRealtimeValuesUtils
    {
        /// <summary>
        /// Returns null when neither the exact parameter nor its swapped-phase clone is found, and
        /// at once for any parameter that is not a NetworkFeederMeasurementParameter.
        /// </summary>
        public static MeasurementParameterAndValue GetParamAndVal(this MeasurementParameterAndValueContainer container,
            MeasurementParameterBase parameter)
        {
            var paramAndVal = container.GetMeasurementValue(parameter);
            if (paramAndVal != null)
                return paramAndVal;

            if (parameter is NetworkFeederMeasurementParameter networkParam)
            {
                PhaseMeasurementEnum swappedPhase;
                if (ShouldTryGroundOrLinePhase(networkParam, out swappedPhase))
                {
                    // The phase is changed on a clone, so the caller's parameter, often a
                    // dictionary key, keeps its original phase.
                    var swappedParam = networkParam.Clone() as NetworkFeederMeasurementParameter;
                    swappedParam.Phase = swappedPhase;
                    return container.GetMeasurementValue(swappedParam);
                }
                return null;
            }
            return null;
        }

        private static bool ShouldTryGroundOrLinePhase(NetworkFeederMeasurementParameter parameter, 
            out PhaseMeasurementEnum swapeedphase)
        {
            // Example: phase B in group Network gives BN and true. Any other phase, or any other
            // group, leaves Unknown and returns false.
            swapeedphase = PhaseMeasurementEnum.Unknown;
            bool shouldTryOppositePhase = false;

            if (parameter.Group == Group.Network) // Support LV line phase parameters
            {
                shouldTryOppositePhase = true;
                switch (parameter.Phase)
                {
                    case PhaseMeasurementEnum.A:swapeedphase = PhaseMeasurementEnum.AN;break;
                    case PhaseMeasurementEnum.B:swapeedphase = PhaseMeasurementEnum.BN;break;
                    case PhaseMeasurementEnum.C:swapeedphase = PhaseMeasurementEnum.CN;break;
                    case PhaseMeasurementEnum.AN:swapeedphase = PhaseMeasurementEnum.A;break;
                    case PhaseMeasurementEnum.BN:swapeedphase = PhaseMeasurementEnum.B;break;
                    case PhaseMeasurementEnum.CN:swapeedphase = PhaseMeasurementEnum.C;break;
                    default: 
                        shouldTryOppositePhase = false; 
                        break;
                }
            }
            return shouldTryOppositePhase;
        }
    }

}
