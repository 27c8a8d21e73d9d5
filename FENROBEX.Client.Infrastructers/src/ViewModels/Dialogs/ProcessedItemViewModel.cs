using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.Infrastructers.ViewModels.Dialogs
{
    /// <summary>
    /// Implements NotificationObject, which supports others to subscribe
    /// for property changes on this instance.  The Database item view model.
    /// </summary>
    public class ProcessedItemViewModel : BaseNamedViewModel
    {
        /// <summary>
        /// Starts at ConnectAtUploadDB, which is also the constructor default.
        /// </summary>
        private PQZStatus _status = PQZStatus.ConnectAtUploadDB;
        // Constructor
        public ProcessedItemViewModel(string descriptionName, string descriptionCode, PQZStatus status=PQZStatus.ConnectAtUploadDB)
                : base(descriptionName)
        {
            this.ID = descriptionCode;
            // Every new item starts marked for database deletion. The caller clears this to keep
            // the database.
            this.DeleteDataBase = true;
            // Set through the property, so the change notification is raised during construction
            // too.
            this.Status = status;
        }

        /// <summary>
        /// Id of the item
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// status of uploading
        /// </summary>
        public PQZStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
            }
        }
        /// <summary>
        /// show if delete data base in Infrastructor site
        /// </summary>
        public bool DeleteDataBase { get; set; }
    }
}
