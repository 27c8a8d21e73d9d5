using System.Drawing;
using System.Drawing.Drawing2D;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// The cluster position a pane has reached while its series are painted: the side-by-side
	/// slot and the depth slot.
	/// </summary>
	internal struct PaneState
	{
		public int sideBySide;
		public int depth;
	}

	/// <summary>
	/// A layer painted over the points once they are all drawn.
	/// </summary>
	internal interface IChartLayer
	{
		void a(IGraphicsEx gx, bool connected);
	}

	internal sealed partial class MarkerPainter : PaintMarkBase
	{
		// The chart being painted.
		private Chart m_chart;
		// The chart's global attributes as adjusted for this paint, and the attributes of the
		// series being painted.
		private AttributesBase m_attributes;
		private AttributesBase m_currentAttributes;
		private MultiFlag m_originalMultiMask;
		private MultiFlag dwMask;
		private MultiFlag m_dwPointMask;
		// Multi flags of the current series merged with those of the previous one.
		private MultiFlag aab;
		// Set when the X axis supplied the attributes of the current point.
		private bool aaf;
		// Set when the X axis carries per-point attributes.
		private bool aao;
		// Brush and pen of the point label background and border.
		private Brush aag;
		private Pen aah;
		// The label organizer, when point labels are arranged.
		private PointLabelOrganizer pointLabelInfo;
		// The highlight key: the series and point being painted.
		private Internal.Highlight.SeriesPointInfo m_highlightInfo;
		// Panes, when customised, and the cluster position reached in each.
		private PaneCollection m_panes;
		private PaneState[] m_paneStates;
		private bool m_contourView;
		private bool m_bHasMarker;
		private bool m_roundPixels;
		private bool m_bLinearApproximationX;
		private bool m_bUseXValueForAssignPointAttr;
		// The 3D engine put aside while a gallery without 3D paints.
		private IEngine3D zx;
		// What the cached fill brush was made from.
		private Color aai;
		private FillMode aaj;
		private Color aak;
		private HatchStyle aam;
		// What the cached border pen was made from.
		private LineInfo aal;
		private LineInfo m_lastLineInfo;
		private Color m_lastColor;
		private Color m_lastAlternateColor;
		private HatchStyle m_lastHatch;
		private Brush m_cachedFill;
		private Pen m_cachedLine;
		internal IChartLayer ChartLayer;
	}
}
