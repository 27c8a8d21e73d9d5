/*
 * Defines ComputedSignal, a code plus two dictionaries keyed by CodesAttribute, one of float
 * vectors and one of summary objects, and ComputedSignalHarmonicsSummary, a subtype that adds
 * nothing.
 */
using System.Collections.Generic;

using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common;

namespace FENROBEX.Node.Common.Data
{
    public class ComputedSignal
    {
        private string _Code;
        private Dictionary<CodesAttribute, float[]> _AttributeVectors;
        private Dictionary<CodesAttribute, object> _AttributeSummaries;


        /// <summary>
        /// Both dictionaries start empty so callers can add entries at once; the setters can
        /// replace them with any instance, null included.
        /// </summary>
        public ComputedSignal()
        {
            this._AttributeVectors = new Dictionary<CodesAttribute, float[]>();
            this._AttributeSummaries = new Dictionary<CodesAttribute, object>();
        }

        public string Code
        {
            get
            {
                return _Code;
            }
            set
            {
                _Code = value;
            }
        }

        public Dictionary<CodesAttribute, float[]> AttributeVectors
        {
            get
            {
                return this._AttributeVectors;
            }
            set
            {
                _AttributeVectors = value;
            }
        }

        public Dictionary<CodesAttribute, object> AttributeSummaries
        {
            get
            {
                return this._AttributeSummaries;
            }
            set
            {
                _AttributeSummaries = value;
            }
        }
  }

    /// <summary>
    /// Only distinguishes the type; all state lives in ComputedSignal.
    /// </summary>
    public class ComputedSignalHarmonicsSummary : ComputedSignal
    {
        public ComputedSignalHarmonicsSummary()
            : base()
        { }
    }
}
