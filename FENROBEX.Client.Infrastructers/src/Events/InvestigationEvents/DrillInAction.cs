namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
    /// <summary>
    /// Actions that inform a subscriber about mouse operations on a drill in event.
    /// </summary>
    public enum DrillInAction
    {
        /// <summary>
        /// Primary pick event occures, left mouse button is pressed.
        /// </summary>
        MouseLeftButtonDown,
        /// <summary>
        /// Mouse is moved but left mouse button is still down.
        /// </summary>
        MouseMove,
        /// <summary>
        /// Left mouse button is released.
        /// </summary>
        MouseLeftButtonUp,
        /// <summary>
        /// It resets drill in to the selected center time period.
        /// </summary>
        Reset,
        /// <summary>
        /// It indicates that left button is pressed and up at the same point.
        /// </summary>
        SamePoint,
        // Names the server and other parts use.
        Start,
        ResetDiagrame,
        Move,
        Nothing,
        Drill,
        MouseWheel,
        Stop,
        NormalDrillIn,
        Navigate,
        DrillInProgress,
        DrillInOut_BackStep,
        DrillInOut_BackSelected,
        DrillInOut_DrillIn,
        AcrossTime,
        ZoomInFinished,
        ZoomOutFinished
    }
}
