/*
 * Keeps a table of source rectangles into a border bitmap and a mask bitmap, indexed by the low
 * five bits of a ShapeCode, and hands out a rectangle plus bitmap pair for each part. ReadSlices
 * builds the table from a sparse list of integers read from a resource provider, and ApplyImageSet
 * widens it to 23 slots with a stock set's slices. TrySetPart can replace an entry with a freshly
 * tiled bitmap. After its first such replacement, a per-index bitmap array takes over from the
 * shared border/mask bitmaps in GetPart.
 */
using System;
using System.Drawing;

namespace DravoTec.WebForms.Adornments
{
	internal sealed class BorderImageAtlas
	{
		/// <summary>
		/// Indexed by ShapeCode &amp; 31; null means the atlas is empty and every part resolves to
		/// no image.
		/// </summary>
		private Rectangle[] FrameRects;
		/// <summary>
		/// Stays null until TrySetPart first builds a bitmap; from then on GetPart takes each
		/// part's bitmap from here instead of choosing by flag.
		/// </summary>
		private Bitmap[] Bitmaps;
		private Bitmap m_BorderBitmap;
		private Bitmap m_MaskBitmap;

		private BorderImageAtlas(Rectangle[] frameRectTable, Bitmap maskBitmap)
		{
			FrameRects = frameRectTable;
			// Both the border and mask slots start on the same bitmap; ApplyImageSet later
			// replaces only the mask slot.
			m_MaskBitmap = m_BorderBitmap = maskBitmap;
		}

		public BorderImageAtlas()
		{
		}

		/// <summary>
		/// The parent's table is cloned, so TrySetPart on either atlas leaves the other's
		/// rectangles unchanged; Parent must already have a table.
		/// </summary>
		public BorderImageAtlas(BorderImageAtlas Parent, Bitmap maskBitmap)
			: this((Rectangle[])Parent.FrameRects.Clone(), maskBitmap)
		{ }

		/// <summary>
		/// Reads a total count (-1 returns null), then a defined-entry count, and for each entry an
		/// index followed by x, y, w, h. Skipped indexes become Empty. For example, total 4,
		/// defined 1, index 2 gives [Empty, Empty, rect, Empty]. Indexes must ascend, or an entry
		/// lands in the wrong slot.
		/// </summary>
		public static Rectangle[] ReadSlices(IResourceProvider cookieSource)
		{
			int count = cookieSource.GetCount();
			if (count == -1)
				return null;
			Rectangle[] Rects = new Rectangle[count];
			int defined = cookieSource.GetCount();
			int m = 0;
			for (int c = 0; c < defined; c++)
			{
				int next = cookieSource.GetCount();
				while (m < next)
					Rects[m++] = Rectangle.Empty;
				int x = cookieSource.GetCount();
				int y = cookieSource.GetCount();
				int w = cookieSource.GetCount();
				int h = cookieSource.GetCount();
				Rects[m++] = new Rectangle(x, y, w, h);
			}
			return Rects;
		}

		public static BorderImageAtlas ReadBorderImage(IResourceProvider cookieSource, Bitmap bitmap)
		{
			Rectangle[] rectTable = ReadSlices(cookieSource);
			if (rectTable == null)
				return null;
			return new BorderImageAtlas(rectTable, bitmap);
		}

		public bool IsEmpty
		{
			get
			{
				return FrameRects == null;
			}
		}
		/// <summary>
		/// Set frame by replacing default bitmap with a provided one. 
		/// </summary>
		/// <param name="frame">Contains custom corner bitmaps.</param>
		/// <param name="mask">True if mask image should be used instead of border image.</param>
		public void ApplyImageSet(BorderImageSet frame, bool mask)
		{
			// Own entries fill slots 0–14 and the set's slices start at slot 15, the same 15–22
			// range that TrySetPart assigns to the mask bitmap.
			Rectangle[] rectt = new Rectangle[15+8];
			Array.Copy(FrameRects, 0, rectt, 0, FrameRects.Length);
			Array.Copy(frame.Slices, 0, rectt, 15, frame.Slices.Length);
			m_MaskBitmap = mask ? frame.MaskBitmap : frame.BorderBitmap;
			FrameRects = rectt;
		}

