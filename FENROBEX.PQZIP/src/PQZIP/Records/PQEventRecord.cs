/*
 * Carries a power-quality event between the stored event form and the PQZIP record form. One
 * constructor copies severity, duration, value, deviation, phases and the start and end times out
 * of a stored PQEvent, and GetEvent builds a fresh PQEvent back from the held fields. Times are
 * kept as DateTime tick counts.
 */
using System;

using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.PQZIP.Records
{
    public class PQEventRecord : EventRecord
    {
        #region Constants
        public const int PQ_EVENT_DATA_LENGTH = 12;
        #endregion
        #region Private and Protected Members
        private int _Severity;
        private float _DurationInSeconds;
        private float _Value;
        private float _Deviation;
        private byte _Phase;
        private EventSourceType _SourceType;
        private byte[] _AditionalBinaryData;
        private string _DeviceSerialNumber;
        #endregion

        #region Properties
        public int Severity
        {
            get { return _Severity; }
            set { _Severity = value; }
        }

        public float DurationInSeconds
        {
            get { return _DurationInSeconds; }
        }

        public float Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public float Deviation
        {
            get { return _Deviation; }
            set { _Deviation = value; }
        }

        public byte Phase
        {
            get { return _Phase; }
            set { _Phase = value; }
        }

        public EventSourceType SourceType
        {
            get { return _SourceType; }
            set { _SourceType = value; }
        }

        public byte[] AditionalBinaryData
        {
            get { return _AditionalBinaryData; }
            set { _AditionalBinaryData = value; }
        }

        public string DeviceSerialNumber
        {
            get { return _DeviceSerialNumber; }
            set { _DeviceSerialNumber = value; }
        }
        #endregion

        #region Constructors
        public PQEventRecord(EventCode code)
            : base(code)
        {
            // Events built from a code alone get this text as their serial number, and GetEvent
            // writes it into DeviceMACAdress.
            _DeviceSerialNumber = "NoSerialNumber";
        }

        /// <summary>
        /// When the indexed event is not a PQEvent, only the code is taken; the other fields keep
        /// their defaults and the serial number stays null. RawEventData is not set by this
        /// constructor.
        /// </summary>
        public PQEventRecord(FENROBEX.Server.Common.Data.FromStorage.EventRecord events, int eventIndex)
        {
            _EventCode = events[eventIndex].Code;
            if (events[eventIndex] is PQEvent)
            {
                PQEvent ev = events[eventIndex] as PQEvent;
                _Severity = ev.Severity;
                // TotalSeconds is a double narrowed to float, so a 1.5 second event stores 1.5,
                // while very long durations lose fine precision.
                _DurationInSeconds = (float)ev.Duration.TotalSeconds;
                _Value = ev.Value;
                _Deviation = ev.Deviation;
                _Phase = ev.Phases;
                _StartTime = ev.StartTime.Ticks;
                _EndTime = ev.EndTime.Ticks;
            }
        }
        #endregion

        /// <summary>
        /// SourceType, AditionalBinaryData and DurationInSeconds are not written to the result.
        /// DateTime(ticks) gives an Unspecified Kind, so the Kind of the original times is not
        /// kept.
        /// </summary>
        public EventBase GetEvent()
        {
            PQEvent result = new PQEvent();
            result.Code = _EventCode;
            result.StartTime = new DateTime(_StartTime);
            result.EndTime = new DateTime(_EndTime);
            result.DeviceMACAdress = _DeviceSerialNumber;
            result.Severity = _Severity;

            result.Value = Value;
            result.Deviation = _Deviation;
            result.Phases = _Phase;

            return result;
        }
    }
}
