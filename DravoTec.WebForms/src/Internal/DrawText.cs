using System;
using System.Drawing;
using System.Text;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// How a piece of chart text is drawn: its colour, its alignment against the point or inside
	/// the rectangle it is drawn at, its style and its angle. Angles are in tenths of a degree and
	/// turn the text counter-clockwise, so 900 makes it read upwards.
	/// </summary>
	public sealed class DrawText : IDisposable
	{
		private Color color;
		private readonly DrawTextStyles styles;
		private readonly int angle;
		private readonly bool rotateBounds;
		private readonly StringFormat format;

		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment)
			: this(color, alignment, lineAlignment, DrawTextStyles.None, 0, false)
		{
		}

		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles styles)
			: this(color, alignment, lineAlignment, styles, 0, false)
		{
		}

		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles styles, int angle)
			: this(color, alignment, lineAlignment, styles, angle, false)
		{
		}

		/// <summary>
		/// With rotateBounds set, text drawn into a rectangle at a right angle is laid out along the
		/// rectangle's long side (a title docked at the left or right), not across it.
		/// </summary>
		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles styles, int angle, bool rotateBounds)
		{
			this.color = color;
			this.styles = styles;
			this.angle = angle;
			this.rotateBounds = rotateBounds;
			format = new StringFormat();
			format.Alignment = alignment;
			format.LineAlignment = lineAlignment;
			if ((styles & DrawTextStyles.SingleLine) != 0)
				format.FormatFlags |= StringFormatFlags.NoWrap;
			if ((styles & DrawTextStyles.NoClipping) != 0)
				format.FormatFlags |= StringFormatFlags.NoClip;
			if ((styles & DrawTextStyles.RightAlignBug) != 0)
				format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			format.Trimming = (styles & DrawTextStyles.SingleLine) != 0 ? StringTrimming.EllipsisCharacter : StringTrimming.Word;
		}

		/// <summary>
		/// A copy of other in another colour.
		/// </summary>
		public DrawText(DrawText other, Color color)
			: this(color, other.Alignment, other.LineAlignment, other.styles, other.angle, other.rotateBounds)
		{
			format.Trimming = other.format.Trimming;
		}

		public Color Color
		{
			get { return color; }
			set { color = value; }
		}

		public StringAlignment Alignment
		{
			get { return format.Alignment; }
		}

		public StringAlignment LineAlignment
		{
			get { return format.LineAlignment; }
		}

		public StringTrimming Trimming
		{
			get { return format.Trimming; }
			set { format.Trimming = value; }
		}

		public StringFormatFlags FormatFlags
		{
			get { return format.FormatFlags; }
		}

		private string GetText(string text)
		{
			if ((styles & DrawTextStyles.RichText) != 0)
				return RichTextToPlainText(text);
			return text;
		}

		/// <summary>
		/// Draws the text anchored at p: the alignments say which side of the text touches the
		/// point, and a rotation turns the text about it.
		/// </summary>
		public void DrawString(IGraphicsEx gx, Font font, string text, Point p)
		{
			if (string.IsNullOrEmpty(text))
				return;
			using (SolidBrush brush = new SolidBrush(color))
			{
				if (angle == 0)
					gx.DrawString(GetText(text), font, brush, p.X, p.Y, format);
				else
					gx.DrawStringAngle(GetText(text), font, brush, (PointF)p, format, -angle / 10f);
			}
		}

		public void DrawString(IGraphicsEx gx, Font font, string text, ref Rectangle r)
		{
			DrawString(gx, font, text, ref r, color);
		}

		/// <summary>
		/// Draws the text inside r in the given colour, or in this text's own colour when the
		/// given one is empty. A rotation turns the text about the point its alignment anchors it
		/// to.
		/// </summary>
		public void DrawString(IGraphicsEx gx, Font font, string text, ref Rectangle r, Color textColor)
		{
			if (string.IsNullOrEmpty(text))
				return;
			using (SolidBrush brush = new SolidBrush(textColor.IsEmpty ? color : textColor))
			{
				if (angle == 0)
				{
					gx.DrawString(GetText(text), font, brush, (RectangleF)r, format);
				}
				else if (rotateBounds && angle % 1800 == 900)
				{
					PointF center = new PointF(r.X + r.Width / 2f, r.Y + r.Height / 2f);
					RectangleF turned = new RectangleF(center.X - r.Height / 2f, center.Y - r.Width / 2f, r.Height, r.Width);
					gx.DrawStringAngle(GetText(text), font, brush, turned, format, -angle / 10f, center);
				}
				else
				{
					gx.DrawStringAngle(GetText(text), font, brush, (RectangleF)r, format, -angle / 10f);
				}
			}
		}

		/// <summary>
		/// The box the text takes when drawn at p: bounds gets the unrotated box, and the result is
		/// its four corners turned with the text, or null when the text is not rotated.
		/// </summary>
		public Point[] GetTextBounds(IGraphicsEx gx, Font font, string text, Point p, out Rectangle bounds)
		{
			Size size = gx.MeasureString(GetText(text), font).ToSize();
			int x = p.X;
			int y = p.Y;
			if (format.Alignment == StringAlignment.Center)
				x -= size.Width / 2;
			else if (format.Alignment == StringAlignment.Far)
				x -= size.Width;
			if (format.LineAlignment == StringAlignment.Center)
				y -= size.Height / 2;
			else if (format.LineAlignment == StringAlignment.Far)
				y -= size.Height;
			bounds = new Rectangle(x, y, size.Width, size.Height);
			if (angle == 0)
				return null;
			double radians = -angle / 10.0 * Math.PI / 180.0;
			double cos = Math.Cos(radians);
			double sin = Math.Sin(radians);
			Point[] corners = new Point[] {
				new Point(bounds.Left, bounds.Top), new Point(bounds.Right, bounds.Top),
				new Point(bounds.Right, bounds.Bottom), new Point(bounds.Left, bounds.Bottom) };
			for (int i = 0; i < corners.Length; i++)
			{
				double dx = corners[i].X - p.X;
				double dy = corners[i].Y - p.Y;
				corners[i] = new Point((int)Math.Round(p.X + dx * cos - dy * sin), (int)Math.Round(p.Y + dx * sin + dy * cos));
			}
			return corners;
		}

		/// <summary>
		/// The text of an RTF string: groups that start with a destination control word (font and
		/// colour tables, pictures) are dropped, \par and \line become line breaks, \tab a tab,
		/// \'hh the character with that code, \uN the Unicode character N, and every other control
		/// word and the braces are removed. Text that is not RTF comes back unchanged.
		/// </summary>
		public static string RichTextToPlainText(string rtf)
		{
			if (rtf == null || !rtf.TrimStart().StartsWith("{\\rtf", StringComparison.Ordinal))
				return rtf;
			StringBuilder sb = new StringBuilder(rtf.Length);
			int skipDepth = 0;
			int depth = 0;
			int i = 0;
			while (i < rtf.Length)
			{
				char c = rtf[i];
				if (c == '{')
				{
					depth++;
					i++;
					if (skipDepth == 0 && i + 1 < rtf.Length && rtf[i] == '\\' && (rtf[i + 1] == '*' || IsDestination(rtf, i + 1)))
						skipDepth = depth;
					continue;
				}
				if (c == '}')
				{
					if (skipDepth == depth)
						skipDepth = 0;
					depth--;
					i++;
					continue;
				}
				if (c == '\\')
				{
					i++;
					if (i >= rtf.Length)
						break;
					char n = rtf[i];
					if (n == '\\' || n == '{' || n == '}')
					{
						if (skipDepth == 0)
							sb.Append(n);
						i++;
						continue;
					}
					if (n == '\'')
					{
						if (i + 2 < rtf.Length && skipDepth == 0)
							sb.Append((char)Convert.ToInt32(rtf.Substring(i + 1, 2), 16));
						i += 3;
						continue;
					}
					int start = i;
					while (i < rtf.Length && char.IsLetter(rtf[i]))
						i++;
					string word = rtf.Substring(start, i - start);
					int numStart = i;
					if (i < rtf.Length && (rtf[i] == '-' || char.IsDigit(rtf[i])))
					{
						i++;
						while (i < rtf.Length && char.IsDigit(rtf[i]))
							i++;
					}
					string number = rtf.Substring(numStart, i - numStart);
					if (i < rtf.Length && rtf[i] == ' ')
						i++;
					if (skipDepth != 0)
						continue;
					if (word == "par" || word == "line")
						sb.Append("\r\n");
					else if (word == "tab")
						sb.Append('\t');
					else if (word == "u" && number.Length > 0)
					{
						sb.Append((char)(short)int.Parse(number, System.Globalization.CultureInfo.InvariantCulture));
						if (i < rtf.Length && rtf[i] == '?')
							i++;
					}
					continue;
				}
				if (c != '\r' && c != '\n' && skipDepth == 0)
					sb.Append(c);
				i++;
			}
			return sb.ToString().TrimEnd('\r', '\n');
		}

		private static bool IsDestination(string rtf, int index)
		{
			string[] destinations = { "fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "footer" };
			foreach (string d in destinations)
				if (string.CompareOrdinal(rtf, index, d, 0, d.Length) == 0)
					return true;
			return false;
		}

		public void Dispose()
		{
			format.Dispose();
		}
	}
}
