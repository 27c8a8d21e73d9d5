/*
 * Runs a toolbar behaviour update once, on the first scroll after being armed. The flag, set by a
 * true constructor hint or from outside, makes the next OnScrolled pass the layout manager,
 * adapter, toolbar and app bar to the application instance.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.AppBar;
using FENROBEX.Mobile.Core;

namespace FENROBEX.Mobile
{
    public class ScrollListener : RecyclerView.OnScrollListener
    {
        LinearLayoutManager _layoutManager;
        RecyclerView.Adapter _adapter;
        Toolbar _toolbar;
        AppBarLayout _appBarLayout;
        /// <summary>
        /// Callers can re-arm the one-shot update here; it starts false unless the constructor gets
        /// a true hint.
        /// </summary>
        public bool IsNeedToUpdateState { get; set; }

        public ScrollListener(bool userVisibleHint, LinearLayoutManager layoutManager, RecyclerView.Adapter adapter, Toolbar toolbar, AppBarLayout appBarLayout)
        {
            _layoutManager = layoutManager;
            _adapter = adapter;
            _toolbar = toolbar;
            _appBarLayout = appBarLayout;

            if (userVisibleHint)
            {
                IsNeedToUpdateState = true;
            }
        }

        public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
        {
            base.OnScrollStateChanged(recyclerView, newState);
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            if (IsNeedToUpdateState)
            {
                // Cleared before the call so that repeated scroll callbacks skip the update until
                // it is re-armed.
                IsNeedToUpdateState = false;
                FENROBEXApplication.Instance.UpdateToolbarBehaviour(_layoutManager, _adapter, _toolbar, _appBarLayout);
            }
        }
    }
}
