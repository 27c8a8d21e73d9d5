/*
 * Abstract parameter code that adds two values to ParameterCode: a binary-based basic code type
 * and a computation type. Both are fixed at construction and read through getters.
 * VoltageCurrentCode derives from it, and its Equals is the middle link of the equality chain.
 * Subclasses check their own fields and call down to here, and this level ends in
 * ParameterCode.Equals.
 */
using System;

namespace FENROBEX.Server.Common.Data.Codes
{
    public abstract class BinaryBaseCode: ParameterCode
    {
        protected BinaryBasedBasicCodesType _BinaryBasedBasicCodes;
        protected CodesComputationType _ComputationType;

        protected BinaryBaseCode(String CodeName, CodesGroup CodeGroup, BinaryBasedBasicCodesType CodeBinaryBasedBasicCodes, CodesAttribute CodeAvailableAttributes, CodesQuantityUnit CodeQuantityUnit, CodesComputationType ComputationType, AvgCalculationType AvgType)
            : base(CodeName, CodeGroup, CodeAvailableAttributes, CodeQuantityUnit, AvgType)
        {
            _BinaryBasedBasicCodes = CodeBinaryBasedBasicCodes;
            _ComputationType = ComputationType;
        }

        public BinaryBasedBasicCodesType BinaryBasedBasicCodes
        {
            get { return _BinaryBasedBasicCodes; }
        }

        public CodesComputationType ComputationType
        {
            get { return _ComputationType; }
        }

        /// <summary>
        /// Returns false for null or for any object that is not a BinaryBaseCode. Both fields must
        /// match before the ParameterCode comparison runs.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (!(obj is BinaryBaseCode))
                return false;

            BinaryBaseCode other = (BinaryBaseCode) obj;
            BinaryBasedBasicCodesType tmpBinaryParameters = other.BinaryBasedBasicCodes;
            CodesComputationType tmpComputationType = other.ComputationType;

            if (BinaryBasedBasicCodes != tmpBinaryParameters)
                return false;
            if (ComputationType != tmpComputationType)
                return false;

            return base.Equals(obj);
        }
    }
}
