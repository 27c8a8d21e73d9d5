using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using FENROBEX.Server.Common.Xml;

namespace FENROBEX.Server.Common.Reports
{
    /// <summary>
    /// The string constants are key names for the fields. TYPE maps to "DisplayType", not to a
    /// field name.
    /// </summary>
    [DataContract]
    public class ReportParameter
    {
        /// <summary>
        /// If parameter is mandatory
        /// </summary>
        public static readonly string IS_MANDATORY = "IsMandatory";
        /// <summary>
        /// Parameters string identifier (code)
        /// </summary>
        public static readonly string CODE = "Code";
        /// <summary>
        /// Parameters description to be DISPLAYED
        /// </summary>
        public static readonly string DESCRIPTION = "Description";
        /// <summary>
        /// Type of parameter to be defining the way it should be displayed
        /// </summary>
        public static readonly string TYPE = "DisplayType";
        /// <summary>
        /// Discreete value list
        /// </summary>
        public static readonly string DISCRETE_VALUES = "DiscreteValues";
        /// <summary>
        /// If parameter has limits
        /// </summary>
        public static readonly string HAS_LIMITS = "HasLimits";

        [DataMember]
        public ParameterType ParameterType;
        
        private List<string> _DiscreteValues;
        [DataMember]
        public List<string> DiscreteValues
        {
            get { return _DiscreteValues; }
            set { _DiscreteValues = value; }
        }

        [DataMember]
        public string Code;

        [DataMember]
        public string ParameterTypeString;
                
        [DataMember]
        public bool IsMandatory;

        #region Limits        
        [DataMember]
        public bool HasLimits;
        #endregion

        [DataMember]
        public string Description;

        /// <summary>
        /// Constructor-built instances get a non-null DiscreteValues. DataContract deserialization
        /// skips constructors, so a received instance holds whatever the message carried.
        /// </summary>
        public ReportParameter()
        {
            _DiscreteValues = new List<string>();
            HasLimits = false;
        }
    }
}
