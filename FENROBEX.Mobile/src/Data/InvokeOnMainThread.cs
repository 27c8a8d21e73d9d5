/*
 * Runs an action on the UI thread of a shared static activity, which must be assigned to Context
 * before any call.
 */
using System;
using AndroidX.Fragment.App;

namespace FENROBEX.Mobile.Data
{
    class InvokeOnMainThread
    {
        public static FragmentActivity Context { get; set; }

        public static void InvokedOnMainThread(Action Action)
        {
            Context.RunOnUiThread(() =>
            {
                Action();
            });
        }
    }
}
