/*
 * Works out the units label for a measurement parameter. GetUnitsCode dispatches on the
 * parameter's runtime type. Channel and network-feeder parameters go through
 * GetUnitsFromGroupAndPhase and use the resulting UnitsEnum name. Custom parameters use the units
 * name from their details, or an empty string. GetUnitsFromGroupAndPhase maps each listed Group to
 * a unit, and for amplitude-type groups such as RMS or WAVE, it picks volts or amps from the phase
 * or channel type.
 */
using System;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Data.Measurements.Utils
{
    public static class UnitsUtility
    {
        /// <summary>
        /// channelType is read only for ChannelMeasurementParameter, where .Value requires it to be
        /// non-null. Feeder and custom parameters ignore it.
        /// </summary>
        public static string GetUnitsCode(MeasurementParameterBase parameter, ChannelTypeEnum? channelType)
        {
            string mPUnitsCode = string.Empty;
            if (parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter tmpV = parameter as ChannelMeasurementParameter;
                if (tmpV != null)
                {
                    // Channel parameters pass no phase, so the channel type decides the unit. For
                    // example, an RMS group on an ElectricalCurrent channel gives STD_AMP,
                    // returned as its enum name.
                    var unitsEnum = GetUnitsFromGroupAndPhase(tmpV.Group, tmpV.CalcultionBase, null,channelType.Value);

                    mPUnitsCode = unitsEnum.ToString();
                }
            }
            else if (parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter tmpV = parameter as NetworkFeederMeasurementParameter;
                if (tmpV != null)
                {
                    // Feeder parameters pass their phase and no channel type, so the phase alone
                    // picks volts or amps for amplitude groups.
                    var unitsEnum = GetUnitsFromGroupAndPhase(tmpV.Group, tmpV.CalcultionBase, tmpV.Phase);

                    mPUnitsCode = unitsEnum.ToString();
                }
            }
            else
            {
                // Any parameter that is neither a channel nor a feeder parameter must be a
                // CustomMeasurementParameter for the Details access to work. Its units name comes
                // from Details.Units rather than UnitsEnum, and a missing Details or Units yields
                // an empty string.
                CustomMeasurementParameter customParam = parameter as CustomMeasurementParameter;
                if (customParam.Details == null || customParam.Details.Units == null)
                {
                    return string.Empty;
                }
                return customParam.Details.Units.Name;
            }
            return mPUnitsCode;
            
        }
        /// <summary>
        /// calcBase is accepted but not read by the switch. The result depends on the group, and
        /// for amplitude groups the phase is checked before the channel type.
        /// </summary>
        public static UnitsEnum GetUnitsFromGroupAndPhase(Group groupEnum, CalculationBase calcBase, PhaseMeasurementEnum? phase = null,ChannelTypeEnum? channelType = null)
        {

            switch (groupEnum)
            {
                case Group.RMS:
                case Group.RMSFUND:
                case Group.RMSNONFUND:
                case Group.RMSRW:
                case Group.HRMS:
                case Group.HRMSINCYC:
                case Group.HRMSG:
                case Group.IHRMS:
                case Group.IHRMSG:
                case Group.IHRMSB:
                case Group.WAVE:
                case Group.WAVEREALTIME:
                case Group.PEAK:
                case Group.PEAKF:
                case Group.WAVEF:
                case Group.WAVEH:
                case Group.PEAKH:
                case Group.PHASORAMPANG:
                case Group.ZSEQ:
                case Group.NSEQ:
                case Group.PSEQ:
                case Group.TOTALRMS:
                case Group.TIF:
                case Group.WAVECYCSTAT:
                    // When both a phase and a channel type are given, the phase wins. Its
                    // PhaseTypeEnum is the one that AttributeHelper associates with that phase
                    // value.
                    if(phase != null)
                    {
                        PhaseTypeEnum phaseType = AttributeHelper.GetType<PhaseTypeEnum>(phase.Value);
                        switch (phaseType)
                        {
                            case PhaseTypeEnum.Voltage:
                                return UnitsEnum.STD_VOLT;
                            case PhaseTypeEnum.Current:
                                return UnitsEnum.STD_AMP;
                            // Phase types other than Voltage and Current give STD_UNKNOWN.
                            default:
                                return UnitsEnum.STD_UNKNOWN;
                        }
                      }
                    else if(channelType != null)
                    {
                        switch (channelType.Value)
                        {
                            case ChannelTypeEnum.ElectricalVoltage:
                                return UnitsEnum.STD_VOLT;
                            case ChannelTypeEnum.ElectricalCurrent:
                                return UnitsEnum.STD_AMP;
                            default:
                                return UnitsEnum.STD_UNKNOWN;
                        }
                    }
                    else
                    {
                        // With neither a phase nor a channel type, the amplitude groups have no
                        // known unit.
                        return UnitsEnum.STD_UNKNOWN;
                    }

                // IL is always amps and ignores both the phase and the channel type.
                case Group.IL:
                    return UnitsEnum.STD_AMP;

                case Group.THD:
                case Group.THDODD:
                case Group.THDEVEN:
                case Group.THDI:
                case Group.TOLERANCE:
                case Group.TDD:
                case Group.HDD:
                    return UnitsEnum.STD_PERCENT;

                // Angle groups, and also TEMPC, report STD_DEGREES.
                case Group.IHRMSA:
                case Group.IHRMSPA:
                case Group.HRMSANG:
                case Group.HRMSANGREV1:
                case Group.PHASORANG:
                case Group.TEMPC:
                case Group.IMPANG:
                case Group.ADMANG:
                    return UnitsEnum.STD_DEGREES;

                // Percent groups are split across two case blocks, and both return STD_PERCENT.
                case Group.IHRMSPER:
                case Group.HRMSPER:
                case Group.HRMSPERINCYC:
                case Group.HRMSPERG:
                case Group.UNBAL:
                case Group.ZUNBAL:
                case Group.UNBALIL:
                case Group.ZUNBALIL:
                    return UnitsEnum.STD_PERCENT;

                // FREQ and FREQBYPHASE have separate cases but both give STD_HERTZ.
                case Group.FREQ:
                    return UnitsEnum.STD_HERTZ;

                case Group.FREQBYPHASE:
                    return UnitsEnum.STD_HERTZ;

                // Dimensionless groups return STD_NONE, spread over several case blocks down to
                // CUSTOM.
                case Group.UNDERDEV:
                case Group.OVERDEV:
                    return UnitsEnum.STD_NONE;

                case Group.CRESTF:
                    return UnitsEnum.STD_NONE;

                case Group.KF:
                    return UnitsEnum.STD_NONE;

                case Group.PST:
                case Group.PLT:
                case Group.PINSTMAX:
                case Group.AI:
                case Group.AO:
                case Group.DI:
                case Group.DO:
                case Group.RELAY:
                    return UnitsEnum.STD_NONE;

                case Group.ACTPWR:
                case Group.ACTPWRF:
                case Group.ACTPWRH:
                case Group.DEMANDINACT:
                case Group.DEMANDOUTACT:
                case Group.PWRHRMSACT:
                    return UnitsEnum.STD_WATTS;

                case Group.REAPWR:
                case Group.REAPWRF:
                case Group.REAPWRH:
                case Group.DEMANDINREA:
                case Group.DEMANDOUTREA:
                case Group.PWRHRMSREACT:
                    return UnitsEnum.STD_VARS;

                case Group.APPPWR:
                case Group.APPPWRF:
                case Group.APPPWRH:
                case Group.DEMANDAPP:
                case Group.PWRHRMSAPP:
                    return UnitsEnum.STD_VA;

                // Power-factor groups, including the harmonic power angle and factor groups,
                // report STD_CAP_IND rather than a physical unit.
                case Group.PF:
                case Group.PFSOURCE:
                case Group.PFTRUE:
                case Group.PFTRUESOURCE:
                case Group.PFF:
                case Group.PFFSOURCE:
                case Group.PFH:
                case Group.PFHSOURCE:
                case Group.PWRHRMSANG:
                case Group.PWRHRMSPF:
                case Group.PWRHRMSPFSOURCE:
                    return UnitsEnum.STD_CAP_IND;

                // Energy groups are assigned to watt-hours, var-hours or VA-hours only by these
                // explicit case lists.
                case Group.ENERGYINACT:
                case Group.ENERGYOUTACT:
                case Group.ENERGYACTCOUNTER:
                case Group.ENERGYINACTCOUNTER:
                case Group.ENERGYOUTREACOUNTER:
                    return UnitsEnum.STD_WATTHOURS;

                case Group.ENERGYINREA:
                case Group.ENERGYOUTREA:
                case Group.ENERGYREACOUNTER:
                case Group.ENERGYINREACOUNTER:
                case Group.ENERGYOUTACTCOUNTER:
                    return UnitsEnum.STD_VARHOURS;

                case Group.ENERGYAPP:
                case Group.ENERGYAPPCOUNTER:
                    return UnitsEnum.STD_VAHOURS;

                // Impedance groups, including the amplitude-angle form, give ohms; the admittance
                // groups below give siemens.
                case Group.R:
                case Group.RH:
                case Group.RF:
                case Group.IMPAMP:
                case Group.IMPREAL:
                case Group.IMPIMG:
                case Group.IMPAMPANG:
                    return UnitsEnum.STD_OHMS;

                case Group.ADMAMP:
                case Group.ADMREAL:
                case Group.ADMIMG:
                case Group.ADMAMPANG:
                    return UnitsEnum.STD_SIEMENS;

                case Group.DF:
                    return UnitsEnum.STD_NONE;

                case Group.DIPULSECOUNT:
                    return UnitsEnum.STD_NONE;

                case Group.GETTIMES:
                    return UnitsEnum.STD_NONE;

                case Group.HRAWDATAREAL:
                case Group.HRAWDATAIMAGE:
                    return UnitsEnum.STD_NONE;

                case Group.CUSTOM:
                    return UnitsEnum.STD_NONE;

                // Any Group value not listed, including one newly added to the enum, throws. A new
                // group therefore needs a case here before GetUnitsCode is called for it.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
