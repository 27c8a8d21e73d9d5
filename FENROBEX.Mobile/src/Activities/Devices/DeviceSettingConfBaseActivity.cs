/*
 * Abstract base for device settings screens. Subclasses load, write, refresh and reset their own
 * values, while this class handles the shared flow. On back press it checks the gateway for
 * unsaved edits in GenericTextWatcher.ConfEditedMap. If there are any, it shows a save, cancel or
 * ignore dialog, whose handlers call back into the subclass's UpdateDeviceConfs, ResetWindow or
 * ResetWindowState. Request code 100 from a finished activity retries the write or reports a
 * reboot.
 */
namespace FENROBEX.Mobile.Activities.Devices
{
    using System;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Fragment.App;
    using AndroidX.SwipeRefreshLayout.Widget;
    using FENROBEX.Mobile.Core;
    using FENROBEX.Mobile.Core.Communication;
    using FENROBEX.Mobile.Core.Enums;
    using FENROBEX.Mobile.Fragments.Device;
    using Android.Content.PM;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Common;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using FENROBEX.Data.Configurations.Enums;
    using AndroidX.AppCompat.Widget;
    using FENROBEX.Data.RecordsContainer;
    using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

    [Activity(Label = "DeviceSettingConfBaseActivity", ParentActivity = typeof(MainActivity), Theme = "@style/Theme.SapphireApp")]
    public abstract class DeviceSettingConfBaseActivity : BaseActivity, SwipeRefreshLayout.IOnRefreshListener
    {
        /// <summary>
        /// Static, so one flag is shared by every subclass that does not hide it with its own.
        /// </summary>
        public static bool IsRunning { get; set; }
        /// <summary>
        /// A subclass must assign this before the user can press back, because OnBackPressed
        /// dereferences it without a null check.
        /// </summary>
        protected DeviceConnectionGateway _generalDeviceTypeConnectionGateway;
        /// <summary>
        /// Read and written only by OnFABClick; writes started from the dialogs or from
        /// OnActivityResult do not check it.
        /// </summary>
        private bool _isCurrentlyUpdatingConfigurations;
        public abstract void ResetWindowState();
        /// <summary>
        /// False on the first load and true on every reload; ResetWindow always passes true.
        /// </summary>
        protected abstract void LoadConfigurationIntoUI(bool isRefreshingData);
        public abstract Task<PQZStatus> UpdateDeviceConfs();
        public abstract void OnRefresh();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        protected override void OnStart()
        {
            base.OnStart();
            IsRunning = true;
        }
        protected override void OnStop()
        {
            base.OnStop();
            IsRunning = false;
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A null Intent counts as no reboot request.
            bool isReboot = data?.GetBooleanExtra("isRebootDeviceRequest", false) ?? false;
            // Request code 100 with Ok either retries the write or, if a reboot was requested,
            // reports the reboot and leaves the screen.
            if ((requestCode == 100) && (resultCode == Result.Ok))
            {
                if (isReboot == false)
                    UpdateDeviceConfs();
                else
                {
                    // The reboot is reported with an empty Guid and an empty container before the
                    // screen closes.
                    FENROBEXApplication.Instance.
                    OperationRequest(Guid.Empty, OperationType.DeviceRebooted,
                    new ConfigurationParameterAndValueContainer());
                    OnBackPressed();
                }
            }
        }

        public override void OnBackPressed()
        {
            // With no unsaved changes the screen closes normally. Otherwise the logout-suppression
            // flag is set and the user must choose to save, cancel or ignore.
            if (!_generalDeviceTypeConnectionGateway.IsConfChanged(GenericTextWatcher.ConfEditedMap))
            {
                _generalDeviceTypeConnectionGateway.IsNotLogoutFromDeviceDueToConfiguratioChange = false;
                base.OnBackPressed();
            }
            else
            {
                _generalDeviceTypeConnectionGateway.IsNotLogoutFromDeviceDueToConfiguratioChange = true;
                // Runs before the dialog is shown, as a hook for subclasses; the default does
                // nothing.
                MoveToFragment();
                FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();

                SetOrExitDialogFragment dialog = SetOrExitDialogFragment.NewInstance(isFromFragment: false);
                dialog.SaveOrProcced += OnSetOrExit;
                dialog.Show(transaction, "loadSetOrExitDialogFragment");
            }

        }
        protected virtual void MoveToFragment()
        {
        }
        /// <summary>
        /// Takes the map as an argument, so a subclass can clear a map other than the shared one.
        /// </summary>
        protected void ResetTxtViewValState(Dictionary<ConfigurationParameterBase, ConfValueAndState> confEditedMap)
        {
            // Clears only IsUpdated; ConfVal is left as it is.
            foreach (var pair in confEditedMap)
                pair.Value.IsUpdated = false;
        }
        public async void OnSetOrExit(object sender, SaveConfEventArgs e)
        {
            switch (e.ConfSettingsBackButtonResultType)
            {
                case ConfSettingsBackButtonResultEnum.UpdateConf:
                    // After the write, the screen stays open; the user has to press back again to
                    // leave.
                    await UpdateDeviceConfs();
                    break;
                case ConfSettingsBackButtonResultEnum.Cancel:
                    // Cancel reloads the stored values through ResetWindow and keeps the screen
                    // open, so the edits shown on screen are replaced.
                    ResetWindow();
                    break;
                // Ignore first clears the edit state, so the repeated OnBackPressed sees no
                // changes and closes instead of asking again.
                case ConfSettingsBackButtonResultEnum.Ignore:
                    ResetWindowState();
                    OnBackPressed();
                    break;
            }

        }
        /// <summary>
        /// Same choices as OnSetOrExit, but reached from a refresh rather than from back, so no
        /// choice closes the screen.
        /// </summary>
        public async void OnSetOrRefresh(object sender, SaveConfEventArgs e)
        {
            switch (e.ConfSettingsBackButtonResultType)
            {
                case ConfSettingsBackButtonResultEnum.UpdateConf:
                    await UpdateDeviceConfs();
                    break;
                case ConfSettingsBackButtonResultEnum.Cancel:
                    ResetWindow();
                    break;
                case ConfSettingsBackButtonResultEnum.Ignore:
                    // On refresh, Ignore leaves the edits pending and does nothing.
                    break;
            }

        }

        /// <summary>
        /// By default this reloads the UI as a refresh, which leaves the edit state and colours to
        /// the subclass's LoadConfigurationIntoUI.
        /// </summary>
        public virtual void ResetWindow()
        {
            LoadConfigurationIntoUI(true);
        }

        /// <summary>
        /// Empty hook, overridden by screens that show a date.
        /// </summary>
        public virtual void UpdateDateInUI(DatePicker datePicker)
        {

        }

        /// <summary>
        /// Empty hook, overridden by screens that show a time.
        /// </summary>
        public virtual void UpdateTimeInUI()
        {

        }

        protected virtual async void OnFABClick(object sender, EventArgs e)
        {
            // Guards against repeated FAB taps. If UpdateDeviceConfs throws, the flag stays set
            // and later taps are ignored.
            if (!_isCurrentlyUpdatingConfigurations)
            {
                _isCurrentlyUpdatingConfigurations = true;
                // Awaiting here keeps the flag set until the write and any reload that follows it
                // have finished.
                await UpdateDeviceConfs();
                _isCurrentlyUpdatingConfigurations = false;
            }

        }
    }
}
