/*
 * Builds an in-memory PQDIF record, made of container, data source, monitor and observation parts,
 * from a PQZ records container, either as an event summary or from the container's data records.
 * Both builders follow the same path: find the first configuration record, read the version,
 * component ID, task start and end times, nominal frequency and electrical-mapping XML from it,
 * fill the fixed header parts, then pass the work to an observation builder. The configuration
 * record, parsed electrical mapping and phase-to-channel table live in instance fields, so each
 * call replaces what an earlier call on the same engine left there. Validation failures return
 * null with a one-entry log.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQDif.Common;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Public;
using FENROBEX.PQZxml;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Protocols.PQDIF
{
    public partial class PQSPQDIFEngine
    {
        /// <summary>
        /// Builds an event-summary PQDIF record. A non-null eventBase gives one observation for
        /// that event; otherwise one overall observation starting at the task start carries the
        /// events, passing eventsToWrite and eventsToExport through unchanged. The result is null
        /// when a check fails.
        /// </summary>
        private PQDIFRecord CreatePQDIFRecordForEventSummaryFromPQEvent(Guid compID, string pqdifConfiguration, FENROBEXRecordsContainer PQZrecords, out List<string> log, EventBase eventBase = null,
            HashSet<EventBase> eventsToWrite = null, HashSet<EventClass> eventsToExport = null)
        {
            List<string> pqdifLog = new List<string>();

            // 1 : Find configuration and start / stop time
            InstantConfigurationRecord ConfigurationRecord = null;
            // Only the first configuration record is used; any later ones are ignored.
            foreach (FENROBEXRecordBase record in PQZrecords.GetRecords())
            {
                if (record is InstantConfigurationRecord)
                {
                    ConfigurationRecord = (InstantConfigurationRecord)record;
                    break;
                }
            }
            if (ConfigurationRecord == null)
            {
                return ThrowExceptionWithLog("PQZ must contain at least one configuration record", out log);
            }

            // Stored in the shared field so that GetTimeZoneID and GetComponentVersion calls
            // below, and later work on this engine, read this configuration.
            _configurationRecord = ConfigurationRecord;

            // Range of time to be exported, considering PQZDateTime.MaxValue and PQZDateTime.MinValue as invalid times
            var versionXml = new Version(1, 1, 1, 1);

            if (ConfigurationRecord.Configuration.TryGetValue(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SoftwareVersion), 
                    out var paramAndValue))
            {
                if (paramAndValue.ConfigurationValue is FENROBEXValue<string> timestampConfigValue)
                    versionXml = new Version(timestampConfigValue.Value);
            }

            // Written to the data source's OwnerDS field.
            string creatorApp = "FENROBEX Component - Sapphire";
            Guid id = Guid.Empty;

            // A ComponentID that is present but not in GUID format makes the Guid constructor
            // throw; it is not caught here.
            if (ConfigurationRecord.Configuration.TryGetValue(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ComponentID), 
                    out paramAndValue))
            {
                if (paramAndValue.ConfigurationValue is FENROBEXValue<string> idValue)
                    id = new Guid(idValue.Value);
            }

            // The start time defaults to MaxValue and the end time to MinValue, so a missing start
            // or end makes the start >= end check below fail and return null.
            PQZDateTime startTime = PQZDateTime.MaxValue;

            if (ConfigurationRecord.Configuration.TryGetValue(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TASK_START_TIME), 
                    out paramAndValue))
            {
                if (paramAndValue.ConfigurationValue is FENROBEXValue<PQZDateTime> startTimeValue)
                    startTime = startTimeValue.Value;
            }

            // The configured GMTOffsetInSec value is subtracted directly from the start time's
            // tick count; the same shift is applied to the end time further down.
            if (ConfigurationRecord.Configuration.TryGetValue(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GMTOffsetInSec), 
                    out paramAndValue))
            {
                if (paramAndValue.ConfigurationValue is FENROBEXValue<long> timezoneGMTvalue)
                    startTime = new PQZDateTime(startTime.TicksTelroLor - timezoneGMTvalue.Value);
            }

            PQZDateTime endTime = PQZDateTime.MinValue;

            if (ConfigurationRecord.Configuration.TryGetValue(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TASK_END_TIME), 
                    out paramAndValue))
            {
                if (paramAndValue.ConfigurationValue is FENROBEXValue<PQZDateTime> endTimeValue)
                    endTime = endTimeValue.Value;
            }

            if (ConfigurationRecord.Configuration.TryGetValue(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GMTOffsetInSec), 
                    out paramAndValue))
            {
                if (paramAndValue.ConfigurationValue is FENROBEXValue<long> timezoneGMTvalue)
                    endTime = new PQZDateTime(endTime.TicksTelroLor - timezoneGMTvalue.Value);
            }

            // Rejects empty and reversed ranges: a start and end that are equal return null with
            // the log message just as a reversed pair does.
            if (startTime >= endTime)
            {
                return ThrowExceptionWithLog("End time must be greater than start time", out log);
            }

            // The offset is zero, so every Add(offset) below leaves its time unchanged and all
            // times stay in UTC.
            var timeZoneGMT = 0L;
            var offset = new PQZTimeSpan(timeZoneGMT);

            // 2 : Find nominal frequency
            var nomFreq = DEFAULT_NOMINAL_FREQUENCY;

            // Falls back to DEFAULT_NOMINAL_FREQUENCY when VOLTAGE_NOM_FREQ is missing or not a
            // double.
            if (ConfigurationRecord.Configuration.TryGetConfigurationValue<double>(StandardConfigurationEnum.VOLTAGE_NOM_FREQ, out var nominalFrequency))
            {
                nomFreq = nominalFrequency;
            }            

            string elMapping = null;

            if (ConfigurationRecord.Configuration.TryGetValue(
                    StandardConfigurationMapping.Instance.GetParameterBase
                    (StandardConfigurationEnum.SystemElectricalMappingXML), 
                    out paramAndValue))
            {
                if (paramAndValue.ConfigurationValue is FENROBEXValue<string> timeConfigValue)
                    elMapping = timeConfigValue.Value;
            }

            // The mapping XML is required; without it no phase-to-channel table can be built.
            if (string.IsNullOrEmpty(elMapping))
            {
                return ThrowExceptionWithLog("electricalMapping cannot be null or empty", out log);
            }

            // Replaces the engine's electrical mapping with the one parsed from this
            // configuration.
            _electricalMapping = XMLSystemElectricalMappingUtils.ReadElectricalMappingMessage(elMapping);

            // This must run after _electricalMapping is set, because the table is derived from it.
            BuildPhaseToChannelNumberDictionary();

            // 3 : Look up all channels with data
            List<BaseDataRecord> baseDataRecords = new List<BaseDataRecord>();

            foreach (FENROBEXRecordBase record in PQZrecords.GetRecords())
            {
                if (record is BaseDataRecord)
                {
                    baseDataRecords.Add((BaseDataRecord)record);
                }
            }

            if (baseDataRecords.Count == 0)
            {
                ThrowExceptionWithLog("PQZ must contain at least one data record", out log);
            }

            // 4 : create pqdif container record
            PQDIFContainerRecord pqdifContainerRecord = new PQDIFContainerRecord();

            // The application, author and title all use the same constant.
            pqdifContainerRecord.Application = PQDIF_APPLICATION;
            pqdifContainerRecord.Author = PQDIF_APPLICATION;
            pqdifContainerRecord.Title = PQDIF_APPLICATION;
            // GetTaskNameFromConfigurations parses the pqdifConfiguration XML on each call and
            // returns null if no task name is present, so FileName, and NameDS below, may be null.
            pqdifContainerRecord.FileName = GetTaskNameFromConfigurations(pqdifConfiguration);
            pqdifContainerRecord.VersionInfo = versionXml;
            pqdifContainerRecord.Creation = DateTime.UtcNow;

            PQDIFMonitorRecord pqdifMonitorRecord = new PQDIFMonitorRecord();

            pqdifMonitorRecord.UseTransducer = false;
            pqdifMonitorRecord.UseCalibration = false;

            // Install and removal times are both set to the current UTC time.
            pqdifMonitorRecord.TimeRemoved = PQZDateTime.UtcNowTelroLor.Add(offset);
            pqdifMonitorRecord.TimeInstalled = PQZDateTime.UtcNowTelroLor.Add(offset);
            pqdifMonitorRecord.NominalFrequency = nomFreq;

            //  Create one channel setting as PQDIF does not like to start with empty channel settings
            PQDIFOneChannelSetting channelSetting = new PQDIFOneChannelSetting();
            // NaN trigger limits on the placeholder channel setting, which points at channel
            // definition index 0.
            channelSetting.ChannelDefnIdx = 0;
            channelSetting.TriggerHigh = double.NaN;
            channelSetting.TriggerLow = double.NaN;
            pqdifMonitorRecord.AddChannelSetting(channelSetting);

            // The data source is passed by ref to the observation builders, so they can add to it
            // while they fill observations.
            PQDIFDataSourceRecord pqdifDataSourceRecord = new PQDIFDataSourceRecord(null, null);

            pqdifDataSourceRecord.NameDS = GetTaskNameFromConfigurations(pqdifConfiguration);
            pqdifDataSourceRecord.SerialNumberDS = id.ToString();
            pqdifDataSourceRecord.DataSourceTypeID = DataSourceTypeID.MEASURE;
            // The time zone ID from the configuration goes into the location field; it is null
            // when TimeZoneId is absent.
            pqdifDataSourceRecord.LocationDS = GetTimeZoneID(_configurationRecord.Configuration);
            pqdifDataSourceRecord.EquipmentID = EquipmentTag.ID_EQUIP_PUBLIC_ATP;
            pqdifDataSourceRecord.OwnerDS = creatorApp;
            pqdifDataSourceRecord.Effective = DateTime.UtcNow;
            pqdifDataSourceRecord.VersionDS = GetComponentVersion(_configurationRecord.Configuration);

            List<PQDIFObservationRecord> pqdifObservationRecords = new List<PQDIFObservationRecord>();

            // find record title
            string recordTitle = GetRecordNameFromConfigurations(pqdifConfiguration);

            // A missing or empty RecordTitle falls back to the application constant.
            if (string.IsNullOrEmpty(recordTitle))
            {
                recordTitle = PQDIF_APPLICATION;
            }

            // Any exception raised while the observation is built is turned into a null result
            // with a log message, and no partial record is returned.
            try
            {
                // With a specific event, the observation's trigger and start times are the event's
                // start and its disturbance category comes from the event class.
                if (eventBase != null)
                {
                    var record = CreateObservationRecord(recordTitle, eventBase.StartTime, offset, eventBase);
                    InsertEventDataOIntoOneObservation(compID, offset, ConfigurationRecord, eventBase, ref pqdifDataSourceRecord, record);
                    pqdifObservationRecords.Add(record);
                }
                else
                {
                    // Add one overall observation record which contains trigger information
                    var record = CreateObservationRecord(recordTitle, startTime, offset, null);
                    // Without a specific event, the observation starts at the shifted task start
                    // time and has trigger method NONE.
                    InsertEventsDataOIntoOneObservation(compID, offset, ConfigurationRecord, ref pqdifDataSourceRecord, record, startTime, eventsToWrite, eventsToExport);
                    pqdifObservationRecords.Add(record);
                }
            }
            catch (Exception)
            {
                return ThrowExceptionWithLog("Cannot create observation for events", out log);
            }

            PQDIFRecord returnRecord = new PQDIFRecord(pqdifContainerRecord, pqdifDataSourceRecord, pqdifMonitorRecord, pqdifObservationRecords, true);
            // On success the log is the empty list created at the top; this method adds nothing to
            // it.
            log = pqdifLog;

            return returnRecord;
        }

        /// <summary>
        /// Builds a PQDIF record from the container's data records: one observation for each
        /// distinct data-record start time. An event, when given, marks the data source as
        /// instantaneous and sets the observations' category and trigger method. The result is null
        /// when a check fails.
        /// </summary>
        private PQDIFRecord CreatePQDIFRecordFromPQZRecordsContainer(Guid compID, string pqdifConfiguration, FENROBEXRecordsContainer PQZrecords, out List<string> log, EventBase eventBase = null)
        {
            List<string> pqdifLog = new List<string>();

            // 1 : Find configuration and start / stop time
            InstantConfigurationRecord ConfigurationRecord = null;
            // As in the event-summary builder, the first configuration record wins.
            foreach (FENROBEXRecordBase record in PQZrecords.GetRecords())
            {
                if (record is InstantConfigurationRecord)
                {
                    ConfigurationRecord = (InstantConfigurationRecord)record;
                    break;
                }
            }
            if (ConfigurationRecord == null)
            {
                return ThrowExceptionWithLog("PQZ must contain at least one configuration record", out log);
            }

            _configurationRecord = ConfigurationRecord;

            // Range of time to be exported, considering PQZDateTime.MaxValue and PQZDateTime.MinValue as invalid times
            var versionXml = new Version(1, 1, 1, 1);

            if (ConfigurationRecord.Configuration.TryGetValue(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SoftwareVersion), 
                    out var paramAndValue))
            {
                if (paramAndValue.ConfigurationValue is FENROBEXValue<string> timestampConfigValue)
                    versionXml = new Version(timestampConfigValue.Value);
            }

            string creatorApp = "FENROBEX Component - Sapphire";
            Guid id = Guid.Empty;

            if (ConfigurationRecord.Configuration.TryGetValue(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ComponentID), 
                    out paramAndValue))
            {
                if (paramAndValue.ConfigurationValue is FENROBEXValue<string> idValue)
                    id = new Guid(idValue.Value);
            }

            // Unlike the event-summary builder, start and end times are not shifted by
            // GMTOffsetInSec here; only their order is checked.
            PQZDateTime startTime = PQZDateTime.MaxValue;

            if (ConfigurationRecord.Configuration.TryGetValue(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TASK_START_TIME), 
                    out paramAndValue))
            {
                if (paramAndValue.ConfigurationValue is FENROBEXValue<PQZDateTime> startTimeValue)
                    startTime = startTimeValue.Value;
            }

            PQZDateTime endTime = PQZDateTime.MinValue;

            if (ConfigurationRecord.Configuration.TryGetValue(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TASK_END_TIME), 
                    out paramAndValue))
            {
                if (paramAndValue.ConfigurationValue is FENROBEXValue<PQZDateTime> endTimeValue)
                    endTime = endTimeValue.Value;
            }

            if (startTime >= endTime)
            {
                return ThrowExceptionWithLog("End time must be greater than start time", out log);
            }

            // A zero offset, so every time stays as read.
            var timeZoneGMT = 0L;
            var offset = new PQZTimeSpan(timeZoneGMT);

            // 2 : Find nominal frequency
            var nomFreq = DEFAULT_NOMINAL_FREQUENCY;

            if (ConfigurationRecord.Configuration.TryGetConfigurationValue<double>(StandardConfigurationEnum.VOLTAGE_NOM_FREQ, out var nominalFrequency))
            {
                nomFreq = nominalFrequency;
            }

            string elMapping = null;

            if (ConfigurationRecord.Configuration.TryGetValue(
                    StandardConfigurationMapping.Instance.GetParameterBase
                    (StandardConfigurationEnum.SystemElectricalMappingXML), 
                    out paramAndValue))
            {
                if (paramAndValue.ConfigurationValue is FENROBEXValue<string> timeConfigValue)
                    elMapping = timeConfigValue.Value;
            }

            if (string.IsNullOrEmpty(elMapping))
            {
                return ThrowExceptionWithLog("electricalMapping cannot be null or empty", out log);
            }

            _electricalMapping = XMLSystemElectricalMappingUtils.ReadElectricalMappingMessage(elMapping);

            // Rebuilds the phase-to-channel table from the mapping parsed just above.
            BuildPhaseToChannelNumberDictionary();

            // 3 : Look up all channels with data
            List<BaseDataRecord> baseDataRecords = new List<BaseDataRecord>();

            foreach (FENROBEXRecordBase record in PQZrecords.GetRecords())
            {
                if (record is BaseDataRecord)
                {
                    baseDataRecords.Add((BaseDataRecord)record);
                }
            }

            // A container with no data records returns null, because without them there is nothing
            // to place in observations.
            if (baseDataRecords.Count == 0)
            {
                return ThrowExceptionWithLog("PQZ must contain at least one data record", out log);
            }

            // 4 : create pqdif container record
            PQDIFContainerRecord pqdifContainerRecord = new PQDIFContainerRecord();

            pqdifContainerRecord.Application = PQDIF_APPLICATION;
            pqdifContainerRecord.Author = PQDIF_APPLICATION;
            pqdifContainerRecord.Title = PQDIF_APPLICATION;
            pqdifContainerRecord.FileName = GetTaskNameFromConfigurations(pqdifConfiguration);
            pqdifContainerRecord.VersionInfo = versionXml;
            pqdifContainerRecord.Creation = DateTime.UtcNow;

            PQDIFMonitorRecord pqdifMonitorRecord = new PQDIFMonitorRecord();

            pqdifMonitorRecord.UseTransducer = false;
            pqdifMonitorRecord.UseCalibration = false;

            pqdifMonitorRecord.TimeRemoved = PQZDateTime.UtcNowTelroLor.Add(offset);
            pqdifMonitorRecord.TimeInstalled = PQZDateTime.UtcNowTelroLor.Add(offset);
            pqdifMonitorRecord.NominalFrequency = nomFreq;

            //  Create one channel setting as PQDIF does not like to start with empty channel settings
            PQDIFOneChannelSetting channelSetting = new PQDIFOneChannelSetting();
            channelSetting.ChannelDefnIdx = 0;
            channelSetting.TriggerHigh = double.NaN;
            channelSetting.TriggerLow = double.NaN;
            pqdifMonitorRecord.AddChannelSetting(channelSetting);

            PQDIFDataSourceRecord pqdifDataSourceRecord = new PQDIFDataSourceRecord(null, null);

            pqdifDataSourceRecord.NameDS = GetTaskNameFromConfigurations(pqdifConfiguration);
            pqdifDataSourceRecord.SerialNumberDS = id.ToString();

            // The data source type depends only on whether an event was passed.
            if (eventBase != null)
            {
                pqdifDataSourceRecord.DataSourceTypeID = DataSourceTypeID.INSTANTANEOUS;
            }
            else
            {
                pqdifDataSourceRecord.DataSourceTypeID = DataSourceTypeID.MEASURE;
            }

            // Fixed location and time zone strings, not taken from the configuration as in the
            // event-summary builder.
            pqdifDataSourceRecord.LocationDS = "Location";
            pqdifDataSourceRecord.TimeZoneDS = "UTC";
            pqdifDataSourceRecord.EquipmentID = EquipmentTag.ID_EQUIP_PUBLIC_ATP;
            pqdifDataSourceRecord.OwnerDS = creatorApp;
            pqdifDataSourceRecord.Effective = DateTime.UtcNow;
            pqdifDataSourceRecord.VersionDS = GetComponentVersion(_configurationRecord.Configuration);

            List<PQDIFObservationRecord> pqdifObservationRecords = new List<PQDIFObservationRecord>();

            // find record title
            string recordTitle = GetRecordNameFromConfigurations(pqdifConfiguration);

            if (string.IsNullOrEmpty(recordTitle))
            {
                recordTitle = PQDIF_APPLICATION;
            }

            // Iterate through all data records
            InsertDataIntoDatasourceAndObservations(compID, recordTitle, offset, baseDataRecords, ConfigurationRecord, eventBase, ref pqdifDataSourceRecord, ref pqdifObservationRecords);

            PQDIFRecord returnRecord = new PQDIFRecord(pqdifContainerRecord, pqdifDataSourceRecord, pqdifMonitorRecord, pqdifObservationRecords, true);
            log = pqdifLog;

            return returnRecord;
        }

        /// <summary>
        /// Returns the configured TimeZoneId string, or null when it is absent or not a string.
        /// </summary>
        private string GetTimeZoneID(ConfigurationParameterAndValueContainer configuration)
        {
            if (configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.TimeZoneId, out var timeZoneID))
            {
                return timeZoneID;
            }

            // not found return null
            return null;
        }

        private string GetComponentVersion(ConfigurationParameterAndValueContainer configuration)
        {
            if (configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_COMPONENT_VERSION, out var ver))
            {
                return ver;
            }

            // not found: empty, the data source record's default (the writer can't write a null text)
            return string.Empty;
        }


        /// <summary>
        /// Parses pqdifConfiguration as PQZ configuration XML and returns its STD_TASK_NAME, or
        /// null. The XML is read again on every call, and nothing is cached.
        /// </summary>
        private string GetTaskNameFromConfigurations(string pqdifConfiguration)
        {
            if (PQZxmlReader.ReadConfigurationAndValueContainer(pqdifConfiguration).TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_NAME, out var ver))
            {
                return ver;
            }

            // not found return null
            return null;
        }

        /// <summary>
        /// Same pattern as GetTaskNameFromConfigurations, but it reads RecordTitle and returns null
        /// when that is absent.
        /// </summary>
        private string GetRecordNameFromConfigurations(string pqdifConfiguration)
        {
            if (PQZxmlReader.ReadConfigurationAndValueContainer(pqdifConfiguration).TryGetConfigurationValue<string>(StandardConfigurationEnum.RecordTitle, out var ver))
            {
                return ver;
            }

            // not found return null
            return null;
        }

        /// <summary>
        /// Does not throw: it sets log to a new list holding only the error and returns null, so
        /// that a caller writing "return ThrowExceptionWithLog(...)" ends with a null record and
        /// the message.
        /// </summary>
        private PQDIFRecord ThrowExceptionWithLog(string error, out List<string> log)
        {
            log = new List<string>();
            log.Add(error);
            return null;
        }

        /// <summary>
        /// Fills _phaseToChannelNumber with phase to channel number, using the last entry in each
        /// channel's sorted phase list. When _electricalMapping is null the table is neither
        /// created nor cleared, so any earlier table stays.
        /// </summary>
        private void BuildPhaseToChannelNumberDictionary()
        {
            if (_electricalMapping != null)
            {
                _phaseToChannelNumber = new Dictionary<PhaseMeasurementEnum, uint>();

                foreach (uint channelNumber in _electricalMapping.ChannelToPhaseMapping.Keys)
                {
                    // Channels with an empty phase list are skipped and add no entry.
                    if (_electricalMapping.ChannelToPhaseMapping[channelNumber].SortedList.Count > 0)
                    {
                        int NumPhases = _electricalMapping.ChannelToPhaseMapping[channelNumber].SortedList.Count;
                        // The last sorted entry is the one that counts, so a channel whose list
                        // holds phases A and then B is recorded under B only.
                        PhaseAndTimes PA = _electricalMapping.ChannelToPhaseMapping[channelNumber].SortedList[NumPhases - 1];

                        // The first channel enumerated for a phase keeps it: if channels 1 and 4
                        // both end on phase A and 1 comes first, A maps to 1 and channel 4 is
                        // dropped.
                        if (!_phaseToChannelNumber.ContainsKey(PA.Phase))
                        {
                            _phaseToChannelNumber.Add(PA.Phase, channelNumber);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates an empty observation with the title and time fields set. Each time is shifted by
        /// UTCTimeOffset, and the creation time is the current UTC time.
        /// </summary>
        private PQDIFObservationRecord CreateObservationRecord(string recordTitle, PQZDateTime startTime, PQZTimeSpan UTCTimeOffset, EventBase eventBase)
        {
            PQDIFObservationRecord record = new PQDIFObservationRecord();

            record.TriggerMethod = TriggerMethodID.ID_TRIGGER_METH_NONE;

            record.ObservationName = recordTitle;

            // With an event, the trigger time is the given start; without one, it is the moment of
            // creation.
            if (eventBase != null)
            {
                record.TimeTriggered = startTime.Add(UTCTimeOffset);
            }
            else
            {
                record.TimeTriggered = PQZDateTime.UtcNowTelroLor.Add(UTCTimeOffset);
            }
            // The start time is always the given start, whether or not an event is present.
            record.TimeStart = startTime.Add(UTCTimeOffset);
            record.TimeCreate = PQZDateTime.UtcNowTelroLor.Add(UTCTimeOffset);

            if (eventBase != null)
            {
                // Only event observations get a disturbance category and trigger method CHANNEL;
                // the others keep trigger method NONE and the record's default category.
                record.DisturbanceCategoryID = GetDisturbanceCategoryFromEventCode(eventBase.Class, eventBase.Duration);
                record.TriggerMethod = TriggerMethodID.ID_TRIGGER_METH_CHANNEL;
            }

            return record;
        }

        private static TelroLor.PQZDateTime SetDebugTime(PQZDateTime dt)
        {
            if (dt != PQZDateTime.MinValue)
                return dt.AddYears(-15);
            else
                return dt;
        }

        /// <summary>
        /// Maps an event class to an IEEE 1159 disturbance category tag. Only Interruption looks at
        /// the duration, and any class not listed gives NONE.
        /// </summary>
        private DisturbanceCategoryTag GetDisturbanceCategoryFromEventCode(EventClass eventCode, PQZTimeSpan eventDuration)
        {
            switch (eventCode)
            {
                case EventClass.Sag:
                    return DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_INSTANT_SAG;
                case EventClass.Swell:
                    return DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_INSTANT_SWELL;
                case EventClass.Interruption:
                    // The split is at 60 seconds, strictly: a 2.5 s interruption gives
                    // SHORTDUR_INSTANT, while one of exactly 60 s gives LONGDUR_INTERRUPT.
                    if (eventDuration.TotalSeconds < 60)
                    {
                        return DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR_INSTANT;
                    }
                    else
                    {
                        return DisturbanceCategoryTag.ID_DISTURB_1159_LONGDUR_INTERRUPT;
                    }
                case EventClass.EVENT_CLASSIFICATION_HARMONICS:
                    return DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT;
                case EventClass.CurrentUnbalance:
                    return DisturbanceCategoryTag.ID_DISTURB_1159_IMBALANCE;
                case EventClass.HarmonicsHF:
                    return DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT_HARMONIC;
                case EventClass.VoltageFluctuation:
                    return DisturbanceCategoryTag.ID_DISTURB_1159_VOLTAGEFLUCTUATION;
                case EventClass.EVENT_CLASSIFICATION_TRANSIENT_WAVEFORM:
                    return DisturbanceCategoryTag.ID_DISTURB_1159_TRANSIENT;
                case EventClass.EVENT_CLASSIFICATION_INTER_HARM:
                    return DisturbanceCategoryTag.ID_DISTURB_1159_WAVEDISTORT_INTERHARMONIC;
                case EventClass.ShortDurationVariation:
                    return DisturbanceCategoryTag.ID_DISTURB_1159_SHORTDUR;
                default:
                    return DisturbanceCategoryTag.ID_DISTURB_1159_NONE;
            }
        }

        /// <summary>
        /// Groups the data records by the exact tick count of their start times and fills one
        /// observation per group. The shared data source record is passed on each time, so every
        /// record can add to it. Records starting at T1, T1 and T2 give two observations, the first
        /// holding data from both T1 records.
        /// </summary>
        private void InsertDataIntoDatasourceAndObservations(Guid compID, string recordTitle, PQZTimeSpan UTCTimeOffset, List<BaseDataRecord> dataRecords, InstantConfigurationRecord confRec, EventBase eventBase, ref PQDIFDataSourceRecord DatasourceRecord,
                                                ref List<PQDIFObservationRecord> ObservationRecord)
        {
            // One observation is generated for each distinct data record start time
            Dictionary<Int64, PQDIFObservationRecord> RecordByTime = new Dictionary<Int64, PQDIFObservationRecord>();

            foreach (BaseDataRecord ADataRecord in dataRecords)
            {
                // The grouping key is the raw tick count, so start times that differ by even one
                // tick get separate observations.
                if (!RecordByTime.ContainsKey(ADataRecord.StartTime.TicksTelroLor))
                {
                    PQDIFObservationRecord AObservation = CreateObservationRecord(recordTitle, ADataRecord.StartTime, UTCTimeOffset, eventBase);
                    InsertDataOIntoOneObservation(compID, UTCTimeOffset, ADataRecord, confRec, eventBase, ref DatasourceRecord, AObservation);
                    RecordByTime.Add(ADataRecord.StartTime.TicksTelroLor, AObservation); // New Observation Record for channel
                }
                else
                {
                    InsertDataOIntoOneObservation(compID, UTCTimeOffset, ADataRecord, confRec, eventBase, ref DatasourceRecord, RecordByTime[ADataRecord.StartTime.TicksTelroLor]);
                }
            }

            // Adds the grouped observations to the caller's list after any it already holds.
            foreach (Int64 RecordTime in RecordByTime.Keys)
            {
                ObservationRecord.Add(RecordByTime[RecordTime]);
            }
        }
    }
}
