/*
 * Carries one digital status reading for a parameter, with optional start and end times and a sync
 * flag, exposed through IComputedSignal.
 */
using System;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools
{
    /// <summary>
    /// Digital Computed Signal
    /// Cotains: Parameter,StartTime,EndTime,Digital Status
    /// Methods Constructor,ToString
    /// </summary>
    public class DigitalComputedSignal:IComputedSignal
    {

        protected ParameterCode _Parameter;
        private DigitalStatus _Value;
        protected long _StartTime;
        protected long _EndTime;
        /// <summary>
        /// No constructor sets it, so it stays false until the IsSync setter is used.
        /// </summary>
        protected bool _IsSync;



        /// <summary>
        /// New set of DigitalComputedSignal
        /// </summary>
        /// <param name="Value"></param>
        public DigitalComputedSignal(ParameterCode Parameter, long StartTime, long EndTime, DigitalStatus Value)
        {
            _Parameter = Parameter;
            _StartTime = StartTime;
            _EndTime = EndTime;
            _Value = Value;
        }
        // Y2013M11D21 for Standard Data Logging
        public DigitalComputedSignal(ParameterCode Parameter, DigitalStatus Value)
        {
            // Times stay at zero and IsSync false here; set them through the setters if the
            // reading needs a span.
            _Parameter = Parameter;
            _Value = Value;
        }


        #region IComputedSignal Members

        public ParameterCode Parameter
        {
            get { return _Parameter; }
        }

        public CodesAttribute Attribute
        {
            // Reads through the parameter, so a null parameter makes this and ToString fail.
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
            // Returns the stored DigitalStatus as object; callers cast it back.
            get { return _Value; }
        }
        public bool IsSync
        {
            get
            {
                return _IsSync;
            }
            set
            {
                _IsSync = value;
            }
        }
        
        #endregion


        public override string ToString()
        {
            // Output is the attribute name, two spaces, then the status, with no times.
            return _Parameter.ParameterAttribute.ToString() + "  " + _Value.ToString();
        }

       
    }
}
