/*
 * Describes a parameter code that carries a phase and a voltage/current type on top of the base
 * code's name, group, attribute, unit and averaging type. The two extra values are set only
 * through the constructor and read through get-only properties. Equals checks these two values
 * before handing off to the base comparison, and Clone builds a new instance from all seven
 * values.
 */
using System;

namespace FENROBEX.Server.Common.Data.Codes
{
    public class ToleranceCode : ParameterCode
    {
        #region Variables
        private CodesPhase _Phase;
        private CodesVoltageCurrentType _VoltageCurrentType;
        #endregion
        #region Properties
        #region Phase
        /// <summary>
        /// 대상 Parameter가 나타내는 Phase의 종류.
        /// </summary>
        public CodesPhase Phase
        {
            get { return _Phase; }
        }
        #endregion

        #region VoltageCurrentType
        /// <summary>
        /// VoltageCurrentType.
        /// </summary>
        public CodesVoltageCurrentType VoltageCurrentType
        {
            get { return _VoltageCurrentType; }
        }
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Passes the five shared values to the base constructor and stores the two extra ones;
        /// note that AvgType comes last here but fifth in the base call.
        /// </summary>
        public ToleranceCode(string CodeName,
                                CodesGroup CodeGroup,
                                CodesAttribute CodeAvailableAttribute,
                                CodesQuantityUnit CodeQuantityUnit,
                                CodesPhase CodePhase,
                                CodesVoltageCurrentType CodeVoltageCurrentType,
                                AvgCalculationType AvgType) : 
            base(CodeName, CodeGroup, CodeAvailableAttribute, CodeQuantityUnit, AvgType)
        {
            _Phase = CodePhase;
            _VoltageCurrentType = CodeVoltageCurrentType;
        }
        #endregion

        #region Equals
        public override bool Equals(object obj)
        {
            // A null argument or any other type fails this check, so the cast below cannot throw.
            if (!(obj is ToleranceCode))
            {
                return false;
            }

            ToleranceCode t = (ToleranceCode)obj;

            
            CodesPhase phase = t.Phase;
            CodesVoltageCurrentType voltagecurrenttype = t.VoltageCurrentType;

            if (phase != Phase)
            {
                return false;
            }

            if (voltagecurrenttype != VoltageCurrentType)
            {
                return false;
            }

            // Both extra fields match, so the rest of the comparison is left to the base class
            // with the original argument.
            return base.Equals(obj);
        }
        #endregion

        #region Clone
        public override object Clone()
        {
            string name = base.CodeName;
            CodesGroup group = base.Group;
            CodesAttribute attr = base.ParameterAttribute;
            CodesQuantityUnit unit = base.QuantityUnit;
            AvgCalculationType TCOMPLiance = base.AvgType;

            CodesPhase phase = Phase;
            CodesVoltageCurrentType voltagecurrenttype = VoltageCurrentType;

            // Argument order must follow the constructor: phase and voltage/current type come
            // before the averaging type.
            ToleranceCode c = new ToleranceCode(name, group, attr, unit, phase, voltagecurrenttype, TCOMPLiance);
            return c;
        }
        #endregion
    }
}
