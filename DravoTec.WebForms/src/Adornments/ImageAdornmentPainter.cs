using System.Drawing;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Adornments
{
	/// <summary>
	/// Draws the parts of a stock image border: each part is cut from the border image, tinted with
	/// the border colour, and the mask image is drawn over it untinted.
	/// </summary>
	internal sealed class ImageAdornmentPainter : BorderPainterBase
	{
		private readonly StockBorderPainter painter;

		public ImageAdornmentPainter(StockBorderPainter owner)
			: base(owner)
		{
			painter = owner;
		}

		public override Size MeasurePart(ShapeCode part)
		{
			return painter.BorderImages.GetPart(part).Bounds.Size;
		}

		public override void Paint(IGraphicsEx g, ShapeCode part, ref Rectangle bounds)
		{
			ApplyColor(painter, FallbackColor);
			DrawPart(g, painter.BorderImages.GetPart(part), bounds, ColorAttributes);
			DrawPart(g, painter.MaskImages.GetPart(part | ShapeCode.Option65536), bounds, null);
		}

		/// <summary>
		/// An edge is filled with frames copies of its tile laid end to end, across when vertical
		/// is false and down when it is true.
		/// </summary>
		public override void PaintSegment(IGraphicsEx g, ShapeCode part, ref Rectangle bounds, int frames, bool vertical)
		{
			Rectangle r = bounds;
			for (int i = 0; i < frames; i++)
			{
				Paint(g, part, ref r);
				if (vertical)
					r.Y += r.Height;
				else
					r.X += r.Width;
			}
		}

		/// <summary>
		/// The area inside the border: the bounds trimmed to whole tiles and moved in by the inner
		/// margin.
		/// </summary>
		public override void CalculateLayout(ref PaintInfo info, ref Rectangle bounds)
		{
			TryGetContentRect(ref bounds, true, painter);
			info.r = bounds;
		}

		private static void DrawPart(IGraphicsEx g, BorderPart part, Rectangle target, System.Drawing.Imaging.ImageAttributes attributes)
		{
			if (part.Image == null || part.Bounds.IsEmpty)
				return;
			g.DrawImage(part.Image, target, part.Bounds.X, part.Bounds.Y, part.Bounds.Width, part.Bounds.Height, GraphicsUnit.Pixel, attributes);
		}
	}
}
