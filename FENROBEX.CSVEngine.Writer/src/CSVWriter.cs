/*
 * Turns measurement records and event lists into separator-delimited text and appends it to the
 * one file path given at construction. WriteHeadersToFile writes the header row. WriteDataToFile
 * gathers the value series of each requested parameter per component and writes one row per time
 * stamp. WriteNewFileEventsLog writes an event table with its own header row. Every writer builds
 * its text in the shared _stringBuilder and passes it to WriteStringToFile to append, so the
 * header row lands first only if the caller writes it first, and the parameter lists, component
 * names and component IDs must share one order across calls.
 */
#region

using System;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Common.Values;
using System.IO;
using FENROBEX.Data.Events;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using System.Collections.Generic;
using FENROBEX.PQZxml;
using System.Linq;
using FENROBEX.Translator;
using System.Globalization;
using TelroLor;
using System.Text;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;

#endregion

namespace FENROBEX.CSVEngine.Writer
{
    /// <summary>
    /// Keeps the target path and separator for the life of the instance; every write appends to the
    /// same file, so repeated calls add rows after the ones already there instead of replacing
    /// them.
    /// </summary>
    public class CSVWriter
    {
        #region Fields

        /// <summary>
        /// Date and time format with no seconds (defined in the "M/d/yyyy HH:mm" format)
        /// </summary>
        private const string DATE_AND_TIME_FORMAT_NO_SECONDS_MONTH_FIRST = @"M/d/yyyy HH:mm";

        /// <summary>
        /// Date and time format with seconds (defined in the "M/d/yyyy HH:mm:ss.000" format)
        /// </summary>
        private const string DATE_AND_TIME_FORMAT_WITH_MILLISECONDS_MONTH_FIRST = @"M/d/yyyy HH:mm:ss.000";

        /// <summary>
        /// European format - Date and time format with no seconds (defined in the "d/M/yyyy HH:mm" format)
        /// </summary>
        private const string DATE_AND_TIME_FORMAT_NO_SECONDS_DAYS_FIRST = @"d/M/yyyy HH:mm";

        /// <summary>
        /// European format - Date and time format with seconds (defined in the "d/M/yyyy HH:mm:ss.000" format)
        /// </summary>
        private const string DATE_AND_TIME_FORMAT_WITH_MILLISECONDS_DAYS_FIRST = @"d/M/yyyy HH:mm:ss.000";

        /// <summary>
        /// The nominal frequency
        /// </summary>
        private const double DEFAULT_NOMINAL_FREQUENCY = 50.0;

        /// <summary>
        /// The default node virtual name
        /// </summary>
        private const string DEFAULT_NODE_VIRTUAL_NAME = "";

        /// <summary>
        /// Value status valid
        /// </summary>
        private const string VALID_STATUS = "1";

        /// <summary>
        /// Value status NOT valid
        /// </summary>
        private const string NOT_VALID_STATUS = "0";

        #endregion

        #region CTOR

        /// <summary>
        /// Stores the path and separator only; nothing is opened or checked here, so a bad path
        /// only shows up at the first write, and the file is created then if it does not exist.
        /// </summary>
        public CSVWriter(string filePath, string separator)
        {
            _filePath = filePath;
            _separator = separator;
        }

        /// <summary>
        /// StringBuilder for writing information to csv file
        /// </summary>
        private StringBuilder _stringBuilder;

        /// <summary>
        /// DataTimeFormat for event duration seconds part
        /// </summary>
        readonly string EVENT_DURATION_SECONDS_PART_FORMAT = @"\:ss\.ffffff";

        /// <summary>
        /// DataTimeFormat for event duration
        /// </summary>
        readonly string EVENT_DURATION_FORMAT = @"mm\:ss\.ffffff";

        /// <summary>
        /// Electrical Mapping information
        /// </summary>
        private SystemElectricalMappingByTime _electricalMapping;

        /// <summary>
        /// A dictionary of <see cref="PhaseMeasurementEnum"/> and it's corresponding channel number for THD calculation
        /// </summary>
        private Dictionary<PhaseMeasurementEnum, uint> _phaseToChannelNumber;
        #endregion

        /// <summary>
        /// Placed verbatim between cells in every row; it is set only by the constructor, so it
        /// stays fixed for the instance.
        /// </summary>
        public string _separator { get; private set; }
        /// <summary>
        /// Target of every append; a relative path resolves against the process's current directory
        /// at the time of each write.
        /// </summary>
        private string _filePath;

