/*
 * Abstract base for chart marker painting that holds the shared per-pass state as public fields:
 * current and previous series/point indices, running totals, pixel limits, label and GDI+ drawing
 * objects, highlight state, hit-detection data and loop bounds, plus references to scale, axes and
 * 3D engine. Derived classes supply the behavior through the abstract members, covering
 * series/point selection, loop start and end, marker and label drawing, percentage labels, dimming
 * and highlighting, and pen creation. The only concrete logic is three flag tests.
 */
using System.Diagnostics;
using System.Drawing;

using Internal=DravoTec.WebForms.Internal;


namespace DravoTec.WebForms.Internal
{
	public abstract class PaintMarkBase		
	{
		/// <summary>
		/// No field has an initializer and there is no constructor, so each starts at its type's
		/// default (0, false, null or an all-default struct) until derived code assigns it.
		/// </summary>
		public bool				m_bFirst;
        public bool             m_bAxis;
        public int              m_currentSeries;
        public int              m_currentPoint;
        public int              m_previousSeries;
        public int              m_previousPoint;
        public int              m_currentSeriesAttributes;
		public double			m_dValue;
		public double			m_dMarkerValue;
		public double			m_dXValue;
		public double 			m_iniValue;
		public double			m_dAcumMin;
		public double			m_dAcumMax;
		public bool 			m_bPaint;
        public int              m_xyValue;
        public int              m_xyIndex;
        public int              m_xyLastValue;
        public int              m_xyLastIndex;
        public int              m_nValues;
        public int              m_hiddenCount;
        public bool             m_hidden;
        public bool             m_hiddenLast;
        public Outside          m_clippedFlags;
        public Outside          m_clippedFlagsLast;

		public int				m_xyZero;

		public bool				m_bConnected;

		public Point3D			m_p3DMarker;

    	public double 			m_dTotalValue, m_dTotalValueP, m_dTotalValueN,
        						m_dTotalSeries, m_dTotalSeriesP, m_dTotalSeriesN;

		public int				m_xyWidth, m_xyDist, m_zDist, m_zWidth;

		public DrawText m_udtLabels;
		public DrawText m_udtLabelsInvert;
		public StringAlignment m_labelsAlignment;
		public StringAlignment m_labelsLineAlignment;
        public Point m_labelOffset;
        public Point m_labelOffsetUser;
        public int m_cyLabel;

		public MarkerShape			m_nOriginalMarkerShape;

		public double       m_minY;
		public double       m_maxY;
        public double       m_minX;
        public double       m_maxX;

        public GalleryProp  m_dwTypeProp;
  
		public bool 		m_bBorders;

        public Font         m_markerFont;
        public Font         m_labelFont;
        public Pen          m_penBorder;
        public Pen          m_penMarker;
        public Pen          m_penMarkerLeft;
        public Brush        m_brushFill;

        public Region       m_regionClip;
        public Region       m_regionFull;

        /// <summary>
        /// The highlight manager and mode types come from the Highlight namespace reached through
        /// the Internal alias.
        /// </summary>
        public Internal.Highlight.IHighlightManager m_highlightManager;
        public Internal.Highlight.HighlightModes	m_modeHighlight;
        public HighlightState                       m_highlightState;
        public int                                  m_highlightedSeries;

		public int				m_minYPix;
		public int				m_maxYPix;
		public int				m_minXPix;
		public int				m_maxXPix;

		public int				m_nSide;
		public int				m_nCluster;
		public int				m_nSideBySide;
		public int				m_nDepth;
		public int				m_nThisCluster;

		public Rectangle		m_rcThisPane;
		public Rectangle		m_rcChart;

		public IGraphicsEx			m_gx;
		public IGraphicsEx			m_gxUtil;

		public Bitmap			m_bitmapDetect;
        public int              m_xDetect, m_yDetect;

		public bool				m_bDetecting, m_bHitMarker;

		public Color			m_clrDetect;
		public Brush        	m_brushClipped;

		/// <summary>
		/// The sign fields are int here but short in ScaleInfoBase, so copying from there widens
		/// without loss.
		/// </summary>
		public int 				m_firstSeries, m_lastSeries, m_seriesSign;
		public int 				m_firstPoint, m_lastPoint, m_pointSign;
		public double			m_fZero;

        public PaintMarkFlags   m_flags;
	    public System.Globalization.CultureInfo m_culture;

