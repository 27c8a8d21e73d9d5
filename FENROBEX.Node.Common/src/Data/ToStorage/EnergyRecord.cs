namespace FENROBEX.Node.Common.Data.ToStorage
{
    /// <summary>
    /// A single energy batch on its way to storage. Both times are DateTime ticks, and the values
    /// cover the span from StartTime to EndTime.
    /// </summary>
    public class EnergyRecord : FENROBEX.Server.Common.Data.DataRecord
    {
        #region Fields and Properties

        /// <summary>
        /// In ticks, to match EndTime. No check ensures that StartTime comes before EndTime.
        /// </summary>
        private long _StartTime;
        /// <summary>
        /// Get or set the energy batch start time in ticks
        /// </summary>
        public long StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        private long _EndTime;
        /// <summary>
        /// Get or set the energy batch end time in ticks
        /// </summary>
        public long EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        private float _Kw_in;
        /// <summary>
        /// Get or set the Kw positive value
        /// </summary>
        public float Kw_in
        {
            get { return _Kw_in; }
            set { _Kw_in = value; }
        }

        private float _Kw_out;
        /// <summary>
        /// Get or set the Kw negative value
        /// </summary>
        public float Kw_out
        {
            get { return _Kw_out; }
            set { _Kw_out = value; }
        }

        private float _KVA;
        /// <summary>
        /// Get or set the KVA value
        /// </summary>
        public float KVA
        {
            get { return _KVA; }
            set { _KVA = value; }
        }

        private float _KVAr_in;
        /// <summary>
        /// Get or set the KVAr_in value
        /// </summary>
        public float KVAr_in
        {
            get { return _KVAr_in; }
            set { _KVAr_in = value; }
        }

        private float _KVAr_out;
        /// <summary>
        /// Get or set the KVAr_out value
        /// </summary>
        public float KVAr_out
        {
            get { return _KVAr_out; }
            set { _KVAr_out = value; }
        }

        #endregion Fields and Properties        
    }
}
