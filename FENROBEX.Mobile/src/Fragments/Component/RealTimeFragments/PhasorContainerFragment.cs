/*
 * Hosts the phasor charts of the real-time view as child fragments and passes visibility changes
 * on to the one child that the current secondary selection picks. OnCreate sets the main and
 * secondary selections. After a rotation it restores them from the saved bundle; on a fresh start
 * it uses Phasor and PhasorVoltage. The UserVisibleHint setter then uses the secondary selection
 * to find a child by tag. The selection fields and flags that this class sets are inherited from
 * ContainerRealTimeFragment.
 */
using Android.OS;
using AndroidX.ViewPager.Widget;
using AndroidX.ViewPager2.Widget;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Fragments.Real_Time_Fragments;

namespace FENROBEX.Mobile.Fragments.Component.RealTimeFragments
{
    public class PhasorContainerFragment : ContainerRealTimeFragment
    {
        // The tags of the phasor charts, one per selection (the strings ContainerRealTimeFragment adds them under).
        private const string chartVoltPhasorFragment = nameof(chartVoltPhasorFragment);
        private const string chartVoltPhasorNormlizeFragment = nameof(chartVoltPhasorNormlizeFragment);
        private const string chartAmpPhasorFragment = nameof(chartAmpPhasorFragment);
        private const string chartAmpPhasorNormlizeFragment = nameof(chartAmpPhasorNormlizeFragment);
        private const string chartAmpVoltPhasorFragment = nameof(chartAmpVoltPhasorFragment);
        private const string chartAmpVoltPhasorNormlizeFragment = nameof(chartAmpVoltPhasorNormlizeFragment);
        private const string chartEmptyPhasorFragment = nameof(chartEmptyPhasorFragment);
        private const string chartEmptyPhasorNormlizeFragment = nameof(chartEmptyPhasorNormlizeFragment);

