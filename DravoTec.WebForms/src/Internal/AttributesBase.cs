/*
 * Holds the drawing attributes of a chart series or point, such as colours, border and line
 * styles, marker, point labels, axes and gallery, and reads or writes any one of them through an
 * AttributeCode. GetAttribute and SetAttribute are the generic access path: each code is a switch
 * case that boxes a field out or unboxes a value into it. Some codes are stored as bits in flags
 * rather than in their own field. Clone copies the whole set for reuse but drops the source link
 * and the multi mask. AttributeCodeToMultiFlag maps a code to the MultiFlag bit that tracks it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WebForms.Internal
{
	public sealed class AttributesBase
	{
		/// <summary>
		/// Matches the marker shape the constructor assigns.
		/// </summary>
		public const MarkerShape MarkerShapeDefault = MarkerShape.Marble;

		/// <summary>
		/// Matches the border effect the constructor assigns.
		/// </summary>
		public const BorderEffect BorderEffectDefault = BorderEffect.Dark;

		/// <summary>
		/// Bit set read by IsFlag and changed by SetFlag. Border_Visible and Visible are stored
		/// inverted, as NoBorders and HideSeries, so the zero value None means borders shown and
		/// series visible.
		/// </summary>
		public AttributesFlags flags;

		public short volume;

		public BorderEffect borderEffect;

		public BarShape barShape;

		public Image image;

		public FillMode fillMode;

		public Color color;

		public Color alternateColor;

		public HatchStyle pattern;

		public Link link;

		public short sliceSeparation;

		/// <summary>
		/// LineInfo is a struct, so its fields are held inline and can be assigned directly, as the
		/// constructor does with border.width.
		/// </summary>
		public LineInfo border;

		public LineInfo line;

		public short markerSize;

		public MarkerShape markerShape;

		public PointLabelAttributesBase pointLabels;

		public AxisX axisX;

		public AxisY axisY;

		public string text;

		public Stacked stacked;

		public Gallery gallery;

		public short markerStep;

		public Font markerFont;

		public int seriesIndex;

		public int pointIndex;

		/// <summary>
		/// Cleared by Clone, so a copy never keeps the original's source.
		/// </summary>
		public object source;

		/// <summary>
		/// Zeroed by Clone.
		/// </summary>
		public MultiFlag multiMask;

		public IGalleryType galleryType;

		public IGalleryTypeEx galleryTypeEx;

		/// <summary>
		/// Passed to galleryType by GetReqSeries.
		/// </summary>
		public int galleryIndex;

		public GalleryProp typeProp;

		public AttributesBase()
		{
			// line and border are value-type fields, so these assignments write straight into this
			// instance without creating anything.
			line.width = 2;
			border.width = 1;
			flags = AttributesFlags.None;
			volume = 75;
			// Resets every label field before alignment is set. Center and Far match the defaults
			// that PointLabelAttributesBase.Serialize uses.
			pointLabels = default(PointLabelAttributesBase);
			pointLabels.alignment = StringAlignment.Center;
			pointLabels.lineAlignment = StringAlignment.Far;
			fillMode = FillMode.Solid;
			color = Color.Empty;
			alternateColor = Color.Empty;
			gallery = Gallery.Lines;
			stacked = Stacked.No;
			markerStep = 1;
			markerShape = MarkerShape.Marble;
			markerSize = 3;
			borderEffect = BorderEffect.Dark;
			text = string.Empty;
			barShape = BarShape.Rectangle;
			// Starts as -1 cast to HatchStyle, which is none of the named styles, and not as a
			// real hatch.
			pattern = (HatchStyle)(-1);
		}

		/// <summary>
		/// MemberwiseClone copies fields shallowly. Struct fields such as line, border and
		/// pointLabels get their own copies, but reference fields such as image, markerFont,
		/// pointLabels.font, axisX and galleryType are shared with the original.
		/// </summary>
		public AttributesBase Clone()
		{
			AttributesBase result = (AttributesBase)base.MemberwiseClone();
			result.source = null;
			result.multiMask = (MultiFlag)0L;
			return result;
		}

		/// <summary>
		/// True when any bit of flag is set, not all of them. With flags = NoBorders, a mask of
		/// NoBorders | HideSeries still returns true.
		/// </summary>
		public bool IsFlag(AttributesFlags flag)
		{
			if ((flags & flag) == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// ORs the bits in when set is true and masks them out otherwise. Other bits are left
		/// alone.
		/// </summary>
		public void SetFlag(AttributesFlags flag, bool set)
		{
			if (set)
			{
				flags |= flag;
			}
			else
			{
				flags &= ~flag;
			}
		}

		/// <summary>
		/// Asks the gallery type how many series the gallery at galleryIndex needs. The constructor
		/// leaves galleryType null, so it must be assigned before this is called.
		/// </summary>
		public int GetReqSeries()
		{
			return galleryType.GetNumSeries(galleryIndex);
		}

		/// <summary>
		/// Value types come back boxed. For example, Volume returns a boxed short of 75 on a new
		/// instance.
		/// </summary>
		public object GetAttribute(AttributeCode attributeCode)
		{
			switch (attributeCode)
			{
			// Any code without a case, including unknown numeric values, throws with a resource
			// message.
			default:
				throw new ArgumentException(Chart.GetResourceString("ErrAttrCode"));
			case AttributeCode.Volume:
				return volume;
			case AttributeCode.SeparateSlice:
				return sliceSeparation;
			case AttributeCode.PointLabels_Format:
				return pointLabels.format;
			case AttributeCode.AxisX:
				return axisX;
			case AttributeCode.Border_Width:
				return border.width;
			case AttributeCode.MarkerFont:
				return markerFont;
			case AttributeCode.DelayedMultiMask:
				// Always returns a boxed int 0, whatever multiMask holds.
				return 0;
			case AttributeCode.Color:
				return color;
			case AttributeCode.Line_StartCap:
				return line.startCap;
			case AttributeCode.Line_Width:
				return line.width;
			case AttributeCode.Border_Color:
				return border.color;
			case AttributeCode.PointLabels_Offset:
				return pointLabels.offset;
			case AttributeCode.PointLabels_BorderWidth:
				return pointLabels.borderWidth;
			case AttributeCode.Border_Effect:
				return borderEffect;
			case AttributeCode.AlternateColor:
				return alternateColor;
			case AttributeCode.Border_Visible:
				// Inverts the stored NoBorders bit, so a new instance reports true.
				return !IsFlag(AttributesFlags.NoBorders);
			case AttributeCode.PointLabels_LineAlignment:
				return pointLabels.lineAlignment;
			case AttributeCode.Border_Style:
				return border.dashStyle;
			case AttributeCode.PointLabels_Alignment:
				return pointLabels.alignment;
			case AttributeCode.PointLabels_Angle:
				return pointLabels.angle;
			case AttributeCode.Line_Style:
				return line.dashStyle;
			case AttributeCode.Pattern:
				return pattern;
			case AttributeCode.BarShape:
				return barShape;
			case AttributeCode.AxisY:
				return axisY;
			case AttributeCode.Stacked:
				return stacked;
			case AttributeCode.Link:
				return link;
			case AttributeCode.PointLabels_Font:
				return pointLabels.font;
			case AttributeCode.MarkerStep:
				return markerStep;
			case AttributeCode.PointLabels_RichText:
				return pointLabels.richText;
			case AttributeCode.MarkerSize:
				return markerSize;
			case AttributeCode.MarkerShape:
				return markerShape;
			case AttributeCode.Border_UseForLines:
				return IsFlag(AttributesFlags.UseBorderForLines);
			case AttributeCode.FillMode:
				return fillMode;
			case AttributeCode.Tag:
				// Tag is not stored, so it always reads as null.
				return null;
			case AttributeCode.Text:
				return text;
			case AttributeCode.Visible:
				return !IsFlag(AttributesFlags.HideSeries);
			case AttributeCode.Border_BetweenSegments:
				return IsFlag(AttributesFlags.InternalBorder);
			case AttributeCode.PointLabels_Visible:
				return pointLabels.visible;
			case AttributeCode.Gallery:
				return gallery;
			case AttributeCode.PointLabels_TextColor:
				return pointLabels.textColor;
			case AttributeCode.PointLabels_BackColor:
				return pointLabels.backColor;
			case AttributeCode.PointLabels_BorderColor:
				return pointLabels.borderColor;
			case AttributeCode.Picture:
				return image;
			case AttributeCode.Line_EndCap:
				return line.endCap;
			}
		}

		/// <summary>
		/// Each case unboxes thisValue to the exact field type. SetAttribute(Volume, (short)50)
		/// works, but a boxed int 50 throws InvalidCastException. A null for a value-type code
		/// throws NullReferenceException.
		/// </summary>
		public void SetAttribute(AttributeCode attributeCode, object thisValue)
		{
			switch (attributeCode)
			{
			default:
				throw new ArgumentException(Chart.GetResourceString("ErrAttrCode"));
			case AttributeCode.Volume:
				volume = (short)thisValue;
				break;
			case AttributeCode.SeparateSlice:
				sliceSeparation = (short)thisValue;
				break;
			case AttributeCode.PointLabels_Format:
				pointLabels.format = (string)thisValue;
				break;
			case AttributeCode.AxisX:
				axisX = (AxisX)thisValue;
				break;
			case AttributeCode.Border_Width:
				border.width = (short)thisValue;
				break;
			case AttributeCode.MarkerFont:
				markerFont = (Font)thisValue;
				break;
			case AttributeCode.Color:
				color = (Color)thisValue;
				break;
			case AttributeCode.Line_StartCap:
				line.startCap = (LineCap)thisValue;
				break;
			case AttributeCode.Line_Width:
				line.width = (short)thisValue;
				break;
			case AttributeCode.Border_Color:
				border.color = (Color)thisValue;
				break;
			case AttributeCode.PointLabels_Offset:
				pointLabels.offset = (Point)thisValue;
				break;
			case AttributeCode.PointLabels_BorderColor:
				pointLabels.borderColor = (Color)thisValue;
				break;
			case AttributeCode.Border_Effect:
				borderEffect = (BorderEffect)thisValue;
				break;
			case AttributeCode.FillMode:
				fillMode = (FillMode)thisValue;
				break;
			case AttributeCode.Visible:
				// Visible true clears HideSeries and false sets it, so a later
				// GetAttribute(Visible) returns the same value.
				SetFlag(AttributesFlags.HideSeries, !(bool)thisValue);
				break;
			case AttributeCode.PointLabels_LineAlignment:
				pointLabels.lineAlignment = (StringAlignment)thisValue;
				break;
			case AttributeCode.Line_Style:
				line.dashStyle = (DashStyle)thisValue;
				break;
			case AttributeCode.PointLabels_Font:
				pointLabels.font = (Font)thisValue;
				break;
			case AttributeCode.PointLabels_Alignment:
				pointLabels.alignment = (StringAlignment)thisValue;
				break;
			case AttributeCode.Border_Style:
				border.dashStyle = (DashStyle)thisValue;
				break;
			case AttributeCode.PointLabels_Angle:
				pointLabels.angle = (short)thisValue;
				break;
			case AttributeCode.AxisY:
				axisY = (AxisY)thisValue;
				break;
			case AttributeCode.BarShape:
				barShape = (BarShape)thisValue;
				break;
			case AttributeCode.Stacked:
				stacked = (Stacked)thisValue;
				break;
			case AttributeCode.Link:
				link = (Link)thisValue;
				break;
			case AttributeCode.PointLabels_BorderWidth:
				pointLabels.borderWidth = (short)thisValue;
				break;
			case AttributeCode.MarkerStep:
				markerStep = (short)thisValue;
				break;
			case AttributeCode.PointLabels_RichText:
				pointLabels.richText = (bool)thisValue;
				break;
			case AttributeCode.MarkerSize:
				markerSize = (short)thisValue;
				break;
			case AttributeCode.MarkerShape:
				markerShape = (MarkerShape)thisValue;
				break;
			case AttributeCode.Border_UseForLines:
				SetFlag(AttributesFlags.UseBorderForLines, (bool)thisValue);
				break;
			case AttributeCode.AlternateColor:
				alternateColor = (Color)thisValue;
				break;
			case AttributeCode.Picture:
				image = (Image)thisValue;
				break;
			case AttributeCode.PointLabels_BackColor:
				pointLabels.backColor = (Color)thisValue;
				break;
			// Pattern is read back as a HatchStyle and may be written as a HatchStyle or a boxed short.
			case AttributeCode.Pattern:
				pattern = (thisValue is HatchStyle) ? (HatchStyle)thisValue : (HatchStyle)(short)thisValue;
				break;
			case AttributeCode.Border_Visible:
				// Stored inverted, as with Visible.
				SetFlag(AttributesFlags.NoBorders, !(bool)thisValue);
				break;
			case AttributeCode.Text:
				text = (string)thisValue;
				break;
			case AttributeCode.PointLabels_TextColor:
				pointLabels.textColor = (Color)thisValue;
				break;
			// Tag and DelayedMultiMask are accepted and ignored, so setting them never throws.
			case AttributeCode.Tag:
			case AttributeCode.DelayedMultiMask:
				break;
			case AttributeCode.Line_EndCap:
				line.endCap = (LineCap)thisValue;
				break;
			case AttributeCode.Border_BetweenSegments:
				SetFlag(AttributesFlags.InternalBorder, (bool)thisValue);
				break;
			case AttributeCode.PointLabels_Visible:
				pointLabels.visible = (bool)thisValue;
				break;
			case AttributeCode.Gallery:
				gallery = (Gallery)thisValue;
				break;
			}
		}

		/// <summary>
		/// Indexes the table by the code's integer value. Its order must follow AttributeCode's
		/// numbering. A value of 44 or more falls outside the 44 entries and throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static MultiFlag AttributeCodeToMultiFlag(AttributeCode attribute)
		{
			return s_multiFlags[(int)attribute];
		}

		/// <summary>
		/// Several flags appear twice, such as BorderWidth, LineCap and PointLabelAlignment, so
		/// different codes can share one bit. The final entry maps its code to no flag.
		/// </summary>
		private static MultiFlag[] s_multiFlags = new MultiFlag[]
		{
			MultiFlag.CylSides,
			MultiFlag.MarkerShape,
			MultiFlag.MarkerSize,
			MultiFlag.Picture,
			MultiFlag.Volume,
			MultiFlag.BorderWidth,
			MultiFlag.BorderStyle,
			MultiFlag.BorderWidth,
			MultiFlag.BorderStyle,
			MultiFlag.BorderColor,
			MultiFlag.PointLabelAlignment,
			MultiFlag.PointLabelAngle,
			MultiFlag.FillMode,
			MultiFlag.BorderEffect,
			MultiFlag.Color,
			MultiFlag.BkColor,
			MultiFlag.Link,
			MultiFlag.MarkerStep,
			MultiFlag.Stacked,
			MultiFlag.AxisY,
			MultiFlag.AxisX,
			MultiFlag.Gallery,
			MultiFlag.Pattern,
			MultiFlag.Visible,
			MultiFlag.Border,
			MultiFlag.PointLabels,
			MultiFlag.SeparateSlice,
			MultiFlag.PointLabelTextColor,
			MultiFlag.PointLabelBackColor,
			MultiFlag.PointLabelBorderColor,
			MultiFlag.PointLabelBorderWidth,
			MultiFlag.PointLabelFont,
			MultiFlag.Tag,
			MultiFlag.Text,
			MultiFlag.LineCap,
			MultiFlag.LineCap,
			MultiFlag.InternalBorder,
			MultiFlag.MarkerFont,
			MultiFlag.PointLabelAlignment,
			MultiFlag.PointLabelAlignment,
			MultiFlag.PointLabels,
			MultiFlag.PointLabels,
			MultiFlag.Border,
			(MultiFlag)0L
		};
	}
}
