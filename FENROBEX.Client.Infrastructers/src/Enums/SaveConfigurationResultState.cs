namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// States of configurations save result
    /// </summary>
    public enum SaveConfigurationResultState
    {
        /// <summary>
        /// Save configurations canceled by user
        /// </summary>
        Canceled,
        /// <summary>
        /// Save configurations finished
        /// </summary>
        Finished,
        /// <summary>
        /// Save configurations Failed
        /// </summary>
        Failed,
        /// <summary>
        /// DonotSaveOption has no summary. It is distinct from Canceled and Failed.
        /// </summary>
        DonotSaveOption,
        // Names the server and other parts use.
        Save,
        DoNotSave,
        Cancel,
        Success,
        Failure,
        CantCommunicateWithNetwork,
        Clean,
        Successful,
        SaveAndRestart,
        None,
        OK,
        ProblemOccured,
        Valid,
        NotSelected,
        NotSaved,
        Succeeded,
        InvalidValuesExist
    }
}
