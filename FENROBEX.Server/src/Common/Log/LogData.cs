using System.Diagnostics;

namespace FENROBEX.Server.Common.Log
{
	/// <summary>
	/// Holds the Message and the Type of the log entry 
	/// </summary>
	public class LogData
	{
		public string LogMessage { get; set; }
		public EventLogEntryType LogType { get; set; }

		/// <summary>
		/// A message-less entry defaults to the Information type.
		/// </summary>
		public LogData()
		{
			LogType = EventLogEntryType.Information;
		}

		public LogData(string logMessage, EventLogEntryType logType)
		{
			LogMessage = logMessage;
			LogType = logType;
		}
	}
}
