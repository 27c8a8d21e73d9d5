using System.Collections.Generic;

namespace FENROBEX.PQDif.Data
{
    /// <summary>
    /// Class for time series
    /// </summary>
    public class TimeDataSeries : DataSeries
    {
        /// <summary>
        /// Creates intance of time series
        /// </summary>
        /// <param name="values"></param>
        /// <param name="dt"></param>
        public TimeDataSeries(IList<double> values, DataParameter dt)
            : base(values, SeriesValueType.ID_SERIES_VALUE_TYPE_TIME, dt)
        {
        }

        /// <summary>
        /// Overrides the base class QUANTTITY CHARACTERISTICS which is QC_NONE for time series.
        /// </summary>
        public override QuantityCharacteristics QuantityCharacteristics
        {
            // Time series always report no quantity characteristic, whatever the parameter holds.
            get { return QuantityCharacteristics.ID_QC_NONE; }
        }

        /// <summary>
        /// Overrides the value type by time.
        /// </summary>
        public override SeriesValueType ValueTypeID
        {
            get
            {
                return SeriesValueType.ID_SERIES_VALUE_TYPE_TIME;
            }
        }

        /// <summary>
        /// Gets time quantity units ID
        /// </summary>
        public override QuantityUnits QuantityUnitsID
        {
            get
            {
                // Time series take their units from the parameter's time units field instead of
                // its quantity units.
                return _DataParam.TimeQuantityUnitsID;
            }
        }
    }
}
