/*
 * Saves component positions per server, each call returning a PQZStatus. Geographic positions are
 * lists of component ID and location pairs. Line diagram positions are keyed first by one Guid,
 * then by another.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.OverviewModule.Services
{
	public interface IOverviewService
	{
		PQZStatus SaveGeoMapComponentsCoordinates(Dictionary<ServerCompositeKey, List<Tuple<Guid, ComponentLocation>>> componentLocations);

		PQZStatus SaveLineDiagramComponentsCoordinates(Dictionary<ServerCompositeKey, Dictionary<Guid, Dictionary<Guid, LineDiagramLocation>>> datasource);
	}
}
