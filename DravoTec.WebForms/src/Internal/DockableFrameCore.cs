/*
 * Lays out and paints a frame of dockable bars around a main area, using a border adornment and a
 * background adornment together with a frame client that supplies adornment info, client layout
 * and client painting. Bars sit in a list ordered by z-order. LayoutBars passes one
 * BarLayoutEventArgs through the client and each visible bar, then stores the work, background and
 * inside rectangles that painting reuses. Painting runs BeginPaint, DoPaint and EndPaint in that
 * order: a layout with print-style flags, then border and bar drawing, then a relayout with the
 * reset flags. Bits of m_layoutFlag carry state between layout and paint.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.Runtime.Remoting;
using System.Collections;
using DravoTec.WebForms.Dhtml;
using System.Security.Cryptography; 

namespace DravoTec.WebForms.Internal
{
	public abstract class DockableFrameCore : IPersistable, IFrame
	{
		/// <summary>
		/// Supplies adornment info, the client's layout and painting, and is handed to each added
		/// bar as its ambient.
		/// </summary>
		IFrameClient m_frameClient;
		
		// data
		RECT m_gaps;
		
		/// <summary>
		/// The same object as the frame client, viewed through an `as` cast, so it is null when the
		/// client is not an adornment host.
		/// </summary>
		IAdornmentHost m_adornmentHost;
		IAdornment m_adornmentBorder;
		IAdornment m_adornmentBack;

		/// <summary>
		/// Rectangle the border is drawn around in Paint; LayoutBars starts it as the outside
		/// rectangle and may replace it with a bar's draw rectangle.
		/// </summary>
		private Rectangle m_rWork;
		/// <summary>
		/// Background rectangle; it starts as the outside rectangle and the border's layout adjusts
		/// it.
		/// </summary>
		private Rectangle m_rMainBackground;
		private 
			Point m_ptOffset = new Point(0, 0);
		/// <summary>
		/// DrawFlags bits used as state: Outline means the border recalculates on paint, Fill means
		/// a border layout took place, and Shadow backs HasSize.
		/// </summary>
		private 
			DrawFlags m_layoutFlag;

		/// <summary>
		/// The area left after the client's layout; Paint hands it to bars as rMain and returns it
		/// through r.
		/// </summary>
		private 
			Rectangle m_rMainInside;

		/// <summary>
		/// While nonzero, LayoutBars returns without doing anything.
		/// </summary>
		int m_nDelayRecalc;
		
		/// <summary>
		/// Set by AddObjectToShow and dropped by ResetTitle(true).
		/// </summary>
		Title m_Title;
		/// <summary>
		/// Kept ordered by GetBarPosition; bars with z-order zero are appended at the end.
		/// </summary>
		ArrayList m_arBars = new ArrayList();

		public abstract Rectangle OutsideRectangle
		{
			get;
			set;
		}

		public abstract void PostAdd(IDockableBar bar);

		protected DockableFrameCore(IFrameClient frameClient)
		{
			m_frameClient = frameClient;
			m_adornmentHost = frameClient as IAdornmentHost;
		}

		//
		// object lifetime

		public void Dispose()
		{
			// Raising the counter first makes any later layout return at once, before it can reach
			// the adornments released below.
			++IgnoreLayout;

			if(m_adornmentBorder != null)
			{
				((IDisposable)m_adornmentBorder).Dispose();
				m_adornmentBorder = null;
			}
			
			if(m_adornmentBack != null)
			{
				((IDisposable)m_adornmentBack).Dispose();
				m_adornmentBack = null;
			}
		}

	
		/// <summary>
		/// The setter attaches the host, refreshes the Outline bit from the border's flags and asks
		/// the host for a layout; a null border clears Outline.
		/// </summary>
		public IAdornment Border
		{
			get
			{
				return m_adornmentBorder;
			}
			set
			{
				m_adornmentBorder = value;
				if(m_adornmentBorder != null)
					m_adornmentBorder.Host = m_adornmentHost;
				GetAdornmentInfo(m_adornmentBorder);
				
				m_adornmentHost.RecalcLayout(true);
			}
		}

		/// <summary>
		/// The setter only recalculates the background against the current work and background
		/// rectangles; it does not start a full layout.
		/// </summary>
		public IAdornment Background
		{
			get
			{
				return m_adornmentBack;
			}
			set
			{
				m_adornmentBack = value;
				if(m_adornmentBack != null)
				{
					m_adornmentBack.RecalcLayout(AdornmentItem.Background, ref m_rWork, ref m_rMainBackground, 0);
				}
			}
		}
			
		public IFrameAmbient Ambient
		{
			get
			{
				return m_frameClient;
			}
		}

		// ignore layout

		public bool FullBorder
		{
			get
			{
				// True when the last LayoutBars set Fill, that is when a bar, a forced border or a
				// print-like layout produced a border layout.
				return(m_layoutFlag & DrawFlags.Fill) != 0;
			}
		}

		public bool HasSize
		{
			get
			{
				// PaintToGraphics sets this bit, and nothing in this class clears it.
				return(m_layoutFlag & DrawFlags.Shadow) != 0;
			}
			set 
			{
				if(value)
					m_layoutFlag |= DrawFlags.Shadow;
				else
					m_layoutFlag &= ~DrawFlags.Shadow;
			}
		}
		
		public int IgnoreLayout
		{
			get
			{
				return m_nDelayRecalc;
			}
			set
			{
				m_nDelayRecalc = value;
			}
		}
		
		public Point Origin
		{
			get
			{
				return m_ptOffset;
			}
		}
		
		public Rectangle InsideRectangle
		{
			get
			{
				return m_rMainInside;
			}
		}
		
		public RECT Gaps
		{
			get 
			{
				return m_gaps;
			}
		}

		/// <summary>
		/// Fills info from the frame client and returns the current border without changing any
		/// state.
		/// </summary>
		public IAdornment GetAdornmentInfo(ref AdornmentInfo info)
		{
			m_frameClient.GetAdornmentInfo(ref info);
				
			return m_adornmentBorder;
		}

		// painting, layout, and serialization

		public void RecalcLayout(IGraphicsEx gx, LayoutFlag flags)
		{
			// Rectangle is a value type, so layout works on a copy and OutsideRectangle itself is
			// left unchanged.
			Rectangle rMain = OutsideRectangle;
			LayoutBars(gx, flags, ref rMain);
		}

		internal void LayoutBars(IGraphicsEx gx, LayoutFlag flags, ref Rectangle rMain)
		{   
			// A null graphics object also ends the layout before any rectangle or flag is touched.
			if(m_nDelayRecalc != 0)
				return;

			if(gx == null)
				return;

			IAdornment bdr = m_adornmentBorder;

			// Only a full layout refreshes the Outline bit from the border's RecalcOnPaint flag.
			if((flags & LayoutFlag.FullLayout) != 0)
			{
				// recalculate adornment info
				
				GetAdornmentInfo(bdr);
			}

			RecalcGaps();

			// When the border recalculates on paint, a border layout is forced and bars may not
			// adjust the draw rectangle.
			bool bForceBorder = (m_layoutFlag & DrawFlags.Outline) != 0;
			bool bLayoutBorder = bForceBorder;
			m_rWork = rMain;
			m_rMainBackground = rMain;

			// rMain is passed by reference, so the caller's rectangle also shrinks to the inside
			// of the border.
			if(bdr != null)
				bdr.RecalcLayout(AdornmentItem.Main, ref rMain, ref m_rMainBackground, 0);

			// This single args object goes to the client's pre-layout, to every bar in list order
			// and to the client's layout, so each step sees the rectangle left by the earlier
			// ones.
			BarLayoutEventArgs e = new BarLayoutEventArgs(bdr, m_adornmentHost, ref rMain, gx, flags);
			e.m_rectBack = m_rMainBackground;
			if(bForceBorder)
				e.m_bFixDraw = false;

			m_frameClient.LayoutClient(e, LayoutClientState.PreLayout);

			if((flags & LayoutFlag.IgnoreBars) == 0)
			{
				foreach(IDockableBar bar in m_arBars)
				{
					if(bar == null || !bar.Visible)
						continue;

					// The LayoutFlag value is read as PaintBar bits for the bar's test.
					if(!bar.PaintTest((PaintBar)flags))
						continue;

					bar.RecalcLayout(e);

					// The first bar that leaves m_bCalcDraw false supplies the work rectangle;
					// once bLayoutBorder is true, later bars no longer replace it.
					if(!bLayoutBorder && !e.m_bCalcDraw)
					{
						bLayoutBorder = true;
						m_rWork = e.m_rectDraw;
					}
				}
			}

			// When m_bCalcDraw is still set after the bars and no border is forced, the args apply
			// their layout and their draw rectangle becomes the work area.
			if(!bForceBorder && e.m_bCalcDraw)
			{
				e.ApplyLayout();
				bLayoutBorder = true;
				m_rWork = e.m_rectDraw;
			}
			else if((flags & LayoutFlag.PrintLike) != 0 && !bForceBorder && !bLayoutBorder)
			{
				// In a print-like layout with no border layout so far, the remaining rectangle
				// becomes the work area and the border recalculates in mode 1, with a copy as its
				// second rectangle.
				Rectangle rWork = e.m_rect;
				m_rWork = e.m_rect;
				if(bdr != null)
					bdr.RecalcLayout(AdornmentItem.Main, ref e.m_rect, ref rWork, 1);
			}

			// Paint and PaintInClient read Fill to choose between drawing the border here and
			// drawing it around the client.
			if(bLayoutBorder)
				m_layoutFlag |= DrawFlags.Fill;
			else
				m_layoutFlag &= ~DrawFlags.Fill;

			// background
			
			if(m_adornmentBack != null)
			{
				// The background is laid out only after the work rectangle is final, because it is
				// fitted to that rectangle.
				m_adornmentBack.RecalcLayout(AdornmentItem.Background, ref m_rWork, ref m_rMainBackground, 0);
			}
			
			m_frameClient.LayoutClient(e, LayoutClientState.Layout);
			// Whatever the client leaves in e.m_rect becomes the inside rectangle.
			m_rMainInside = e.m_rect;
		}


		// painting
			
		public PaintBar Paint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBarBase)
		{
			// When Background is requested, the return value has BackgroundDone cleared while bars
			// still receive it. For example, input Background|Client returns Background|Client,
			// and bars get Background|BackgroundDone|Client|Inside|NoAutoBorder.
			PaintBar implReturn; // return value
			Color clrBack;
			IAdornment adornBack;

			PaintInfo info = new PaintInfo();
			info.gx = gx;
			info.rMain = m_rMainInside;

			// set up paint flags

			bool bNoBackground = (m_layoutFlag & DrawFlags.Outline) != 0;

			IAdornment bdr = m_adornmentBorder;

			// when printing, use a simple border if the adornment does not support it
			if((paintBarBase & PaintBar.NoAutoBorder) == 0 && (paintBarBase & (PaintBar.Print | PaintBar.PrintLike)) != 0
				&& bdr != null && (bdr.Flags & AdornmentFlags.RecalcOnReset) == 0)
			{
				// When printing with auto border allowed and a border lacking RecalcOnReset, a
				// temporary simple border takes its place and the whole background is blocked in.
				bdr = CreateBorder();
				bNoBackground = true;
			}

			if((paintBarBase & PaintBar.Background) != 0)
				paintBarBase |= PaintBar.BackgroundDone;

			implReturn = paintBarBase;

			// set up adornment painting

			info.adornment = bdr;

			// The background colour and adornment are saved before the info fields are reused for
			// border drawing.
			m_frameClient.GetAdornmentInfo(ref info.adornmentInfo);

			clrBack = info.adornmentInfo.clrBack;
			adornBack = info.adornmentInfo.adornmentBack;
			info.adornmentBack = adornBack;

			// background block

			if((paintBarBase & PaintBar.Background) != 0)
			{	
				implReturn &= ~PaintBar.BackgroundDone;
				info.paintBar = paintBarBase | PaintBar.Inside;

				// Painting the background detaches the title: it clears its Docked and Showing
				// flags and drops the reference.
				if(m_Title != null)
					ResetTitle(true);

				if(bdr == null)
				{
					// draw the background color
					DrawingHelper.PaintAdornmentInfo(ref info, ref m_rMainBackground, m_adornmentBack, clrBack);
				}
				else if(bNoBackground)
				{
					// block background the size of the entire thing
					info.adornmentInfo.rBack = r;
					// The border recalculates on a copy so r keeps the full area, while rBack
					// starts as all of r and is adjusted in mode 1.
					Rectangle rTemp = r;
					bdr.RecalcLayout(AdornmentItem.Main, ref rTemp, ref info.adornmentInfo.rBack, 1);
					info.adornmentInfo.ptOffset = info.adornmentInfo.rBack.Location;
					info.paintBar |= PaintBar.DontRecalcLayout | PaintBar.ForceBorder;
					DrawingHelper.PaintAdornmentInfo(ref info, ref m_rMainBackground, m_adornmentBack, clrBack);
					info.paintBar &= ~(PaintBar.DontRecalcLayout | PaintBar.Client);
				}
			}

			// DoPaint always adds Border, so on that path the border is drawn even without Fill.
			if((m_layoutFlag & DrawFlags.Fill) != 0 || (paintBarBase & PaintBar.Border) != 0)
			{
				info.adornmentInfo.clrBack = clrBack;
				info.adornmentInfo.bNoBack = bNoBackground;
				if(bNoBackground)
					info.adornmentInfo.adornmentBack = adornBack;

				// draw the adornment around the main control
				info.adornmentInfo.dockBorder = DockBorder.None;

				// r is replaced by the work area chosen during layout, so the border surrounds
				// that area and not the caller's rectangle.
				r = m_rWork;

				if(bdr != null)
					bdr.Draw(AdornmentItem.Main, info.gx, ref r, ref info.adornmentInfo, ref info);
			}

			// m_Title may already be null after the background block; otherwise only its Showing
			// flag is cleared.
			if(m_Title != null)
				ResetTitle(false);

			info.paintBar = paintBarBase | PaintBar.Inside | PaintBar.NoAutoBorder;
			if(bNoBackground)
				info.paintBar |= PaintBar.ForceBorder;

			info.r = r;

			// paint frames in client
			PaintFramesIntoClient(paintBarBase, ref info);

			// On return the caller's rectangle holds the inside area.
			r = m_rMainInside;
			
			return implReturn;
		}
		
		/// <summary>
		/// Each bar is tested with the caller's flags but painted with info.paintBar.
		/// </summary>
		private void PaintFramesIntoClient(PaintBar paint, ref PaintInfo info)
		{
			// paint all of our frames over our client and adornments
			if((paint & PaintBar.NoBars) != 0)
				return;

			
			foreach(IDockableBar bar in m_arBars)
			{
				if(bar == null || !bar.Visible)
					continue;

				if(!bar.PaintTest(paint))
					continue;

				bar.Paint(info.paintBar, ref info);
			}
		}
	

		/// <summary>
		/// Unlike layout and painting, this also reaches invisible bars; null entries are skipped.
		/// </summary>
		public void SendBarEvent(BarEvent barEvent, object objParam)
		{
			foreach(object obj in m_arBars)
			{
				IDockableBar bar = obj as IDockableBar;
				if(bar == null)
					continue;

				bar.BarEvent(barEvent, objParam);
			}
		}

        /// <summary>
        /// The ambient is set before insertion, and AddToFrame is called only after the bar is in
        /// the list.
        /// </summary>
        public virtual void Add(IDockableBar bar, bool designMode)
        {
			AmbientUtils.SetFrameAmbient(bar, m_frameClient);
			int barPos = GetBarPosition(bar);
			if(barPos != -1)
			{
				m_arBars.Insert(barPos, bar);
			}
			else
			{
				m_arBars.Add(bar);
			}
			bar.AddToFrame(this);
		}

		/// <summary>
		/// Removes only the first occurrence of the bar.
		/// </summary>
		public virtual void RemoveBar(IDockableBar barImpl)
		{
			m_arBars.Remove(barImpl);
			RecalcLayout(null, LayoutFlag.FullLayout);
		}

		public virtual void DeleteAll(bool disposing, object controlMain)
		{
			m_arBars.Clear();
			RecalcLayout(null, LayoutFlag.FullLayout);
		}

		/// <summary>
		/// Draws the border around r only when the last layout did not set Fill and a border
		/// exists; in every case the flags come back unchanged.
		/// </summary>
		public virtual PaintBar PaintInClient(IGraphicsEx gx, 
			ref Rectangle r, PaintBar paint)
		{
			if((m_layoutFlag & DrawFlags.Fill) != 0)
				return paint;

			if(m_adornmentBorder == null)
				return paint;

			PaintInfo info = new PaintInfo();
			info.gx = gx;
			info.paintBar = paint | PaintBar.DontRecalcLayout;
			this.GetAdornmentInfo(ref info.adornmentInfo);

			if(m_Title != null)
				ResetTitle(true);

			m_adornmentBorder.Draw(AdornmentItem.Main, gx, ref r,
				ref info.adornmentInfo, ref info);
			return paint;
		}

		/// <summary>
		/// Writing puts _Pos 1 before each non-null bar and a final _Pos 0, so bars A, null, B
		/// become 1, A, 1, B, 0. Reading adds bars through Add until it reads 0, which reorders
		/// them by z-order. Both adornments are serialized in both directions; after reading, the
		/// border gets the host and the Outline bit is refreshed.
		/// </summary>
		void IPersistable.Serialize(bool bEngage, IPersistBase p)
		{
			short nPos = 1;

			if(bEngage)
			{
				// write
				foreach(IDockableBar bar in m_arBars)
				{
					if(bar == null)
						continue;

					p.Serialize("_Pos", ref nPos, (short)0);
					p.Serialize("_Contents", bar, null, ObjFlags.Verify | ObjFlags.Construct);
				}

				nPos = 0;
				p.Serialize("_Pos", ref nPos, (short)0);
			}
			else
			{
				// read
				while(true)
				{
					p.Serialize("_Pos", ref nPos, (short)0);
					if(nPos == 0)
						break;

					IDockableBar barX = (IDockableBar)p.Serialize("_Contents", null, null, ObjFlags.Verify | ObjFlags.Construct);
					Add(barX, false);
				}
			}

			// Layout
			m_adornmentBorder = (IAdornment)p.Serialize("_Adornment", m_adornmentBorder, null, ObjFlags.Verify | ObjFlags.Construct);
			m_adornmentBack = (IAdornment)p.Serialize("_AdornmentBack", m_adornmentBack, null, ObjFlags.Verify | ObjFlags.Construct);

			if(!bEngage)
			{
				if(m_adornmentBorder != null)
					m_adornmentBorder.Host = m_adornmentHost;
				GetAdornmentInfo(m_adornmentBorder);
			}
		}
			
		/// <summary>
		/// For example, paintBar Print gives layoutPaint NoVisible|ClientImage|PrintLike|Print,
		/// plus BuiltinBorder when Paint will substitute a simple border, and layoutReset
		/// NoVisible|FullLayout, so EndPaint refreshes Outline.
		/// </summary>
		public void BeginPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, 
			out LayoutFlag layoutPaint, out LayoutFlag layoutReset)
		{
			layoutPaint = LayoutFlag.NoVisible | LayoutFlag.ClientImage | LayoutFlag.PrintLike;
			layoutReset = LayoutFlag.NoVisible;

			// prepare layout type depending on passed paint bar info
			if((paintBar & PaintBar.Print) != 0)
				layoutPaint = layoutPaint | LayoutFlag.Print;

			if((paintBar & PaintBar.NoAutoBorder) == 0 && (paintBar & (PaintBar.Print | PaintBar.PrintLike)) != 0)
			{
				if(m_adornmentBorder != null && (m_adornmentBorder.Flags & AdornmentFlags.RecalcOnReset) == 0)
					layoutPaint |= LayoutFlag.BuiltinBorder;

				layoutReset |= LayoutFlag.FullLayout;
			}

			// definitive layout call
			Rectangle rMain = r;
			// Layout runs on a copy, so the caller's r is left unchanged here.
			LayoutBars(gx, layoutPaint, ref rMain);
			// The client's pre-layout paint step receives the inside rectangle that was just
			// computed, by reference.
			BarLayoutEventArgs e = new BarLayoutEventArgs(m_adornmentBorder, m_adornmentHost, ref m_rMainInside, 
				gx, layoutPaint);
			m_frameClient.LayoutClient(e, LayoutClientState.PreLayoutPaint);
		}

		public void DoPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, LayoutFlag layoutPaint)
		{	// this routine is the window-in-frame limit
			
			// Client and Border are always added, so Paint draws the border; the client then
			// paints into the inside rectangle with the flags Paint returns.
			PaintBar implPaint = 
				Paint(gx, ref r, paintBar | PaintBar.Client | PaintBar.Border);

			// paint the client parts, if any.
			m_frameClient.PaintClient(implPaint, gx, ref m_rMainInside);
		}

		public void EndPaint(IGraphicsEx gx, LayoutFlag layoutReset)
		{	// done with painting, re-layout with printing flags off
			
			// Running the layout again with the reset flags undoes the print-style layout made in
			// BeginPaint.
			RecalcLayout(gx, layoutReset);
		}

		#region "Build" Specific

		/// <summary>
		/// Passing an object that is not a Title clears m_Title.
		/// </summary>
		public void AddObjectToShow(object objToShow)
		{
			m_Title = objToShow as Title;
		}
		#endregion
		
		public System.Collections.IEnumerable Bars
		{
			get
			{
				return m_arBars;
			}
		}

		internal IAdornment CreateBorder()
		{
			// add border help
			IAdornment ar = new DravoTec.WebForms.Adornments.SimpleBorder();
			// The border gets the same host as the frame's own border.
			ar.Host = m_adornmentHost;
			return ar;
		}

		/// <summary>
		/// m_Title must be non-null; every caller checks this first.
		/// </summary>
		internal void ResetTitle(bool bRemove)
		{
			if(bRemove)
			{
				m_Title.Flags &= ~(TitleFlags.Docked | TitleFlags.Showing);
				m_Title = null;
			}
			else
			{
				m_Title.Flags &= ~TitleFlags.Showing;
			}
		}

		/// <summary>
		/// Each side takes the gap of the last visible bar docked there in list order, so top bars
		/// with gaps 3 then 5 give top 5; sides with no bar stay 0.
		/// </summary>
		protected void RecalcGaps()
		{
			m_gaps.left = m_gaps.top = m_gaps.right = m_gaps.bottom = 0;
			
			foreach(IDockableBar bar in m_arBars)
			{
				if(bar == null || !bar.Visible)
					continue;

				DockArea da = bar.Dock;
				int gap = bar.ExternalGap;
				switch(da)
				{
					case DockArea.Left: m_gaps.left = gap; break;
					case DockArea.Top: m_gaps.top = gap; break;
					case DockArea.Right: m_gaps.right = gap; break;
					case DockArea.Bottom: m_gaps.bottom = gap; break;
				}
			}
		}

		// we use this routine to configure the mask and change the fact that
		//   we want the adornment to recalc on the next paint
		protected void GetAdornmentInfo(IAdornment adornment)
		{	if((adornment != null) && (adornment.Flags & AdornmentFlags.RecalcOnPaint) != 0)
				m_layoutFlag |= DrawFlags.Outline;
			else
				m_layoutFlag &= ~DrawFlags.Outline;
		}

		/// <summary>
		/// Bars with z-orders 0, 2 and 5 and a new bar with 3 give index 2. A new bar with 7 goes
		/// at the end, and a new bar with equal z-order goes after the existing one. A null entry
		/// ends the scan at its index, and z-order 0 returns -1, which means append.
		/// </summary>
		protected int GetBarPosition(IDockableBar barNew)
		{   // we place bars in the array by the zorder; in front of the first bar with a higher
			//   zorder we insert the new bar.
			int iNewZOrder = barNew.ZOrder;
			if(iNewZOrder != 0)
			{
				int iPosCounter = 0;
				foreach(IDockableBar bar in m_arBars)
				{
					if(bar == null)
						break;
					if(bar.ZOrder > iNewZOrder)
						return iPosCounter;
					iPosCounter++;
				}
				return iPosCounter;
			}
			else
				return -1;
		}
		// offscreen paint member functions 
		public Bitmap PaintToBitmap(Size size, PaintBar paintBar)
		{	// now we need to create the paint
			// The buffer matches the requested size, and both wrappers are disposed only after
			// PaintBuffer(true) has produced the bitmap.
			GraphicsBuffer gb = new BitmapGraphicsBuffer();
			Rectangle rAll = new Rectangle(0, 0, size.Width, size.Height);
			System.Drawing.Graphics gLocal = gb.RequestBuffer(null, size.Width, size.Height);
			GraphicsEx gx = new GraphicsEx(gLocal);
			PaintToGraphics(gx, ref rAll, paintBar); 
			Bitmap bBuffer = gb.PaintBuffer(true);
			gx.Dispose();
			gb.Dispose();
			return bBuffer;
		}

		public void PaintToMetafile(Metafile mf, Size size)
		{	// now we need to create the paint
			Graphics g = Graphics.FromImage(mf);
			GraphicsEx gx = new GraphicsEx(g);

			Rectangle rAll = new Rectangle(0, 0, size.Width, size.Height);
			// The transparent fill covers one pixel beyond the size in each direction before
			// painting with fixed print-like metafile flags.
			gx.FillRectangle(Brushes.Transparent, 0, 0, size.Width + 1, size.Height + 1);
            PaintToGraphics(gx, ref rAll, PaintBar.PrintLike | PaintBar.Metafile | PaintBar.NoAutoBorder | PaintBar.Background);
			gx.Dispose();
		}

		public void PaintToGraphics(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar)
		{	// now we need to create the paint
			// HasSize is set before the paint sequence and remains set after it.
			HasSize = true;
			LayoutFlag plFlag, rlFlag;
			BeginPaint(gx, ref r, paintBar, out plFlag, out rlFlag);
			DoPaint(gx, ref r, paintBar, plFlag);
			EndPaint(gx, rlFlag);
		}

	}

}
