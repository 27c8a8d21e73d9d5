using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.RequestResponse.Common;


namespace FENROBEX.Server.Common.RequestResponse.Node.Graph
{
    /// <summary>
    /// Vectors are stored as object lists keyed by attribute, so values of any element type can be
    /// serialized in one dictionary.
    /// </summary>
    [DataContract]
    public class Graph : IComparable<Graph>
    {
        protected ParameterCode _ParameterCode;
        protected Dictionary<string, List<object>> _Vectors;
        protected Type _VectorValuesType;
        public NominalRecord NominalValues;
        public List<long> StartTimeVector;
        public List<long> EndTimeVector;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ParameterCode">Parameter code</param>
        public Graph(ParameterCode ParameterCode)
        {
            _ParameterCode = ParameterCode;
            _Vectors = new Dictionary<string, List<object>>();
        }

        /// <summary>
        /// Returns graph uniquekey
        /// </summary>
        /// <returns></returns>
        public virtual string GetChanelUniqueKey()
        {
            // look for the chanel name
            string chanelName = String.Empty;
            // Throws when the graph was built with a null parameter code.
            chanelName = _ParameterCode.PQSCADACode;

            StringBuilder sb = new StringBuilder();
            sb.Append(chanelName);

            List<string> keys = _Vectors.Keys.ToList();
            // Sorting makes the key independent of the order vectors were added. For example, code
            // "V" with attributes "Min" and "Max" gives "V~Max~Min".
            keys.Sort();
            keys.ForEach(Attrib =>
            {
                sb.Append("~");
                sb.Append(Attrib);
            });
            
            return sb.ToString();
        }

        #region Accessing methods

        /// <summary>
        /// Returns unique code representation of a value
        /// </summary>
        [DataMember]
        public string PQSCADAParameterCode
        {
            get { return _ParameterCode.PQSCADACode; }
            private set { List<ParameterCode> Codes = CodeFactory.GenerateNewCodeItem(value); _ParameterCode = Codes.Count > 0 ? Codes[0] : null; }
        }

        /// <summary>
        /// Returns parameter code of graph vector values
        /// </summary>
        public ParameterCode ParameterCode
        {
            get { return _ParameterCode; }
        }

        /// <summary>
        /// Returns vectors
        /// <remarks>Carefull - do not use this return value</remarks>
        /// </summary>
        [DataMember]
        public Dictionary<string, List<object>> Vectors
        {
            get { return _Vectors; }
            private set { _Vectors = value; }
        }

        /// <summary>
        /// Adds vector to graph values
        /// </summary>
        /// <typeparam name="T">Type of the vector</typeparam>
        /// <param name="ParamAttribute">Attribute of the vector</param>
        /// <param name="DataVector">Vector</param>
        public void AddVector<T>(string ParamAttribute, List<T> DataVector)
        {
            // convert DataVector from List<T> to List<object>
            List<object> dataVector = DataVector.ConvertAll<object>(item => item);

            // Adding the same attribute again replaces its vector.
            if (_Vectors.ContainsKey(ParamAttribute))
                _Vectors[ParamAttribute] = dataVector;
            else
                _Vectors.Add(ParamAttribute, dataVector);
            
            // Records only the type of the last vector added, so graphs with mixed types keep only
            // the latest type.
            _VectorValuesType = typeof(T);
        }

        /// <summary>
        /// Returns graph vector casted to a list of T type
        /// </summary>
        /// <typeparam name="T">T type to cast the vector</typeparam>
        /// <param name="ParamAttribute">Vector attribute</param>
        /// <returns></returns>
        public List<T> GetGraphData<T>(string ParamAttribute)
        {
            // A missing attribute returns null rather than throwing.
            if (!_Vectors.ContainsKey(ParamAttribute))
                return null;
            
            // convert the vector of type object to T
            List<T> graphData = _Vectors[ParamAttribute].ConvertAll<T>
                        (item => (T)Convert.ChangeType(item, typeof(T)));
            return graphData;
        }

        /// <summary>
        /// Get graph attributes 
        /// </summary>
        public System.Collections.Generic.ICollection<string> GraphAttributes { get { return _Vectors.Keys; } }
               
        /// <summary>
        /// returns graph vector values type
        /// </summary>
        public Type VectorValuesType
        {
            get { return _VectorValuesType; }
            set { _VectorValuesType = value; }
        }

        [DataMember(Name = "VectorValuesType")]
        private string VectorValuesTypeName
        {
            get { return _VectorValuesType == null ? null : _VectorValuesType.AssemblyQualifiedName; }
            set { _VectorValuesType = value == null ? null : Type.GetType(value); }
        }

        #endregion

        #region IComparable<Graph> Members

        /// <summary>
        /// Ordering follows the parameter codes alone, so the vectors do not affect sorting.
        /// </summary>
        public int CompareTo(Graph Object)
        {
            return _ParameterCode.CompareTo(Object.ParameterCode);
        }

        #endregion
    }
}
