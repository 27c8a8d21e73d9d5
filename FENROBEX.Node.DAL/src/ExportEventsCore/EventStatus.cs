/*
 * Event states passed to IExportEvents.ChangeEventStatus: waiting for export, or a read error.
 */
using FENROBEX.DAL;
using FENROBEX.Node.Common.Configuration;
using FENROBEX.Logger;

namespace FENROBEX.Node.DAL.ExportEventsCore
{
    public enum EventStatus
    {
        WaitingForExport,
        ErrorReading
    }     
}
