/*
 * Returns measurement parameter data for one component, network and feeder, with a status, as
 * containers of dictionaries mapping string keys to MeasurementParametersData.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.PQModule.Services
{
	public delegate void GetPQParametersDataCallback(ServerCompositeKey key, Guid component, uint network, uint feeder,
		PQZStatus status, IEnumerable<ObjectConfigurationContainer<string, Dictionary<string, MeasurementParametersData>>> parameters
	);
}
