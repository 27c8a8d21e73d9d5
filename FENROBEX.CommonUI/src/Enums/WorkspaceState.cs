namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Indicates of the workspace state 
    /// </summary>
    public enum WorkspaceState
    {
        /// <summary>
        /// Loaded
        /// </summary>
        [FENROBEX.Translator.Utils.LocalizedDescriptionAttribute("Common_WorkspaceState_Loaded", "Loaded")]
        Loaded,

        /// <summary>
        /// Loading
        /// </summary>
        [FENROBEX.Translator.Utils.LocalizedDescriptionAttribute("Common_WorkspaceState_Loading", "Loading")]
        Loading,

        /// <summary>
        /// Failed
        /// </summary>
        [FENROBEX.Translator.Utils.LocalizedDescriptionAttribute("Common_Msg_FailedToLoadFile", "Failed to load")]
        FailedToLoad,
        NotInitialized
    }
}