		public BorderPart GetPart(ShapeCode PartID)
		{
			Bitmap bmp;

			// Only the low five bits select the slot; higher bits act as options, such as
			// Option65536 choosing the mask bitmap.
			int bit = (int)PartID & 31;
			if (FrameRects == null)
				return new BorderPart(Rectangle.Empty, null);
			if (bit >= FrameRects.Length)
				return new BorderPart(Rectangle.Empty, null);
			if (Bitmaps != null)
				bmp = Bitmaps[bit];
			else if ((PartID & ShapeCode.Option65536) != 0)
				bmp = m_MaskBitmap;
			else
				bmp = m_BorderBitmap;
			return new BorderPart(FrameRects[bit], bmp);
		}

		/// <summary>
		/// Copies srcRect pixel by pixel, repeating along one axis until dest is filled. Dest must
		/// be a whole multiple of the tile along that axis and equal to it on the other axis, or
		/// SetPixel goes out of range.
		/// </summary>
		private void FillFrame(Bitmap src, Rectangle srcRect, Bitmap dest, bool horizontal)
		{
			int w = srcRect.Width;
			int h = srcRect.Height;
			int x = srcRect.X;
			int y = srcRect.Y;

			int n = 0;
			int m = 0;
			while (true)
			{
				for (int i = 0; i < w; i++)
				{
					for (int j = 0; j < h; j++)
					{
						Color c = src.GetPixel(i + x, j + y);
						dest.SetPixel(n + i, m + j, c);
					}
				}
				if (horizontal)
				{
					n += w;
					if (n >= dest.Width)
						return;
				}
				else
				{
					m += h;
					if (m >= dest.Height)
						return;
				}
			}
		}

		public bool TrySetPart(ShapeCode part, bool stretch)
		{
			BorderPart info = GetPart(part);
			// A part with no image counts as handled. The only false result is a stretch request
			// for a part that has neither axis flag.
			if (info.Image == null)
				return true;

			Size size = info.Bounds.Size;
			Size sizexx = size;
			if (stretch)
			{
				// Rounds 200 up past the next multiple of the tile. A width of 30 gives 200 + 30 -
				// 20 = 210, or 7 tiles. A width of 40 gives 240, one tile more than needed.
				int length = 200;
				if ((part & ShapeCode.Option32768) != 0)
					size.Width = length + sizexx.Width - length % sizexx.Width;
				else if ((part & ShapeCode.Option2048) != 0)
					size.Height = length + sizexx.Height - length % sizexx.Height;
				else
					return false;
			}

			Bitmap bmp = new Bitmap(size.Width, size.Height);
			// Tiles horizontally when Option32768 is set and vertically otherwise.
			FillFrame(info.Image, info.Bounds, bmp, !((part & ShapeCode.Option32768) == 0));
			// The first per-part array reproduces the current choice: the border bitmap everywhere
			// except slots 15–22, which get the mask bitmap.
			if (Bitmaps == null)
			{
				Bitmaps = new Bitmap[FrameRects.Length];
				for (int i = 0; i < FrameRects.Length; i += 1)
				{
					Bitmap bitmap = m_BorderBitmap;
					if (i >= 15 && i <= 22)
						bitmap = m_MaskBitmap;
					Bitmaps[i] = bitmap;
				}
			}

			int BitIndex = ((int)part) & 31;
			// The rectangle now covers the whole generated bitmap from its origin.
			FrameRects[BitIndex] = new Rectangle(0, 0, size.Width, size.Height);
			Bitmaps[BitIndex] = bmp;

			return true;
		}
	}
	internal struct BorderPart
	{
		internal Rectangle Bounds;
		internal Bitmap Image;
		public BorderPart(Rectangle srcRect, Bitmap bitmap)
		{
			Bounds = srcRect;
			Image = bitmap;
		}
	}
}
