namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure
{
    /// <summary>
    /// Actions that inform a subscriber where user performs a mouse click.
    /// </summary>
    public enum TimeRangeMeasureAction
    {
        /// <summary>
        /// Mouse wheel is clicked.
        /// </summary>
        WheelButtonDown,
        /// <summary>
        /// Mouse is moved over a control and at the same time its right button is still down.
        /// </summary>
        MouseMove,
        /// <summary>
        /// Mouse wheel button is up.
        /// </summary>
        WheelButtonUp,
        /// <summary>
        /// It resets drill in to the time range that user has chosen before or the default one.
        /// </summary>
        Reset,
        /// <summary>
        /// An user has set current drill in time range. Indicates that inspect time must be set to the certain value.
        /// </summary>
        SetCurrentTR,
        // Names the server and other parts use.
        StopMouseOver,
        StartMouseOver,
        SelectTimeRange
    }
}
