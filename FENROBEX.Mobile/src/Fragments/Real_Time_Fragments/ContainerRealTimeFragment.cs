/*
 * Hosts a real-time screen made of two child areas: a row of secondary buttons in
 * secondaryButtonsHolder and a content page in mainFragmentHolder. InitFragments reads
 * _buttonSelectionType to choose which buttons fragment to add, or finds it again by tag after
 * recreation, and subscribes ReplaceMainView to its ChangeFragmentPage event. ReplaceMainView
 * turns each page request into a content fragment, reusing one already registered under the
 * matching tag or creating one and replacing the holder's content. The selection fields are
 * written to the saved-state Bundle as shorts and read back in OnCreate, before OnCreateView runs
 * InitFragments. The UserVisibleHint setter forwards visibility to the hosting activity's toolbar.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using FENROBEX.Mobile.Fragments.Component.Real_Time_Fragments;
using Android.Widget;
using FENROBEX.Mobile.Core;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.AppBar;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.RealTime.Enums;
using FENROBEX.Mobile.Data.RealTime;
using SharedApp.RealTimeData.Enums;
using FENROBEX.Mobile.Fragments.Component.RealTimeFragments;

namespace FENROBEX.Mobile.Fragments.Real_Time_Fragments {
    /// <summary>
    /// All child fragments go through ChildFragmentManager, so they are owned by this fragment, and
    /// that manager restores them after recreation; this is why every creation path first looks for
    /// an existing child by tag.
    /// </summary>
    public class ContainerRealTimeFragment : AndroidX.Fragment.App.Fragment {
        /// <summary>
        /// Chooses which branch of InitFragments runs and which cast OnDestroyView uses. It is only
        /// set from the saved state in OnCreate, so without saved state it keeps the enum's default
        /// value.
        /// </summary>
        protected RealTimeMainSelectionType _buttonSelectionType;
        /// <summary>
        /// The page last requested through ReplaceMainView. The Grid branch of InitFragments
        /// replays it when it first creates the grid buttons, so a restored Grid screen reopens its
        /// last page.
        /// </summary>
        protected SecondarySelectionType _secondaryButtonsSelectionType;
        /// <summary>
        /// Filter for harmonic pages; ReplaceMainView copies it from every event and uses it to
        /// pick both the fragment tag and the NewInstance argument.
        /// </summary>
        protected HarmonicPrmSelectionType _harmonicPrmSelectionType;
        /// <summary>
        /// The voltage and current waveform filters are saved and restored here, but
        /// ReplaceMainView takes the waveform filters it uses straight from the event arguments.
        /// </summary>
        protected WaveformPrmSelectionType _waveformVoltPrmSelectionType;
        protected WaveformPrmSelectionType _waveformCurrentPrmSelectionType;


        /// <summary>
        /// This class only ever clears these two flags, in OnStart.
        /// </summary>
        protected bool _isOnCreate;
        protected bool _isCreateView;
        /// <summary>
        /// When true, ShowSecondaryButtonsFragment skips the fade animation; this class never sets
        /// it.
        /// </summary>
        protected bool _isInRotateState;
        /// <summary>
        /// The child whose ChangeFragmentPage event is wired to ReplaceMainView. It usually holds
        /// the buttons fragment, but the WaveformCharts page overwrites it with the waveform
        /// content fragment, which is why OnDestroyView checks the type in its Waveform case.
        /// </summary>
        AndroidX.Fragment.App.Fragment _currentSecondaryButtonsFragment;
        /// <summary>
        /// Backing field for the UserVisibleHint override; false until the owner sets it.
        /// </summary>
        protected bool _userVisibleHint = false;

        /// <summary>
        /// The override keeps its own field and does not call the base property, so the base value
        /// stays untouched. ReplaceMainView copies this value into every content fragment it
        /// creates.
        /// </summary>
        public override bool UserVisibleHint {
            get {
                return _userVisibleHint;
            }

            // Each assignment, including one that arrives before the fragment is attached,
            // triggers a toolbar update; an early update is skipped, and OnStart repeats it later.
            set {
                _userVisibleHint = value;
                UpdateToolbarBehaviour();
            }
        }

        /// <summary>
        /// Passes the current visibility hint, with the activity's toolbar and app bar looked up by
        /// resource id, to the application-wide helper that switches toolbar scrolling.
        /// </summary>
        public void UpdateToolbarBehaviour()
        {
            // Activity is only available once the fragment is added; without this guard the cast
            // and the lookups would run against a missing activity.
            if (IsAdded)
            {
                FENROBEXApplication.Instance.TurnOffToolbarScrollingAndExpandActionBarLayout(_userVisibleHint, ((Activity)Activity).FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolBar), ((Activity)Activity).FindViewById<Google.Android.Material.AppBar.AppBarLayout>(Resource.Id.appBarLayout));
            }
        }
        
        /// <summary>
        /// Restores the five selection fields. The keys must match those written in
        /// OnSaveInstanceState exactly; a missing key would come back as the Bundle's default
        /// short.
        /// </summary>
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (savedInstanceState != null)
            {
                // Values are stored as shorts, so each is cast back to its enum; this assumes
                // every enum's values fit in a short.
                _buttonSelectionType = (RealTimeMainSelectionType)savedInstanceState.GetShort("buttonSelectionType");
                _secondaryButtonsSelectionType = (SecondarySelectionType)savedInstanceState.GetShort("secondaryButtonsSelectionType");
                _harmonicPrmSelectionType = (HarmonicPrmSelectionType)savedInstanceState.GetShort("harmonicCheckBoxSelectionType");
                _waveformVoltPrmSelectionType = (WaveformPrmSelectionType)savedInstanceState.GetShort("waveformVoltCheckBoxSelectionType");
                _waveformCurrentPrmSelectionType = (WaveformPrmSelectionType)savedInstanceState.GetShort("waveformCurrentCheckBoxSelectionType");
            }
        }

        /// <summary>
        /// The layout is inflated without attaching it to container, as a fragment view must be. It
        /// has to contain secondaryButtonsHolder and mainFragmentHolder, because every transaction
        /// here targets those ids.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.container_operative_fragment, container, false);
            // Commit only schedules the transactions, so the child views are attached after this
            // view is returned and the holder ids can be found in it.
            InitFragments();
            return view;
        }
        /// <summary>
        /// Reapplies the toolbar behaviour here because a UserVisibleHint set before attachment was
        /// skipped by the IsAdded check.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            UpdateToolbarBehaviour();
            _isOnCreate = false;
            _isCreateView = false;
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
        /// <summary>
        /// Detaches ReplaceMainView from the current child's event. The child fragment can outlive
        /// this view inside ChildFragmentManager, and InitFragments subscribes again on the next
        /// OnCreateView, so without this step a stale handler could stay attached.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // This unbraced if guards the whole switch below; with no current child nothing is
            // unsubscribed.
            if(_currentSecondaryButtonsFragment != null)
            switch (_buttonSelectionType) {
                case RealTimeMainSelectionType.Grid:
                    ((RealTimeGridButtonsFragment)_currentSecondaryButtonsFragment).ChangeFragmentPage -= ReplaceMainView;
                    break;
                case RealTimeMainSelectionType.Phasor:
                    ((RealTimePhasorButtonsFragment)_currentSecondaryButtonsFragment).ChangeFragmentPage -= ReplaceMainView;
                    break;
                case RealTimeMainSelectionType.Harmonics:
                    ((RealTimeHarmonicsButtonsFragment)_currentSecondaryButtonsFragment).ChangeFragmentPage -= ReplaceMainView;
                    break;
                case RealTimeMainSelectionType.Waveform:
                    // In Waveform mode the field can hold either the waveform buttons fragment or
                    // the waveform content page; only the latter had ReplaceMainView attached by
                    // this class, so the type is checked instead of cast.
                    if (_currentSecondaryButtonsFragment is RealTimeWaveformFragment currentWaveformFragment)
                        currentWaveformFragment.ChangeFragmentPage -= ReplaceMainView;
                    break;
            }
        }
        /// <summary>
        /// Writes the selection fields under the keys that OnCreate reads.
        /// </summary>
        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            // Each enum is narrowed to short to fit PutShort.
            savedInstanceState.PutShort("buttonSelectionType", (short) _buttonSelectionType);
            savedInstanceState.PutShort("secondaryButtonsSelectionType", (short) _secondaryButtonsSelectionType);
            savedInstanceState.PutShort("harmonicCheckBoxSelectionType", (short)_harmonicPrmSelectionType);
            savedInstanceState.PutShort("waveformVoltCheckBoxSelectionType", (short)_waveformVoltPrmSelectionType);
            savedInstanceState.PutShort("waveformCurrentCheckBoxSelectionType", (short)_waveformCurrentPrmSelectionType);
            base.OnSaveInstanceState(savedInstanceState);
        }
        /// <summary>
        /// Sets up the buttons fragment for the current mode. On first creation it adds a new
        /// fragment with a fade, records it as current, and calls ReplaceMainView directly so the
        /// content area gets an initial page. When the child manager has already restored the
        /// fragment, only the event wiring and the current-fragment field are refreshed; the
        /// restored content page is left alone.
        /// </summary>
        void InitFragments() {
            if (_buttonSelectionType == RealTimeMainSelectionType.Grid) {

                #region GRID MODE
                // Calling ToString on a string literal returns the same text, so this lookup uses
                // the same tag as the Add below.
                RealTimeGridButtonsFragment gridButtonFragment = (RealTimeGridButtonsFragment)ChildFragmentManager.FindFragmentByTag("gridButtonFragment".ToString());
                // No existing child with this tag means a fresh start rather than a restore.
                if (gridButtonFragment == null) {
                    gridButtonFragment = new RealTimeGridButtonsFragment();
                    // Subscribed before the fragment is added, so no event fired during its setup
                    // is missed.
                    gridButtonFragment.ChangeFragmentPage += ReplaceMainView;
                    AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                    supportFragmentTransaction.SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    // Add, not Replace, into the buttons holder; the tag given here is the one the
                    // lookup above searches for.
                    supportFragmentTransaction.Add(Resource.Id.secondaryButtonsHolder, gridButtonFragment, "gridButtonFragment");
                    supportFragmentTransaction.Commit();
                    _currentSecondaryButtonsFragment = gridButtonFragment;
                    // Grid mode replays the stored page. For example, after a restore with
                    // secondaryButtonsSelectionType saved as RMSGrid, the RMS grid page is
                    // requested again.
                    ReplaceMainView(this, new FragmentPageArgs(_secondaryButtonsSelectionType));
                } else {
                    // Removing before adding leaves exactly one subscription, even when the
                    // restored instance still has this handler attached from before.
                    gridButtonFragment.ChangeFragmentPage -= ReplaceMainView;
                    gridButtonFragment.ChangeFragmentPage += ReplaceMainView;
                    _currentSecondaryButtonsFragment = gridButtonFragment;
                }

                #endregion
            } else if (_buttonSelectionType == RealTimeMainSelectionType.Phasor) {

                #region PHASOR MODE
                // The Phasor branch follows the Grid pattern with its own tag, which must match
                // the Add below.
                RealTimePhasorButtonsFragment phasorButtonFragment = (RealTimePhasorButtonsFragment)ChildFragmentManager.FindFragmentByTag("PHASORButtonFragment".ToString());
                if (phasorButtonFragment == null) {
                    phasorButtonFragment = new RealTimePhasorButtonsFragment();
                    phasorButtonFragment.ChangeFragmentPage += ReplaceMainView;
                    AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                    supportFragmentTransaction.SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    supportFragmentTransaction.Add(Resource.Id.secondaryButtonsHolder, phasorButtonFragment, "PHASORButtonFragment");
                    supportFragmentTransaction.Commit();
                    _currentSecondaryButtonsFragment = phasorButtonFragment;
                    // Phasor mode always opens on the voltage phasor page instead of replaying the
                    // stored page.
                    ReplaceMainView(this, new FragmentPageArgs(SecondarySelectionType.PhasorVoltage));
                } else {
                    phasorButtonFragment.ChangeFragmentPage -= ReplaceMainView;
                    phasorButtonFragment.ChangeFragmentPage += ReplaceMainView;
                    _currentSecondaryButtonsFragment = phasorButtonFragment;
                }

                #endregion
            } else if (_buttonSelectionType == RealTimeMainSelectionType.Harmonics) {

                #region  HARMONICS MODE
                // The Harmonics branch follows the same pattern under its own tag.
                RealTimeHarmonicsButtonsFragment harmonicsButtonFragment = (RealTimeHarmonicsButtonsFragment)ChildFragmentManager.FindFragmentByTag("harmonicsButtonFragment".ToString());
                if (harmonicsButtonFragment == null) {
                    harmonicsButtonFragment = new RealTimeHarmonicsButtonsFragment();
                    harmonicsButtonFragment.ChangeFragmentPage += ReplaceMainView;
                    AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                    supportFragmentTransaction.SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    supportFragmentTransaction.Add(Resource.Id.secondaryButtonsHolder, harmonicsButtonFragment, "harmonicsButtonFragment");
                    supportFragmentTransaction.Commit();
                    _currentSecondaryButtonsFragment = harmonicsButtonFragment;
                    // Harmonics mode starts on voltage harmonics with the All filter, which
                    // ReplaceMainView maps to the chartVoltHarmonicAllFragment tag.
                    ReplaceMainView(this, new FragmentPageArgs(SecondarySelectionType.HarmonicVoltage, HarmonicPrmSelectionType.All));
                } else {
                    harmonicsButtonFragment.ChangeFragmentPage -= ReplaceMainView;
                    harmonicsButtonFragment.ChangeFragmentPage += ReplaceMainView;
                    _currentSecondaryButtonsFragment = harmonicsButtonFragment;
                }


                #endregion
            } else if (_buttonSelectionType == RealTimeMainSelectionType.Waveform) {

                #region WAVEFORM MODE

                // Unlike the other modes, the waveform buttons fragment is not subscribed to
                // ReplaceMainView; page changes in this mode come from the waveform content page,
                // which ReplaceMainView subscribes.
                RealTimeWaveformButtonsFragment waveformButtonFragment = (RealTimeWaveformButtonsFragment)ChildFragmentManager.FindFragmentByTag("waveformButtonFragment".ToString());
                if (waveformButtonFragment == null) {
                    waveformButtonFragment = new RealTimeWaveformButtonsFragment();
                    AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                    supportFragmentTransaction.SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    supportFragmentTransaction.Add(Resource.Id.secondaryButtonsHolder, waveformButtonFragment, "waveformButtonFragment");
                    supportFragmentTransaction.Commit();
                    // This assignment is overwritten by the ReplaceMainView call below, whose
                    // WaveformCharts case stores the new waveform content page here.
                    _currentSecondaryButtonsFragment = waveformButtonFragment;
                    // Starts the waveform page with ThreePhases for both voltage and current,
                    // passed as the event's two waveform filters.
                    ReplaceMainView(this, new FragmentPageArgs(SecondarySelectionType.WaveformCharts, WaveformPrmSelectionType.ThreePhases, WaveformPrmSelectionType.ThreePhases));
                } else {
                    // On a restore the field points at the buttons fragment, so OnDestroyView's
                    // type check finds nothing to unsubscribe in this case.
                    _currentSecondaryButtonsFragment = waveformButtonFragment;
                }

                #endregion
            }
        }

        /// <summary>
        /// Switches the buttons area by hiding the current buttons fragment and showing the given
        /// one in a single transaction, then records it as current. It assumes both fragments are
        /// already added and that _currentSecondaryButtonsFragment is not null.
        /// </summary>
        void ShowSecondaryButtonsFragment(AndroidX.Fragment.App.Fragment supportFragment) {
            // Returning when the target is already visible avoids a transaction that would hide
            // and show the same fragment.
            if (supportFragment.IsVisible) {
                return;
            }

            AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
            if (!_isInRotateState) {
                supportFragmentTransaction.SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
            }
            supportFragmentTransaction.Hide(_currentSecondaryButtonsFragment);
            supportFragmentTransaction.Show(supportFragment);
            supportFragmentTransaction.Commit();
            _currentSecondaryButtonsFragment = supportFragment;
        }
        /// <summary>
        /// Handles page requests from the buttons fragments and the waveform page, and is also
        /// called directly by InitFragments. Most cases share one pattern: look for a content
        /// fragment by tag; if none exists, create one, give it its type under the "gridType" key,
        /// replace the content holder with it and copy this container's visibility hint; otherwise
        /// mark the existing one visible.
        /// </summary>
        void ReplaceMainView(object sender, FragmentPageArgs e) {
            // Stored before the switch, so even the PowerFactorGrid, HarmonicCurrentGrid and
            // default cases, which show nothing new, change what OnSaveInstanceState writes.
            _secondaryButtonsSelectionType = e.SelectionType;
            // Every event overwrites the harmonic filter, including events for non-harmonic pages
            // that carry whatever HarmonicSelectionType they were built with.
            _harmonicPrmSelectionType = e.HarmonicSelectionType;
            switch (_secondaryButtonsSelectionType) {
                case SecondarySelectionType.THDGrid:

                    #region GRID REAL TIME THD
                    // The THD, RMS, power and harmonic grid pages are all RealTimeGridFragment;
                    // the "gridType" argument and a distinct tag per page keep them apart.
                    AndroidX.Fragment.App.Fragment supportRealTimeTHDGridFragment = ChildFragmentManager.FindFragmentByTag("gridTHDFragment".ToString());
                    if (supportRealTimeTHDGridFragment == null) {
                        supportRealTimeTHDGridFragment = new RealTimeGridFragment();
                        // Set arguments

                        Bundle arguments = new Bundle();
                        // The child reads its page type from this argument, which the fragment
                        // manager restores with the fragment, so the type survives recreation.
                        arguments.PutShort("gridType", (short)SecondarySelectionType.THDGrid);
                        supportRealTimeTHDGridFragment.Arguments = arguments;

                        AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                        // The four animations cover enter, exit, pop-enter and pop-exit; with no
                        // back stack the pop pair has nothing to play on here.
                        supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
                        // Replace removes every fragment in mainFragmentHolder, and nothing is
                        // added to the back stack, so the page it displaces leaves the manager; a
                        // later lookup by that page's tag then returns null and a fresh instance
                        // is built.
                        supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, supportRealTimeTHDGridFragment, "gridTHDFragment");
                        supportFragmentTransaction.Commit();
                        // Set right after Commit, which only schedules the transaction, so the
                        // hint is on the instance before it is attached.
                        supportRealTimeTHDGridFragment.UserVisibleHint = UserVisibleHint;
                    } else {
                        // An existing page is forced visible regardless of this container's own
                        // hint.
                        supportRealTimeTHDGridFragment.UserVisibleHint = true;
                    }
                    #endregion
                    break;
                case SecondarySelectionType.RMSGrid:

                    #region GRID REAL TIME RMMS
                    // Same pattern as the THD grid, with RMSGrid as the argument and its own tag.
                    AndroidX.Fragment.App.Fragment supportRealTimeRMSGridFragment = ChildFragmentManager.FindFragmentByTag("gridRMSFragment".ToString());
                    if (supportRealTimeRMSGridFragment == null) {
                        supportRealTimeRMSGridFragment = new RealTimeGridFragment();
                        // Set arguments
                        Bundle arguments = new Bundle();
                        arguments.PutShort("gridType", (short)SecondarySelectionType.RMSGrid);
                        supportRealTimeRMSGridFragment.Arguments = arguments;

                        AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                        supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
                        supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, supportRealTimeRMSGridFragment, "gridRMSFragment");
                        supportFragmentTransaction.Commit();
                        supportRealTimeRMSGridFragment.UserVisibleHint = UserVisibleHint;
                    } else {
                        supportRealTimeRMSGridFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                case SecondarySelectionType.PowerAmpGrid:

                    #region GRID REAL TIME POWER  
                    // Same grid pattern for the power page.
                    AndroidX.Fragment.App.Fragment supportRealTimePowerGridFragment = ChildFragmentManager.FindFragmentByTag("gridPowerFragment".ToString());
                    if (supportRealTimePowerGridFragment == null) {
                        supportRealTimePowerGridFragment = new RealTimeGridFragment();

                        // Set arguments
                        Bundle arguments = new Bundle();
                        arguments.PutShort("gridType", (short)SecondarySelectionType.PowerAmpGrid);
                        supportRealTimePowerGridFragment.Arguments = arguments;


                        AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                        supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
                        supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, supportRealTimePowerGridFragment, "gridPowerFragment");
                        supportFragmentTransaction.Commit();
                        supportRealTimePowerGridFragment.UserVisibleHint = UserVisibleHint;
                    } else {
                        supportRealTimePowerGridFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                case SecondarySelectionType.HarmonicGrid:

                    #region GRID REAL TIME HARMONICS

                    // Same grid pattern for the harmonic grid page.
                    AndroidX.Fragment.App.Fragment supportRealTimeHarmonicGridFragment = ChildFragmentManager.FindFragmentByTag("gridHarmonicsFragment".ToString());
                    if (supportRealTimeHarmonicGridFragment == null) {
                        supportRealTimeHarmonicGridFragment = new RealTimeGridFragment();
                        // Set arguments
                        Bundle arguments = new Bundle();
                        arguments.PutShort("gridType", (short)SecondarySelectionType.HarmonicGrid);
                        supportRealTimeHarmonicGridFragment.Arguments = arguments;

                        AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                        supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
                        supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, supportRealTimeHarmonicGridFragment, "gridHarmonicsFragment");
                        supportFragmentTransaction.Commit();
                        supportRealTimeHarmonicGridFragment.UserVisibleHint = UserVisibleHint;
                    } else {
                        supportRealTimeHarmonicGridFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                case SecondarySelectionType.PhasorVoltage:

                    #region GRID REAL TIME PHASOR VOLTAGE                        
                    // The phasor pages use RealTimePhasorFragment and pass their type under the
                    // same "gridType" key as the grid pages.
                    AndroidX.Fragment.App.Fragment supportRealTimeVoltagePhasorChartFragment = ChildFragmentManager.FindFragmentByTag("chartVoltPhasorFragment".ToString());
                    if (supportRealTimeVoltagePhasorChartFragment == null) {
                        supportRealTimeVoltagePhasorChartFragment = new RealTimePhasorFragment();

                        // Set arguments
                        Bundle arguments = new Bundle();
                        arguments.PutShort("gridType", (short)SecondarySelectionType.PhasorVoltage);
                        supportRealTimeVoltagePhasorChartFragment.Arguments = arguments;

                        AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                        supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
                        supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, supportRealTimeVoltagePhasorChartFragment, "chartVoltPhasorFragment");
                        supportFragmentTransaction.Commit();
                        supportRealTimeVoltagePhasorChartFragment.UserVisibleHint = UserVisibleHint;
                    } else {
                        supportRealTimeVoltagePhasorChartFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                case SecondarySelectionType.PhasorNormalizeVoltage:

                    #region GRID REAL TIME PHASOR VOLTAGE NORMALIZE                        
                    // Normalized phasor pages have their own tags, so switching between normal and
                    // normalized views creates a separate instance.
                    AndroidX.Fragment.App.Fragment supportRealTimeVoltagePhasorNormalizeChartFragment = ChildFragmentManager.FindFragmentByTag("chartVoltPhasorNormlizeFragment".ToString());
                    if (supportRealTimeVoltagePhasorNormalizeChartFragment == null) {
                        supportRealTimeVoltagePhasorNormalizeChartFragment = new RealTimePhasorFragment();

                        // Set arguments
                        Bundle arguments = new Bundle();
                        arguments.PutShort("gridType", (short)SecondarySelectionType.PhasorNormalizeVoltage);
                        supportRealTimeVoltagePhasorNormalizeChartFragment.Arguments = arguments;

                        AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                        supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
                        supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, supportRealTimeVoltagePhasorNormalizeChartFragment, "chartVoltPhasorNormlizeFragment");
                        supportFragmentTransaction.Commit();
                        supportRealTimeVoltagePhasorNormalizeChartFragment.UserVisibleHint = UserVisibleHint;
                    } else {
                        supportRealTimeVoltagePhasorNormalizeChartFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                case SecondarySelectionType.PhasorCurrents:

                    #region GRID REAL TIME PHASOR CURRENT                        
                    // Current phasor page, same pattern with PhasorCurrents.
                    AndroidX.Fragment.App.Fragment supportRealTimeCurrentPhasorChartFragment = ChildFragmentManager.FindFragmentByTag("chartAmpPhasorFragment".ToString());
                    if (supportRealTimeCurrentPhasorChartFragment == null) {
                        supportRealTimeCurrentPhasorChartFragment = new RealTimePhasorFragment();

                        // Set arguments
                        Bundle arguments = new Bundle();
                        arguments.PutShort("gridType", (short)SecondarySelectionType.PhasorCurrents);
                        supportRealTimeCurrentPhasorChartFragment.Arguments = arguments;

                        AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                        supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
                        supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, supportRealTimeCurrentPhasorChartFragment, "chartAmpPhasorFragment");
                        supportFragmentTransaction.Commit();
                        supportRealTimeCurrentPhasorChartFragment.UserVisibleHint = UserVisibleHint;
                    } else {
                        supportRealTimeCurrentPhasorChartFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                case SecondarySelectionType.PhasorNormalizeCurrents:

                    #region GRID REAL TIME PHASOR CURRENT  NORMALIZE
                    // Normalized current phasor page, same pattern.
                    AndroidX.Fragment.App.Fragment supportRealTimeCurrentPhasorNormalizeChartFragment = ChildFragmentManager.FindFragmentByTag("chartAmpPhasorNormlizeFragment".ToString());
                    if (supportRealTimeCurrentPhasorNormalizeChartFragment == null) {
                        supportRealTimeCurrentPhasorNormalizeChartFragment = new RealTimePhasorFragment();

                        // Set arguments
                        Bundle arguments = new Bundle();
                        arguments.PutShort("gridType", (short)SecondarySelectionType.PhasorNormalizeCurrents);
                        supportRealTimeCurrentPhasorNormalizeChartFragment.Arguments = arguments;

                        AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                        supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
                        supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, supportRealTimeCurrentPhasorNormalizeChartFragment, "chartAmpPhasorNormlizeFragment");
                        supportFragmentTransaction.Commit();
                        supportRealTimeCurrentPhasorNormalizeChartFragment.UserVisibleHint = UserVisibleHint;
                    } else {
                        supportRealTimeCurrentPhasorNormalizeChartFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                case SecondarySelectionType.PhasorVoltageAndCurrents:

                    #region GRID REAL TIME PHASOR CURRENT VOLTAGE   
                    // Combined voltage and current phasor page, same pattern.
                    AndroidX.Fragment.App.Fragment supportRealTimeVoltageCurrentPhasorChartFragment = ChildFragmentManager.FindFragmentByTag("chartAmpVoltPhasorFragment".ToString());
                    if (supportRealTimeVoltageCurrentPhasorChartFragment == null) {
                        supportRealTimeVoltageCurrentPhasorChartFragment = new RealTimePhasorFragment();

                        // Set arguments
                        Bundle arguments = new Bundle();
                        arguments.PutShort("gridType", (short)SecondarySelectionType.PhasorVoltageAndCurrents);
                        supportRealTimeVoltageCurrentPhasorChartFragment.Arguments = arguments;

                        AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                        supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
                        supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, supportRealTimeVoltageCurrentPhasorChartFragment, "chartAmpVoltPhasorFragment");
                        supportFragmentTransaction.Commit();
                        supportRealTimeVoltageCurrentPhasorChartFragment.UserVisibleHint = UserVisibleHint;
                    } else {
                        supportRealTimeVoltageCurrentPhasorChartFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                case SecondarySelectionType.PhasorNormalizeVoltageAndCurrents:

                    #region GRID REAL TIME PHASOR CURRENT VOLTAGE NORMALIZE
                    // Normalized combined phasor page, same pattern.
                    AndroidX.Fragment.App.Fragment supportRealTimeVoltageCurrentPhasorNormalizeChartFragment = ChildFragmentManager.FindFragmentByTag("chartAmpVoltPhasorNormlizeFragment".ToString());
                    if (supportRealTimeVoltageCurrentPhasorNormalizeChartFragment == null) {
                        supportRealTimeVoltageCurrentPhasorNormalizeChartFragment = new RealTimePhasorFragment();

                        // Set arguments
                        Bundle arguments = new Bundle();
                        arguments.PutShort("gridType", (short)SecondarySelectionType.PhasorNormalizeVoltageAndCurrents);
                        supportRealTimeVoltageCurrentPhasorNormalizeChartFragment.Arguments = arguments;

                        AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                        supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
                        supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, supportRealTimeVoltageCurrentPhasorNormalizeChartFragment, "chartAmpVoltPhasorNormlizeFragment");
                        supportFragmentTransaction.Commit();
                        supportRealTimeVoltageCurrentPhasorNormalizeChartFragment.UserVisibleHint = UserVisibleHint;
                    } else {
                        supportRealTimeVoltageCurrentPhasorNormalizeChartFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                // Even when nothing electrical is selected, a RealTimePhasorFragment is shown,
                // told through its argument which state it is in.
                case SecondarySelectionType.PhasorNotSelectedElectrical:

                    #region GRID REAL TIME PHASOR CURRENT VOLTAGE EMPTY                        
                    AndroidX.Fragment.App.Fragment emptyPhasorChartFragment = ChildFragmentManager.FindFragmentByTag("chartEmptyPhasorFragment".ToString());
                    if (emptyPhasorChartFragment == null) {
                        emptyPhasorChartFragment = new RealTimePhasorFragment();

                        // Set arguments
                        Bundle arguments = new Bundle();
                        arguments.PutShort("gridType", (short)SecondarySelectionType.PhasorNotSelectedElectrical);
                        emptyPhasorChartFragment.Arguments = arguments;

                        AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                        supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
                        supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, emptyPhasorChartFragment, "chartEmptyPhasorFragment");
                        supportFragmentTransaction.Commit();
                        emptyPhasorChartFragment.UserVisibleHint = UserVisibleHint;
                    } else {
                        emptyPhasorChartFragment.UserVisibleHint = true;
                    }


                    #endregion
                    break;
                // Normalized counterpart of the empty phasor page, with its own tag.
                case SecondarySelectionType.PhasorNormalizeNotSelectedElectrical:

                    #region GRID REAL PHASOR CURRENT VOLTAGE EMPTY  NORMALIZE
                    AndroidX.Fragment.App.Fragment emptyPhasorChartNormalizeFragment = ChildFragmentManager.FindFragmentByTag("chartEmptyPhasorNormlizeFragment".ToString());
                    if (emptyPhasorChartNormalizeFragment == null) {
                        emptyPhasorChartNormalizeFragment = new RealTimePhasorFragment();

                        // Set arguments
                        Bundle arguments = new Bundle();
                        arguments.PutShort("gridType", (short)SecondarySelectionType.PhasorNormalizeNotSelectedElectrical);
                        emptyPhasorChartNormalizeFragment.Arguments = arguments;

                        AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();
                        supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
                        supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, emptyPhasorChartNormalizeFragment, "chartEmptyPhasorNormlizeFragment");
                        supportFragmentTransaction.Commit();
                        emptyPhasorChartNormalizeFragment.UserVisibleHint = UserVisibleHint;
                    } else {
                        emptyPhasorChartNormalizeFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                case SecondarySelectionType.HarmonicVoltage:

                    #region GRID REAL TIME Harmonic Voltage
                    // Declared in this case section but in scope for the whole switch, so the
                    // three later harmonic cases assign it without redeclaring; each inner switch
                    // has a default, so it is always assigned before use.
                    string harmonicFragmentTag;
                    // One tag per filter, so each filter gets its own instance. For example,
                    // switching from All to Even looks up chartVoltHarmonicEvenFragment, finds
                    // none, and builds a new page with the Even filter.
                    switch (_harmonicPrmSelectionType) {
                        case HarmonicPrmSelectionType.All:
                            harmonicFragmentTag = "chartVoltHarmonicAllFragment";
                            break;
                        case HarmonicPrmSelectionType.Even:
                            harmonicFragmentTag = "chartVoltHarmonicEvenFragment";
                            break;
                        case HarmonicPrmSelectionType.Odd:
                            harmonicFragmentTag = "chartVoltHarmonicOddFragment";
                            break;
                        case HarmonicPrmSelectionType.None:
                            harmonicFragmentTag = "chartVoltHarmonicNoneFragment";
                            break;
                        // Unknown filter values fall back to the All tag, while NewInstance still
                        // receives the actual value.
                        default:
                            harmonicFragmentTag = "chartVoltHarmonicAllFragment";
                            break;
                    }

                    // Lookup by the tag chosen above; a hit means this exact type and filter page
                    // is still in the holder.
                    AndroidX.Fragment.App.Fragment chartVoltageHarmonicFragment = ChildFragmentManager.FindFragmentByTag(harmonicFragmentTag);
                    if (chartVoltageHarmonicFragment == null) {
                        // NewInstance carries the page type and filter, and the cast below
                        // requires the result to be a RealTimeHarmonicFragment.
                        chartVoltageHarmonicFragment = RealTimeHarmonicFragment.NewInstance(SecondarySelectionType.HarmonicVoltage, _harmonicPrmSelectionType);
                        // Goes through the shared helper with animation on, which replaces the
                        // holder content under the chosen tag.
                        ReplaceRealTimeMainFragment((RealTimeHarmonicFragment)chartVoltageHarmonicFragment, harmonicFragmentTag, true);
                        ((RealTimeHarmonicFragment)chartVoltageHarmonicFragment).UserVisibleHint = UserVisibleHint;
                    } else {
                        chartVoltageHarmonicFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                case SecondarySelectionType.HarmonicVoltageWithoutFundamental:

                    #region GRID REAL TIME Harmonic Voltage WITHOUT FUNDAMENTAL
                    // Same tag mapping for voltage harmonics without the fundamental; the
                    // WithoutFund suffix keeps these instances apart from the voltage pages above.
                    switch (_harmonicPrmSelectionType) {
                        case HarmonicPrmSelectionType.All:
                            harmonicFragmentTag = "chartVoltHarmonicAllWithoutFundFragment";
                            break;
                        case HarmonicPrmSelectionType.Even:
                            harmonicFragmentTag = "chartVoltHarmonicEvenWithoutFundFragment";
                            break;
                        case HarmonicPrmSelectionType.Odd:
                            harmonicFragmentTag = "chartVoltHarmonicOddWithoutFundFragment";
                            break;
                        case HarmonicPrmSelectionType.None:
                            harmonicFragmentTag = "chartVoltHarmonicNoneWithoutFundFragment";
                            break;
                        default:
                            harmonicFragmentTag = "chartVoltHarmonicAllWithoutFundFragment";
                            break;
                    }

                    // Lookup and creation follow the voltage harmonic case, passing
                    // HarmonicVoltageWithoutFundamental.
                    AndroidX.Fragment.App.Fragment chartVoltageHarmonicWithoutFundamentalFragment = ChildFragmentManager.FindFragmentByTag(harmonicFragmentTag);
                    if (chartVoltageHarmonicWithoutFundamentalFragment == null) {
                        chartVoltageHarmonicWithoutFundamentalFragment = RealTimeHarmonicFragment.NewInstance(SecondarySelectionType.HarmonicVoltageWithoutFundamental, _harmonicPrmSelectionType);
                        ReplaceRealTimeMainFragment((RealTimeHarmonicFragment)chartVoltageHarmonicWithoutFundamentalFragment, harmonicFragmentTag, true);
                        ((RealTimeHarmonicFragment)chartVoltageHarmonicWithoutFundamentalFragment).UserVisibleHint = UserVisibleHint;
                    } else {
                        chartVoltageHarmonicWithoutFundamentalFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                case SecondarySelectionType.HarmonicCurrents:

                    #region GRID REAL TIME Harmonic Current                       
                    // Current harmonics use their own tag family, so voltage and current pages
                    // with the same filter are separate instances.
                    switch (_harmonicPrmSelectionType) {
                        case HarmonicPrmSelectionType.All:
                            harmonicFragmentTag = "chartAmpHarmonicAllFragment";
                            break;
                        case HarmonicPrmSelectionType.Even:
                            harmonicFragmentTag = "chartAmpHarmonicEvenFragment";
                            break;
                        case HarmonicPrmSelectionType.Odd:
                            harmonicFragmentTag = "chartAmpHarmonicOddFragment";
                            break;
                        case HarmonicPrmSelectionType.None:
                            harmonicFragmentTag = "chartAmpHarmonicNoneFragment";
                            break;
                        default:
                            harmonicFragmentTag = "chartAmpHarmonicAllFragment";
                            break;
                    }

                    // Same lookup and creation as the voltage case, with HarmonicCurrents.
                    AndroidX.Fragment.App.Fragment chartCurrentHarmonicFragment = ChildFragmentManager.FindFragmentByTag(harmonicFragmentTag);
                    if (chartCurrentHarmonicFragment == null) {
                        chartCurrentHarmonicFragment = RealTimeHarmonicFragment.NewInstance(SecondarySelectionType.HarmonicCurrents, _harmonicPrmSelectionType);
                        ReplaceRealTimeMainFragment((RealTimeHarmonicFragment)chartCurrentHarmonicFragment, harmonicFragmentTag, true);
                        ((RealTimeHarmonicFragment)chartCurrentHarmonicFragment).UserVisibleHint = UserVisibleHint;
                    } else {
                        chartCurrentHarmonicFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;
                case SecondarySelectionType.HarmonicCurrentWithoutFundamental:

                    #region GRID REAL TIME Harmonic Current WITHOUT FUNDAMENTAL
                    // Tag family for current harmonics without the fundamental.
                    switch (_harmonicPrmSelectionType) {
                        case HarmonicPrmSelectionType.All:
                            harmonicFragmentTag = "chartAmpHarmonicAllWithoutFundFragment";
                            break;
                        case HarmonicPrmSelectionType.Even:
                            harmonicFragmentTag = "chartAmpHarmonicEvenWithoutFundFragment";
                            break;
                        case HarmonicPrmSelectionType.Odd:
                            harmonicFragmentTag = "chartAmpHarmonicOddWithoutFundFragment";
                            break;
                        case HarmonicPrmSelectionType.None:
                            harmonicFragmentTag = "chartAmpHarmonicNoneWithoutFundFragment";
                            break;
                        default:
                            harmonicFragmentTag = "chartAmpHarmonicAllWithoutFundFragment";
                            break;
                    }

                    // Same lookup and creation, with HarmonicCurrentWithoutFundamental.
                    AndroidX.Fragment.App.Fragment chartCurrentHarmonicWithoutFundamentalFragment = ChildFragmentManager.FindFragmentByTag(harmonicFragmentTag);
                    if (chartCurrentHarmonicWithoutFundamentalFragment == null) {
                        chartCurrentHarmonicWithoutFundamentalFragment = RealTimeHarmonicFragment.NewInstance(SecondarySelectionType.HarmonicCurrentWithoutFundamental, _harmonicPrmSelectionType);
                        ReplaceRealTimeMainFragment((RealTimeHarmonicFragment)chartCurrentHarmonicWithoutFundamentalFragment, harmonicFragmentTag, true);
                        ((RealTimeHarmonicFragment)chartCurrentHarmonicWithoutFundamentalFragment).UserVisibleHint = UserVisibleHint;
                    } else {
                        chartCurrentHarmonicWithoutFundamentalFragment.UserVisibleHint = true;
                    }

                    #endregion
                    break;

                // Unlike the other cases, a new RealTimeWaveformFragment is built on every
                // request, using the voltage and current filters from the event, and replaces the
                // holder content under a single fixed tag without animation.
                case SecondarySelectionType.WaveformCharts:
                    #region GRID WAVEFORM REAL TIME
                    string waveformfragmentTag = "waveformFirstFragment";
                    RealTimeWaveformFragment waveformFragment = (RealTimeWaveformFragment)ChildFragmentManager.FindFragmentByTag(waveformfragmentTag);
                    RealTimeWaveformFragment newWaveformFragment = RealTimeWaveformFragment.NewInstance(e.WaveformVoltPrmSelectType, e.WaveformCurrentPrmSelectType);
                    // The waveform page can raise its own page requests, so this container
                    // subscribes to it; storing it as the current fragment below lets
                    // OnDestroyView unsubscribe it later.
                    newWaveformFragment.ChangeFragmentPage += ReplaceMainView;
                    ReplaceRealTimeMainFragment(newWaveformFragment, waveformfragmentTag, false);
                    // The new page gets this container's hint after the replace is scheduled, as
                    // in the other creation paths.
                    newWaveformFragment.UserVisibleHint = UserVisibleHint;

                    // From here on, _currentSecondaryButtonsFragment refers to the content page,
                    // not the waveform buttons fragment.
                    _currentSecondaryButtonsFragment = newWaveformFragment;

                    #endregion
                    break;
                // These two selections are recorded at the top of the method but leave the content
                // holder unchanged.
                case SecondarySelectionType.PowerFactorGrid:
                case SecondarySelectionType.HarmonicCurrentGrid:
                    break;
                // Returning here has the same effect as break, since nothing follows the switch.
                default:
                    return;
            }
        }

        /// <summary>
        /// Shared helper for the harmonic and waveform pages: replaces mainFragmentHolder with the
        /// given page under preferensesConst as its tag, adding the slide animations only when
        /// asked. Nothing is added to the back stack, so the displaced page leaves the manager.
        /// </summary>
        void ReplaceRealTimeMainFragment(RealTimeFragmentPage realTimeFragmentPage, string preferensesConst, bool isActivateAnimation) {
            AndroidX.Fragment.App.FragmentTransaction supportFragmentTransaction = ChildFragmentManager.BeginTransaction();

            if (isActivateAnimation) {
                supportFragmentTransaction.SetCustomAnimations(Resource.Animation.enter_from_left, Resource.Animation.exit_to_left,
                                                              Resource.Animation.enter_from_left, Resource.Animation.exit_to_left);
            }

            // The tag given here is the one ReplaceMainView later passes to FindFragmentByTag to
            // reuse this page.
            supportFragmentTransaction.Replace(Resource.Id.mainFragmentHolder, realTimeFragmentPage, preferensesConst);
            supportFragmentTransaction.Commit();
        }
    }
}
