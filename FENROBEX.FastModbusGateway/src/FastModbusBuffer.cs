/*
 * Gathers measured values per parameter in one container, beside a time vector and a data count
 * that the methods here leave untouched. Parameters are registered up front with empty lists and
 * Unknown status, or on their first value.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using TelroLor;
using System.Collections.Generic;

namespace FENROBEX.FastModbusGateway
{
    public class FastModbusBuffer
    {
        public FastModbusBuffer(IEnumerable<MeasurementParameterBase> parameters = null)
        {
            Values = new MeasurementParameterAndValuesContainer();

            // Without a list the container starts empty, and entries appear on first use.
            if (parameters != null)
            {
                foreach (var p in parameters)
                {
                    Values.Add(p, new List<BaseValue>(), FENROBEX.Data.Common.PQZStatus.Unknown);
                }
            }
        }

        public int DataCount { get; set; }

        public MeasurementParameterAndValuesContainer Values { get; set; }

        public List<PQZDateTime> TimeVector { get; set; } = new List<PQZDateTime>();

        public void AddEntryToBuffer(MeasurementParameterBase prm, BaseValue value)
        {
            MeasurementParameterAndValues entry;
            // An unregistered parameter gets a new empty entry before the value is appended.
            if (!Values.TryGetValue(prm, out entry))
            {
                entry = new MeasurementParameterAndValues(prm, new List<BaseValue>(), FENROBEX.Data.Common.PQZStatus.Unknown);
                Values.Add(entry);
            }

            entry.MeasurementValues.Add(value);
        }
    }
}