    	public AxesStyle		m_axesStyle;
		public PaintBar			m_wPaintBar;
		public IEngine3D		m_engine3D;
		public ChartStyles		m_dwTypeExVal;
	    public int				m_nDepthVal;
        public int              m_nValidated;
  		public bool				m_rotatedView;
		public MultiFlag		m_dwMultiMask;
		public ACCUMFLAG		m_nAccumulate;
		

		public AttributesBase	m_attributesThis;
        
        public ScaleInfoBase	m_scaleInfo;
		public AxisX			m_axisX;
		public AxisY			m_axisY;

	    /// <summary>
	    /// True when any bit of the mask is set in m_dwMultiMask, not all: mask A|B with only A
	    /// stored gives true.
	    /// </summary>
	    public bool IsMulti(MultiFlag dwMultiMask)  
		{
			return ((m_dwMultiMask&dwMultiMask)!=0);
		}

	    /// <summary>
	    /// Same any-bit test against m_dwTypeExVal.
	    /// </summary>
	    public bool IsStyle(ChartStyles style)  
		{
			return ((m_dwTypeExVal&style)!=0);
		}

		/// <summary>
		/// Tests the flags of whatever attributes object is in m_attributesThis at call time, so it
		/// follows changes to that field.
		/// </summary>
		public bool IsFlag(AttributesFlags flags)
		{
			return ((m_attributesThis.flags & flags)!=0);
		}

		/// <summary>
		/// Calls to these four void methods are compiled only where the calling code defines
		/// SERVER; elsewhere the call and its argument evaluation are dropped, so their side
		/// effects cannot be counted on in other builds.
		/// </summary>
		[Conditional("SERVER")]
		public abstract void SelectSeriesUIObject(int nSeries);
		[Conditional("SERVER")]
		public abstract void SelectPointUIObject(int nPoint);
		[Conditional("SERVER")]
		public abstract void SelectSeriesPointUIObject(int series, int point);
		[Conditional("SERVER")]
		public abstract void SelectSeriesPointUIObject(int series, int point, bool inBetween);

		public abstract int SelectSeries(int nSeries);
		public abstract bool SelectPoint(int nSeries, int nPoint, bool bFakeLast);

		public abstract bool DetectCheck();
		public abstract void ResetDetect();

        public abstract void BeginLoop();
		public abstract void EndLoop(int nChangeSeries, int nChangePoint);

        /// <summary>
        /// dataValue is an out parameter, so every implementation must assign it before returning.
        /// </summary>
        public abstract int GetMarkerPos(int series, int point, out double dataValue);

        public abstract void PaintCurrentPointLabel (Point p2D, bool fromPreviousPoint);
        public abstract void PaintPointLabel (DrawText udt, string label, Point p2D);
		public abstract void GetPointPos();
		public abstract void DrawMarker(int x,int y,int z,int nRadius);
		public abstract void DrawMarker(int x,int y,int z);

		public abstract void CreateGDIObjects(bool optimize);

		/// <summary>
		/// percLabel is out, so implementations must fill it; GetPercentageLabel takes a
		/// PercLabelInfo back as input.
		/// </summary>
		public abstract void InitPercentageLabel(out PercLabelInfo percLabel);
		public abstract string GetPercentageLabel (PercLabelInfo percLabel, double dRel);
        
		public abstract bool DimOrHighlight (int nSeries, int nPoint, bool bNext);
		public abstract void ApplyHighlight(HighlightState highlightState);

		public abstract Color DimmedColor(Color clr);

		public abstract Pen CreatePen(Line line, ElementColor elemColor);
		public abstract Pen CreatePenWithDimming(Line line, HighlightState highlightState);

		public abstract Pen CreateBorderPen(Color clr, BorderEffect borderEffect, out bool bDisposePen);

		public abstract int GetReqSeries(int nSeries);

		/// <summary>
		/// Read-only abstract properties; each derived class decides where the colors come from.
		/// </summary>
		public abstract Color BackColor { get; }

		public abstract Color InsideColor { get; }

		public abstract string GetPointLabelFromEvent(DravoTec.WebForms.Axis axis, string label, int series, int point);
		public abstract string GetAxisLabelFromEvent(DravoTec.WebForms.Axis axis, string label);

		public abstract AttributesBase AttributesGlobal { get; }
	}
}
