/*
 * Holds one scalar result for a parameter: a plain double, or a statistics object once Statistic
 * is set, which then takes precedence in Value. Producers such as the peak summary build it with
 * only a parameter and value, leaving the times at zero. Status starts as Ok and can be changed
 * afterwards.
 */
using System;
using FENROBEX.Node.MathTools.CycleByCycle;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools
{
    /// <summary>
    /// Summary Computed Signal for parameters: 
    /// Min, Max and don't need waveforms and arrays of avgs etc.
    /// </summary>
    public class SummaryComputedSignal : IComputedSignal
    {
        protected ParameterCode _Parameter;
        private double _Value;
        protected long _StartTime;
        protected long _EndTime;
        private FENROBEX.Node.Common.Data.Enums.SummaryStatus _Status;
        /// <summary>
        /// When non-null, replaces the double as the object returned by Value, though ToString
        /// still prints the double.
        /// </summary>
        private StatisticData _Statistic;


        /// <summary>
        /// New set of SummaryComputedSignal
        /// Status is standard
        /// </summary>
        /// <param name="Parameter"></param>
        /// <param name="Value"></param>
        public SummaryComputedSignal(ParameterCode Parameter, long StartTime, long EndTime, double Value)
        {
            _Parameter = Parameter;
            _StartTime = StartTime;
            _EndTime = EndTime;
            _Value = Value;
            _Status = FENROBEX.Node.Common.Data.Enums.SummaryStatus.Ok;     
        }

        /// <summary>
        /// Leaves StartTime and EndTime at zero; callers set them if the span matters.
        /// </summary>
        public SummaryComputedSignal(ParameterCode Parameter,  double Value)
        {
            _Parameter = Parameter;
            _Value = Value;
            _Status = FENROBEX.Node.Common.Data.Enums.SummaryStatus.Ok;
        }



        #region IComputedSignal Members

        public ParameterCode Parameter
        {
            get { return _Parameter; }
        }

        public CodesAttribute Attribute
        {
            get { return _Parameter.ParameterAttribute; }
        }
        public long StartTime
        {
            get
            {
                return _StartTime;
            }
            set
            {
                _StartTime = value;
            }
        }
        public long EndTime
        {
            get
            {
                return _EndTime;
            }
            set
            {
                _EndTime = value;
            }
        }
        public object Value
        {
            get 
            { 
                // Example: with Statistic null and value 2.5, the boxed double 2.5 is returned.
                // After Statistic is assigned, that object is returned instead and the double is
                // ignored.
                if(_Statistic!=null)
                {
                    return _Statistic;
                }
                return _Value; 
            }
        }

        public FENROBEX.Node.Common.Data.Enums.SummaryStatus Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
            }
        }
        #endregion


        public override string ToString()
        {
            // Prints the attribute, two spaces and the double, even when a Statistic is attached.
            return _Parameter.ParameterAttribute.ToString() + "  " + _Value;
        }


        /// <summary>
        /// Set to null to fall back to the double in Value.
        /// </summary>
        public FENROBEX.Server.Common.Data.StatisticData Statistic
        {
            get
            {
                return _Statistic;
            }
            set
            {
                _Statistic = value;
            }
        }
    }

}
