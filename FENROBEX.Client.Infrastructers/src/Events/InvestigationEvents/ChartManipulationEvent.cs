using Microsoft.Practices.Prism.Events;
using System;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
    /// <summary>
    /// Base of chart payloads; names the owning investigation view.
    /// </summary>
    public class ChartManipulationEventArgsBase
    {
        public ChartManipulationEventArgsBase()
        {
            // Defaults to true; publishers of a chart for a new investigation must set it to
            // false.
            IsBasedOnExistingInvestigation = true;
        }
        /// <summary>
        /// the containing investigatoni id to which this chart belongs.
        /// </summary>
        public Guid InvestigationViewID { get; set; }
        
        /// <summary>
        /// Default = true;
        /// This flag should be set manually to false
        /// to prevent the event to be caught by chart container of base investigation,
        /// because in this occasion, the new chart is not to relate the original (On the same general "Investigation Tab".
        /// </summary>
        public bool IsBasedOnExistingInvestigation { get; set; }

    }

    /// <summary>
    /// Typed on the base class, so handlers check the runtime type to know which action was sent.
    /// </summary>
    public class ChartManipulationEvent : CompositePresentationEvent<ChartManipulationEventArgsBase>
    { }
}
