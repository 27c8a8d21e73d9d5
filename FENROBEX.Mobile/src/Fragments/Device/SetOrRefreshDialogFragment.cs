/*
 * Shows a two-button dialog that offers to update or cancel unsaved configuration changes before a
 * refresh. Like the exit dialog, NewInstance places the "from fragment" flag in Arguments for
 * OnCreate to read. The choice reaches either the target fragment's OnActivityResult as Ok or
 * Canceled, or the SaveOrRefresh event as UpdateConf or Cancel. The host must be a
 * DeviceSettingConfBaseActivity, whose OnSetOrRefresh handler is removed in OnDestroy.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using FENROBEX.Data.Configurations;
using FENROBEX.Mobile.Activities.Devices;
using FENROBEX.Mobile.Core.Enums;
using System;

namespace FENROBEX.Mobile.Fragments.Device
{
    /// <summary>
    /// Class for set or refresh fragment.
    /// </summary>
    public class SetOrRefreshDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// On events one of the actions has been taken.
        /// </summary>
        public event EventHandler<SaveConfEventArgs> SaveOrRefresh;

        /// <summary>
        /// This flag decides which delivery path each button uses. It defaults to false until
        /// OnCreate reads it.
        /// </summary>
        private bool _isFromFragment = false;
        /// <summary>
        /// This is filled by a cast in OnAttach and used only to unsubscribe in OnDestroy.
        /// </summary>
        private DeviceSettingConfBaseActivity _baseActivity;

        /// <summary>
        /// New instance method.
        /// </summary>
        /// <param name="isFromFragment"></param>
        /// <returns></returns>
        public static SetOrRefreshDialogFragment NewInstance(bool isFromFragment)
        {
            var setOrRefreshDialogFragment = new SetOrRefreshDialogFragment();
            var args = new Bundle();
            // The key matches the one the exit dialog uses, and it is read back in OnCreate after
            // any recreation.
            args.PutBoolean("isDialogFromFragment", isFromFragment);
            setOrRefreshDialogFragment.Arguments = args;

            return setOrRefreshDialogFragment;
        }

        /// <summary>
        /// On attach method.
        /// </summary>
        /// <param name="context"></param>
        public override void OnAttach(Context context)
        {
            _baseActivity = (DeviceSettingConfBaseActivity)context;
            base.OnAttach(context);
        }
        /// <summary>
        /// On create method.
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Arguments must exist here, so the dialog should be created through NewInstance.
            _isFromFragment = Arguments.GetBoolean("isDialogFromFragment");
        }

        /// <summary>
        /// On create dialog.
        /// </summary>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var builder = new AlertDialog.Builder(Activity);
            builder.SetMessage(Resource.String.saveConfigurationOnRefreshMessage);

            builder.SetPositiveButton(Resource.String.saveConfigurationOnRefreshMessageUpdate, (senderAlert, args) =>
            {
                if(_isFromFragment)
                {
                    // The target fragment and request code must be set by the caller. In
                    // DeviceMainSettingsFragment, Ok starts a save-and-refresh update.
                    TargetFragment.OnActivityResult(TargetRequestCode, (int)Result.Ok, Activity.Intent);
                }
                else
                {
                    // The activity path raises the event, which the host activity is expected to
                    // have subscribed to.
                    SaveOrRefresh(this, new SaveConfEventArgs(ConfSettingsBackButtonResultEnum.UpdateConf));
                }
                Dismiss();
            });

            builder.SetNegativeButton(Resource.String.dialogCancel, (senderAlert, args) =>
            {
                if(_isFromFragment)
                {
                    // Canceled falls into DeviceMainSettingsFragment's default branch, which
                    // resets the window.
                    TargetFragment.OnActivityResult(TargetRequestCode, (int)Result.Canceled, Activity.Intent);
                }
                else
                {
                    SaveOrRefresh(this, new SaveConfEventArgs(ConfSettingsBackButtonResultEnum.Cancel));
                }
                // The dialog is dismissed after the result is delivered on either path.
                Dismiss();
            });

            return builder.Create();
        }

        /// <summary>
        /// On destroy.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            // This removes the activity's OnSetOrRefresh handler so the destroyed dialog keeps no
            // link to the activity.
            SaveOrRefresh -= _baseActivity.OnSetOrRefresh;
        }

        /// <summary>
        /// On craete view.
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // It adds nothing of its own; the dialog's content comes from OnCreateDialog.
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }

   
}
