namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies list of the posiible states of navigation mode
    /// </summary>
    public enum NavigationModeEnum
    {
        /// <summary>
        /// Zoom is 0, so it is the default navigation mode.
        /// </summary>
        Zoom = 0,
        Drill = 1,
        // Names the server and other parts use.
        Auto = 2,
        Manual = 3,
        Advanced = 4,
        Quick = 5,
        HorizontalScrolling = 6,
        ZoomAndScroll = 7,
        AxisControl = 8,
        Combined = 9,
        TimeRange = 10,
        Overview = 11,
        Default = 12,
        DragDrop = 13,
        ScrollBar = 14,
        Intervals = 15,
        SeparateViews = 16,
        RegularZoom = 17,
        ViewPQData = 18,
    }
}
