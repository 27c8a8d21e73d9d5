/*
 * Two container fragments pass a visibility change down to whichever child fragment currently
 * matches their selection state. Each overrides UserVisibleHint and looks up that child by tag in
 * ChildFragmentManager. The grid container picks its child from the secondary selection alone,
 * while the harmonic container combines the secondary selection with a harmonic parameter filter.
 * Both then hand the value to the base setter. OnCreate either restores the inherited selection
 * fields from the saved bundle, where they are stored as shorts, or sets defaults. OnCreate and
 * OnCreateView also set the inherited _isOnCreate, _isInRotateState and _isCreateView flags.
 */
using Android.OS;
using Android.Views;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.RealTime.Enums;
using FENROBEX.Mobile.Fragments.Component.Real_Time_Fragments;
using FENROBEX.Mobile.Fragments.Real_Time_Fragments;

namespace FENROBEX.Mobile.Fragments.Component.RealTimeFragments
{
    /// <summary>
    /// Handles the grid page: the buttons fragment always gets the visibility hint, and so does the
    /// one grid fragment (RMS, THD, power or harmonics) that the current secondary selection names.
    /// </summary>
    public class GridContainerFragment : ContainerRealTimeFragment
    {
        /// <summary>
        /// The getter reads the inherited _userVisibleHint field; this setter never assigns it
        /// directly and only reaches the base class through base.UserVisibleHint at the end.
        /// </summary>
        public override bool UserVisibleHint
        {
            get { return _userVisibleHint; }
            set
            {
                // ChildFragmentManager can only be used once the fragment is attached, so
                // forwarding is skipped before that; the base setter still runs in every case.
                if (IsAdded)
                {
                    // Update Real Time Button Fragment
                    RealTimeGridButtonsFragment buttonFragment = (RealTimeGridButtonsFragment)ChildFragmentManager.FindFragmentByTag("gridButtonFragment");
                    // The buttons fragment is cast and used without a null check, so it must
                    // already be added under the tag "gridButtonFragment" whenever this container
                    // is added.
                    buttonFragment.UserVisibleHint = value;

                    // Update Grid Fragment
                    switch (_secondaryButtonsSelectionType)
                    {
                        // Only the child for the current selection is told; the other grid
                        // fragments keep their last hint. For example, with THDGrid selected and
                        // value false, only "gridTHDFragment" receives false. A selection outside
                        // these four cases updates no grid child, only the buttons fragment.
                        case SecondarySelectionType.THDGrid:
                            RealTimeGridFragment thdFrag = (RealTimeGridFragment)ChildFragmentManager.FindFragmentByTag("gridTHDFragment"); ;
                            // The selected child may not have been added yet, so a failed lookup
                            // is skipped rather than dereferenced.
                            if (thdFrag != null)
                            {
                                thdFrag.UserVisibleHint = value;
                            }
                            break;
                        case SecondarySelectionType.RMSGrid:
                            RealTimeGridFragment rmsFrag = (RealTimeGridFragment)ChildFragmentManager.FindFragmentByTag("gridRMSFragment"); ;
                            if (rmsFrag != null)
                            {
                                rmsFrag.UserVisibleHint = value;
                            }
                            break;
                        case SecondarySelectionType.PowerAmpGrid:
                            RealTimeGridFragment powerFrag = (RealTimeGridFragment)ChildFragmentManager.FindFragmentByTag("gridPowerFragment"); ;
                            if (powerFrag != null)
                            {
                                powerFrag.UserVisibleHint = value;
                            }
                            break;
                        case SecondarySelectionType.HarmonicGrid:
                            RealTimeGridFragment harmonicFrag = (RealTimeGridFragment)ChildFragmentManager.FindFragmentByTag("gridHarmonicsFragment"); ;
                            if (harmonicFrag != null)
                            {
                                harmonicFrag.UserVisibleHint = value;
                            }
                            break;
                    }
                }

                // Runs after the children are updated, whether or not the fragment is added.
                base.UserVisibleHint = value;
            }
        }

        #region Fragment Life Events
        /// <summary>
        /// base.OnCreate runs first, then _isOnCreate marks that creation happened before any view
        /// is built.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _isOnCreate = true;

