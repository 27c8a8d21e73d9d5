/*
 * Describes a graph of an energy code whose unique key also includes the code's time aggregation.
 * Two graphs of the same channel and attributes but with different aggregations therefore get
 * different keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.Node.Graph
{
    [DataContract]
    public class EnergyGraph : Graph 
    {
        public EnergyGraph(EnergyCode Code) : base(Code)
        {
        }

        public override string GetChanelUniqueKey()
        {
            // look for the chanel name
            string chanelName = String.Empty;
            chanelName = _ParameterCode.PQSCADACode;

            StringBuilder sb = new StringBuilder();
            sb.Append(chanelName);

            // Sorting makes the key independent of the order in which vectors were added. For
            // example, code P with attributes B then A gives "P~A~B~TimeAggregation=" followed by
            // the aggregation.
            List<string> keys = _Vectors.Keys.ToList();
            keys.Sort();
            keys.ForEach(Attrib =>
            {
                sb.Append("~");
                sb.Append(Attrib);
            });

            // Get graph Aggregation (each graph tha holdes Energy Aggregation)
            sb.Append("~");
            sb.Append("TimeAggregation=");
            sb.Append(TimeAggregation);

            return sb.ToString();

        }

        #region accessing properties
        private string _TimeAggregation;
        [DataMember]
        public string TimeAggregation
        {
            // Reads the aggregation from the code, so this cast throws unless _ParameterCode is an
            // EnergyCode.
            get { return ((EnergyCode)this._ParameterCode).AggregationType.ToString(); }
            private set { _TimeAggregation = value; }
        }

        /// <summary>
        /// Neither StartTime nor EndTime is a DataMember, so they are not serialized with the
        /// graph.
        /// </summary>
        public List<long> StartTime
        {
            get;
            set;
        }

        public List<long> EndTime
        {
            get;
            set;
        }

        #endregion
    }

   
} 
