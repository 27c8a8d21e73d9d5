namespace FENROBEX.Client.SystemModule.Data
{
    using System;
    using FENROBEX.Data.FileProcess;
    using TelroLor;

    /// <summary>
    /// Class ComponentDetailsModel.
    /// </summary>
    public class ComponentDetailsModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentDetailsModel"/> class.
        /// </summary>
        public ComponentDetailsModel()
        {
        }

        /// <summary>
        /// Gets or sets the binary calc begin.
        /// </summary>
        /// <value>The binary calc begin.</value>
        public PQZDateTime BinaryStartTime { get; set; }

        /// <summary>
        /// Gets or sets the binary calc end.
        /// </summary>
        /// <value>The binary calc end.</value>
        public PQZDateTime BinaryEndTime { get; set; }

        /// <summary>
        /// Gets or sets the historical calc end.
        /// </summary>
        /// <value>The historical calc end.</value>
        public PQZDateTime HistoricalEndTime { get; set; }

        /// <summary>
        /// Gets or sets the historical calc begin.
        /// </summary>
        /// <value>The historical calc begin.</value>
        public PQZDateTime HistoricalStartTime { get; set; }

        /// <summary>
        /// Gets or sets the estimated time for the calculation in seconds.
        /// </summary>
        /// <value>The historical estimated time.</value>
        public double HistoricalEstimatedTime { get; set; }

        /// <summary>
        /// Gets or sets the number of files to parse.
        /// </summary>
        /// <value>The number of files to parse.</value>
        public int NumberOfFilesToParse { get; set; }

        /// <summary>
        /// Gets or sets the name of the currently parsed file.
        /// </summary>
        /// <value>The name of the currently parsed file.</value>
        public string CurrentlyParsedFileName { get; set; }

        /// <summary>
        /// Gets or sets the name of the last downloaded file.
        /// </summary>
        /// <value>The name of the last downloaded file.</value>
        public string LastDownloadedFileName { get; set; }

        /// <summary>
        /// Gets or sets the state of the calculation.
        /// </summary>
        /// <value>The state of the calculation.</value>
        public CalculationStateEnum CalculationState { get; set; }

        /// <summary>
        /// Updates the details.
        /// </summary>
        /// <param name="parsedFileName">Name of the parsed file.</param>
        /// <param name="lastDownloadFileName">Name of the last download file.</param>
        /// <param name="numberOfFilesToParse">The number of files to parse.</param>
        /// <param name="binaryStartTime">The binary start time.</param>
        /// <param name="binaryEndTime">The binary end time.</param>
        /// <param name="historicalStartTime">The historical start time.</param>
        /// <param name="historicalEndTime">The historical end time.</param>
        /// <param name="leftHistoricalCalcTimeInSec">The left historical calculate time in SEC.</param>
        /// <param name="isParseEnabled">if set to <c>true</c> [is parse enabled].</param>
        /// <param name="isHistoricalCalculationRunning">if set to <c>true</c> [is historical calculation running].</param>
        /// <param name="state">The state.</param>
        /// <returns>true if something updates, return false.</returns>
        public bool UpdateDetails(string parsedFileName, string lastDownloadFileName, int numberOfFilesToParse, PQZDateTime binaryStartTime, PQZDateTime binaryEndTime, PQZDateTime historicalStartTime, PQZDateTime historicalEndTime, double leftHistoricalCalcTimeInSec, bool isParseEnabled, bool isHistoricalCalculationRunning, CalculationStateEnum state)
        {
            // Every field is compared with its new value before it is overwritten. The method
            // returns true when at least one field changed, so the caller can skip refreshing the
            // display when nothing moved.
            var result = false;

            // A null or empty download name keeps the previous name and does not count as a
            // change. The last known downloaded file therefore stays visible between downloads.
            if (!string.IsNullOrEmpty(lastDownloadFileName) && this.LastDownloadedFileName != lastDownloadFileName)
            {
                this.LastDownloadedFileName = lastDownloadFileName;
                result = true;
            }

            // The parse fields follow the input only while parsing is enabled. When it is disabled
            // they are forced to an empty name and a count of 0, whatever values were passed in.
            if (isParseEnabled)
            {
                if (this.CurrentlyParsedFileName != parsedFileName)
                {
                    result = true;
                }

                // The new name is assigned even when it is equal to the old one, so a null name
                // passed in is stored as null rather than empty. Comparing null with string.Empty
                // later counts as a change.
                this.CurrentlyParsedFileName = parsedFileName;

                if (this.NumberOfFilesToParse != numberOfFilesToParse)
                {
                    result = true;
                }

                this.NumberOfFilesToParse = numberOfFilesToParse;
            }
            else
            {
                // After a disable, the first call reports a change while clearing these fields.
                // Later calls made while still disabled report no change unless the name became
                // null.
                if (this.CurrentlyParsedFileName != string.Empty)
                {
                    result = true;
                }

                this.CurrentlyParsedFileName = string.Empty;

                if (this.NumberOfFilesToParse != 0)
                {
                    result = true;
                }

                this.NumberOfFilesToParse = 0;
            }

            // Equals is used for an exact double comparison, with no tolerance. A countdown that
            // changes by any fraction of a second reports a change on every call.
            if (!this.HistoricalEstimatedTime.Equals(leftHistoricalCalcTimeInSec))
            {
                result = true;
            }

            this.HistoricalEstimatedTime = leftHistoricalCalcTimeInSec;

            // These time comparisons rely on PQZDateTime.Equals. If that type only compares
            // references, a fresh but equal instance would still count as a change.
            if (!this.BinaryStartTime.Equals(binaryStartTime))
            {
                result = true;
            }

            this.BinaryStartTime = binaryStartTime;

            if (!this.BinaryEndTime.Equals(binaryEndTime))
            {
                result = true;
            }

            this.BinaryEndTime = binaryEndTime;

            if (!this.HistoricalStartTime.Equals(historicalStartTime))
            {
                result = true;
            }

            this.HistoricalStartTime = historicalStartTime;

            if (!this.HistoricalEndTime.Equals(historicalEndTime))
            {
                result = true;
            }

            this.HistoricalEndTime = historicalEndTime;

            // The state assignment comes last, but order does not affect the result, because every
            // field is compared before its own assignment.
            if (this.CalculationState != state)
            {
                result = true;
            }

            this.CalculationState = state;

            return result;
        }

        /// <summary>
        /// Gets or sets the DB limit size.
        /// </summary>
        /// <value>The DB limit size.</value>
        public double DBLimitSize { get; set; }

        /// <summary>
        /// Gets or sets the DB duration limit size.
        /// </summary>
        /// <value>The DB duration limit size.</value>
        public int DBDurationLimitSize { get; set; }
    }
}