        #region public Methods
        /// <summary>
        /// Header row: the first cell is the translated "Date and Time", then one cell per
        /// parameter in list order. When writeStatus is set, each parameter cell is followed by a
        /// literal, untranslated "Status" cell, matching the status cells WriteNewFileData adds
        /// after each value. Any exception is caught and its message returned through logError
        /// instead of being thrown.
        /// </summary>
        public void WriteHeadersToFile(List<List<MeasurementParameterBase>> paramsToHeaders, List<string> compNames, out List<string> logError, bool writeStatus)
        {

            // Assigned before the try so the out parameter is set even when writing fails; an
            // empty list means success.
            logError = new List<string>(); // init error log
            try
            {
                this._stringBuilder = new StringBuilder();

                string headers = string.Empty;

                headers += TranslationManager.Instance.TranslateOrSetDefault("Common_Export_DateAndTime", "Date and Time");

                // The i-th parameter list belongs to the i-th component name, and later to the
                // i-th component ID in WriteDataToFile.
                for (int i = 0; i < paramsToHeaders.Count; i++)
                {
                    string compName = string.Empty;

                    // Names prefix the headers only when there is more than one component. With a
                    // single component compNames is never read and may be empty. Example:
                    // components "A" and "B" give cells like "A ..." and "B ...", while one
                    // component gives the bare parameter name.
                    if (paramsToHeaders.Count > 1)
                    {
                        // With more than one component, compNames needs at least as many entries
                        // as paramsToHeaders, otherwise this index throws and the error is only
                        // logged.
                        compName = compNames[i];
                    }

                    foreach (var param in paramsToHeaders[i])
                    {
                        // Each cell is preceded by the separator, so the row starts with the date
                        // cell and has no trailing separator.
                        headers += _separator;
                        headers += CreateParameterDisplayName(param, compName);
                        if (writeStatus)
                        {
                            headers += _separator;
                            headers += "Status";
                        }
                    }
                }

                // AppendLine adds a trailing newline that WriteStringToFile strips before
                // appending, so the file gets exactly one line break after the header row.
                this._stringBuilder.AppendLine(headers);
                this.WriteStringToFile(this._stringBuilder.ToString());
                // Cleared so the text of this call cannot be picked up by the next writer.
                this._stringBuilder = null;
            }
            catch (Exception exception)
            {
                // Only the message is kept; the exception type and stack are dropped and nothing
                // is rethrown.
                logError.Add(exception.Message);
            }
        }

        /// <summary>
        /// Finds every BaseDataRecord in the container and writes their values. compIDs and
        /// parametersHeaders are matched by index: the i-th ID selects the records that supply the
        /// i-th parameter list. gmtOffset shifts the time stamps unless ISO 8601 output is chosen.
        /// logError is non-empty only when the container holds no data record; later failures, such
        /// as a requested parameter missing from the records, come out as exceptions.
        /// </summary>
        public void WriteDataToFile(FENROBEXRecordsContainer PQZrecords,
                           List<List<MeasurementParameterBase>> parametersHeaders,
                           List<Guid> compIDs,
                           PQZTimeSpan gmtOffset, bool isUseISO8601, bool isUseUTC, out List<string> logError, EventsRecord eventsForFlagData = null, bool writeStatus = false)
        {
            // init error log
            logError = new List<string>();



            // check that PQZ container has at least one DataRecord. otherwise, we do not have anything to write
            List<BaseDataRecord> baseDataRecords = this.GetDataRecordsFromContainer(PQZrecords, out logError);

            // GetDataRecordsFromContainer returns null together with a one-entry log when no data
            // record exists, so returning here keeps that null list away from the writer.
            if (logError.Count > 0)
            {
                return;
            }

            // The private overload takes the offset before the component IDs, unlike this method's
            // signature.
            this.WriteDataToFile(baseDataRecords, parametersHeaders, gmtOffset, compIDs, writeStatus, isUseISO8601, isUseUTC);
        }

        /// <summary>
        /// Public entry for the event table; the header line is written even when there are no
        /// events.
        /// </summary>
        public void WriteNewFileEventsLog(List<SortedSet<EventBase>> eventsToWrite, List<string> compNames, PQZTimeSpan GMToffset, bool isUseISO8601, bool isUseUTC)
        {
            this.WriteNewFileEvents(eventsToWrite, compNames, GMToffset, isUseISO8601, isUseUTC);
        }

        #endregion


        /// <summary>
        /// Has no effect. No stream is held between writes, because every write opens, appends and
        /// closes the file inside File.AppendAllLines.
        /// </summary>
        public void DisposeStream()
        {
        }

        /// <summary>
        /// Set only by StopTask and never cleared, so once set every later data write on this
        /// instance returns early without writing rows. The header and event writers do not check
        /// it.
        /// </summary>
        private bool _stopTask;

        /// <summary>
        /// The row loop checks the flag once per time stamp. When it is set, the rows built so far
        /// are dropped, because the builder is written to the file only after the loop ends.
        /// </summary>
        public void StopTask()
        {
            this._stopTask = true;
        }

        #region private Methods

        #region init methods



        /// <summary>
        /// Get the configuration record from the PQZ container.
        /// </summary>
        /// <returns>The configuration record from the PQZ container. In case of error, a null is returned.</returns>
        private InstantConfigurationRecord GetConfigurationRecordFromContainer(FENROBEXRecordsContainer PQZrecords, out List<string> log)
        {
            // Only the first configuration record in container order is used; any later ones are
            // ignored.
            InstantConfigurationRecord configRecord = null;

            // search the configuration record
            foreach (var record in PQZrecords.GetRecords())
            {
                if (record is InstantConfigurationRecord)
                {
                    configRecord = (InstantConfigurationRecord)record;
                    break;
                }
            }

            // With no configuration record the method returns null and a log holding this message;
            // despite the helper's name, nothing is thrown.
            if (configRecord == null)
            {
                // write result file as failed.
                return this.ThrowExceptionWithLog("PQZ must contain at least one configuration record", out log);
            }

            // get all data needed from configuration record
            // get the version for verify that can read the file
            Version version = new Version(1, 1, 1, 1);

            // Reused as the out target for every lookup below.
            ConfigurationParameterAndValue paramAndValue;

            // Each lookup follows the same pattern: the stored value is used only if the key
            // exists and the value has the expected FENROBEXValue type; otherwise the default set
            // just before stays.
            if (configRecord.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PQZMODULEVERSION), out paramAndValue))
            {
                FENROBEXValue<string> value = paramAndValue.ConfigurationValue as FENROBEXValue<string>;

                if (value != null)
                {
                    // new Version throws on text that is not a version string, and this method
                    // does not catch it.
                    version = new Version(value.Value);
                }
            }

