/*
 * Returns PQ results for one component, network and feeder: an overall status, compliance
 * containers keyed by string, and event lists keyed by Guid.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;

namespace FENROBEX.Client.PQModule.Services
{
	public delegate void GetPQDataCallback(ServerCompositeKey key, Guid component, 
		uint network, uint feeder, PQZStatus status, FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, ComplianceContainer>>> compliances,
		FENROBEXResultStatusPair<ObjectConfigurationContainer<Guid, IEnumerable<PQEvent>>> eventsData);
}
