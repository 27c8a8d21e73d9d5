using System.Collections.Generic;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.ToStorage;
using FENROBEX.Node.DAL.ExportEventsCore;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.Node.DAL
{
    /// <summary>
    /// A queue of event IDs waiting to be exported, plus the event definitions.
    /// </summary>
    public interface IExportEvents
    {
        /// <summary>
        /// Inserts a new EventID into the main queue
        /// </summary>
        void InsertEventID(int EventID);

        /// <summary>
        /// Gets the next available event from the queue
        /// </summary>
        int? GetNextEventID();

        /// <summary>
        /// Removes an event from the main queue
        /// </summary>
        void RemoveEventID(int EventID);

        /// <summary>
        /// Changes the status of an event
        /// </summary>
        void ChangeEventStatus(int EventID, EventStatus NewStatus);

        /// <summary>
        /// Definitions can be looked up by event ID or by event code.
        /// </summary>
        EventDef GetEventDefinition(int EventID);

        EventDef GetEventDefinition(EventCode EventCode);
        List<EventDef> GetAllEventsDefinitions();
        List<EventCode> GetAllEventsCodes();

        /// <summary>
        /// Stores the given list of event definitions.
        /// </summary>
        void SetEventDefinitions(List<EventDef> Defs);
    }
}
