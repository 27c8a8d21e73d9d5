namespace FENROBEX.Node.Common.Data
{
    /// <summary>
    /// Represents a physically existing PQZIP directory (or a file before its status check passes).
    /// </summary>
    public enum PQZIPDirectoryStatus
    {
        /// <summary>
        /// The PQZIP directory was not created - the PQZIP file is being checked.
        /// This should be the status when the object PQZIPInfo is created
        /// </summary>
        NotExists,
        /// <summary>
        /// The PQZIP directory was created - and ALL the files inside were parsed
        /// </summary>
        DoneAllFilesParsed,
        /// <summary>
        /// The PQZIP directory was created - but some or ALL the files inside were skipped because they were old (and we did the 'download only from now on' action)
        /// </summary>
        DoneSomeFilesSkipped,
        /// <summary>
        /// The PQZIP directory was created - and SOME files inside were parsed, new files were waiting to be parsed
        /// </summary>
        SomeFilesParsed,
        TRANSFERED
    }
}
