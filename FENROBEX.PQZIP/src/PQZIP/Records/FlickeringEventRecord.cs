/*
 * Captures one flicker sample as a metering event with event code 1002. It holds one float for
 * each of six phase and line-to-line channels. The indexed constructor reads position index from
 * the flicker record's time series and from each phase series that the record contains.
 */
using System;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX;
using FENROBEX.PQZIP.SignalDescriptors;
using FENROBEX.Node.Common.Data.FromStorage;

namespace FENROBEX.PQZIP.Records
{
    public class FlickeringEventRecord : MeteringEventRecord
    {
        #region Constants

        /// <summary>
        /// Declared as int but cast to ushort for the base constructor. 1002 fits in a ushort, so
        /// the value is kept.
        /// </summary>
        public const int EVENT_CODE = 1002;
        /// <summary>
        /// Six Floats
        /// </summary>
        public const int FLICKERING_EVENT_DATA_LENGTH = 24; 

        #endregion

        #region Private Fields

        /// <summary>
        /// The six floats V1 through V31 take 6 × 4 bytes, which is the 24 of
        /// FLICKERING_EVENT_DATA_LENGTH.
        /// </summary>
        private float _V1;
        private float _V12;
        private float _V2;
        private float _V23;
        private float _V3;
        private float _V31;
        private FlickeringType _Type;

        #endregion

        #region Properties

        public float V1
        {
            get { return _V1; }
            set { _V1 = value; }
        }

        public float V12
        {
            get { return _V12; }
            set { _V12 = value; }
        }

        public float V2
        {
            get { return _V2; }
            set { _V2 = value; }
        }

        public float V23
        {
            get { return _V23; }
            set { _V23 = value; }
        }

        public float V3
        {
            get { return _V3; }
            set { _V3 = value; }
        }

        public float V31
        {
            get { return _V31; }
            set { _V31 = value; }
        }

        public FlickeringType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Sets no event code and leaves every phase value at 0.
        /// </summary>
        public FlickeringEventRecord()
        {
        }

        public FlickeringEventRecord(FlickeringRecord flickeringRec, int index)
            : base((ushort)EVENT_CODE)
        {
            // Start and end both take the same time stamp, so the event has zero duration.
            _StartTime = flickeringRec.Time[index];
            _EndTime = flickeringRec.Time[index];

            // A phase missing from the record is skipped and its field stays 0, so a record with
            // only L1 yields zeros for the other five fields. Each series that is present must
            // have an entry at index.
            if (flickeringRec.Contains(CodesPhase.L1))
                _V1 = flickeringRec.GetValues(CodesPhase.L1)[index];
            if (flickeringRec.Contains(CodesPhase.L12))
                _V12 = flickeringRec.GetValues(CodesPhase.L12)[index];
            if (flickeringRec.Contains(CodesPhase.L2))
                _V2 = flickeringRec.GetValues(CodesPhase.L2)[index];
            if (flickeringRec.Contains(CodesPhase.L23))
                _V23 = flickeringRec.GetValues(CodesPhase.L23)[index];
            if (flickeringRec.Contains(CodesPhase.L3))
                _V3 = flickeringRec.GetValues(CodesPhase.L3)[index];
            if (flickeringRec.Contains(CodesPhase.L31))
                _V31 = flickeringRec.GetValues(CodesPhase.L31)[index];
        }

        #endregion
    }
}
