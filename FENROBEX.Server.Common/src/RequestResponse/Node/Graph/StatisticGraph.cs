namespace FENROBEX.Server.Common.RequestResponse.Node.Graph
{
    /// <summary>
    /// Graph holding statistic data
    /// </summary>
    public class StatisticGraph : Graph
    {
        /// <summary>
        /// true start time
        /// </summary>
        private long _TrueStartTime;

        /// <summary>
        /// true end time
        /// </summary>
        private long _TrueEndTime;

        /// <summary>
        /// statistic step
        /// </summary>
        private Data.StatisticDataStep _StatisticStepEnum;

        /// <summary>
        /// value of the statistic step
        /// </summary>
        private double _StatisticsValueStep;

        /// <summary>
        /// statistic data map
        /// </summary>
        private System.Collections.Generic.SortedDictionary<int, Data.StatisticDouble> _DataMap;

        /// <summary>
        /// sum of durations
        /// </summary>
        private double _SumDuration;

        /// <summary>
        /// row units
        /// </summary>
        private string _RowUnits;

        /// <summary>
        /// column units
        /// </summary>
        private string _ColumnUnits;

        /// <summary>
        /// Existing Duration in procent from request duration
        /// </summary>
        private double _ExistingDurationInPercentFromRequestDuraion;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="Code">statistics code</param>
        public StatisticGraph(Data.Codes.StatisticsCode Code)
            : base(Code)
        {

        }
        /// <summary>
        /// row units
        /// </summary>
        public string RowUnits
        {
            get
            {
                return _RowUnits;
            }
            set
            {
                _RowUnits = value;
            }
        }
        /// <summary>
        /// column units
        /// </summary>
        public string ColumnUnits
        {
            get
            {
                return _ColumnUnits;
            }
            set
            {
                _ColumnUnits = value;
            }
        }
        /// <summary>
        /// statistic data map
        /// </summary>
        public System.Collections.Generic.SortedDictionary<int, Data.StatisticDouble> DataMap
        {
            get
            {
                // The dictionary is returned by reference, so a caller can change its entries
                // without going through this class.
                return this._DataMap;
            }
            set
            {
                // No copy is made and null is accepted, so the map stays null until a caller
                // assigns one.
                this._DataMap = value;
            }
        }

        /// <summary>
        /// sum of durations
        /// </summary>
        public double SumDuration
        {
            get
            {
                return _SumDuration;
            }
            set
            {
                _SumDuration = value;
            }
        }

        /// <summary>
        /// statistic step, setting it also updates the step value
        /// </summary>
        public Data.StatisticDataStep StatisticsValueStepEnum
        {
            get
            {
                return this._StatisticStepEnum;
            }
            set
            {
                this._StatisticStepEnum = value;
                // Setting the step also recomputes the cached step value, so the two always match
                // when set through this property. While the step has never been set, the step
                // value stays at 0.
                this._StatisticsValueStep = Data.StatisticData.GetStepValue(this._StatisticStepEnum);
            }
        }

        /// <summary>
        /// Existing Duration in procent from request duration
        /// </summary>
        public double ExistingDurationInPercentFromRequestDuraion
        {
            get
            {
                return this._ExistingDurationInPercentFromRequestDuraion;
            }
            set
            {
                this._ExistingDurationInPercentFromRequestDuraion = value;
            }
        }
    }
}
