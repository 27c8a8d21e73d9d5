using System.Collections.Generic;

using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.Common.Data.ToStorage
{
    /// <summary>
    /// A wrapper class that encapsulates multiple records
    /// </summary>
    public class RecordOfRecords : FENROBEX.Server.Common.Data.DataRecord
    {
        #region Private Members

        /// <summary>
        /// Holds the encapsulated records in a Iteratable container
        /// </summary>
        private List<FENROBEX.Server.Common.Data.DataRecord> _Records;
        #endregion

        public RecordOfRecords()
        {
            _Records = new List<FENROBEX.Server.Common.Data.DataRecord>(2);
        }

        /// <summary>
        /// Exposes the hosted data records to the user
        /// </summary>
        public List<FENROBEX.Server.Common.Data.DataRecord> Records
        {
            get { return _Records; }
            set { _Records = value; }
        }
    }
}
