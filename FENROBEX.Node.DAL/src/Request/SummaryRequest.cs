/*
 * Collects the inputs of a summary query. It holds a time span, a resolution, an optimisation flag
 * and a list of parameter codes. Codes can only be added, each at most once, and are exposed as a
 * read-only view. No check ties StartTime to EndTime.
 */
using System;
using System.Collections.Generic;
using FENROBEX.DAL.Request;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.Codes;


namespace FENROBEX.Node.DAL.Request
{
	public class SummaryRequest : DALRequest
	{
		DateTime				_StartTime;
        DateTime                _EndTime;
        List<ParameterCode>		_Codes;
        SummaryResolution       _Resolution;
        bool                    _OptimizeQuery;

        /// <summary>
        /// Both times start at DateTime.MinValue, the resolution at Summary4 and OptimizeQuery at
        /// false, so unset fields are recognisable.
        /// </summary>
        public SummaryRequest()
        {
            _StartTime = DateTime.MinValue;
            _EndTime = DateTime.MinValue;
            _Codes = new List<ParameterCode>();
            _Resolution = SummaryResolution.Summary4;
            _OptimizeQuery = false;
        }		
		
		#region Params

        public ICollection<ParameterCode> Codes
        {
            // AsReadOnly wraps the live list, so codes added later through AddCode show up in a
            // view that was taken earlier.
            get { return _Codes.AsReadOnly(); }
        }

        public DateTime StartTime
        {
            get
            {
                return _StartTime;
            }

            set
            {
                _StartTime = value;
            }
        }

        public DateTime EndTime
        {
            get
            {
                return _EndTime;
            }

            set
            {
                _EndTime = value;
            }
        }

        public SummaryResolution Resolution
        {
            get
            {
                return _Resolution;
            }

            set
            {
                _Resolution = value;
            }
        }

        public bool OptimizeQuery
        {
            get
            {
                return _OptimizeQuery;
            }

            set
            {
                _OptimizeQuery = value;
            }
        }

        /// <summary>
        /// Duplicates are skipped using ParameterCode equality, so adding a code twice leaves one
        /// entry.
        /// </summary>
        public void AddCode(ParameterCode code)
        {
            if (!_Codes.Contains(code))
                _Codes.Add(code);
        }

		#endregion					
	}
}
