/*
 * Maps measurement parameters to PQDIF identifier strings, converts between PQDIF phase names,
 * event phases and PhaseID values, builds relative time vectors, and writes PQDIF records to
 * output. Group and phase mapping both start from the parameter: ParameterGroupToPQDIFGroup and
 * ParameterCodeToPQDIFQuantityMeasured switch on the standard group. The phase helpers share
 * FindPhaseInMeasurementParameter, so voltage/current detection and PQDIF phase naming always
 * classify the same phase value. Records go out either through a writer already stored per
 * component in _pqdifWriterPerComponent, which must hold the component before writing, or through
 * a writer created for one call around a given stream. The remaining helpers expand a parameter
 * into quantity variants and add physical channel entries to a configuration container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using FENROBEX.CommonTask;

namespace FENROBEX.Data.Protocols.PQDIF
{
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Data.RecordsContainer.Records;
    using FENROBEX.Data.Tasks;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.CustomParameter;
    using FENROBEX.Data.Measurements.StandardParameter;
    using FENROBEX.PQDif;
    using FENROBEX.PQDif.Common.ID;
    using FENROBEX.PQDif.Common.Public;
    using TelroLor;
    using MathNet.Numerics;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Common.Enums;


    /// <summary>
    /// This class convert data that present in enumarable form (recordCollection) and write it to PQDIF.
    /// </summary>
    public partial class PQSPQDIFEngine
    {
        #region Static Conversions

        /// <summary>
        /// Maps a standard parameter's group to a PQDIF quantity-characteristic name. Several
        /// groups share one name, for example RMS and NominalPercentage both give ID_QC_RMS. Custom
        /// parameters, null, and any group without a case, such as TOTALRMS or THD_Transposed, give
        /// "NONE" rather than throwing.
        /// </summary>
        private string ParameterGroupToPQDIFGroup(MeasurementParameterBase parameter)
        {
            // The as cast yields null both for a custom parameter and for a null argument, so both
            // skip the switch and reach the final return.
            var standardParameter = parameter as StandardMeasurementParameter;
            if (standardParameter != null)
            {
                switch (standardParameter.Group)
                {
                    case Group.RMS:
                    case Group.NominalPercentage:
                        return "ID_QC_RMS";
                    case Group.Statistical_Supply:
                        return "ID_QC_HRMS";
                    case Group.Unbalance:
                        return "ID_QC_TOTAL_THD";
                    case Group.THDEVEN:
                        return "ID_QC_EVEN_THD_RMS";
                    case Group.THDODD:
                        return "ID_QC_ODD_THD_RMS";
                    case Group.KFactor:
                        return "ID_QC_K_FACTOR";
                    case Group.Crest:
                        return "ID_QC_CREST_FACTOR";
                    case Group.TDD:
                        return "ID_QC_TDD";
                    // Spectrum groups are split three ways: Spec_H and HarmonicPercentege give the
                    // H-group name, the plain spectrum and interharmonic groups give
                    // ID_QC_SPECTRA, and the remaining Spec variants give the I-group name.
                    case Group.Spec_H:
                    case Group.HarmonicPercentege:
                        return "ID_QC_SPECTRA_HGROUP";
                    case Group.Spec_PP:
                    case Group.Spec_I:
                    case Group.Spec:
                    case Group.Interharmonic:
                        return "ID_QC_SPECTRA";
                    case Group.Spec_DI:
                    case Group.Spec_DPP:
                    case Group.Spec_PP_H:
                    case Group.Spec_HZero:
                    case Group.Spec_Factor:
                    case Group.Spec_Zero:
                        return "ID_QC_SPECTRA_IGROUP";
                    case Group.BIN:
                        return "ID_QC_INSTANTANEOUS";
                    case Group.Flicker_Instantaneous:
                        return "ID_QC_UNDERDEVIATION";
                    case Group.Flicker_InstantaneousAVG:
                        return "ID_QC_OVERDEVIATION";
                    case Group.Flicker_ShortTerm:
                        return "ID_QC_FLKR_PST";
                    case Group.Flicker_LongTerm:
                        return "ID_QC_FLKR_PLT";
                    case Group.Angle:
                        return "ID_QC_ANGLE_FUND";
                    // Totals and the 10, 15, 30 and 60 minute current groups all share ID_QC_IO,
                    // so they cannot be told apart by this name alone.
                    case Group.TotalValueVoltageCurrent:
                    case Group.Current10Min:
                    case Group.Current15Min:
                    case Group.Current30Min:
                    case Group.Current60Min:
                        return "ID_QC_IO";
                    case Group.TolerancePercentage:
                        return "ID_QC_TOLERANCE";
                    case Group.Power_NoPower:
                        return "ID_QC_P";
                    case Group.Power_NoPowerReactive:
                        return "ID_QC_Q";
                    case Group.Power_NoPowerApparent:
                        return "ID_QC_S";
                    case Group.Power_PF:
                        return "ID_QC_PF";
                    case Group.Power_HarmonicActive:
                        return "ID_QC_P_FUND";
                    case Group.Power_HarmonicReactive:
                        return "ID_QC_Q_FUND";
                    case Group.Power_HarmonicApparent:
                        return "ID_QC_S_FUND";
                    case Group.PowerHarmonicPf:
                        return "ID_QC_PF_FUND";
                    case Group.Power_ActivePerHarmonicVoltage:
                        return "ID_QC_P_HARMONIC";
                    case Group.Power_ReactivtPerHarmonicVoltage:
                        return "ID_QC_Q_HARMONIC";
                    case Group.Power_ActivePerHarmonicCurrent:
                        return "ID_QC_Q_HARMONIC";
                    case Group.Power_PFPerHarmonycVoltage:
                        return "ID_QC_PF_HARMONIC";
                    case Group.ENERGY_P:
                        return "ID_QC_P_IVL_INTG_POS";
                    case Group.ENERGY_Q:
                        return "ID_QC_Q_IVL_INTG_POS";
                    case Group.ENERGY_S:
                        return "ID_QC_S_IVL_INTG";
                    case Group.Power_EnergyPowerAbsorbed:
                        return "ID_QC_P_IVL_INTG_NEG";
                    case Group.Power_EnergyReactiveAbsorbed:
                        return "ID_QC_Q_IVL_INTG_NEG";
                    case Group.Frequency:
                        return "ID_QC_FREQUENCY";
                    case Group.UNBALANCE_COMP_S2S1:
                        return "ID_QC_S2S1";
                    case Group.UNBALANCE_COMP_S0:
                        return "ID_QC_SZERO";
                    case Group.UNBALANCE_COMP_Sneg:
                        return "ID_QC_SNEG";
                    case Group.UNBALANCE_COMP_Spos:
                        return "ID_QC_SPOS";
                    // These last cases return names without the ID_QC_ prefix, so a caller cannot
                    // assume every result starts with it.
                    case Group.Power_PowerFactor_Per_Harmonic_Voltage:
                        return "POWER_FACTOR_PER_HARMONIC";
                    case Group.Power_Active_Per_Harmonic_Voltage:
                        return "ACTIVE_POWER_PER_HARMONIC";
                    case Group.Power_Reactive_Per_Harmonic_Voltage:
                        return "REACTIVE_POWER_PER_HARMONIC";
                    case Group.Power_Apparent_Per_Harmonic_Voltage:
                        return "APPARENT_POWER_PER_HARMONIC";
                    case Group.IMPEDANCE_WPS:
                        return "RESISTANCE";
                    case Group.TEMPERATURE:
                        return "TEMPERATURE";
                    // Unlisted groups fall to "NONE" here instead of throwing, unlike
                    // ParameterCodeToPQDIFQuantityMeasured below.
                    default:
                        return "NONE";
                }
            }

            // Reached when the parameter is not a StandardMeasurementParameter.
            return "NONE";
        }

        /// <summary>
        /// Chooses the PQDIF quantity-measured name. For the first block of groups the result
        /// depends on the parameter's phase, not on the group. The other groups map to fixed names.
        /// Unlike ParameterGroupToPQDIFGroup, this throws for a standard group with no case and for
        /// a parameter that is neither standard nor custom.
        /// </summary>
        private string ParameterCodeToPQDIFQuantityMeasured(MeasurementParameterBase parameter, InstantConfigurationRecord confRec)
        {
            StandardMeasurementParameter standardParameter = parameter as StandardMeasurementParameter;
            if (standardParameter != null)
            {
                var group = standardParameter.Group;
                switch (group)
                {
                    // These groups can hold either voltage or current values, so the phase decides
                    // between ID_QM_VOLTAGE and ID_QM_CURRENT.
                    case FENROBEX.Data.Measurements.Enums.Group.RMS:
                    case FENROBEX.Data.Measurements.Enums.Group.TOTALRMS:
                    case FENROBEX.Data.Measurements.Enums.Group.Statistical_Supply:
                    case FENROBEX.Data.Measurements.Enums.Group.THDEVEN:
                    case FENROBEX.Data.Measurements.Enums.Group.THDODD:
                    case FENROBEX.Data.Measurements.Enums.Group.KFactor:
                    case FENROBEX.Data.Measurements.Enums.Group.Crest:
                    case FENROBEX.Data.Measurements.Enums.Group.THD_Transposed:
                    case FENROBEX.Data.Measurements.Enums.Group.Unbalance:
                    case FENROBEX.Data.Measurements.Enums.Group.Spec:
                    case FENROBEX.Data.Measurements.Enums.Group.Interharmonic:
                    case FENROBEX.Data.Measurements.Enums.Group.Spec_H:
                    case FENROBEX.Data.Measurements.Enums.Group.Spec_I:
                    case FENROBEX.Data.Measurements.Enums.Group.Spec_PP:
                    case FENROBEX.Data.Measurements.Enums.Group.Spec_DI:
                    case FENROBEX.Data.Measurements.Enums.Group.Spec_DPP:
                    case FENROBEX.Data.Measurements.Enums.Group.Spec_PP_H:
                    case FENROBEX.Data.Measurements.Enums.Group.HarmonicPercentege:
                    case FENROBEX.Data.Measurements.Enums.Group.BIN:
                    case FENROBEX.Data.Measurements.Enums.Group.Bin_Distress:
                    case FENROBEX.Data.Measurements.Enums.Group.Flicker_Instantaneous:
                    case FENROBEX.Data.Measurements.Enums.Group.Flicker_InstantaneousAVG:
                    case FENROBEX.Data.Measurements.Enums.Group.Flicker_ShortTerm:
                    case FENROBEX.Data.Measurements.Enums.Group.Flicker_LongTerm:
                    case FENROBEX.Data.Measurements.Enums.Group.A2S_PP_F:
                    case FENROBEX.Data.Measurements.Enums.Group.A2S_PP_V:
                    case FENROBEX.Data.Measurements.Enums.Group.UNBALANCE_COMP_S2S1:
                    case FENROBEX.Data.Measurements.Enums.Group.UNBALANCE_COMP_S0:
                    case FENROBEX.Data.Measurements.Enums.Group.UNBALANCE_COMP_Sneg:
                    case FENROBEX.Data.Measurements.Enums.Group.UNBALANCE_COMP_Spos:
                    case FENROBEX.Data.Measurements.Enums.Group.NominalPercentage:
                        {
                            // Example: an RMS parameter on phase I2 gives false and so
                            // ID_QM_CURRENT, while one on UV12 gives true and so ID_QM_VOLTAGE.
                            bool? isVoltage = FindVoltageCurrentFromParameter(standardParameter);
                            if (isVoltage.HasValue)
                            {
                                if (isVoltage.Value)
                                {
                                    return QuantityMeasuredID.ID_QM_VOLTAGE.ToString();
                                }

                                return QuantityMeasuredID.ID_QM_CURRENT.ToString();
                            }

                            // A null result ends here with an exception. That happens for phase
                            // None and for phases in neither list of
                            // FindVoltageCurrentFromParameter, such as UP1 or Ground.
                            throw new Exception("Illegal VoltageCurrentType");
                        }

                    case FENROBEX.Data.Measurements.Enums.Group.Spec_HZero:
                    case FENROBEX.Data.Measurements.Enums.Group.Spec_Factor:
                    case FENROBEX.Data.Measurements.Enums.Group.Spec_Zero:
                    case FENROBEX.Data.Measurements.Enums.Group.Angle:
                        // Angle and the Spec_HZero, Spec_Factor and Spec_Zero groups share this
                        // fixed name whatever their phase.
                        return "ID_QM_RADIANCE";
                    case FENROBEX.Data.Measurements.Enums.Group.Power_NoPower:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_NoPowerReactive:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_NoPowerApparent:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_PF:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_HarmonicActive:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_HarmonicReactive:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_HarmonicApparent:
                    case FENROBEX.Data.Measurements.Enums.Group.PowerHarmonicPf:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_ActivePerHarmonicVoltage:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_ReactivtPerHarmonicVoltage:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_ActivePerHarmonicCurrent:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_PFPerHarmonycVoltage:
                    case FENROBEX.Data.Measurements.Enums.Group.IMPEDANCE_WPS:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_PowerFactor_Per_Harmonic_Voltage:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_ActivePowerPerHarmonic:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_Active_Per_Harmonic_Voltage:
                    case FENROBEX.Data.Measurements.Enums.Group.Power_Reactive_Per_Harmonic_Voltage:
                        // All power groups, including IMPEDANCE_WPS, are reported as power without
                        // looking at the phase.
                        return "ID_QM_POWER";
                    case Group.ENERGY_P:
                    case Group.ENERGY_Q:
                    case Group.ENERGY_S:
                    case Group.Power_EnergyPowerAbsorbed:
                    case Group.Power_EnergyReactiveAbsorbed:
                        return "ID_QM_ENERGY";
                    case Group.TEMPERATURE:
                        return "ID_QM_TEMPERATURE";
                    case FENROBEX.Data.Measurements.Enums.Group.Frequency:
                    case FENROBEX.Data.Measurements.Enums.Group.TotalValueVoltageCurrent:
                    case FENROBEX.Data.Measurements.Enums.Group.Current10Min:
                    case FENROBEX.Data.Measurements.Enums.Group.Current15Min:
                    case FENROBEX.Data.Measurements.Enums.Group.Current30Min:
                    case FENROBEX.Data.Measurements.Enums.Group.Current60Min:
                    case FENROBEX.Data.Measurements.Enums.Group.TolerancePercentage:
                        // Frequency, tolerance and the interval current groups are reported as
                        // ID_QM_NONE rather than as voltage or current.
                        return "ID_QM_NONE";
                    default:
                        // Any standard group without a case above throws, so adding a new group
                        // needs a case here before export can succeed.
                        throw new ArgumentException("Illegal Type");
                }
            }
            else 
            {
                var customParameter = parameter as CustomMeasurementParameter;
                if (customParameter != null)
                {
                    // Custom parameters always get ID_QM_NONE, whatever they hold.
                    return "ID_QM_NONE";
                }
            }

            // Reached only when the parameter is neither standard nor custom, null included.
            throw new ArgumentException("Unknown parameter");
        }

        /// <summary>
        /// Finds whether the parameter measures a voltage or a current
        /// </summary>
        /// <param name="standardParameter">the measured parameter</param>
        /// <returns>true for voltage, false for current, null when unknown</returns>
        private bool? FindVoltageCurrentFromParameter(StandardMeasurementParameter standardParameter)
        {
            // The same lookup feeds ChannelPhaseToPQDIFPhase, so both methods see one phase value
            // for a parameter.
            PhaseMeasurementEnum phase = FindPhaseInMeasurementParameter(standardParameter);
            // None and unlisted phases are handled alike: the guard and the default both return
            // null.
            if (phase != PhaseMeasurementEnum.None)
            {
                switch (phase)
                {
                    case PhaseMeasurementEnum.V1:
                    case PhaseMeasurementEnum.V2:
                    case PhaseMeasurementEnum.V3:
                    // The voltage list covers line-to-neutral phases, the neutral, line-to-line
                    // pairs, the total, and the Aux variants of each.
                    case PhaseMeasurementEnum.UVN:
                    case PhaseMeasurementEnum.UV1N:
                    case PhaseMeasurementEnum.UV2N:
                    case PhaseMeasurementEnum.UV3N:
                    case PhaseMeasurementEnum.UV12:
                    case PhaseMeasurementEnum.UV23:
                    case PhaseMeasurementEnum.UV31:
                    case PhaseMeasurementEnum.UV123:
                    case PhaseMeasurementEnum.V1Aux:
                    case PhaseMeasurementEnum.V2Aux:
                    case PhaseMeasurementEnum.V3Aux:
                    case PhaseMeasurementEnum.VNAux:
                    case PhaseMeasurementEnum.V12Aux:
                    case PhaseMeasurementEnum.V23Aux:
                    case PhaseMeasurementEnum.V31Aux:
                    case PhaseMeasurementEnum.VAuxTotal:
                        return true;
                    case PhaseMeasurementEnum.I1:
                    case PhaseMeasurementEnum.I2:
                    case PhaseMeasurementEnum.I3:
                    case PhaseMeasurementEnum.IN:
                    case PhaseMeasurementEnum.I_G:
                    // The UI-prefixed pair and total phases are counted as currents, next to the
                    // single-conductor and calculated neutral and ground currents.
                    case PhaseMeasurementEnum.UI12:
                    case PhaseMeasurementEnum.UI23:
                    case PhaseMeasurementEnum.UI31:
                    case PhaseMeasurementEnum.INCALC:
                    case PhaseMeasurementEnum.IGCalc:
                    case PhaseMeasurementEnum.UI123:
                        return false;
                    default:
                        // UP phases, PN and Ground fall here and give null, which makes
                        // ParameterCodeToPQDIFQuantityMeasured throw for the phase-dependent
                        // groups.
                        return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Converts the phase of the measured parameter to the pqdif phase name
        /// </summary>
        /// <param name="parameter">the measured parameter</param>
        /// <returns>pqdif phase name</returns>
        private string ChannelPhaseToPQDIFPhase(MeasurementParameterBase parameter)
        {
            // Voltage, current and UP variants on the same conductor get the same PQDIF phase. For
            // example, V1, UV1N, I1, UP1 and V1Aux all give ID_PHASE_AN.
            PhaseMeasurementEnum phase = FindPhaseInMeasurementParameter(parameter);
            if (phase != PhaseMeasurementEnum.None)
            {
                switch (phase)
                {
                    case PhaseMeasurementEnum.V1:
                    case PhaseMeasurementEnum.UV1N:
                    case PhaseMeasurementEnum.I1:
                    case PhaseMeasurementEnum.UP1:
                    case PhaseMeasurementEnum.V1Aux:
                        return "ID_PHASE_AN";
                    case PhaseMeasurementEnum.V2:
                    case PhaseMeasurementEnum.UV2N:
                    case PhaseMeasurementEnum.I2:
                    case PhaseMeasurementEnum.UP2:
                    case PhaseMeasurementEnum.V2Aux:
                        return "ID_PHASE_BN";
                    case PhaseMeasurementEnum.V3:
                    case PhaseMeasurementEnum.UV3N:
                    case PhaseMeasurementEnum.I3:
                    case PhaseMeasurementEnum.UP3:
                    case PhaseMeasurementEnum.V3Aux:
                        return "ID_PHASE_CN";
                    case PhaseMeasurementEnum.UVN:
                    case PhaseMeasurementEnum.IN:
                    case PhaseMeasurementEnum.I_G:
                    case PhaseMeasurementEnum.INCALC:
                    case PhaseMeasurementEnum.IGCalc:
                    case PhaseMeasurementEnum.PN:
                    case PhaseMeasurementEnum.VNAux:
                    case PhaseMeasurementEnum.Ground:
                        // Neutral and ground entries all collapse to ID_PHASE_NG, so this name no
                        // longer tells a neutral from a ground channel.
                        return "ID_PHASE_NG";
                    case PhaseMeasurementEnum.UV12:
                    case PhaseMeasurementEnum.UI12:
                    case PhaseMeasurementEnum.UP12:
                    case PhaseMeasurementEnum.V12Aux:
                        return "ID_PHASE_AB";
                    case PhaseMeasurementEnum.UV23:
                    case PhaseMeasurementEnum.UI23:
                    case PhaseMeasurementEnum.UP23:
                    case PhaseMeasurementEnum.V23Aux:
                        return "ID_PHASE_BC";
                    case PhaseMeasurementEnum.UV31:
                    case PhaseMeasurementEnum.UI31:
                    case PhaseMeasurementEnum.UP31:
                    case PhaseMeasurementEnum.V31Aux:
                        return "ID_PHASE_CA";
                    case PhaseMeasurementEnum.UV123:
                    case PhaseMeasurementEnum.UI123:
                    case PhaseMeasurementEnum.UP123:
                    case PhaseMeasurementEnum.VAuxTotal:
                        // Three-phase totals for voltage, current, UP and Aux all give
                        // ID_PHASE_TOTAL.
                        return "ID_PHASE_TOTAL";
                    default:
                        // Any phase not listed, including one with no case yet, gives
                        // ID_PHASE_NONE rather than an error.
                        return "ID_PHASE_NONE";
                }
            }

            return "ID_PHASE_NONE";
        }

        /// <summary>
        /// follow PQ view old PQX version, this convert the name of pqdif phases to event phases
        /// </summary>
        /// <param name="pqdifPhase">the pqdif phase name</param>
        /// <returns>event phase</returns>
        private EventsPhasesEnum PQDIFPhaseToEventPhase(string pqdifPhase)
        {
            // PhaseN is the starting value, so null, empty and unrecognized strings all return
            // PhaseN without reaching the switch cases.
            EventsPhasesEnum result = EventsPhasesEnum.PhaseN;
            if (!string.IsNullOrEmpty(pqdifPhase))
            {
                switch (pqdifPhase)
                {
                    case "ID_PHASE_AN":
                        result = EventsPhasesEnum.PhaseA;
                        break;
                    case "ID_PHASE_BN":
                        result = EventsPhasesEnum.PhaseB;
                        break;
                    case "ID_PHASE_CN":
                        result = EventsPhasesEnum.PhaseC;
                        break;
                    case "ID_PHASE_NG":
                        result = EventsPhasesEnum.PhaseN;
                        break;
                    case "ID_PHASE_AB":
                        result = EventsPhasesEnum.PhaseAVsB;
                        break;
                    case "ID_PHASE_BC":
                        result = EventsPhasesEnum.PhaseBVsC;
                        break;
                    case "ID_PHASE_CA":
                        result = EventsPhasesEnum.PhaseCVsA;
                        break;
                    case "ID_PHASE_TOTAL":
                        // TOTAL and NONE also become PhaseN. A round trip through
                        // ConvertNamePhasesToPhaseID therefore gives ID_PHASE_NG: ID_PHASE_TOTAL
                        // becomes PhaseN, which becomes ID_PHASE_NG.
                        result = EventsPhasesEnum.PhaseN;
                        break;
                    case "ID_PHASE_NONE":
                        result = EventsPhasesEnum.PhaseN;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Function that convert name phases to Phase ID
        /// </summary>
        private HashSet<PhaseID> ConvertNamePhasesToPhaseID(HashSet<EventsPhasesEnum> eventsPhases)
        {
            // A set drops duplicates, so the output can be smaller than the input; for example,
            // {PhaseN, PhaseG} yields the single entry ID_PHASE_NG.
            HashSet<PhaseID> phasesid = new HashSet<PhaseID>();
            foreach (EventsPhasesEnum item in eventsPhases)
            {
                // Event phases without a case here add nothing, and a null input set throws when
                // the foreach starts.
                switch (item)
                {
                    case EventsPhasesEnum.PhaseA:
                        phasesid.Add(PhaseID.ID_PHASE_AN);
                        break;
                    case EventsPhasesEnum.PhaseB:
                        phasesid.Add(PhaseID.ID_PHASE_BN);
                        break;
                    case EventsPhasesEnum.PhaseC:
                        phasesid.Add(PhaseID.ID_PHASE_CN);
                        break;
                    case EventsPhasesEnum.PhaseN:
                    case EventsPhasesEnum.PhaseG:
                        phasesid.Add(PhaseID.ID_PHASE_NG);
                        break;
                    case EventsPhasesEnum.PhaseAVsB:
                        phasesid.Add(PhaseID.ID_PHASE_AB);
                        break;
                    case EventsPhasesEnum.PhaseBVsC:
                        phasesid.Add(PhaseID.ID_PHASE_BC);
                        break;
                    case EventsPhasesEnum.PhaseCVsA:
                        phasesid.Add(PhaseID.ID_PHASE_CA);
                        break;
                }
            }

            return phasesid;
        }

        /// <summary>
        /// Creation the time vector
        /// </summary>
        /// <param name="start">start time of the time vector</param>
        /// <param name="end">end time of the time vector</param>
        /// <param name="numberOfPoints">number of values in the time vector</param>
        /// <param name="period">time between two values, NaN to derive it from start and end</param>
        private List<BaseValue> CreateTimeVector(PQZDateTime start, PQZDateTime end, int numberOfPoints,double period)
        {
            // Capacity is preset to the point count; a negative count makes the List constructor
            // throw ArgumentOutOfRangeException.
            List<BaseValue> timevalues = new List<BaseValue>(numberOfPoints);
            // NaN is the signal to derive the spacing from start and end; any other value, even
            // zero or negative, is used as given.
            if(double.IsNaN(period))
            {
                period = 0;
                // With one point the loop only emits 0, so the span value never shows up in the
                // output; this branch just avoids dividing by zero.
                if(numberOfPoints == 1)
                {
                    period = (end - start).TotalSeconds;
                }
                else
                {
                    // Example: a 10 second span with 5 points gives a period of 10 / 4 = 2.5, so
                    // the values are 0, 2.5, 5, 7.5 and 10. With zero points the divisor is -1,
                    // but the loop adds nothing.
                    period = (end - start).TotalSeconds / (numberOfPoints - 1);
                }
            }

            for (int i = 0; i < numberOfPoints; i++)
            {
                // Each value is an offset in seconds from start, not an absolute time, and the
                // first is always 0.
                FENROBEXValue<double> time = new FENROBEXValue<double>(period * i, FENROBEXType.REAL8);
                timevalues.Add(time);
            }

            return timevalues;
        }

        #endregion

        #region private functions
        /// <summary>
        /// Function to write the pqdif record to the writer's file
        /// </summary>
        /// <param name="compPoint">component point</param>
        /// <param name="Record">The pqdif record to write</param>
        ///<param name="log">log</param>
        private void WritePqdifRecordToStream(Tasks.ExportDataTask.ComponentMeasurementPoint compPoint, PQDIFRecord Record, out List<string> log)
        {
            List<string> logGet = new List<string>();
            // Writing needs an entry for the component in _pqdifWriterPerComponent, and Item2 of
            // that entry is the writer used.
            if (_pqdifWriterPerComponent.ContainsKey(compPoint))
            {
                try
                {
                    // If the writer throws, the catch below returns the same empty log, so the log
                    // gets an entry only on the missing-writer path.
                    _pqdifWriterPerComponent[compPoint].Item2.WritePQDIFRecord(Record);
                    log = logGet;
                }
                catch (Exception)
                {
                    log = logGet;
                }
            }
            else
            {
                // This is the only line that adds to the log, and it is reached only when no
                // writer is stored for the component.
                logGet.Add("Error loading component writter in Pqdif engine");
                log = logGet;
            }
        }

        /// <summary>
        /// Function to write the pqdif record to the given output stream
        /// </summary>
        /// <param name="Record">The pqdif record to write</param>
        /// <param name="outputStream">the stream to write to</param>
        ///<param name="log">log</param>
        private void WritePqdifRecordToStreamWithoutComponent(PQDIFRecord Record, Stream outputStream, out List<string> log)
        {
            List<string> logGet = new List<string>();
            
            // A new writer wraps the caller's stream on every call and is disposed in finally, so
            // no writer state carries from one call to the next.
            var writer = new PQDIFWriter(outputStream, true);
            try
            {
                // CheckForExistingData is run on the same stream before the record is written, and
                // both calls sit in one try.
                writer.CheckForExistingData(outputStream);
                writer.WritePQDIFRecord(Record);
            }
            catch(Exception)
            {
                log = logGet;
            }
            finally
            {
                // The out parameter is assigned in finally, so it is set on every path; the list
                // is never added to, so it is always empty.
                log = logGet;
                writer.Dispose();
            }
        }

        /// <summary>
        /// Quantity UpdateChannel for every parameter that is needed to measure in more then one type 
        /// </summary>
        /// <param name="param"></param>
        /// <param name="doAVG"></param>
        /// <param name="recordInfo"></param>
        private void UpdateParameterWithAllQuantity(MeasurementParameterBase param, bool doAVG, ref PQDifRecordInfo recordInfo)
        {
            // Each variant is a clone, so the original parameter is neither changed nor added.
            // Entries are added in the order RMS, Shrem, then QAVG when doAVG is true, giving two
            // or three new entries per call.
            var rmsparam = param.Clone() as MeasurementParameterBase;
            // If Clone returns something that is not a MeasurementParameterBase, the as cast
            // yields null and this assignment throws.
            rmsparam.Quantity = QuantityEnum.RMS;
            recordInfo.Parameters.Add(rmsparam);

            var sheremparam = param.Clone() as MeasurementParameterBase;
            sheremparam.Quantity = QuantityEnum.Shrem;
            recordInfo.Parameters.Add(sheremparam);

            if (doAVG)
            {
                var avgparam = param.Clone() as MeasurementParameterBase;
                avgparam.Quantity = QuantityEnum.QAVG;
                recordInfo.Parameters.Add(avgparam);
            }
        }

        /// <summary>
        /// Runs three builders on one shared container in a fixed order: physical channel entries,
        /// then virtual channel entries, then BuildVIRAndCOEF, which receives both the physical and
        /// the virtual channel number.
        /// </summary>
        private void BuildCurrentVoltageConfiguration(
            ref ConfigurationParameterAndValueContainer configurationContianer,
            uint physicalChannelNumber,
            float multFactor,
            uint virtualChannelNumber,
            TagConfigEnum channelTag,
            ChannelTypeEnum channelType,
            double channelNominal)
        {
            BuildPhysicalChannelConfigurations(configurationContianer, physicalChannelNumber, multFactor, channelType);
            BuildVirtualChannelConfigurations(configurationContianer, virtualChannelNumber, channelTag, channelType, channelNominal);
            BuildVIRAndCOEF(configurationContianer, physicalChannelNumber, virtualChannelNumber);
        }

        /// <summary>
        /// Adds five entries, each keyed by the physical channel number: the number itself, the
        /// channel type, the associated DA channel number, the multiplier and the offset. The DA
        /// channel number is always 0 and the offset always 0.0.
        /// </summary>
        private static void BuildPhysicalChannelConfigurations(ConfigurationParameterAndValueContainer configurationContianer, uint physicalChannelNumber, float multFactor, ChannelTypeEnum channelType)
        {
            var physChNumConf = new ChannelConfiguration(StandardConfigurationEnum.PhysicalChannelNumber, FENROBEXType.UINT2, physicalChannelNumber);
            // The number is narrowed to UInt16 for the value, while the key keeps the full uint.
            // In an unchecked context, 70000 would be stored as 4464.
            var physChNumValue = new FENROBEXValue<UInt16>((UInt16)physicalChannelNumber, FENROBEXType.UINT2);
            configurationContianer.Add(physChNumConf, physChNumValue);

            var physTypeConf = new ChannelConfiguration(StandardConfigurationEnum.PhysicalChannelType, FENROBEXType.UINT1, physicalChannelNumber);
            // The channel type is stored as a single byte through an explicit cast of the enum
            // value.
            var physTypeValue = new FENROBEXValue<byte>((byte)channelType, FENROBEXType.UINT1);
            configurationContianer.Add(physTypeConf, physTypeValue);

            var physDAChNumConf = new ChannelConfiguration(StandardConfigurationEnum.PhysicalChannelAssociatedDAChNumber, FENROBEXType.UINT1, physicalChannelNumber);
            var physDAChNumValue = new FENROBEXValue<byte>(0, FENROBEXType.UINT1);
            configurationContianer.Add(physDAChNumConf, physDAChNumValue);

            var physMutliFactorConf = new ChannelConfiguration(StandardConfigurationEnum.FolrmFactors_Multiplier, FENROBEXType.REAL4, physicalChannelNumber);
            // The multiplier is stored as a 4-byte float, matching the REAL4 type given in its
            // configuration key.
            var physMutliFactorValue = new FENROBEXValue<float>(multFactor, FENROBEXType.REAL4);
            configurationContianer.Add(physMutliFactorConf, physMutliFactorValue);

            var physOffSetFactorConf = new ChannelConfiguration(StandardConfigurationEnum.FolrmFactors_Offset, FENROBEXType.REAL4, physicalChannelNumber);
            var physoffsetLValue = new FENROBEXValue<float>(0.0F, FENROBEXType.REAL4);
            configurationContianer.Add(physOffSetFactorConf, physoffsetLValue);
        }

        #endregion
    }
}
