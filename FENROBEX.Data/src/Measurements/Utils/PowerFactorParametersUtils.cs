/*
 * Sorts power factor groups into load-mode and source-mode pairs, and turns stored power factor
 * points into comparable values and display values. A standard parameter in a load-mode group can
 * be moved to its source-mode partner. Source-mode values are moved by 2 towards the other side of
 * zero, both when points are normalised before a min/max choice and when GetPFDisplayValue works
 * out the number shown. GetPFPoints pulls the QMIN and QMAX series out of a container.
 * NormalizedCapIndPoint and FindMinMax then choose between a point and its max partner. No state
 * is kept between calls.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Measurements.Utils
{
    public static class PowerFactorParametersUtils
    {
        /// <summary>
        /// True only for the five load-mode groups listed; every other group, the source-mode ones
        /// included, gives false.
        /// </summary>
        public static bool IsPowerFactorLoadModeGroup(Group group)
        {
            bool result = false;
            switch (group)
            {
                case Group.PF:
                case Group.PFTRUE:
                case Group.PFF:
                case Group.PFH:
                case Group.PWRHRMSPF:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Counterpart for the five source-mode groups; the two sets share no group, so a group is
        /// in at most one of them.
        /// </summary>
        public static bool IsPowerFactorSourceModeGroup(Group group)
        {
            bool result = false;
            switch (group)
            {
                case Group.PFSOURCE:
                case Group.PFFSOURCE:
                case Group.PFHSOURCE:
                case Group.PWRHRMSPFSOURCE:
                case Group.PFTRUESOURCE:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Swaps a load-mode group with its source-mode partner and back. PFTRUE goes to
        /// PFTRUESOURCE, but PFTRUESOURCE has no case here, so it and any group outside these pairs
        /// come back unchanged.
        /// </summary>
        public static Group GetOpositePowerFactorModeGroup(Group group)
        {
            Group newGroup = group;
            switch (group)
            {
                case Group.PF:
                    newGroup = Group.PFSOURCE;
                    break;
                case Group.PFSOURCE:
                    newGroup = Group.PF;
                    break;
                case Group.PFF:
                    newGroup = Group.PFFSOURCE;
                    break;
                case Group.PFFSOURCE:
                    newGroup = Group.PFF;
                    break;
                case Group.PFH:
                    newGroup = Group.PFHSOURCE;
                    break;
                case Group.PFHSOURCE:
                    newGroup = Group.PFH;
                    break;
                case Group.PWRHRMSPF:
                    newGroup = Group.PWRHRMSPFSOURCE;
                    break;
                case Group.PWRHRMSPFSOURCE:
                    newGroup = Group.PWRHRMSPF;
                    break;
                case Group.PFTRUE:
                    newGroup = Group.PFTRUESOURCE;
                    break;
            }
            return newGroup;
        }

        /// <summary>
        /// Returns the same reference unless the parameter is a StandardMeasurementParameter in a
        /// load-mode group. In that case a clone gets the source-mode group and the caller's object
        /// is left as it was.
        /// </summary>
        public static MeasurementParameterBase ChangePowerFactorParameterGroupIfNeeded(MeasurementParameterBase parameter)
        {
            MeasurementParameterBase updatedParameter = parameter;
            StandardMeasurementParameter standardMeasurementParameter = parameter as StandardMeasurementParameter;
            if (standardMeasurementParameter != null && PowerFactorParametersUtils.IsPowerFactorLoadModeGroup(standardMeasurementParameter.Group))
            {
                StandardMeasurementParameter updatedStandardMeasureParameter = standardMeasurementParameter.Clone() as StandardMeasurementParameter;
                updatedStandardMeasureParameter.Group = PowerFactorParametersUtils.GetOpositePowerFactorModeGroup(standardMeasurementParameter.Group);
                updatedParameter = updatedStandardMeasureParameter;
            }
            return updatedParameter;
        }

        /// <summary>
        /// Scans every parameter and keeps the float series of power factor parameters whose
        /// quantity is QMIN or QMAX. If several match one quantity, the last one enumerated wins.
        /// If none matches, that out list stays null, so callers must check both lists.
        /// </summary>
        public static void GetPFPoints(MeasurementParameterAndValuesContainer parameterContainer, out List<BaseDataValue<float>> pfMinPoints, out List<BaseDataValue<float>> pfMaxPoints)
        {
            pfMinPoints = null;
            pfMaxPoints = null;
            foreach (MeasurementParameterBase parameter in parameterContainer.GetAllMeasurementsParameter())
            {
                StandardMeasurementParameter standardParameter = parameter as StandardMeasurementParameter;
                if (standardParameter != null && IsGroupTypeUtil.IsPowerFactorParameter(standardParameter.Group))
                {
                    List<BaseDataValue<float>> pointsSerie = parameterContainer[parameter].GetBaseDataValue<float>();
                    switch (standardParameter.Quantity)
                    {
                        case QuantityEnum.QMIN:
                            pfMinPoints = pointsSerie;
                            break;
                        case QuantityEnum.QMAX:
                            pfMaxPoints = pointsSerie;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// A HOLE point is returned as it is, keeping its status. Otherwise only source-mode groups
        /// are shifted, and load-mode or other groups pass through.
        /// </summary>
        public static BaseDataValue<float> NormalizeCapIndPoint(BaseDataValue<float> point, Group group)
        {
            if (point.Status == DataValueStatus.HOLE)
            {
                return point;
            }
            BaseDataValue<float> result = point;
            if (PowerFactorParametersUtils.IsPowerFactorSourceModeGroup(group))
            {
                result = PowerFactorParametersUtils.NormlizeOneVal(point);
            }
            return result;
        }

        /// <summary>
        /// Builds a new point moved by 2 towards the other side of zero, keeping the type and
        /// marking it OK. For example, -0.3 becomes 1.7, 1.7 becomes -0.3, and 0 counts as
        /// non-positive and becomes 2.
        /// </summary>
        public static BaseDataValue<float> NormlizeOneVal(BaseDataValue<float> point)
        {
            BaseDataValue<float> result;
            if (point.Value <= 0f)
            {
                result = new BaseDataValue<float>(point.Value + 2f, point.Type, DataValueStatus.OK);
            }
            else
            {
                result = new BaseDataValue<float>(point.Value - 2f, point.Type, DataValueStatus.OK);
            }
            return result;
        }

        /// <summary>
        /// Normalises the point, and the max point when one is given. For QMIN it keeps the lower
        /// of the two normalised values, for QMAX the higher. Example for a source-mode group:
        /// point -0.3 becomes 1.7 and max 0.5 becomes -1.5, so QMIN yields the -1.5 point and QMAX
        /// the 1.7 point. Other quantities get the normalised point alone.
        /// </summary>
        public static BaseDataValue<float> NormalizedCapIndPoint(BaseDataValue<float> point, Group group, QuantityEnum quantity, BaseDataValue<float> maxPoint = null)
        {
            BaseDataValue<float> retVal = point;
            if (IsGroupTypeUtil.IsPowerFactorParameter(group))
            {
                retVal = PowerFactorParametersUtils.NormalizeCapIndPoint(point, group);
                BaseDataValue<float> normlalizedQmax = null;
                if (maxPoint != null)
                {
                    normlalizedQmax = PowerFactorParametersUtils.NormalizeCapIndPoint(maxPoint, group);
                }
                switch (quantity)
                {
                    case QuantityEnum.QMIN:
                        if (maxPoint == null || maxPoint.Status == DataValueStatus.HOLE)
                        {
                            return retVal;
                        }
                        // On a tie the normalised point itself is kept rather than the max.
                        retVal = ((normlalizedQmax.Value < retVal.Value) ? normlalizedQmax : retVal);
                        break;

                    case QuantityEnum.QMAX:
                        if (maxPoint == null || maxPoint.Status == DataValueStatus.HOLE)
                        {
                            // With no usable max point, QMAX falls back to the normalised point
                            // itself.
                            return retVal;
                        }
                        retVal = ((normlalizedQmax.Value > retVal.Value) ? normlalizedQmax : retVal);
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Makes the same choice as NormalizedCapIndPoint but on raw values, with no normalisation.
        /// QMIN falls back to minPoint when maxPoint is missing or a HOLE, and QMAX falls back to
        /// maxPoint when minPoint is. A group that is not power factor, or any other quantity,
        /// yields null.
        /// </summary>
        public static BaseDataValue<float> FindMinMax(Group group, QuantityEnum quantity, BaseDataValue<float> maxPoint = null, BaseDataValue<float> minPoint = null)
        {
            BaseDataValue<float> pointForWindow = null;
            if (IsGroupTypeUtil.IsPowerFactorParameter(group))
            {
                switch (quantity)
                {
                    case QuantityEnum.QMIN:
                        if (maxPoint == null || maxPoint.Status == DataValueStatus.HOLE)
                        {
                            return minPoint;
                        }
                        pointForWindow = ((maxPoint.Value < minPoint.Value) ? maxPoint : minPoint);
                        break;

                    case QuantityEnum.QMAX:
                        if (minPoint == null || minPoint.Status == DataValueStatus.HOLE)
                        {
                            return maxPoint;
                        }
                        pointForWindow = ((maxPoint.Value > minPoint.Value) ? maxPoint : minPoint);
                        break;
                }
            }
            return pointForWindow;
        }

        /// <summary>
        /// Returns NaN with empty units for a null or HOLE value, and also for a group that is
        /// neither load nor source mode. Results are rounded to six decimals and passed through
        /// float, so they carry float precision.
        /// </summary>
        public static double GetPFDisplayValue(BaseDataValue<float> nomalizedPFValue, Group group, out string units)
        {
            units = string.Empty;
            double returnVal = double.NaN;
            if (nomalizedPFValue == null || nomalizedPFValue.Status == DataValueStatus.HOLE)
            {
                return returnVal;
            }
            double value = 0.0;
            double dValue = nomalizedPFValue.Value;
            if (PowerFactorParametersUtils.IsPowerFactorLoadModeGroup(group))
            {
                value = (double)nomalizedPFValue.Value;
                // Load mode shows 1 minus the magnitude. CAP is chosen for values at or below -1
                // or strictly between 0 and 1, and IND otherwise. Example: 0.2 gives 0.8 CAP,
                // while -0.2 gives 0.8 IND.
                returnVal = 1.0 - Math.Abs(value);
                returnVal = (float)Math.Round(returnVal, 6);
                if (value <= -1.0 || (value < 1.0 && value > 0.0))
                {
                    // The label comes from the translation manager by key, with the literal passed
                    // as the default text.
                    units = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                }
                else
                {
                    units = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                }
            }
            else if (PowerFactorParametersUtils.IsPowerFactorSourceModeGroup(group))
            {
                // Source mode first applies the same ±2 shift as NormlizeOneVal into value, then
                // maps it to the shown number; the CAP/IND test uses the shifted value. Example:
                // -0.3 gives value 1.7 and display -0.7 IND, while 0.5 gives value -1.5 and
                // display -0.5 CAP.
                if (dValue < 0.0)
                {
                    value = dValue + 2.0;
                    returnVal = 1.0 - value;
                }
                else
                {
                    value = dValue - 2.0;
                    returnVal = value + 1.0;
                }
                returnVal = (float)Math.Round(returnVal, 6);
                if (value <= -1.0 || (value < 1.0 && value > 0.0))
                {
                    units = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
                }
                else
                {
                    units = Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
                }
            }
            return returnVal;
        }
    }
}
