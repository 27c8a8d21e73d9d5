using System;

namespace FENROBEX.Server.Common.Data.Codes
{
    /// <summary>
    /// Compliance parameter code - stores the standard, the compliance type, the time type (period
    /// or window) and the measured type (status or percent). All take part in equality.
    /// </summary>
    public class ComplianceCode : ParameterCode
    {
        private CodeComplianceStandard _ComplianecStandard;
        private CodeCompliancesType _ComplianceType;
        private CodeComplianceTimeType _ComplianceTimeType;
        private CodeComplianceMeasuredType _ComplianceMeasuredType;

        public ComplianceCode(string CodeName, CodesGroup CodeGroup, CodesAttribute CodeAvailableAttribute,
            CodesQuantityUnit CodeQuantityUnit, CodeComplianceStandard ComplianecStandard, CodeCompliancesType ComplianceType,
            CodeComplianceTimeType ComplianceTimeType, CodeComplianceMeasuredType ComplianceMeasuredType,
            AvgCalculationType AvgType)
            : base(CodeName, CodeGroup, CodeAvailableAttribute, CodeQuantityUnit, AvgType)
        {
            _ComplianecStandard = ComplianecStandard;
            _ComplianceType = ComplianceType;
            _ComplianceTimeType = ComplianceTimeType;
            _ComplianceMeasuredType = ComplianceMeasuredType;
        }

        public CodeComplianceStandard ComplianecStandard { get { return _ComplianecStandard; } }

        public CodeCompliancesType ComplianceType { get { return _ComplianceType; } }

        public CodeComplianceTimeType ComplianceTimeType { get { return _ComplianceTimeType; } }

        public CodeComplianceMeasuredType ComplianceMeasuredType { get { return _ComplianceMeasuredType; } }

        public override bool Equals(object obj)
        {
            if (!(obj is ComplianceCode))
                return false;

            ComplianceCode otherCode = (ComplianceCode)obj;
            if (otherCode.ComplianecStandard != ComplianecStandard)
                return false;
            if (otherCode.ComplianceType != ComplianceType)
                return false;
            if (otherCode.ComplianceTimeType != ComplianceTimeType)
                return false;
            if (otherCode.ComplianceMeasuredType != ComplianceMeasuredType)
                return false;

            return base.Equals(obj);
        }

        public override object Clone()
        {
            return new ComplianceCode(CodeName, Group, ParameterAttribute, QuantityUnit, ComplianecStandard, ComplianceType,
                ComplianceTimeType, ComplianceMeasuredType, AvgType);
        }
    }
}
