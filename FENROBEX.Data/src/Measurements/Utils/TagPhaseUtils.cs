/*
 * Translates between configured channel tags and measurement phases, and classifies phases, tags
 * and groups. The two converters mirror each other for the one-to-one pairs but differ at the
 * edges. Tag-to-phase throws for a tag it does not know. Phase-to-tag folds power phases onto
 * current tags and returns NotSet for everything else. The classifiers are plain switches, except
 * the group checks, which compare Group values by their declared numeric order.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using System;

namespace FENROBEX.Data.Measurements.Utils
{
    /// <summary>
    /// Holds only static methods and keeps no state, so calls can be made in any order.
    /// </summary>
    public class TagPhaseUtils
    {
        /// <summary>
        /// Maps each tag to the phase of the same name with a U prefix, for example V12 to UV12.
        /// NotConfigured and NotSet both give None. Any other tag throws NotSupportedException
        /// carrying the tag name, so a new tag needs a case here.
        /// </summary>
        public static PhaseMeasurementEnum ConvertTagToPhase(TagConfigEnum tag)
        {
            switch (tag)
            {
                case TagConfigEnum.V1N:
                    return PhaseMeasurementEnum.UV1N;

                case TagConfigEnum.V2N:
                    return PhaseMeasurementEnum.UV2N;

                case TagConfigEnum.V3N:
                    return PhaseMeasurementEnum.UV3N;

                case TagConfigEnum.VN:
                    return PhaseMeasurementEnum.UVN;

                case TagConfigEnum.V1G:
                    return PhaseMeasurementEnum.UV1G;

                case TagConfigEnum.V2G:
                    return PhaseMeasurementEnum.UV2G;

                case TagConfigEnum.V3G:
                    return PhaseMeasurementEnum.UV3G;

                case TagConfigEnum.V12:
                    return PhaseMeasurementEnum.UV12;

                case TagConfigEnum.V23:
                    return PhaseMeasurementEnum.UV23;

                case TagConfigEnum.V31:
                    return PhaseMeasurementEnum.UV31;

                case TagConfigEnum.I1:
                    return PhaseMeasurementEnum.UI1;

                case TagConfigEnum.I2:
                    return PhaseMeasurementEnum.UI2;

                case TagConfigEnum.I3:
                    return PhaseMeasurementEnum.UI3;

                case TagConfigEnum.IN:
                    return PhaseMeasurementEnum.UIN;

                case TagConfigEnum.IG:
                    return PhaseMeasurementEnum.UIG;

                case TagConfigEnum.I12:
                    return PhaseMeasurementEnum.UI12;

                case TagConfigEnum.I23:
                    return PhaseMeasurementEnum.UI23;

                case TagConfigEnum.I31:
                    return PhaseMeasurementEnum.UI31;

                case TagConfigEnum.FREQUENCY:
                    return PhaseMeasurementEnum.UFREQUENCY;

                case TagConfigEnum.VDC:
                    return PhaseMeasurementEnum.UVDC;

                case TagConfigEnum.IDC:
                    return PhaseMeasurementEnum.UIDC;

                case TagConfigEnum.IAUX:
                    return PhaseMeasurementEnum.UIAUX;

                case TagConfigEnum.ILEAK:
                    return PhaseMeasurementEnum.UILEAK;

                case TagConfigEnum.VLEAK:
                    return PhaseMeasurementEnum.UVLEAK;

                case TagConfigEnum.NotConfigured:
                case TagConfigEnum.NotSet:
                    return PhaseMeasurementEnum.None;
            }
            throw new NotSupportedException(tag.ToString());
        }

        /// <summary>
        /// Reverses ConvertTagToPhase for the one-to-one pairs, but never throws. UP1, UP2 and UP3
        /// give I1, I2 and I3, and UP123 gives I1, so a round trip from a power phase comes back as
        /// a current phase. Every other phase, None and aggregates such as UV123 or UI123 included,
        /// gives NotSet.
        /// </summary>
        public static TagConfigEnum ConvertPhaseToTag(PhaseMeasurementEnum phase)
        {
            switch (phase)
            {
                case PhaseMeasurementEnum.UV1N:
                    return TagConfigEnum.V1N;

                case PhaseMeasurementEnum.UV2N:
                    return TagConfigEnum.V2N;

                case PhaseMeasurementEnum.UV3N:
                    return TagConfigEnum.V3N;

                case PhaseMeasurementEnum.UVN:
                    return TagConfigEnum.VN;

                case PhaseMeasurementEnum.UV1G:
                    return TagConfigEnum.V1G;

                case PhaseMeasurementEnum.UV2G:
                    return TagConfigEnum.V2G;

                case PhaseMeasurementEnum.UV3G:
                    return TagConfigEnum.V3G;

                case PhaseMeasurementEnum.UV12:
                    return TagConfigEnum.V12;

                case PhaseMeasurementEnum.UV23:
                    return TagConfigEnum.V23;

                case PhaseMeasurementEnum.UV31:
                    return TagConfigEnum.V31;

                case PhaseMeasurementEnum.UI1:
                    return TagConfigEnum.I1;

                case PhaseMeasurementEnum.UI2:
                    return TagConfigEnum.I2;

                case PhaseMeasurementEnum.UI3:
                    return TagConfigEnum.I3;

                case PhaseMeasurementEnum.UIN:
                    return TagConfigEnum.IN;

                case PhaseMeasurementEnum.UIG:
                    return TagConfigEnum.IG;

                case PhaseMeasurementEnum.UI12:
                    return TagConfigEnum.I12;

                case PhaseMeasurementEnum.UI23:
                    return TagConfigEnum.I23;

                case PhaseMeasurementEnum.UI31:
                    return TagConfigEnum.I31;

                case PhaseMeasurementEnum.UFREQUENCY:
                    return TagConfigEnum.FREQUENCY;

                case PhaseMeasurementEnum.UVDC:
                    return TagConfigEnum.VDC;

                case PhaseMeasurementEnum.UIDC:
                    return TagConfigEnum.IDC;

                case PhaseMeasurementEnum.UIAUX:
                    return TagConfigEnum.IAUX;

                case PhaseMeasurementEnum.UVLEAK:
                    return TagConfigEnum.VLEAK;

                case PhaseMeasurementEnum.UILEAK:
                    return TagConfigEnum.ILEAK;

                case PhaseMeasurementEnum.UP1:
                    return TagConfigEnum.I1;

                case PhaseMeasurementEnum.UP2:
                    return TagConfigEnum.I2;

                case PhaseMeasurementEnum.UP3:
                    return TagConfigEnum.I3;

                case PhaseMeasurementEnum.UP123:
                    return TagConfigEnum.I1;

                default:
                    return TagConfigEnum.NotSet;
            }
        }

        /// <summary>
        /// Current phases count here, including UI123, which no tag converts to; power phases such
        /// as UP1 do not count.
        /// </summary>
        public static bool IsPhaseOfCurrentType(PhaseMeasurementEnum phase)
        {
            switch (phase)
            {
                case PhaseMeasurementEnum.UI1:
                case PhaseMeasurementEnum.UI2:
                case PhaseMeasurementEnum.UI3:
                case PhaseMeasurementEnum.UIN:
                case PhaseMeasurementEnum.UIG:
                case PhaseMeasurementEnum.UI12:
                case PhaseMeasurementEnum.UI23:
                case PhaseMeasurementEnum.UI31:
                case PhaseMeasurementEnum.UIDC:
                case PhaseMeasurementEnum.UIAUX:
                case PhaseMeasurementEnum.UI123:
                case PhaseMeasurementEnum.UILEAK:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Matches IsPhaseOfCurrentType on the tag side for the eleven current tags. For every tag
        /// ConvertTagToPhase maps, this is true exactly when the converted phase is of current
        /// type.
        /// </summary>
        public static bool IsTagOfCurrentType(TagConfigEnum tag)
        {
            switch (tag)
            {
                case TagConfigEnum.I1:
                case TagConfigEnum.I2:
                case TagConfigEnum.I3:
                case TagConfigEnum.IN:
                case TagConfigEnum.IG:
                case TagConfigEnum.I12:
                case TagConfigEnum.I23:
                case TagConfigEnum.I31:
                case TagConfigEnum.ILEAK:
                case TagConfigEnum.IDC:
                case TagConfigEnum.IAUX:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// First returns true for any group inside either of two inclusive ranges. These compare by
        /// numeric value, so the result depends on where groups are declared in Group. Otherwise it
        /// is true for current and power phases plus UILEAK and UPDC. Voltage phases, frequency,
        /// UI123 and UV123 give false.
        /// </summary>
        public static bool IsFeederTypeParameter(PhaseMeasurementEnum phase, Group group)
        {
            if ((@group >= Group.E1L1 && @group <= Group.EQTOTHARMSUMMARY) || (@group >= Group.PPWCHANSUMMARY && @group <= Group.PPTHDREPORT))
            {
                return true;
            }
            switch (phase)
            {
                case PhaseMeasurementEnum.UI1:
                case PhaseMeasurementEnum.UI2:
                case PhaseMeasurementEnum.UI3:
                case PhaseMeasurementEnum.UIN:
                case PhaseMeasurementEnum.UIG:
                case PhaseMeasurementEnum.UI12:
                case PhaseMeasurementEnum.UI23:
                case PhaseMeasurementEnum.UI31:
                case PhaseMeasurementEnum.UIDC:
                case PhaseMeasurementEnum.UIAUX:
                case PhaseMeasurementEnum.UP1:
                case PhaseMeasurementEnum.UP2:
                case PhaseMeasurementEnum.UP3:
                case PhaseMeasurementEnum.UPN:
                case PhaseMeasurementEnum.UP12:
                case PhaseMeasurementEnum.UP23:
                case PhaseMeasurementEnum.UP31:
                case PhaseMeasurementEnum.UP123:
                case PhaseMeasurementEnum.UILEAK:
                case PhaseMeasurementEnum.UPDC:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True for the first list and false for the pairs such as UV12 and the 123 aggregates. Any
        /// phase in neither list, None included, falls through to true.
        /// </summary>
        public static bool IsSinglePhase(PhaseMeasurementEnum phase)
        {
            switch (phase)
            {
                case PhaseMeasurementEnum.UV1N:
                case PhaseMeasurementEnum.UV2N:
                case PhaseMeasurementEnum.UV3N:
                case PhaseMeasurementEnum.UVN:
                case PhaseMeasurementEnum.UV1G:
                case PhaseMeasurementEnum.UV2G:
                case PhaseMeasurementEnum.UV3G:
                case PhaseMeasurementEnum.UI1:
                case PhaseMeasurementEnum.UI2:
                case PhaseMeasurementEnum.UI3:
                case PhaseMeasurementEnum.UIN:
                case PhaseMeasurementEnum.UIG:
                case PhaseMeasurementEnum.UFREQUENCY:
                case PhaseMeasurementEnum.UVDC:
                case PhaseMeasurementEnum.UIDC:
                case PhaseMeasurementEnum.UIAUX:
                case PhaseMeasurementEnum.UP1:
                case PhaseMeasurementEnum.UP2:
                case PhaseMeasurementEnum.UP3:
                case PhaseMeasurementEnum.UPN:
                case PhaseMeasurementEnum.UL1:
                case PhaseMeasurementEnum.UL2:
                case PhaseMeasurementEnum.UL3:
                case PhaseMeasurementEnum.ULN:
                case PhaseMeasurementEnum.UVLEAK:
                case PhaseMeasurementEnum.UILEAK:
                case PhaseMeasurementEnum.UPDC:
                    return true;

                case PhaseMeasurementEnum.UV12:
                case PhaseMeasurementEnum.UV23:
                case PhaseMeasurementEnum.UV31:
                case PhaseMeasurementEnum.UI12:
                case PhaseMeasurementEnum.UI23:
                case PhaseMeasurementEnum.UI31:
                case PhaseMeasurementEnum.UP12:
                case PhaseMeasurementEnum.UP23:
                case PhaseMeasurementEnum.UP31:
                case PhaseMeasurementEnum.UL12:
                case PhaseMeasurementEnum.UL23:
                case PhaseMeasurementEnum.UL31:
                case PhaseMeasurementEnum.UV123:
                case PhaseMeasurementEnum.UI123:
                case PhaseMeasurementEnum.UP123:
                case PhaseMeasurementEnum.UL123:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same inclusive numeric range as the first test in IsFeederTypeParameter. So
        /// every energy group is also a feeder-type group, whatever the phase.
        /// </summary>
        public static bool IsEnergyParameter(Group group)
        {
            if (@group >= Group.E1L1 && @group <= Group.EQTOTHARMSUMMARY)
            {
                return true;
            }
            return false;
        }
    }
}
