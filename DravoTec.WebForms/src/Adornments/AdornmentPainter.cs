using System;
using System.Drawing;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Adornments
{
	/// <summary>
	/// How an image border painter is built and coloured, as its description gives it.
	/// </summary>
	[Flags]
	internal enum PainterFlags
	{
		None = 0,
		FromTop = 0x1,
		FromLeft = 0x2,
		InternalRectObj = 0x4,
		BevelColors = 0x8,
		RoundedRectStock = 0x10,
		ExtractBitmaps = 0x20,
		MaskScale = 0x40,
		MaskExternal = 0x80,
	}

	/// <summary>
	/// The edges a border segment is anchored to.
	/// </summary>
	[Flags]
	internal enum EdgeFlags
	{
		None = 0,
		Left = 0x1,
		Top = 0x2,
		Right = 0x4,
		Bottom = 0x8,
	}

	/// <summary>
	/// A border segment: its distances from the edges it is anchored to (or its size along an edge
	/// it is not anchored to), and those edges.
	/// </summary>
	internal struct EdgeRect
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
		public EdgeFlags Edges;
	}

	/// <summary>
	/// A border drawn from images. Its description (flags, the width of each edge, the inner margin
	/// and the colour key) is read from a resource cookie; a subclass loads its images in
	/// LoadExtras and supplies the renderer that draws them.
	/// </summary>
	internal abstract class AdornmentPainter
	{
		internal PainterFlags Flags;
		internal Rectangle ContentBounds;
		internal Rectangle InnerMargin;
		internal Color FillColor;
		internal ElementColor ColorKey = ElementColor.Border;

		/// <summary>
		/// Reads the description named name from the cookie of source: the flags, the left, top,
		/// right and bottom edge widths, then the inner margin as left, top, right, bottom. A
		/// cookie that does not load leaves the painter empty.
		/// </summary>
		internal void Load(IResourceProvider source, string name, string cookie)
		{
			if (source == null || !source.LoadCookie(cookie))
				return;
			Flags = (PainterFlags)source.GetCount();
			int left = source.GetCount();
			int top = source.GetCount();
			int right = source.GetCount();
			int bottom = source.GetCount();
			ContentBounds = Rectangle.FromLTRB(left, top, right, bottom);
			left = source.GetCount();
			top = source.GetCount();
			right = source.GetCount();
			bottom = source.GetCount();
			InnerMargin = new Rectangle(left, top, right, bottom);
			LoadExtras(source);
			source.UnLoad();
		}

		protected virtual void LoadExtras(IResourceProvider context)
		{
		}

		public abstract BorderPainterBase GetRenderer();

		public virtual void Dispose()
		{
		}
	}
}
