/*
 * Holds four exception-related strings for a console message, set once through the constructor;
 * private setters keep them read-only to outside code.
 */
namespace FENROBEX.Server.Common.Data.Events
{
    public class AdditionalConsoleData
    {
        #region Public Properties

        public string ExceptionData { get; private set; }
        public string TraceData { get; private set; }
        public string ExceptionType { get; private set; }
        public string SystemInformation { get; private set; }

        #endregion

        /// <summary>
        /// Stores each argument exactly as given, with no null check, so any property may be null.
        /// </summary>
        public AdditionalConsoleData(string exceptionData, string traceData, string exceptionType, string systemInformation)
        {
            ExceptionData = exceptionData;
            TraceData = traceData;
            ExceptionType = exceptionType;
            SystemInformation = systemInformation;
        }
    }
}
