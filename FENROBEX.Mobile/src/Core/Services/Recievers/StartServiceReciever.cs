/*
 * Starts the application's service when the device finishes booting. The receiver is not exported,
 * and OnReceive does not read the intent.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace FENROBEX.Mobile.Core.Services.Recievers
{
    [BroadcastReceiver(Exported = false)]
    [IntentFilter(new[] { Intent.ActionBootCompleted })]
    public class StartServiceReciever: BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            FENROBEXApplication.Instance.StartFENROBEXService();
        }
    }
}
