namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// State of Add new component on existing component database
    /// </summary>
    public enum AddComponentOnBasedOnExistingDBState
    {
        /// <summary>
        /// Steps when copy data base well
        /// </summary>
        CopyFileToServer,

        /// <summary>
        /// Steps when created new component base on existing
        /// </summary>
        CreateComponent,
        // Names the server and other parts use.
        UploadingComponentFile,
        CreatingComponent,
        FileUploaded,
        FileUploading,
        Processed
    }
}
