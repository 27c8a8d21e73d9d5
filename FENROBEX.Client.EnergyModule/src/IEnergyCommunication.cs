/*
 * Contract for setting up energy data access: InitEnergyObject prepares it from selected
 * components, parameters and request settings, optionally also for a compare period, and GetProxy
 * returns the main or compare proxy.
 */
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace FENROBEX.Client.EnergyModule
{
    public interface IEnergyCommunication
    {
        Task<PQZStatus> InitEnergyObject(Dictionary<string, List<Tuple<Guid, uint>>> selectedComponents, List<MeasurementParameterBase> parameters, 
            EnergyRequestSettings requestSettings , bool initCompareProxy, CancellationToken token);

        IEnergyProxy GetProxy(bool isCompareTo = false);
    }
}
