/*
 * Event that adds a job's name, instance ID and description to the EventBase data.
 */
namespace FENROBEX.Server.Common.Data.Event
{
    public class JobEvent : EventBase
    {
        #region Private Fields

        private string _JobName;
        private int _JobInstanceID;
        private string _JobDescription;

        #endregion

        #region Constructors

        public JobEvent()
            : base()
        {
            // A new event starts with an instance ID of int.MinValue rather than 0; name and
            // description stay null until they are set.
            _JobInstanceID = int.MinValue;
        }

        #endregion
        #region Public Properties

        public string JobName
        {
            get { return _JobName; }
            set { _JobName = value; }
        }

        public int JobInstanceID
        {
            get { return _JobInstanceID; }
            set { _JobInstanceID = value; }
        }

        public string JobDescription
        {
            get { return _JobDescription; }
            set { _JobDescription = value; }
        }

        #endregion
    }
}
