/*
 * Exports stored measurement data for a time range into the PQZIP format, writing either to a
 * caller's stream or to a file in a given folder. The file overload builds a name from the range,
 * writes to a temporary extension and renames the file once export succeeds. The core Export
 * overload checks the range and maps the caller's time option. It then builds one request per
 * requested event kind and fetches those records through the node DAL. Binaries come through
 * GetBinaries, which converts each stored record into a PQZIP DataRecord. Binaries are written
 * first, then every event kind, all through one shared stream writer that is closed at the end.
 */
using System;
using System.Collections.Generic;
using FENROBEX.PQZIP;
using FENROBEX.DAL;
using FENROBEX.DAL.Request;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using System.IO;
using FENROBEX.PQZIP.Records;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Node.DAL;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.FromStorage;
using FENROBEX.Node.Common.Data.FromStorage;
using EventType = FENROBEX.Server.Common.Data.Event.EventType;

namespace FENROBEX.PQZIPExporter
{
    /// <summary>
    /// One instance holds a single writer field that each Export call replaces, so two exports
    /// running at once on the same instance would share it.
    /// </summary>
    public class PQZIPExporter
    {
        #region const consts

            public const string FILE_HEADER_CLOSING_STRING = "Dorrator PQZIP File";
        
        #endregion

        #region Member variables

            /// <summary>
            /// Every data fetch in this class goes through this DAL: events, energy, flickering,
            /// temperature, compliance and the binary package.
            /// </summary>
            FENROBEX.Node.DAL.INodeDAL _NodeDal;
            private SolsaVelLog _Logger;
            private const string PQZIP_FILE_EXTENSION = ".PQZip";
            /// <summary>
            /// Name given to the output while it is being written; the file overload renames it to
            /// PQZIP_FILE_EXTENSION only when export succeeds.
            /// </summary>
            private const string PQZIP_SEMI_FILE_EXTENSION = ".PQZip_";
            /// <summary>
            /// Starts every file name built by the file overload, followed by the start and end
            /// strings.
            /// </summary>
            private const string PQZIP_FILE_PREFIX = "BINARY_DATA_";

            /// <summary>
            /// Set at the start of each core Export call and closed in its finally block; the
            /// private write helpers use whichever writer is current.
            /// </summary>
            PQZIPStreamWriter _PQZIPWriter;

            /// <summary>
            /// Read by GetBinaries when it builds the binary request, so it must be set before
            /// Export is called.
            /// </summary>
            bool _IncludeDigitalIO;

            /// <summary>
            /// Holds the number of binary records fetched by the last export that got that far; an
            /// export that fails earlier leaves the old value in place.
            /// </summary>
            int _TotalNumberOfRecords;

            private const int TIME_BARRIER_IN_HOURS = 1;

        #endregion

        #region Properties
            /// <summary>
            /// Is the digital IO included in the exported file
            /// </summary>
            public bool IncludeDigitalIO
            {
                get { return _IncludeDigitalIO; }
                set { _IncludeDigitalIO = value; }
            }

            /// <summary>
            /// Read-only, and updated only inside Export just before the binaries are written.
            /// </summary>
            public int TotalNumberOfRecords
            {
                get { return _TotalNumberOfRecords; }
            }
        #endregion

        #region Events

            public delegate void NotifyMaximumNumberOfBinaries__delegate(int maxNumOfBinaries);
            public delegate void NotifyNextBinary__delegate(int step);

            public event NotifyNextBinary__delegate eNotifyNextBinary;
            public event NotifyMaximumNumberOfBinaries__delegate eNotifyMaximumNumberOfBinaries;

            /// <summary>
            /// Raises eNotifyNextBinary only when a handler is attached; with no subscribers the
            /// call does nothing.
            /// </summary>
            private void NotifyNextBinary(int step)
            {
                if (eNotifyNextBinary != null)
                {
                    eNotifyNextBinary(step);
                }
            }

            /// <summary>
            /// Same null guard as NotifyNextBinary, for the maximum-count event.
            /// </summary>
            private void NotifyMaximumNumberOfBinaries(int maxNumOfBinaries)
            {
                if (eNotifyMaximumNumberOfBinaries != null)
                {
                    eNotifyMaximumNumberOfBinaries(maxNumOfBinaries);
                }
            }