            if (savedInstanceState != null)
            {
                // These keys must match the ones the state was saved under. The shorts are cast
                // straight back to enums, so a value no member matches falls through every case in
                // the setter switch.
                _buttonSelectionType = (RealTimeMainSelectionType)savedInstanceState.GetShort("buttonSelectionType", (short)0);
                _secondaryButtonsSelectionType = (SecondarySelectionType)savedInstanceState.GetShort("secondaryButtonsSelectionType", (short)SecondarySelectionType.RMSGrid);

                // _isInRotateState is set only on the restore path, which tells a rebuild from
                // saved state apart from a fresh start.
                _isInRotateState = true;
            }
            else
            {
                // A fresh start always opens on the grid main selection with the RMS grid.
                _buttonSelectionType = RealTimeMainSelectionType.Grid;
                _secondaryButtonsSelectionType = SecondarySelectionType.RMSGrid;
            }

        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The flag is set before the base view creation is called, so it is already true by
            // the time the base method runs.
            _isCreateView = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
        #endregion
    }
    /// <summary>
    /// Handles the harmonics page. It has no buttons fragment; the visible chart depends on two
    /// selections. There are four measurement kinds (voltage or current, each with or without the
    /// fundamental) and four filters (All, Even, Odd, None), which gives sixteen chart tags.
    /// </summary>
    public class HarmonicContainerFragment : ContainerRealTimeFragment
    {
        public override bool UserVisibleHint
        {
            get { return _userVisibleHint; }
            set
            {
                if (IsAdded)
                {
                    // Update Grid Fragment
                    switch (_secondaryButtonsSelectionType)
                    {
                        // Each block chooses its tag from the filter. For example,
                        // HarmonicCurrents with Odd gives "chartAmpHarmonicOddFragment".
                        case SecondarySelectionType.HarmonicVoltage:
                            {
                                // Select charts that will be visible
                                string harmonicVoltageChartTag;
                                switch (_harmonicPrmSelectionType)
                                {
                                    case HarmonicPrmSelectionType.All:
                                        harmonicVoltageChartTag = "chartVoltHarmonicAllFragment";
                                        break;
                                    case HarmonicPrmSelectionType.Even:
                                        harmonicVoltageChartTag = "chartVoltHarmonicEvenFragment";
                                        break;
                                    case HarmonicPrmSelectionType.Odd:
                                        harmonicVoltageChartTag = "chartVoltHarmonicOddFragment";
                                        break;
                                    case HarmonicPrmSelectionType.None:
                                        harmonicVoltageChartTag = "chartVoltHarmonicNoneFragment";
                                        break;
                                    // An unmatched filter value falls back to the All chart, so a
                                    // tag is always assigned before the lookup.
                                    default:
                                        harmonicVoltageChartTag = "chartVoltHarmonicAllFragment";
                                        break;
                                }

                                // The lookup returns null when the chart for this combination is
                                // not added, and the null check below skips it.
                                RealTimeHarmonicFragment chartHarmonicVoltageFrag = (RealTimeHarmonicFragment)ChildFragmentManager.FindFragmentByTag(harmonicVoltageChartTag);

                                if (chartHarmonicVoltageFrag != null)
                                {
                                    chartHarmonicVoltageFrag.UserVisibleHint = value;
                                }
                            }
                            break;
                        // Same mapping as the voltage block, using the "WithoutFund" tag variants.
                        case SecondarySelectionType.HarmonicVoltageWithoutFundamental:
                            {
                                // Select charts that will be visible
                                string harmonicVoltageWithoutFundChartTag;

                                switch (_harmonicPrmSelectionType)
                                {
                                    case HarmonicPrmSelectionType.All:
                                        harmonicVoltageWithoutFundChartTag = "chartVoltHarmonicAllWithoutFundFragment";
                                        break;
                                    case HarmonicPrmSelectionType.Even:
                                        harmonicVoltageWithoutFundChartTag = "chartVoltHarmonicEvenWithoutFundFragment";
                                        break;
                                    case HarmonicPrmSelectionType.Odd:
                                        harmonicVoltageWithoutFundChartTag = "chartVoltHarmonicOddWithoutFundFragment";
                                        break;
                                    case HarmonicPrmSelectionType.None:
                                        harmonicVoltageWithoutFundChartTag = "chartVoltHarmonicNoneWithoutFundFragment";
                                        break;
                                    default:
                                        harmonicVoltageWithoutFundChartTag = "chartVoltHarmonicAllWithoutFundFragment";
                                        break;
                                }

                                RealTimeHarmonicFragment chartHarmonicVoltageWithoutFundFrag = (RealTimeHarmonicFragment)ChildFragmentManager.FindFragmentByTag(harmonicVoltageWithoutFundChartTag);

                                if (chartHarmonicVoltageWithoutFundFrag != null)
                                {
                                    chartHarmonicVoltageWithoutFundFrag.UserVisibleHint = value;
                                }
                            }
                            break;
                        // The current blocks use the "chartAmp" prefix in place of "chartVolt".
                        case SecondarySelectionType.HarmonicCurrents:
                            {
                                // Select charts that will be visible
                                string harmonicCurrentsChartTag;

                                switch (_harmonicPrmSelectionType)
                                {
                                    case HarmonicPrmSelectionType.All:
                                        harmonicCurrentsChartTag = "chartAmpHarmonicAllFragment";
                                        break;
                                    case HarmonicPrmSelectionType.Even:
                                        harmonicCurrentsChartTag = "chartAmpHarmonicEvenFragment";
                                        break;
                                    case HarmonicPrmSelectionType.Odd:
                                        harmonicCurrentsChartTag = "chartAmpHarmonicOddFragment";
                                        break;
                                    case HarmonicPrmSelectionType.None:
                                        harmonicCurrentsChartTag = "chartAmpHarmonicNoneFragment";
                                        break;
                                    default:
                                        harmonicCurrentsChartTag = "chartAmpHarmonicAllFragment";
                                        break;
                                }

                                RealTimeHarmonicFragment chartHarmonicCurrentsFrag = (RealTimeHarmonicFragment)ChildFragmentManager.FindFragmentByTag(harmonicCurrentsChartTag);
                                if (chartHarmonicCurrentsFrag != null)
                                {
                                    chartHarmonicCurrentsFrag.UserVisibleHint = value;
                                }
                            }
                            break;
                        // The last combination is currents without the fundamental. Any other
                        // secondary selection matches no case, so no chart is told of the change.
                        case SecondarySelectionType.HarmonicCurrentWithoutFundamental:
                            {
                                // Select charts that will be visible
                                string harmonicCurrentsWithoutFundChartTag;

                                switch (_harmonicPrmSelectionType)
                                {
                                    case HarmonicPrmSelectionType.All:
                                        harmonicCurrentsWithoutFundChartTag = "chartAmpHarmonicAllWithoutFundFragment";
                                        break;
                                    case HarmonicPrmSelectionType.Even:
                                        harmonicCurrentsWithoutFundChartTag = "chartAmpHarmonicEvenWithoutFundFragment";
                                        break;
                                    case HarmonicPrmSelectionType.Odd:
                                        harmonicCurrentsWithoutFundChartTag = "chartAmpHarmonicOddWithoutFundFragment";
                                        break;
                                    case HarmonicPrmSelectionType.None:
                                        harmonicCurrentsWithoutFundChartTag = "chartAmpHarmonicNoneWithoutFundFragment";
                                        break;
                                    default:
                                        harmonicCurrentsWithoutFundChartTag = "chartAmpHarmonicAllWithoutFundFragment";
                                        break;
                                }

                                RealTimeHarmonicFragment chartHarmonicCurrentsWithoutFundFrag = (RealTimeHarmonicFragment)ChildFragmentManager.FindFragmentByTag(harmonicCurrentsWithoutFundChartTag);

                                if (chartHarmonicCurrentsWithoutFundFrag != null)
                                {
                                    chartHarmonicCurrentsWithoutFundFrag.UserVisibleHint = value;
                                }
                            }
                            break;
                    }
                }

                // Runs after the chosen chart is updated, whether or not the fragment is added.
                base.UserVisibleHint = value;
            }
        }

