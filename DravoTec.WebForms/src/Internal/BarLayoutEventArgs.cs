using System;
using System.Drawing;

namespace DravoTec.WebForms.Internal
	{
	/// <summary>
	/// Plain holder for size negotiation of a docked bar; all fields are public and none are set by
	/// the constructor.
	/// </summary>
	public sealed class BarBestSize
		{
		public Size size;
		public Size sizeAvail;
		public DockArea nDockPos;
		public DockArea nCurrDockPos;
		public Rectangle rTotal;
		public IGraphicsEx gx;
		public bool printing;

		public BarBestSize ()
			{
			}
		}

	public sealed class BarLayoutEventArgs : EventArgs
		{
		public IAdornment m_adornment;
		public IAdornmentHost m_host;
		public Rectangle m_rect;				// area for adornment 
		public Rectangle m_rectBack;			// area for background 
		public Rectangle m_rectFull;			// use to calculate draw rect
		public Rectangle m_rectDraw;			// final draw area
		public IGraphicsEx m_gx;
		public Rectangle m_rectLastBar;			// rect of last used bar
		public Rectangle m_rectLastBarClient;	// rect of last used bar client

		/// <summary>
		/// The constructor sets both flags true and copies the same rectangle into m_rect,
		/// m_rectFull and m_rectDraw.
		/// </summary>
		public bool m_bCalcDraw;				// do I need to calc m_rectDraw from m_rect ?
		public bool m_bFixDraw;					// is drawing fixed, or floating ?
		public LayoutFlag m_flags;

		public BarLayoutEventArgs (IAdornment adornment,
								   IAdornmentHost host,
								   ref Rectangle r,
								   IGraphicsEx gx,
								   LayoutFlag flags)
			{
			this.m_adornment = adornment;
			this.m_host = host;
			this.m_rectDraw = r;
			this.m_rect = r;
			this.m_rectFull = r;
			this.m_gx = gx;
			m_bFixDraw = true;
			m_bCalcDraw = true;
			this.m_flags = flags;
			}
		internal void ApplyLayout ()
			{
			// m_rectDraw takes m_rect before the adornment call, so it keeps the layout rect even
			// when RecalcLayout then changes m_rect.
			m_rectDraw = m_rect;
			m_bCalcDraw = false;
			// Floating drawing stops here and skips the adornment's draw-layout pass.
			if (!m_bFixDraw)
				return;
			if (m_adornment != null)
				{
				// r is a scratch copy passed as the second ref argument; whatever RecalcLayout
				// writes into it is dropped.
				Rectangle r = m_rect;
				m_adornment.RecalcLayout (AdornmentItem.Draw, ref m_rect, ref r, (int)LayoutFlag.None);
				}
			}
		}
	}
