/*
 * Lists report kinds for data-contract serialization; each member carries EnumMember so it
 * serializes by name, and Unknown at zero is the default value.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Common  
{
    [DataContractAttribute(Namespace = FENROBEX.Common.Constants.DATACONTRACT_NAMESPACE, Name = "RAWReportType")]
    public enum RAWReportType
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Info,

        [EnumMember]
        OverallStatistics,


        [EnumMember]
        ComplianceRAW,

        [EnumMember]
        ComplianceStatistics,


        [EnumMember]
        PQEvents,

        [EnumMember]
        PQEventsStatistics,


        [EnumMember]
        SystemEvents,


        [EnumMember]
        SystemventsStatistics
    }



}
