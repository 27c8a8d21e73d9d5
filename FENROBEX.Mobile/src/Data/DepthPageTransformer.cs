/*
 * Animates ViewPager page changes. A page at or left of the centre stays fully visible and
 * unscaled. A page coming in from the right fades, shrinks toward 75% and is shifted back against
 * its scroll offset. Pages more than one width away are hidden.
 */
using Android.Views;
using AndroidX.ViewPager.Widget;
using Java.Lang;
using System;

namespace FENROBEX.Mobile.Data
{
    public class DepthPageTransformer : Java.Lang.Object, ViewPager.IPageTransformer
    {
        private const float MIN_SCALE = 0.75f;
        public void TransformPage(View page, float position)
        {
            int pageWidth = page.Width;

            if (position < -1)
            {
                page.Alpha = 0;
            }
            else if (position <= 0)
            {
                page.Alpha = 1;
                page.TranslationX = 0f;
                page.ScaleX = (float)1;
                page.ScaleY = (float)1;
            }
            else if (position <= 1)
            {
                page.Alpha = 1f - position;
                page.TranslationX = (float)pageWidth * -position;
                // Scale runs linearly from 1 at position 0 down to MIN_SCALE at position 1; for
                // example, at 0.5 it is 0.75 + 0.5 * 0.25 = 0.875.
                float scaleFactor = MIN_SCALE + (1f - System.Math.Abs(position)) * (1f - MIN_SCALE);
                page.ScaleX = scaleFactor;
                page.ScaleY = scaleFactor;
            }
            else
            {
                page.Alpha = (float)0;
            }
        }
    }
}
