using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using FENROBEX.Data.Common;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Services;
using FENROBEX.Translator;

namespace FENROBEX.Mobile
{
    /// <summary>
    /// Shows the PQ event the list put in FENROBEXApplication.Instance.CurMobilePQEvent (whose data
    /// was loaded before it started) and downloads or opens the event's attachments.
    /// </summary>
    [Activity(Label = "PQ Event", Theme = "@style/Theme.SapphireApp", ParentActivity = typeof(MainActivity))]
    public class PQEventActivity : Activities.BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var pqEvent = FENROBEXApplication.Instance.CurMobilePQEvent;
            if (pqEvent != null)
            {
                Title = EnumHelper.Description(pqEvent.Class);
            }
        }

        /// <summary>
        /// Downloads an attachment of the current event into the attachments folder; the service
        /// reports its progress through FENROBEXApplication.UpdateAttachmentDownloadProgress.
        /// </summary>
        public void DownloadFile(string filePath, string fileName)
        {
            var pqEvent = FENROBEXApplication.Instance.CurMobilePQEvent;
            var intent = new Intent(this, typeof(DownloadAttachmentIntentService));
            intent.PutExtra("eventID", pqEvent.SystemIndex);
            intent.PutExtra("attachmentFileName", fileName);
            intent.PutExtra("attachmentFilePath", filePath);
            intent.PutExtra("compID", pqEvent.ObjectID.ToString());
            StartService(intent);
        }

        /// <summary>
        /// Tells the user why a downloaded attachment could not be opened (the name of a PQZStatus).
        /// </summary>
        public void HandleErrorInOpenningFile(string pqzStatus)
        {
            string message = System.Enum.TryParse(pqzStatus, out PQZStatus status)
                ? FENROBEXApplication.Instance.GetErrorDescription(status)
                : pqzStatus;
            Toast.MakeText(this, message, ToastLength.Long).Show();
        }
    }

    /// <summary>
    /// Shows the system event the log list put in FENROBEXApplication.Instance.CurMobileSystemEvent.
    /// </summary>
    [Activity(Label = "System Event", Theme = "@style/Theme.SapphireApp", ParentActivity = typeof(MainActivity))]
    public class SystemEventActivity : Activities.BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var systemEvent = FENROBEXApplication.Instance.CurMobileSystemEvent;
            if (systemEvent != null)
            {
                Title = EnumHelper.Description(systemEvent.Class);
            }
        }
    }
}
