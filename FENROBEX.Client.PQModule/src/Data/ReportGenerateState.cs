namespace FENROBEX.Client.PQModule.Data
{
	/// <summary>
	/// מצבי הנתונים של השרת בייצור הדוח בשלבים השונים
	/// </summary>
	public enum ReportGenerateState
	{
		/// <summary>
		/// Members have no explicit values, so their numbers follow declaration order; insert new
		/// states at the end.
		/// </summary>
		CreateReportTask,
		Running,
		FailedToCreateReport,
		FinishToRunSuccessfully,
		Downloading,
		FailedToDownload,
		FinishToDownload,
		FailedToGetUpdateFromTask,
		CanceledByUser,
		Canceling,
		TimeRangeIsTooLong,
		// Names the server and other parts use.
		FinishToDownloadSuccessfully
	}
}
