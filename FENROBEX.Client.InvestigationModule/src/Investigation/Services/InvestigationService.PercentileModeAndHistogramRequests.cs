using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;

namespace FENROBEX.Client.Investigation.Services
{
    /// <summary>
    /// Request builders of the percentile mode and of the cyclic histogram chart, which the other pieces call.
    /// </summary>
    public partial class InvestigationService
    {
        /// <summary>
        /// First step of the percentile mode: one measurement record per component, its parameters asked at the
        /// chart interval and (in automatic mode) on the statistic base. si and cOldBase give back the sync interval
        /// and calculation base the chart's own parameters carry, so the response can be stored under them.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateGetChartMeasurementDataInPercentileModeRequestList(MeasurementParametersChartDataSource chartDataSource,
            long startTimePQZTicks, long endTimePQZTicks, IEnumerable<string> serversURLs, CalculationBase statisticBase, SyncInterval interval,
            out SyncInterval si, out CalculationBase cOldBase, bool isAuto, bool isForceBinary)
        {
            si = interval;
            cOldBase = statisticBase;
            bool isFirstParameter = true;

            CalculationTypeEnum calcType = isForceBinary ? CalculationTypeEnum.OnlyBinaryData : CalculationTypeEnum.ExcludingBadData;
            var requestsList = new List<Tuple<string, FENROBEXRequest>>();
            foreach (var serverURL in serversURLs)
            {
                var server = _dataService.GetRootServerByURL(serverURL);
                HashSet<Guid> serverComponents;
                if (server == null || !chartDataSource.TryGetServerComponents(serverURL, out serverComponents))
                    continue;

                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                foreach (var serverComponent in serverComponents)
                {
                    ComponentParametersContainer parameterContainer;
                    if (!chartDataSource.TryGetParameterContainer(serverComponent, out parameterContainer))
                        continue;

                    var measurementParameterBases = ChangePowerFactorParametersGroupIfNeeded(parameterContainer.GetAllParameters());
                    if (measurementParameterBases == null || !measurementParameterBases.Any())
                        continue;

                    var parameters = new List<MeasurementParameterBase>();
                    foreach (var parameter in measurementParameterBases)
                    {
                        if (isFirstParameter)
                        {
                            si = parameter.SyncInterval;
                            cOldBase = parameter.CalcultionBase;
                            isFirstParameter = false;
                        }
                        var requestParameter = parameter.Clone() as MeasurementParameterBase;
                        requestParameter.SyncInterval = interval;
                        if (isAuto)
                            requestParameter.CalcultionBase = statisticBase;
                        parameters.Add(requestParameter);
                    }

                    LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out uint? timeZoneID, out long utcOffsetInMinutes);
                    request.AddRecord(new GetBaseDataRecord(serverComponent, startTimePQZTicks, endTimePQZTicks, parameters, calcType, 0,
                        utcOffsetInMinutes, null, false, timeZoneID, false,
                        FENROBEXClientWorkspace.Instance.LocalizationSettings.WeekStartsAt.Day == WeekStartsAtEnum.Monday,
                        FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggingApproach, true));
                }
                requestsList.Add(new Tuple<string, FENROBEXRequest>(serverURL, request));
            }

            return requestsList;
        }

        /// <summary>
        /// One statistics request per server: a record per component asking the wave-cycle statistics of the chart's
        /// parameters over the view's period.
        /// </summary>
        private Dictionary<string, FENROBEXRequest> CreateGetCyclicHistogramChartDataRequestList(MeasurementParametersChartDataSource chartDataSource,
            long startTimePQZTicks, long endTimePQZTicks)
        {
            var requests = new Dictionary<string, FENROBEXRequest>();
            foreach (var serverURL in chartDataSource.GetServersURLs())
            {
                var server = _dataService.GetRootServerByURL(serverURL);
                HashSet<Guid> serverComponents;
                if (server == null || !chartDataSource.TryGetServerComponents(serverURL, out serverComponents))
                    continue;

                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                foreach (var componentID in serverComponents)
                {
                    ComponentParametersContainer parameterContainer;
                    if (!chartDataSource.TryGetParameterContainer(componentID, out parameterContainer))
                        continue;

                    var parameters = parameterContainer.GetAllParameters()
                        .Select(parameter => new StatisticsMeasurementParameter(parameter, float.MinValue, float.MaxValue)).ToList();
                    request.AddRecord(new GetStatisticsRecord(componentID, new PQZDateTime(startTimePQZTicks), new PQZDateTime(endTimePQZTicks),
                        parameters, CalculationTypeEnum.Interpolar));
                }
                requests[serverURL] = request;
            }

            return requests;
        }

        /// <summary>
        /// The cyclic histogram comes back as statistics values (one wave-cycle statistics value per parameter).
        /// </summary>
        private static void ParseChartCyclicHistogramDataResponse(SyncronizedMultiServerComponentDataContainer componentDataContainer,
            string serverKey, FENROBEXRequest request, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus)
        {
            ParseChartStatisticsDataResponse(componentDataContainer, serverKey, request, responseWithStatus);
        }
    }
}
