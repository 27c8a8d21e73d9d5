/*
 * Keeps the chosen real-time waveform selection for a page whose layout it only inflates, and
 * reports it to ChangeFragmentPage subscribers when the owner calls UpdateMainGridView. The
 * selection starts as WaveformCharts. OnCreate restores it from the saved bundle, and
 * OnSaveInstanceState writes it back under the same key. No control in the inflated layout is
 * wired here.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Data.DataGrid;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.RealTime;
using FENROBEX.Mobile.Helpers;
using FENROBEX.Mobile.Helpers.Connection;

namespace FENROBEX.Mobile.Fragments.Component.RealTimeFragments
{
    #region Realtime Waveform Button

    /// <summary>
    /// Realtime voltage and current waveform button page
    /// </summary>
    public class RealTimeWaveformButtonsFragment : Fragment
    {
        #region Private Members

        private View _view;

        /// <summary>
        /// Stored SecondarySelectionType as a number, cast through short to match the value kept in
        /// the bundle.
        /// </summary>
        private int _buttonSelectionType;

        #endregion

        #region Public events

        /// <summary>
        /// Events that change waveform and rms page
        /// </summary>
        public event EventHandler<FragmentPageArgs> ChangeFragmentPage;

        #endregion

        #region Base events

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _buttonSelectionType= (short) SecondarySelectionType.WaveformCharts;

            if (savedInstanceState != null)
            {
                // If the bundle lacks the key, GetShort falls back to WaveformCharts.
                _buttonSelectionType = savedInstanceState.GetShort("buttonSelectionType", (short)SecondarySelectionType.WaveformCharts);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.real_time_waveform_button_fragment, container, false);

            return _view;
        }

        /// <summary>
        /// When isSelectedMainButtonChanged is true, the stored selection replaces the argument, so
        /// returning to this page brings back the last choice. Otherwise the argument is stored and
        /// then sent. Example: a call with value V and false stores V, and a later call with true
        /// resends V. A handler must be attached, because invoking a null event throws.
        /// </summary>
        public void UpdateMainGridView(SecondarySelectionType secondarySelectionType, bool isSelectedMainButtonChanged)
        {
            if (isSelectedMainButtonChanged)
            {
                secondarySelectionType = (SecondarySelectionType)_buttonSelectionType;
            }
            else
            {
                _buttonSelectionType = (short)secondarySelectionType;
            }

            ChangeFragmentPage(this, new FragmentPageArgs(secondarySelectionType));
        }


        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnStop()
        {
            base.OnStop();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            // The key and the short type match the read in OnCreate.
            savedInstanceState.PutShort("buttonSelectionType", (short)_buttonSelectionType);

            base.OnSaveInstanceState(savedInstanceState);
        }

        #endregion
    }

    #endregion
}
