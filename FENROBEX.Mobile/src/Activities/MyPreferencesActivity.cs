using Android.App;
using Android.OS;
using Android.Preferences;

namespace FENROBEX.Mobile.Activities
{
    /// <summary>
    /// The settings screen opened from the drawer: the app's preferences (Resources/xml/preferences
    /// and my_preferences), their defaults written on first use.
    /// </summary>
    [Activity(Label = "Settings", Theme = "@style/Theme.SapphireApp", ParentActivity = typeof(MainActivity))]
    public class MyPreferencesActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = GetString(Resource.String.preference_title);
            PreferenceManager.SetDefaultValues(this, Resource.Xml.preferences, false);
            PreferenceManager.SetDefaultValues(this, Resource.Xml.my_preferences, false);
        }
    }

    /// <summary>
    /// The drawer's About entry: the app's name and version.
    /// </summary>
    public class AboutDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var info = Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0);
            return new AlertDialog.Builder(Activity)
                .SetTitle("About")
                .SetMessage("Sapphire " + info.VersionName)
                .SetPositiveButton("OK", (sender, args) => Dismiss())
                .Create();
        }
    }
}
