/*
 * Defines a code type for ten-minute statistics of voltage and current that adds no data of its
 * own to VoltageCurrentCode. Its constructor passes every argument straight to the base, Equals
 * first requires the other object to be a StatisticsCode, and Clone builds a new instance from the
 * current property values.
 */
using System;

namespace FENROBEX.Server.Common.Data.Codes
{
    /// <summary>
    /// Represents Statistics 10 minute averages of voltage and current codes
    /// </summary>
    public class StatisticsCode : VoltageCurrentCode
    {
        #region Constructors

        public StatisticsCode(string CodeName, CodesGroup CodeGroup, BinaryBasedBasicCodesType CodeBinaryBasedBasicCodes, CodesAttribute CodeAvailableAttributes, CodesQuantityUnit CodeQuantityUnit, CodesPhase CodePhase, CodesComputationType CodesComputationType, CodesVoltageCurrentType CodeVoltageCurrentType, CodeHarmonicsInCalculation HarmonicsInCalculation, CodesAggregationType AggregationType, AvgCalculationType AvgType)
            : base(CodeName, CodeGroup, CodeBinaryBasedBasicCodes, CodeAvailableAttributes, CodeQuantityUnit, CodePhase, CodesComputationType, CodeVoltageCurrentType, HarmonicsInCalculation, AggregationType, AvgType)
        {
        }

        #endregion


        #region Overrided Methods

        public override bool Equals(object obj)
        {
            // Rejecting any other type, including a different VoltageCurrentCode subclass, keeps
            // the comparison within this type; VoltageCurrentCode.Equals decides the rest.
            if (!(obj is StatisticsCode))
            {
                return false;
            }

            return base.Equals(obj);
        }

        public override object Clone()
        {
            return new StatisticsCode(this.CodeName, this.Group, this.BinaryBasedBasicCodes, this.ParameterAttribute, this.QuantityUnit, this.Phase, this.ComputationType, this.VoltageCurrentType, this.HarmonicsInCalculation, this.AggregationType, this.AvgType);
        }

        #endregion
    }
}
