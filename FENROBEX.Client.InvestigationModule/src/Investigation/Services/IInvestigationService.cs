using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using mpCommon = FENROBEX.CommonUI.Data;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using TelroLor;

namespace FENROBEX.Client.Investigation.Services {
    /// <summary>
    /// Callback with chart data grouped first by server key, then by component ID.
    /// </summary>
    public delegate void InvestigationViewChartDataCallback(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data);

    /// <summary>
    /// Data access for the investigation area. Most chart queries return one container per server,
    /// each holding data per component, and take a token so the request can be cancelled.
    /// </summary>
    public interface IInvestigationService {
        /// <summary>
        /// retrieves the data service
        /// </summary>
        IDataService GetDataService();

        /// <summary>
        /// retrieves the communication service
        /// </summary>
        ICommunicationService GetCommunicationService();

        /// <summary>
        /// retrieves the component name
        /// </summary>
        string GetComponentName(string serverURL, Guid componentID);

        /// <summary>
        /// retrieves the component image
        /// </summary>
        BitmapImage GetComponentImage(string serverURL, Guid componentID);

        /// <summary>
        /// Gets component electrical configuration
        /// </summary>
        /// <param name="serverURL">Server URL</param>
        /// <param name="componentID">Component ID</param>
        /// <returns>System electrical map for selected component</returns>
        Task<SystemElectricalMap> GetComponentSystemElectricalMapAsync(string serverURL, Guid componentID);

        /// <summary>
        /// Gets component parameters
        /// </summary>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <param name="components">List of component and server keys for selected components </param>
        /// <returns>List of all supported parameters for selected components with the resolutions data for this measurement</returns>
        Task<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Tuple<string, Guid>, ConfigurationParameterAndValueContainer>>>>> GetComponentsParametersAsync(PQZDateTime startTime, PQZDateTime endTime,
            IEnumerable<Tuple<string, Guid>> components);

        /// <summary>
        /// Gets the earliest and latest data times found across the given components, returned as a
        /// start/end pair together with a status.
        /// </summary>
        Task<FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>> GetComponentsDataStartEndTimeAsync(IEnumerable<Tuple<string, Guid>> components, CancellationToken ct);

        /// <summary>
        /// Retrieves the measurement parameters data for the investigation chart
        /// </summary>
        /// <param name="chartDataSource">The chart source for the parameters data</param>
        /// <param name="ct">Cancellation token</param>
        /// <param name="whishedNumOfPoints">wished number of ponts. Zero means no refactoring of results will be made.</param>
        /// <returns>List of data containers (1 per each server)</returns>
        Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartMeasurementDataAsync(
            MeasurementParametersChartDataSource chartDataSource, CancellationToken ct, int whishedNumOfPoints = 0, bool isForceBinary = false);

        /// <summary>
        /// Retrieves the measurement parameters data for the real time chart
        /// </summary>
        /// <param name="chartDataSource">The chart source for the parameters data</param>
        /// <param name="ct">Cancellation token</param>
        /// <param name="whishedNumOfPoints">wished number of ponts. Zero means no refactoring of results will be made.</param>
        /// <returns>List of data containers (1 per each server)</returns>
        Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetRealTimeChartMeasurementDataAsync(
            MeasurementParametersChartDataSource chartDataSource, CancellationToken ct, int whishedNumOfPoints = 0);

        /// <summary>
        /// stop real time session
        /// </summary>
        void StopRealTimeSession(MeasurementParametersChartDataSource chartDataSource, CancellationToken ct);

        /// <summary>
        /// Retrieves the measurement parameters data for the Trend Chart
        /// </summary>
        /// <param name="chartDataSource">The chart source for the parameters data</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>List of data containers (1 per each server)</returns>
        Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetTrendChartSummaryDataAsync(
            MeasurementParametersChartDataSource chartDataSource, CancellationToken ct);

        /// <summary>
        /// Retrieves the measurement parameters data for the investigation Scatter chart by X and Y parameters
        /// </summary>
        /// <param name="chartDataSource">The chart source for the parameters data</param>
        /// <param name="ct">Cancellation token</param>
        /// <param name="whishedNumOfPoints">wished number of ponts. Zero means no refactoring of results will be made.</param>
        /// <returns>List of data containers (1 per each server)</returns>
        Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartScatterParametersDataAsync(
            ScatterParametersChartDataSource chartDataSource, CancellationToken ct, int whishedNumOfPoints = 0);

        /// <summary>
        /// Retrieves the event data for the investigation chart
        /// </summary>
        /// <param name="chartDataSource">the chart source for the event data</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>List of data containers (1 per each server)</returns>
        Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartEventDataAsync(
            EventsChartDataSource chartDataSource, CancellationToken ct);

