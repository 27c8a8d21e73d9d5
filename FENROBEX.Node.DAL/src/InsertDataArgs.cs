using FENROBEX.DAL.Database;

namespace FENROBEX.Node.DAL
{
    /// <summary>
    /// Represents information used when data is inserted to the database.
    /// </summary>
    public class InsertDataArgs
    {
        /// <summary>
        /// Gets or sets a value determining whether to ignore the insertion of overlapped binaries. Default is false.
        /// </summary>
        public bool IgnoreOverlappedBinaries = false;
        /// <summary>
        /// Gets or sets a value determining whether to ignore the insertion of overlapped summaries. Default is false.
        /// </summary>
        public bool IgnoreOverlappedSummaries = false;
        /// <summary>
        /// Gets or sets a value determining whether to attempt to insert the same record more than once
        /// (ignore exists records in insertions). Default value is true.
        /// </summary>
        public bool IgnoreExistsingRecords = true;
        /// <summary>
        /// Gets or sets a value determining whether binaries are accepted regardless of already existing
        /// summaries records.
        /// </summary>
        public bool AddRecalcSummary1RecordsForBinaries = true;
        /// <summary>
        /// Gets or sets a value determining whether existing records are added to the data errors list, or not.
        /// </summary>
        public bool AddExistingRecordsToErrorsList = false;

    }
}
