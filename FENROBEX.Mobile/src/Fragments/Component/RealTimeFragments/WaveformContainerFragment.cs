/*
 * Restores or defaults three selection values for the waveform screen and sets lifecycle flags
 * that live in the base class. It also forwards its visibility hint to a child waveform fragment.
 * OnCreate fills the main, secondary and waveform-parameter selections from a saved bundle when
 * one exists, and otherwise from fixed waveform defaults. The UserVisibleHint setter passes the
 * value on to the child tagged "waveformFirstFragment" before storing it through the base class.
 */
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Fragments.Real_Time_Fragments;
using SharedApp.RealTimeData.Enums;

namespace FENROBEX.Mobile.Fragments.Component.RealTimeFragments
{
    /// <summary>
    /// Waveform button fragment
    /// </summary>
    public class WaveformContainerFragment : ContainerRealTimeFragment
    {
        #region override methods
        /// <summary>
        /// On create
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _isOnCreate = true;

            if (savedInstanceState != null)
            {
                // Each value is read as a short and cast to its enum. A missing key yields 0,
                // which is cast as it is.
                _buttonSelectionType = (Data.RealTime.Enums.RealTimeMainSelectionType)savedInstanceState.GetShort("buttonSelectionType", 0);
                _secondaryButtonsSelectionType = (Data.DataGrid.Enums.SecondarySelectionType)savedInstanceState.GetShort("secondaryButtonsSelectionType", 0);
                // The key "waveformButtonFragment" holds the waveform-parameter selection, so any
                // code that saves state must use the same key.
                _waveformVoltPrmSelectionType = (WaveformPrmSelectionType)savedInstanceState.GetShort("waveformButtonFragment", 0);

                // Marks that the fragment was rebuilt from a saved bundle rather than created
                // fresh.
                _isInRotateState = true;
            }
            else
            {
                _buttonSelectionType = Data.RealTime.Enums.RealTimeMainSelectionType.Waveform;
                _secondaryButtonsSelectionType = Data.DataGrid.Enums.SecondarySelectionType.WaveformCharts;
                _waveformVoltPrmSelectionType = WaveformPrmSelectionType.ThreePhases;
            }
        }

        /// <summary>
        /// On create view
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _isCreateView = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        /// <summary>
        /// User visible hint, passed on to the first waveform fragment.
        /// </summary>
        public override bool UserVisibleHint
        {
            set
            {
                // ChildFragmentManager is only usable while the fragment is attached, so the child
                // lookup is skipped before attach.
                if (IsAdded)
                {
                    var waveformFirstFragment = ChildFragmentManager.FindFragmentByTag("waveformFirstFragment");
                    if (waveformFirstFragment != null)
                    {
                        (waveformFirstFragment as RealTimeWaveformFragment).UserVisibleHint = value;
                    }
                }
                // The base setter runs whether or not the child was found or the fragment is
                // added.
                base.UserVisibleHint = value;
            }
            // The getter reads the _userVisibleHint field rather than calling the base property.
            get { return _userVisibleHint; }
        }
        #endregion
    }
}
