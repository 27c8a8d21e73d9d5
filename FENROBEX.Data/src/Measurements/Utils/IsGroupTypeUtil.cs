/*
 * Classifies measurement parameter groups into categories (demand, energy, angle, source-type,
 * power factor and power) by switching on the Group enum. Overloads taking a
 * StandardMeasurementParameter, a MeasurementParameterBase or a string first reduce their input to
 * a Group and then defer to the Group switch, returning false when that reduction fails. The
 * categories overlap: many power-factor groups also count as angle parameters.
 */
using System;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Data.Measurements.Utils
{
    /// <summary>
    /// static class  IsGroupTypeUtil contains
    /// method to determine whether it is
    /// power or energy parameter for the specified group type or standardParameter.
    /// </summary>
    public static class IsGroupTypeUtil
    {
        /// <summary>
        /// True only for the five groups listed. DMDPF and STDDMDPF count as demand here but appear
        /// in neither IsPowerFactorParameter nor IsAngleParameter.
        /// </summary>
        public static bool IsDemandParameter(this Group group)
        {
            switch (group)
            {
                case Group.DEMANDINACT:
                case Group.DEMANDINREA:
                case Group.DEMANDAPP:
                case Group.DMDPF:
                case Group.STDDMDPF:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// A null parameter is not an energy parameter; otherwise the answer depends only on its
        /// Group.
        /// </summary>
        public static bool IsEnergyParameter(this StandardMeasurementParameter stdParam)
        {
            if(stdParam == null)
            {
                return false;
            }
            return IsEnergyParameter(stdParam.Group);
        }

        /// <summary>
        /// The as cast yields null for any parameter that is not a StandardMeasurementParameter.
        /// The call then binds to the more specific StandardMeasurementParameter overload, which
        /// returns false for that null, so a non-standard parameter is never an energy parameter.
        /// </summary>
        public static bool IsEnergyParameter(this MeasurementParameterBase param)
        {
            if (param == null)
            {
                return false;
            }

            return IsEnergyParameter(param as StandardMeasurementParameter);            
        }
        public static bool IsEnergyParameter(this Group group)
        {
            switch (group)
            {
                case Group.ENERGYINACT:
                case Group.ENERGYINREA:
                case Group.ENERGYAPP:
                case Group.ENERGYOUTACT:
                case Group.ENERGYOUTREA:
                    return true;
                default:
                    return false;
            }
        }
    
        /// <summary>
        /// Enum.TryParse is case-sensitive in this form and also accepts numeric strings. An
        /// unparsable or null string gives false, and a number with no matching named group falls
        /// to the default case and gives false as well.
        /// </summary>
        public static bool IsAngleParameter(string groupSTR)
        {
            Group group;
            if( !Enum.TryParse<Group>(groupSTR, out group))
            {
                return false;
            }
            return IsAngleParameter(group);
        }

        /// <summary>
        /// Besides the groups ending in ANG, SIN or COS, the PF groups in the second block also
        /// count as angles. A group such as PF is therefore true both here and in
        /// IsPowerFactorParameter.
        /// </summary>
        public static bool IsAngleParameter(this Group group)
        {
            switch (group)
            {
                case Group.IHRMSA:
                case Group.IHRMSASIN:
                case Group.IHRMSACOS:
                case Group.IHRMSPA:
                case Group.IHRMSPASIN:
                case Group.IHRMSPACOS:
                case Group.HRMSANG:
                case Group.HRMSANGSIN:
                case Group.HRMSANGCOS:
                case Group.HRMSANGREV1:
                case Group.PHASORANG:
                case Group.PHASORANGSIN:
                case Group.PHASORANGCOS:

                case Group.PF:
                case Group.PFSOURCE:
                case Group.PFTRUE:
                case Group.PFTRUESOURCE:
                case Group.PFF:
                case Group.PFFSOURCE:
                case Group.PFH:
                case Group.PFHSOURCE:
                case Group.PWRHRMSPF:
                case Group.PWRHRMSPFSOURCE:

                case Group.IMPANG:
                case Group.IMPANGSIN:
                case Group.IMPANGCOS:
                case Group.ADMANG:
                case Group.ADMANGSIN:
                case Group.ADMANGCOS:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Returns true only for these four groups; every other group gives false. It takes a Group
        /// directly and is not an extension method.
        /// </summary>
        public static bool IsSourceTypeParameter(Group group)
        {
            switch (group)
            {
                
                case Group.PFSOURCE:
                case Group.PFFSOURCE:
                case Group.PFHSOURCE:
                case Group.PWRHRMSPFSOURCE:
                      return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Not an extension method. A null or non-standard parameter gives false before any Group
        /// is checked.
        /// </summary>
        public static bool IsPowerFactorParameter(MeasurementParameterBase param)
        {
            if (param == null)
            {
                return false;
            }
            var stdParam = param as StandardMeasurementParameter;
            if (stdParam == null)
            {
                return false;
            }

            return IsPowerFactorParameter(stdParam.Group);   
        }

        /// <summary>
        /// Includes CUSTOMPF and CUSTOMTRUEPF, which IsAngleParameter does not. It omits PWRHRMSPF
        /// and PWRHRMSPFSOURCE, which IsAngleParameter includes.
        /// </summary>
        public static bool IsPowerFactorParameter(Group group)
        {
            switch (group)
            {
                
                case Group.PF:
                case Group.PFSOURCE:
                case Group.PFTRUE:
                case Group.PFTRUESOURCE:
                case Group.PFF:
                case Group.PFFSOURCE:
                case Group.PFH:
                case Group.PFHSOURCE:
                case Group.CUSTOMPF:                
                case Group.CUSTOMTRUEPF:                
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// True only for these six groups. Demand and energy groups have their own checks and give
        /// false here.
        /// </summary>
        public static bool IsPowerParameter(this Group group)
        {
            switch (group)
            {
                case Group.APPPWR:
                case Group.ACTPWR:
                case Group.REAPWR:
                case Group.SPWRAPPPWR:
                case Group.SPWRACTPWR:
                case Group.SPWRREAPWR:
                    return true;
                
                default:
                    return false;
            }
        }
    }
}
