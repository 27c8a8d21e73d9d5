/*
 * Holds the brush, pen, font and color for a highlight along with its manager, and disposes of the
 * drawing objects it owns.
 */
using System;
using System.Drawing;
using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms
{
	internal sealed class HighlightResources : IDisposable
	{
		public Brush Brush;
		public Pen Pen;
		public Font Font;
		public Color Color;
		public bool OwnsFont;
		public IHighlightManager Manager;
		public bool IsActive;
		public HighlightResources(IHighlightManager manager)
		{
			this.Manager = manager;
			this.IsActive = true;
		}
		public void Dispose()
		{
			// Only a font flagged as owned is disposed, because a shared font belongs to someone
			// else; Font must be non-null whenever OwnsFont is true.
			if (this.OwnsFont)
			{
				this.Font.Dispose();
			}
			if (this.Brush != null)
			{
				this.Brush.Dispose();
			}
			if (this.Pen != null)
			{
				this.Pen.Dispose();
			}
		}
	}
}
