/*
 * Attribute bits, where None means that no attribute differs. The enum is based on long because
 * values from AxisX up lie beyond 32 bits, and casting a combined value to int drops them.
 */
using System;
namespace DravoTec.WebForms.Internal {
	[Flags]
	public enum MultiFlag : long {
		/// <summary>
		/// InternalBorder is bit 36 (0x1000000000). It is listed first, but its value falls between
		/// MarkerFont (bit 34) and SeriesOrder (bit 37).
		/// </summary>
		InternalBorder		= 0x0000001000000000L,
		CylSides			= 0x0000000000000002L,
		MarkerShape			= 0x0000000000000004L,
		MarkerSize			= 0x0000000000000008L,
		Picture				= 0x0000000000000010L,
		Volume				= 0x0000000000000020L,
		BorderWidth			= 0x0000000000000040L,
		BorderStyle			= 0x0000000000000080L,
		BorderColor			= 0x0000000000000100L,
		PointLabelAlignment	= 0x0000000000000200L,
		PointLabelAngle		= 0x0000000000000400L,
		FillMode			= 0x0000000000000800L,
		BorderEffect		= 0x0000000000001000L,
		Color				= 0x0000000000002000L,
		BkColor				= 0x0000000000004000L,
		Link				= 0x0000000000008000L,
		MarkerStep			= 0x0000000000010000L,
		Stacked				= 0x0000000000020000L,
		AxisY				= 0x0000000000040000L,
		Gallery				= 0x0000000000080000L,
		Pattern				= 0x0000000000100000L,
		Visible				= 0x0000000000200000L,
		Border				= 0x0000000000400000L,
		PointLabels			= 0x0000000000800000L,
		SeparateSlice		= 0x0000000001000000L,
		PointLabelTextColor	= 0x0000000002000000L,
		PointLabelBackColor	= 0x0000000004000000L,
		PointLabelBorderColor = 0x0000000008000000L,
		PointLabelBorderWidth = 0x0000000010000000L,
		PointLabelFont		= 0x0000000020000000L,
		Tag					= 0x0000000040000000L,
		Text				= 0x0000000080000000L,
		/// <summary>
		/// AxisX = 0x100000000 is the first member above 32 bits; from here on, an int cast loses
		/// the bit.
		/// </summary>
		AxisX				= 0x0000000100000000L,
		LineCap				= 0x0000000200000000L,
		MarkerFont			= 0x0000000400000000L,
		SeriesOrder			= 0x0000002000000000L,
		// No attribute differs.
		None = 0,
	};
}
