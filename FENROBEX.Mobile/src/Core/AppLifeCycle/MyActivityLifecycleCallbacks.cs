/*
 * Holds a static foreground flag plus Android activity lifecycle and memory callbacks that update
 * it. A resumed activity sets the flag true. A TrimMemory call at the UiHidden level, which
 * Android sends when the app's UI stops being visible, sets it false. BaseActivity writes the same
 * flag from its own OnStart, OnResume and OnPause.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;

namespace FENROBEX.Mobile.Core.AppLifeCycle
{
    public class MyActivityLifecycleCallbacks : Java.Lang.Object, Application.IActivityLifecycleCallbacks, IComponentCallbacks2
    {
        /// <summary>
        /// Static, so one value is shared by every activity and callback in the process, and the
        /// most recent write wins.
        /// </summary>
        public static bool IsAppInForground
        {
            get;
            set;
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            if (!IsAppInForground)
            {
                IsAppInForground = true;
            }


        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public void OnLowMemory()
        {
        }

        public void OnTrimMemory([Android.Runtime.GeneratedEnum] TrimMemory level)
        {
            // Other trim levels leave the flag unchanged.
            if (level == TrimMemory.UiHidden)
            {
                IsAppInForground = false;
            }
        }
    }
}
