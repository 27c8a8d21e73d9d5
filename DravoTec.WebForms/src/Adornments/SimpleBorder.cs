using System;
using System.ComponentModel;
using System.Drawing;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Adornments
{
	/// <summary>
	/// The kinds of simple border.
	/// </summary>
	public enum SimpleBorderType
	{
		Color,
	}

	/// <summary>
	/// Edge styles for SimpleBorderCore.DrawEdge: each side is drawn with the dark or the light
	/// shade of the colour, or with the colour itself when Flat is set.
	/// </summary>
	[Flags]
	public enum BorderCoreType
	{
		RaisedOuter = 0x1,
		SunkenOuter = 0x2,
		RaisedInner = 0x4,
		SunkenInner = 0x8,
		Flat = 0x4000,
	}

	/// <summary>
	/// The sides SimpleBorderCore.DrawEdge draws.
	/// </summary>
	[Flags]
	public enum BorderCoreFlag
	{
		Left = 0x1,
		Top = 0x2,
		Right = 0x4,
		Bottom = 0x8,
		Rect = Left | Top | Right | Bottom,
	}

	/// <summary>
	/// Draws one-pixel edges around a rectangle.
	/// </summary>
	public static class SimpleBorderCore
	{
		/// <summary>
		/// Draws the outer edge, then the inner one inside it. A sunken edge is dark on the top
		/// and left and light on the bottom and right, a raised edge the other way round, and a
		/// flat edge uses the colour on every side. With adjust set, rect is moved in past the
		/// lines drawn.
		/// </summary>
		public static void DrawEdge(IGraphicsEx gx, ref Rectangle rect, BorderCoreType type, BorderCoreFlag flags, Color color, bool adjust)
		{
			Rectangle r = rect;
			if ((type & (BorderCoreType.RaisedOuter | BorderCoreType.SunkenOuter)) != 0)
				r = DrawLine(gx, r, (type & BorderCoreType.SunkenOuter) != 0, (type & BorderCoreType.Flat) != 0, flags, color);
			if ((type & (BorderCoreType.RaisedInner | BorderCoreType.SunkenInner)) != 0)
				r = DrawLine(gx, r, (type & BorderCoreType.SunkenInner) != 0, (type & BorderCoreType.Flat) != 0, flags, color);
			if (adjust)
				rect = r;
		}

		private static Rectangle DrawLine(IGraphicsEx gx, Rectangle r, bool sunken, bool flat, BorderCoreFlag flags, Color color)
		{
			Color dark = flat ? color : System.Windows.Forms.ControlPaint.Dark(color);
			Color light = flat ? color : System.Windows.Forms.ControlPaint.LightLight(color);
			Color topLeft = sunken ? dark : light;
			Color bottomRight = sunken ? light : dark;
			using (Pen penTopLeft = new Pen(topLeft))
			using (Pen penBottomRight = new Pen(bottomRight))
			{
				int right = r.Right - 1;
				int bottom = r.Bottom - 1;
				if ((flags & BorderCoreFlag.Top) != 0)
					gx.DrawLine(penTopLeft, r.Left, r.Top, right, r.Top);
				if ((flags & BorderCoreFlag.Left) != 0)
					gx.DrawLine(penTopLeft, r.Left, r.Top, r.Left, bottom);
				if ((flags & BorderCoreFlag.Bottom) != 0)
					gx.DrawLine(penBottomRight, r.Left, bottom, right, bottom);
				if ((flags & BorderCoreFlag.Right) != 0)
					gx.DrawLine(penBottomRight, right, r.Top, right, bottom);
			}
			if ((flags & BorderCoreFlag.Left) != 0) { r.X++; r.Width--; }
			if ((flags & BorderCoreFlag.Top) != 0) { r.Y++; r.Height--; }
			if ((flags & BorderCoreFlag.Right) != 0) r.Width--;
			if ((flags & BorderCoreFlag.Bottom) != 0) r.Height--;
			return r;
		}
	}

	/// <summary>
	/// A one-pixel border in a single colour. Without a colour of its own it takes the Border
	/// element colour of its host.
	/// </summary>
	public class SimpleBorder : IAdornment, IBorderAdornment, IPersistable
	{
		private SimpleBorderType type;
		private Color color;
		private IAdornmentHost host;

		public SimpleBorder() : this(SimpleBorderType.Color)
		{
		}

		public SimpleBorder(SimpleBorderType type) : this(type, Color.Empty)
		{
		}

		public SimpleBorder(SimpleBorderType type, Color color)
		{
			this.type = type;
			this.color = color;
		}

		public SimpleBorderType Type
		{
			get { return type; }
			set { type = value; }
		}

		public Color Color
		{
			get { return color; }
			set
			{
				color = value;
				if (host != null)
					host.OnAdornmentDirty(false, false);
			}
		}

		private Color EffectiveColor
		{
			get
			{
				if (!color.IsEmpty || host == null || host.FrameAmbient == null)
					return color.IsEmpty ? Color.Black : color;
				return host.FrameAmbient.GetElementColor(ElementColor.Border);
			}
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			type = (SimpleBorderType)persist.Serialize("Type", type, SimpleBorderType.Color);
			persist.Serialize("Color", ref color);
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			if (info.dockBorder == DockBorder.None && item != AdornmentItem.Border)
				return AdornmentFlags.None;
			// As for ImageBorder: the background inside, unless the caller paints it, then the
			// edge, unless this pass paints backgrounds only.
			if (!info.bNoBack)
			{
				Rectangle inside = new Rectangle(r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
				DrawingHelper.PaintAdornmentInfo(ref paintInfo, ref inside, info.adornmentBack, info.clrBack);
			}
			if (info.bNoAdornment)
				return AdornmentFlags.Paint;
			Rectangle bounds = r;
			SimpleBorderCore.DrawEdge(gx, ref bounds, BorderCoreType.SunkenOuter | BorderCoreType.Flat, BorderCoreFlag.Rect, EffectiveColor, false);
			return AdornmentFlags.Paint;
		}

		void IAdornment.Draw(Graphics g, Rectangle r, Color clrExternal)
		{
			using (GraphicsEx gx = new GraphicsEx(g, false))
				SimpleBorderCore.DrawEdge(gx, ref r, BorderCoreType.SunkenOuter | BorderCoreType.Flat, BorderCoreFlag.Rect, clrExternal.IsEmpty ? EffectiveColor : clrExternal, false);
		}

		/// <summary>
		/// The border takes one pixel on every side: r is moved in by it. An empty r (a bar asking
		/// for its offsets) comes back as X, Y 1 and Width, Height -2.
		/// </summary>
		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle r, ref Rectangle rBack, int nParam)
		{
			r = new Rectangle(r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea dockArea, out int nFrom, out int nTo)
		{
			nFrom = 0;
			nTo = 0;
		}

		AdornmentFlags IAdornment.Flags
		{
			get { return AdornmentFlags.None; }
		}

		IAdornmentHost IAdornment.Host
		{
			get { return host; }
			set { host = value; }
		}

		public void Dispose()
		{
		}
	}
}
