/*
 * Holds one graph's data for a parameter. The base class keeps the parameter code and a list of
 * time stamps. The sealed subclass keeps float vectors keyed by attribute, plus free-form string
 * attributes. Vectors enter through the indexer, which rewrites float.MaxValue and float.MinValue
 * entries to NaN before storing the list.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using System.Xml.Serialization;

namespace FENROBEX.Node.DataComposers.GraphComposer
{
    internal abstract class GraphSignal
    {
        private ParameterCode _GraphCode;
        private List<long> _TimeVector;

        public ParameterCode GraphCode { get => _GraphCode; set => _GraphCode = value; }
        public List<long> TimeVector   { get => _TimeVector; set => _TimeVector = value; }
    }

    internal sealed class SingleVectorGraphSignal : GraphSignal
    {
        private Dictionary<CodesAttribute, List<float>> _Vectors;
        private Dictionary<string, string> _AdditionalAttributes;

        public SingleVectorGraphSignal()
        {
            _Vectors = new Dictionary<CodesAttribute, List<float>>();
            _AdditionalAttributes = new Dictionary<string, string>();
        }

        public SingleVectorGraphSignal(ParameterCode Code) : this()
        {
            this.GraphCode = Code;
        }
        /// <summary>
        /// Reading an attribute that was never set throws KeyNotFoundException, so check Contains
        /// first. The setter edits the given list in place rather than copying it: [1.5,
        /// float.MaxValue] becomes [1.5, NaN] for the caller too.
        /// </summary>
        public List<float> this[CodesAttribute Attribute]
        {
            get
            {
                return _Vectors[Attribute];
            }
            set
            {
                for (int i = 0; i < value.Count; i++)
                {
                    if (value[i] == float.MaxValue || value[i] == float.MinValue)
                    {
                        value[i] = float.NaN;
                    }
                }
                _Vectors[Attribute] = value;
            }
        }

        public bool Contains(CodesAttribute Att)
        {
            if (_Vectors == null) return false;
            else return _Vectors.ContainsKey(Att);
        }
        public void RemoveVector(CodesAttribute Att)
        {
            if (_Vectors.ContainsKey(Att)) _Vectors.Remove(Att);
        }

        /// <summary>
        /// Returns the dictionary's live key collection, so later adds or removals show through it.
        /// </summary>
        public ICollection<CodesAttribute> GetAttributes()
        {
            return _Vectors.Keys;
        }

        public Dictionary<string, string> AditionalAttributes { get => _AdditionalAttributes; }
    }
}
