using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Mobile.Core.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Mobile.Data
{
    public partial class DataGridUtils
    {
        /// <summary>
        /// The unit of a feeder parameter and the kind of value it is (voltage, current or power, on a phase or
        /// on the neutral), which picks the gateway's multiplication factor.
        /// </summary>
        private static string GetNetFeederMsrPrmUnits(MeasurementParameterBase msrPrm, out ElectricalParamTypeEnum electricalParamType)
        {
            electricalParamType = ElectricalParamTypeEnum.None;
            NetworkFeederMeasurementParameter feederPrm = msrPrm as NetworkFeederMeasurementParameter;
            if (feederPrm == null)
            {
                return MsrPrmTranslator.GetMsrPrmUnits(msrPrm);
            }
            UnitsEnum units = UnitsUtility.GetUnitsFromGroupAndPhase(feederPrm.Group, feederPrm.CalcultionBase, feederPrm.Phase);
            bool neutral = feederPrm.Phase == PhaseMeasurementEnum.Neutral || feederPrm.Phase == PhaseMeasurementEnum.NeutralI || feederPrm.Phase == PhaseMeasurementEnum.NeutralPower;
            switch (units)
            {
                case UnitsEnum.STD_VOLT:
                    electricalParamType = neutral ? ElectricalParamTypeEnum.VoltNeutral : ElectricalParamTypeEnum.Volt;
                    break;
                case UnitsEnum.STD_AMP:
                    electricalParamType = neutral ? ElectricalParamTypeEnum.CurrentNeutral : ElectricalParamTypeEnum.Current;
                    break;
                case UnitsEnum.STD_VA:
                case UnitsEnum.STD_VARS:
                case UnitsEnum.STD_WATTS:
                    electricalParamType = neutral ? ElectricalParamTypeEnum.PowerNeutral : ElectricalParamTypeEnum.Power;
                    break;
            }
            return units.Description();
        }
    }
}
