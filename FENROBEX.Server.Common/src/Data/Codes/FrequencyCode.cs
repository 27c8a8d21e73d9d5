/*
 * Represents a frequency code as a VoltageCurrentCode subtype that adds no data of its own. The
 * constructor hands every argument to the base class unchanged. Equals refuses any object that is
 * not a FrequencyCode before it falls back to the base comparison. Clone rebuilds a FrequencyCode
 * from the base properties, so a copy keeps the derived type.
 */
using System;
using FENROBEX.DBFramework;

namespace FENROBEX.Server.Common.Data.Codes
{
    public class FrequencyCode : VoltageCurrentCode
    {
        public FrequencyCode(string CodeName, CodesGroup CodeGroup, BinaryBasedBasicCodesType CodeBinaryBasedBasicCodes, CodesAttribute CodeAvailableAttributes, CodesQuantityUnit CodeQuantityUnit, CodesPhase CodePhase, CodesComputationType CodesComputationType, CodesVoltageCurrentType CodeVoltageCurrentType, CodeHarmonicsInCalculation HarmonicsInCalculation,
                             CodesAggregationType AggregationType, AvgCalculationType AvgType) :
            base(CodeName, CodeGroup, CodeBinaryBasedBasicCodes, CodeAvailableAttributes, CodeQuantityUnit, CodePhase, CodesComputationType, CodeVoltageCurrentType, HarmonicsInCalculation, AggregationType, AvgType)
        {
        }

        #region Equals

        public override bool Equals(object obj)
        {

            // A VoltageCurrentCode with identical field values but a different runtime type
            // returns false here, so it never equals a FrequencyCode from this side.
            if (obj is FrequencyCode)
            {
                return base.Equals(obj);
            }
            else
            {
                return false;
            }

        }

        #endregion Equals

        #region Clone

        public override object Clone()
        {
            // The arguments are read back from the base properties in constructor order, with
            // ParameterAttribute filling the available-attributes slot, so any new constructor
            // parameter must be added here too.
            return new FrequencyCode(CodeName, Group, BinaryBasedBasicCodes, ParameterAttribute, QuantityUnit, Phase,
                ComputationType, VoltageCurrentType, HarmonicsInCalculation, AggregationType, AvgType);
        }

        #endregion Clone
    }
}
