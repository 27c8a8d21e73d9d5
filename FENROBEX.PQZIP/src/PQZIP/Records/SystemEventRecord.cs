/*
 * Carries a system event between the stored event form and the PQZIP record form, keeping the
 * times as DateTime ticks, the device serial number and any extra binary data. It has no fixed
 * event data, since SYSTEM_EVENT_DATA_LENGTH is zero.
 */
using System;

using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.PQZIP.Records
{
    public class SystemEventRecord : EventRecord
    {
        #region Constants
        public const int SYSTEM_EVENT_DATA_LENGTH = 0;
        #endregion
        #region Private and Protected Members
        protected EventSourceType _SourceType;
        protected byte[] _AditionalBinaryData;
        protected string _DeviceSerialNumber;
        #endregion

        #region Properties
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
        public SystemEventRecord(EventCode code)
            : base(code)
        {
        }

        /// <summary>
        /// Fields other than the code are filled only when the indexed event is a SystemEvent. The
        /// serial number comes from DeviceMACAdress, and the binary data array is shared by
        /// reference rather than duplicated.
        /// </summary>
        public SystemEventRecord(FENROBEX.Server.Common.Data.FromStorage.EventRecord events, int eventIndex)
        {
            _EventCode = events[eventIndex].Code;
            if (events[eventIndex] is SystemEvent)
            {
                _StartTime = events[eventIndex].StartTime.Ticks;
                _EndTime = events[eventIndex].EndTime.Ticks;
                _AditionalBinaryData = (events[eventIndex] as SystemEvent).AditionalBinaryData;
                _DeviceSerialNumber = (events[eventIndex] as EventBase).DeviceMACAdress;
            }
        }
        #endregion


        /// <summary>
        /// Severity is always zero in the result and SourceType is not carried over. The binary
        /// data array is handed on as the same reference.
        /// </summary>
        public EventBase GetEvent()
        {
            SystemEvent result = new SystemEvent();
            result.Code = _EventCode;
            result.StartTime = new DateTime(_StartTime);
            result.EndTime = new DateTime(_EndTime);
            result.DeviceMACAdress = _DeviceSerialNumber;
            result.Severity = 0;
            result.AditionalBinaryData = _AditionalBinaryData;

            return result;
        }
    }
}