        #endregion

        #region Constructor
            
            /// <summary>
            /// C'tor
            /// </summary>
            public PQZIPExporter(FENROBEX.Node.DAL.INodeDAL nodeDal, SolsaVelLog Logger)
            {
                // No writer exists until Export runs; each export creates its own.
                _NodeDal = nodeDal;
                _Logger = Logger;
                _PQZIPWriter = null;

                _IncludeDigitalIO = false;
            }

            /// <summary>
            /// Uses the logger's dummy instance, so the Report calls in Export still have a logger
            /// to call when the caller gives none.
            /// </summary>
            public PQZIPExporter(INodeDAL nodeDal)
                :this(nodeDal, SolsaVelLog.GetDummyLogInstance())
            {
            }

        #endregion

        #region Public methods

            /// <summary>
            /// Export data to PQZIP format
            /// </summary>
            /// <param name="parameters">list of parameters to export</param>
            /// <param name="events">list of events to export</param>
            /// <param name="ExportedFilePath">the path of the exported file</param>
            public bool Export(List<BinaryParameter> parameters,
                                                List<EventType> events,
                                                DateTime start,
                                                DateTime end,
                                                string ExportedFilePath)                                                
            {
                // Makes sure the folder path ends in a backslash, so the file name can be appended
                // directly.
                if (!ExportedFilePath.EndsWith("\\"))
                {
                    ExportedFilePath += "\\";
                }          

                // Build strings for the file name' suffix from start and end files.
                string startString = start.ToShortDateString() + "_" + start.ToShortTimeString();
                // Colons become "hh" and "mm" is appended at the end, so a short time of "14:05"
                // becomes "14hh05mm"; slashes in the date become dots. The exact text depends on
                // the current culture's short date and time formats.
                startString = startString.Replace(":", "hh");
                startString += "mm";
                startString = startString.Replace("/", ".");
                string endString = end.ToShortDateString() + "_" + end.ToShortTimeString();
                endString = endString.Replace(":", "hh");
                endString += "mm";
                endString = endString.Replace("/", ".");

                // The final name is the prefix, then the start string, an underscore and the end
                // string, with no extension yet.
                string finalString = PQZIP_FILE_PREFIX + startString + "_" + endString;

                // Create the file to export data into.
                FileStream outputFile = new FileStream(ExportedFilePath + finalString + PQZIP_SEMI_FILE_EXTENSION, FileMode.Create);

                // Export the pqzip file - the actual start and end times (out vars) are not needed here.
                DateTime ActualExportedStartTime;
                DateTime ActualExportedEndTime;
                // Calls the core overload with the header and default info record both on and with
                // data that overlaps the range.
                bool result = Export( parameters, events, start, end, outputFile, true, true, Server.Common.Node.PQZIPExporter.DataTimeOption.DataOverlapsTimeRange, out ActualExportedStartTime, out ActualExportedEndTime );
                // Correct the file's extension name.
                if (result == true)
                {
                    // Reached only when the export returned true; after a false result the file
                    // keeps the PQZIP_SEMI_FILE_EXTENSION name.
                    string tmpFileName = ExportedFilePath + finalString + PQZIP_SEMI_FILE_EXTENSION;
                    string realFileName = ExportedFilePath + finalString + PQZIP_FILE_EXTENSION;
                    // The existing file is opened with FileMode.Create, so an earlier export with
                    // the same range and folder is overwritten before this rename.
                    System.IO.File.Move( tmpFileName, realFileName );
                }

                return result;
            }


