/*
 * Shows a three-button dialog that offers to update, cancel or ignore unsaved configuration
 * changes when the user exits. NewInstance stores the "from fragment" flag in Arguments, and
 * OnCreate reads it back. When the flag is set, the choice goes to the target fragment's
 * OnActivityResult as Ok, Canceled or FirstUser. Otherwise it is raised through the SaveOrProcced
 * event as a SaveConfEventArgs holding UpdateConf, Cancel or Ignore. The host must be a
 * DeviceSettingConfBaseActivity, whose OnSetOrExit handler is removed on destroy.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using FENROBEX.Data.Configurations;
using FENROBEX.Mobile.Activities.Devices;
using FENROBEX.Mobile.Core.Enums;
using System;

namespace FENROBEX.Mobile.Fragments.Device
{
    /// <summary>
    /// Class for set or exit dialog fragment.
    /// </summary>
    public class SetOrExitDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// This is set in OnAttach by casting the context, so any other host type throws
        /// InvalidCastException.
        /// </summary>
        private DeviceSettingConfBaseActivity _baseActivity;

        /// <summary>
        /// On event one of the actions happened.
        /// </summary>
        public event EventHandler<SaveConfEventArgs> SaveOrProcced;

        private bool _isFromFragment = false;

        /// <summary>
        /// New instance method.
        /// </summary>
        /// <param name="isFromFragment"></param>
        /// <returns></returns>
        public static SetOrExitDialogFragment NewInstance(bool isFromFragment)
        {
            var setOrRefreshDialogFragment = new SetOrExitDialogFragment();
            var args = new Bundle();
            // Keeping the flag in Arguments rather than a field lets it survive when the system
            // rebuilds the dialog.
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
            // Arguments must be set, which NewInstance does; a dialog built with the plain
            // constructor has none.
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
            builder.SetMessage(Resource.String.saveConfigurationOnExitMessage);

            builder.SetPositiveButton(Resource.String.saveConfigurationOnExitMessageUpdate, (senderAlert, args) =>
            {
                if (_isFromFragment)
                {
                    // This path needs a target fragment and request code set by the caller.
                    // DeviceMainSettingsFragment treats Ok as "save and refresh".
                    TargetFragment.OnActivityResult(TargetRequestCode, (int)Result.Ok, Activity.Intent);
                }
                else
                {
                    // Without the fragment flag, the activity learns the choice through the event
                    // instead of a result code.
                    SaveOrProcced(this, new SaveConfEventArgs(ConfSettingsBackButtonResultEnum.UpdateConf));
                }
                Dismiss();
            });

            builder.SetNegativeButton(Resource.String.dialogCancel, (senderAlert, args) =>
            {
                 if (_isFromFragment)
                {
                    TargetFragment.OnActivityResult(TargetRequestCode, (int)Result.Canceled, Activity.Intent);
                }
                else
                {
                    SaveOrProcced(this, new SaveConfEventArgs(ConfSettingsBackButtonResultEnum.Cancel));
                }
                Dismiss();
            });

            builder.SetNeutralButton(Resource.String.saveConfigurationOnExitMessageIgnore, (senderAlert, args) =>
            {
                 if (_isFromFragment)
                {
                    // FirstUser serves as the third result code. DeviceMainSettingsFragment sends
                    // it to its default branch, which resets the window just as cancel does.
                    TargetFragment.OnActivityResult(TargetRequestCode, (int)Result.FirstUser, Activity.Intent);
                }
                else
                {
                    SaveOrProcced(this, new SaveConfEventArgs(ConfSettingsBackButtonResultEnum.Ignore));
                }
                // Each button dismisses the dialog only after delivering its result.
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
            // This detaches the activity's handler so the event holds no reference to it
            // afterwards. Removing a handler that was never added does nothing.
            SaveOrProcced -= _baseActivity.OnSetOrExit;
        }
    }

    /// <summary>
    /// Class for save conf enetargs.
    /// </summary>
    public class SaveConfEventArgs : System.EventArgs
    {
        /// <summary>
        /// Conf setting back button result type.
        /// </summary>
        public ConfSettingsBackButtonResultEnum ConfSettingsBackButtonResultType { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SaveConfEventArgs(ConfSettingsBackButtonResultEnum confSettingsBackButtonResultEnum)
        {
            // This is the only place the choice is set, so each args object carries exactly one
            // result.
            ConfSettingsBackButtonResultType = confSettingsBackButtonResultEnum;
        }
    }
}
