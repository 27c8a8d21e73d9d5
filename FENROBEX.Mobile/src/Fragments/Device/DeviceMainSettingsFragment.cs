/*
 * Serves as the abstract base for device-settings fragments that share one edit-tracking map,
 * GenericTextWatcher.ConfEditedMap. Each entry's IsUpdated flag records a pending edit:
 * IsConfChanged reads these flags, while ResetTxtViewValState and a successful reboot clear them.
 * Saving goes through UpdateDeviceConfs, which subclasses override. It is reached from the
 * floating action button, or from OnActivityResult when a set-or-exit or set-or-refresh dialog
 * reports back. RebootDevice asks for confirmation and sends the reboot in one of two ways,
 * depending on the gateway type. It then leaves the screen, asks for admin credentials or shows
 * the failure status.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.SwipeRefreshLayout.Widget;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Mobile.Activities.Devices;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Core.Enums;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Fragments.Component;
using Android.Widget;
using System.Linq;
using FENROBEX.Data.Common;
using System.Threading.Tasks;
using FENROBEX.Data.RecordsContainer;

namespace FENROBEX.Mobile.Fragments.Device
{
    /// <summary>
    /// Class for device setting configuration base.
    /// </summary>
    public abstract class DeviceMainSettingsFragment : AndroidX.Fragment.App.Fragment, SwipeRefreshLayout.IOnRefreshListener
    {
        /// <summary>
        /// On refresh with or without saving. (Used for syncfusion validation when item is clicked).
        /// </summary>
        protected event EventHandler RefreshWithOrWithoutSaving;

        /// <summary>
        /// General device type connection gateway.
        /// </summary>
        protected DeviceConnectionGateway _generalDeviceTypeConnectionGateway;

        /// <summary>
        /// This flag is set only around the awaited update in OnFABClick. Repeated taps are ignored
        /// while a save is running.
        /// </summary>
        private bool _isCurrentlyUpdatingConfigurations = false;

        /// <summary>
        /// On create method.
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// On create view.
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        /// <summary>
        /// On activity result
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="resultCode"></param>
        /// <param name="data"></param>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // The dialogs report Ok for "update", Canceled for "cancel" and FirstUser for
            // "ignore". Only Ok saves; every other code, including FirstUser, resets the window.
            switch ((Result)resultCode)
            {
                case Result.Ok:
                    {
                        // The task is discarded, so this method returns before the update
                        // finishes.
                        _ = UpdateDeviceConfs(true);
                        return;
                    }
                default:
                    {
                        ResetWindow();
                        return;
                    }
            }
        }

        /// <summary>
        /// On FAB click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public async void OnFABClick(object sender, EventArgs e)
        {
            if (_isCurrentlyUpdatingConfigurations) return;

            // A save runs when no edit map exists yet, or when the gateway judges the edited
            // values to differ from the device's.
            if (GenericTextWatcher.ConfEditedMap == null || _generalDeviceTypeConnectionGateway.IsConfChanged(GenericTextWatcher.ConfEditedMap))
            {
                _isCurrentlyUpdatingConfigurations = true;
                await UpdateDeviceConfs(true);
                _isCurrentlyUpdatingConfigurations = false;
            }
        }

        /// <summary>
        /// Verifies if the configuration has changed.
        /// </summary>
        /// <returns></returns>
        protected bool IsConfChanged()
        {
            // The method returns true at the first entry flagged IsUpdated. An empty map returns
            // false.
            var dictionary = GenericTextWatcher.ConfEditedMap;
            //If something was edited
            foreach (KeyValuePair<ConfigurationParameterBase, ConfValueAndState> keyValuePair in dictionary)
            {
                if (keyValuePair.Value.IsUpdated)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Update device confs.
        /// </summary>
        /// <param name="isRefresh"></param>
        /// <returns></returns>
        public virtual System.Threading.Tasks.Task<PQZStatus> UpdateDeviceConfs(bool isRefresh)
        {
            // The base returns null instead of a task, and subclasses provide the real save.
            return null;
        }
       
        /// <summary>
        /// OnRefresh.
        /// </summary>
        public virtual void OnRefresh()
        {
        }

        /// <summary>
        /// Method to load or update the configuration into the UI.
        /// </summary>
        /// <param name="isRefreshingData"></param>
        public abstract void LoadConfigurationIntoUI(bool isRefreshingData);

        /// <summary>
        /// Reset window.
        /// </summary>
        public abstract void ResetWindow();

        /// <summary>
        /// Reset window state.
        /// </summary>
        public abstract void ResetWindowState();

        /// <summary>
        /// Method to be able to reset the value states of the text views.
        /// </summary>
        public virtual void ResetTxtViewValState()
        {
            // Clearing every IsUpdated flag makes IsConfChanged return false until the next edit.
            // Entries stay in the map.
            if (GenericTextWatcher.ConfEditedMap != null)
            {
                var genericTextWatcher = GenericTextWatcher.ConfEditedMap;
                foreach (var keyValuePair in genericTextWatcher)
                {
                    keyValuePair.Value.IsUpdated = false;
                }
            }
        }

        /// <summary>
        /// To prompt the user with from the base user window fragment.
        /// </summary>
        protected void RebootDevice(object obj, EventArgs args)
        {
            // Only the Yes button performs the reboot; No just closes the dialog.
            var alertDialog = new AlertDialog.Builder(Activity);
            alertDialog.SetMessage(Resource.String.rebootDeviceDescription);
            alertDialog.SetPositiveButton(Resource.String.dialogYes, async (senderAlert, b) =>
            {
                ConfigurationParameterBase configurationParameterBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CommandResetSystem);

                // This reset-command pair is used only by the instant-configuration branch below.
                var configurationParameterAndValue = ConnectionGateway.GetConfAndVal(configurationParameterBase, ((uint)2).ToString(), '0');

                // A modal progress dialog that cannot be cancelled stays up until the request
                // completes.
                var progressDialog = ProgressDialog.Show(Activity, "Please wait...", "Reboot Device", true, false);
                Tuple<FENROBEXResponse, PQZStatus> tuple = null;
                PQZStatus rebootStatus = PQZStatus.OK;
                // G4 and portable gateways send a dedicated DeviceReboot operation with an empty
                // container. Every other gateway writes the reset command as an instant binary
                // configuration.
                if (_generalDeviceTypeConnectionGateway is G4DeviceConnectionGateway || _generalDeviceTypeConnectionGateway is PortableDeviceConnectionGateway)
                {
                    tuple = await FENROBEXApplication.Instance.OperationRequest(System.Guid.Empty, OperationType.DeviceReboot, new ConfigurationParameterAndValueContainer());

                    // A reply with an OK transport status can still carry an ErrorRecord as its
                    // first record. In that case the record's Status becomes the result; otherwise
                    // rebootStatus stays OK.
                    if (tuple.Item1 != null && tuple.Item2 == PQZStatus.OK)
                    {
                        if (tuple.Item1.GetRecord(0) is FENROBEX.Data.RecordsContainer.Records.ErrorRecord)
                        {
                            var record = tuple.Item1.GetRecord(0) as FENROBEX.Data.RecordsContainer.Records.ErrorRecord;
                            rebootStatus = record.Status;
                        }
                    }
                    else
                    {
                        // When there is no response or the status is not OK, the transport status
                        // is used.
                        rebootStatus = tuple.Item2;
                    }
                }
                else
                {
                    tuple = await FENROBEXApplication.Instance.SetInstantConfiguration(System.Guid.Empty, new ConfigurationParameterAndValueContainer(new List<ConfigurationParameterAndValue>() { configurationParameterAndValue }), GatewayConnectionTypeEnum.Binary);
                    rebootStatus = tuple.Item2;
                }
                progressDialog.Dismiss();

                // On success, all edit flags are cleared so the map shows no pending change. Then
                // the activity navigates back.
                if (rebootStatus == PQZStatus.OK)
                {
                    if (GenericTextWatcher.ConfEditedMap != null)
                    {
                        foreach (var item in GenericTextWatcher.ConfEditedMap)
                        {
                            item.Value.IsUpdated = false;
                        }
                    }

                    Activity.OnBackPressed();
                }
                else if (rebootStatus == PQZStatus.UnknownDeviceCommand || rebootStatus == PQZStatus.CommadProccessing)
                {
                    var fragmentTransaction = FragmentManager.BeginTransaction();
                    var adminLogin = Dialogs.AdminCredentialsDialogFragment.NewInstance(isRebootDeviceReq: true);
                    adminLogin.Show(fragmentTransaction, "loadLoginAsAdminDialogFragment");
                }
                else
                {
                    // Any other status is shown to the user as a snackbar.
                    FENROBEXApplication.Instance.ShowSnackbar(Activity, View, rebootStatus, 0, ConnectionEnum.DeviceConnected);
                }
            });
            alertDialog.SetNegativeButton(Resource.String.dialogNo, (senderAlert, x) =>
            {
                return;
            });
            alertDialog.Show();
        }
    }
}
