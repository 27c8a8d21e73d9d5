/*
 * Draws a horizontal divider under each visible RecyclerView item, spanning the list's width
 * inside its left and right padding. The divider drawable is either supplied by the caller or read
 * from the theme's list-divider attribute.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;


namespace FENROBEX.Mobile.Core
{
    public class SimpleItemDecoration : RecyclerView.ItemDecoration
    {
        Drawable _divider;
        int[] attributes = new int[] {Android.Resource.Attribute.ListDivider };
        public SimpleItemDecoration(Drawable divider)
        {
            _divider = divider;
        }

        /// <summary>
        /// Resolves the divider from the context's theme, then calls Recycle to release the
        /// styled-attribute array once the drawable has been read.
        /// </summary>
        public SimpleItemDecoration(Context context)
        {
            var styledAttributes = context.ObtainStyledAttributes(attributes);
            _divider = styledAttributes.GetDrawable(0);
            styledAttributes.Recycle();
        }

        /// <summary>
        /// Each divider's top edge sits at the child's bottom plus its bottom margin, and its
        /// height is the drawable's intrinsic height. Only attached children are visited, so
        /// off-screen items get no divider.
        /// </summary>
        public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            base.OnDraw(c, parent, state);
            var left = parent.PaddingLeft;
            var right = parent.Width - parent.PaddingRight;
            for (var i = 0; i < parent.ChildCount; i++)
            {
                var child = parent.GetChildAt(i);
                var params1 = child.LayoutParameters.JavaCast<RecyclerView.LayoutParams>();
                var top = child.Bottom + params1.BottomMargin;
                var bottom = top + _divider.IntrinsicHeight;
                _divider.SetBounds(left, top, right, bottom);
                _divider.Draw(c);
            }
        }
    }
}
