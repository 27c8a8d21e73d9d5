/*
 * Async contract for energy series and billing, plus synchronous access to the billing map and
 * sync interval. InitEnergyObject receives the selected components, parameters, request settings
 * and a cancellation token, and returns only a status.
 */
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.TOU;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.CommonUI.Data;

namespace FENROBEX.Client.EnergyModule
{
    public interface IEnergyProxy
    {
        /// <summary>
        /// Components here are keyed by string, not by the ServerCompositeKey used in
        /// IEnergyDataSource.
        /// </summary>
        Task<PQZStatus> InitEnergyObject(Dictionary<string, List<Tuple<Guid, uint>>> selectedComponents,
            List<MeasurementParameterBase> parameters, EnergyRequestSettings requestSettings, CancellationToken token);
        /// <summary>
        /// groupBy and pivotBy choose two grouping axes for the returned series list.
        /// </summary>
        Task<FENROBEXResultStatusPair<List<SeriesBase>>> GetEnergyMeasurementSeries(GroupingType groupBy, GroupingType pivotBy, List<MeasurementParameterBase> parametersData, bool forceHourlyCalculation = false);
        /// <summary>
        /// Takes SelectedParametersData instead of the MeasurementParameterBase list used for
        /// measurement series, and the parameter list may be omitted (null by default).
        /// </summary>
        Task<FENROBEXResultStatusPair<List<SeriesBase>>> GetEnergyCostSeries(GroupingType groupBy, GroupingType pivotBy, List<SelectedParametersData> parametersData = null, bool forceHourlyCalculation = false);
        /// <summary>
        /// Each charge ID pairs a Guid with an int, unlike the uint in component tuples.
        /// </summary>
        Task<FENROBEXResultStatusPair<List<EnergyBillingObject>>> GetBilling(List<Tuple<Guid, int>> chargeIDs);
        Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData> GetBillingMap();
        SyncInterval GetSyncInterval();
    }
}
