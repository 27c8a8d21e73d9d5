using FENROBEX.Data.Common.Units;
using FENROBEX.PQDif.Common.ID;

namespace FENROBEX.Data.Protocols.PQDIF
{
    public partial class PQSPQDIFEngine
    {
        /// <summary>
        /// The PQZ unit of a PQDIF series' quantity units, the reverse of TryConvertPQZUnitToPQDIFUnit (written here:
        /// the part of the class that held it is missing). Where several PQZ units share one PQDIF identifier the
        /// first of them is given (ID_QU_NONE gives Number, ID_QU_RADPERSEC RadPerSec, ID_QU_METERS Meters). A series
        /// without units, or with units PQZ has no unit for, gives false.
        /// </summary>
        private bool TryConvertPQDIFUnitToPQZUnit(QuantityUnitsID? pqdifUnits, out UnitsEnum pqzUnitsType)
        {
            pqzUnitsType = UnitsEnum.STD_UNKNOWN;
            if (pqdifUnits == null)
            {
                return false;
            }

            switch (pqdifUnits.Value)
            {
                case QuantityUnitsID.ID_QU_NONE: pqzUnitsType = UnitsEnum.Number; break;
                case QuantityUnitsID.ID_QU_TIMESTAMP: pqzUnitsType = UnitsEnum.STD_TIMESTAMP; break;
                case QuantityUnitsID.ID_QU_SECONDS: pqzUnitsType = UnitsEnum.STD_SECONDS; break;
                case QuantityUnitsID.ID_QU_CYCLES: pqzUnitsType = UnitsEnum.STD_CYCLES; break;
                case QuantityUnitsID.ID_QU_VOLTS: pqzUnitsType = UnitsEnum.STD_VOLT; break;
                case QuantityUnitsID.ID_QU_AMPS: pqzUnitsType = UnitsEnum.STD_AMP; break;
                case QuantityUnitsID.ID_QU_VA: pqzUnitsType = UnitsEnum.STD_VA; break;
                case QuantityUnitsID.ID_QU_WATTS: pqzUnitsType = UnitsEnum.Watt; break;
                case QuantityUnitsID.ID_QU_VARS: pqzUnitsType = UnitsEnum.Var; break;
                case QuantityUnitsID.ID_QU_OHMS: pqzUnitsType = UnitsEnum.STD_OHMS; break;
                case QuantityUnitsID.ID_QU_VOLTSPERAMP: pqzUnitsType = UnitsEnum.STD_VOLTSPERAMP; break;
                case QuantityUnitsID.ID_QU_JOULES: pqzUnitsType = UnitsEnum.STD_JOULES; break;
                case QuantityUnitsID.ID_QU_HERTZ: pqzUnitsType = UnitsEnum.STD_HERTZ; break;
                case QuantityUnitsID.ID_QU_CELCIUS: pqzUnitsType = UnitsEnum.STD_CELCIUS; break;
                case QuantityUnitsID.ID_QU_DEGREES: pqzUnitsType = UnitsEnum.STD_DEGREES; break;
                case QuantityUnitsID.ID_QU_DB: pqzUnitsType = UnitsEnum.STD_DB; break;
                case QuantityUnitsID.ID_QU_PERCENT: pqzUnitsType = UnitsEnum.STD_PERCENT; break;
                case QuantityUnitsID.ID_QU_PERUNIT: pqzUnitsType = UnitsEnum.STD_PERUNIT; break;
                case QuantityUnitsID.ID_QU_SAMPLES: pqzUnitsType = UnitsEnum.STD_SAMPLES; break;
                case QuantityUnitsID.ID_QU_VARHOURS: pqzUnitsType = UnitsEnum.STD_VARHOURS; break;
                case QuantityUnitsID.ID_QU_WATTHOURS: pqzUnitsType = UnitsEnum.STD_WATTHOURS; break;
                case QuantityUnitsID.ID_QU_VAHOURS: pqzUnitsType = UnitsEnum.STD_VAHOURS; break;
                case QuantityUnitsID.ID_QU_MPS: pqzUnitsType = UnitsEnum.STD_MPS; break;
                case QuantityUnitsID.ID_QU_MPH: pqzUnitsType = UnitsEnum.STD_MPH; break;
                case QuantityUnitsID.ID_QU_BARS: pqzUnitsType = UnitsEnum.STD_BARS; break;
                case QuantityUnitsID.ID_QU_PASCALS: pqzUnitsType = UnitsEnum.STD_PASCALS; break;
                case QuantityUnitsID.ID_QU_NEWTONS: pqzUnitsType = UnitsEnum.STD_NEWTONS; break;
                case QuantityUnitsID.ID_QU_NEWTONMETERS: pqzUnitsType = UnitsEnum.STD_NEWTONMETERS; break;
                case QuantityUnitsID.ID_QU_RPM: pqzUnitsType = UnitsEnum.STD_RPM; break;
                case QuantityUnitsID.ID_QU_RADPERSEC: pqzUnitsType = UnitsEnum.STD_RADPERSEC; break;
                case QuantityUnitsID.ID_QU_METERS: pqzUnitsType = UnitsEnum.STD_METERS; break;
                case QuantityUnitsID.ID_QU_WEBERTURNS: pqzUnitsType = UnitsEnum.STD_WEBERTURNS; break;
                case QuantityUnitsID.ID_QU_TESLAS: pqzUnitsType = UnitsEnum.STD_TESLAS; break;
                case QuantityUnitsID.ID_QU_WEBERS: pqzUnitsType = UnitsEnum.STD_WEBERS; break;
                case QuantityUnitsID.ID_QU_VOLTSPERVOLT: pqzUnitsType = UnitsEnum.STD_VOLTSPERVOLT; break;
                case QuantityUnitsID.ID_QU_AMPSPERAMP: pqzUnitsType = UnitsEnum.STD_AMPSPERAMP; break;
                case QuantityUnitsID.ID_QU_AMPSPERVOLT: pqzUnitsType = UnitsEnum.STD_AMPSPERVOLT; break;
                default:
                    return false;
            }
            return true;
        }
    }
}
