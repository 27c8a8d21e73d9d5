/*
 * Holds only the latest value for one parameter instead of a series. It starts as a NaN
 * placeholder with WaitForData status, and is replaced only when an update is flagged.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Server.Common.InstantData
{
    /// <summary>
    /// SpectrumDataParameter container for a specific instrument (including a measurement parameter)
    /// </summary>
    public class SpectrumDataParameter : DataParameterBase
    {
        BaseValue _value;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="param">Measurement parameter</param>
        public SpectrumDataParameter(MeasurementParameterBase param)
            : base(param)
        {
            // This placeholder is what GetCopyValuesList returns until the first flagged update.
            _value = new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, DataValueStatus.WaitForData);
        }


        public override void UpdateValues(List<BaseValue> newValues, int numOfNewTimeSamples, int numOfTotalTimeSamples, bool update)
        {
            if (update)
            {
                // An unflagged update changes neither the value nor the timestamps. A flagged
                // update with an empty list throws from First().
                _value = newValues.First();
                UpdateTimeAndStatus();
            }
        }

        public override List<BaseValue> GetCopyValuesList()
        {
            return new List<BaseValue> { _value };
        }

        /// <summary>
        /// Both Clear overloads do nothing, so the latest value survives a clear.
        /// </summary>
        public override void Clear() { }

        public override void Clear(int numOfPointsRoRemoveFromStart) { }
    }
}
