using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums.Upload
{
    /// <summary>
    /// Transfer and processing stage of a component's files; each value carries the caption shown
    /// to the user.
    /// </summary>
    public enum ComponentTransferFilesStatus
    {
        /// <summary>
        /// If the component is avoiding downloading files from the site, after downloading the file, he directly uploads them to the client.
        /// </summary>
        [LocalizedDescription("Inf_ComponentFileProcess_Process", "Processing")]
        UploadAndProcess,
        /// <summary>
        /// If the component is using  downloading files from the site, ...
        /// </summary>
        [LocalizedDescription("Inf_ComponentFileProcess_CalculateHistoricalData", "Calculate historical data")]
        CalculateHistoricalData,
        /// <summary>
        /// The values from here on have no XML summary.
        /// </summary>
        [LocalizedDescription("Inf_ComponentFileProcess_Finished", "Completed")]
        Finished,
        [LocalizedDescription("Inf_ComponentFileProcess_Eror", "Error")]
        Error,
        [LocalizedDescription("Inf_ComponentFileProcess_Canceled", "Canceled")]
        Canceled,
        /// <summary>
        /// Empty fallback text, so this state shows no text unless the resource supplies it.
        /// </summary>
        [LocalizedDescription("Inf_ComponentFileProcess_None", "")]
        None,
        [LocalizedDescription("Inf_ComponentFileProcess_ComponentDeleted", "Component deleted")]
        ComponentDeleted,
        [LocalizedDescription("Inf_ComponentFileProcess_Downloading", "Downloading")]
        Downloading,
        /// <summary>
        /// Shown when the files are already processed.
        /// </summary>
        [LocalizedDescription("Inf_ComponentFileProcess_AlreadyProccesed", "Files are already proccesed")]
        AlreadyProccesed,
        AllfilesProcessed,
        // Names the server and other parts use.
        Missing,
        NotStarted,
        DataProcessing,
        Uploading
    }
}
