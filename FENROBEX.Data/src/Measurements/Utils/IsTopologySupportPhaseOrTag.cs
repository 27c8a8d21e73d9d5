/*
 * Decides whether a measurement tag or a phase measurement belongs to a given wiring topology,
 * using a fixed whitelist for each topology. Both methods are static switches with no shared
 * state, so they can be called in any order. Each topology case returns true as soon as its list
 * contains the value. Otherwise control leaves the switch and the method returns false. NONE, and
 * any topology without its own case, yields false, so callers get a plain rejection rather than an
 * exception for an unknown topology.
 */
using System;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;


namespace FENROBEX.Data.Measurements.Utils
{
    /// <summary>
    /// Check if topology support phase or tag. i.e Single LN support phase V1, but not support phase UL1.
    /// </summary>
    public static class IsTopologySupportPhaseOrTag
    {
        /// <summary>
        /// Returns true only when the tag is in the list for the given topology. The DC, leak and
        /// auxiliary tags (VDC, IDC, IAUX, VLEAK, ILEAK) appear in every list, so they are accepted
        /// for every topology except NONE and unlisted ones. Example:
        /// CheckTagWithTopology(TagConfigEnum.V1N, TopologyEnum.DELTA) finds no V1N in the DELTA
        /// list, breaks, and returns false.
        /// </summary>
        public static bool CheckTagWithTopology(TagConfigEnum tag, TopologyEnum topology)
        {
            // Starts false and is never assigned again, so every case that breaks out of the
            // switch ends up returning false.
            bool isOk = false;

            switch (topology)
            {
                // NONE is rejected outright, before the tag is looked at.
                case TopologyEnum.NONE:
                    return false;
                   

                // Single line-to-neutral accepts only conductor 1 with neutral and ground (V1N,
                // VN, IN, V1G, I1, IG) plus the shared DC, leak and aux tags. It lists no
                // second-conductor or line-to-line tag.
                case TopologyEnum.SINGLE_LN:
                    if ((tag == TagConfigEnum.V1N) ||
                       (tag == TagConfigEnum.VN) ||
                       (tag == TagConfigEnum.IN) ||
                       (tag == TagConfigEnum.V1G) ||
                       (tag == TagConfigEnum.I1) ||
                       (tag == TagConfigEnum.IG) ||
                       (tag == TagConfigEnum.VLEAK) ||
                       (tag == TagConfigEnum.ILEAK) ||
                        (tag == TagConfigEnum.VDC)||
                       (tag == TagConfigEnum.IDC)||
                       (tag == TagConfigEnum.IAUX))
                    {
                        return true;
                    }
         
                    break;

                // Split-phase with two lines and neutral adds the second conductor (V2N, V2G, I2)
                // and the single line-to-line voltage V12 to the single-line set.
                case TopologyEnum.TRSPLIT_LLN:
                    if (
        tag == TagConfigEnum.V1N ||
        tag == TagConfigEnum.V2N ||
        tag == TagConfigEnum.VN ||
        tag == TagConfigEnum.V1G ||
        tag == TagConfigEnum.V2G ||
        tag == TagConfigEnum.V12 ||
        tag == TagConfigEnum.I1 ||
        tag == TagConfigEnum.I2 ||
        tag == TagConfigEnum.IN ||
        tag == TagConfigEnum.IG ||
        tag== TagConfigEnum.ILEAK ||
        tag== TagConfigEnum.VLEAK ||
           (tag == TagConfigEnum.VDC) ||
       (tag == TagConfigEnum.IDC)||
       (tag == TagConfigEnum.IAUX))
                    {
                        return true;
                    }
                    break;
                // Wye covers three conductors plus neutral, with all three line-to-line voltages
                // V12, V23 and V31. Line-to-line currents such as I12 are not listed here, so they
                // are rejected for wye.
                case TopologyEnum.WYE:

                    if ((tag == TagConfigEnum.V1G) ||
        tag == TagConfigEnum.V2G ||
        tag == TagConfigEnum.V3G ||
        tag == TagConfigEnum.V1N ||
        tag == TagConfigEnum.V2N ||
        tag == TagConfigEnum.V3N ||
        tag == TagConfigEnum.VN ||
        tag == TagConfigEnum.V12 ||
        tag == TagConfigEnum.V23 ||
        tag == TagConfigEnum.V31 ||
        tag == TagConfigEnum.I1 ||
        tag == TagConfigEnum.I2 ||
        tag == TagConfigEnum.I3 ||
        tag == TagConfigEnum.IN ||
        tag == TagConfigEnum.IG ||
        tag== TagConfigEnum.ILEAK ||
        tag== TagConfigEnum.VLEAK||
           (tag == TagConfigEnum.VDC) ||
       (tag == TagConfigEnum.IDC) ||
       (tag == TagConfigEnum.IAUX))
                    {
                        return true;
                    }

                    break;
                // Two-wire line-to-line lists no neutral tags, so V1N, VN and IN are rejected. The
                // line-to-line current I12 is accepted.
                case TopologyEnum.SINGLE_LL:

                    if ((tag == TagConfigEnum.V1G) ||
        tag == TagConfigEnum.V2G ||
        tag == TagConfigEnum.V12 ||
        tag == TagConfigEnum.I1 ||
        tag == TagConfigEnum.I2 ||
        tag == TagConfigEnum.IG ||
        tag == TagConfigEnum.I12 ||
        tag== TagConfigEnum.ILEAK ||
        tag== TagConfigEnum.VLEAK||
           (tag == TagConfigEnum.VDC)||
       (tag == TagConfigEnum.IDC)||
       (tag == TagConfigEnum.IAUX))
                    {
                        return true;
                    }

                    break;
                // Delta matches the wye list without any neutral tag. It also adds all three
                // line-to-line currents, I12, I23 and I31.
                case TopologyEnum.DELTA:

                    if ((tag == TagConfigEnum.V1G) || tag == TagConfigEnum.V2G ||
         tag == TagConfigEnum.V3G ||
         tag == TagConfigEnum.V12 ||
         tag == TagConfigEnum.V23 ||
         tag == TagConfigEnum.V31 ||
         tag == TagConfigEnum.I1 ||
         tag == TagConfigEnum.I2 ||
         tag == TagConfigEnum.I3 ||
         tag == TagConfigEnum.IG ||
         tag == TagConfigEnum.I12 ||
         tag == TagConfigEnum.I23 ||
         tag == TagConfigEnum.I31 ||
             tag == TagConfigEnum.ILEAK ||
         tag == TagConfigEnum.VLEAK
          ||
           (tag == TagConfigEnum.VDC)||
       (tag == TagConfigEnum.IDC)||
       (tag == TagConfigEnum.IAUX))
                    {
                        return true;
                    }


                    break;
                // Any topology value without its own case is rejected.
                default:
                    return false;
            }

            return isOk;
        }