            public bool Export( List<BinaryParameter> parameters,
                                                List<EventType> events,
                                                DateTime start,
                                                DateTime end,
                                                Stream outputSream )
            {                
                DateTime actualExportedStartTime;
                DateTime actualExportedEndTime;
                // Convenience overload: writes the header and default info record, takes the data
                // overlapping the time range and discards the actual range.
                return this.Export( parameters, events, start, end, outputSream, true, true, Server.Common.Node.PQZIPExporter.DataTimeOption.DataOverlapsTimeRange, out actualExportedStartTime, out actualExportedEndTime );
            }
            /// <summary>
            /// Export data to PQZIP format
            /// </summary>
            /// <param name="parameters">list of parameters to export</param>
            /// <param name="events">list of events to export</param>
            /// <param name="outputSream">the stream to export into</param>
            public bool Export( List<BinaryParameter> parameters,
                                                List<EventType> events,
                                                DateTime start,
                                                DateTime end,
                                                Stream outputSream, bool IncludeFileHeader, bool IncludeDefaultInfoRecord, Server.Common.Node.PQZIPExporter.DataTimeOption DataTimeOption,
                                                out DateTime actualExportedStartTime, out DateTime actualExportedEndTime )
            {

                // The writer is created before the range checks below, so it exists even when
                // those checks throw.
                _PQZIPWriter = new PQZIPStreamWriter(outputSream, IncludeFileHeader, IncludeDefaultInfoRecord);

                // Both out values start as the requested range and are only widened later, when
                // fetched binaries reach outside it.
                actualExportedStartTime = start;
                actualExportedEndTime = end;

                EventRequest eventRequestCriteria = null;
                EnergyRequest energyRequest = null;
                FlickeringRequest flickeringRequest = null;
                TemperatureRequest temperatureRequest = null;
                ComplianceRequest complianceRequest = null;
                List<DataRecord> binaries = null;
                FENROBEX.Server.Common.Data.FromStorage.EventRecord Events = null;
                EnergyRecord Energies = null;
                FlickeringRecord FlickeringsPST = null;
                TemperatureRecord Temperatures = null;
                ComplianceRecord Compliances = null;
                EventTimeOption eventDataTimeOption;
                BinaryTimeOption binaryDataTimeOption;

                // Maps the caller's single option onto the matching event and binary options, so
                // events and binaries are selected by the same rule.
                switch (DataTimeOption)
                {
                    case Server.Common.Node.PQZIPExporter.DataTimeOption.DataOverlapsTimeRange:
                    {
                        eventDataTimeOption = EventTimeOption.EventOverlapsTimeRange;
                        binaryDataTimeOption = BinaryTimeOption.BinaryOverlapsTimeRange;
                    } break;

                    case Server.Common.Node.PQZIPExporter.DataTimeOption.DataStartsInTimeRange:
                    {
                        eventDataTimeOption = EventTimeOption.EventStartsInTimeRange;
                        binaryDataTimeOption = BinaryTimeOption.BinaryStartsInTimeRange;
                    } break;

                    case Server.Common.Node.PQZIPExporter.DataTimeOption.DataEndsInTimeRange:
                    {
                        eventDataTimeOption = EventTimeOption.EventEndsInTimeRange;
                        binaryDataTimeOption = BinaryTimeOption.BinaryEndsInTimeRange;
                    } break;

                    default:
                    {
                        // Any option value other than the three above throws before any data is
                        // fetched.
                        throw new NotSupportedException();
                    }
                }

                bool shouldGetEvents = false;
                bool shouldGetEnergy = false;
                bool shouldGetFlickering = false;
                bool shouldGetTemperature = false;
                bool shouldGetCompliance = false;
                bool operationSucceeded = true;

                string msg;

                // These checks run outside the try block, so an inverted range is logged and then
                // thrown to the caller instead of returning false.
                if (start > end)
                {
                    msg = "PQZIP Exporter - Start time cannot be greater than end time";
                    _Logger.Report( LogType.Error,
                                msg,
                                SolsaVelLog.TagList( LogTag.Request ),
                                "system" );

                    throw new System.IO.InvalidDataException(msg);
                }

                // An empty range, where start equals end, is rejected the same way as an inverted
                // one.
                if (end.Ticks-start.Ticks == 0)
                {
                    msg = "PQZIP Exporter - Cannot export a time range that has no time span.";
                    _Logger.Report( LogType.Error,
                                msg,
                                SolsaVelLog.TagList( LogTag.Request ),
                                "system" );

                    throw new System.IO.InvalidDataException(msg);
                }

                // With both lists null, this returns true without fetching or writing any records.
                if( parameters == null && events == null )
                {
                    return operationSucceeded;
                }

                List<BinaryParameter> listParams = parameters;
                // DSPTimer is always requested, even when the caller did not ask for it. The
                // caller's list is changed in place, so it will contain DSPTimer after the
                // call.
                if( !listParams.Contains(BinaryParameter.DSPTimer) )
                    listParams.Add(BinaryParameter.DSPTimer);



                #region Fill request's arguments

                // One request covers both PQ and system events; unlike the other requests, it
                // takes its times as ticks.
                if (events.Contains(EventType.G4K_PQ) ||
                    events.Contains(EventType.G4K_SYSTEM) )
                {
                    shouldGetEvents = true;
                    eventRequestCriteria = new EventRequest();
                    eventRequestCriteria.StartTime = start.Ticks;
                    eventRequestCriteria.EndTime = end.Ticks;
                    eventRequestCriteria.EventTimeOption = eventDataTimeOption;

                    List<EventCode> eventCodes = new List<EventCode>();
                    // Adds every integer from G4K_STARTUP to G4K_PQ_299 and from G4K_INIT_300 to
                    // G4K_DEBUG_450, both ends included, cast to EventCode, so every value inside
                    // each span is requested.
                    for (int i = (int)EventCode.G4K_STARTUP; i <= (int)EventCode.G4K_PQ_299; i++)
                    {
                        eventCodes.Add( (EventCode)i );
                    }
                    for (int i = (int)EventCode.G4K_INIT_300; i <= (int)EventCode.G4K_DEBUG_450; i++)
                    {
                        eventCodes.Add((EventCode)i);
                    }
                    eventRequestCriteria.EventCodes.AddRange( eventCodes );

                }

                // Asks for all five energy quantities that the request exposes.
                if (events.Contains(EventType.MeteringEnergy))
                {
                    shouldGetEnergy = true;
                    energyRequest = new EnergyRequest();
                    energyRequest.StartTime = start;
                    energyRequest.EndTime = end;
                    energyRequest.EventTimeOption = eventDataTimeOption;
                    energyRequest.Get_kVA = true;
                    energyRequest.Get_kVAr_in = true;
                    energyRequest.Get_kVAr_out = true;
                    energyRequest.Get_kw_in = true;
                    energyRequest.Get_kw_out = true;
                }

                // Only PST flickering is requested, for the three phase values and the three
                // line-to-line pairs.
                if (events.Contains(EventType.MeteringFlickering))
                {
                    shouldGetFlickering = true;
                    flickeringRequest = new FlickeringRequest();
                    flickeringRequest.StartTime = start;
                    flickeringRequest.EndTime = end;
                    flickeringRequest.EventTimeOption = eventDataTimeOption;
                    flickeringRequest.FlickeringType = FlickeringType.PST;
                    List<CodesPhase> phases = new List<CodesPhase>();
                    phases.Add( CodesPhase.L1 );
                    phases.Add( CodesPhase.L2 );
                    phases.Add( CodesPhase.L3 );
                    phases.Add( CodesPhase.L12 );
                    phases.Add( CodesPhase.L23 );
                    phases.Add( CodesPhase.L31 );
                    flickeringRequest.Phases = phases.ToArray();
                }

                // All three temperature sources are requested over the range; unlike the other
                // metering requests, no time option is set here.
                if (events.Contains(EventType.MeteringTemperature))
                {
                    shouldGetTemperature = true;
                    temperatureRequest = new TemperatureRequest();
                    temperatureRequest.StartTime = start;
                    temperatureRequest.EndTime = end;
                    temperatureRequest.DSPTemperature = true;
                    temperatureRequest.ExternalTemperature = true;
                    temperatureRequest.PSUTemperature = true;
                }

                // The standard is set to Ignore.
                if (events.Contains(EventType.MeteringCompliance))
                {
                    shouldGetCompliance = true;
                    complianceRequest = new ComplianceRequest();
                    complianceRequest.StartTime = start;
                    complianceRequest.EndTime = end;
                    complianceRequest.EventTimeOption = eventDataTimeOption;
                    complianceRequest.Standard = CodeComplianceStandard.Ignore;
                }

                #endregion

            
                #region Get Data

                    // Every exception from here on is caught and turned into a false result, and
                    // the writer is closed in all cases.
                    try
                    {
                        // Called without checking the flags passed to the constructor; the writer
                        // received those flags when it was created.
                        _PQZIPWriter.WriteFileHeader();

                        _PQZIPWriter.WriteDefaultInfoRecord();

                        #region Get event data

                        // Only the kinds selected above are fetched, and each result left unset
                        // stays null, which WriteEventsToStream treats as nothing to write.
                        if (shouldGetEvents)
                        {
                            Events = _NodeDal.Events.GetEvents( eventRequestCriteria );
                            _Logger.Report( LogType.Info,
                                    "PQZIP Exporter - Received " + Events.Count + " event records.",
                                    SolsaVelLog.TagList( LogTag.Database ),
                                    "system" );
                        }

                        if (shouldGetEnergy)
                        {
                            Energies = _NodeDal.Energy.GetEnergy(energyRequest);
                            _Logger.Report( LogType.Info,
                                    "PQZIP Exporter - Received energy records.",
                                    SolsaVelLog.TagList( LogTag.Database ),
                                    "system" );
                        }

                        if (shouldGetFlickering)
                        {
                            FlickeringsPST = _NodeDal.Flickering.GetFlickering(flickeringRequest);
                            _Logger.Report( LogType.Info,
                                    "PQZIP Exporter - Received flickering PST records.",
                                    SolsaVelLog.TagList( LogTag.Database ),
                                    "system" );
                        }

                        if (shouldGetTemperature)
                        {
                            Temperatures = _NodeDal.Temperature.GetTemperature(temperatureRequest);
                            _Logger.Report( LogType.Info,
                                    "PQZIP Exporter - Received temperature records.",
                                    SolsaVelLog.TagList( LogTag.Database ),
                                    "system" );
                        }

                        if (shouldGetCompliance)
                        {
                            Compliances = _NodeDal.Compliance.GetCompliance(complianceRequest);
                            _Logger.Report( LogType.Info,
                                    "PQZIP Exporter - Received compliance records.",
                                    SolsaVelLog.TagList( LogTag.Database ),
                                    "system" );
                        }

                        #endregion


                        #region Get binary data

                        // Binaries are always fetched, even when only events were asked for;
                        // listParams holds at least DSPTimer.
                        binaries = GetBinaries(start, end, listParams, binaryDataTimeOption);
                        // A return from inside the try block still runs the finally block, so the
                        // writer is closed on this path too.
                        if (binaries == null && Events == null && Energies == null && FlickeringsPST == null && Temperatures == null && Compliances == null)
                        {
                            return false;
                        }

                        if (binaries == null && Events.Count == 0 && Energies.StartTime.Count == 0 && FlickeringsPST.Time.Count == 0 && Temperatures.Time.Count == 0 && Compliances.EndTime.Count == 0)
                        {
                            return false;
                        }
                        #endregion


                #endregion
                        // From here on binaries is assumed non-null; GetBinaries returns a new
                        // list even when the package holds no items.
                        _Logger.Report( LogType.Info,
                                    "PQZIP Exporter - Received " + binaries.Count + " binary records.",
                                    SolsaVelLog.TagList( LogTag.Database ),
                                    "system" );

                        // Widens the reported range when the first binary starts before the
                        // request. For a request from 10:00 and a first binary starting at 09:55,
                        // the actual start becomes 09:55.
                        if ((0 < binaries.Count) && (binaries[0].StartTimeTicks < actualExportedStartTime.Ticks))
                        {
                            actualExportedStartTime = binaries[0].StartTime;
                        }

                        // The same widening for the end, using the last binary in the list. A last
                        // binary ending at 11:02 after a request ending at 11:00 makes the actual
                        // end 11:02.
                        if ((0 < binaries.Count) && (binaries[binaries.Count-1].EndTimeTicks > actualExportedEndTime.Ticks))
                        {
                            actualExportedEndTime = binaries[binaries.Count-1].EndTime;
                        }
                        // Recorded before writing, so the count is set even if a later write
                        // throws.
                        _TotalNumberOfRecords = binaries.Count;
                        // Binaries are written in list order, each through WriteBinariesToStream.
                        for (int i = 0; i < binaries.Count; i++)
                        {
                            WriteBinariesToStream(binaries[i]);
                        }

                        // All event kinds are written after every binary.
                        WriteEventsToStream(Events, Energies, FlickeringsPST, Temperatures, Compliances);

                        // Widens the writer's global times to take in the actual range, keeping
                        // any wider value the writer already holds. Min keeps the earlier start
                        // tick and Max the later end tick.
                        _PQZIPWriter.GlobalStartTime = Math.Min(_PQZIPWriter.GlobalStartTime, actualExportedStartTime.Ticks);
                        _PQZIPWriter.GlobalEndTime = Math.Max(_PQZIPWriter.GlobalEndTime, actualExportedEndTime.Ticks);

                        operationSucceeded = true;
                        _Logger.Report( LogType.Info,
                                    "PQZIP Exporter - Export finished successfully!",
                                    SolsaVelLog.TagList( LogTag.Task ),
                                    "system" );
                        

                    }


                    catch (Exception e)
                    {
                        // Any failure in fetching, converting or writing ends here, is logged with
                        // its exception and gives a false result instead of throwing.
                        operationSucceeded = false;
                        _Logger.Report( LogType.Error,
                                    "PQZIP Exporter - Unknown exception occurred",
                                    SolsaVelLog.TagList( LogTag.Task ),
                                    e,
                                    "system" );

                    }

                    finally
                    {
                        // Runs on success, on failure and on both early returns inside the try
                        // block.
                        _PQZIPWriter.Close();
                    }
                    
                    return operationSucceeded;
                
            }

