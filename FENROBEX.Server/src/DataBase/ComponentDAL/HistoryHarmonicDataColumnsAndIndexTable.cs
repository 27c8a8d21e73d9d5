/*
 * Maps each column name to the harmonic numbers requested for it, creating a column's list on
 * first use.
 */
using System.Collections.Generic;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public class HistoryHarmonicDataColumnsAndIndexTable : HistoryDataColumnsAndIndexTable
    {
        private string _IndexTableName;
        private Dictionary<string, List<short>> _ColumnToHarmonicListMap;
        public HistoryHarmonicDataColumnsAndIndexTable(string indexTableName) : base(indexTableName)
        {
            // Repeats the name passed to the base, so IndexTableName returns the same value
            // whichever type it is read through.
            _IndexTableName = indexTableName;
            _ColumnToHarmonicListMap = new Dictionary<string, List<short>>();
        }

        public void AddHarmonic(string columnName, short harmonicNum)
        {
            List<short> harmonicList;
            if (!_ColumnToHarmonicListMap.TryGetValue(columnName, out harmonicList))
            {
                harmonicList = new List<short>();
                _ColumnToHarmonicListMap.Add(columnName, harmonicList);
            }

            // -1 always goes to the front, while other numbers keep call order. Adding 3, 5, then
            // -1 gives [-1, 3, 5], and repeated numbers are not filtered.
            if (harmonicNum == -1)
            {
                harmonicList.Insert(0, harmonicNum);
            }
            else
            {
                harmonicList.Add(harmonicNum);
            }
        }

        public string IndexTableName {
            get {
                return _IndexTableName;
            }
        }
        public Dictionary<string, List<short>> GetColumnToHarmonicMap()
        {
            return _ColumnToHarmonicListMap;
        }
    }
}
