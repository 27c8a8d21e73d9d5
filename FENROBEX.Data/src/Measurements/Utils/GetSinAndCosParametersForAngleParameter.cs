/*
 * Turns an angle measurement parameter into clones that carry its sine and cosine components, and
 * turns such a component back into the angle parameter. GetSinCos gives each clone the matching
 * sine or cosine Group and the AngleSinSum or AngleCosSum averaging type. For impedance and
 * admittance groups it also returns an amplitude counter clone. GetAngleParam maps either
 * component back to the angle Group and sets the averaging type to Angle. Both methods throw
 * NotSupportedException, with the group name as message, for any group they do not list.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using System;

namespace FENROBEX.Data.Measurements.Utils
{
    public static class GetSinAndCosParametersForAngleParameter
    {
        /// <summary>
        /// param keeps its own Group and AvgType; only the clones are reassigned.
        /// </summary>
        public static void GetSinCos(StandardMeasurementParameter param, out StandardMeasurementParameter sinParam, out StandardMeasurementParameter cosParam, out StandardMeasurementParameter counterParam)
        {
            // counterParam stays null for every group except the impedance and admittance ones, so
            // callers must check it before use.
            counterParam = null;
            switch (param.Group)
            {
                case Group.IHRMSA:
                    sinParam = param.Clone() as StandardMeasurementParameter;
                    sinParam.Group = Group.IHRMSASIN;
                    cosParam = param.Clone() as StandardMeasurementParameter;
                    cosParam.Group = Group.IHRMSACOS;
                    break;
                case Group.IHRMSPA:
                    sinParam = param.Clone() as StandardMeasurementParameter;
                    sinParam.Group = Group.IHRMSPASIN;
                    cosParam = param.Clone() as StandardMeasurementParameter;
                    cosParam.Group = Group.IHRMSPACOS;
                    break;
                case Group.HRMSANG:
                    sinParam = param.Clone() as StandardMeasurementParameter;
                    sinParam.Group = Group.HRMSANGSIN;
                    cosParam = param.Clone() as StandardMeasurementParameter;
                    cosParam.Group = Group.HRMSANGCOS;
                    break;
                case Group.HRMSANGREV1:
                    sinParam = param.Clone() as StandardMeasurementParameter;
                    sinParam.Group = Group.HRMSANGREV1SIN;
                    cosParam = param.Clone() as StandardMeasurementParameter;
                    cosParam.Group = Group.HRMSANGREV1COS;
                    break;
                case Group.PHASORANG:
                    sinParam = param.Clone() as StandardMeasurementParameter;
                    sinParam.Group = Group.PHASORANGSIN;
                    cosParam = param.Clone() as StandardMeasurementParameter;
                    cosParam.Group = Group.PHASORANGCOS;
                    break;
                // Amplitude and angle groups share one case, so IMPAMP produces the same IMPANGSIN
                // and IMPANGCOS components as IMPANG, and GetAngleParam later maps them to IMPANG,
                // not back to IMPAMP.
                case Group.IMPAMP:
                case Group.IMPANG:
                    sinParam = param.Clone() as StandardMeasurementParameter;
                    sinParam.Group = Group.IMPANGSIN;
                    cosParam = param.Clone() as StandardMeasurementParameter;
                    cosParam.Group = Group.IMPANGCOS;
                    // The counter clone keeps the AvgType it was cloned with, since only the sine
                    // and cosine clones have theirs set after the switch.
                    counterParam = param.Clone() as StandardMeasurementParameter;
                    counterParam.Group = Group.IMPAMPCOUNT;
                    break;
                case Group.ADMAMP:
                case Group.ADMANG:
                    sinParam = param.Clone() as StandardMeasurementParameter;
                    sinParam.Group = Group.ADMANGSIN;
                    cosParam = param.Clone() as StandardMeasurementParameter;
                    cosParam.Group = Group.ADMANGCOS;
                    counterParam = param.Clone() as StandardMeasurementParameter;
                    counterParam.Group = Group.ADMAMPCOUNT;
                    break;
                default:
                    throw new NotSupportedException(param.Group.ToString());
            }

            // These lines sit after the switch because every case that gets here has assigned both
            // sinParam and cosParam, while the default case throws first.
            sinParam.AvgType = AvgCalculationType.AngleSinSum;
            cosParam.AvgType = AvgCalculationType.AngleCosSum;
        }

        /// <summary>
        /// Accepts only the sine and cosine groups that GetSinCos produces. The counter groups
        /// IMPAMPCOUNT and ADMAMPCOUNT fall to the default case and throw.
        /// </summary>
        public static StandardMeasurementParameter GetAngleParam(StandardMeasurementParameter param)
        {
            var angleParam = param.Clone() as StandardMeasurementParameter;

            // Sine and cosine components of the same angle map to one group, so either component
            // alone is enough to rebuild the angle parameter.
            switch (param.Group)
            {
                case Group.IHRMSASIN:
                case Group.IHRMSACOS:
                    angleParam.Group = Group.IHRMSA;
                    break;
                case Group.IHRMSPASIN:
                case Group.IHRMSPACOS:
                    angleParam.Group = Group.IHRMSPA;
                    break;
                case Group.HRMSANGSIN:
                case Group.HRMSANGCOS:
                    angleParam.Group = Group.HRMSANG;
                    break;
                case Group.HRMSANGREV1SIN:
                case Group.HRMSANGREV1COS:
                    angleParam.Group = Group.HRMSANGREV1;
                    break;
                case Group.PHASORANGSIN:
                case Group.PHASORANGCOS:
                    angleParam.Group = Group.PHASORANG;
                    break;
                case Group.IMPANGSIN:
                case Group.IMPANGCOS:
                    angleParam.Group = Group.IMPANG;
                    break;
                case Group.ADMANGSIN:
                case Group.ADMANGCOS:
                    angleParam.Group = Group.ADMANG;
                    break;
                default:
                    throw new NotSupportedException(param.Group.ToString());
            }

            // Every returned parameter gets AvgType Angle, whatever type the component carried.
            angleParam.AvgType = AvgCalculationType.Angle;

            return angleParam;

        }
    }
}
