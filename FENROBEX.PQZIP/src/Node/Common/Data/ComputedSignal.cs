/*
 * Holds computed results for a signal code: per-attribute value vectors and per-attribute summary
 * objects, both keyed by CodesAttribute. The three subclasses add no members and differ only by
 * type.
 */
namespace FENROBEX.Node.Common.Data
{
    using System;
    using System.Collections.Generic;
    using Server.Common.Data.Codes;
    public class ComputedSignal
    {

        private string _Code;
        private Dictionary<CodesAttribute, Single[]> _AttributeVectors;
        /// <summary>
        /// Summaries are stored as Object, so readers must know each value's type.
        /// </summary>
        private Dictionary<CodesAttribute, Object> _AttributeSummaries;

        public ComputedSignal()
        {
            _AttributeVectors = new Dictionary<CodesAttribute, float[]>();
            _AttributeSummaries = new Dictionary<CodesAttribute, Object>();
        }

        public String Code { get { return _Code; } set { _Code = value; } }

        /// <summary>
        /// Setters replace the whole dictionary; the constructor fills both with empty ones.
        /// </summary>
        public  Dictionary<CodesAttribute, Single[]> AttributeVectors { get { return _AttributeVectors; } set { _AttributeVectors = value; } }


        public Dictionary<CodesAttribute, Object> AttributeSummaries { get { return _AttributeSummaries; } set { _AttributeSummaries = value; } }

    }

    public class ComputedSignalHarmonicsSummary : ComputedSignal
    {
        public ComputedSignalHarmonicsSummary()
            : base()
        { }
    }

    public class ComputedSignalUserValuesSummary : ComputedSignal 
    {
        public ComputedSignalUserValuesSummary()
            : base()
        { }
    }

    public class ComputedSignalAnalogIOSummary : ComputedSignal 
    {
        public ComputedSignalAnalogIOSummary()
            : base()
        { }
    }
}
