/*
 * An event carrying a console message with its owner, an optional level, free-text trace,
 * exception and system details, and a flag for attached log data.
 */
namespace FENROBEX.Server.Common.Data.Event
{
    public class ConsoleEvent : EventBase
    {
        /// <summary>
        /// The owner fields start as "None" and -1, and LevelType stays null until it is set.
        /// </summary>
        public ConsoleEvent()
        {
            _QwnerName = "None";
            _OwnerID = -1;
        }

        #region Members
        private ConsoleLevelType? _LevelType;
        private string _QwnerName;
        private int _OwnerID;
        private string _Message;
        #endregion

        #region Properties
        public string OwnerName
        {
            get { return _QwnerName; }
            set { _QwnerName = value; }
        }

        public int OwnerID
        {
            get { return _OwnerID; }
            set { _OwnerID = value; }
        }

        public ConsoleLevelType? LevelType
        {
            get { return _LevelType; }
            set { _LevelType = value; }
        }

        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

        public string TraceData { get; set; }

        public string ExceptionData { get; set; }

        public string SystemInformation { get; set; }

        public string ExceptionType { get; set; }

        public bool IsContainsLogData { get; set; }
        #endregion
    }
}
