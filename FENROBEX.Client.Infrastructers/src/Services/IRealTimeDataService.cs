/*
 * Contract for real-time data: setting the requested parameters per server and components, reading
 * a component's parameters, starting the service, and holding the selected event classes and the
 * fault-tracking time period.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Client.Infrastructers.Services
{
    public interface IRealTimeDataService
    {
        Task<PQZStatus> SetRTParametersAsync(IEnumerable<MeasurementParameterBase> parameterToRequest, ServerCompositeKey serverKey, List<Guid> components);
        IEnumerable<MeasurementParameterBase> GetListOfParametersFromComponent(ServerCompositeKey serverKey, Guid component);
        void Start();
        /// <summary>
        /// GetSelectedEvents returns the selection as a HashSet, so each event class appears in it
        /// at most once.
        /// </summary>
        void SetEvent(FENROBEX.Data.Events.Enums.EventClass eventClass, bool isSelected);
        void SetTimeInterval(FaultLocationTimePeriod value);
        HashSet<FENROBEX.Data.Events.Enums.EventClass> GetSelectedEvents();
        FaultLocationTimePeriod GetFaultsTrackingTimePeriod();
        Task InvokeRefreshEvents();
        /// <summary>
        /// Keyed by component Guid, with each entry holding the new parameter list for that
        /// component on the given Server.
        /// </summary>
        void UpdateRTParamsForElectricalDiagram(Server server, Dictionary<Guid, List<MeasurementParameterBase>> newParams);
    }
}
