/*
 * Carries a report's assembly path, the full name of its report class and an optional code across
 * the service contract. ToString shows the code when it is set and otherwise the class full name.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using FENROBEX.Server.Common.Xml;

namespace FENROBEX.Server.Common.Reports
{
    [DataContract]
    #region Documentation
    /// <summary>
    /// Class encapsulating information about a report
    /// </summary>
    #endregion
    public class ReportInfo
    {
        [DataMember]
        public string AssemblyPath;

        [DataMember]
        public string ReportClassTypeFullName;

        [DataMember]
        public string Code;

        /// <summary>
        /// String names matching the AssemblyPath and ReportClassTypeFullName fields.
        /// </summary>
        public static readonly string ASSEMBLY_PATH = "AssemblyPath";
        public static readonly string FULL_NAME = "ReportClassTypeFullName";

        public override string ToString()
        {
            if (Code == null)
                return ReportClassTypeFullName;
            else
                return Code;
        }
        public ReportInfo()
        {
        }
    }
}
