/*
 * A ScrollView subclass that runs a toolbar update step after each scroll change, but only while
 * IsNeedToUpdateState is true. SetScrollViewListener stores two layout managers, two adapters, a
 * toolbar and an app bar layout in fields and wires nothing else. Until it is called, all six
 * fields stay null.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using FENROBEX.Translator;
using Google.Android.Material.AppBar;
using AndroidX.AppCompat.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace FENROBEX.Mobile.Fragments.Login_Fragments
{
    public class ScrollViewExt : ScrollView
    {
        LinearLayoutManager _customAddedDeviceLinearLayoutManager;
        LinearLayoutManager _customSearchDeviceLinearLayoutManager;
        RecyclerView.Adapter _userDevicesRecyclerViewAdapter;
        RecyclerView.Adapter _devicesRecyclerViewAdapter;
        Toolbar _toolbar;
        AppBarLayout _appBarLayout;

        /// <summary>
        /// Checked on every scroll change. It defaults to false, so no toolbar update runs until a
        /// caller sets it.
        /// </summary>
        public bool IsNeedToUpdateState { get; set; }

        private IScrollViewListener scrollViewListener;

        /// <summary>
        /// Constructor for creation from code, with no XML attributes or style.
        /// </summary>
        public ScrollViewExt(Context context) : base(context)
        {

        }

        // only form xml
        public ScrollViewExt(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {}
        public ScrollViewExt(Context context, IAttributeSet attrs) : base(context, attrs) {}

        /// <summary>
        /// Only assigns the six fields and registers no listener, so it can be called again to
        /// replace all of them at once.
        /// </summary>
        public void SetScrollViewListener(LinearLayoutManager customAddedDeviceLinearLayoutManager, RecyclerView.Adapter userDevicesRecyclerViewAdapter, LinearLayoutManager customSearchDeviceLinearLayoutManager, RecyclerView.Adapter devicesRecyclerViewAdapter, Toolbar toolbar, AppBarLayout appBarLayout)
        {

            _customAddedDeviceLinearLayoutManager = customAddedDeviceLinearLayoutManager;
            _customSearchDeviceLinearLayoutManager = customSearchDeviceLinearLayoutManager;
            _userDevicesRecyclerViewAdapter = userDevicesRecyclerViewAdapter;
            _devicesRecyclerViewAdapter = devicesRecyclerViewAdapter;
            _toolbar = toolbar;
            _appBarLayout = appBarLayout;
            
        }

        


        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            // The base call comes first so ScrollView's own scroll handling happens whether or not
            // the flag is set.
            base.OnScrollChanged(l, t, oldl, oldt);
            if (IsNeedToUpdateState)
            {
                UpdateToolbarBehaviour();
            }
        }

        private void UpdateToolbarBehaviour()
        {
            
        }
    }
}
