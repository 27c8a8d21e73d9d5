/*
 * Tracks a request record's progress and result, and lets a waiting thread block on WaitEvent
 * until progress is updated.
 */
using FENROBEX.Data.RecordsContainer.Records;
using System;

namespace FENROBEX.Server.Managers.DataComposer.RequestProgress
{
    public class RequestDataProgress
    {
        private double _progress;
        public RequestDataID ID { get; private set; }
        public double Progress
        {
            // Every assignment, even of an unchanged value, marks the progress as changed and
            // signals the event. Nothing here resets either one, so both stay set until cleared
            // through their public members.
            set
            {
                _progress = value;
                IsProgressChangedFromLastRequest = true;
                WaitEvent.Set();
            }
            get
            {
                return _progress;
            }
        }
        public bool IsProgressChangedFromLastRequest { get; set; }
        public FENROBEXRecordBase Result { get; set; }
        public System.Threading.ManualResetEventSlim WaitEvent { get; private set; }


        public RequestDataProgress(RequestDataID id)
        {
            ID = id;
            _progress = 0;
            IsProgressChangedFromLastRequest = false;
            Result = null;
            WaitEvent = new System.Threading.ManualResetEventSlim(false);
        }
    }
}
