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
            pqzUnitsType = UnitsEnum.undefined;
            if (pqdifUnits == null)
            {
                return false;
            }

            switch (pqdifUnits.Value)
            {
                case QuantityUnitsID.ID_QU_NONE: pqzUnitsType = UnitsEnum.Number; break;
                case QuantityUnitsID.ID_QU_TIMESTAMP: pqzUnitsType = UnitsEnum.DateTime; break;
                case QuantityUnitsID.ID_QU_SECONDS: pqzUnitsType = UnitsEnum.Second; break;
                case QuantityUnitsID.ID_QU_CYCLES: pqzUnitsType = UnitsEnum.Cycle; break;
                case QuantityUnitsID.ID_QU_VOLTS: pqzUnitsType = UnitsEnum.Volt; break;
                case QuantityUnitsID.ID_QU_AMPS: pqzUnitsType = UnitsEnum.Amp; break;
                case QuantityUnitsID.ID_QU_VA: pqzUnitsType = UnitsEnum.Va; break;
                case QuantityUnitsID.ID_QU_WATTS: pqzUnitsType = UnitsEnum.Watt; break;
                case QuantityUnitsID.ID_QU_VARS: pqzUnitsType = UnitsEnum.Var; break;
                case QuantityUnitsID.ID_QU_OHMS: pqzUnitsType = UnitsEnum.Ohm; break;
                case QuantityUnitsID.ID_QU_VOLTSPERAMP: pqzUnitsType = UnitsEnum.VoltPerAmp; break;
                case QuantityUnitsID.ID_QU_JOULES: pqzUnitsType = UnitsEnum.Joule; break;
                case QuantityUnitsID.ID_QU_HERTZ: pqzUnitsType = UnitsEnum.Hertz; break;
                case QuantityUnitsID.ID_QU_CELCIUS: pqzUnitsType = UnitsEnum.Celcius; break;
                case QuantityUnitsID.ID_QU_DEGREES: pqzUnitsType = UnitsEnum.Darjot; break;
                case QuantityUnitsID.ID_QU_DB: pqzUnitsType = UnitsEnum.Db; break;
                case QuantityUnitsID.ID_QU_PERCENT: pqzUnitsType = UnitsEnum.Percent; break;
                case QuantityUnitsID.ID_QU_PERUNIT: pqzUnitsType = UnitsEnum.PerUnit; break;
                case QuantityUnitsID.ID_QU_SAMPLES: pqzUnitsType = UnitsEnum.Samples; break;
                case QuantityUnitsID.ID_QU_VARHOURS: pqzUnitsType = UnitsEnum.VarHours; break;
                case QuantityUnitsID.ID_QU_WATTHOURS: pqzUnitsType = UnitsEnum.WattHours; break;
                case QuantityUnitsID.ID_QU_VAHOURS: pqzUnitsType = UnitsEnum.VaHours; break;
                case QuantityUnitsID.ID_QU_MPS: pqzUnitsType = UnitsEnum.MetersPerSec; break;
                case QuantityUnitsID.ID_QU_MPH: pqzUnitsType = UnitsEnum.MilesPerHour; break;
                case QuantityUnitsID.ID_QU_BARS: pqzUnitsType = UnitsEnum.Bars; break;
                case QuantityUnitsID.ID_QU_PASCALS: pqzUnitsType = UnitsEnum.Pascals; break;
                case QuantityUnitsID.ID_QU_NEWTONS: pqzUnitsType = UnitsEnum.Newtons; break;
                case QuantityUnitsID.ID_QU_NEWTONMETERS: pqzUnitsType = UnitsEnum.NewtonMeters; break;
                case QuantityUnitsID.ID_QU_RPM: pqzUnitsType = UnitsEnum.Rpm; break;
                case QuantityUnitsID.ID_QU_RADPERSEC: pqzUnitsType = UnitsEnum.RadPerSec; break;
                case QuantityUnitsID.ID_QU_METERS: pqzUnitsType = UnitsEnum.Meters; break;
                case QuantityUnitsID.ID_QU_WEBERTURNS: pqzUnitsType = UnitsEnum.WeberTurns; break;
                case QuantityUnitsID.ID_QU_TESLAS: pqzUnitsType = UnitsEnum.Teslas; break;
                case QuantityUnitsID.ID_QU_WEBERS: pqzUnitsType = UnitsEnum.Webers; break;
                case QuantityUnitsID.ID_QU_VOLTSPERVOLT: pqzUnitsType = UnitsEnum.VoltsPerVolt; break;
                case QuantityUnitsID.ID_QU_AMPSPERAMP: pqzUnitsType = UnitsEnum.AmpsPerAmp; break;
                case QuantityUnitsID.ID_QU_AMPSPERVOLT: pqzUnitsType = UnitsEnum.AmpsPerVolt; break;
                default:
                    return false;
            }
            return true;
        }
    }
}
