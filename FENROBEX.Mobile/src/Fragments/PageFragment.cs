/*
 * Base class for the pager's pages. It holds a page title and reacts when the pager marks the page
 * visible or hidden. A page that becomes visible while attached and holding a scroll listener is
 * scrolled to the top of its list, gets its toolbar behaviour reapplied and has its app bar
 * expanded. A page that becomes hidden dismisses its snackbar.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.AppBar;
using Google.Android.Material.Snackbar;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Translator;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using FENROBEX.Mobile.Fragments.Login_Fragments;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace FENROBEX.Mobile.Fragments
{
    public abstract class PageFragment : Fragment
    {
        protected string _title;
        protected Snackbar _pageSnackbar;
        protected ScrollListener _scrollListener;
        protected bool _isPageVisible;
        protected RecyclerView _recyclerView;
        protected RecyclerView.Adapter _adapter;
        protected LinearLayoutManager _linearLayoutManager;

        public override bool UserVisibleHint
        {
            get => _isPageVisible;
            set
            {
                _isPageVisible = value;
                // Subclasses that set _scrollListener must also set _recyclerView,
                // _linearLayoutManager and _adapter, because this branch uses all of them.
                if(_isPageVisible && _scrollListener!=null && IsAdded)
                {
                    _scrollListener.IsNeedToUpdateState = true;
                    _recyclerView.GetLayoutManager().ScrollToPosition(0);
                    FENROBEXApplication.Instance.UpdateToolbarBehaviour(_linearLayoutManager, _adapter,
                                        
                      ((Activity)Activity).FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar),
                        ((Activity)Activity).FindViewById<AppBarLayout>(Resource.Id.appbar));
                    ((Activity)Activity).FindViewById<AppBarLayout>(Resource.Id.appbar).SetExpanded(true, true);
                    _scrollListener.IsNeedToUpdateState = true;
                }

                if (!_isPageVisible && _pageSnackbar != null)
                {
                    _pageSnackbar.Dismiss();
                }
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// ViewPageAdapter.AddFragment sets this to the page name when a name is given.
        /// </summary>
        public string Title
        {
            get => _title;
            set => _title = value;
        }
    }
}
