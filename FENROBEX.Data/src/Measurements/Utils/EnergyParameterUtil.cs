/*
 * Turns an energy-counter parameter into the matching energy parameter for the same source,
 * network, feeder and phase, fixed to a 3-second synchronized interval, a 10-second sliding
 * calculation base, the total quantity and arithmetic averaging.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Synchronize;

namespace FENROBEX.Data.Measurements.Utils
{
    public static class EnergyParameterUtil
    {
        public static NetworkFeederMeasurementParameter ConvertEnergyCounterToEnergyParametr(
            NetworkFeederMeasurementParameter energyCounterParam)
        {
            // A group other than the five counter groups below falls through to ENERGYAPP, so a
            // non-counter input still yields an apparent-energy parameter.
            Group returnedGroup = Group.ENERGYAPP;

            if (energyCounterParam.Group == Group.ENERGYINACTCOUNTER)
            {
                returnedGroup = Group.ENERGYINACT;
            }
            else if (energyCounterParam.Group == Group.ENERGYINREACOUNTER)
            {
                returnedGroup = Group.ENERGYINREA;
            }
            else if (energyCounterParam.Group == Group.ENERGYAPPCOUNTER)
            {
                returnedGroup = Group.ENERGYAPP;
            }
            else if (energyCounterParam.Group == Group.ENERGYOUTACTCOUNTER)
            {
                returnedGroup = Group.ENERGYOUTACT;
            }
            else if (energyCounterParam.Group == Group.ENERGYOUTREACOUNTER)
            {
                returnedGroup = Group.ENERGYOUTREA;
            }

            // Only the identity fields are carried over; the input's interval, calculation base,
            // quantity and averaging type are replaced.
            var param = new NetworkFeederMeasurementParameter(energyCounterParam.SRCNumber, energyCounterParam.NetworkNumber, energyCounterParam.FeederNumber, energyCounterParam.Phase,
                returnedGroup, new SyncInterval(IntervalSynchronized.IS3SEC), CalculationBase.SLIDESEC10, QuantityEnum.QTOTAL, AvgCalculationType.Arithmetic);

            return param;
        }
    }

}
