namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies list of the wizard visual states
    /// </summary>
    public enum WizardVisualState
    {
        /// <summary>
        /// Values are explicit. NotificationsHidden is 0 and is the default state.
        /// </summary>
        NotificationsHidden = 0,
        LoadingData = 1,
        Success = 2,
        Fail = 3,
        SuccessfulFinish = 4,
        OnlyMessage = 5,
        Configuration,
        Connected,
        Connecting,
        ApplyingSucceed,
        ApplyingFailed,
        DEFAULT,
        PROCESSING,
        DONE,
        ERROR,
        None,
        InProgress,
        OperationCausedAnError,
        Ongoing,
        Failed,
        NotStarted,
        Error,
        Normal,
        Data,
        Busy,
        Content,
        Loading,
        ErrorMessage,
        RegularState,
        Search,
        Idle,
        OK,
        LoadingState,
        ErrorState,
        PassedState,
        Validation,
        Running,
        FinishedWithErrors,
        FinishedSuccessfully,
        Closed,
        // Names the server and other parts use.
        Working,
        EnterData,
        FailedToDoTask,
        LoadingWheel,
        Completed,
        Valid,
        Hide,
        Succeeded,
        Addition,
        Waiting,
        NoVisualState,
        PageWorkflow,
        BusyIndicator,
        Info,
        Hidden,
        NoneError,
        Warning
    }
}
