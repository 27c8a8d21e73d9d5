/*
 * Holds the description of one recorded channel: identifying enums, a trigger time, a nominal
 * value, computation and aggregation strings, and its data series. Apart from the constructor
 * defaults and the fixed sample generator, every member is a plain field-backed property with no
 * checks. Series are kept in one flat list. When the instance is built as a group parameter, they
 * can also be kept in a dictionary keyed by observation id, and the existence of that dictionary
 * is what marks the parameter as grouped.
 */
using System;
using System.Collections.Generic;


namespace FENROBEX.PQDif.Data
{
    // Does NOT capture Throshold, ChannelDefinitionID, StatisticID
    public class DataParameter
    {
        private string _channelName;
        private Phase _phaseIDField;
        private QuantityTypeID _quantityTypeID;
        private QuantityMeasured _quantityMeasuredID;
        private QuantityUnits _quantityUnitsID;
        private QuantityCharacteristics _quantityCharacteristicID;
        private QuantityUnits _TimeQuantityUnitsID;
        private SeriesMethod _storageMethodID;
        private TriggerMethod _triggerMethodID;
        private DateTime _triggeredTime;
        /// <summary>
        /// Starts as an empty List; the setter accepts any IList, including arrays and null, with
        /// no copy or check.
        /// </summary>
        private IList<DataSeries> _dataSeries;
        /// <summary>
        /// NaN until NominalQuantity is set; NaN compares unequal even to itself, so test it with
        /// Single.IsNaN rather than ==.
        /// </summary>
        private Single _nominal;
        private string _ComputatationType;
        private string _Aggregation;
        // key -> groupID/observation, value - data series that belong to a certain observation
        private IDictionary<Int32, IList<DataSeries>> _groupParameterData;
        #region Constructors

        // Check if group flag is on/off - create the collection
        public DataParameter(Boolean groupParameter)
        {
            // Defaults describe a plain value log with no phase or measured quantity.
            // _quantityUnitsID and _triggerMethodID are not set here and keep the zero value of
            // their enums, while the channel name, computation type and aggregation stay null.
            _dataSeries = new List<DataSeries>();
            _phaseIDField = Phase.ID_PHASE_NONE;
            _quantityTypeID = QuantityTypeID.ID_QT_VALUELOG;
            _quantityMeasuredID = QuantityMeasured.ID_QM_NONE;
            _quantityCharacteristicID = QuantityCharacteristics.ID_QC_NONE;
            _TimeQuantityUnitsID = QuantityUnits.ID_QU_SECONDS;
            _storageMethodID = SeriesMethod.ID_SERIES_METHOD_VALUES;
            // Captured in UTC at construction, so it reflects creation time unless TriggeredTime
            // is set afterwards.
            _triggeredTime = DateTime.UtcNow;
            _nominal = Single.NaN;

            // The dictionary is created only here, and GroupParameterData has no setter, so the
            // group choice is fixed for the life of the instance.
            if (groupParameter)
                _groupParameterData = new Dictionary<Int32, IList<DataSeries>>();
            else
                _groupParameterData = null;
        }

        #endregion

        #region Properties
        public string ChannelName
        {
            get { return _channelName; }
            set { _channelName = value; }
        }

        public Phase PhaseID
        {
            get { return _phaseIDField; }
            set { _phaseIDField = value; }
        }

        public QuantityTypeID QuantityTypeID
        {
            get { return _quantityTypeID; }
            set { _quantityTypeID = value; }
        }

        public QuantityMeasured QuantityMeasuredID
        {
            get { return _quantityMeasuredID; }
            set { _quantityMeasuredID = value; }
        }

        public QuantityUnits QuantityUnitsID
        {
            get { return _quantityUnitsID; }
            set { _quantityUnitsID = value; }
        }

        public QuantityCharacteristics QuantityCharacteristicID
        {
            get { return _quantityCharacteristicID; }
            set { _quantityCharacteristicID = value; }
        }

        public SeriesMethod StorageMethodID
        {
            get { return _storageMethodID; }
            set { _storageMethodID = value; }
        }
        public IList<DataSeries> DataSeriesList
        {
            get { return _dataSeries; }
            set { _dataSeries = value; }
        }
        public TriggerMethod TriggerMethod
        {
            get { return _triggerMethodID; }
            set { _triggerMethodID = value; }
        }
        public DateTime TriggeredTime
        {
            get { return _triggeredTime; }
            set { _triggeredTime = value; }
        }
        public QuantityUnits TimeQuantityUnitsID
        {
            get { return _TimeQuantityUnitsID; }
            set { _TimeQuantityUnitsID = value; }
        }
        #endregion

        #region Random Data Generation
        // Generates fixed sample data series for testing / simulation purposes
        public void __GenerateRandomData() 
        {
            DataSeries avgdata = new DataSeries(new Double[] { 10, 20, 30, 40, 40, 40, 30, 20, 10, 0, 1, 2 }, SeriesValueType.ID_SERIES_VALUE_TYPE_AVG, this);
            DataSeries mindata = new DataSeries(new Double[] { 5, 15, 25, 35, 35, 35, 35, 15, 5, -2, 0, 1 }, SeriesValueType.ID_SERIES_VALUE_TYPE_MIN, this);
            DataSeries maxdata = new DataSeries(new Double[] { 15, 25, 35, 45, 45, 45, 35, 25, 15, 2, 2, 3 }, SeriesValueType.ID_SERIES_VALUE_TYPE_MAX, this);
            // Time offsets step by 7200 time units, from 0 to 79200 (7200 × 11), giving one point
            // for each of the twelve values above; with the default seconds that is one sample
            // every two hours.
            TimeDataSeries timedata = new TimeDataSeries(new Double[] { 0, 7200, 7200 * 2, 7200 * 3, 7200 * 4, 7200 * 5, 7200 * 6, 7200 * 7, 7200 * 8, 7200 * 9, 7200 * 10, 7200 * 11 }, this);

            // Replaces the list with a fixed-size array ordered time, min, max, avg; after this
            // call DataSeriesList.Add or Remove throws NotSupportedException.
            DataSeriesList = new DataSeries[] { timedata, mindata, maxdata, avgdata };
        }
        #endregion

        #region Nominal

        public Single NominalQuantity
        {
            get { return _nominal; }
            set { _nominal = value; }
        }
        #endregion

        #region Group methods

        // key -> groupID/observation, value - data series that belong to a certain observation
        public IDictionary<Int32, IList<DataSeries>> GroupParameterData
        {
            // Null for a non-group parameter, so callers should check GroupParameter first.
            get { return _groupParameterData; }
        }

        public Boolean GroupParameter
        {
            get { return (_groupParameterData == null ? false : true); }
        }

        #endregion

        #region Computation type and aggregation
        // For details- qdef_ComputedQuantity enumeration
        public String ComputatationType
        {
            get
            {
                return _ComputatationType;
            }
            set
            {
                _ComputatationType = value;
            }
        }

        public String Aggregation
        {
            get
            {
                return _Aggregation;
            }
            set
            {
                _Aggregation = value;
            }
        }
        #endregion

    }
}