            string siteName = string.Empty;

            if (configRecord.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SITE_NAME), out paramAndValue))
            {
                FENROBEXValue<string> value = paramAndValue.ConfigurationValue as FENROBEXValue<string>;

                if (value != null)
                {
                    siteName = value.Value;
                }
            }

            // check site IDs
            Guid siteID = Guid.Empty;

            if (configRecord.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_GUID), out paramAndValue))
            {
                FENROBEXValue<string> value = paramAndValue.ConfigurationValue as FENROBEXValue<string>;

                if (value != null)
                {
                    // new Guid throws on text that is not a GUID, and this method does not catch
                    // it.
                    siteID = new Guid(value.Value);
                }
            }

            // get overall configuration (the time duration and the below electrical mapping are needed for this one)
            string instantConfigurationxml = null;
            if (configRecord.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONFIGURATION_XML), out paramAndValue))
            {
                FENROBEXValue<string> value = paramAndValue.ConfigurationValue as FENROBEXValue<string>;

                if (value != null)
                {
                    instantConfigurationxml = value.Value;
                }
            }

            // The configuration XML is read only when present; a missing or empty entry skips this
            // step without an error.
            if (!String.IsNullOrEmpty(instantConfigurationxml))
            {
                PQZxmlReader.ReadEvent(instantConfigurationxml);
            }

            // get start and end date from config record.
            // check if there is a gap

            PQZDateTime startDateTimeFromConfig = PQZDateTime.MaxValue;

            if (configRecord.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.RecorderFirstMeasurementTimeInPqzFile), out paramAndValue))
            {
                FENROBEXValue<PQZDateTime> value = paramAndValue.ConfigurationValue as FENROBEXValue<PQZDateTime>;

                if (value != null)
                {
                    startDateTimeFromConfig = value.Value;
                }
            }

            // Together with the MaxValue start default, this MinValue default makes the check
            // below fail whenever either time is missing. Both times must therefore be present,
            // with the end strictly later; equal times fail too.
            PQZDateTime endDateTimeFromConfig = PQZDateTime.MinValue;

            if (configRecord.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.RecorderLastMeasurementTimeInPqzFile), out paramAndValue))
            {
                FENROBEXValue<PQZDateTime> value = paramAndValue.ConfigurationValue as FENROBEXValue<PQZDateTime>;

                if (value != null)
                {
                    endDateTimeFromConfig = value.Value;
                }
            }

            // throw archive if start date after end date
            if (startDateTimeFromConfig >= endDateTimeFromConfig)
            {
                return this.ThrowExceptionWithLog("End time must be greater than start time", out log);
            }

            long archiveGap = 0;

            if (configRecord.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PQZCONFIG_GAP), out paramAndValue))
            {
                FENROBEXValue<long> value = paramAndValue.ConfigurationValue as FENROBEXValue<long>;

                if (value != null)
                {
                    archiveGap = value.Value; // Gap in seconds
                }
            }

            PQZTimeSpan gapSpan = new PQZTimeSpan(archiveGap);

            // get electricalMapping xml
            string electricalMappingXml = null;

            if (configRecord.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_SYSTEM_ELECTRICAL_MAP), out paramAndValue))
            {
                FENROBEXValue<string> value = paramAndValue.ConfigurationValue as FENROBEXValue<string>;

                if (value != null)
                {
                    electricalMappingXml = value.Value;
                }
            }

            // Unlike the other entries, the electrical mapping is required: without it the method
            // fails with a logged error.
            if (string.IsNullOrEmpty(electricalMappingXml))
            {
                return this.ThrowExceptionWithLog("electricalMapping cannot be null or empty", out log);
            }

            // Replaced on each successful call, and the phase dictionary is rebuilt from it right
            // after, so both always come from the same configuration.
            this._electricalMapping = XMLSystemElectricalMappingUtils.ReadElectricalMappingMessage(electricalMappingXml);
            // configuration fills. Lets build the dictionary for THD calculation.
            this.BuildPhaseToChannelNumberDictionary();
            // Created only on success; every failure path assigns the log through
            // ThrowExceptionWithLog instead, so the out parameter is set on all paths.
            log = new List<string>();

            return configRecord;
        }

        /// <summary>
        /// Creates a log that holds the given error.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="log">The log.</param>
        /// <returns>Always null.</returns>
        private InstantConfigurationRecord ThrowExceptionWithLog(string error, out List<string> log)
        {
            // A fresh list replaces whatever the caller's variable held, so the log contains only
            // this error.
            log = new List<string>();
            log.Add(error);

            return null;
        }




        #region private HELPER functions

        /// <summary>
        /// Builds the phase to channel number dictionary.
        /// </summary>
        private void BuildPhaseToChannelNumberDictionary()
        {
            // With no mapping the dictionary is left as it was, which is null before the first
            // successful configuration read.
            if (this._electricalMapping != null)
            {

                // Rebuilt from scratch on each call so phases from an earlier mapping do not
                // linger.
                this._phaseToChannelNumber = new Dictionary<PhaseMeasurementEnum, uint>();

                foreach (var key in this._electricalMapping.ChannelToPhaseMapping.Keys)
                {
                    int listcount = this._electricalMapping.ChannelToPhaseMapping[key].SortedList.Count;
                    if (listcount > 0)
                    {
                        // Only the last entry of each channel's sorted list counts, i.e. the phase
                        // that sorts last for that channel.
                        int index = listcount - 1;
                        PhaseAndTimes phaseTime = this._electricalMapping.ChannelToPhaseMapping[key].SortedList[index];
                        // When several channels end on the same phase, the first channel met in
                        // key enumeration order keeps it and later ones are skipped. Example: if
                        // channels 1 and 4 both end on one phase and 1 is enumerated first, that
                        // phase maps to channel 1.
                        if (!this._phaseToChannelNumber.ContainsKey(phaseTime.Phase))
                        {
                            this._phaseToChannelNumber.Add(phaseTime.Phase, key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects every BaseDataRecord, for all components, in container order. Returns null with
        /// a one-error log when none exist; otherwise returns the list and an empty log.
        /// </summary>
        private List<BaseDataRecord> GetDataRecordsFromContainer(FENROBEXRecordsContainer PQZrecords, out List<string> log)
        {
            List<BaseDataRecord> baseDataRecords = new List<BaseDataRecord>();

            // for each site check that there is a data record.
            foreach (var record in PQZrecords.GetRecords())
            {
                if (record is BaseDataRecord)
                {
                    baseDataRecords.Add((BaseDataRecord)record);
                }
            }

            // An empty result is an error because the data writer needs at least the first record
            // for its time stamps.
            if (baseDataRecords.Count == 0)
            {
                this.ThrowExceptionWithLog("PQZ must contain at least one data record", out log);

                return null;
            }

            log = new List<string>();

            return baseDataRecords;
        }



        #endregion

        /// <summary>
        /// Writes the values of the requested parameters of every component, row by time stamp.
        /// </summary>
        /// <param name="baseDataRecords">The data records.</param>
        /// <param name="parametersHeaders">The parameters to write, per component.</param>
        private void WriteDataToFile(List<BaseDataRecord> baseDataRecords, List<List<MeasurementParameterBase>> parametersHeaders, PQZTimeSpan gmtOffset, List<Guid> compIDs, bool writeStatus, bool isUseISO8601, bool isUseUTC)
        {
            // A null or empty list writes nothing and reports no error.
            if (baseDataRecords != null && baseDataRecords.Count > 0) //firstly check that baseDataRecords has data in it. 
            {
                // Every row's time comes from the first record's stamps. Value columns of all
                // records are matched to these by index, so the records are expected to share the
                // same stamps.
                var dateTimes = baseDataRecords.First().DataTimeStamps;
                var header = new List<List<Tuple<float, FENROBEX.Data.Common.Values.DataValueStatus>>>();
                // In the local format the offset is added to each stamp here. In ISO 8601 mode the
                // stamps stay unshifted, and WriteNewFileData only appends an hour suffix.
                if (!isUseISO8601)
                {
                    for (int i = 0; i < dateTimes.Count; i++)
                    {
                        // A stop request ends the method here, before any row is written.
                        if (this._stopTask)
                            return;
                        dateTimes[i] = dateTimes[i].Add(gmtOffset); // !!!!! This is done to ensure correctness of read data. 
                    }
                }

                // Columns are added component by component in compIDs order, and within a
                // component in parametersHeaders[i] order, which is the order WriteHeadersToFile
                // used for the header cells.
                for (int i = 0; i < compIDs.Count; i++)
                {

                    Guid compId = compIDs[i];

                    List<BaseDataRecord> recordsByCompId = new List<BaseDataRecord>();
                    // A component may have several records; all of them are merged into one
                    // dictionary below.
                    foreach (var rec in baseDataRecords)
                    {
                        if (rec.ObjectID.Value == compId)
                        {
                            recordsByCompId.Add(rec);
                        }
                    }

                    // A component with no matching record adds no columns at all.
                    if (recordsByCompId != null && recordsByCompId.Count > 0)
                    {
                        Dictionary<string, List<Tuple<float, DataValueStatus>>> dataAndConf = new Dictionary<string, List<Tuple<float, DataValueStatus>>>();
                        foreach (var rec in recordsByCompId)
                        {
                            // Later records overwrite earlier ones under the same parameter code,
                            // so when two records of a component hold the same parameter, the last
                            // one in container order supplies the column.
                            this.GetDataFromDataRec(rec.MeasurementContainer, ref dataAndConf);
                        }
                        foreach (var param in parametersHeaders[i])
                        {
                            var netFeedParam = param as NetworkFeederMeasurementParameter;
                            if (netFeedParam != null)
                            {
                                // Sets the caller's parameter object to network 0 before the
                                // lookup code is built; the change stays on the object after this
                                // call.
                                netFeedParam.NetworkNumber = 0;
                            }
                            // The indexer throws KeyNotFoundException if no record of the
                            // component holds the parameter, and neither this method nor the
                            // public caller catches it.
                            header.Add(dataAndConf[param.GetParameterCodeWithoutInterval()]);
                        }
                    }
                }
                // With no flag list, WriteNewFileData adds no flag column.
                List<int> flag = null;
                // The offset is passed as whole hours truncated toward zero: 5.5 hours gives 5 and
                // -3.5 gives -3, so the minutes of half-hour offsets are lost in the ISO suffix.
                this.WriteNewFileData(dateTimes, header, isUseISO8601, isUseUTC, writeStatus, (int)gmtOffset.TotalHours, flag);
            }
        }

        /// <summary>
        /// Collects the values of every parameter in the container, keyed by the parameter code without interval.
        /// </summary>
        /// <param name="parameterAndBase">The measurement container.</param>
        /// <param name="dataAndConf">The collected values.</param>
        private void GetDataFromDataRec(MeasurementParameterAndValuesContainer parameterAndBase, ref Dictionary<string, List<Tuple<float, DataValueStatus>>> dataAndConf)
        {
            string pfDisplayValue = null;
            List<BaseDataValue<float>> pfPoints = new List<BaseDataValue<float>>();
            List<BaseDataValue<float>> pfReferencePoints = new List<BaseDataValue<float>>();
            // Power factor points and their reference points are read once per container and
            // reused for every power factor parameter in it, each normalized by its own group and
            // quantity.
            PowerFactorParametersUtils.GetPFPoints(parameterAndBase, out pfPoints, out pfReferencePoints);

            foreach (var param in parameterAndBase.GetAllMeasurementsParameter())
            {
                string paramCode = param.GetParameterCodeWithoutInterval();
                List<Tuple<float, DataValueStatus>> values = new List<Tuple<float, DataValueStatus>>();
                // CUSTOM stays the group for any parameter that is not a
                // StandardMeasurementParameter, so such parameters are read through the type
                // GetTypeFromGroup gives for CUSTOM.
                Group group = Group.CUSTOM;

                StandardMeasurementParameter standardParam = param as StandardMeasurementParameter;
                if (standardParam != null)
                {
                    group = standardParam.Group;
                    if (IsGroupTypeUtil.IsPowerFactorParameter(group))
                    {
                        // pfReferencePoints is indexed with the same i, so it must be at least as
                        // long as pfPoints.
                        for (int i = 0; i < pfPoints.Count; i++)
                        {
                            BaseDataValue<float> normalizedPoint = PowerFactorParametersUtils.NormalizedCapIndPoint(pfPoints[i], group, standardParam.Quantity, pfReferencePoints[i]);
                            // Hole points keep their status but get NaN, which WriteNewFileData
                            // prints as "NaN" with the invariant culture.
                            if (normalizedPoint.Status != DataValueStatus.HOLE)
                            {
                                PowerFactorParametersUtils.GetPFDisplayValue(normalizedPoint, group, out pfDisplayValue);
                                values.Add(new Tuple<float, DataValueStatus>(normalizedPoint.Value, normalizedPoint.Status));
                            }
                            else
                            {
                                values.Add(new Tuple<float, DataValueStatus>(float.NaN, normalizedPoint.Status));
                            }
                        }

                        // Power factor parameters skip the generic reading below; their values
                        // come only from the normalized points.
                        dataAndConf[paramCode] = values;
                        continue;
                    }
                }

                // Groups stored as one-byte integers are read as bytes and widened to float; all
                // others are read as floats.
                if (MeasurementParameterFactory.GetTypeFromGroup(group) == FENROBEXType.INT1)
                {
                    foreach (BaseDataValue<byte> byteValue in parameterAndBase[param].GetBaseDataValue<byte>())
                    {
                        if (byteValue.Status != DataValueStatus.HOLE)
                        {
                            values.Add(new Tuple<float, DataValueStatus>(byteValue.Value, byteValue.Status));
                        }
                        else
                        {
                            values.Add(new Tuple<float, DataValueStatus>(float.NaN, DataValueStatus.HOLE));
                        }
                    }
                }
                else
                {
                    foreach (BaseDataValue<float> floatValue in parameterAndBase[param].GetBaseDataValue<float>())
                    {
                        if (floatValue.Status != DataValueStatus.HOLE)
                        {
                            values.Add(new Tuple<float, DataValueStatus>(floatValue.Value, floatValue.Status));
                        }
                        else
                        {
                            values.Add(new Tuple<float, DataValueStatus>(float.NaN, DataValueStatus.HOLE));
                        }
                    }
                }

                // The indexer replaces any list already stored under the code. Because the key has
                // no interval part, parameters that differ only by interval share one entry, and
                // the last one read wins.
                dataAndConf[paramCode] = values;
            }
        }

        /// <summary>
        /// Event table: one header row of ten translated column names, then one row per event of
        /// each component. eventsToWrite and compNames are matched by index, so eventsToWrite needs
        /// at least compNames.Count sets. PQ events fill every column. System events leave phases,
        /// value and deviation empty, and also leave end time and duration empty when the end is an
        /// unset sentinel.
        /// </summary>
        private void WriteNewFileEvents(List<SortedSet<EventBase>> eventsToWrite, List<string> compNames, PQZTimeSpan GMToffset, bool isUseISO8601, bool isUseUTC)
        {
            this._stringBuilder = new StringBuilder();
            string header = string.Empty;
            header += TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_COMP_NAME", "Component name");
            header += this._separator;
            header += TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_ID", "Event ID");
            header += this._separator;
            header += TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_NAME", "Name");
            header += this._separator;
            header += TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_PHASES", "Phases");
            header += this._separator;
            header += TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_SEVERITY", "Severity");
            header += this._separator;
            header += TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_STARTTIME", "Start time");
            header += this._separator;
            header += TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_ENDTIME", "End time");
            header += this._separator;
            header += TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_DURATION", "Duration");
            header += this._separator;
            header += TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_VALUE", "Value");
            header += this._separator;
            header += TranslationManager.Instance.TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_DEVIATION", "Value (% from ref.)");

            this._stringBuilder.AppendLine(header);

            // Format for the local-time cells; ISO 8601 output overrides it cell by cell below.
            string tmpDateTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.WithoutMilliSecondsMicroseconds, true);

            // With an empty eventsToWrite only the header is written and compNames is not read.
            if (eventsToWrite.Count > 0)
            {
                for (int i = 0; i < compNames.Count; i++)
                {
                    string compName = compNames[i];
                    // Each set is walked in its own sort order, so rows follow that order within a
                    // component.
                    foreach (var evntBase in eventsToWrite[i])
                    {
                        PQEvent pqEvent = evntBase as PQEvent;
                        string eventString = string.Empty;
                        string eventClass;
                        string eventStartTime, eventEndTime, duration;
                        PQZDateTime temp;
                        if (pqEvent != null)
                        {
                            eventString += compName;
                            eventString += this._separator;
                            eventString += pqEvent.SystemIndex.ToString(CultureInfo.InvariantCulture);
                            eventString += this._separator;
                            eventClass = EnumHelper.Description(pqEvent.Class);
                            // Events whose class value is 40000 show their own description instead
                            // of the class enum's description.
                            if ((int)pqEvent.Class == 40000)
                            {
                                eventClass = pqEvent.Description;
                            }
                            eventString += eventClass;
                            eventString += this._separator;

                            // The phases cell lists voltage phases, then current phases, joined by
                            // "|".
                            eventString += this.CreateStringFromListInt(pqEvent.VoltagePhases, pqEvent.CurrentPhases);
                            eventString += this._separator;
                            eventString += pqEvent.Severity.ToString(CultureInfo.InvariantCulture);
                            eventString += this._separator;
                            // The local-format string is always built first and then overwritten
                            // when ISO 8601 is selected.
                            temp = pqEvent.StartTime;
                            temp = temp.Add(GMToffset);
                            eventStartTime = temp.ToString(tmpDateTimeFormat, 0);
                            if (isUseISO8601)
                            {
                                temp = pqEvent.StartTime;
                                // For UTC output the stored time is written without the offset,
                                // and "Z" is appended.
                                eventStartTime = temp.DateTime.ToString("o");
                                if (isUseUTC)
                                {
                                    eventStartTime += "Z";
                                }
                                else
                                {
                                    temp = pqEvent.StartTime;
                                    temp = temp.Add(GMToffset);
                                    eventStartTime = temp.DateTime.ToString("o");
                                    // The suffix is the offset in whole hours, truncated toward
                                    // zero, with a sign and two digits: +2 hours gives "+02", -5.5
                                    // hours gives "-05", and a zero offset gives "Z".
                                    if (GMToffset.TotalHours > 0)
                                    {
                                        eventStartTime += "+" + ((int)Math.Abs(GMToffset.TotalHours)).ToString("D2");
                                    }
                                    else if (GMToffset.TotalHours < 0)
                                    {
                                        eventStartTime += "-" + ((int)Math.Abs(GMToffset.TotalHours)).ToString("D2");
                                    }
                                    else { eventStartTime += "Z"; }
                                }
                            }
                            eventString += eventStartTime;
                            eventString += this._separator;
                            temp = pqEvent.EndTime;
                            temp = temp.Add(GMToffset);
                            eventEndTime = temp.ToString(tmpDateTimeFormat, 0);
                            if (isUseISO8601)
                            {
                                temp = pqEvent.EndTime;
                                eventEndTime = temp.DateTime.ToString("o");
                                if (isUseUTC)
                                {
                                    eventEndTime += "Z";
                                }
                                else
                                {
                                    temp = pqEvent.EndTime;
                                    temp = temp.Add(GMToffset);
                                    eventEndTime = temp.DateTime.ToString("o");
                                    if (GMToffset.TotalHours > 0)
                                    {
                                        eventEndTime += "+" + ((int)Math.Abs(GMToffset.TotalHours)).ToString("D2");
                                    }
                                    else if (GMToffset.TotalHours < 0)
                                    {
                                        eventEndTime += "-" + ((int)Math.Abs(GMToffset.TotalHours)).ToString("D2");
                                    }
                                    else { eventEndTime += "Z"; }
                                }
                            }
                            eventString += eventEndTime;
                            eventString += this._separator;
                            // Durations above one hour are written as total whole minutes followed
                            // by ":ss.ffffff", since the mm field cannot go past 59; 1 h 30 min
                            // 15.5 s gives "90:15.500000". Shorter ones use "mm:ss.ffffff", so 12
                            // min 3.25 s gives "12:03.250000". Exactly one hour is not above one
                            // hour, and its minutes field wraps, giving "00:00.000000".
                            if (pqEvent.Duration > PQZTimeSpan.FromHours(1))
                            {
                                duration = (int)pqEvent.Duration.TotalMinutes + pqEvent.Duration.TimeSpanDateTimeFormat.ToString(this.EVENT_DURATION_SECONDS_PART_FORMAT);
                            }
                            else
                            {
                                duration = pqEvent.Duration.TimeSpanDateTimeFormat.ToString(this.EVENT_DURATION_FORMAT);
                            }
                            eventString += duration;
                            eventString += this._separator;
                            // Value and deviation use the invariant culture, so the decimal point
                            // does not depend on the machine's locale.
                            eventString += pqEvent.Value.ToString(CultureInfo.InvariantCulture);
                            eventString += this._separator;
                            eventString += pqEvent.Deviation.ToString(CultureInfo.InvariantCulture);

                        }
                        else
                        {
                            // An event that is neither a PQEvent nor a SystemEvent leaves
                            // eventString empty, and AppendLine below then writes a blank row for
                            // it.
                            SystemEvent sysEvent = evntBase as SystemEvent;
                            if (sysEvent != null)
                            {
                                eventString += compName;
                                eventString += this._separator;
                                eventString += sysEvent.SystemIndex.ToString(CultureInfo.InvariantCulture);
                                eventString += this._separator;

                                string eventTypeString = EnumHelper.Description(evntBase.Class);
                                eventString += eventTypeString;
                                eventString += this._separator;
                                // The second separator leaves the phases cell empty, so later
                                // cells stay in the same columns as PQ event rows.
                                eventString += this._separator; // place holder for phases
                                eventString += sysEvent.Severity.ToString(CultureInfo.InvariantCulture);
                                eventString += this._separator;
                                temp = sysEvent.StartTime;
                                temp = temp.Add(GMToffset);
                                eventStartTime = temp.ToString(tmpDateTimeFormat, 0);
                                if (isUseISO8601)
                                {
                                    temp = evntBase.StartTime;
                                    eventStartTime = temp.DateTime.ToString("o");
                                    if (isUseUTC)
                                    {
                                        eventStartTime += "Z";
                                    }
                                    else
                                    {
                                        temp = evntBase.StartTime;
                                        temp = temp.Add(GMToffset);
                                        eventStartTime = temp.DateTime.ToString("o");
                                        if (GMToffset.TotalHours > 0)
                                        {
                                            eventStartTime += "+" + ((int)Math.Abs(GMToffset.TotalHours)).ToString("D2");
                                        }
                                        else if (GMToffset.TotalHours < 0)
                                        {
                                            eventStartTime += "-" + ((int)Math.Abs(GMToffset.TotalHours)).ToString("D2");
                                        }
                                        else { eventStartTime += "Z"; }
                                    }
                                }
                                eventString += eventStartTime;
                                eventString += this._separator;
                                // MinValue and MaxValue mark an end time that is not set. In that
                                // case the end time and duration cells stay empty, but their
                                // separators are still written, which keeps the column count.
                                if (sysEvent.EndTime != PQZDateTime.MinValue && sysEvent.EndTime != PQZDateTime.MaxValue)
                                {
                                    temp = evntBase.EndTime;
                                    temp = temp.Add(GMToffset);
                                    eventEndTime = temp.ToString(tmpDateTimeFormat, 0);
                                    if (isUseISO8601)
                                    {
                                        temp = evntBase.EndTime;
                                        eventEndTime = temp.DateTime.ToString("o");
                                        if (isUseUTC)
                                        {
                                            eventEndTime += "Z";
                                        }
                                        else
                                        {
                                            temp = evntBase.EndTime;
                                            temp = temp.Add(GMToffset);
                                            eventEndTime = temp.DateTime.ToString("o");
                                            if (GMToffset.TotalHours > 0)
                                            {
                                                eventEndTime += "+" + ((int)Math.Abs(GMToffset.TotalHours)).ToString("D2");
                                            }
                                            else if (GMToffset.TotalHours < 0)
                                            {
                                                eventEndTime += "-" + ((int)Math.Abs(GMToffset.TotalHours)).ToString("D2");
                                            }
                                            else { eventEndTime += "Z"; }
                                        }
                                    }
                                    eventString += eventEndTime;
                                }
                                eventString += this._separator;
                                if (sysEvent.EndTime != PQZDateTime.MinValue && sysEvent.EndTime != PQZDateTime.MaxValue)
                                {
                                    if (evntBase.Duration > PQZTimeSpan.FromHours(1))
                                    {
                                        duration = (int)evntBase.Duration.TotalMinutes + evntBase.Duration.TimeSpanDateTimeFormat.ToString(this.EVENT_DURATION_SECONDS_PART_FORMAT);
                                    }
                                    else
                                    {
                                        duration = evntBase.Duration.TimeSpanDateTimeFormat.ToString(this.EVENT_DURATION_FORMAT);
                                    }
                                    eventString += duration;
                                }
                                eventString += this._separator; // place holder for value
                                eventString += this._separator; // place holder for %
                            }
                        }


                        this._stringBuilder.AppendLine(eventString);
                    }
                }
            }

            // Unlike the other writers, this one does not clear _stringBuilder after writing.
            this.WriteStringToFile(this._stringBuilder.ToString());
        }

        /// <summary>
        /// Writes one row per time stamp: the date cell, then for each column its value and an
        /// optional status cell, then an optional flag cell. data is column-major, so data[c][t] is
        /// column c at time stamp t.
        /// </summary>
        private void WriteNewFileData(List<PQZDateTime> TimeStamps, List<List<Tuple<float, FENROBEX.Data.Common.Values.DataValueStatus>>> data, bool isUseISO8601, bool isUseUTC, bool writeStatus, int hoursOffset, List<int> flag = null)
        {

            this._stringBuilder = new StringBuilder();

            // Used only when ISO 8601 is off.
            string DateTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.FullDateTime, false);

            for (int timeStampIndex = 0; timeStampIndex < TimeStamps.Count; timeStampIndex++)
            {
                // Returning here drops every row built so far, since nothing is written until
                // after the loop.
                if (this._stopTask)
                    return;
                string tempLine = string.Empty;
                string dateValue;
                if (isUseISO8601)
                {
                    // Stamps are not shifted in this method. In ISO mode without UTC the suffix
                    // comes from hoursOffset alone: 3 gives "+03", -4 gives "-04", and 0 gives
                    // "Z".
                    dateValue = TimeStamps[timeStampIndex].DateTime.ToString("o");
                    if (isUseUTC)
                    {
                        dateValue += "Z";
                    }
                    else
                    {
                        if (hoursOffset > 0)
                        {
                            dateValue += "+" + hoursOffset.ToString("D2");
                        }
                        else if (hoursOffset < 0)
                        {
                            dateValue += "-" + Math.Abs(hoursOffset).ToString("D2");
                        }
                        else
                        {
                            dateValue += "Z";
                        }
                    }
                }
                else
                {
                    dateValue = TimeStamps[timeStampIndex].ToString(DateTimeFormat, 0);
                }
                tempLine += dateValue;
                foreach (var dataColumn in data)
                {

                    tempLine += this._separator;
                    // A column shorter than the time stamp list gets only the separator for this
                    // row, and no status cell even when writeStatus is set.
                    if (dataColumn.Count > timeStampIndex)
                    {
                        // The invariant culture gives "." decimals, and NaN values from hole
                        // points print as "NaN".
                        tempLine += dataColumn[timeStampIndex].Item1.ToString(CultureInfo.InvariantCulture);
                        if (writeStatus)
                        {
                            string statusString = "";
                            // OK and downsampled values count as valid ("1"), holes and
                            // missed-data flags as not valid ("0"). Any other status leaves the
                            // status cell empty but still writes its separator.
                            switch (dataColumn[timeStampIndex].Item2)
                            {

                                case DataValueStatus.CurrentDataDownsampling:
                                case DataValueStatus.OK:
                                    statusString = VALID_STATUS;
                                    break;
                                case DataValueStatus.HOLE:
                                case DataValueStatus.FLAG_MISSED_DATA:
                                    statusString = NOT_VALID_STATUS;
                                    break;
                            }


                            tempLine += this._separator;
                            tempLine += statusString;
                        }
                    }
                }

                // When non-empty, flag must have an entry for every time stamp; a null or empty
                // list adds no column.
                if (flag != null && flag.Count > 0)
                {
                    tempLine += this._separator;
                    tempLine += flag[timeStampIndex].ToString(CultureInfo.InvariantCulture);
                }

                this._stringBuilder.AppendLine(tempLine);
            }

            this.WriteStringToFile(this._stringBuilder.ToString());
            this._stringBuilder = null;
        }

        #endregion

        /// <summary>
        /// Appends the text as one line. AppendAllLines adds its own line break after the text, so
        /// the last line break from AppendLine (Environment.NewLine) is cut off first to avoid a
        /// blank line. Text of four characters or fewer is not trimmed.
        /// </summary>
        private void WriteStringToFile(string input)
        {
            var data = new List<string>();

            // Remove file ending
            if (input.Length > 4)
                input = input.Remove(input.Length - Environment.NewLine.Length, Environment.NewLine.Length);

            data.Add(input);

            // File.AppendAllLines creates the file if it is missing, writes in UTF-8, and opens
            // and closes the file on every call.
            File.AppendAllLines(this._filePath, data);

        }

        /// <summary>
        /// Builds the phases cell from the enum descriptions of the voltage tags (GetPhasesAsTags
        /// called with true), then the current tags (called with false). A null argument is
        /// skipped, and with no tags at all the result is empty.
        /// </summary>
        private string CreateStringFromListInt(EventPhases voltages, EventPhases currrents)
        {
            string result = string.Empty;
            if (voltages != null)
            {
                foreach (var item in voltages.GetPhasesAsTags(true))
                {
                    result += EnumHelper.Description(item) + "|";
                }
            }
            if (currrents != null)
            {
                foreach (var item in currrents.GetPhasesAsTags(false))
                {
                    result += EnumHelper.Description(item) + "|";
                }
            }
            // Drops the single trailing "|" left by the loops, so "A|B|" becomes "A|B".
            if (!string.IsNullOrEmpty(result))
                result = result.Remove(result.Length - 1, 1);
            return result;
        }

        /// <summary>
        /// Header text by parameter kind. Channel parameters give the group, "Channel", the channel
        /// number and the quantity, then the harmonic. Network feeder parameters give the group,
        /// then optional phase, harmonic and quantity in that order. Custom parameters give the
        /// translated group, a comma and the quantity. Any other kind gives an empty name, which
        /// still gets the component prefix.
        /// </summary>
        private string CreateParameterDisplayName(MeasurementParameterBase parameter, string compName)
        {
            string result = "";
            if (parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter cmp = parameter as ChannelMeasurementParameter;
                result = EnumHelper.Description(cmp.Group) + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " " + cmp.ChannelNumber.ToString() + " " + EnumHelper.Description(cmp.Quantity);
                if (cmp.IsHarmonicParameter)
                {
                    result = result + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic") + " " + cmp.HarmonicNum.ToString();
                }
            }
            else if (parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter nfmp = parameter as NetworkFeederMeasurementParameter;
                result += EnumHelper.Description(nfmp.Group);
                if (nfmp.Phase != PhaseMeasurementEnum.None)
                {
                    result += " " + TranslationManager.Instance.TranslateOrSetDefault("Common_Phase", "Phase") + " " + EnumHelper.Description(nfmp.Phase);
                }
                if (nfmp.IsHarmonicParameter)
                {
                    result = result + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic") + " " + nfmp.HarmonicNum.ToString();
                }
                if (nfmp.Quantity != QuantityEnum.NONE)
                {
                    result += " " + EnumHelper.Description(nfmp.Quantity);
                }

            }
            else if (parameter is CustomMeasurementParameter)
            {
                CustomMeasurementParameter cmp = parameter as CustomMeasurementParameter;

                // The custom group string is both the translation key and the fallback, so an
                // untranslated group shows as stored.
                result += TranslationManager.Instance.TranslateOrSetDefault(cmp.Group, cmp.Group) + ", " + EnumHelper.Description(cmp.Quantity);
            }

            // Example: component "Main" with a channel parameter on channel 3 yields "Main <group>
            // Channel 3 <quantity>".
            if (!String.IsNullOrEmpty(compName))
            {
                result = compName + " " + result;
            }

            return result;
        }

        #endregion

    }
}
