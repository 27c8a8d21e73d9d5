using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Fragments.Component;

namespace FENROBEX.Mobile.Fragments.Device
{
	/// <summary>
	/// Class for device info fragment.
	/// </summary>
	public class DeviceInfoFragment : Fragment
	{
		/// <summary>
		/// On create fragment.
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
			// attachToRoot is false because the fragment manager adds the returned view to the
			// container itself.
			View view = inflater.Inflate(Resource.Layout.fragment_device_info, container, false);

			SetUPInfo(view);

			return view;
		}

		/// <summary>
		/// Looks up the three threshold text views; no value is written to them here.
		/// </summary>
		private void SetUPInfo(View view)
		{
			TextView relayedThresholdInfo = view.FindViewById<TextView>(Resource.Id.RelayedThresholdInfo);
			TextView airGapThresholdInfo = view.FindViewById<TextView>(Resource.Id.AirGapThresholdInfo);
			TextView voltageDipThresholdInfo = view.FindViewById<TextView>(Resource.Id.VoltageDipThresholdInfo);
		}
	}
}
