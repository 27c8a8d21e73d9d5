/*
 * Converts an investigation between XML text and the in-memory data sources that back its views.
 * Reading is a single forward-only pass with one XmlReader, and each helper moves the reader past
 * the elements it handles. Elements must therefore appear in the order the helpers check them:
 * Name, IsLastActive, SelectedComponents and Views at the root, and a fixed sequence inside each
 * View. Optional elements are detected by comparing reader.Name after MoveToContent, while
 * required ones are read with ReadElementString and fail when absent. A failing view container,
 * view, time range or chart is caught and skipped, but errors in the root or selected components
 * abort the whole read; writing builds an indented document in memory and returns it as a string.
 */
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace FENROBEX.Client.Investigation.Utils
{
    public static partial class InvestigationXMLUtility
    {
        /// <summary>
        /// Parses a complete investigation document and links every view it reads back to the newly
        /// built InvestigationDataSource.
        /// </summary>
        public static InvestigationDataSource ReadInvestigation(string investigationXML, IDataService dataService)
        {
            InvestigationDataSource inv = null;

            string name = string.Empty;
            bool isSelected = false;

            using (XmlReader reader = XmlReader.Create(new StringReader(investigationXML)))
            {
                // Read followed by MoveToContent steps over the XML declaration and any
                // whitespace, so that reader.Name is the root element's name.
                reader.Read();
                reader.MoveToContent();

                // Any other root is rejected with a FormatException before further content is
                // consumed.
                if (reader.Name != InvestigationXMLAttributes.Investigation.ToString())
                {
                    throw new FormatException("The root record of the xml is invalid. The root Record should be 'Investigation'");
                }
                reader.ReadStartElement(InvestigationXMLAttributes.Investigation.ToString());
                reader.MoveToContent();
                
                if (reader.Name == InvestigationXMLAttributes.Name.ToString())
                {
                    name = reader.ReadElementString(InvestigationXMLAttributes.Name.ToString());
                    reader.MoveToContent();
                }

                // Presence alone marks the investigation as selected, and the element's text is
                // read and discarded, so a value of "False" still selects it; WriteInvestigation
                // only emits the element when the investigation is selected.
                if (reader.Name == InvestigationXMLAttributes.IsLastActive.ToString())
                {
                    reader.ReadElementString(InvestigationXMLAttributes.IsLastActive.ToString());
                    reader.MoveToContent();
                    isSelected = true;
                }

                // No exception is caught around this call, so a component with a missing or
                // malformed ID fails the whole investigation, unlike a bad view, which is only
                // skipped.
                var selectedComponentsStruct = ReadSelectedComponents(reader, dataService);

                // The set of (server URL, component id) pairs goes to the constructor, and the
                // name and map dictionaries are attached afterwards.
                inv = new InvestigationDataSource(selectedComponentsStruct.SelectedComponents);
                inv.DisplayName = name;
                inv.IsSelected = isSelected;

                inv.ComponentsNamesMap = selectedComponentsStruct.ComponentsNames;
                inv.SystemElectricalMapPerComponent = selectedComponentsStruct.CpmponentsSystemElectricalMaps;
                                
                var views = ReadInvestigationViews(reader, dataService);

                // The view helpers never receive the investigation, so the back-reference is set
                // here for each master view and for its optional slave.
                foreach (var view in views)
                {
                    view.ParentInvestigationDataSource = inv;

                    if (view.SlaveDataSource != null)
                    {
                        view.SlaveDataSource.ParentInvestigationDataSource = inv;
                    }

                    inv.ViewDataSources.Add(view);
                }

                
                // Closes the root; if the reader is not on the root's end tag, for example because
                // a root element appeared out of the expected order, ReadEndElement throws
                // XmlException.
                reader.ReadEndElement();
                reader.MoveToContent();                              
            }

            return inv;
        }

        /// <summary>
        /// isUTF8 chooses UTF-8 or UTF-16 encoding, saveRealTime decides whether real-time views
        /// are written at all, and saveRealTimeAsTimeBased is passed through to
        /// WriteInvestigationView for each view that is written.
        /// </summary>
        public static string WriteInvestigation(InvestigationViewModel investigationViewModel, bool isUTF8 = true, bool saveRealTimeAsTimeBased = false, bool saveRealTime = true)
        {
            bool areThereUserViews = false;

            Encoding xmlEncoding;
            // Disposing the writer also closes this stream, which is why the final result is built
            // from ToArray, since a closed MemoryStream still returns its bytes.
            MemoryStream memoryStream = new MemoryStream();
            InvestigationDataSource inv = investigationViewModel.InvestigationDataSource;
            if (isUTF8) xmlEncoding = new UTF8Encoding(); else xmlEncoding = new UnicodeEncoding();

            using (var writer = new XmlTextWriter(memoryStream, xmlEncoding))
            {
                // Open XML Document
                writer.Formatting = Formatting.Indented;
                // WriteStartDocument emits the XML declaration, which names the encoding chosen
                // above.
                writer.WriteStartDocument();
                writer.WriteStartElement(InvestigationXMLAttributes.Investigation.ToString());

                // Write Name
                if (inv.DisplayName != null)
                {
                    // The element is written when the data source has a display name, and its text
                    // comes from the view model's DisplayName.
                    writer.WriteElementString(InvestigationXMLAttributes.Name.ToString(), investigationViewModel.DisplayName);
                }

                if (inv.IsSelected)
                {
                    writer.WriteElementString(InvestigationXMLAttributes.IsLastActive.ToString(), investigationViewModel.IsSelected.ToString());
                }

                // Selected components are written before Views, the order ReadInvestigation
                // expects when reading the file back.
                WriteSelectedComponents(inv, writer);
                writer.WriteStartElement(InvestigationXMLAttributes.Views.ToString());

                foreach(var viewContainer in investigationViewModel.Views)
                {
                    // Views that are not real-time are always written, while real-time views are
                    // written only when saveRealTime is true; for example, three views with one
                    // RealTime view and saveRealTime false produce two containers.
                    if ((viewContainer.MasterVM.ViewDataSource.ViewType != ViewDisplayType.RealTime) || saveRealTime)
                    {
                        writer.WriteStartElement(InvestigationXMLAttributes.ViewContainer.ToString());

                        // Set once any container is written, so it decides whether a document is
                        // returned at all.
                        areThereUserViews = true;
                        if (viewContainer.IsSelected)
                        {
                            // This container-level flag is read back with bool.TryParse into
                            // IsContainerSelected, separately from the view's own IsLastActive
                            // element.
                            writer.WriteElementString(InvestigationXMLAttributes.IsLastActive.ToString(), viewContainer.IsSelected.ToString());
                        }
                        WriteInvestigationView(viewContainer, writer, saveRealTimeAsTimeBased);

                        writer.WriteEndElement();
                    }
                }

                // With no containers written, either because there are no views or because only
                // real-time views exist and saveRealTime is false, the buffered output is
                // discarded and callers get an empty string rather than a document with an empty
                // Views element.
                if (!areThereUserViews)
                {
                    return String.Empty;
                }

                // The first call closes Views and the second closes the Investigation root.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            // StreamReader decodes the bytes using a byte order mark when one is present and UTF-8
            // otherwise.
            return new StreamReader(new MemoryStream(memoryStream.ToArray())).ReadToEnd();
        }        

        /// <summary>
        /// Reads the SelectedComponents block, made of Server groups that each hold Component
        /// entries, into one struct of three collections.
        /// </summary>
        private static SelectedComponentsStruct ReadSelectedComponents(XmlReader reader, IDataService dataService)
        {
            // The collections are created before the early return, so a document without a
            // SelectedComponents element yields empty collections rather than nulls, and nothing
            // is consumed from the reader.
            SelectedComponentsStruct selectedComponentsStruct = default(SelectedComponentsStruct);
            selectedComponentsStruct.SelectedComponents = new HashSet<Tuple<string, Guid>>();
            selectedComponentsStruct.ComponentsNames = new Dictionary<Guid, string>();
            selectedComponentsStruct.CpmponentsSystemElectricalMaps = new Dictionary<Guid, SystemElectricalMap>();

            if (reader.Name != InvestigationXMLAttributes.SelectedComponents.ToString())
            {
                
                return selectedComponentsStruct;
            }

            reader.ReadStartElement(InvestigationXMLAttributes.SelectedComponents.ToString());
            reader.MoveToContent();

            // Each Server element groups components under one URL; the ServerURL element is
            // optional, and an empty string is used when it is absent.
            while (reader.IsStartElement(InvestigationXMLAttributes.Server.ToString()))
            {
                reader.ReadStartElement(InvestigationXMLAttributes.Server.ToString());
                reader.MoveToContent();

                string serverURL = String.Empty;
                if (reader.Name == InvestigationXMLAttributes.ServerURL.ToString())
                {
                    serverURL = reader.ReadElementString(InvestigationXMLAttributes.ServerURL.ToString());
                    reader.MoveToContent();
                }
              
                Guid id = Guid.Empty;
                string displayName = String.Empty;
                
                if (reader.Name == InvestigationXMLAttributes.Components.ToString())
                {
                    reader.ReadStartElement(InvestigationXMLAttributes.Components.ToString());
                    reader.MoveToContent();

                    while (reader.IsStartElement(InvestigationXMLAttributes.Component.ToString()))
                    {
                        reader.ReadStartElement(InvestigationXMLAttributes.Component.ToString());
                        reader.MoveToContent();

                        // ID must be the first child of Component: ReadElementString throws
                        // XmlException if another element is there, an empty ID throws
                        // FormatException, and the Guid constructor throws FormatException for
                        // malformed text.
                        var idStr = reader.ReadElementString(InvestigationXMLAttributes.ID.ToString());
                        reader.MoveToContent();

                        if (String.IsNullOrEmpty(idStr))
                        {
                            throw new FormatException("Component ID value is missing");
                        }
                       
                        id = new Guid(idStr);
                        // A HashSet of Tuple compares entries by value, so a repeated (URL, id)
                        // pair is stored once, while the same id under two servers gives two
                        // entries.
                        selectedComponentsStruct.SelectedComponents.Add(new Tuple<string, Guid>(serverURL, id));

                        // read name and save, could be  used when the component doesn't exists anymore or otherwise not found
                        if (reader.Name == InvestigationXMLAttributes.Name.ToString())
                        {
                            displayName = reader.ReadElementString(InvestigationXMLAttributes.Name.ToString());
                            reader.MoveToContent();
                        }
                        if (!String.IsNullOrEmpty(displayName))
                        {
                            // The indexer overwrites any earlier entry, so for a duplicated id the
                            // last name read wins.
                            selectedComponentsStruct.ComponentsNames[id] = displayName;
                        }

                        string networksFeedersMapXML = String.Empty;
                        if (reader.Name == InvestigationXMLAttributes.NetworksFeedersMap.ToString())
                        {
                            networksFeedersMapXML = reader.ReadElementString(InvestigationXMLAttributes.NetworksFeedersMap.ToString());
                            reader.MoveToContent();
                        }
                        // A map is created for every component, built from an empty string when
                        // NetworksFeedersMap is absent, and stored by id with the last one
                        // winning.
                        var systemElectricalMap = new SystemElectricalMap(networksFeedersMapXML);
                        selectedComponentsStruct.CpmponentsSystemElectricalMaps[id] = systemElectricalMap;

                        // Closes the Component; the next three ReadEndElement pairs close
                        // Components, Server and finally SelectedComponents.
                        reader.ReadEndElement();
                        reader.MoveToContent();
                    }
                    reader.ReadEndElement();
                    reader.MoveToContent();

                }

                reader.ReadEndElement();
                reader.MoveToContent();
            }

            reader.ReadEndElement();
            reader.MoveToContent();

            return selectedComponentsStruct;
        }

        /// <summary>
        /// Reads the Views element in either of two layouts and returns the master views, each
        /// carrying any slave view it has.
        /// </summary>
        private static List<InvestigationViewDataSource> ReadInvestigationViews(XmlReader reader, IDataService dataService)
        {
            var investigationViewDataSources = new List<InvestigationViewDataSource>();
            
            // When there is no Views element, an empty list is returned and the reader is left
            // where it was.
            if (reader.IsStartElement(InvestigationXMLAttributes.Views.ToString()))
            {
                
                // check if there are any nested elements
                // exit if there aren't
                if (reader.IsEmptyElement)
                {
                    // ReadElementString consumes a self-closing Views element in one step, because
                    // such an element has no end tag for ReadEndElement to match.
                    reader.ReadElementString(InvestigationXMLAttributes.Views.ToString());
                    reader.MoveToContent();
                }
                else
                {
                    //everything is OK, continue reading
                    reader.ReadStartElement(InvestigationXMLAttributes.Views.ToString());
                    reader.MoveToContent();
                    // The depth of the first child is passed to ScanToEndAttribute so that
                    // recovery works at the level of the container records and not at nested
                    // elements.
                    var recordDepth = reader.Depth;

                    //checks if it's the new configuration format or the old one
                    if (reader.IsStartElement(InvestigationXMLAttributes.ViewContainer.ToString()))
                    {
                        // read through all ViewContainers
                        while (reader.IsStartElement(InvestigationXMLAttributes.ViewContainer.ToString()))
                        {
                            try
                            {
                                reader.ReadStartElement(InvestigationXMLAttributes.ViewContainer.ToString());
                                reader.MoveToContent();
                                
                                bool isContainerSelected = false;
                                if (reader.Name == InvestigationXMLAttributes.IsLastActive.ToString())
                                {
                                    var res = reader.ReadElementString(InvestigationXMLAttributes.IsLastActive.ToString());
                                    reader.MoveToContent();

                                    // A value that fails to parse leaves the container unselected,
                                    // unlike the presence-only test used at the investigation and
                                    // view levels.
                                    bool.TryParse(res, out isContainerSelected);
                                }

                                // load the Master
                                var viewSource = ReadInvestigationView(reader, dataService);

                                // check if it's dual view, load the Slave.
                                viewSource.IsContainerSelected = isContainerSelected;
                                // A second View inside the same container is read as the slave of
                                // a dual view.
                                if (reader.IsStartElement(InvestigationXMLAttributes.View.ToString()))
                                {
                                    viewSource.SlaveDataSource = ReadInvestigationView(reader, dataService);
                                }
                                
                                // The view is added only after its master and any slave parse
                                // completely, so an exception in either one skips the whole
                                // container.
                                investigationViewDataSources.Add(viewSource);

                                reader.ReadEndElement();
                                reader.MoveToContent();
                            }
                            catch
                            {
                                // A failed container is skipped by scanning to the end of the
                                // ViewContainer at its depth; the loop then resumes at the next
                                // ViewContainer.
                                ScanToEndAttribute(reader, InvestigationXMLAttributes.ViewContainer, recordDepth);
                            }
                        }

                    }
                    else
                    {
                        // the old format is read
                        investigationViewDataSources = ReadViewsOldConfiguration(reader, dataService);
                    }


                    // Closes Views for both layouts, since neither branch consumes the end tag.
                    reader.ReadEndElement();
                    reader.MoveToContent();                    
                }                
            }

            return investigationViewDataSources;
        }
       
        /// <summary>
        /// Reads the older layout, in which View elements sit directly under Views with no
        /// ViewContainer wrapper and no slave views.
        /// </summary>
        private static List<InvestigationViewDataSource> ReadViewsOldConfiguration(XmlReader reader, IDataService dataService)
        {
            List<InvestigationViewDataSource> investigationViewDataSources = new List<InvestigationViewDataSource>();

            // This is the depth of the first View, used so that a failed view is skipped without
            // leaving the Views level.
            var recordDepth = reader.Depth;
            while (reader.IsStartElement(InvestigationXMLAttributes.View.ToString()))
            {
                try
                {
                    // We instantiate the views and populate it in the the ReadInvestigationView itself
                    var viewSource = ReadInvestigationView(reader, dataService);

                    //Here we have to set the IsContainerSelected on the viewContainer because the old savings didn't have a viewContainer
                    viewSource.IsContainerSelected = viewSource.IsSelected;

                    // A view is added only when it parses completely, and a failure skips just
                    // that view.
                    investigationViewDataSources.Add(viewSource);
                }
                catch
                {
                    ScanToEndAttribute(reader, InvestigationXMLAttributes.View, recordDepth);
                }
            }

            return investigationViewDataSources;
        }

        /// <summary>
        /// Reads one View element, with the reader positioned on its start tag, in the fixed order
        /// ID, Name, Type, TimeRanges, ViewDisplaySettings, IsLastActive, StartTime, EndTime,
        /// Resolution, Charts.
        /// </summary>
        private static InvestigationViewDataSource ReadInvestigationView(XmlReader reader, IDataService dataService)
        {
            reader.ReadStartElement(InvestigationXMLAttributes.View.ToString());
            reader.MoveToContent();

            // These defaults stand for any optional element that is absent.
            Guid id = Guid.Empty;
            string displayName = string.Empty;
            ViewDisplayType viewType = default(ViewDisplayType);
            PQZDateTime fromTime = PQZDateTime.MinValue;
            PQZDateTime toTime = PQZDateTime.MaxValue;
            SyncInterval syncInterval = null;
            bool isSelected = false;

            // ID is optional and stays Guid.Empty when absent, but if present it must be non-empty
            // and a valid GUID.
            if (reader.Name == InvestigationXMLAttributes.ID.ToString())
            {
                string idStr = reader.ReadElementString(InvestigationXMLAttributes.ID.ToString());
                reader.MoveToContent();

                if (string.IsNullOrEmpty(idStr))
                {
                    throw new FormatException("Investigation View ID value is missing");
                }

                id = new Guid(idStr);
            }

            if (reader.Name == InvestigationXMLAttributes.Name.ToString())
            {
                displayName = reader.ReadElementString(InvestigationXMLAttributes.Name.ToString());
                reader.MoveToContent();
            }

            if (reader.Name == InvestigationXMLAttributes.Type.ToString())
            {
                string viewTypestr = reader.ReadElementString(InvestigationXMLAttributes.Type.ToString());
                reader.MoveToContent();

                // Type is optional, but when present it must name a ViewDisplayType member;
                // Enum.TryParse also accepts a member's numeric value.
                if (string.IsNullOrEmpty(viewTypestr) || !Enum.TryParse(viewTypestr, out viewType))
                {
                    throw new FormatException("View type element is missing");
                }
            }

            // TimeRanges must come before ViewDisplaySettings, because each helper only checks the
            // element the reader is currently on.
            var timeRanges = ReadInvestigationViewTimeRanges(reader);

            var viewDisplaySettings = new ViewDisplaySettings();
            if (reader.Name == InvestigationXMLAttributes.ViewDisplaySettings.ToString())
            {
                reader.ReadStartElement(InvestigationXMLAttributes.ViewDisplaySettings.ToString());
                reader.MoveToContent();
                ReadViewDisplaySettings(reader, viewDisplaySettings);
                reader.ReadEndElement();
                reader.MoveToContent();
            }


            // Presence alone marks the view as selected; the older layout copies this flag into
            // IsContainerSelected.
            if (reader.Name == InvestigationXMLAttributes.IsLastActive.ToString())
            {
                reader.ReadElementString(InvestigationXMLAttributes.IsLastActive.ToString());
                reader.MoveToContent();
                isSelected = true;
            }

            // StartTime is required: an absent element makes ReadElementString throw and an empty
            // one throws FormatException, while non-numeric text leaves fromTime at
            // PQZDateTime.MinValue; a numeric value is passed as a raw tick count to the
            // PQZDateTime constructor.
            string fromTimestr = reader.ReadElementString(InvestigationXMLAttributes.StartTime.ToString());
            reader.MoveToContent();
            if (String.IsNullOrEmpty(fromTimestr))
            {
                throw new FormatException("StartTime element is missing");
            }
            long fromTimelong;
            if (long.TryParse(fromTimestr, out fromTimelong))
            {
                fromTime = new PQZDateTime(fromTimelong);
            }

            // EndTime follows the same rules, and non-numeric text leaves toTime at
            // PQZDateTime.MaxValue.
            string toTimestr = reader.ReadElementString(InvestigationXMLAttributes.EndTime.ToString());
            reader.MoveToContent();
            if (String.IsNullOrEmpty(toTimestr))
            {
                throw new FormatException("EndTime element is missing");
            }
            long toTimelong;
            if (long.TryParse(toTimestr, out toTimelong))
            {
                toTime = new PQZDateTime(toTimelong);
            }

            // Resolution is required and holds either a number or the name of an
            // IntervalSynchronized member.
            string syncIntervalStr = reader.ReadElementString(InvestigationXMLAttributes.Resolution.ToString());
            reader.MoveToContent();
            if (String.IsNullOrEmpty(syncIntervalStr))
            {
                throw new FormatException("SyncInterval element is missing");
            }

            bool isTimeSynced = false;
            double syncEvery;
            IntervalSynchronized syncType;
            // A number is tried first with the invariant culture, so "0.5" gives SyncInterval(0.5)
            // whatever the current locale's decimal separator is.
            if (double.TryParse(syncIntervalStr, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out syncEvery))
            {
                syncInterval = new SyncInterval(syncEvery);
            }
            else if (Enum.TryParse(syncIntervalStr, out syncType))
            {
                // Reached only when the text is not a number but does name an IntervalSynchronized
                // member.
                syncInterval = new SyncInterval(syncType);

                // Only named intervals other than the two event-based ones mark the view as
                // time-synced, and numeric intervals never do; for example, "EventBasedMs" is not
                // time-synced.
                if (syncType != IntervalSynchronized.EventBasedTime && syncType != IntervalSynchronized.EventBasedMs)
                {
                    isTimeSynced = true;
                }
            }
            else
            {
                // Text that is neither a number nor a member name throws, and the calling loop
                // then skips this view or container.
                throw new FormatException("SyncInterval");
            }

            // The view is built after all header elements are read, so that each chart read next
            // can be given its ParentViewDataSource.
            var viewSource = new InvestigationViewDataSource(viewType, fromTime, toTime, syncInterval);
            viewSource.TimeRanges = timeRanges;
            viewSource.ID = id;
            viewSource.DisplayName = displayName;
            viewSource.IsSelected = isSelected;
            viewSource.ViewDisplaySettings = viewDisplaySettings;

            // Charts is optional and is the last element before the View end tag.
            var charts = ReadInvestigationViewCharts(reader, dataService);
            foreach (var chart in charts)
            {
                chart.ParentViewDataSource = viewSource;
                viewSource.ChartsContainer.Add(chart);

                // Because IsSyncWithData is checked first, only the first qualifying chart sets
                // the sync data; phasor and event bar charts are passed over, and only
                // MeasurementParametersChartDataSource charts can qualify.
                if (isTimeSynced && !viewSource.TimeSyncObj.IsSyncWithData && chart.ChartType != ChartDisplayType.PhasorParameters && chart.ChartType != ChartDisplayType.EventsBarChart2D)
                {
                    var c = chart as MeasurementParametersChartDataSource;
                    if (c != null)
                    {
                        // Only the first parameter series is inspected; an empty parameter list
                        // makes First throw, which fails the view and sends it to the caller's
                        // catch.
                        SeriesData data = c.GetAllParameterSeriesDataSourceList().First().Data as SeriesData;
                        if (data != null && data.Points != null && data.Points.Count > 0)
                        {
                            viewSource.TimeSyncObj.IsSyncWithData = true;
                            viewSource.TimeSyncObj.StartTimeOfData = fromTime;
                            viewSource.TimeSyncObj.Step = PQZTimeSpan.FromSeconds(syncInterval.TimeIntervalInSec);
                            viewSource.TimeSyncObj.NumberOfPoints = data.Points.Count;
                            // The end is the start plus step times point count; for example, a
                            // 1-second interval with 600 points gives an end 600 seconds after
                            // fromTime, expressed in TelroLor ticks, with the cast dropping any
                            // fractional tick.
                            viewSource.TimeSyncObj.EndTimeOfData = viewSource.TimeSyncObj.StartTimeOfData.AddPQZDateTimeTicks((long)(viewSource.TimeSyncObj.Step.TicksTelroLor * data.Points.Count));
                        }
                    }
                }
            }

            // Closes the View element, so the caller's reader is left on whatever follows it.
            reader.ReadEndElement();
            reader.MoveToContent();

            return viewSource;
        }
        /// <summary>
        /// Reads Multiple Time Ranges for analysis area and kept id to check Which time range was removed and which time range was added.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static Dictionary<Guid, Tuple<PQZDateTime, PQZDateTime, Color, string>> ReadInvestigationViewTimeRanges(XmlReader reader)
        {
            // Ranges are keyed by their TimeRangeID, which lets callers compare old and new keys
            // to find added or removed ranges.
            var timeRanges = new Dictionary<Guid, Tuple<PQZDateTime, PQZDateTime, Color, string>>();

            //check if analysisrange element is present
            if (reader.IsStartElement(InvestigationXMLAttributes.TimeRanges.ToString()))
            {
                // check if there are any nested elements
                // exit if there aren't
                if (reader.IsEmptyElement)
                {
                    // A self-closing TimeRanges element is consumed whole, because it has no end
                    // tag to match.
                    reader.ReadElementString(InvestigationXMLAttributes.TimeRanges.ToString());
                    reader.MoveToContent();
                }
                else
                {
                    reader.ReadStartElement(InvestigationXMLAttributes.TimeRanges.ToString());
                    reader.MoveToContent();
                    // Recovery depth for skipping a failed TimeRange without leaving the
                    // TimeRanges level.
                    var recordDepth = reader.Depth;

                    // read through all time ranges
                    while (reader.IsStartElement(InvestigationXMLAttributes.TimeRange.ToString()))
                    {
                        try
                        {
                            reader.ReadStartElement(InvestigationXMLAttributes.TimeRange.ToString());
                            reader.MoveToContent();
                            // A range without a TimeRangeID element is keyed by Guid.Empty.
                            Guid timeRangeID = Guid.Empty;

                            if (reader.Name == InvestigationXMLAttributes.TimeRangeID.ToString())
                            {
                                string idStr = reader.ReadElementString(InvestigationXMLAttributes.TimeRangeID.ToString());
                                reader.MoveToContent();

                                if (string.IsNullOrEmpty(idStr))
                                {
                                    throw new FormatException("TimeRange ID value is missing");
                                }

                                timeRangeID = new Guid(idStr);
                            }

                            var timeRange = ReadInvestigationViewTimeRange(reader);
                            // Dictionary.Add throws on a repeated key, and the catch below then
                            // skips that range, so of two ranges without an ID only the first is
                            // kept.
                            timeRanges.Add(timeRangeID, timeRange);
                            reader.ReadEndElement();
                            reader.MoveToContent();
                        }
                        catch
                        {
                            // Skips the rest of the failed TimeRange so the loop resumes at the
                            // next sibling.
                            ScanToEndAttribute(reader, InvestigationXMLAttributes.TimeRange, recordDepth);
                        }

                    }

                    reader.ReadEndElement();
                    reader.MoveToContent();
                }
            }

            return timeRanges;
        }
        /// <summary>
        /// Read time range from xml.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static Tuple<PQZDateTime, PQZDateTime, Color,string> ReadInvestigationViewTimeRange(XmlReader reader)
        {

            // Every element of a range is optional, and these values are returned for any that are
            // absent.
            PQZDateTime fromTime = PQZDateTime.MinValue;
            PQZDateTime toTime = PQZDateTime.MaxValue;
            Color color = default(Color);
            string customName = string.Empty;

            if (reader.Name == InvestigationXMLAttributes.StartTime.ToString())
            {
                string fromTimestr = reader.ReadElementString(InvestigationXMLAttributes.StartTime.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(fromTimestr))
                {
                    throw new FormatException("StartTime element is missing");
                }
                long fromTimelong;
                // Non-numeric text keeps the MinValue default, while empty text has already thrown
                // above.
                if (long.TryParse(fromTimestr, out fromTimelong))
                {
                    fromTime = new PQZDateTime(fromTimelong);
                }

            }

            if (reader.Name == InvestigationXMLAttributes.EndTime.ToString())
            {
                string toTimestr = reader.ReadElementString(InvestigationXMLAttributes.EndTime.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(toTimestr))
                {
                    throw new FormatException("EndTime element is missing");
                }
                long toTimelong;
                if (long.TryParse(toTimestr, out toTimelong))
                {
                    // Same rule for the end time, whose default is MaxValue.
                    toTime = new PQZDateTime(toTimelong);
                }

            }

            if (reader.Name == InvestigationXMLAttributes.Color.ToString())
            {
                var codedStr = reader.ReadElementString(InvestigationXMLAttributes.Color.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(codedStr))
                {
                    throw new FormatException("Color of TimeRange is missing");
                }

                // ColorConverter accepts colour names such as "Red" as well as hex forms, throws
                // FormatException for other text, and returns an object, hence the cast.
                color = (Color)ColorConverter.ConvertFromString(codedStr);

            }

            if (reader.Name == InvestigationXMLAttributes.CustomName.ToString())
            {
                var customNameStr = reader.ReadElementString(InvestigationXMLAttributes.CustomName.ToString());
                reader.MoveToContent();
                if (customNameStr==null)
                {
                    throw new FormatException("Custom name of TimeRange is null");
                }

                // An empty CustomName element yields an empty string, which is accepted as the
                // name.
                customName= customNameStr;

            }

            return new Tuple<PQZDateTime, PQZDateTime,Color, string>(fromTime, toTime,color, customName);
        }
        /// <summary>
        /// Fills the given settings object from optional elements in a fixed order; each TryParse
        /// writes directly into a field, and a failed parse writes false or the enum's default
        /// value, replacing whatever the object held before.
        /// </summary>
        private static void ReadViewDisplaySettings(XmlReader reader, ViewDisplaySettings viewDisplaySettings)
        {
            if (reader.Name == InvestigationXMLAttributes.IsLegendBoxVisible.ToString())
            {
                var isLegendBoxVisibleStr = reader.ReadElementString(InvestigationXMLAttributes.IsLegendBoxVisible.ToString());
                reader.MoveToContent();
                // A value other than "True" or "False" (case-insensitive) sets the field to false.
                bool.TryParse(isLegendBoxVisibleStr, out viewDisplaySettings.IsLegendBoxVisible);
            }

            if (reader.Name == InvestigationXMLAttributes.IsCurveModeEnabled.ToString())
            {
                var isCurveModeEnabledStr = reader.ReadElementString(InvestigationXMLAttributes.IsCurveModeEnabled.ToString());
                reader.MoveToContent();
                // This element feeds the CurveMode enum field and is parsed as a member name or
                // number.
                Enum.TryParse(isCurveModeEnabledStr, out viewDisplaySettings.CurveMode);
            }

            if (reader.Name == InvestigationXMLAttributes.NavigationMode.ToString())
            {
                var navigationModeEnumStr = reader.ReadElementString(InvestigationXMLAttributes.NavigationMode.ToString());
                reader.MoveToContent();
                Enum.TryParse(navigationModeEnumStr, out viewDisplaySettings.NavigationMode);
            }

            if (reader.Name == InvestigationXMLAttributes.DisplayMode.ToString())
            {
                var displayModeEnumStr = reader.ReadElementString(InvestigationXMLAttributes.DisplayMode.ToString());
                reader.MoveToContent();
                Enum.TryParse(displayModeEnumStr, out viewDisplaySettings.ChartDisplayMode);
            }

            if (reader.Name == InvestigationXMLAttributes.IsHorizontalCrosshair.ToString())
            {
                var trendChartHorizontalCrosshairEnumStr = reader.ReadElementString(InvestigationXMLAttributes.IsHorizontalCrosshair.ToString());
                reader.MoveToContent();
                Enum.TryParse(trendChartHorizontalCrosshairEnumStr, out viewDisplaySettings.TrendChartHorizontalCrosshairMode);
            }

            if (reader.Name == InvestigationXMLAttributes.BackgroundColor.ToString())
            {
                var codedStr = reader.ReadElementString(InvestigationXMLAttributes.BackgroundColor.ToString());
                reader.MoveToContent();

                if (String.IsNullOrEmpty(codedStr))
                {
                    throw new FormatException("BackgroundColor type element is missing");
                }

                // An empty BackgroundColor throws, which fails the whole view, while a missing
                // element keeps the existing colour.
                viewDisplaySettings.ChartsBackgroundColor = (Color)ColorConverter.ConvertFromString(codedStr);
            }

            if (reader.Name == InvestigationXMLAttributes.BestFitMode.ToString())
            {
                var bestFitEnumStr = reader.ReadElementString(InvestigationXMLAttributes.BestFitMode.ToString());
                reader.MoveToContent();
                Enum.TryParse(bestFitEnumStr, out viewDisplaySettings.BestFitMode);
            }
            
            if (reader.Name == InvestigationXMLAttributes.StartOfRealTimeData.ToString())
            {
                var startOfRealTimeDataStr = reader.ReadElementString(InvestigationXMLAttributes.StartOfRealTimeData.ToString());
                reader.MoveToContent();

                long startOfRealTimeData;
                // Unlike the other settings, this field changes only when parsing succeeds, and
                // the value is read as a raw tick count with the invariant culture.
                if (long.TryParse(startOfRealTimeDataStr, NumberStyles.Any, CultureInfo.InvariantCulture, out startOfRealTimeData))
                {
                    viewDisplaySettings.StartOfRealTimeData = new PQZDateTime(startOfRealTimeData);
                }
            }
        }

        /// <summary>
        /// Reads the optional Charts element into a list of chart data sources, skipping any chart
        /// that fails.
        /// </summary>
        private static List<ChartDataSourceBase> ReadInvestigationViewCharts(XmlReader reader, IDataService dataService)
        {
            var chartDataSources = new List<ChartDataSourceBase>();

            if (reader.IsStartElement(InvestigationXMLAttributes.Charts.ToString()))
            {
                // check if there are any nested elements
                // exit if there aren't
                if (reader.IsEmptyElement)
                {
                    // A self-closing Charts element is consumed in one step, because it has no end
                    // tag.
                    reader.ReadElementString(InvestigationXMLAttributes.Charts.ToString());
                    reader.MoveToContent();
                }
                else
                {
                    reader.ReadStartElement(InvestigationXMLAttributes.Charts.ToString());
                    reader.MoveToContent();
                    // Depth of the first Chart, used to skip a failed chart at the right level.
                    var recordDepth = reader.Depth;

                    // read through all charts
                    while (reader.IsStartElement(InvestigationXMLAttributes.Chart.ToString()))
                    {
                        try
                        {
                            // The Chart wrapper is opened and closed here, while
                            // ReadInvestigationViewChart reads only the content between its tags.
                            reader.ReadStartElement(InvestigationXMLAttributes.Chart.ToString());
                            reader.MoveToContent();

                            var chartDataSource = ReadInvestigationViewChart(reader, dataService);
                            chartDataSources.Add(chartDataSource);
                            reader.ReadEndElement();
                            reader.MoveToContent();
                        }
                        catch
                        {
                            // Skips the remainder of the failed Chart so that the following charts
                            // are still read.
                            ScanToEndAttribute(reader, InvestigationXMLAttributes.Chart, recordDepth);
                        }
                    }

                    reader.ReadEndElement();
                    reader.MoveToContent();
                }
            }

            return chartDataSources;
        }
    }
}
