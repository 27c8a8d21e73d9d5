/*
 * Hides a floating action button while content scrolls one way and shows it again the other way.
 * It reacts to nested scroll events from a CoordinatorLayout.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.FloatingActionButton;


namespace FENROBEX.Mobile.Data {
    public class ScrollAwareFABBehavior :FloatingActionButton.Behavior {
        /// <summary>
        /// The Context and IAttributeSet signature lets the behavior be created when a layout
        /// declares it by class name.
        /// </summary>
        public ScrollAwareFABBehavior(Context context, IAttributeSet attrs)
        {
        }

        public override bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout,
                                                 Java.Lang.Object child,
                                                 View directTargetChild,
                                                 View target,
                                                 int nestedScrollAxes)
        {
            // Only an exact vertical axis value is claimed here. Other axis combinations are left
            // to the base class, which decides whether scroll callbacks arrive.
            return nestedScrollAxes == (int)ScrollAxis.Vertical
                || base.OnStartNestedScroll(coordinatorLayout, child, directTargetChild, target, nestedScrollAxes);
        }

        public override void OnNestedScroll(CoordinatorLayout coordinatorLayout,
                                            Java.Lang.Object child,
                                            View target,
                                            int dxConsumed,
                                            int dyConsumed,
                                            int dxUnconsumed,
                                            int dyUnconsumed)
        {
            // Casts the child to FloatingActionButton, so this throws if the behavior is attached
            // to any other view type.
            OnNestedScroll(coordinatorLayout, (FloatingActionButton)child, target, dxConsumed, dyConsumed, dxUnconsumed, dyUnconsumed);
        }

        public void OnNestedScroll(CoordinatorLayout coordinatorLayout,
                                    FloatingActionButton child, 
                                    View target, 
                                    int dxConsumed, 
                                    int dyConsumed, 
                                    int dxUnconsumed, 
                                    int dyUnconsumed)
        {
            base.OnNestedScroll(coordinatorLayout, child, target, dxConsumed, dyConsumed, dxUnconsumed, dyUnconsumed);
            // A positive dyConsumed hides the button and a negative one shows it. The visibility
            // checks stop Hide or Show from being called again while the button is already in that
            // state. A value of zero changes nothing.
            if (dyConsumed > 0 && child.Visibility == ViewStates.Visible) {
                child.Hide();
            } else if (dyConsumed < 0 && child.Visibility != ViewStates.Visible) {
                child.Show();
            }
        }
    }
}
