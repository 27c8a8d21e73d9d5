namespace FENROBEX.Data.Tasks.Enums
{
    /// <summary>
    /// Where a task writes its output. Defualt is 0, so an unset value selects the default path.
    /// </summary>
    public enum TaskOutputPathTypeEnum
    {
        /// <summary>
        /// Defualt output path - path in the sql
        /// </summary>
        Defualt = 0,
        /// <summary>
        /// the custom output path on the server
        /// </summary>
        ServerCustomPath ,
        /// <summary>
        /// the output path that should copes the output to FTP
        /// </summary>
        FTPPath,
        CUI,
        TaskFolder,
        // Names the server and other parts use.
        DefaultPQMDataPath,
        CustomServerPath,
        FTPServerPath
    }
}