        /// <summary>
        /// Forwards a visibility change only to the chart child that matches
        /// _secondaryButtonsSelectionType; children for other selections keep their previous hint.
        /// The child lookup runs only while the fragment is added, so before that only the base
        /// value is set. A selection outside the eight phasor cases matches no case and also
        /// reaches only the base setter.
        /// </summary>
        public override bool UserVisibleHint
        {  
            get => _userVisibleHint;
            set
            {
                if (IsAdded)
                {
                    switch (_secondaryButtonsSelectionType)
                    {
                        case FENROBEX.Mobile.Data.DataGrid.Enums.SecondarySelectionType.PhasorVoltage:
                            // nameof on the constant gives the constant's own name, which equals
                            // its value, so the lookup tag here is "chartVoltPhasorFragment". The
                            // child found under that tag must be a RealTimePhasorFragment or the
                            // cast throws InvalidCastException. A missing child is skipped by the
                            // null check.
                            var voltPhasorFragment = ChildFragmentManager.FindFragmentByTag(nameof(PhasorContainerFragment.chartVoltPhasorFragment).ToString());
                            if (voltPhasorFragment != null)
                                ((RealTimePhasorFragment)voltPhasorFragment).UserVisibleHint = value;
                            break;
                        case FENROBEX.Mobile.Data.DataGrid.Enums.SecondarySelectionType.PhasorNormalizeVoltage:
                            var voltPhasorNormalizefragment = ChildFragmentManager.FindFragmentByTag(nameof(PhasorContainerFragment.chartVoltPhasorNormlizeFragment).ToString());
                            if (voltPhasorNormalizefragment != null)
                                ((RealTimePhasorFragment)voltPhasorNormalizefragment).UserVisibleHint = value;
                            break;
                        case FENROBEX.Mobile.Data.DataGrid.Enums.SecondarySelectionType.PhasorCurrents:
                            var ampPhasorFragment = ChildFragmentManager.FindFragmentByTag(nameof(PhasorContainerFragment.chartAmpPhasorFragment).ToString());
                            if (ampPhasorFragment != null)
                                ((RealTimePhasorFragment)ampPhasorFragment).UserVisibleHint = value;
                            break;
                        case FENROBEX.Mobile.Data.DataGrid.Enums.SecondarySelectionType.PhasorNormalizeCurrents:
                            var ampPhasorNormalizefragment = ChildFragmentManager.FindFragmentByTag(nameof(PhasorContainerFragment.chartAmpPhasorNormlizeFragment).ToString());
                            if (ampPhasorNormalizefragment != null)
                                ((RealTimePhasorFragment)ampPhasorNormalizefragment).UserVisibleHint = value;
                            break;
                        case FENROBEX.Mobile.Data.DataGrid.Enums.SecondarySelectionType.PhasorVoltageAndCurrents:
                            var ampVoltPhasorFragment = ChildFragmentManager.FindFragmentByTag(nameof(PhasorContainerFragment.chartAmpVoltPhasorFragment).ToString());
                            if (ampVoltPhasorFragment != null)
                                ((RealTimePhasorFragment)ampVoltPhasorFragment).UserVisibleHint = value;
                            break;
                        case FENROBEX.Mobile.Data.DataGrid.Enums.SecondarySelectionType.PhasorNormalizeVoltageAndCurrents:
                            var ampVoltPhasorNormalizeFragment = ChildFragmentManager.FindFragmentByTag(nameof(PhasorContainerFragment.chartAmpVoltPhasorNormlizeFragment).ToString());
                            if (ampVoltPhasorNormalizeFragment != null)
                                ((RealTimePhasorFragment)ampVoltPhasorNormalizeFragment).UserVisibleHint = value;
                            break;
                        case FENROBEX.Mobile.Data.DataGrid.Enums.SecondarySelectionType.PhasorNotSelectedElectrical:
                            var emptyfragment = ChildFragmentManager.FindFragmentByTag(nameof(PhasorContainerFragment.chartEmptyPhasorFragment).ToString());
                            if (emptyfragment != null)
                                ((RealTimePhasorFragment)emptyfragment).UserVisibleHint = value;
                            break;
                        case FENROBEX.Mobile.Data.DataGrid.Enums.SecondarySelectionType.PhasorNormalizeNotSelectedElectrical:
                            var emptyfragmentNormlize = ChildFragmentManager.FindFragmentByTag(nameof(PhasorContainerFragment.chartEmptyPhasorNormlizeFragment).ToString());
                            if (emptyfragmentNormlize != null)
                                ((RealTimePhasorFragment)emptyfragmentNormlize).UserVisibleHint = value;
                            break;
                    }
                }
                // Runs in every case, after any matching child has been updated.
                base.UserVisibleHint = value;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _isOnCreate = true;
            // A non-null bundle means the fragment is being recreated, as after rotation. Both
            // values are read as shorts with a default of 0, so they must have been stored with
            // PutShort under these exact keys. A missing key becomes the enum value 0.
            if (savedInstanceState != null) //onRotate
            {
                _buttonSelectionType = (FENROBEX.Mobile.Data.RealTime.Enums.RealTimeMainSelectionType)savedInstanceState.GetShort(
                "buttonSelectionType", (short)0);
                _secondaryButtonsSelectionType = (FENROBEX.Mobile.Data.DataGrid.Enums.SecondarySelectionType)savedInstanceState.GetShort(
                "secondaryButtonsSelectionType", (short)0);
                // Marks that the selections came from the bundle rather than from the defaults; it
                // stays unset on a fresh start.
                _isInRotateState = true;
            }
            else
            {
                _buttonSelectionType = FENROBEX.Mobile.Data.RealTime.Enums.RealTimeMainSelectionType.Phasor;
                _secondaryButtonsSelectionType = FENROBEX.Mobile.Data.DataGrid.Enums.SecondarySelectionType.PhasorVoltage;
            }
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            // Raised before the base builds and returns the view, so it is already true while
            // base.OnCreateView runs.
            _isCreateView = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}
