/*
 * Prism event whose payload is a field-only drill-in request: source chart and view, chart type, a
 * DrillInAction and several X values, all set directly by the publisher.
 */
using FENROBEX.CommonUI.Enums;
using Microsoft.Practices.Prism.Events;
using System;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
    public class InvestigationDrillInEvent : CompositePresentationEvent<InvestigationDrillInEventArgs>
    {
    }

    public class InvestigationDrillInEventArgs
    {
        #region public fields
        
        public Guid SourceChartID;
        public Guid SourceViewID;
        public ChartDisplayType ChartType;
        public DrillInAction Action;
        public double XCurrentValue;
        public double XStartValue;
        #endregion


        /// <summary>
        /// Kept next to XCurrentValue and XStartValue and not tied to them here; any consistency
        /// between the two sets is up to the publisher.
        /// </summary>
        public double XDiagramCurrentValue;
        public double XDiagramStartValue;
        public double XEndIntervalValue;

    }
}
