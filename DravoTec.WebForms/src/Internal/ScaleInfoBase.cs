/*
 * Abstract base holding scaling state shared by chart drawing: counts, rectangles, pane info,
 * scroll and loop bounds, 3D settings, data references, pixel limits and flag sets, with abstract
 * members for X-data use, margins, scrolling and series ranges. A private static DPI value is
 * shared by all instances and set to 96 by the first constructor; instance helpers test flag bits
 * and convert logical sizes for printing.
 */
using Internal=DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal
{
    public abstract class ScaleInfoBase
	{
		// drawing params used by all
		public int				m_visibleSeriesCount;
		public int				m_seriesCount;
        public int				m_pointCount;
        public bool             m_multiStacked;

		public short			m_ySign, m_xSign;
        public RECT            m_rcControl, m_rcChart;

		public int				m_zDesp;

		public bool				m_bHorizontal;

		public int				m_nDepth;
		public int				m_nSideBySide;

		public PaneScaleInfo[]	m_paneInfo;

		public short			m_nRemainder;
        
        // scroll
		public int				m_nScrollPos;
		public int				m_nNumMark;
		public bool				m_bUseXData;
        
        // loop
		public int				m_firstSeries, m_lastSeries;
		public short			m_seriesSign;
		public int				m_firstPoint, m_lastPoint;
		public short			m_pointSign;
		public short			m_x3DSig, m_zSig;

        // 3D
		public bool				m_rotatedView;
		public IEngine3D		m_engine3D;
        
        // printing
		static int				m_lDPI=0;
        public short			m_nLogX;
		public short			m_nLogY;
        
        public GalleryProp      m_dwTypeProp;

        public IData            m_data;
        public IData            m_dataRaw;

        public UsedMargins      m_usedMargins;

        public ScaleFlags       m_flags;
        public RepaintFlags		m_pendingUpdates;

		public int				m_minYPix;
		public int				m_maxYPix;
		public int				m_minXPix;
		public int				m_maxXPix;
		public int				m_zMax;

		public int				m_xyDist, m_xWall, m_zWall;

		public DravoTec.WebForms.AllowChanges	m_chartAllowChanges;

		public AttributesFlags	m_attributesFlags;
		public ChartStyles		m_chartStyleMask;

		public int				m_wallWidth;

        protected ScaleInfoBase ()
        {
            if (m_lDPI == 0)
			    m_lDPI = 96;
        }
        public abstract bool UseXData			{  get;  }
		public abstract System.Drawing.Rectangle[] GetMarginsArray ();
		public abstract void ScrollDataTo (int position);
		public abstract void GetSeriesRange(int seriesIndex, out int seriesStart, out int seriesCount);

		/// <summary>
		/// Static, so it may run before any instance exists while the DPI is still 0; both 0 and 96
		/// return n unchanged, other values scale by DPI/96, e.g. 10 at 144 gives 15.
		/// </summary>
		public static int LogicalToScreen (int n)
		{
            return (m_lDPI == 96 || m_lDPI == 0) ? n : (n * m_lDPI / 96);
		}

		public static int ScreenDpi
		{
            get { return m_lDPI; }
		}

		public bool IsFlag (AttributesFlags flag)
		{
			return ((m_attributesFlags&flag)!=0);
		}

		public bool IsStyle(ChartStyles style)
		{
			return ((m_chartStyleMask&style)!=0);
		}
		public bool IsChangeAllowed (DravoTec.WebForms.AllowChanges chartStyle)
		{
			return ((m_chartAllowChanges&chartStyle)!=0);
		}

		/// <summary>
		/// Only while printing with a nonzero m_nLogX: n*m_nLogX/DPI is computed in double, so the
		/// product cannot overflow int, and truncated toward zero, e.g. 100 with m_nLogX 600 at 96
		/// gives 625; otherwise n is returned.
		/// </summary>
		public int LogicalToPhysical (int n)
		{
			if ((m_flags&ScaleFlags.Print)!=0 && m_nLogX!=0)
			{
                double dAux=((double)n)*m_nLogX ;
				return ((int)((dAux/m_lDPI)));
			}
			return n;
		}

		public double LogicalToPhysical (double d)
		{
		    if ((m_flags&ScaleFlags.Print)!=0 && m_nLogX!=0 )
		    {
                return ((d*m_nLogX)/m_lDPI);
		    }
		    return d;
		}
		public bool IsPrinting
		{
			get {return ((m_flags&ScaleFlags.Print)!=0);}
		}

		public bool HasFloor
		{
			get {return ((m_flags&ScaleFlags.Floor)!=0);}
		}

		public bool EvenSpacing
		{
			get {return ((m_flags&ScaleFlags.EvenSpacing)!=0);}
		}
	}
}
