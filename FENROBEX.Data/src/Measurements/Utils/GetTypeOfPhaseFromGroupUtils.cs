/*
 * Tells which measured inputs a parameter group needs: voltage, current or both. Any group it does
 * not list throws an exception whose message says a phase of type Line can't have that group.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using System;

namespace FENROBEX.Data.Measurements.Utils
{
    public static class GetTypeOfPhaseFromGroupUtils
    {
        public static void GetTypeOfPhaseAcoordingToGroup(Group group, out bool needVoltage, out bool needCurrent)
        {
            // Both flags start false, so the single-input cases leave the other flag false. Every
            // case that returns sets at least one flag.
            needCurrent = false;
            needVoltage = false;

            switch (group)
            {
                // Power, power factor, R, harmonic power, impedance and admittance groups need
                // voltage and current together.
                case Group.ACTPWR:
                case Group.REAPWR:
                case Group.APPPWR:
                case Group.PF:
                case Group.PFSOURCE:
                case Group.PFTRUE:
                case Group.PFTRUESOURCE:
                case Group.ACTPWRF:
                case Group.REAPWRF:
                case Group.APPPWRF:
                case Group.PFF:
                case Group.PFFSOURCE:
                case Group.ACTPWRH:
                case Group.REAPWRH:
                case Group.APPPWRH:
                case Group.PFH:
                case Group.PFHSOURCE:
                case Group.R:
                case Group.RH:
                case Group.RF:
                case Group.PWRHRMSANG:
                case Group.PWRHRMSPF:
                case Group.PWRHRMSPFSOURCE:
                case Group.PWRHRMSACT:
                case Group.PWRHRMSREACT:
                case Group.PWRHRMSAPP:
                case Group.IMPAMP:
                case Group.IMPREAL:
                case Group.IMPIMG:
                case Group.IMPANG:
                case Group.IMPAMPANG:
                case Group.ADMAMP:
                case Group.ADMREAL:
                case Group.ADMIMG:
                case Group.ADMANG:
                case Group.ADMAMPANG:
                    needVoltage = true;
                    needCurrent = true;
                    break;


                // KF is the only group that needs current alone.
                case Group.KF:
                    needCurrent = true;
                    break;

                // These five groups need voltage alone.
                case Group.UNDERDEV:
                case Group.OVERDEV:
                case Group.PST:
                case Group.PLT:
                case Group.PINSTMAX:
                    needVoltage = true;
                    break;

                // Unlisted groups throw a plain Exception, not the NotSupportedException used by
                // the other utilities here, so a catch for that type will miss it.
                default:
                    throw new Exception("Phase of type 'Line' can't be with the Group : " + group.ToString());

            }
        }

    }
}
