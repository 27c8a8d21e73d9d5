/*
 * Holds the energy readings for one time span as a Parameter, with each value kept in a private
 * field behind a property that stores and returns it unchanged.
 */
using System;

namespace FENROBEX.Node.Common
{
    public class EnergyParameter : Parameter
    {
        /// <summary>
        /// The setters do not check the span's ends against each other, and both stay at
        /// DateTime.MinValue until set.
        /// </summary>
        private DateTime _StartTime;
        private DateTime _EndTime;
        /// <summary>
        /// Each reading stays 0 until set, and its setter accepts any float, including NaN and
        /// negative values.
        /// </summary>
        private float _Kw_in;
        private float _Kw_out;
        private float _KVA;
        private float _KVAr_in;
        private float _KVAr_out;

        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        public DateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        public float Kw_in
        {
            get { return _Kw_in; }
            set { _Kw_in = value; }
        }

        public float Kw_out
        {
            get { return _Kw_out; }
            set { _Kw_out = value; }
        }

        public float KVA
        {
            get { return _KVA; }
            set { _KVA = value; }
        }

        public float KVAr_in
        {
            get { return _KVAr_in; }
            set { _KVAr_in = value; }
        }

        public float KVAr_out
        {
            get { return _KVAr_out; }
            set { _KVAr_out = value; }
        }
    }
}
