/*
 * Base for frame painters whose derived classes measure and paint individual parts keyed by
 * ShapeCode. This base holds the color state: an explicit fallback color, an ambient color source,
 * and cached ImageAttributes that scale each channel by the resolved color. It also supplies
 * layout helpers that trim bounds to whole edge tiles, inset bounds by a margin and place segment
 * rectangles. The IBorderPainter members map a ContentAlignment to a ShapeCode and forward to the
 * abstract members.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Adornments
{
	internal abstract class BorderPainterBase : IBorderPainter
	{
		/// <summary>
		/// An empty value means the ambient source's color is used when one is set.
		/// </summary>
		internal Color FallbackColor;
		private AdornmentPainter m_Owner;
		internal IAdornment Appearance;
		internal IFrameAmbient AmbientSource;
		/// <summary>
		/// Built lazily by ApplyColor and disposed whenever the color changes, so it always matches
		/// ResolvedColor.
		/// </summary>
		internal ImageAttributes ColorAttributes;
		internal Color ResolvedColor;

		public BorderPainterBase(AdornmentPainter owner)
		{
			m_Owner = owner;
		}

		/// <summary>
		/// Clearing the cache makes the next ApplyColor rebuild it.
		/// </summary>
		public virtual void ResetImageAttributes()
		{
			if (ColorAttributes != null)
			{
				ColorAttributes.Dispose();
				ColorAttributes = null;
			}
		}

		public void SetSimpleBorder(SimpleBorderType borderType)
		{
			Appearance = new SimpleBorder(borderType);
		}
		public abstract void Paint(IGraphicsEx g, ShapeCode part, ref Rectangle bounds);
		public abstract void PaintSegment(IGraphicsEx g, ShapeCode part, ref Rectangle bounds, int frames, bool vertical);
		public abstract Size MeasurePart(ShapeCode part);
		public abstract void CalculateLayout(ref PaintInfo info, ref Rectangle bounds);


		/// <summary>
		/// Trims the bounding box so that the edges hold a whole number of tiles between the corners.
		/// </summary>
		/// <param name="r">Bounding box to be updated.</param>
		/// <param name="info">Frame adornment info.</param>
		internal void AdjustForNeighbors(ref Rectangle r, AdornmentPainter info)
		{
			// ContentBounds.Left acts as the side tile length. Height minus the top-left and
			// bottom-left corner heights is trimmed to a multiple of it. Height 100 with corners
			// 10 and 12 and a tile of 7 gives 78 % 7 = 1, so the height becomes 99.
			if (info.ContentBounds.Left > 0)
			{
				int p = r.Height;
				Size size = MeasurePart(ShapeCode.Option4353);
				int height = p - size.Height;
				Size size2 = MeasurePart(ShapeCode.Option5126);
				int delta = height - size2.Height;
				r.Height -= delta % info.ContentBounds.Left;
			}
			// The same trimming applies to width, using the top-left and top-right corners and
			// ContentBounds.Top as the tile length.
			if (info.ContentBounds.Top > 0)
			{
				int delta = r.Width;
				Size size = MeasurePart(ShapeCode.Option4353);
				int width = delta - size.Width;
				Size size2 = MeasurePart(ShapeCode.Option16643);
				delta = width - size2.Width;
				r.Width -= delta % info.ContentBounds.Top;
			}
		}

		/// <summary>
		/// Left/Top of adjustments are leading insets and Width/Height are trailing insets. Parent
		/// (0,0,100,50) with (5,3,7,2) gives (5,3,88,45).
		/// </summary>
		internal Rectangle OffsetRectangle(ref Rectangle parentBounds, ref Rectangle adjustments)
		{
			return new Rectangle(parentBounds.Left + adjustments.Left, parentBounds.Top + adjustments.Top,
				parentBounds.Width - adjustments.Left - adjustments.Width, parentBounds.Height - adjustments.Top - adjustments.Height);
		}
		/// <summary>
		/// With Top set, a segment is offset a.Left from r's left edge and either stretches to
		/// a.Right short of the right edge (Right also set) or has width a.Right. Without Top, it
		/// is anchored to the right edge with width a.Left. Left and Bottom do the same vertically.
		/// For r=(0,0,100,50) with Left 10, Right 20 and Top|Right, X is 10 and the width is 70.
		/// </summary>
		internal Rectangle[] ComputeSegments(EdgeRect[] adornments, Rectangle r)
		{
			if (adornments == null)
				return null;
			int count = adornments.Length;
			if (count == 0)
				return null;
			
			Rectangle[] rects = new Rectangle[count];
			for (int i = 0; i < count; i++)
			{
				EdgeRect a = adornments[i];
				if ((a.Edges & EdgeFlags.Top) != 0)
				{
					rects[i].X = a.Left + r.X;
					if ((a.Edges & EdgeFlags.Right) != 0)
						rects[i].Width = r.Right - a.Right - rects[i].X;
					else
						rects[i].Width = a.Right;
				}
				else
				{
					rects[i].X = r.Right - a.Right - a.Left;
					rects[i].Width = a.Left;
				}

				if ((a.Edges & EdgeFlags.Left) != 0)
				{
					rects[i].Y = a.Top + r.Y;
					if ((a.Edges & EdgeFlags.Bottom) != 0)
						rects[i].Height = r.Bottom - a.Bottom - rects[i].Y;
					else
						rects[i].Height = a.Bottom;
				}
				else
				{
					rects[i].Y = r.Bottom - a.Bottom - a.Top;
					rects[i].Height = a.Top;
				}
			}
			return rects;
		}

		/// <summary>
		/// Create new attributes that scale each color channel of an image.
		/// </summary>
		/// <param name="color">The color intensity of the image.</param>
		/// <returns>Reference to the new attributes.</returns>
		internal static ImageAttributes CreateColorAttributes(Color color)
		{
			ImageAttributes ImageAtt = new ImageAttributes();
			ColorMatrix GrayMatrix = new ColorMatrix();
			// Each channel is multiplied by the color's channel over 255. The color
			// (255,128,0,255) keeps red, roughly halves green, removes blue and leaves alpha
			// unchanged.
			GrayMatrix.Matrix00 = (float) color.R / 255;
			GrayMatrix.Matrix11 = (float) color.G / 255;
			GrayMatrix.Matrix22 = (float) color.B / 255;
			GrayMatrix.Matrix33 = (float) color.A / 255;
			// Tile wrap makes a destination larger than the source image repeat it.
			ImageAtt.SetWrapMode(WrapMode.Tile);
			ImageAtt.SetColorMatrix(GrayMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
			return ImageAtt;
		}

		internal void ApplyColor(AdornmentPainter owner, Color diffuseColor)
		{
			Color newColor;

			// MaskExternal forces diffuseColor. Otherwise the ambient color is used when there is
			// an owner and a source and no explicit color; failing that, FallbackColor is used.
			if ( owner != null && (owner.Flags & PainterFlags.MaskExternal) != 0)
				newColor = diffuseColor;
			else if (owner != null && AmbientSource != null && FallbackColor.IsEmpty)
				newColor = ((IAmbientDisplay) AmbientSource).GetElementColor(owner.ColorKey);
			else
				// use the border color (given by the user) directly
				newColor = FallbackColor;

			// The attributes are kept while the color is unchanged and rebuilt only when it
			// differs.
			if (( ResolvedColor != newColor ) && (ColorAttributes != null))
			{
				ColorAttributes.Dispose();
				ColorAttributes = null;
			}
			if (ColorAttributes == null)
			{
				ResolvedColor = newColor;
				ColorAttributes = CreateColorAttributes(newColor);
			}
		}
		/// <summary>
		/// Update bounds rectangle based on the adornment bounds.
		/// </summary>
		/// <param name="bounds">Current bounds.</param>
		/// <param name="wholeArea">True to trim the bounds to whole edge tiles first.</param>
		/// <param name="owner">Owner using adornment to be checked for a non-zero margin.</param>
		/// <returns>True if the margin is non-zero and the bounds were updated.</returns>
		public virtual bool TryGetContentRect(ref Rectangle bounds, bool wholeArea, AdornmentPainter owner)
		{
			if (wholeArea)
			{
				AdjustForNeighbors(ref bounds, owner);
			}

			// Only InnerMargin.Width decides whether the inset applies; owner must be non-null
			// because it is dereferenced.
			if (owner.InnerMargin.Width != 0)
			{
				bounds = OffsetRectangle(ref bounds, ref owner.InnerMargin);
				return true;
			}

			return false;
		}


		/// <summary>
		/// Uses the constructor's owner for the ambient lookup, whereas ApplyColor uses the owner
		/// passed to it.
		/// </summary>
		public virtual Color EffectiveColor
		{
			get
			{
				if (!FallbackColor.IsEmpty )
					return FallbackColor;
				else
					if (AmbientSource != null)
				{
					return ((IAmbientDisplay) AmbientSource).GetElementColor(m_Owner.ColorKey);
				}
				return FallbackColor;
			}
		}

		/// <summary>
		/// Also pushes the color into Appearance and drops the cache so the next ApplyColor
		/// rebuilds it.
		/// </summary>
		public virtual void SetFallbackColor(Color value)
		{
			FallbackColor = value;
			if (ColorAttributes != null)
			{
				ColorAttributes.Dispose();
			}
			if (Appearance != null)
			{
				Appearance.Color = value;
			}
			ColorAttributes = null;
		}

		#region IBorderPainter Members

		void IBorderPainter.DrawCorner(System.Drawing.Graphics g, System.Drawing.Point point, ContentAlignment align)
		{
			ShapeCode flag = ToShapeCode(align);
			// The corner is drawn at point with the part's own measured size.
			Rectangle area = new Rectangle(point, MeasurePart(flag));
			Paint(new GraphicsEx(g), flag, ref area);
		}

		void IBorderPainter.DrawMiddle(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, ContentAlignment align)
		{
			// Draws one frame. The vertical flag is true only for the top and bottom middle parts.
			PaintSegment(new GraphicsEx(g), ToShapeCode(align), ref bounds, 1, align == ContentAlignment.TopCenter || align == ContentAlignment.BottomCenter);
		}

		Size IBorderPainter.GetSize(ContentAlignment align)
		{
			return MeasurePart(ToShapeCode(align));
		}

		/// <summary>
		/// Alignments not listed, such as MiddleCenter, map to 0.
		/// </summary>
		private ShapeCode ToShapeCode(ContentAlignment align)
		{
			return (align == ContentAlignment.TopLeft) ? ShapeCode.Option4353 :
				(align == ContentAlignment.TopCenter) ? ShapeCode.Option41218 :
				(align == ContentAlignment.TopRight) ? ShapeCode.Option16643 :
				(align == ContentAlignment.MiddleLeft) ? ShapeCode.Option6660 :
				(align == ContentAlignment.MiddleRight) ? ShapeCode.Option18949 :
				(align == ContentAlignment.BottomLeft) ? ShapeCode.Option5126 :
				(align == ContentAlignment.BottomCenter) ? ShapeCode.Option41991 :
				(align == ContentAlignment.BottomRight) ? ShapeCode.Option17416 : 0;
		}
		#endregion
	}

}
