/*
 * Loads a named border bitmap and mask bitmap plus their slice table from one provider, with black
 * in the mask made transparent. BorderImageAtlas.ApplyImageSet then copies the slices into an
 * atlas.
 */
using System.Drawing;

namespace DravoTec.WebForms.Adornments
{
	internal sealed class BorderImageSet
	{
		internal Bitmap BorderBitmap;
		internal Bitmap MaskBitmap;
		internal Rectangle[] Slices;

		public BorderImageSet(IResourceProvider iCookieSource, string BorderName)
		{
			BorderBitmap = (Bitmap) iCookieSource.GetImage(string.Format("ImgBorder{0}.bmp", BorderName));
			MaskBitmap = (Bitmap) iCookieSource.GetImage(string.Format("ImgMask{0}.bmp", BorderName));
			MaskBitmap.MakeTransparent(Color.Black);
			Slices = BorderImageAtlas.ReadSlices(iCookieSource);
		}
	}
}
