using Microsoft.Practices.Prism.Events;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using System;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
    /// <summary>
    /// Adds no members; only its type tells handlers the new investigation is based on PQ.
    /// </summary>
    public class CreateNewInvestigationBasedOnPQEventArgs:AddEventInvestigationViewEventArgs
    {       
    }

    /// <summary>
    /// Carries the event item, its data source and the chart type for an event action.
    /// </summary>
    public class EventsActionButtonEventArgs : ChartManipulationEventArgsBase
    {
        
        /// <summary>
        /// Stays 0 unless the publisher sets it.
        /// </summary>
        public long EventItemID { get; set; }

        public EventDataSource EventDataSource { get; set; }

        public ChartDisplayType ChartType { get; set; }

    }

    /// <summary>
    /// Carries only the event item ID whose action button content changes.
    /// </summary>
    public class EventsActionButtonContentChangeEvent: CompositePresentationEvent<EventsActionButtonContentChangeEventArgs>
    {
    }

    /// <summary>
    ///  To support adding a event to Investigatoni, Need to double click on the create button,must send this event to current investigation
    ///     chart container view model, propagete the event to the specific chart view model, 
    ///     finally defintion the action from this specific chart view model
    /// </summary>
    public class EventsActionButtonContentChangeEventArgs
    {
        public long EventItemID { get; set; }
      
    }

    public class EventsActionButtonEvent : CompositePresentationEvent<EventsActionButtonEventArgs>
    {

    }

    /// <summary>
    /// Carries the new time range display names for one source view.
    /// </summary>
    public class RenameTimeRangeEvent : CompositePresentationEvent<RenameTimeRangeEventArgs>
    {
    }

    public class RenameTimeRangeEventArgs
    {
        public Guid SourceViewID;
        /// <summary>
        /// The list is shared as given; handlers see any later changes to it.
        /// </summary>
        public System.Collections.Generic.List<FENROBEX.Client.Infrastructers.CustomControls.LegendItemDisplayName> TimeRangeList;
    }

}