        /// <summary>
        /// Each input entry is a server, a component and an id. Each output entry adds the served
        /// value to that entry as a double.
        /// </summary>
        Task<List<Tuple<string, Guid, uint, double>>> GetCustomerServedParameter(List<Tuple<string, Guid, uint>> feedersList);

        /// <summary>
        /// Retrieves the event data in confirmity with filter.
        /// </summary>
        /// <param name="chartDataSource">The chart source for the event data</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>List of data containers (1 per each server)</returns>
        Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartScatterEventDataAsync(
            ScatterEventsChartDataSource chartDataSource, CancellationToken ct);

        /// <summary>
        /// Retrieves the statistical data for the investigation Statistics chart
        /// </summary>
        /// <param name="chartDataSource">The chart source for statistics</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>List of data containers (1 per each server)</returns>
        Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartStatisticsDataAsync(
            StatisticsChartDataSource chartDataSource, CancellationToken ct);

        /// <summary>
        /// Retrieves the measurement parameters data for the investigation Cyclic Histogram chart
        /// </summary>
        /// <param name="chartDataSource">The chart source for the parameters data</param>
        /// <param name="ct">Cancellation token</param>
        /// <returns>List of data containers (1 per each server)</returns>
        Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartCyclicHistogramDataAsync(
            MeasurementParametersChartDataSource chartDataSource, CancellationToken ct);

        /// <summary>
        /// Retrieves the measurement parameters data for the investigation Summary chart
        /// When the whishedNumOfPoints parameter is specified (>1) - the resolution will be calculated according to time interval and whishedNumOfPoints.
        /// </summary>
        /// <param name="chartDataSource">The chart source for the parameters data</param>
        /// <param name="ct">Cancellation token</param>
        /// <param name="whishedNumOfPoints">(to be ignored when the resolution != chartDataSource.Interval.ResolutionMSec). zero will be ignored</param>
        /// <returns>List of data containers (1 per each server)</returns>
        Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationViewChartSummaryDataAsync(
            MeasurementParametersChartDataSource chartDataSource, CancellationToken ct, int whishedNumOfPoints = 1, bool isForceBinary = false);

        /// <summary>
        /// Takes the paths of the dropped files and returns the configuration built from them,
        /// together with a status.
        /// </summary>
        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> AddInvestigationByDragAndDropFiles(StringCollection files);

        /// <summary>
        /// Despite the name, this returns the same nested server/component containers as the chart
        /// queries, not a SystemElectricalMap.
        /// </summary>
        Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetComponentsSystemElectricalMapAsync(
            PQZDateTime startTime, PQZDateTime endTime, IEnumerable<Tuple<string, Guid>> components, CancellationToken ct);

        /// <summary>
        /// cancels ongoing investigation chart data queries
        /// </summary>
        /// <param name="requestsIDs">query IDs to cancel</param>
        void CancelChartDataQuery(IEnumerable<Guid> requestsIDs);

        /// <summary>
        /// Returns events per component, grouped by a uint key. Only event classes in the filter
        /// set are queried. The electrical maps are keyed by component ID.
        /// </summary>
        Task<FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, Dictionary<uint, List<PQEvent>>>>>> GetEvents(HashSet<Tuple<string, Guid>> components, Dictionary<Guid, SystemElectricalMap> electricalMaps,
            PQZDateTime start, PQZDateTime end, HashSet<EventClass> filter);
        /// <summary>
        /// Lists the parameters a component supports within the given time range.
        /// </summary>
        Task<FENROBEXResultStatusPair<List<MeasurementParameterBase>>> GetSupportedParameters(ServerCompositeKey serverKey, Guid componentID, PQZDateTime start, PQZDateTime end);

        /// <summary>
        /// Gets percentile data for the given calculation, interval and percentile value.
        /// isForceBinary has the same meaning as in the other chart queries.
        /// </summary>
        Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetInvestigationPercentileChartMeasurementDataAsync(
            MeasurementParametersChartDataSource parametersChartDataSource, CancellationToken token, CalculationBase prmBase, SyncInterval interval, double percentile, bool isForceBinary);

        /// <summary>
        /// Gets the simple system electrical map of a single component.
        /// </summary>
        /// <param name="serverKey">The server key.</param>
        /// <param name="compID">The component identifier.</param>
        /// <returns>SimpleElectricalFeederMap.</returns>
        SimpleElectricalFeederMap GetComponentSimpleSystemElectricalMap(string serverKey, Guid compID);

        /// <summary>
        /// Get the components supported params for Real Time view
        /// </summary>
        Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetRealTimeSupportedParameters(
            IEnumerable<Tuple<string, Guid>> components, CancellationToken ct);

        /// <summary>
        /// Tries to build a preset from the first configuration file and the first data file.
        /// </summary>
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> TryGetComtradePreset(string firstConfName, string firstDataFile);
    }
}
