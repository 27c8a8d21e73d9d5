/*
 * Prism event whose payload is a field-only description of a drill-in-and-clone request: source
 * chart and view, chart type, action, several X values and a middle-click flag.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.CommonUI.Enums;
using System;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
    public class DrillInAndCloneViewEvent : CompositePresentationEvent<DrillInAndCloneViewEventArgs>
    {
    }

    public class DrillInAndCloneViewEventArgs
    {
        #region public fields
        public Guid SourceChartID;
        public Guid SourceViewID;
        public ChartDisplayType ChartType;
        public DrillInAndCloneViewAction Action;
        public double XCurrentValue;
        public double XStartValue;
        #endregion

        /// <summary>
        /// A second set of X values kept next to XCurrentValue and XStartValue; nothing here checks
        /// or relates them, and as public fields they hold whatever the publisher last wrote.
        /// </summary>
        public double XDiagramCurrentValue;
        public double XDiagramStartValue;
        public double XEndIntervalValue;

        public bool IsMiddleClick;
    }
}
