/*
 * Groups several event records under one EventRecord, holding them in a list that starts empty
 * with room for two and can be replaced whole through Records.
 */
using System.Collections.Generic;

namespace FENROBEX.PQZIP.Records.EventRecords
{
    public class FlickerTempEventRecord : EventRecord
    {
        #region Private Members
        private List<EventRecord> _Records;
        #endregion
        #region Constructors
        public FlickerTempEventRecord()
        {
            _Records = new List<EventRecord>(2);
        }
        #endregion

        #region Properties
        public List<EventRecord> Records
        {
            get { return _Records; }
            set { _Records = value; }
        }
        #endregion
    }
}
