/*
 * Android activity base that keeps the shared foreground flag in MyActivityLifecycleCallbacks
 * current: starting or resuming sets it true and pausing sets it false. OnStart also signals two
 * ManualResetEvent objects held by the application instance.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using FENROBEX.Data.Configurations;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.AppLifeCycle;

namespace FENROBEX.Mobile.Activities
{
    [Activity(Label = "BaseActivity")]
    public class BaseActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            base.OnStart();
            MyActivityLifecycleCallbacks.IsAppInForground = true;
            // Set leaves each event signaled until Reset is called, so any thread waiting on
            // either event proceeds once an activity has started.
            FENROBEXApplication.Instance.ServiceManualResetEvent.Set();
            FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Set();
        }

        protected override void OnResume()
        {
            base.OnResume();
            MyActivityLifecycleCallbacks.IsAppInForground = true;
        }

        protected override void OnPause()
        {
            base.OnPause();
            MyActivityLifecycleCallbacks.IsAppInForground = false;
        }

        protected override void OnStop()
        {
            base.OnStop();
        }
    }
}
