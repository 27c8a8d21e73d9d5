/*
 * Voltage/current code for one harmonic, or for all harmonics when the number is -1. At
 * construction the harmonic number decides which HarmonicsInCalculation value is passed to
 * VoltageCurrentCode. The number is also compared in Equals ahead of the base checks, while
 * ShallowEquals skips it. The PQSCADACode string is built lazily from the underscore-separated
 * CodeName and the computation type, then cached.
 */
using System;
using System.Text;

namespace FENROBEX.Server.Common.Data.Codes
{
    public class SingleHarmonicCode : VoltageCurrentCode
    {
        private int _SingleHarmonicNumber;
        private string _HarmonicBaseName; 
        public SingleHarmonicCode(String CodeName, CodesGroup CodeGroup, BinaryBasedBasicCodesType CodeBinaryBasedBasicCodes, CodesAttribute CodeAvailableAttributes, CodesQuantityUnit CodeQuantityUnit, CodesPhase CodePhase, CodesComputationType CodesComputationType, CodesVoltageCurrentType CodeVoltageCurrentType, CodesAggregationType AggregationType, int SingleHarmonicNumber, AvgCalculationType AvgType)
            : base(CodeName, CodeGroup, CodeBinaryBasedBasicCodes, CodeAvailableAttributes, CodeQuantityUnit, CodePhase, CodesComputationType, CodeVoltageCurrentType, GetHarmonicValculationType(SingleHarmonicNumber), AggregationType, AvgType)
        {
            _SingleHarmonicNumber = SingleHarmonicNumber;
        }
 
        /// <summary>
        /// Calculated on Server, send it to client
        /// Possible value {VRMS,THD,VRMS_ALL_PH_A,VRMS_H1,VRMS_CLASSA,VRMS_AGGREGATION_10MIN_MIN, VRMS_AGGREGATION_MAX}
        /// Will be used by PQSCADA
        /// </summary>
        //We need to get only base name, cause by given name, client don't have enough info to create final name
        public override string PQSCADACode
        {
            get
            {
                // An empty string counts as unbuilt too, so the build runs on the first read and
                // its result is reused afterwards.
                if (String.IsNullOrEmpty(_HarmonicBaseName))
                    BuildHarmonicBaseName();

                return _HarmonicBaseName;
            }
        }

        /// <summary>
        /// Keeps the first three '_'-separated parts of CodeName, plus one more when the third
        /// contains AGGREGATION, and appends _CLASSA for the two Class A computation types. For
        /// example, A_B_C_D gives A_B_C and A_B_AGGREGATION_MAX_D gives A_B_AGGREGATION_MAX. With
        /// BinaryClassABased, A_B_C_D gives A_B_C_CLASSA.
        /// </summary>
        private void BuildHarmonicBaseName()
        {
            string[] names = CodeName.Split('_');
            // A name with fewer than three parts, such as A_B, is rejected with an
            // ArgumentException, which reaches whoever read PQSCADACode.
            if (names.Length < 3)
                throw new ArgumentException("Code not in correct format "+ CodeName);

            StringBuilder temp = new StringBuilder();
            temp.Append(names[0]);
            temp.Append("_");
            temp.Append(names[1]);
            temp.Append("_");
            temp.Append(names[2]);
            if (names[2].Contains("AGGREGATION"))
            {
                temp.Append("_");
                temp.Append(names[3]);
            }
            if (ComputationType == CodesComputationType.BinaryClassABased || ComputationType == CodesComputationType.BinaryClassABasedHarmonic)
            {
                temp.Append("_");
                temp.Append("CLASSA");
            }

            _HarmonicBaseName = temp.ToString();
        }

        /// <summary>
        /// Changing the number here does not update HarmonicsInCalculation, which was derived from
        /// the number at construction.
        /// </summary>
        public int SingleHarmonicNumber
        {
            get { return _SingleHarmonicNumber; }
            set { _SingleHarmonicNumber = value; }
        }

        public override bool Equals(Object obj)
        {
            if (obj is SingleHarmonicCode)
            {
                SingleHarmonicCode other = obj as SingleHarmonicCode;
                if (this.SingleHarmonicNumber != other.SingleHarmonicNumber)
                    return false;
                return base.Equals(obj);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Runs only the VoltageCurrentCode comparison, so two single-harmonic codes that differ
        /// only in harmonic number count as equal here.
        /// </summary>
        public bool ShallowEquals(Object obj)
        {
            return base.Equals(obj);
        }

        #region Clone
        /// <summary>
        /// Rebuilds the code from property values through the public constructor, which derives
        /// HarmonicsInCalculation again from the harmonic number. The cached base name is not
        /// copied and is rebuilt on first read.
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
            int cloneSingleHarmonicNumber = this.SingleHarmonicNumber;


            return new SingleHarmonicCode(cloneCodeName, cloneGroup, cloneCodeBinaryBasedBasicCodes,
                                          cloneCodeAvailableAttr, cloneQuantityUnit,
                                          clonePhase, cloneComputationType, cloneVoltageCurrentType,
                                          cloneAggregationType, cloneSingleHarmonicNumber, cloneAvgType);
        }
        #endregion

        /// <summary>
        /// Maps -1 to All and every other number, including 0 and other negatives, to
        /// SingleHarmonic.
        /// </summary>
        public static CodeHarmonicsInCalculation GetHarmonicValculationType(int HarmonicNumber)
        {
            if (HarmonicNumber == -1)
                return CodeHarmonicsInCalculation.All;
            else
                return CodeHarmonicsInCalculation.SingleHarmonic;

        }

        /// <summary>
        /// Joins name, harmonic number and attribute with spaces; a code named X for harmonic 5
        /// yields "X 5 " followed by the attribute text.
        /// </summary>
        public override string ToString()
        {
            return _CodeName + " " + SingleHarmonicNumber.ToString() + " " + this.ParameterAttribute.ToString();
        }

    }

}
