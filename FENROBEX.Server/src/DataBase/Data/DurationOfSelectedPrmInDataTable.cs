/*
 * Holds a data table name together with a parameter count, which starts at 1, and a duration in
 * seconds. Equality and hashing use TableName only, so one instance per table can key a set or
 * dictionary while its count and duration change.
 */
using System;

namespace FENROBEX.Server.DataBase.Data
{
    public class DurationOfSelectedPrmInDataTable
    {
        public DurationOfSelectedPrmInDataTable(string tableName)
        {
            NumOfPrms = 1;
            TableName = tableName;
        }
        public int NumOfPrms { get; set; }
        public double DurationInSec { get; set; }
        public string TableName { get; private set; }
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType()) return false;
            DurationOfSelectedPrmInDataTable p = (DurationOfSelectedPrmInDataTable)obj;
            if (TableName.Equals(p.TableName))
                return true;

            return false;
        }
        public override int GetHashCode()
        {
            return TableName.GetHashCode();
        }
    }
}
