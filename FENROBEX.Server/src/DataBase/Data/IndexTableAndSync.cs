/*
 * Pairs a sync interval with an index table name. Equality requires both to match, and the hash
 * XORs both hashes so equal instances hash alike.
 */
using System;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Server.DataBase.Data
{
    public class IndexTableAndSync
    {
        public IndexTableAndSync(SyncInterval prmSync, string indexTableName)
        {
            PrmSync = prmSync;
            IndexTableName = indexTableName;
        }
        public SyncInterval PrmSync { get; private set; }
        public string IndexTableName { get; private set; }
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType()) return false;
            IndexTableAndSync o = (IndexTableAndSync)obj;
            if (PrmSync.Equals(o.PrmSync) && IndexTableName == o.IndexTableName) return true;
            return false;
        }
        public override int GetHashCode()
        {
           return  PrmSync.GetHashCode()^IndexTableName.GetHashCode();
        }
    }
}
