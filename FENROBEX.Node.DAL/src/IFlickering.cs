/*
 * Contract for reading flickering records, either by time range, flickering type and phases or by
 * request, and for deleting flickering data in a range.
 */
using System;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.DAL.Request;

namespace FENROBEX.Node.DAL
{
    public interface IFlickering
    {
        FlickeringRecord GetFlickering(DateTime StartTime, DateTime EndTime, FlickeringType FlickeringType, CodesPhase[] Phases);
        FlickeringRecord GetFlickering(FlickeringRequest Request);

        int Delete(DateTime StartTime, DateTime EndTime);
    }
}
