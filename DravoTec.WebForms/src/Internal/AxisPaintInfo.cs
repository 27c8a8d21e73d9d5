using System.Drawing;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// The layout of one axis for one paint pass, built by Axis.BuildPaintInfo and handed by ref
	/// to the routines that draw its line, ticks, grid and labels.
	/// </summary>
	public struct AxisPaintInfo
	{
		public IGraphicsEx gx;
		public AxisPaint axisPaintRet;
		public AxisSection axisSection;
		public HighlightState highlightGridState;
		public bool is3D;
		public bool bHorz;
		public bool bAxis2;
		public bool bFirstInGroup;
		public bool back;
		public bool clipped;
		public bool hasLabels;
		public bool rightAligned;
		public bool scrollBarVisible;
		public bool bEmbeddedScroll;
		public bool useTwoLevels;
		// Where the axis line sits: its pixel position, its depth and the margin rectangle
		// (index into the margin rectangles) it takes space from.
		public int xyAxis;
		public int zAxis;
		public int nRectangleIndex;
		// Direction away from the plot: 1 for the near axis, -1 for the far one.
		public int iDir;
		public int nSeparation;
		public int nGap;
		public int nTick;
		public int nWall;
		public int xGap;
		public int yGap;
		public int xAct;
		public int yAct;
		public int sizeTitle;
		public int labelPixels;
		// The thickness the axis takes from the plot area.
		public int adjustedSize;
		public int lastLabelIndex;
		public int labelOffset;
		public double gridOffset;
		public double dataOffset;
		public double paintMin;
		public ILabelCollection pLabel;
		public Size szLabel;
		public Rectangle rcLabel;
		public StringAlignment alignment;
		public StringAlignment lineAlignment;
	}
}
