/*
 * Tracks where this fragment is in its lifecycle. _isOnCreate is set in OnCreate and _isCreateView
 * in OnCreateView, for subclasses to read; both stay true until OnStop.
 */
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using System;

namespace FENROBEX.Mobile.Fragments.Component.Real_Time_Fragments
{
    public class RealTimeFragmentPage : Fragment
    {
        protected bool _isOnCreate;
        protected bool _isCreateView;
        public bool IsPageVisible { get; set; }

        public event EventHandler EnableMainButtons;
        public event EventHandler EnableSecondaryButtons;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _isOnCreate = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _isCreateView = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnStop()
        {
            base.OnStop();
            // Both flags are cleared on stop, so a fragment that restarts without being recreated
            // reports false for both.
            _isOnCreate = false;
            _isCreateView = false;
        }

    }
}
