/*
 * Code for a voltage or current quantity that extends the binary-based code with phase,
 * voltage/current type, harmonics-in-calculation and aggregation type. All four values arrive
 * through the constructor, and only Phase can be changed afterwards. Equals compares these values
 * before delegating to BinaryBaseCode and then ParameterCode. Clone produces a new instance with
 * the same values, and SingleHarmonicCode overrides it to keep its harmonic number.
 */
using System;

namespace FENROBEX.Server.Common.Data.Codes
{
    public class VoltageCurrentCode : BinaryBaseCode
    {
        private CodesPhase _Phase;
        private CodesVoltageCurrentType _VoltageCurrentType;
        /// <summary>
        /// Tells whether one harmonic or all harmonics are meant; SingleHarmonicCode supplies it
        /// from its harmonic number.
        /// </summary>
        CodeHarmonicsInCalculation _HarmonicsInCalculation;
        CodesAggregationType _AggregationType;

        public VoltageCurrentCode(String CodeName, CodesGroup CodeGroup, BinaryBasedBasicCodesType CodeBinaryBasedBasicCodes, CodesAttribute CodeAvailableAttributes, CodesQuantityUnit CodeQuantityUnit, CodesPhase CodePhase, CodesComputationType CodesComputationType, CodesVoltageCurrentType CodeVoltageCurrentType, CodeHarmonicsInCalculation HarmonicsInCalculation, CodesAggregationType AggregationType, AvgCalculationType AvgType)
            : base(CodeName, CodeGroup, CodeBinaryBasedBasicCodes, CodeAvailableAttributes, CodeQuantityUnit, CodesComputationType, AvgType)
        {
            _Phase = CodePhase;
            _VoltageCurrentType = CodeVoltageCurrentType;
            _HarmonicsInCalculation = HarmonicsInCalculation;
            _AggregationType = AggregationType; 
        }

        /// <summary>
        /// The only value of this type that can change after construction; changing it changes the
        /// result of Equals.
        /// </summary>
        public CodesPhase Phase
        {
            get { return _Phase; }
            set { _Phase = value; }
        }

        public CodesVoltageCurrentType VoltageCurrentType
        {
            get { return _VoltageCurrentType; }
        }

        public CodeHarmonicsInCalculation HarmonicsInCalculation
        {
            get { return _HarmonicsInCalculation; }
        }

        public CodesAggregationType AggregationType
        {
            get { return _AggregationType; }
        }

        /// <summary>
        /// Null or any object that is not a VoltageCurrentCode gives false. A SingleHarmonicCode
        /// passed here is compared without its harmonic number.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (!(obj is VoltageCurrentCode))
                return false;

            VoltageCurrentCode other = (VoltageCurrentCode)obj;
            CodesPhase tmpPhase = other.Phase;
            CodesComputationType tmpComputationType = other.ComputationType;
            CodesVoltageCurrentType tmpVoltageCurrentType = other.VoltageCurrentType;
            CodesAggregationType tmpAggregationType = other.AggregationType;
            CodeHarmonicsInCalculation tmpHarmonicsInCalculation = other.HarmonicsInCalculation;

            // Any difference returns false before the BinaryBaseCode and ParameterCode checks run.
            if (Phase != tmpPhase)
                return false;
            if (ComputationType != tmpComputationType)
                return false;
            if (VoltageCurrentType != tmpVoltageCurrentType)
                return false;
            if (AggregationType != tmpAggregationType)
                return false;
            if (tmpHarmonicsInCalculation != this._HarmonicsInCalculation)
                return false;

            return base.Equals(obj);
        }

        #region Clone
        /// <summary>
        /// Builds a new VoltageCurrentCode from this instance's property values through the
        /// constructor. A derived type must override it, as SingleHarmonicCode does, to clone as
        /// its own type.
        /// </summary>
        public override object Clone()
        {
            string cloneCodeName = this.CodeName;
			CodesGroup cloneGroup = this.Group;
			CodesAttribute cloneCodeAvailableAttr = this.ParameterAttribute;
			CodesQuantityUnit cloneQuantityUnit = this.QuantityUnit;
			AvgCalculationType cloneAvgType = this.AvgType;
			BinaryBasedBasicCodesType cloneCodeBinaryBasedBasicCodes = this.BinaryBasedBasicCodes;
			CodesComputationType cloneComputationType = this.ComputationType;
			CodesPhase clonePhase = this.Phase;
            CodesVoltageCurrentType cloneVoltageCurrentType = this.VoltageCurrentType;
            CodeHarmonicsInCalculation cloneHarmonicsInCalculation = this.HarmonicsInCalculation;
            CodesAggregationType cloneAggregationType = this.AggregationType;
            

            // The arguments follow constructor order: harmonics-in-calculation comes before
            // aggregation type, and the average type is last.
            return new VoltageCurrentCode(cloneCodeName,cloneGroup,cloneCodeBinaryBasedBasicCodes,
                                          cloneCodeAvailableAttr, cloneQuantityUnit,
                                          clonePhase, cloneComputationType, cloneVoltageCurrentType, 
                                          cloneHarmonicsInCalculation, cloneAggregationType, cloneAvgType);
        }
        #endregion
    }
}
