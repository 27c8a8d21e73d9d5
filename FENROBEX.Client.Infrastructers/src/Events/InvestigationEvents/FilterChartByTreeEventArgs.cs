using System;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
    /// <summary>
    /// Filters a chart by a tree item being checked or unchecked.
    /// </summary>
    public class FilterChartByTreeEventArgs : ChartManipulationEventArgsBase
    {
        public Guid ChartID { get; set; }

       /// <summary>
       /// Server defined as base container
       /// to propagate by Investigation number
       /// and modify current investigation by the number.
       /// 
       /// It's not possible to set it up to the general,
       /// because Investigation Number (item in the list) is related to a specific server
       /// </summary>
        public string ServerKey { get; set; }

        public Guid ComponentID { get; set; }

        public InvestigationTreeItemType TreeItemType { get; set; }

        /// <summary>
        /// Typed like TreeItemType, so both use the same enum values.
        /// </summary>
        public InvestigationTreeItemType EventType { get; set; }

        /// <summary>
        /// Typed as object, so handlers must cast it according to TreeItemType.
        /// </summary>
        public object Value { get; set; }

        public bool IsChecked { get; set; }
    }
}
