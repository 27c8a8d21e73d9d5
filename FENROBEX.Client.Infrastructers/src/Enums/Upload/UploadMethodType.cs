namespace FENROBEX.Client.Infrastructers.Enums.Upload
{
    /// <summary>
    /// Source from which files are uploaded: FTP or local.
    /// </summary>
    public enum UploadMethodType
    {
        FTP,
        Local,
        // Names the server and other parts use.
        FolderMonitoring,
        FTPGet,
        LocalFile,
        FTPUpload,
        Offline,
        Online,
        DirectUploadToPQData,
        Automatic
    }
}
