using System;

namespace FENROBEX.Server.Common.Data.Codes
{
    /// <summary>
    /// Code asking whether data of a voltage/current parameter exists in a period. IsStatisticCode
    /// marks the data existence of the parameter's statistics rather than of its values.
    /// </summary>
    public class DataExistenceCode : VoltageCurrentCode
    {
        private bool _IsStatisticCode;

        public DataExistenceCode(string CodeName, CodesGroup CodeGroup, BinaryBasedBasicCodesType CodeBinaryBasedBasicCodes, CodesAttribute CodeAvailableAttributes, CodesQuantityUnit CodeQuantityUnit, CodesPhase CodePhase, CodesComputationType CodesComputationType, CodesVoltageCurrentType CodeVoltageCurrentType, CodeHarmonicsInCalculation HarmonicsInCalculation, CodesAggregationType AggregationType, bool IsStatisticCode, AvgCalculationType AvgType)
            : base(CodeName, CodeGroup, CodeBinaryBasedBasicCodes, CodeAvailableAttributes, CodeQuantityUnit, CodePhase, CodesComputationType, CodeVoltageCurrentType, HarmonicsInCalculation, AggregationType, AvgType)
        {
            _IsStatisticCode = IsStatisticCode;
        }

        public bool IsStatisticCode
        {
            get { return _IsStatisticCode; }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DataExistenceCode))
                return false;

            if (((DataExistenceCode)obj).IsStatisticCode != IsStatisticCode)
                return false;

            return base.Equals(obj);
        }

        public override object Clone()
        {
            return new DataExistenceCode(this.CodeName, this.Group, this.BinaryBasedBasicCodes, this.ParameterAttribute, this.QuantityUnit, this.Phase, this.ComputationType, this.VoltageCurrentType, this.HarmonicsInCalculation, this.AggregationType, this.IsStatisticCode, this.AvgType);
        }
    }
}
