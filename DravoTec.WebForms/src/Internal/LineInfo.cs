/*
 * Describes one stroke by width, colour, dash style and end caps. It can turn itself into a GDI+
 * Pen and read or write itself through an IPersistBase. Equality compares all five fields by
 * value.
 */
using DravoTec.WebForms;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WebForms.Internal
{
	public struct LineInfo : IPersistable
	{
		public short width;

		public Color color;

		public DashStyle dashStyle;

		public LineCap startCap;

		public LineCap endCap;

		/// <summary>
		/// Returns a new Pen that the caller owns and must dispose. A Custom dash style is not
		/// copied, so the pen keeps its default solid style.
		/// </summary>
		public Pen CreatePen()
		{
			Pen result = new Pen(color, width);
			if (dashStyle != DashStyle.Custom)
			{
				result.DashStyle = dashStyle;
			}
			result.StartCap = startCap;
			result.EndCap = endCap;
			return result;
		}

		/// <summary>
		/// One call both loads and saves, because each Serialize call takes the field by ref or
		/// returns the value to store back. The defaults are width 1, Solid and Flat caps.
		/// </summary>
		public void Serialize(bool saving, IPersistBase pers)
		{
			pers.Serialize("Width", ref width, 1);
			pers.Serialize("Color", ref color);
			// Enums pass through as Enum and are cast back to their own type.
			dashStyle = (DashStyle)pers.Serialize("Style", (Enum)dashStyle, (Enum)DashStyle.Solid);
			startCap = (LineCap)pers.Serialize("StartCap", (Enum)startCap, (Enum)LineCap.Flat);
			endCap = (LineCap)pers.Serialize("EndCap", (Enum)endCap, (Enum)LineCap.Flat);
		}

		public override bool Equals(object obj)
		{
			if (obj != null && GetType() == obj.GetType())
			{
				LineInfo other = (LineInfo)obj;
				return Equals(ref other);
			}
			return false;
		}

		/// <summary>
		/// Uses only width and colour. Values equal under Equals still hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return width + color.GetHashCode();
		}

		public bool Equals(ref LineInfo line)
		{
			if (width == line.width && color == line.color && dashStyle == line.dashStyle && startCap == line.startCap)
			{
				return endCap == line.endCap;
			}
			return false;
		}

		public static bool operator ==(LineInfo left, LineInfo right)
		{
			return left.Equals(ref right);
		}

		public static bool operator !=(LineInfo left, LineInfo right)
		{
			return !left.Equals(ref right);
		}
	}
}
