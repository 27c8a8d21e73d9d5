using Android.Graphics;

namespace FENROBEX.Mobile.Helpers
{
    public static class Images
    {
        /// <summary>
        /// The largest power of two that, dividing the image's size (read with InJustDecodeBounds), keeps both
        /// sides at least as large as asked.
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int inSampleSize = 1;
            if (options.OutHeight > reqHeight || options.OutWidth > reqWidth)
            {
                int halfHeight = options.OutHeight / 2;
                int halfWidth = options.OutWidth / 2;
                while ((halfHeight / inSampleSize) >= reqHeight && (halfWidth / inSampleSize) >= reqWidth)
                {
                    inSampleSize *= 2;
                }
            }
            return inSampleSize;
        }
    }
}