        /// <summary>
        /// Applies the same whitelist approach to phase measurements. These also cover power
        /// (UP-prefixed) and L-prefixed quantities and, for wye and delta, the three-phase
        /// aggregates. Returns true only on a listed match. UFREQUENCY appears in no list, so it
        /// yields false under every topology.
        /// </summary>
        public static bool CheckPhaseWithTopology(PhaseMeasurementEnum phase, TopologyEnum topology)
        {

            switch (topology)
            {
                case TopologyEnum.NONE:
                    return false;


                // For single line-to-neutral the list includes UP1, UPN, UL1 and ULN besides the
                // voltage and current phases. So CheckPhaseWithTopology(PhaseMeasurementEnum.UL1,
                // TopologyEnum.SINGLE_LN) returns true, while UV12 is not listed and returns
                // false.
                case TopologyEnum.SINGLE_LN:
                    if ((phase == PhaseMeasurementEnum.UV1N) ||
                       (phase == PhaseMeasurementEnum.UIN) ||
                       (phase == PhaseMeasurementEnum.UV1G) ||
                       (phase == PhaseMeasurementEnum.UI1) ||
                       (phase == PhaseMeasurementEnum.UIG) ||
                      ( phase==PhaseMeasurementEnum.UVDC)||
                       (phase==PhaseMeasurementEnum.UIDC)||
                       (phase==PhaseMeasurementEnum.UIAUX)||
                        (phase == PhaseMeasurementEnum.UP1) ||
                       (phase == PhaseMeasurementEnum.UPN) ||
                       (phase == PhaseMeasurementEnum.UL1) ||
                       (phase == PhaseMeasurementEnum.ULN) ||
                     (phase==PhaseMeasurementEnum.UVLEAK)||
                       (phase==PhaseMeasurementEnum.UILEAK)||
                       (phase==PhaseMeasurementEnum.UPDC)||
                        (phase==PhaseMeasurementEnum.UVN)||
                        (phase==PhaseMeasurementEnum.UVN))
                    {
                        return true;
                    }

                    break;

                // Split-phase adds the second conductor's UV2N, UV2G, UI2, UP2 and UL2, plus the
                // line-to-line UV12 and UL12. UPN is not in this list, so it is rejected here even
                // though single line-to-neutral accepts it.
                case TopologyEnum.TRSPLIT_LLN:
                    if ((phase == PhaseMeasurementEnum.UV1N) ||
           phase == PhaseMeasurementEnum.UV2N ||
       phase == PhaseMeasurementEnum.UVN ||
       phase == PhaseMeasurementEnum.UV1G ||
       phase == PhaseMeasurementEnum.UV2G ||
       phase == PhaseMeasurementEnum.UV12 ||
       phase == PhaseMeasurementEnum.UI1 ||
       phase == PhaseMeasurementEnum.UI2 ||
       phase == PhaseMeasurementEnum.UIN ||
       phase == PhaseMeasurementEnum.UIG ||
       phase == PhaseMeasurementEnum.UVDC||
                       (phase==PhaseMeasurementEnum.UIDC)||
                       (phase==PhaseMeasurementEnum.UIAUX)||
           phase == PhaseMeasurementEnum.UP1 ||
       phase == PhaseMeasurementEnum.UP2 ||

       phase == PhaseMeasurementEnum.UL1 ||
       phase == PhaseMeasurementEnum.UL2 ||
       phase == PhaseMeasurementEnum.ULN ||
       phase == PhaseMeasurementEnum.UL12 ||
       (phase == PhaseMeasurementEnum.UVLEAK) ||
       (phase == PhaseMeasurementEnum.UILEAK)||
                       (phase==PhaseMeasurementEnum.UPDC))

                    {
                        return true;
                    }
                    break;
                // Wye is tested in two conditions, and both return true. The first covers the
                // voltage, current, DC and aux phases. The second covers power, L-prefixed, leak
                // and UPDC phases and the aggregates UV123, UI123, UP123 and UL123. A phase in
                // neither list breaks out to the final false.
                case TopologyEnum.WYE:

                    if ((phase == PhaseMeasurementEnum.UV1N) ||
        phase == PhaseMeasurementEnum.UV2N ||
        phase == PhaseMeasurementEnum.UV3N ||
        phase == PhaseMeasurementEnum.UVN ||
        phase == PhaseMeasurementEnum.UV1G ||
        phase == PhaseMeasurementEnum.UV2G ||
        phase == PhaseMeasurementEnum.UV3G ||
        phase == PhaseMeasurementEnum.UV12 ||
        phase == PhaseMeasurementEnum.UV23 ||
        phase == PhaseMeasurementEnum.UV31 ||
        phase == PhaseMeasurementEnum.UI1 ||
        phase == PhaseMeasurementEnum.UI2 ||
        phase == PhaseMeasurementEnum.UI3 ||
        phase == PhaseMeasurementEnum.UIN ||
        phase == PhaseMeasurementEnum.UIG ||

        phase == PhaseMeasurementEnum.UVDC ||
        phase == PhaseMeasurementEnum.UIDC ||
        phase == PhaseMeasurementEnum.UIAUX) return true;

                    else if ((phase == PhaseMeasurementEnum.UP1) || phase == PhaseMeasurementEnum.UP2 || phase == PhaseMeasurementEnum.UP3
      || phase == PhaseMeasurementEnum.UPN
        || phase == PhaseMeasurementEnum.UL1
      || phase == PhaseMeasurementEnum.UL2
       || phase == PhaseMeasurementEnum.UL3
        || phase == PhaseMeasurementEnum.ULN
      || phase == PhaseMeasurementEnum.UL12
      ||  phase == PhaseMeasurementEnum.UL23
    || phase == PhaseMeasurementEnum.UL31
    || phase == PhaseMeasurementEnum.UV123
    || phase == PhaseMeasurementEnum.UI123
    || phase == PhaseMeasurementEnum.UP123
    || phase == PhaseMeasurementEnum.UL123 || phase == PhaseMeasurementEnum.UVLEAK || phase == PhaseMeasurementEnum.UILEAK || phase==PhaseMeasurementEnum.UPDC)
                    {
                        return true;
                    }
                    break;
                // Two-wire line-to-line lists UP1 but not UP2, along with UL1, UL2, UL12 and UI12.
                // Neutral phases such as UV1N, UVN and UIN are rejected.
                case TopologyEnum.SINGLE_LL:

                    if ((phase == PhaseMeasurementEnum.UV1G) ||
        phase == PhaseMeasurementEnum.UV2G ||
        phase == PhaseMeasurementEnum.UV12 ||
        phase == PhaseMeasurementEnum.UI1 ||
        phase == PhaseMeasurementEnum.UI2 ||
        phase == PhaseMeasurementEnum.UIG ||
        phase == PhaseMeasurementEnum.UI12||
        phase==PhaseMeasurementEnum.UVDC||phase==PhaseMeasurementEnum.UIDC||phase==PhaseMeasurementEnum.UIAUX||

    phase == PhaseMeasurementEnum.UP1 ||


    phase == PhaseMeasurementEnum.UL1 ||
    phase == PhaseMeasurementEnum.UL2 ||

    phase == PhaseMeasurementEnum.UL12|| phase == PhaseMeasurementEnum.UVLEAK || phase == PhaseMeasurementEnum.UILEAK || phase==PhaseMeasurementEnum.UPDC)  return true;

                    break;
                // Delta uses an inner switch in which every branch returns. Control therefore
                // never leaves this case to reach the outer default, and no break is needed.
                case TopologyEnum.DELTA:

                    switch (phase)

                    {
                        case PhaseMeasurementEnum.UV1G:
                        case PhaseMeasurementEnum.UV2G:
                        case PhaseMeasurementEnum.UV3G:
                        case PhaseMeasurementEnum.UV12:
                        case PhaseMeasurementEnum.UV23:
                        case PhaseMeasurementEnum.UV31:
                        case PhaseMeasurementEnum.UI1:
                        case PhaseMeasurementEnum.UI2:
                        case PhaseMeasurementEnum.UI3:

                        case PhaseMeasurementEnum.UIG:
                        case PhaseMeasurementEnum.UI12:
                        case PhaseMeasurementEnum.UI23:
                        case PhaseMeasurementEnum.UI31:

                        case PhaseMeasurementEnum.UVDC:
                        case PhaseMeasurementEnum.UIDC:
                        case PhaseMeasurementEnum.UIAUX:
                        case PhaseMeasurementEnum.UP1:
                        case PhaseMeasurementEnum.UP2:
                        case PhaseMeasurementEnum.UP3:

                        // The line-to-line powers UP12, UP23 and UP31 are accepted only under
                        // delta; no other topology lists them.
                        case PhaseMeasurementEnum.UP12:
                        case PhaseMeasurementEnum.UP23:
                        case PhaseMeasurementEnum.UP31:
                        case PhaseMeasurementEnum.UL1:
                        case PhaseMeasurementEnum.UL2:
                        case PhaseMeasurementEnum.UL3:

                        case PhaseMeasurementEnum.UL12:
                        case PhaseMeasurementEnum.UL23:
                        case PhaseMeasurementEnum.UL31:
                        case PhaseMeasurementEnum.UV123:
                        case PhaseMeasurementEnum.UI123:
                        case PhaseMeasurementEnum.UP123:
                        case PhaseMeasurementEnum.UL123:
                        case PhaseMeasurementEnum.UVLEAK:
                        case PhaseMeasurementEnum.UILEAK:
                        case PhaseMeasurementEnum.UPDC:
                            return true;
                        default:
                            return false;

                    }



                // Any topology value without its own case is rejected here.
                default:
                    return false;
            }


            // Reached when a topology case found no match and took its break, for example UV12
            // under SINGLE_LN.
            return false;
        }
    }



}
