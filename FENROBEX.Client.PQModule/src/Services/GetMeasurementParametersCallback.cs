/*
 * Receives the result of IPQService.GetMeasurementParameters, which starts loading and reports
 * back through this callback.
 */
using System;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer.Records;

namespace FENROBEX.Client.PQModule.Services
{
	public delegate void GetMeasurementParametersCallback(ServerCompositeKey key, Guid component, PQZStatus status, string commplianceParameterName,
		FENROBEXRecordBase parameters);
}
