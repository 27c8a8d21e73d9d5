namespace FENROBEX.CommonUI.ViewModels.Wizard
{
    /// <summary>
    /// The location of the wizard page in the queue
    /// </summary>
    public enum WizardPageLocation
    {
        /// <summary>
        /// The Current page
        /// </summary>
        Current,

        /// <summary>
        /// Before the Current Page
        /// </summary>
        BeforeCurrent,

        /// <summary>
        /// After the current Page
        /// </summary>
        AfterCurrent,
        // Names the server and other parts use.
        First,
        Removed,
        Previous,
        Right,
        Middle,
        Left,
        BottomEnd,
        Last,
        Next,
        Center,
        Future,
        CurrentPage,
        NextPage,
        Top,
        Start,
        End,
        FirstPage,
        NotFirstOrLastPage,
        Quickwizard,
        Normal,
        OldPage,
        LastPage,
        InList,
        Prev,
        Selected
    }
}
