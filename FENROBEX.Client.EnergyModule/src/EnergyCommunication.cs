/*
 * Keeps two separate energy proxies built from the same services and picks one by a boolean flag:
 * true selects the compare proxy, false the main one. A caller initializes a proxy through
 * InitEnergyObject, then gets that same proxy back from GetProxy by passing the matching flag.
 */
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Services;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Client.EnergyModule
{
	public class EnergyCommunication : IEnergyCommunication
	{
		IEnergyProxy _proxy;
		IEnergyProxy _compareProxy;

		public EnergyCommunication(IEnergyService energyService, IDataService dataService)
		{
			_proxy = new EnergyProxy(energyService, dataService);
			// This is a distinct instance from _proxy, so GetProxy(true) and GetProxy(false) never
			// return the same object.
			_compareProxy = new EnergyProxy(energyService, dataService);
		}

		public async Task<PQZStatus> InitEnergyObject(Dictionary<string, List<Tuple<Guid, uint>>> selectedComponents, List<MeasurementParameterBase> parameters, EnergyRequestSettings requestSettings, bool initCompareProxy, CancellationToken token)
		{
			if (initCompareProxy)
			{
				return await _compareProxy.InitEnergyObject(selectedComponents, parameters, requestSettings, token);
			}
			else
			{
				return await _proxy.InitEnergyObject(selectedComponents, parameters, requestSettings, token);
			}
		}
		public IEnergyProxy GetProxy(bool isCompareTo)
		{
			if (isCompareTo)
			{
				return _compareProxy;
			}
			else
			{
				return _proxy;
			}
		}

	}
}
