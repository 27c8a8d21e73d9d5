using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.Common.Data.ToStorage
{
    /// <summary>
    /// Data record that holds the info of a PQZIP file
    /// </summary>
    public class PQZIPFileInfoRecord : FENROBEX.Server.Common.Data.DataRecord
    {

        private FENROBEX.Server.Common.Node.PQZIP.PQZIPFileInfo _InfoItem;


        public FENROBEX.Server.Common.Node.PQZIP.PQZIPFileInfo InfoItem
        {
            get { return _InfoItem; }
            set { _InfoItem = value; }
        }

        public PQZIPFileInfoRecord() : base() { }
    }
}
