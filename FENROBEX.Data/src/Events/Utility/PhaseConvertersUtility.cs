/*
 * Translates phase identifiers among three enumerations used by configuration tags, measurements
 * and events. TryConvertFromTagToEventPhase and TryConvertFromPhaseMsrToEventPhase reduce a tag or
 * measurement to an event phase plus voltage and current flags. TryConvertFromEventPhaseToPhaseMsr
 * takes a phase and those flags back to a measurement, and FromEventPhaseToTag takes a phase plus
 * a channel type back to a tag. The mappings are many-to-one, so a round trip does not always
 * return its input: V2G becomes PH2 and comes back as V2N, and UPDC becomes NE and comes back as
 * UPN. The Try methods assign their out values even on failure, so only the returned bool tells a
 * real result from a fallback.
 */
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Events.Utility
{
    /// <summary>
    /// Holds no state; each call works only from its arguments, so the methods can be called in any
    /// order.
    /// </summary>
    public static class PhaseConvertersUtility
    {
        /// <summary>
        /// Try convert phase from TagConfigEnum to EventsPhasesEnum.
        /// </summary>
        /// <param name="tagConfigEnum">Phase from TagConfigEnum</param>
        /// <param name="phase">Phase from EventsPhasesEnum</param>
        /// <param name="isVoltage">Is voltage?</param>
        /// <returns>Return true if there is a valid converting, else return false with phase is NE</returns>
        public static bool TryConvertFromTagToEventPhase(TagConfigEnum tagConfigEnum, out EventsPhasesEnum phase, out bool isVoltage)
        {
            // Each named tag yields a phase and a voltage flag and returns true; the
            // neutral-referenced and ground-referenced voltages share one phase, so this result
            // alone cannot tell V1N from V1G.
            switch (tagConfigEnum)
            {
                #region Voltage

                case TagConfigEnum.V1N:
                    phase = EventsPhasesEnum.PH1;
                    isVoltage = true;
                    return true;

                case TagConfigEnum.V2N:
                    phase = EventsPhasesEnum.PH2;
                    isVoltage = true;
                    return true;

                case TagConfigEnum.V3N:
                    phase = EventsPhasesEnum.PH3;
                    isVoltage = true;
                    return true;

                // Neutral voltage maps to NE, which is also the phase written on failure, so NE
                // with isVoltage true is ambiguous unless the return value is checked.
                case TagConfigEnum.VN:
                    phase = EventsPhasesEnum.NE;
                    isVoltage = true;
                    return true;

                // Ground-referenced voltages collapse onto the same phases as the
                // neutral-referenced ones above; FromEventPhaseToTag picks the neutral form, so
                // V1G comes back as V1N.
                case TagConfigEnum.V1G:
                    phase = EventsPhasesEnum.PH1;
                    isVoltage = true;
                    return true;

                case TagConfigEnum.V2G:
                    phase = EventsPhasesEnum.PH2;
                    isVoltage = true;
                    return true;

                case TagConfigEnum.V3G:
                    phase = EventsPhasesEnum.PH3;
                    isVoltage = true;
                    return true;

                // Line-to-line pairs keep their own phases PH12, PH23 and PH31, so these survive a
                // round trip through FromEventPhaseToTag with a voltage channel type.
                case TagConfigEnum.V12:
                    phase = EventsPhasesEnum.PH12;
                    isVoltage = true;
                    return true;

                case TagConfigEnum.V23:
                    phase = EventsPhasesEnum.PH23;
                    isVoltage = true;
                    return true;

                case TagConfigEnum.V31:
                    phase = EventsPhasesEnum.PH31;
                    isVoltage = true;
                    return true;

                // Frequency is reported as GND_FREQUENCY with the voltage flag set;
                // FromEventPhaseToTag turns GND_FREQUENCY into NotSet, so this tag does not map
                // back.
                case TagConfigEnum.FREQUENCY:
                    phase = EventsPhasesEnum.GND_FREQUENCY;
                    isVoltage = true;
                    return true;

                #endregion

                #region Current

                // Current tags mirror the voltage ones with isVoltage false; the flag, not the
                // phase, is what separates I1 from V1N here.
                case TagConfigEnum.I1:
                    phase = EventsPhasesEnum.PH1;
                    isVoltage = false;
                    return true;

                case TagConfigEnum.I2:
                    phase = EventsPhasesEnum.PH2;
                    isVoltage = false;
                    return true;

                case TagConfigEnum.I3:
                    phase = EventsPhasesEnum.PH3;
                    isVoltage = false;
                    return true;

                case TagConfigEnum.IN:
                    phase = EventsPhasesEnum.NE;
                    isVoltage = false;
                    return true;

                // Three distinct current tags share GND_FREQUENCY, the same phase frequency uses,
                // and only the voltage flag tells them apart from frequency; none of the three can
                // be recovered from the result.
                case TagConfigEnum.IG:
                case TagConfigEnum.IDC:
                case TagConfigEnum.IAUX:
                    phase = EventsPhasesEnum.GND_FREQUENCY;
                    isVoltage = false;
                    return true;

                case TagConfigEnum.I12:
                    phase = EventsPhasesEnum.PH12;
                    isVoltage = false;
                    return true;

                case TagConfigEnum.I23:
                    phase = EventsPhasesEnum.PH23;
                    isVoltage = false;
                    return true;

                case TagConfigEnum.I31:
                    phase = EventsPhasesEnum.PH31;
                    isVoltage = false;
                    return true;

                #endregion

                // Unknown and unset tags still assign both outputs, because C# requires out
                // parameters to be set on every return path; the NE and true pair here matches the
                // VN output above, so callers must rely on the false return.
                case TagConfigEnum.NotConfigured:
                case TagConfigEnum.NotSet:
                default:
                    phase = EventsPhasesEnum.NE;
                    isVoltage = true;
                    return false;
            }
        }

        /// <summary>
        /// Try convert phase from PhaseMeasurementEnum to EventsPhasesEnum
        /// </summary>
        /// <param name="phaseMsr">Phase from PhaseMeasurementEnum</param>
        /// <param name="phases">Phase from EventsPhasesEnum</param>
        /// <param name="isVoltage">Is voltage?</param>
        /// <param name="isCurrent">Is current?</param>
        /// <returns>Return true if there is a valid converting, else return false with phase is PH1</returns>
        public static bool TryConvertFromPhaseMsrToEventPhase(PhaseMeasurementEnum phaseMsr, out HashSet<EventsPhasesEnum> phases, out bool isVoltage, out bool isCurrent)
        {
            // A new set is created on every call, including the failing one, so each caller gets
            // its own set and may modify it without affecting other results.
            phases = new HashSet<EventsPhasesEnum>();

            // Most cases add one phase; the phase-to-neutral cases with a second phase add two and
            // the vector cases add three. Both flags are true only for power measurements, which
            // is what TryConvertFromEventPhaseToPhaseMsr reads as power.
            switch (phaseMsr)
            {
                #region Voltage

                case PhaseMeasurementEnum.UV1N:
                    phases.Add(EventsPhasesEnum.PH1);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UV2N:
                    phases.Add(EventsPhasesEnum.PH2);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UV3N:
                    phases.Add(EventsPhasesEnum.PH3);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UVN:
                    phases.Add(EventsPhasesEnum.NE);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                // Ground-referenced measurements give the same phase and flags as their
                // neutral-referenced counterparts, so UV1G and UV1N are indistinguishable after
                // conversion.
                case PhaseMeasurementEnum.UV1G:
                    phases.Add(EventsPhasesEnum.PH1);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UV2G:
                    phases.Add(EventsPhasesEnum.PH2);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UV3G:
                    phases.Add(EventsPhasesEnum.PH3);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UV12:
                    phases.Add(EventsPhasesEnum.PH12);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UV23:
                    phases.Add(EventsPhasesEnum.PH23);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UV31:
                    phases.Add(EventsPhasesEnum.PH31);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                #endregion

                #region Current

                case PhaseMeasurementEnum.UI1:
                    phases.Add(EventsPhasesEnum.PH1);
                    isVoltage = false;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UI2:
                    phases.Add(EventsPhasesEnum.PH2);
                    isVoltage = false;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UI3:
                    phases.Add(EventsPhasesEnum.PH3);
                    isVoltage = false;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UIN:
                    phases.Add(EventsPhasesEnum.NE);
                    isVoltage = false;
                    isCurrent = true;
                    return true;

                // UIG, UIDC and UIAUX all land on GND_FREQUENCY as current; converting back with
                // isVoltage false yields UIAUX, so UIG and UIDC are not recovered.
                case PhaseMeasurementEnum.UIG:
                case PhaseMeasurementEnum.UIDC:
                case PhaseMeasurementEnum.UIAUX:
                    phases.Add(EventsPhasesEnum.GND_FREQUENCY);
                    isVoltage = false;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UI12:
                    phases.Add(EventsPhasesEnum.PH12);
                    isVoltage = false;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UI23:
                    phases.Add(EventsPhasesEnum.PH23);
                    isVoltage = false;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UI31:
                    phases.Add(EventsPhasesEnum.PH31);
                    isVoltage = false;
                    isCurrent = true;
                    return true;

                // Frequency sits in the current region but is flagged as voltage only, matching
                // the FREQUENCY tag case; converting back with isVoltage true gives UFREQUENCY
                // again.
                case PhaseMeasurementEnum.UFREQUENCY:
                    phases.Add(EventsPhasesEnum.GND_FREQUENCY);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                #endregion

                #region Power

                // Power sets both flags; for example UP2 gives {PH2}, true, true, and
                // TryConvertFromEventPhaseToPhaseMsr with PH2 and both flags true returns UP2, a
                // lossless round trip.
                case PhaseMeasurementEnum.UP1:
                    phases.Add(EventsPhasesEnum.PH1);
                    isVoltage = true;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UP2:
                    phases.Add(EventsPhasesEnum.PH2);
                    isVoltage = true;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UP3:
                    phases.Add(EventsPhasesEnum.PH3);
                    isVoltage = true;
                    isCurrent = true;
                    return true;

                // UPDC shares NE with UPN, so converting back with both flags set gives UPN, never
                // UPDC.
                case PhaseMeasurementEnum.UPN:
                case PhaseMeasurementEnum.UPDC:
                    phases.Add(EventsPhasesEnum.NE);
                    isVoltage = true;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UP12:
                    phases.Add(EventsPhasesEnum.PH12);
                    isVoltage = true;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UP23:
                    phases.Add(EventsPhasesEnum.PH23);
                    isVoltage = true;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UP31:
                    phases.Add(EventsPhasesEnum.PH31);
                    isVoltage = true;
                    isCurrent = true;
                    return true;

                #endregion

                #region Phase To Neutral

                // Every UL case except UL1 adds PH1 next to its own phase, so UL2 gives the set
                // {PH2, PH1}; the flags equal those of plain voltage, so these cannot be told from
                // the UV cases by flags alone.
                case PhaseMeasurementEnum.UL1:
                    phases.Add(EventsPhasesEnum.PH1);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UL2:
                    phases.Add(EventsPhasesEnum.PH2);
                    phases.Add(EventsPhasesEnum.PH1);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UL3:
                    phases.Add(EventsPhasesEnum.PH3);
                    phases.Add(EventsPhasesEnum.PH1);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.ULN:
                    phases.Add(EventsPhasesEnum.NE);
                    phases.Add(EventsPhasesEnum.PH1);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UL12:
                    phases.Add(EventsPhasesEnum.PH12);
                    phases.Add(EventsPhasesEnum.PH1);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UL23:
                    phases.Add(EventsPhasesEnum.PH23);
                    phases.Add(EventsPhasesEnum.PH1);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UL31:
                    phases.Add(EventsPhasesEnum.PH31);
                    phases.Add(EventsPhasesEnum.PH1);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                #endregion

                #region Vector

                // Vector measurements return all three phases; the four vector cases differ only
                // in flags, and UL123 carries the same flags as UV123, so those two give identical
                // output.
                case PhaseMeasurementEnum.UV123:
                    phases.Add(EventsPhasesEnum.PH1);
                    phases.Add(EventsPhasesEnum.PH2);
                    phases.Add(EventsPhasesEnum.PH3);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                case PhaseMeasurementEnum.UI123:
                    phases.Add(EventsPhasesEnum.PH1);
                    phases.Add(EventsPhasesEnum.PH2);
                    phases.Add(EventsPhasesEnum.PH3);
                    isVoltage = false;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UP123:
                    phases.Add(EventsPhasesEnum.PH1);
                    phases.Add(EventsPhasesEnum.PH2);
                    phases.Add(EventsPhasesEnum.PH3);
                    isVoltage = true;
                    isCurrent = true;
                    return true;

                case PhaseMeasurementEnum.UL123:
                    phases.Add(EventsPhasesEnum.PH1);
                    phases.Add(EventsPhasesEnum.PH2);
                    phases.Add(EventsPhasesEnum.PH3);
                    isVoltage = true;
                    isCurrent = false;
                    return true;

                #endregion

                // The fallback set {PH1} with voltage-only flags is exactly the output of UV1N, so
                // the false return is the only way to detect an unknown measurement.
                case PhaseMeasurementEnum.None:
                default:
                    phases.Add(EventsPhasesEnum.PH1);
                    isVoltage = true;
                    isCurrent = false;
                    return false;
            }
        }

        /// <summary>
        /// Try convert phase from EventsPhasesEnum to PhaseMeasurementEnum.
        /// </summary>
        /// <param name="eventPhase">Phase from EventsPhasesEnum</param>
        /// <param name="phaseMsr">Phase from PhaseMeasurementEnum</param>
        /// <param name="isVoltage">Voltage?</param>
        /// <param name="isCurrent">Current?</param>
        /// <returns>Return true if there is a valid converting, else return false with phase is None</returns>
        public static bool TryConvertFromEventPhaseToPhaseMsr(EventsPhasesEnum eventPhase, out PhaseMeasurementEnum phaseMsr, bool isVoltage, bool isCurrent)
        {
            // Set first so that the default branch, which returns false, leaves None; every named
            // phase below overwrites it and returns true.
            phaseMsr = PhaseMeasurementEnum.None;

            // Only a phase and two flags are known here, so each phase picks one representative
            // measurement: power when both flags are set, the neutral-referenced or line voltage
            // when only isVoltage is set, and current otherwise.
            switch (eventPhase)
            {
                case EventsPhasesEnum.PH1:
                    // Both flags are tested before isVoltage alone; testing isVoltage first would
                    // send power requests to the voltage branch.
                    if (isVoltage && isCurrent) // this is power
                    {
                        phaseMsr = PhaseMeasurementEnum.UP1;
                    }
                    else if (isVoltage)
                    {
                        // The neutral-referenced form is chosen; UV1G and UL1 never come out of
                        // this method.
                        phaseMsr = PhaseMeasurementEnum.UV1N;
                    }
                    else
                    {
                        // Reached whenever isVoltage is false, whatever isCurrent is, so both
                        // flags false still gives a current measurement rather than failing.
                        phaseMsr = PhaseMeasurementEnum.UI1;
                    }

                    return true;

                case EventsPhasesEnum.PH2:
                    if (isVoltage && isCurrent) // this is power
                    {
                        phaseMsr = PhaseMeasurementEnum.UP2;
                    }
                    else if (isVoltage)
                    {
                        phaseMsr = PhaseMeasurementEnum.UV2N;
                    }
                    else
                    {
                        phaseMsr = PhaseMeasurementEnum.UI2;
                    }

                    return true;

                case EventsPhasesEnum.PH3:
                    if (isVoltage && isCurrent) // this is power
                    {
                        phaseMsr = PhaseMeasurementEnum.UP3;
                    }
                    else if (isVoltage)
                    {
                        phaseMsr = PhaseMeasurementEnum.UV3N;
                    }
                    else
                    {
                        phaseMsr = PhaseMeasurementEnum.UI3;
                    }

                    return true;

                // NE with both flags gives UPN; UPDC, which TryConvertFromPhaseMsrToEventPhase
                // also maps to NE, is never produced.
                case EventsPhasesEnum.NE:
                    if (isVoltage && isCurrent) // this is power
                    {
                        phaseMsr = PhaseMeasurementEnum.UPN;
                    }
                    else if (isVoltage)
                    {
                        phaseMsr = PhaseMeasurementEnum.UVN;
                    }
                    else
                    {
                        phaseMsr = PhaseMeasurementEnum.UIN;
                    }

                    return true;

                // GND_FREQUENCY ignores isCurrent: isVoltage alone chooses frequency, so both
                // flags set gives UFREQUENCY, not a power measurement.
                case EventsPhasesEnum.GND_FREQUENCY:
                    if (isVoltage)
                    {
                        phaseMsr = PhaseMeasurementEnum.UFREQUENCY;
                    }
                    else
                    {
                        // Three current measurements map onto GND_FREQUENCY, and UIAUX is the one
                        // returned for all of them.
                        phaseMsr = PhaseMeasurementEnum.UIAUX;
                    }

                    return true;

                case EventsPhasesEnum.PH12:
                    if (isVoltage && isCurrent) // this is power
                    {
                        phaseMsr = PhaseMeasurementEnum.UP12;
                    }
                    else if (isVoltage)
                    {
                        phaseMsr = PhaseMeasurementEnum.UV12;
                    }
                    else
                    {
                        phaseMsr = PhaseMeasurementEnum.UI12;
                    }

                    return true;

                case EventsPhasesEnum.PH23:
                    if (isVoltage && isCurrent) // this is power
                    {
                        phaseMsr = PhaseMeasurementEnum.UP23;
                    }
                    else if (isVoltage)
                    {
                        phaseMsr = PhaseMeasurementEnum.UV23;
                    }
                    else
                    {
                        phaseMsr = PhaseMeasurementEnum.UI23;
                    }

                    return true;

                case EventsPhasesEnum.PH31:
                    if (isVoltage && isCurrent) // this is power
                    {
                        phaseMsr = PhaseMeasurementEnum.UP31;
                    }
                    else if (isVoltage)
                    {
                        phaseMsr = PhaseMeasurementEnum.UV31;
                    }
                    else
                    {
                        phaseMsr = PhaseMeasurementEnum.UI31;
                    }

                    return true;

                // Any phase not listed leaves phaseMsr as None and returns false.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Convert from EventPhase and ChannelType to TagConfig.
        /// </summary>
        /// <param name="eventsPhasesEnum">Event phase</param>
        /// <param name="channelTypeEnum">Channel type</param>
        /// <returns>TagConfig</returns>
        public static TagConfigEnum FromEventPhaseToTag(EventsPhasesEnum eventsPhasesEnum, ChannelTypeEnum channelTypeEnum)
        {
            // Unlike the Try methods this one has no success flag: NotSet marks every case it
            // cannot map, and TryConvertFromTagToEventPhase returns false for NotSet, so a failed
            // result fails again if fed back.
            switch (eventsPhasesEnum)
            {
                // Voltage gives the neutral-referenced tag and ground-referenced tags are never
                // returned; for example V1G goes to PH1 through TryConvertFromTagToEventPhase and
                // comes back here as V1N.
                case EventsPhasesEnum.PH1:
                    if (channelTypeEnum == ChannelTypeEnum.ElectricalVoltage)
                    {
                        return TagConfigEnum.V1N;
                    }
                    else if (channelTypeEnum == ChannelTypeEnum.ElectricalCurrent)
                    {
                        return TagConfigEnum.I1;
                    }
                    else
                    {
                        // Channel types other than voltage or current break out of the switch and
                        // fall to the NotSet return at the end.
                        break;
                    }

                case EventsPhasesEnum.PH2:
                    if (channelTypeEnum == ChannelTypeEnum.ElectricalVoltage)
                    {
                        return TagConfigEnum.V2N;
                    }
                    else if (channelTypeEnum == ChannelTypeEnum.ElectricalCurrent)
                    {
                        return TagConfigEnum.I2;
                    }
                    else
                    {
                        break;
                    }

                case EventsPhasesEnum.PH3:
                    if (channelTypeEnum == ChannelTypeEnum.ElectricalVoltage)
                    {
                        return TagConfigEnum.V3N;
                    }
                    else if (channelTypeEnum == ChannelTypeEnum.ElectricalCurrent)
                    {
                        return TagConfigEnum.I3;
                    }
                    else
                    {
                        break;
                    }

                case EventsPhasesEnum.NE:
                    if (channelTypeEnum == ChannelTypeEnum.ElectricalVoltage)
                    {
                        return TagConfigEnum.VN;
                    }
                    else if (channelTypeEnum == ChannelTypeEnum.ElectricalCurrent)
                    {
                        return TagConfigEnum.IN;
                    }
                    else
                    {
                        break;
                    }

                // Frequency and the ground, DC and auxiliary currents all share GND_FREQUENCY, so
                // no single tag can be chosen and NotSet is returned for every channel type.
                case EventsPhasesEnum.GND_FREQUENCY:
                    return TagConfigEnum.NotSet;

                // Line-to-line phases map back to their own tags, so V12 and I12 round-trip when
                // the matching channel type is given.
                case EventsPhasesEnum.PH12:
                    if (channelTypeEnum == ChannelTypeEnum.ElectricalVoltage)
                    {
                        return TagConfigEnum.V12;
                    }
                    else if (channelTypeEnum == ChannelTypeEnum.ElectricalCurrent)
                    {
                        return TagConfigEnum.I12;
                    }
                    else
                    {
                        break;
                    }

                case EventsPhasesEnum.PH23:
                    if (channelTypeEnum == ChannelTypeEnum.ElectricalVoltage)
                    {
                        return TagConfigEnum.V23;
                    }
                    else if (channelTypeEnum == ChannelTypeEnum.ElectricalCurrent)
                    {
                        return TagConfigEnum.I23;
                    }
                    else
                    {
                        break;
                    }

                case EventsPhasesEnum.PH31:
                    if (channelTypeEnum == ChannelTypeEnum.ElectricalVoltage)
                    {
                        return TagConfigEnum.V31;
                    }
                    else if (channelTypeEnum == ChannelTypeEnum.ElectricalCurrent)
                    {
                        return TagConfigEnum.I31;
                    }
                    else
                    {
                        break;
                    }

                default:
                    break;
            }

            // Shared exit for every break above: an unsupported channel type on a mapped phase, or
            // a phase with no case.
            return TagConfigEnum.NotSet;
        }
    }
}
