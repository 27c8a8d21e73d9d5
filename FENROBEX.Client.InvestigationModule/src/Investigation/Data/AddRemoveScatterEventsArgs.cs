/*
 * Carries one add or remove action applied to a whole sequence of event series sources at once.
 */
using System.Collections.Generic;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.CommonUI.Data;

namespace FENROBEX.Client.Investigation.Data {
    public struct AddRemoveScatterEventsArgs {
        public AddRemoveParameterActionType Action;
        public IEnumerable<EventsSeriesDataSource> EventsSeriesDataSource;
    }
}
