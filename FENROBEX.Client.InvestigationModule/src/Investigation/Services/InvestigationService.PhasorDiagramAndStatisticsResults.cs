/*
 * Fetches two kinds of data from measurement servers. One path groups a flat list of server URL,
 * component ID and mapping ID triples by URL and then by component, sends one instant
 * configuration request per component for the nominal voltage in kV of each mapping ID, and
 * flattens the replies into one tuple per mapping ID. The other path builds one statistics request
 * from the first server, first component and first measurement parameter of a chart data source
 * over the parent view's time range. Both use the data service to find the root server and its
 * session, and the communication service to send the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using FENROBEX.Data.Measurements;
using FENROBEX.Client.Investigation.ViewModels;
using TelroLor;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Events;

using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Statistics;

/// <summary>
/// 實做資料處理服務之<see cref="IInvestigationService"/>。
/// </summary>
namespace FENROBEX.Client.Investigation.Services
{
    /// <summary>
    /// 資料處理服務之實做。
    /// </summary>
    public partial class InvestigationService : IInvestigationService
    {
        #region  相量圖資料
        /// <summary>
        /// 根據參數群，背景計算相量圖NominalVoltageInKV參數。
        /// </summary>
        /// <param name="feedersList">伺服器URL、饋線ID與電壓監測對應ID的清單。</param>
        /// <returns><see cref="List{T}"/> 其<see cref="Tuple{T1, T2, T3, T4}"/> T1是server url string，T2是component guid，T3是voltage monitor mapping id，T4是nominal voltage in kv。</returns>
        public async Task<List<Tuple<string, Guid, uint, double>>> GetPhasorDiagramData(List<Tuple<string, Guid, uint>> feedersList)
        {
            FENROBEXRequest request = new FENROBEXRequest();
            // Maps each server URL to its components, and each component to the mapping IDs
            // requested for it; this grouping sets how many requests are sent, one per URL and
            // component pair.
            var urlCompMappingIDListListDictionary = new Dictionary<string, Dictionary<Guid, List<uint>>>();
            // Scratch dictionary that is filled for one URL, stored, and then replaced by a new
            // instance, so that no two URLs share the same dictionary object.
            Dictionary<Guid, List<uint>> mappingIDsPerCompDict = new Dictionary<Guid, List<uint>>();
            foreach (var trio in feedersList)
            {
                // Only the first triple seen for a URL does the grouping: it scans the whole list
                // for that URL, so later triples of the same URL find it already filled.
                if (!urlCompMappingIDListListDictionary.ContainsKey(trio.Item1))
                {
                    // A component appears here once for each triple that names it, so the
                    // ContainsKey check below is what keeps it from being added twice.
                    var comps = feedersList.Where(data => data.Item1 == trio.Item1)
                                            .Select(data => data.Item2)
                                            .ToList();

                    foreach (var comp in comps)
                    {
                        if (!mappingIDsPerCompDict.ContainsKey(comp))
                        {
                            // Mapping IDs are not deduplicated: a triple that appears twice in the
                            // input adds its ID twice and later yields two result tuples.
                            var mappingIds = feedersList.Where(data => (data.Item1 == trio.Item1 && data.Item2 == comp))
                                                         .Select(data => data.Item3);
                            mappingIDsPerCompDict.Add(comp, mappingIds.ToList());
                        }

                    }
                    urlCompMappingIDListListDictionary.Add(trio.Item1, mappingIDsPerCompDict);
                    // Without this fresh instance, the next URL's components would be added into
                    // the dictionary already stored for this URL.
                    mappingIDsPerCompDict = new Dictionary<Guid, List<uint>>();
                }
                else
                {
                    // Later triples of an already grouped URL arrive here; an entry is added only
                    // for a component or mapping ID not yet recorded.
                    var mappingIDsPerCompDictExists = urlCompMappingIDListListDictionary[trio.Item1];
                    if (urlCompMappingIDListListDictionary.ContainsKey(trio.Item1) && !mappingIDsPerCompDictExists.ContainsKey(trio.Item2))
                    {
                        var mappingIds = feedersList.Where(data => (data.Item1 == trio.Item1 && data.Item2 == trio.Item2))
                                                     .Select(data => data.Item3);
                        mappingIDsPerCompDict.Add(trio.Item2, mappingIds.ToList());
                        urlCompMappingIDListListDictionary[trio.Item1] = mappingIDsPerCompDict;
                        mappingIDsPerCompDict = new Dictionary<Guid, List<uint>>();
                    }
                    else
                    {
                        var mappings = mappingIDsPerCompDictExists[trio.Item2];
                        if (urlCompMappingIDListListDictionary.ContainsKey(trio.Item1) && mappingIDsPerCompDictExists.ContainsKey(trio.Item2) && !mappings.Contains(trio.Item3))
                        {

                            mappingIDsPerCompDict[trio.Item2].Add(trio.Item3);
                            urlCompMappingIDListListDictionary[trio.Item1] = mappingIDsPerCompDict;
                            mappingIDsPerCompDict = new Dictionary<Guid, List<uint>>();
                        }
                    }
                }
            }
            var resultList = new List<Tuple<string, Guid, uint, double>>();
            foreach (var url in urlCompMappingIDListListDictionary.Keys)
            {
                // The root server for the URL supplies the session ID placed on each request
                // below.
                Server server = _dataService.GetRootServerByURL(url);
                foreach (var pair in urlCompMappingIDListListDictionary[url])
                {

                    // A separate request with a new ID is built for every component, so a URL with
                    // three components costs three round trips.
                    FENROBEXRequest resturlcomp = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
                    var configValueList = new List<ConfigurationParameterBase>();
                    foreach (uint mappingID in pair.Value)
                    {
                        // One nominal voltage parameter per mapping ID, for a single feeder; the
                        // same objects are used again below as keys to read the reply.
                        var networkFeederConfig = new NetworkFeederConfiguration(
                        StandardConfigurationEnum.NominalVoltageInKV,
                        FENROBEXType.SingleFeeder,
                        mappingID,
                        false);
                        configValueList.Add(networkFeederConfig);

                    }
                    // All mapping IDs of one component travel in one record addressed to that
                    // component.
                    var getInstantConfigRecord = new GetInstantConfigurationRecord(pair.Key, configValueList);
                    resturlcomp.AddRecord(getInstantConfigRecord);
                    // Null is passed for both the cancellation token and the timeout, so this
                    // request cannot be cancelled by the caller.
                    var getIntantConfigurationResult = await _communicationService.RequestAsync(resturlcomp, url, default(CancellationToken?), default(TimeSpan?), true, "Get customer served params");
                    // Only the first record of the response is parsed, matching the single record
                    // added to the request.
                    var responseResult = Infrastructers.Utils.IfrastructuresUtils.ParseInstantConfigurationResponseRecord(getIntantConfigurationResult.Response.GetRecord(0));
                    double nominalvalue = 0;
                    // configValueList and pair.Value were filled in the same order, so index i
                    // ties each value to its mapping ID; for example, URL A and component C with
                    // IDs [5, 7] yield (A, C, 5, v5) and (A, C, 7, v7).
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        // A mapping ID the response has no value for gets NaN, as in
                        // GetCustomerServedParameter, and not 0.
                        if (!responseResult.Response.TryGetConfigurationValue(configValueList[i], out nominalvalue))
                        {
                            nominalvalue = double.NaN;
                        }
                        var res = new Tuple<string, Guid, uint, double>(url, pair.Key, pair.Value[i], nominalvalue);
                        resultList.Add(res);
                    }
                }
            }
            // Holds one tuple per grouped mapping ID; an empty input list returns an empty list
            // without sending any request.
            return resultList;
        }

        /// <summary>
        /// Requests statistics for one component only: the first server URL, the first component on
        /// it and the first measurement parameter of that component, over the parent view's start
        /// and end times. Each failure path returns a null payload with a status instead of
        /// throwing.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetStatisticsResults(MeasurementParametersChartDataSource chartDataSource,
                                                                                                            CancellationToken ct)
        {
            try
            {
                // 取得伺服器
                IEnumerable<string> serversURLs = chartDataSource.GetServersURLs();

                // 沒有在線路上伺服器，不做事
                if (serversURLs == null || serversURLs.Count() == 0)
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.ErrorNoAvailableServer);

                // 取出一台伺服器的URL，向其取饋線
                string serverURL = serversURLs.First();

                // 取得該伺服器上的饋線
                HashSet<Guid> tmpComponents = null;
                // Fails with ErrorNoAvailableFeeder both when the server has no component set and
                // when the set is empty; the short-circuit keeps Count from being read on a
                // missing set.
                if (!chartDataSource.TryGetServerComponents(serverURL, out tmpComponents) || tmpComponents.Count == 0)
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.ErrorNoAvailableFeeder);

                // 取第一台饋線
                Guid firstComponentID = tmpComponents.First();

                // 取得該區的第一個量測設定
                ComponentParametersContainer comParmContainer;
                // A missing or empty parameter container counts as a wrong argument, so the First
                // call below has an element to return.
                if (!chartDataSource.TryGetParameterContainer(firstComponentID, out comParmContainer) || comParmContainer.Count() == 0)
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.ErrorWrongArgument);
                MeasurementParameterDataSource measurementParameterDataSource = comParmContainer.GetParameterDataSourceList().First();

                // 取得該區的量測時間
                PQZDateTime startTime = chartDataSource.ParentViewDataSource.StartTime;
                PQZDateTime endTime = chartDataSource.ParentViewDataSource.EndTime;

                // The server is looked up again by URL; a URL the data service does not know ends
                // with ErrorNoAvailableServer.
                var server = _dataService.GetRootServerByURL(serverURL);


                if (server == null)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.ErrorNoAvailableServer);
                }
                // 造出一個Request物件
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                // The statistics record takes a list, but only one parameter is placed in it here.
                List<StatisticsMeasurementParameter> measurementParmList = new List<StatisticsMeasurementParameter>();

                // 一個量測設定
                StatisticsMeasurementParameter measurementParm = new StatisticsMeasurementParameter(measurementParameterDataSource.Parameter, 0, 0);

                measurementParmList.Add(measurementParm);

                // 一個record，設定要求統計值
                GetStatisticsRecord getStatisticsRecord = new GetStatisticsRecord(firstComponentID, startTime, endTime, measurementParmList, CalculationTypeEnum.Interpolar);
                request.AddRecord(getStatisticsRecord);

                // 一個Task回傳Response物件
                var result = await _communicationService.RequestAsync(request, serverURL, ct, default(TimeSpan?), true, INVESTIGATION_MODULE_HISTOGRAM_QUERY_PREFIX);

                CyclicHistogramData cyclicHistogramValueData = new CyclicHistogramData();
                // The as cast yields null if record 0 is not a StatisticsRecord; reading
                // StatisticsValues from it then throws, and the catch turns that into
                // ErrorWrongArgument.
                var statisticsRecored = result.Response.GetRecord(0) as StatisticsRecord;
                // 從response取出record出來import
                var statisticsData = new ComponentStatisticsData();
                statisticsData.StatisticsValues = statisticsRecored.StatisticsValues;
                // The nested result holds one URL entry containing one component entry, both
                // marked OK.
                var resultUrlComRecord = new HashSet<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>();
                resultUrlComRecord.Add(new ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>(serverURL, PQZStatus.OK,
                    new List<ObjectConfigurationContainer<Guid, IComponentData>>() { new ObjectConfigurationContainer<Guid, IComponentData>(firstComponentID, PQZStatus.OK, statisticsData) }));
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(resultUrlComRecord, PQZStatus.OK);
            }
            catch
            {
                // The bare catch maps any exception, whether thrown by the request or while
                // reading the reply, to ErrorWrongArgument with no data.
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.ErrorWrongArgument);
            }
        }
        #endregion
    }
}
