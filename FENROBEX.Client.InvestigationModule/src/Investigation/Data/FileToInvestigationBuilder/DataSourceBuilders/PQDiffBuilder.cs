/*
 * Turns a PQDIF file held on the server for one component into an investigation data source. The
 * single override first polls the server until the compressed PQDIF content arrives and parses. It
 * then fetches the system electrical map once. For each record, up to a cap, it builds a view
 * holding trend charts, harmonic charts and, when the record has events, an events chart. Every
 * request reuses the inherited component ID, server session and URL, and communication service. If
 * the PQDIF content or the map cannot be obtained, the method returns a null result with an error
 * status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Compression;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Protocols.PQDIF;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using FENROBEX.PQZxml;

namespace FENROBEX.Client.Investigation.Data.FileToInvestigationBuilder.DataSourceBuilders
{
    public class PQDiffBuilder : ComponentBasedFileBuilder
    {
        #region Constants
        /// <summary>
        /// Limits the trend and harmonic charts added to each view; any beyond ten are dropped. The
        /// events chart is added after this cap is applied, so a view can end up with eleven
        /// charts.
        /// </summary>
        private const int MAX_NUMBER_OF_CHARTS_PER_VIEW = 10;
        /// <summary>
        /// Limits the number of views: records after the fifteenth in the PQDIF container are
        /// ignored.
        /// </summary>
        private const int MAX_NUMBER_OF__VIEWS = 15;
        #endregion Constants

        #region Constructors
        public PQDiffBuilder(UploadFilesObject filesToUpload, CancellationToken cancellationToken) : base(filesToUpload, cancellationToken)
        {
        }
        #endregion Constructors

        #region Template Methods
        /// <summary>
        /// Returns a single investigation data source with one view per PQDIF record, or null with
        /// GENERAL_ERROR or ProgressCanceledByUser. The presetConfigurations argument is not read
        /// here; both server reads use fixed standard configuration parameters.
        /// </summary>
        protected override FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>> BuildDataSource(ConfigurationParameterAndValueContainer presetConfigurations)
        {
            #region Read PQDif file
            var readPQDifOK = false;

            string resultString = null; 
            PQDifRecordIfoContainer pqDifRecordIfoContainer = null;

            var timer = new Stopwatch();
            timer.Start();
            // Polling stops when the content parses, when the processing timeout elapses, or when
            // UploadingFilesIsFinished becomes true. If any of the last two ends the loop before a
            // successful read, the check after the loop turns it into GENERAL_ERROR.
            while (!readPQDifOK && timer.Elapsed < TIMEOUT_FOR_INVESTIGATION_FILE_PROCESSING && !UploadingFilesIsFinished)
            {
                // Cancellation and the error state are checked at the start of each pass, before
                // the sleep, so a pending cancel is noticed within about two seconds.
                if (CancellationToken.IsCancellationRequested)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>> (null, PQZStatus.ProgressCanceledByUser);
                }

                if (InErrorState)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.GENERAL_ERROR);
                }
                // Each request is preceded by a two-second wait, so even the first attempt is
                // delayed. With this spacing, a timeout of one minute allows roughly thirty
                // attempts.
                Thread.Sleep(2000);

                // Each attempt sends a new request with a fresh Guid that asks only for the PQDif
                // zip file content parameter of this component.
                var pqdifParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PQDifZipFileContent);
                var configParameters = new List<ConfigurationParameterBase>() { pqdifParameter};
                var getPqdifConfigRecord = new GetInstantConfigurationRecord(_componentID, configParameters);
                var request = new FENROBEXRequest(Guid.NewGuid(), _server.SessionID);
                request.AddRecord(getPqdifConfigRecord);

                var globalResult =
                    _investigationService.GetCommunicationService()
                     .Request(request, _server.URL);

                if (globalResult.ResponseStatus == PQZStatus.OK)
                {
                    // Only the first returned record is inspected. If it is not an
                    // InstantConfigurationRecord, the pass simply ends and polling continues.
                    var instantResult = globalResult.Response.GetRecords().First() as InstantConfigurationRecord;
                    if (instantResult != null)
                    {
                        resultString = instantResult.Configuration.GetConfigurationValue<string>
                        (StandardConfigurationEnum.PQDifZipFileContent);
                        // An empty or null content string is treated as "not ready yet" and leads
                        // to another pass rather than to an error.
                        if (!String.IsNullOrEmpty(resultString) )
                        {
                            try
                            {
                                // The content string is handed to PQZxmlReader in its compressed
                                // form. A parse exception is logged and the loop retries on the
                                // next pass instead of failing immediately.
                                pqDifRecordIfoContainer = PQZxmlReader.ReadPQDifRecords(resultString);
                                readPQDifOK = true;
                            }
                            catch (Exception e)
                            {
                                UILoggerUtils.LogException(e);
                            }
                        }
                    }
                }
            }

            if (!readPQDifOK)
            {
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.GENERAL_ERROR);
            }

            #endregion  Read PQDif file

            #region Extract Electrical map from DB   
            // The electrical map is requested once with no retry. A non-OK status, an unexpected
            // first record or an empty map string all leave electricalMap null, which ends the
            // build with GENERAL_ERROR.
            SystemElectricalMap electricalMap = null;

            var electricalMapParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SYSTEM_ELECTRICAL_MAP);
            var configParameters1 = new List<ConfigurationParameterBase>() { electricalMapParameter };
            var getElectricalMapConfigRecord = new GetInstantConfigurationRecord(_componentID, configParameters1);
            var request1 = new FENROBEXRequest(Guid.NewGuid(), _server.SessionID);
            request1.AddRecord(getElectricalMapConfigRecord);

            var globalResult1 =
                _investigationService.GetCommunicationService()
                 .Request(request1, _server.URL);

            if (globalResult1.ResponseStatus == PQZStatus.OK)
            {
                var instantResult = globalResult1.Response.GetRecords().First() as InstantConfigurationRecord;
                if (instantResult != null)
                {
                    var electricalMapAsString = instantResult.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.SYSTEM_ELECTRICAL_MAP);
                    if (!string.IsNullOrEmpty(electricalMapAsString))
                    {
                        electricalMap = new SystemElectricalMap(electricalMapAsString);
                    }
                }
            }
            if (electricalMap == null)
            {
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.GENERAL_ERROR);
            }

            #endregion


            #region Create InvestigationDataSource
            // This set holds only the (server URL, component) pair. It is given to the data source
            // and reused for any events chart that receives no events.
            var urlComponentsSet = new HashSet<Tuple<string, Guid>>() { new Tuple<string, Guid>(_server.URL, _componentID.Value) };
            var resultInvestigationDataSource = new InvestigationDataSource(urlComponentsSet);
            resultInvestigationDataSource.DisplayName = pqDifRecordIfoContainer.PQDIFName;

            for (int i = 0; i < pqDifRecordIfoContainer.Records.Count && i < MAX_NUMBER_OF__VIEWS; ++i)
            {
                var curRecord = pqDifRecordIfoContainer.Records[i];
                // Spreads the record's duration over the wished number of points. For example, a
                // record spanning 3600 seconds with 1000 wished points gives a 3.6 second interval
                // between measurements.
                var numberOfPointsPerChart = Globals.GetWishedNumOfPoints();
                var recordTimeLength =
                    new PQZTimeSpan((curRecord.EndTime - curRecord.StartTime));
                var timeBetween2Measurements =
                    new SyncInterval(recordTimeLength.TotalSeconds / numberOfPointsPerChart);

                var investigationViewDataSource = new InvestigationViewDataSource(ViewDisplayType.None,
                    new PQZDateTime(curRecord.StartTime), new PQZDateTime(curRecord.EndTime),
                    timeBetween2Measurements);
                investigationViewDataSource.DisplayName = curRecord.Name;

                // The electrical map decides which of the record's parameters, with their
                // quantities, are shown for this PQDIF representation.
                var parametersWithQuantities =
                     MeasurementParametersChartUtils.SelectParametersForPqdifRepresentation
                     (curRecord.Parameters, electricalMap);

                // Overwrites the sync interval of every selected parameter so that each chart
                // samples at the view's interval.
                foreach (var parameter in parametersWithQuantities)
                {
                    parameter.Parameter.SyncInterval = timeBetween2Measurements;
                }
                var standardParametersWithQuantities = new HashSet<MeasurementParamBaseWithQuantity>();
                var harmonicParametersWithQuantities = new HashSet<MeasurementParamBaseWithQuantity>();

                // A parameter goes to the harmonic set only if its group code parses as a Group
                // value that IsHarmonic reports as harmonic. Codes that do not parse fall into the
                // standard set.
                foreach (var parameter in parametersWithQuantities)
                {
                    Group group;
                    if (Enum.TryParse<Group>(parameter.Parameter.GroupCode, out group) 
                        && group.IsHarmonic())
                    {
                        harmonicParametersWithQuantities.Add(parameter);
                    }
                    else
                    {
                        standardParametersWithQuantities.Add(parameter);
                    }
                }
                #region  Process events file
                EventsChartDataSource eventsChartDataSource = null;
                // Events are fetched per record, only when the record says it contains them, and
                // only for that record's start-to-end time range.
                if (curRecord.IsContainsEvents)
                {
                    var request2 = new FENROBEXRequest(Guid.NewGuid(), _server.SessionID);
                    var getEventsInfoRecord = new GetEventsRecord(_componentID, curRecord.StartTime, curRecord.EndTime);
                    request2.AddRecord(getEventsInfoRecord);

                    // The same request also sets DDSParametersCode on the component to an empty
                    // list of uint values, typed as VSTRING.
                    var ddsConfiguration = new ConfigurationParameterAndValueContainer();
                    var value = new FENROBEXValue<ListValuesContainer<uint>>(new ListValuesContainer<uint>(), FENROBEXType.VSTRING);
                    var ddsParameter = new ConfigurationParameterAndValue(StandardConfigurationEnum.DDSParametersCode, value);
                    ddsConfiguration.Add(ddsParameter);
                    var setDdsConfigRecord = new SetInstantConfigurationRecord(_componentID, ddsConfiguration);
                    request2.AddRecord(setDdsConfigRecord);

                    var globalResult =
                      _investigationService.GetCommunicationService()
                          .Request(request2, _server.URL);
                    // Only the first response record is read as events. If the status is not OK,
                    // there are no records, or the cast fails, the view is still built, just
                    // without an events chart.
                    if (globalResult.ResponseStatus == PQZStatus.OK && globalResult.Response.RecordsCount > 0)
                    {
                        var validResult = globalResult.Response.GetRecord(0) as EventsRecord;
                        if (validResult != null)
                        {
                            eventsChartDataSource = new EventsChartDataSource(ChartDisplayType.Horizontal){ParentViewDataSource = investigationViewDataSource};

                            bool atLeastOneEvent = false;
                            foreach (var evnt in validResult.GetEventsContainer())
                            {
                                atLeastOneEvent = true;
                                eventsChartDataSource.AddDataSourceItem(new EventDataSource(_server.URL,
                                    _componentID.Value, evnt));
                            }

                            // An events chart with no events gets its URL and component set
                            // explicitly; otherwise those come from the event items added above.
                            if (!atLeastOneEvent)
                            {
                                eventsChartDataSource.SetURLAndComponents(urlComponentsSet);
                            }
                        }
                    }
                }
                #endregion Process events file

                var harmonicParamsChartDataSources =
                    MeasurementParametersChartUtils.
                    CreatePQDIFHarmonicParametersChartDataSourceFor(_componentID.Value, _server.URL,
                    electricalMap,
                harmonicParametersWithQuantities);

                var standardParametersDataSources = 
                    MeasurementParametersChartUtils.CreateParametersDataSources(_componentID.Value, 
                    _server.URL, electricalMap, standardParametersWithQuantities);

                var chartDataSourceList = MeasurementParametersChartUtils.CreateChartDataSourceList(new Dictionary<Guid, HashSet<MeasurementParameterDataSource>>
                {
                    {_componentID.Value, standardParametersDataSources}
                }, ChartDisplayType.Trend);

               

                // Trend charts come before harmonic charts, so when the cap applies, harmonic
                // charts are the first to be dropped.
                var restChartDataSources = chartDataSourceList.Concat(harmonicParamsChartDataSources);

                // Takes the smaller of the chart count and the cap; 13 available charts give 10,
                // while 4 give 4.
                var numOfCharts = restChartDataSources.Count() < MAX_NUMBER_OF_CHARTS_PER_VIEW ? restChartDataSources.Count() : MAX_NUMBER_OF_CHARTS_PER_VIEW;
                for (int j = 0; j < numOfCharts; ++j)
                {
                    {
                        // Each chart is linked back to its view before being added to the view's
                        // container.
                        restChartDataSources.ElementAt(j).ParentViewDataSource = investigationViewDataSource;
                        investigationViewDataSource.ChartsContainer.Add(restChartDataSources.ElementAt(j));
                    }
                }

                if (eventsChartDataSource != null)
                {
                    investigationViewDataSource.ChartsContainer.Add(eventsChartDataSource);
                }

                // The view and the data source are linked in both directions before the next
                // record is processed.
                investigationViewDataSource.ParentInvestigationDataSource = resultInvestigationDataSource;
                resultInvestigationDataSource.ViewDataSources.Add(investigationViewDataSource);
            }
            // The result always holds exactly one data source. Its view list is empty if the PQDIF
            // container has no records.
            var resultEnumerable = new List<InvestigationDataSource>() { resultInvestigationDataSource };
            return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(resultEnumerable, PQZStatus.OK);
            #endregion Create InvestigationDataSource
        }
        #endregion Template methods
    }
}
