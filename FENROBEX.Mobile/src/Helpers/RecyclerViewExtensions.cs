using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace FENROBEX.Mobile
{
    /// <summary>
    /// Item taps on a RecyclerView: the handler gets the list, the tapped item's adapter position
    /// and its view.
    /// </summary>
    public static class RecyclerViewExtensions
    {
        public static void SetItemClickListener(this RecyclerView recyclerView, Action<RecyclerView, int, View> action)
        {
            recyclerView.AddOnChildAttachStateChangeListener(new AttachStateChangeListener(recyclerView, action));
        }

        class AttachStateChangeListener : Java.Lang.Object, RecyclerView.IOnChildAttachStateChangeListener
        {
            readonly RecyclerView _recyclerView;
            readonly Action<RecyclerView, int, View> _action;

            public AttachStateChangeListener(RecyclerView recyclerView, Action<RecyclerView, int, View> action)
            {
                _recyclerView = recyclerView;
                _action = action;
            }

            public void OnChildViewAttachedToWindow(View view)
            {
                view.Click += OnClick;
            }

            public void OnChildViewDetachedFromWindow(View view)
            {
                view.Click -= OnClick;
            }

            void OnClick(object sender, EventArgs e)
            {
                var view = (View)sender;
                _action(_recyclerView, _recyclerView.GetChildAdapterPosition(view), view);
            }
        }
    }
}
