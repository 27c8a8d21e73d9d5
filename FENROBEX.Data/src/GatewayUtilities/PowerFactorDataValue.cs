/*
 * Collects an active power, a reactive power and a power factor reading, and turns the power
 * factor into a signed value once all three are present. Each reading starts as NaN and IsFull
 * becomes true only when none is NaN, so callers can fill the values in any order and then check
 * IsFull. GetPFValue2Minos2 takes a sign and an isCAP flag from the quadrant of active and
 * reactive power and passes them, with IsSource, to
 * Utils.ConvertOriginalPFValueRangeFENROBEXRange. InitActiveAndReactiveParamsForPFCase derives,
 * from a power factor parameter, the active and reactive power parameters that go with it.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.GatewayUtilities
{
    public class PowerFactorDataValue
    {
        public PowerFactorDataValue(bool isSource)
        {
            // NaN marks a reading that has not been set yet; IsFull relies on this.
            this.ActiveValue = float.NaN;
            this.ReactiveValue = float.NaN;
            this.PFValue = float.NaN;
            this.IsSource = isSource;
        }

        public bool IsFull
        {
            get
            {
                return (!float.IsNaN(this.ActiveValue)) && (!float.IsNaN(this.ReactiveValue)) && !float.IsNaN(this.PFValue);
            }
        }

        public float ActiveValue { get; set; }

        public float ReactiveValue { get; set; }

        public float PFValue { get; set; }

        public bool IsSource { get; private set; }

        /// <summary>
        /// Returns NaN until all three readings are set, and leaves the readings unchanged either
        /// way.
        /// </summary>
        public float GetPFValue2Minos2()
        {
            float value = float.NaN;
            if (!this.IsFull)
            {
                return value;
            }

            int sign;
            bool isCAP;
            this.GetUnitsAndSign(out sign, out isCAP);

            // ConvertOriginalPFValueRangeFENROBEXRange uses sign, isCAP and IsSource to place PFValue
            // in the signed range.
            value = Utils.ConvertOriginalPFValueRangeFENROBEXRange(sign, isCAP, this.IsSource, this.PFValue);

            return value;
        }

        /// <summary>
        /// Resets the three readings to NaN so the object can be reused; IsSource keeps its value.
        /// </summary>
        public void Clear()
        {
            this.ActiveValue = float.NaN;
            this.ReactiveValue = float.NaN;
            this.PFValue = float.NaN;
        }

        /// <summary>
        /// Zero counts as non-negative. For example, P=5, Q=-2 gives sign 1 and isCAP true; P=-5,
        /// Q=-2 gives sign -1 and isCAP false; P=0, Q=0 gives sign 1 and isCAP false.
        /// </summary>
        private void GetUnitsAndSign(out int pfSign, out bool isCAP)
        {
            if (this.ActiveValue >= 0 && this.ReactiveValue >= 0)
            {
                isCAP = false;
                pfSign = 1;
            }
            else if (this.ActiveValue >= 0 && this.ReactiveValue < 0)
            {
                isCAP = true;
                pfSign = 1;
            }
            else if (this.ActiveValue < 0 && this.ReactiveValue >= 0)
            {
                pfSign = -1;
                isCAP = true;
            }
            else
            {
                pfSign = -1;
                isCAP = false;
            }
        }

        /// <summary>
        /// Clones the power factor parameter twice and gives the clones the matching active and
        /// reactive power groups; the SOURCE groups also set isSource. Any other group leaves both
        /// clones with the original group and isSource false.
        /// </summary>
        public static void InitActiveAndReactiveParamsForPFCase(StandardMeasurementParameter pfParam, out StandardMeasurementParameter activeParam, out StandardMeasurementParameter reactiveParam, out bool isSource)
        {
            activeParam = pfParam.Clone() as StandardMeasurementParameter;
            reactiveParam = pfParam.Clone() as StandardMeasurementParameter;
            isSource = false;
            switch (pfParam.Group)
            {
                case Group.PF:
                    activeParam.Group = Group.ACTPWR;
                    reactiveParam.Group = Group.REAPWR;
                    break;
                case Group.PFSOURCE:
                    isSource = true;
                    activeParam.Group = Group.ACTPWR;
                    reactiveParam.Group = Group.REAPWR;
                    break;
                case Group.PFF:
                    activeParam.Group = Group.ACTPWRF;
                    reactiveParam.Group = Group.REAPWRF;
                    break;
                case Group.PFFSOURCE:
                    isSource = true;
                    activeParam.Group = Group.ACTPWRF;
                    reactiveParam.Group = Group.REAPWRF;
                    break;
                case Group.PFH:
                    activeParam.Group = Group.ACTPWRH;
                    reactiveParam.Group = Group.REAPWRH;
                    break;
                case Group.PFHSOURCE:
                    isSource = true;
                    activeParam.Group = Group.ACTPWRH;
                    reactiveParam.Group = Group.REAPWRH;
                    break;
                case Group.PWRHRMSPF:
                    activeParam.Group = Group.PWRHRMSACT;
                    reactiveParam.Group = Group.PWRHRMSREACT;
                    break;
                case Group.PWRHRMSPFSOURCE:
                    isSource = true;
                    activeParam.Group = Group.PWRHRMSACT;
                    reactiveParam.Group = Group.PWRHRMSREACT;
                    break;
                default:
                    break;
            }
        }
    }
}
