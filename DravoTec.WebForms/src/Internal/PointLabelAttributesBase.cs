/*
 * Holds the appearance of point labels and persists it in three groups, selected by the
 * FileContents bits of the persister.
 */
using System;
using System.Drawing;

namespace DravoTec.WebForms.Internal
{
	public struct PointLabelAttributesBase : IPersistable
	{
		public bool visible;

		public short angle;

		public StringAlignment alignment;

		public StringAlignment lineAlignment;

		public Font font;

		public Color textColor;

		public Color backColor;

		public Color borderColor;

		public short borderWidth;

		public Point offset;

		public string format;

		public bool richText;

		public void Serialize(bool saving, IPersistBase pers)
		{
			// Each group is handled only when its bit is set. With only Fonts set, just Font is
			// read or written and every other field stays as it was.
			FileContents fileContents = (FileContents)pers.FileContents;
			if ((fileContents & FileContents.General) != 0)
			{
				pers.Serialize("Visible", ref visible, false);
				pers.Serialize("Angle", ref angle, 0);
				pers.Serialize("Format", ref format);
				alignment = (StringAlignment)pers.Serialize("Alignment", (Enum)alignment, (Enum)StringAlignment.Center);
				lineAlignment = (StringAlignment)pers.Serialize("LineAlignment", (Enum)lineAlignment, (Enum)StringAlignment.Far);
				pers.Serialize("Offset", ref offset);
				pers.Serialize("RichText", ref richText, false);
			}
			if ((fileContents & FileContents.ColorsAndStyles) != 0)
			{
				pers.Serialize("TextColor", ref textColor);
				pers.Serialize("BackColor", ref backColor);
				pers.Serialize("BorderColor", ref borderColor);
				pers.Serialize("BorderWidth", ref borderWidth, 1);
			}
			if ((fileContents & FileContents.Fonts) != 0)
			{
				pers.Serialize("Font", ref font);
			}
		}
	}
}
