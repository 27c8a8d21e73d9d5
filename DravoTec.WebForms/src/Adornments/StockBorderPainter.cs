/*
 * Builds an image-based frame painter from loaded resources, with BorderImages and MaskImages
 * filled by LoadExtras. Flags then choose the setup: BevelColors swaps in shared stock round or
 * square images, ExtractBitmaps turns each part into its own bitmap, and otherwise each side with
 * a nonzero content bound gets a stretched, tiled strip. GetRenderer hands this painter to an
 * ImageAdornmentPainter.
 */
using System;
using System.Drawing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Adornments
{
	internal sealed class StockBorderPainter : AdornmentPainter, IDisposable
	{
		internal BorderImageAtlas BorderImages;
		internal BorderImageAtlas MaskImages;
		/// <summary>
		/// These are static, shared by all instances, and reloaded each time a BevelColors painter
		/// is constructed.
		/// </summary>
		private static BorderImageSet RoundFrame;
		private static BorderImageSet SquareFrame;

		public StockBorderPainter(IResourceProvider desc, IResourceProvider context, IResourceProvider source, string name, string cookie, Bitmap grayScale)
		{
			this.Load(source, name, cookie);
			// InternalRectObj takes precedence, so BevelColors is ignored when both are set.
			if ((Flags & PainterFlags.InternalRectObj) != 0)
				Flags |= PainterFlags.FromTop | PainterFlags.FromLeft;
			else if ((Flags & PainterFlags.BevelColors) != 0)
			{
				InitializeBevelPass();
				Flags |= PainterFlags.FromTop | PainterFlags.FromLeft;
				BorderImageSet stock;
				if ((Flags & PainterFlags.RoundedRectStock) != 0)
					stock = RoundFrame;
				else
					stock = SquareFrame;

				// The border atlas gets the stock border bitmap in its mask slot, and the mask
				// atlas gets the stock mask bitmap.
				BorderImages.ApplyImageSet(stock, false);
				MaskImages.ApplyImageSet(stock, true);
			}
			if ((Flags & PainterFlags.ExtractBitmaps) != 0)
			{
				// Part codes 1–25 are tried unstretched. Codes whose slot lies past the table
				// yield no image and are skipped. The return skips edge stretching.
				for (ShapeCode part = ShapeCode.Option1; part < ShapeCode.Option26; part++)
				{
					BorderImages.TrySetPart(part, false);
					MaskImages.TrySetPart(part, false);
				}
				return;
			}
			// Each nonzero side gets a stretched strip for its middle edge part.
			if (ContentBounds.Left != 0)
				SetPart(ShapeCode.Option6660);
			if (ContentBounds.Right != 0)
				SetPart(ShapeCode.Option18949);
			if (ContentBounds.Top != 0)
				SetPart(ShapeCode.Option41218);
			if (ContentBounds.Bottom != 0)
				SetPart(ShapeCode.Option41991);
		}

		private void SetPart(ShapeCode flag)
		{
			BorderImages.TrySetPart(flag, true);
			// The mask strip is stretched only when MaskScale is set.
			if ((Flags & PainterFlags.MaskScale) != 0)
				MaskImages.TrySetPart(flag, true);
		}

		protected override void LoadExtras(IResourceProvider context)
		{
			Bitmap	BorderBitmap = (Bitmap)context.GetImage("ImgBorder.bmp");
			Bitmap	MaskBitmap = (Bitmap)context.GetImage("ImgMask.bmp");
			MaskBitmap.MakeTransparent(Color.Black);
			BorderImages = BorderImageAtlas.ReadBorderImage(context, BorderBitmap);
			if (BorderImages == null)
				BorderImages = new BorderImageAtlas();
			// Without its own slice table, the mask atlas reuses the border atlas's rectangles
			// over the mask bitmap.
			MaskImages = BorderImageAtlas.ReadBorderImage(context, MaskBitmap);
			if (MaskImages == null)
				MaskImages = new BorderImageAtlas(BorderImages, MaskBitmap);
		}
		/// <summary>
		/// Load bitmaps to fill the stocks.
		/// </summary>
		private static void InitializeBevelPass()
		{
			IResourceProvider cookieSource = new FileResource("Res.", "Stock");

			if (cookieSource.LoadCookie("Stock.txt"))
			{
				RoundFrame = new BorderImageSet(cookieSource, "Round");
				SquareFrame = new BorderImageSet(cookieSource, "Square");
				// UnLoad runs only after a successful load; Dispose runs either way.
				cookieSource.UnLoad();
			}

			cookieSource.Dispose();
		}

		#region IDisposable Members
		public override void Dispose()
		{
		}

		void System.IDisposable.Dispose()
		{
			Dispose();
		}
		#endregion

		public override BorderPainterBase GetRenderer()
		{
			ImageAdornmentPainter pi = new ImageAdornmentPainter(this);
			// An explicit FillColor becomes the renderer's fallback, so it wins over the ambient
			// color.
			if (!FillColor.IsEmpty)
				pi.FallbackColor = FillColor;
			return pi;
		}
	}
}
