using System;
using Android.App;
using Android.Content;
using FENROBEX.Data.Common;

using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace FENROBEX.Mobile.Fragments
{
    /// <summary>
    /// Event attachments: the folder they are downloaded to, and opening a downloaded one with the
    /// app the device has for its type.
    /// </summary>
    public class LoadAttachmentsDialogFragment : DialogFragment
    {
        public static readonly string DIRECTORY = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath + Java.IO.File.Separator + "FENROBEX";

        /// <summary>
        /// Opens DIRECTORY/fileName with a viewer for its suffix. Returns the PQZStatus name:
        /// NoError when a viewer was started, Fail_IO when the file is not there.
        /// </summary>
        public static string OpenFile(Activity activity, string fileName, string fileSuffix)
        {
            var file = new Java.IO.File(DIRECTORY + Java.IO.File.Separator + fileName);
            if (!file.Exists())
            {
                return PQZStatus.Fail_IO.ToString();
            }

            string mimeType;
            switch (fileSuffix.ToLowerInvariant())
            {
                case ".pdf": mimeType = "application/pdf"; break;
                case ".txt":
                case ".log": mimeType = "text/plain"; break;
                case ".csv": mimeType = "text/csv"; break;
                case ".xml": mimeType = "text/xml"; break;
                case ".zip": mimeType = "application/zip"; break;
                default: mimeType = "*/*"; break;
            }

            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(Android.Net.Uri.FromFile(file), mimeType);
            intent.SetFlags(ActivityFlags.NewTask);
            activity.StartActivity(intent);
            return PQZStatus.OK.ToString();
        }
    }
}
