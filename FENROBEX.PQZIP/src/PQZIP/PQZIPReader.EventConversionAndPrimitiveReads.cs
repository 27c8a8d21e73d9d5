/*
 * Converts records decoded from a PQZIP stream into the measurement and event objects used
 * elsewhere, and supplies the low-level reads the decoder relies on. Energy records become a
 * container of five single-value energy parameters. Server-side events are first mapped code by
 * code to an event class, then rebuilt as PQ or system events with phases, channels and
 * percentages attached, and stamped with the technology from the last info record. Read hands out
 * records one at a time from a buffer that is refilled from the next raw data record whenever it
 * empties, and Open must succeed on the file header before reading starts. The primitive reads
 * turn end-of-stream into InvalidPQZIPFormatException and reverse multi-byte values when the
 * stream is big-endian.
 */
using InfoRec = FENROBEX.PQZIP.Records.InfoRecord;
using EnergyEventRec = FENROBEX.PQZIP.Records.EnergyEventRecord;
using PQEvntRec = FENROBEX.PQZIP.Records.PQEventRecord;
using EventRec = FENROBEX.PQZIP.Records.EventRecord;
using NetworkFeederMeasurementParameter = FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
using FENROBEXType = FENROBEX.Data.Configurations.Enums.FENROBEXType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using FENROBEX.Data.BinaryAPI;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.PQZIP.Exceptions;
using FENROBEX.Compression;
using System.Runtime.CompilerServices;
using MPQS = FENROBEX.Data.Measurements;
using PQZipEnum = FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.PQZIP.Records;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.PQZIP
{
    public partial class PQZIPReader: BinaryReaderAPI
    {
        /// <summary>
        /// Builds one container entry per energy quantity in a fixed order: active import, active
        /// export, reactive import, reactive export and apparent total. Every entry uses the same
        /// parameter shape and differs only in Group. Each wraps exactly one REAL4 value from the
        /// record marked OK and is added with PQZStatus.OK, so consumers can tell the quantities
        /// apart only by Group.
        /// </summary>
        private static MeasurementParameterAndValuesContainer CreateEnergyParameters(EnergyEventRec energyRec)
        {
            MeasurementParameterAndValuesContainer measurementsAndValues = new MeasurementParameterAndValuesContainer();

            #region Kwh
            //Kwh SET NO MEASUREMENT PARAMETER -G_CONSUMED
            NetworkFeederMeasurementParameter kwhImportParameter = new NetworkFeederMeasurementParameter(0, 0, 1, PhaseMeasurementEnum.A0, Group.ENERGYINACT, new SyncInterval(IntervalSynchronized.IS5SEC), CalculationBase.L_NEUTRAL, QuantityEnum.Energy, AvgCalculationType.RMS);

            // Each parameter gets its own list because the container takes a list of values per
            // parameter; here the list holds the single reading from the record.
            List<BaseValue> measurementsValuesImport = new List<BaseValue>();
            // The float from the record is stored as-is with no scaling or sign handling; import
            // and export come from separate record fields rather than from the sign of one value.
            BaseValue kwhImportValue = new BaseDataValue<float>(energyRec.Kw_in, FENROBEXType.REAL4, DataValueStatus.OK);
            measurementsValuesImport.Add(kwhImportValue);

            // Adding with PQZStatus.OK marks the entry valid whatever the value is, so NaN or
            // negative readings pass through unchanged.
            measurementsAndValues.Add(kwhImportParameter, measurementsValuesImport, PQZStatus.OK);
            #endregion

            #region Kwh  NO MEASUREMENT PARAMETER, G_GENERATED
            //Kwh postive:G_GENERATED 
            NetworkFeederMeasurementParameter kwhExportParameter = new NetworkFeederMeasurementParameter(0, 0, 1, PhaseMeasurementEnum.A0, Group.ENERGYOUTACT, new SyncInterval(IntervalSynchronized.IS5SEC), CalculationBase.L_NEUTRAL, QuantityEnum.Energy, AvgCalculationType.RMS);

            List<BaseValue> measurementsValuesExport = new List<BaseValue>();
            BaseValue kwhExportValue = new BaseDataValue<float>(energyRec.Kw_out, FENROBEXType.REAL4, DataValueStatus.OK);
            measurementsValuesExport.Add(kwhExportValue);

            measurementsAndValues.Add(kwhExportParameter, measurementsValuesExport, PQZStatus.OK);
            #endregion

            #region K VARh
            //K VARh   NO MEASUREMENT PARAMETER , Q_CONSUMED
            NetworkFeederMeasurementParameter kVarImportParameter = new NetworkFeederMeasurementParameter(0, 0, 1, PhaseMeasurementEnum.A0, Group.ENERGYINREA, new SyncInterval(IntervalSynchronized.IS5SEC), CalculationBase.L_NEUTRAL, QuantityEnum.Energy, AvgCalculationType.RMS);

            List<BaseValue> measurementsValuesKVarImport = new List<BaseValue>();
            BaseValue kVarImportValue = new BaseDataValue<float>(energyRec.KVAr_in, FENROBEXType.REAL4, DataValueStatus.OK);
            measurementsValuesKVarImport.Add(kVarImportValue);

            measurementsAndValues.Add(kVarImportParameter, measurementsValuesKVarImport, PQZStatus.OK);
            #endregion

            #region K VARh  NO MEASUREMENT PARAMETER, Q_GENERATED
            //K VARh    negative:  Q_GENERATED
            NetworkFeederMeasurementParameter kVarExportParameter = new NetworkFeederMeasurementParameter(0, 0, 1, PhaseMeasurementEnum.A0, Group.ENERGYOUTREA, new SyncInterval(IntervalSynchronized.IS5SEC), CalculationBase.L_NEUTRAL, QuantityEnum.Energy, AvgCalculationType.RMS);

            List<BaseValue> measurementsValuesKVarExport = new List<BaseValue>();
            BaseValue kVarExportValue = new BaseDataValue<float>(energyRec.KVAr_out, FENROBEXType.REAL4, DataValueStatus.OK);
            measurementsValuesKVarExport.Add(kVarExportValue);

            measurementsAndValues.Add(kVarExportParameter, measurementsValuesKVarExport, PQZStatus.OK);
            #endregion

            #region K VAh
            //K VAh    KVA TOTAL
            NetworkFeederMeasurementParameter kVaTotalParameter = new NetworkFeederMeasurementParameter(0, 0, 1, PhaseMeasurementEnum.A0, Group.ENERGYAPP, new SyncInterval(IntervalSynchronized.IS5SEC), CalculationBase.L_NEUTRAL, QuantityEnum.Energy, AvgCalculationType.RMS);

            // The apparent energy entry uses import-style variable names, but it reads the
            // record's KVA field and is tagged ENERGYAPP, not an import group.
            List<BaseValue> measurementsValuesKVaImport = new List<BaseValue>();
            BaseValue kVaImportValue = new BaseDataValue<float>(energyRec.KVA, FENROBEXType.REAL4, DataValueStatus.OK);
            measurementsValuesKVaImport.Add(kVaImportValue);

            measurementsAndValues.Add(kVaTotalParameter, measurementsValuesKVaImport, PQZStatus.OK);
            #endregion

            // The returned container holds exactly five entries for any energy record.
            return measurementsAndValues;
        }

        /// <summary>
        /// Turns one server-side event into one or two client events. The list normally holds a
        /// single PQ or system event. For rapid voltage changes it holds the companion deviation
        /// event first and the main event second, so callers must not assume a single element.
        /// </summary>
        private List<FENROBEX.Data.Events.EventBase> ConvertPQZipEventBaseTOPQZEventBase(FENROBEX.Server.Common.Data.Event.EventBase eventBase)
        {
            List<FENROBEX.Data.Events.EventBase> eventsBaseacExists = new List<FENROBEX.Data.Events.EventBase>();

            FENROBEX.Data.Events.EventBase eventBaseResult = null;

            byte userTag;
            // userTag stays 0 unless the code is one of the user-defined codes, in which case it
            // carries their number, from 1 to 32, into the PQ event.
            FENROBEX.Data.Events.Enums.EventClass eventClass = ConvertEventCodeToClass(eventBase.Code, out userTag);

            // Start defaults to PQZDateTime.MinValue. The source time is taken only when it lies
            // strictly inside the PQZDateTime range, so a time equal to either bound or beyond it
            // leaves the default.
            TelroLor.PQZDateTime startTime = TelroLor.PQZDateTime.MinValue;
            if (eventBase.StartTime > TelroLor.PQZDateTime.MinValue.DateTime && eventBase.StartTime < TelroLor.PQZDateTime.MaxValue.DateTime)
            {
                startTime = new TelroLor.PQZDateTime(eventBase.StartTime);
            }

            // End defaults to MaxValue, so an out-of-range or unset end time yields an open-ended
            // event rather than a failed conversion. Example: an EndTime equal to
            // PQZDateTime.MaxValue.DateTime fails the strict comparison and stays MaxValue.
            TelroLor.PQZDateTime endTime = TelroLor.PQZDateTime.MaxValue;
            if (eventBase.EndTime > TelroLor.PQZDateTime.MinValue.DateTime && eventBase.EndTime < TelroLor.PQZDateTime.MaxValue.DateTime)
            {
                endTime = new TelroLor.PQZDateTime(eventBase.EndTime);
            }

            // The client event classes take severity as a byte, so the server value is cast
            // directly.
            byte sevirity = (byte)eventBase.Severity;
            int eventId = eventBase.ID;
            // Negative server IDs are stored as 0, so all events with a negative ID share that
            // value after conversion.
            if (eventId < 0)
                eventId = 0;

            // PQ events keep the duration recorded by the server. Every other event type becomes a
            // SystemEvent whose duration is derived from the clamped start and end times.
            if (eventBase is FENROBEX.Server.Common.Data.Event.PQEvent)
            {
                FENROBEX.Server.Common.Data.Event.PQEvent pqEvent = eventBase as FENROBEX.Server.Common.Data.Event.PQEvent;
                // The duration is rebuilt from the server TimeSpan's ticks through
                // FromDateTimeTicks rather than computed from start and end, so it stays correct
                // even when a time was clamped.
                TelroLor.PQZTimeSpan duration = PQZTimeSpan.FromDateTimeTicks(pqEvent.Duration.Ticks);// create a timespan obj

                int sUser = 0;// UserId is not available in this server

                EventPhases eventPhases;
                List<int> eventChannels;
                // Phases and channels depend on the event code and on the topology from the last
                // info record; see BuildEventPhasesAndChannels.
                BuildEventPhasesAndChannels(pqEvent, out eventPhases, out eventChannels);
                string measureName = string.Empty; // only required for Level1a and Level2a events in auto mode

                // Both sets hold only the All member of FENROBEXTree, so no narrower selection is
                // attached to converted events.
                HashSet<uint> evtMeS = new HashSet<uint>() { (uint)FENROBEXTree.All };
                HashSet<uint> evtTrT = new HashSet<uint>() { (uint)FENROBEXTree.All };

                // Deviation is converted to a percentage of nominal: for a swell it is added to
                // 100, and for every other class it is subtracted from 100. Example: a swell with
                // Deviation 12 gives 112, and a dip with Deviation 30 gives 70.
                float eventPercentage = pqEvent.Deviation;

                if (eventClass == FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_SWELL) //for over voltage, add event pertentage to 100, to show the right value. 
                    eventPercentage += 100;
                else
                    eventPercentage = 100 - eventPercentage;

                // The companion event is added to the list before the main event, so it comes
                // first in the result.
                if (eventClass == FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES)
                {
                    //Rapid voltage changes also get a companion event carrying the deviation, with the same start time, end time, duration, phases, channels and percentage.
                    FENROBEX.Data.Events.PQEvent eventBaseResult1 = new FENROBEX.Data.Events.PQEvent(startTime, endTime, duration, FENROBEX.Data.Events.Enums.EventClass.RapidVoltageChangesDeviationEvent, sevirity, userTag, sUser, pqEvent.Deviation, eventPercentage,
                        eventChannels, evtMeS, evtTrT, eventPhases, measureName, eventId, 0, new Guid(), "", "", "", FENROBEX.Data.Events.Enums.EventStatusEnum.Active);
                    // GeneratedBy is the technology of the last info record followed by the
                    // translated word for device, falling back to "Device" when no translation
                    // exists. It is set on the companion here because the assignment further down
                    // covers only the main event.
                    eventBaseResult1.GeneratedBy = _LastInfoRecord.Technology.ToString() + " " + FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_ConfigurationGroupEnum_Device", "Device");

                    eventsBaseacExists.Add(eventBaseResult1);
                }

                // The main PQ event carries pqEvent.Value as its value, whereas the companion
                // carries the raw Deviation; both share the converted percentage.
                eventBaseResult = new FENROBEX.Data.Events.PQEvent(startTime, endTime, duration, eventClass, sevirity, userTag, sUser, pqEvent.Value, eventPercentage,
                    eventChannels, evtMeS, evtTrT, eventPhases, measureName, eventId, 0, new Guid(), "", "", "", FENROBEX.Data.Events.Enums.EventStatusEnum.Active);

            }
            else
            {
                // Subtracting the clamped times means that an event with neither time in range
                // spans the whole MinValue to MaxValue interval.
                TelroLor.PQZTimeSpan duration = new PQZTimeSpan((endTime - startTime).TicksTelroLor); // create a timespan obj
                string eventName = string.Empty;

                // System events carry an empty name and null as the last argument, and no phases
                // or channels are attached.
                eventBaseResult = new FENROBEX.Data.Events.SystemEvent(startTime, endTime, duration, eventClass, sevirity, eventName, eventId, 0, new Guid(), "", "", "", FENROBEX.Data.Events.Enums.EventStatusEnum.Active, null);
            }

            // Both branches reach this line, so every main event is stamped with the same
            // GeneratedBy text as the companion.
            eventBaseResult.GeneratedBy = _LastInfoRecord.Technology.ToString() + " " + FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_ConfigurationGroupEnum_Device", "Device");

            eventsBaseacExists.Add(eventBaseResult);

            return eventsBaseacExists;
        }

        /// <summary>
        /// Maps a server event code to the client event class. Several codes share a class:
        /// power-up and startup give PowerUP, power-loss and user shutdown give PowerDown, and both
        /// firmware update codes give NotActivatedFileTransferEvent. The 32 user-defined codes all
        /// give UserDefinedEvent and are told apart only by userTag.
        /// </summary>
        private FENROBEX.Data.Events.Enums.EventClass ConvertEventCodeToClass(EventCode eventCode, out byte userTag)
        {
            // Reset first so that every path other than the user-defined cases returns a tag of 0,
            // including the fallback.
            userTag = 0;
            switch (eventCode)
            {
                case EventCode.G4K_LOGIN_VIA_TELNET:
                    return FENROBEX.Data.Events.Enums.EventClass.DEVICE_LOGIN_VIA_TELNET;

                case EventCode.G4K_IP_CHANGED:
                    return FENROBEX.Data.Events.Enums.EventClass.DEVICE_IP_CHANGED;

                case EventCode.G4K_POWER_UP:
                case EventCode.G4K_STARTUP:
                    return FENROBEX.Data.Events.Enums.EventClass.PowerUP;

                case EventCode.G4K_AUDIT_PQ_EVALUATION_CHANGE_STATE:
                    return FENROBEX.Data.Events.Enums.EventClass.DEVICE_AUDIT_PQ_EVALUATION_CHANGE_STATE;

                case EventCode.G4K_SNTP_SERVER_SWITCH_TO_MAIN:
                    return FENROBEX.Data.Events.Enums.EventClass.SNTPServerSwitchedToMain;
                case EventCode.G4K_TIME_SYNC:
                    return FENROBEX.Data.Events.Enums.EventClass.DEVICE_TIME_SYNC;

                case EventCode.G4K_SYS_143: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_SYS_143;

                case EventCode.G4K_SYS_146: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_SYS_146;

                case EventCode.G4K_START_SHUTDOWN_POWER_LOSS:
                case EventCode.G4K_START_SHUTDOWN_BY_USER:
                    return FENROBEX.Data.Events.Enums.EventClass.PowerDown;
                case EventCode.G4K_PQZIP_ENABLED: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_PQZIP_ENABLED;
                case EventCode.G4K_PQZIP_DISABLED: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_PQZIP_DISABLED;

                case EventCode.G4K_PQ_FREQ: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_FREQUENCY;
                case EventCode.G4K_PQ_VOLT_VARIATION: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_VARIATION;
                case EventCode.G4K_PQ_VOLT_DIP: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_DIP;
                case EventCode.G4K_PQ_VOLT_SHORT_INTERUPTION: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_SHORT_INTERRUPTION;
                case EventCode.G4K_PQ_OVER_VOLT: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_SWELL;
                case EventCode.G4K_PQ_VOLT_TRANSIENT: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_TRANSIENT_WAVEFORM;
                case EventCode.G4K_PQ_VOLT_UNBALANCE: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_UNBALANCE;
                case EventCode.G4K_PQ_VOLT_HARMONICS: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_HARMONICS;
                case EventCode.G4K_PQ_VOLT_INTER_HARMONICS: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_INTER_HARM;
                case EventCode.G4K_PQ_VOLT_FLICKERING: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_FLICKERING;
                case EventCode.G4K_PQ_VOLT_MAIN_SIGNALING: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_MAIN_SIGNALING;
                case EventCode.G4K_PQ_RAPID_VOLT_CHANGES: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES;
                case EventCode.G4K_PQ_VOLT_LONG_INTERUPTION: return FENROBEX.Data.Events.Enums.EventClass.EVENT_CLASSIFICATION_SHORT_INTERRUPTION;
                case EventCode.G4K_PQZIP_DROPPED_EVENTS: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_PQZIP_DROPPED_EVENTS;
                case EventCode.G4K_CONFIGURATION_CHANGED: return FENROBEX.Data.Events.Enums.EventClass.CONFIGURATION_CHANGED;
                case EventCode.G4K_PQZIP_CONFIGURATION_CHANGED: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_PQZIP_CONFIGURATION_CHANGED;
                case EventCode.G4K_ENERGY_RESET: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_ENERGY_RESET;
                case EventCode.G4K_PQ_260: return FENROBEX.Data.Events.Enums.EventClass.TrendPointEvent;
                case EventCode.G4K_FIRMWARE_UPDATE_START: return FENROBEX.Data.Events.Enums.EventClass.NotActivatedFileTransferEvent;
                case EventCode.G4K_FIRMWARE_UPDATE_SUCCEEDED: return FENROBEX.Data.Events.Enums.EventClass.NotActivatedFileTransferEvent;
                case EventCode.G4K_START_SHUTDOWN: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_START_SHUTDOWN;
                case EventCode.G4K_LOGIN_VIA_FTP: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_LOGIN_VIA_FTP;
                case EventCode.G4K_DROPPED_EVENTS: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_DROPPED_EVENTS;
                case EventCode.G4K_POWER_CONFIGURATION_CHANGED: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_POWER_CONFIGURATION_CHANGED;
                case EventCode.G4K_START_SHUTDOWN_SYSTEM_ERROR: return FENROBEX.Data.Events.Enums.EventClass.ShutdownSystemErrorEvent;
                // The tag equals the number in the code name. A new user-defined code needs both a
                // case and its own tag, or it falls through to SystemEventError with tag 0.
                case EventCode.G4K_PQ_USERDEFINED_1: userTag = 1; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_2: userTag = 2; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_3: userTag = 3; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_4: userTag = 4; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_5: userTag = 5; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_6: userTag = 6; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_7: userTag = 7; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_8: userTag = 8; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_9: userTag = 9; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_10: userTag = 10; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_11: userTag = 11; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_12: userTag = 12; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_13: userTag = 13; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_14: userTag = 14; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_15: userTag = 15; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_16: userTag = 16; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_17: userTag = 17; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_18: userTag = 18; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_19: userTag = 19; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_20: userTag = 20; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_21: userTag = 21; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_22: userTag = 22; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_23: userTag = 23; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_24: userTag = 24; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_25: userTag = 25; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_26: userTag = 26; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_27: userTag = 27; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_28: userTag = 28; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_29: userTag = 29; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_30: userTag = 30; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_31: userTag = 31; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;
                case EventCode.G4K_PQ_USERDEFINED_32: userTag = 32; return FENROBEX.Data.Events.Enums.EventClass.UserDefinedEvent;

                case EventCode.G4K_AUDIT_PQ_EVALUATION_START: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_AUDIT_PQ_EVALUATION_START;
                case EventCode.G4K_AUDIT_PQ_EVALUATION_STOP: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_AUDIT_PQ_EVALUATION_STOP;
                case EventCode.G4K_EMAIL_SENDING_FAIL: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_EMAIL_SENDING_FAIL;
                case EventCode.G4K_SYS_145: return FENROBEX.Data.Events.Enums.EventClass.DEVICE_SYS_145;
            }

            // Any code not matched above falls through to SystemEventError instead of throwing, so
            // unrecognised events still convert.
            return FENROBEX.Data.Events.Enums.EventClass.SystemEventError;
        }

        /// <summary>
        /// Collects the phases an event touched and the measurement channels that go with them.
        /// Phases are recorded whenever the event flags them. Channels are added only for the
        /// frequency code and for the voltage codes listed in the switch.
        /// </summary>
        private void BuildEventPhasesAndChannels(FENROBEX.Server.Common.Data.Event.PQEvent pqevent, out EventPhases eventPhases, out List<int> eventChannels)
        {

            // A HashSet keeps each phase once; channels go into a list in the order the checks
            // run.
            HashSet<EventsPhasesEnum> eventsPhasesEnumList = new HashSet<EventsPhasesEnum>();
            eventChannels = new List<int>();

            // addPhaseChannel controls only whether VRMS or VLL channels are added; phases are
            // added either way.
            bool addPhaseChannel = false;
            bool isFreqOnGridEvent = false;

            // The frequency code sets its own flag. Codes not listed here, such as the
            // user-defined ones, leave both flags false and so get phases but no channels.
            switch (pqevent.Code)
            {
                case EventCode.G4K_PQ_FREQ:
                    isFreqOnGridEvent = true;
                    break;
                case EventCode.G4K_PQ_VOLT_VARIATION:
                    addPhaseChannel = true;
                    break;
                case EventCode.G4K_PQ_VOLT_DIP:
                    addPhaseChannel = true;
                    break;
                case EventCode.G4K_PQ_VOLT_SHORT_INTERUPTION:
                    addPhaseChannel = true;
                    break;
                case EventCode.G4K_PQ_OVER_VOLT:
                    addPhaseChannel = true;
                    break;
                case EventCode.G4K_PQ_VOLT_TRANSIENT:
                    addPhaseChannel = true;
                    break;
                case EventCode.G4K_PQ_VOLT_UNBALANCE:
                    addPhaseChannel = true;
                    break;
                case EventCode.G4K_PQ_VOLT_HARMONICS:
                    addPhaseChannel = true;
                    break;
                case EventCode.G4K_PQ_VOLT_INTER_HARMONICS:
                    addPhaseChannel = true;
                    break;
                case EventCode.G4K_PQ_VOLT_FLICKERING:
                    addPhaseChannel = true;
                    break;
                case EventCode.G4K_PQ_VOLT_MAIN_SIGNALING:
                    addPhaseChannel = true;
                    break;
                case EventCode.G4K_PQ_RAPID_VOLT_CHANGES:
                    addPhaseChannel = true;
                    break;
                case EventCode.G4K_PQ_VOLT_LONG_INTERUPTION:
                    addPhaseChannel = true;
                    break;
                default:
                    addPhaseChannel = false;
                    break;
            }

            // A frequency event gets the grid frequency channel and phase before any voltage
            // phases. Because addPhaseChannel stays false for it, any phase flags it carries add
            // phases without channels. Example: a frequency event on Wye with IsPhaseI gives
            // channel FREQ_GRID and phases GND_FREQUENCY and PH1.
            if (isFreqOnGridEvent)
            {
                eventChannels.Add((int)ChannelNumbers.FREQ_GRID);
                eventsPhasesEnumList.Add(EventsPhasesEnum.GND_FREQUENCY);
            }

            // Line-to-neutral phases are considered only for single line-neutral and wye
            // topologies; other topologies skip this block whatever the phase flags say. Example:
            // a dip on Wye with IsPhaseI and IsPhaseII gives PH1 and PH2 with channels VRMS_I and
            // VRMS_II.
            if (LastInfoRecord.Topology == NetworkTopology.SingleLN || LastInfoRecord.Topology == NetworkTopology.Wye)
            {
                if (pqevent.IsPhaseI)
                {
                    eventsPhasesEnumList.Add(EventsPhasesEnum.PH1);
                    if (addPhaseChannel)
                        eventChannels.Add((int)ChannelNumbers.VRMS_I);
                }
                if (pqevent.IsPhaseII)
                {
                    eventsPhasesEnumList.Add(EventsPhasesEnum.PH2);
                    if (addPhaseChannel)
                        eventChannels.Add((int)ChannelNumbers.VRMS_II);
                }
                if (pqevent.IsPhaseIII)
                {
                    eventsPhasesEnumList.Add(EventsPhasesEnum.PH3);
                    if (addPhaseChannel)
                        eventChannels.Add((int)ChannelNumbers.VRMS_III);
                }
            }
            // Phase-to-phase flags are checked regardless of topology, and the same
            // IsPhaseI/II/III flags select PH12, PH23 and PH31. A Wye event that is also
            // phase-to-phase therefore gets both PH1 and PH12 with their channels.
            if (pqevent.IsPhaseToPhase)
            {
                if (pqevent.IsPhaseI)
                {
                    eventsPhasesEnumList.Add(EventsPhasesEnum.PH12);
                    if (addPhaseChannel)
                        eventChannels.Add((int)ChannelNumbers.VLL_PH_I);
                }
                if (pqevent.IsPhaseII)
                {
                    eventsPhasesEnumList.Add(EventsPhasesEnum.PH23);
                    if (addPhaseChannel)
                        eventChannels.Add((int)ChannelNumbers.VLL_PH_II);
                }
                if (pqevent.IsPhaseIII)
                {
                    eventsPhasesEnumList.Add(EventsPhasesEnum.PH31);
                    if (addPhaseChannel)
                        eventChannels.Add((int)ChannelNumbers.VLL_PH_III);
                }
            }
            // An event with no matching flags yields an EventPhases built from an empty set and an
            // empty channel list.
            eventPhases = new EventPhases(eventsPhasesEnumList);
        }

        /// <summary>
        /// Reads the file header and marks the reader open only if that succeeds. A header format
        /// error becomes a FaultyRecordException, while other exceptions from ReadFileHeader
        /// propagate unchanged and leave the flag unset.
        /// </summary>
        private void Open()
        {
            try
            {
                ReadFileHeader();
                _IsStreamReaderOpen = true;
            }
            catch (InvalidPQZIPFormatException)
            {
                throw new PQZIPStreamReaderException.FaultyRecordException("Invalid FileHeader format.");
            }
        }

        /// <summary>
        /// Returns the next decoded record, or null when none remain. One raw data record can yield
        /// several records, so they are buffered in _RecordBuffer and handed out through
        /// _CurrentBufferIndex; callers keep calling until null.
        /// </summary>
        private Record Read()
        {
            // if the buffer is empty, fill it from the next raw data record
            if (_RecordBuffer.Count == 0)
                ProcessRawDataRecord();

            // if still the buffer is empty and our read failed so no records are available
            if (_RecordBuffer.Count == 0)
                return null;

            // now the buffer is popolated so fine we can go ahead
            Record record = _RecordBuffer[_CurrentBufferIndex++];

            // if filled all the buffer reading return data and cleanup the buffer and the index pointer.
            if (_CurrentBufferIndex == _RecordBuffer.Count)
            {
                // Clearing and resetting together keep the rule that an empty buffer has index 0.
                // The next call then refills through ProcessRawDataRecord instead of indexing past
                // the end.
                _RecordBuffer.Clear();
                _CurrentBufferIndex = 0;
            }
            return record;
        }

        // PQZIP Read Methods used for avoid using the endian every time

        private byte ReadPQZIPbyte()
        {
            // A single byte needs no byte-order handling. End of stream is rethrown as
            // InvalidPQZIPFormatException, the same type that Open translates into a faulty-header
            // error.
            try
            {
                return this.ReadByte();
            }
            catch (EndOfStreamException exc)
            {
                throw new InvalidPQZIPFormatException("End of stream", exc);
            }
        }

        /// <summary>
        /// Reads two bytes and reverses them when _Endian is Big before converting them. Example:
        /// bytes 0x01 0x02 from a big-endian stream become 0x02 0x01, which BitConverter on a
        /// little-endian host reads as 0x0102, that is 258.
        /// </summary>
        private ushort ReadPQZIPushort()
        {
            try
            {
                byte[] bytes = new byte[2];
                bytes = this.ReadBytes(2);

                // reverse the bytes if its coming with MSB
                if (_Endian == PQZIPEnumerations.Endian.Big)
                    Array.Reverse(bytes);

                return BitConverter.ToUInt16(bytes, 0);
            }
            catch (EndOfStreamException exc)
            {
                // EndOfStreamException is wrapped so that every primitive read fails with the same
                // format exception type.
                throw new InvalidPQZIPFormatException("End of stream", exc);
            }
        }

        /// <summary>
        /// Same byte handling as ReadPQZIPushort over four bytes. Example: big-endian 0x00 0x00
        /// 0x01 0x00 is reversed to 0x00 0x01 0x00 0x00 and read on a little-endian host as 256.
        /// </summary>
        private uint ReadPQZIPuint()
        {
            try
            {
                byte[] bytes = new byte[4];
                bytes = this.ReadBytes(4);

                // reverse the bytes if its coming with MSB
                if (_Endian == PQZIPEnumerations.Endian.Big)
                    Array.Reverse(bytes);

                return BitConverter.ToUInt32(bytes, 0);
            }
            catch (EndOfStreamException exc)
            {
                throw new InvalidPQZIPFormatException("End of stream", exc);
            }
        }

        /// <summary>
        /// Signed variant of ReadPQZIPuint: the four bytes are reversed when big-endian and read as
        /// two's complement. Example: big-endian 0xFF 0xFF 0xFF 0xFE gives -2.
        /// </summary>
        private int ReadPQZIPint()
        {
            try
            {
                byte[] bytes = new byte[4];
                bytes = this.ReadBytes(4);

                // reverse the bytes if its coming with MSB
                if (_Endian == PQZIPEnumerations.Endian.Big)
                    Array.Reverse(bytes);

                return BitConverter.ToInt32(bytes, 0);
            }
            catch (EndOfStreamException exc)
            {
                throw new InvalidPQZIPFormatException("End of stream", exc);
            }
        }
    }
}
