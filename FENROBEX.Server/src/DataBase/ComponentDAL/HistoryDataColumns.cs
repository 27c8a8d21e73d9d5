/*
 * Collects measurement parameters and a comma-separated column string, plus a flag marking the set
 * as harmonic. The parameter list and the string are filled by separate calls, so callers must
 * keep them in step.
 */
using System.Collections.Generic;
using System.Text;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public class HistoryDataColumns
    {
        protected bool _isHarmonic;
        protected StringBuilder _columnString;
        protected List<MeasurementParameterBase> _paramList;
        public HistoryDataColumns()
        {
            _paramList = new List<MeasurementParameterBase>();
            _columnString = new StringBuilder();
        }
        public void AddParam(MeasurementParameterBase param)
        {
            _paramList.Add(param);
        }
        public void AddColumnString(string column)
        {
            // Each column gets a trailing comma, so adding "A" then "B" yields "A,B,". With no
            // columns the string is empty.
            _columnString.Append(column + ",");
        }
        public List<MeasurementParameterBase> GetParams()
        {
            // Returns the live list, so changes made by the caller show up here.
            return _paramList;
        }
        public string GetColumnString()
        {
            return _columnString.ToString();
        }

        public bool IsHarmonic {
            get {
                return _isHarmonic;
            }
            set {
                _isHarmonic = value;
            }
        }
    }
}
