using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.PQDif.Data
{
    /// <summary>
    /// General class for PQDIF series
    /// </summary>
    public class DataSeries
    {
        private IList<double> _values;
        private SeriesValueType _valueTypeID;
        protected DataParameter _DataParam;

        /// <summary>
        /// Creates new instance of series
        /// </summary>
        /// <param name="values"></param>
        /// <param name="valueTypeID"></param>
        /// <param name="param"></param>
        public DataSeries(IList<double> values, SeriesValueType valueTypeID, DataParameter param)
        {
            // An empty series is rejected up front, so every DataSeries holds at least one value.
            if (values == null || values.Count == 0)
            {
                throw new ArgumentException("Values array null or length is zero");
            }

            // ToArray takes a snapshot, so later changes to the caller's list do not reach the
            // series, and the stored array cannot be resized through Values.
            _values = values.ToArray();
            _valueTypeID = valueTypeID;
            // The parameter is not checked; a null param only fails later, when one of the
            // quantity properties is read.
            _DataParam = param;
        }

        /// <summary>
        /// Returns the values of series
        /// </summary>
        public IList<double> Values
        {
            get
            {
                return _values;
            }
        }

        /// <summary>
        /// Determines series type.
        /// </summary>
        public virtual SeriesValueType ValueTypeID
        {
            get
            {
                return _valueTypeID;
            }
        }

        /// <summary>
        /// The parameter how to treat the series when reading data points.
        /// </summary>
        public virtual QuantityCharacteristics QuantityCharacteristics
        {
            get
            {
                return _DataParam.QuantityCharacteristicID;
            }
        }

        public virtual QuantityUnits QuantityUnitsID
        {
            get
            {
                return _DataParam.QuantityUnitsID;
            }
        }
        
    }
}
