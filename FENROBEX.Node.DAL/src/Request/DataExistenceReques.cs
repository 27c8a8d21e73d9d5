/*
 * Holds the settings of a data-existence query: a time span, a set of parameter codes, a summary
 * resolution, an aggregation type and a query-optimisation flag. Codes can only be added through
 * AddCode, which skips duplicates, and are read back as a read-only view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data;
using FENROBEX.DAL.Request;

namespace FENROBEX.Node.DAL.Request
{
    public class DataExistenceReques : DALRequest
    {
        private DateTime _StartTime;
        private DateTime _EndTime;
        private List<ParameterCode> _Codes;
        private SummaryResolution _Resolution;
        /// <summary>
        /// Not set in the constructor, so it keeps the enum's zero value until assigned.
        /// </summary>
        private CodesAggregationType _Aggregation;
        private bool _OptimizeQuery; 


        #region Constructors


        public DataExistenceReques():base()
        {
            // Both times start at MinValue until the caller sets them.
            _StartTime = DateTime.MinValue;
            _EndTime = DateTime.MinValue;
            _Codes = new List<ParameterCode>();
            // Default resolution when the caller sets none.
            _Resolution = SummaryResolution.Summary2;
            _OptimizeQuery = false; 

        }

        #endregion

        public ICollection<ParameterCode> Codes
        {
            get
            {
                // The read-only wrapper sits over the live list, so codes added later still show
                // through it, but callers cannot change the list.
                return _Codes.AsReadOnly();
            }
        }

        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        public DateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        public SummaryResolution Resolution
        {
            get { return _Resolution; }
            set { _Resolution = value; }
        }

        public CodesAggregationType Aggregation
        {
            get { return _Aggregation; }
            set { _Aggregation = value; }
        }

        public bool OptimizeQuery
        {
            get { return _OptimizeQuery; }
            set { _OptimizeQuery = value; }
        }

        public void AddCode(ParameterCode code)
        {
            // Duplicates are found with ParameterCode's equality. Adding the same code twice keeps
            // one entry at its first position.
            if (!_Codes.Contains(code))
                _Codes.Add(code);
        }

    }

}
