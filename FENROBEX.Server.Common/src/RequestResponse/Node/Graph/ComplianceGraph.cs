using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.Node.Graph
{
    /// <summary>
    /// Graph of a compliance code. Besides the vectors it keeps, per record interval, the start and
    /// end time, the standard the record was evaluated with and its window time. The four lists are
    /// indexed in parallel; WindowTime stays empty for codes without a window (PST).
    /// </summary>
    [DataContract]
    public class ComplianceGraph : Graph
    {
        public ComplianceGraph(ComplianceCode Code) : base(Code)
        {
            StartTime = new List<long>();
            EndTime = new List<long>();
            Standards = new List<CodeComplianceStandard>();
            WindowTime = new List<ComplianceWindowTimeCode>();
        }

        [DataMember]
        public List<long> StartTime { get; set; }

        [DataMember]
        public List<long> EndTime { get; set; }

        [DataMember]
        public List<CodeComplianceStandard> Standards { get; set; }

        [DataMember]
        public List<ComplianceWindowTimeCode> WindowTime { get; set; }
    }
}
