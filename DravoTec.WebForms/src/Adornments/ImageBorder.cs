using System;
using System.ComponentModel;
using System.Drawing;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Adornments
{
	/// <summary>
	/// The styles of image border. Client is a plain line round the client area; the chart's
	/// default border is type 18.
	/// </summary>
	public enum ImageBorderType
	{
		Client = 0,
	}

	/// <summary>
	/// The chart's frame. The stock border images are not part of this build, so every style is
	/// drawn with edges: Client as a single line in the border colour, any other type as that line
	/// with a raised line inside it.
	/// </summary>
	public class ImageBorder : IAdornment, IBorderAdornment, IPersistable
	{
		private const ImageBorderType DefaultType = (ImageBorderType)18;

		private ImageBorderType type;
		private Color color;
		private IAdornmentHost host;

		public ImageBorder() : this(DefaultType)
		{
		}

		public ImageBorder(ImageBorderType type)
		{
			this.type = type;
		}

		public ImageBorder(ImageBorderType type, Color color) : this(type)
		{
			this.color = color;
		}

		public ImageBorderType Type
		{
			get { return type; }
			set
			{
				type = value;
				if (host != null)
					host.OnAdornmentDirty(true, true);
			}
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

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColor()
		{
			return !color.IsEmpty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetColor()
		{
			Color = Color.Empty;
		}

		private int Width
		{
			get { return type == ImageBorderType.Client ? 1 : 2; }
		}

		private Color EffectiveColor
		{
			get
			{
				if (!color.IsEmpty || host == null || host.FrameAmbient == null)
					return color.IsEmpty ? Color.Gray : color;
				return host.FrameAmbient.GetElementColor(ElementColor.Border);
			}
		}

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			type = (ImageBorderType)persist.Serialize("Type", type, DefaultType);
			persist.Serialize("Color", ref color);
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			if (item != AdornmentItem.Border)
				return AdornmentFlags.None;
			// The background inside the border is the border's to paint, unless the caller
			// paints it; the border itself is left out on passes that only paint backgrounds.
			if (!info.bNoBack)
			{
				int width = Width;
				Rectangle inside = new Rectangle(r.X + width, r.Y + width, r.Width - 2 * width, r.Height - 2 * width);
				DrawingHelper.PaintAdornmentInfo(ref paintInfo, ref inside, info.adornmentBack, info.clrBack);
			}
			if (!info.bNoAdornment)
				Paint(gx, r, EffectiveColor);
			return AdornmentFlags.Paint;
		}

		void IAdornment.Draw(Graphics g, Rectangle r, Color clrExternal)
		{
			using (GraphicsEx gx = new GraphicsEx(g, false))
				Paint(gx, r, clrExternal.IsEmpty ? EffectiveColor : clrExternal);
		}

		private void Paint(IGraphicsEx gx, Rectangle r, Color borderColor)
		{
			SimpleBorderCore.DrawEdge(gx, ref r, BorderCoreType.SunkenOuter | BorderCoreType.Flat, BorderCoreFlag.Rect, borderColor, true);
			if (type != ImageBorderType.Client)
				SimpleBorderCore.DrawEdge(gx, ref r, BorderCoreType.RaisedInner, BorderCoreFlag.Rect, borderColor, true);
		}

		/// <summary>
		/// The border takes Width pixels on every side of the main area; bars get no border.
		/// </summary>
		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle r, ref Rectangle rBack, int nParam)
		{
			if (item != AdornmentItem.Border)
				return;
			int width = Width;
			r = new Rectangle(r.X + width, r.Y + width, r.Width - 2 * width, r.Height - 2 * width);
			rBack = r;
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