            /// <summary>
            /// Writes one binary record, logs the writer's compression quality after that write and
            /// then records the record's end time on the writer.
            /// </summary>
            private void WriteBinariesToStream(DataRecord currentRecord)
            {
                int counter = 0;

                _PQZIPWriter.Write(currentRecord);

                _Logger.Report( LogType.Info,
                                        "PQZIP Exporter - Compression Quality: " + _PQZIPWriter.CompressionQuality.ToString("F2") + "%",
                                        SolsaVelLog.TagList( LogTag.Task ),
                                        "system" );

                counter++;

                // Set after Write, so while the next record is being written the writer still
                // holds the end time of the one before it.
                _PQZIPWriter.LastBinaryRecordEndTime = currentRecord.EndTimeTicks;            
            }


            /// <summary>
            /// Turns each fetched result into PQZIP event records and writes them, one result kind
            /// after another; a null result or a null index list is skipped.
            /// </summary>
            private void WriteEventsToStream(FENROBEX.Server.Common.Data.FromStorage.EventRecord events, EnergyRecord energies, FlickeringRecord flickeringPST, TemperatureRecord temperatures, ComplianceRecord compliances)
            {
                FENROBEX.PQZIP.Records.EventRecord Event;

                if (events != null)
                {
                    for (int i = 0; i < events.Count; i++)
                    {
                        Event = null;

                        // A PQEvent becomes a PQEventRecord built from the whole result and index
                        // i.
                        if (events[i] is PQEvent)
                        {
                            PQEventRecord PQ = new PQEventRecord(events, i);
                            Event = PQ;
                        }

                        // Checked after the PQEvent case, so an item that is both types ends up as
                        // a SystemEventRecord. An item that is neither leaves Event null and
                        // nothing is written for it.
                        if (events[i] is SystemEvent)
                        {
                            SystemEventRecord SE = new SystemEventRecord(events, i);
                            Event = SE;
                        }

                        // Only the two record types built above are written.
                        if (Event is PQEventRecord)
                        {
                            _PQZIPWriter.Write(Event);
                        }

                        if (Event is SystemEventRecord)
                        {
                            _PQZIPWriter.Write(Event);
                        }

                        // The logged index is zero-based, so the last of five events is logged as
                        // "#4 / 5"; the message is logged even for items that were not written.
                        _Logger.Report( LogType.Info,
                                        "PQZIP Exporter - Finished writing event #" + i + " / " + events.Count,
                                        SolsaVelLog.TagList( LogTag.Task ),
                                        "system" );
                    }
                }

                // The StartTime list sets how many energy records there are, and each record is
                // built from the result and index i.
                if (energies != null)
                {
                    if (energies.StartTime != null)
                    {
                        for (int i = 0; i < energies.StartTime.Count; i++)
                        {
                            EnergyEventRecord energyRecord = new EnergyEventRecord(energies, i);

                            _PQZIPWriter.Write(energyRecord);

                            _Logger.Report( LogType.Info,
                                        "PQZIP Exporter - Finished writing energy event #" + i + " / " + energies.StartTime.Count,
                                        SolsaVelLog.TagList( LogTag.Task ),
                                        "system" );
                        }
                    }
                }
                // Flickering records are counted by their Time list.
                if (flickeringPST != null)
                {
                    if (flickeringPST.Time != null)
                    {
                        for (int i = 0; i < flickeringPST.Time.Count; i++)
                        {
                            FlickeringEventRecord flickeringPSTRecord = new FlickeringEventRecord(flickeringPST, i);

                            _PQZIPWriter.Write(flickeringPSTRecord);

                            _Logger.Report( LogType.Info,
                                        "PQZIP Exporter - Finished writing flickering PST event #" + i + " / " + flickeringPST.Time.Count,
                                        SolsaVelLog.TagList( LogTag.Task ),
                                        "system" );
                        }
                    }
                }
                // Temperature records are also counted by their Time list.
                if (temperatures != null)
                {
                    if (temperatures.Time != null)
                    {
                        for (int i = 0; i < temperatures.Time.Count; i++)
                        {
                            TemperatureEventRecord temperatureRecord = new TemperatureEventRecord(temperatures, i);

                            _PQZIPWriter.Write(temperatureRecord);

                            _Logger.Report( LogType.Info,
                                        "PQZIP Exporter - Finished writing temperature event #" + i + " / " + temperatures.Time.Count,
                                        SolsaVelLog.TagList( LogTag.Task ),
                                        "system" );
                        }
                    }
                }
                // Compliance records are counted by their EndTime list.
                if (compliances != null)
                {
                    if (compliances.EndTime != null)
                    {
                        for (int i = 0; i < compliances.EndTime.Count; i++)
                        {
                            ComplianceEventRecord complianceRecord = new ComplianceEventRecord(compliances, i);

                            _PQZIPWriter.Write(complianceRecord);

                            _Logger.Report( LogType.Info,
                                        "PQZIP Exporter - Finished writing compliance event #" + i + " / " + compliances.EndTime.Count,
                                        SolsaVelLog.TagList( LogTag.Task ),
                                        "system" );
                        }
                    }
                }
            }

            
        /// <summary>
        /// Return the binaries in the given time period
        /// </summary>
        private List<DataRecord> GetBinaries(DateTime startDate, DateTime endDate, List<BinaryParameter> parameters, BinaryTimeOption TimeOption)
        {
            // Builds one request that fetches nominal, tolerance, multiplier, topology, device
            // info and factor data together with the binaries.
            BinaryRequest binaryRequestCriteria = new BinaryRequest();
            binaryRequestCriteria.StartTime = startDate;
            binaryRequestCriteria.EndTime = endDate;
            binaryRequestCriteria.FetchNominal = true;
            binaryRequestCriteria.FetchTolerance = true;
            binaryRequestCriteria.FetchMultiplier = true;
            binaryRequestCriteria.FetchNetworkTopology = true;
            binaryRequestCriteria.FetchDeviceInfo = true;
            binaryRequestCriteria.FetchFactor = true;
            binaryRequestCriteria.TimeOption = TimeOption;

            // Digital IO descriptors follow the IncludeDigitalIO property.
            if (_IncludeDigitalIO)
            {
                binaryRequestCriteria.FetchDigitalIODescriptors = true;
            }
            else
            {
                binaryRequestCriteria.FetchDigitalIODescriptors = false;
            }

            // Within Export the list always holds DSPTimer, because Export adds it before calling
            // here.
            foreach (BinaryParameter param in parameters)
            {
                binaryRequestCriteria.AddParameter(param);    
            }

            DALRequestPackage requestPackage = new DALRequestPackage();
            requestPackage.AddRequest(binaryRequestCriteria);

            // Sends the single-request package and converts each returned item into a DataRecord.
            Server.Common.Data.Package fullBinaryPackage = _NodeDal.RequestData(requestPackage);
            {
                List<DataRecord> outputList = new List<DataRecord>();

                string errMsg = string.Empty;
                foreach (object obj in fullBinaryPackage.Items)
                {
                    // Each item is cast with "as" and then read through its Device, so the loop
                    // expects every item to be a PQBinaryRecord.
                    PQBinaryRecord FENROBEXBinary = obj as PQBinaryRecord;

                    // Convert from FENROBEX Info record to PQZIP record.
                    PQZIP.Records.InfoRecord.InfoArgs args = new InfoRecord.InfoArgs();
                    // Copies the device fields from the stored record into the PQZIP info
                    // arguments one by one.
                    args.AnalyzerDeviceSerialNumber = FENROBEXBinary.Device.AnalyzerDeviceSerialNumber;
                    args.AnalyzerHWVersion = FENROBEXBinary.Device.AnalyzerHardwareVersion;
                    args.AnalyzerProductName = FENROBEXBinary.Device.AnalyzerProductName;
                    args.AnalyzerSWVersion = FENROBEXBinary.Device.AnalyzerSoftwareVersion;
                    args.CompanyName = FENROBEXBinary.Device.CompanyName;
                    args.ConnectionPoint = FENROBEXBinary.Device.ConnectionPoint;
                    args.NetworkNominal = FENROBEXBinary.Device.NetworkNominal;
                    args.SiteName = FENROBEXBinary.Device.SiteName;
                    args.Technology = FENROBEXBinary.Device.Technology;
                    args.Topology = FENROBEXBinary.Device.NetworkTopology;
                    args.UserName = FENROBEXBinary.Device.UserName;
                    InfoRecord.InfoArgs ia = args;

                    // Every info record built here is marked uncompressed.
                    InfoRecord PQZIPInfo = new InfoRecord( ia );
                    PQZIPInfo.ComporessionType = FENROBEX.Node.Common.Data.Enums.CompressionType.Uncompressed;

                    // The row keeps the stored record's start and end as ticks, which Export later
                    // compares with the requested range.
                    DataRecord row = new DataRecord( FENROBEXBinary.StartTime.Ticks, FENROBEXBinary.EndTime.Ticks, PQZIPInfo );
                    foreach( KeyValuePair<BinaryParameter, BinarySignal> bs in FENROBEXBinary.BinaryData )
                    {
                        // Only current and voltage signals get the factor step; every other signal
                        // is added as it is.
                        if( bs.Value is BinaryCurrentVoltageSignal )
                        {
                            BinaryCurrentVoltageSignal bns = bs.Value as BinaryCurrentVoltageSignal;
                            // With a factor of 1 the signal is added unchanged.
                            if( bns.Factor == 1  )
                                row.BinaryData.Add( bs.Key, bs.Value );
                            else
                            {
                                // The signal is uncompressed before the two Multiply calls and
                                // compressed again after them. The cast does not copy, so these
                                // calls change the signal object held by the fetched package.
                                bns.UnCompress(true);

                                bns.MultiplyHarmonicsByFactor();
                                bns.MultiplyToleranceByFactor();

                                bns.Compress(true);

                                // The same object, now changed, is added under its original key.
                                row.BinaryData.Add( bs.Key, bns );
                            }

                        }
                        else
                            row.BinaryData.Add( bs.Key, bs.Value );
                    }

                    // Set after all signals are added, so the descriptor types come from the row's
                    // parameters once they are complete.
                    row.InfoRecord.DescriptorTypes = row.Parameters;
                    outputList.Add( row );
                }


                // Always a list, possibly empty, never null; an error while requesting or
                // converting throws to Export, where it is caught.
                return outputList;
            }
        }

      
        
        #endregion
    }
}