        #region Fragment Life Events
        /// <summary>
        /// Unlike the grid container, this also restores the harmonic filter, so the setter can
        /// rebuild the same chart tag after a rotation.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _isOnCreate = true;

            if (savedInstanceState != null)
            {
                _buttonSelectionType = (RealTimeMainSelectionType)savedInstanceState.GetShort("buttonSelectionType", (short)0);
                // If the key is absent, the secondary selection falls back to RMSGrid. That
                // matches no case in this class's setter, so no chart would receive visibility
                // changes.
                _secondaryButtonsSelectionType = (SecondarySelectionType)savedInstanceState.GetShort("secondaryButtonsSelectionType", (short)SecondarySelectionType.RMSGrid);
                // The filter is read under the key "harmonicCheckBoxSelectionType" and cast from a
                // short. Any value the filter switch does not match picks the All tag through the
                // default branches.
                _harmonicPrmSelectionType = (HarmonicPrmSelectionType)savedInstanceState.GetShort("harmonicCheckBoxSelectionType", (short)0);

                _isInRotateState = true;
            }
            else
            {
                // A fresh start opens on the harmonics main selection, showing voltage harmonics
                // with all orders.
                _buttonSelectionType = RealTimeMainSelectionType.Harmonics;
                _secondaryButtonsSelectionType = SecondarySelectionType.HarmonicVoltage;
                _harmonicPrmSelectionType = HarmonicPrmSelectionType.All;
            }

        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // As in the grid container, the flag is set before the base view creation is called.
            _isCreateView = true;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
        #endregion
    }
}
