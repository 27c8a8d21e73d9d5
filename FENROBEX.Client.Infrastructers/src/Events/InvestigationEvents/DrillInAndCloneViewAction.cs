using FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
    /// <summary>
    /// Actions that inform a subscriber where user performs a mouse click.
    /// </summary>
    public enum DrillInAndCloneViewAction
    {
        /// <summary>
        /// Right button on a mouse is down.
        /// </summary>
        MouseRightButtonDown,
        /// <summary>
        /// Mouse is moved over a control and at the same time its right button is still down.
        /// </summary>
        MouseMove,
        /// <summary>
        /// Right button on a mouse is up.
        /// </summary>
        MouseRightButtonUp,
        /// <summary>
        /// It resets drill in to the time range that user has chosen before or the default one.
        /// </summary>
        Reset,
        // Names the server and other parts use.
        StartDraw,
        Moving,
        Finished,
        CloneView,
        Start,
        Stop,
        DrillAndCloneInProgress,
        AcrossTime
    }
}
