/*
 * Bundles a charge's measurement parameter and values with its timing, feeder, billing
 * configuration and plan charge. The time properties are read from the EnergyTimeObject on each
 * access.
 */
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU;
using System.Collections.Generic;
using TelroLor;
using FENROBEX.Data.TOU.Item;

namespace FENROBEX.Data.EnergyModule
{
    public class EnergyChargeData
    {
        EnergyTimeObject _timeObj;

        /// <summary>
        /// The only property that can change after construction, and only from inside the assembly.
        /// The shorter constructor leaves it null.
        /// </summary>
        public EnergyMeasurementParameterAndValues ParameterAndValues { get; internal set; }

        public List<PQZDateTime> BillingTimeUTCVector
        {
            get { return _timeObj.BillingTimeUTCVector; }
        }

        public PQZDateTime StartTimeUTC
        {
            get { return _timeObj.StartTimeUTC; }
        }

        public PQZDateTime EndTimeUTC
        {
            get { return _timeObj.EndTimeUTC; }
        }

        public EnergyTimeObject TimeObject
        {
            get { return _timeObj; }
        }

        public FeederIdObject Feeder { get; }
        public TOUConfigurationData Billing { get; }
        public PlanChargeData Charge { get; }

        public EnergyChargeData(EnergyMeasurementParameterAndValues parameterAndValues, EnergyTimeObject timeObj,
                                                        FeederIdObject feeder, TOUConfigurationData billing, PlanChargeData charge)
        {
            _timeObj = timeObj;
            ParameterAndValues = parameterAndValues;
            Billing = billing;
            Charge = charge;
            Feeder = feeder;
        }

        public EnergyChargeData(EnergyTimeObject timeObj, FeederIdObject feeder, TOUConfigurationData billing, PlanChargeData charge) :
                                    this(null, timeObj, feeder, billing, charge)
        {
        }
    }

    /// <summary>
    /// Has only an empty constructor and holds no state.
    /// </summary>
    class EnergyMultiCharges
    {
        public EnergyMultiCharges()
        {

        }
    }
}
