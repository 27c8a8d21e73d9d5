/*
 * Abstract base for bars docked along one edge of a frame. It keeps the bar's dock side, border
 * style, size, visibility and titles, and leaves content drawing and event handling to subclasses
 * through PaintClient and OnBarEvent. The frame calls IDockableBar.RecalcLayout, which runs
 * LayoutAutoSize to take the bar's strip off the remaining layout rectangle and store the bar and
 * client rectangles. Paint later reuses those stored rectangles, draws adornments and titles, and
 * hands the inner rectangle to PaintClient. The m_nState bits act as dirty markers: setters and
 * UpdateMargin set them, and layout or paint clears each one after recomputing. Fonts, colors,
 * scaling, repaint and relayout are forwarded to the IFrameAmbient given through SetAmbient.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// DockableBar class base for all items that can appear within the frame
	/// like legends, toolbar, etc.
	/// </summary>
	public abstract class DockableBar : IDockableBar, IRequiresFrameAmbient, IFrameAmbient, IDisposable
	{
		/// <summary>
		/// Bit mask of repaint flags that count as layout changes. UpdateMargin tests incoming
		/// flags against it, and OnCalculteTitlesSize passes it to MeasureTitles.
		/// </summary>
		private const RepaintFlags LayoutRepaintFlags = (RepaintFlags) 15;

		/// <summary>
		/// Set by IRequiresFrameAmbient.SetAmbient. Paint, LayoutAutoSize's best-size pass and
		/// several forwarded members read it without a null check, so SetAmbient must run before
		/// them.
		/// </summary>
		private IFrameAmbient m_pAmbient;
		private IFrame m_pFrame;
		/// <summary>
		/// Back color that can come from the ambient element color; its IsFromAmbient state decides
		/// ShouldSerializeBackColor.
		/// </summary>
		private AmbientColor m_colAmbientBackColor;
		private DockArea m_eDock;
		private DockBorder m_eBorder;
		private bool m_bVisible;
		private bool m_bAutoSize;
		/// <summary>
		/// Width and height include margins. A value of -1 marks an unset size after loading an
		/// auto-sized bar, and IDockableBar.RecalcLayout overwrites both with the laid-out size.
		/// </summary>
		private int m_nWidth;
		private int m_nHeight;
		private TitleCollection m_pTitleCollection;
		/// <summary>
		/// Nesting counter: while it is nonzero, RecalcFrameLayout does not ask the ambient to
		/// relayout.
		/// </summary>
		private int m_nIgnoreLayout;
		/// <summary>
		/// Per-side insets of the background adornment, filled by OnCalculateAdornmentsSize.
		/// </summary>
		private DravoTec.WebForms.Internal.RECT m_rBack;
		/// <summary>
		/// Per-side space taken by titles, filled by OnCalculteTitlesSize.
		/// </summary>
		private DravoTec.WebForms.Internal.RECT m_rMargins;
		/// <summary>
		/// Value returned by MeasureTitles; used as a lower bound on width in the best-size pass
		/// and in m_GetAdjustedRect.
		/// </summary>
		private int m_nHandleSize;
		/// <summary>
		/// Bar rectangle and client rectangle from the last layout pass; Paint uses the first when
		/// the BarArea bit is set.
		/// </summary>
		private Rectangle m_rcActualBarArea;
		private Rectangle m_rcActualBarClient;
		/// <summary>
		/// Content rectangle computed by Paint before titles are added back; exposed as
		/// PaintRectangle.
		/// </summary>
		private Rectangle m_rcActualBarAreaAdornmentRect;
		private BarFlags m_nFlags;
		/// <summary>
		/// Dirty flags: Hidden leads to a ChangeDock event, Outlined to re-measuring adornments,
		/// Shown to re-measuring titles, and Gridded to a best-size pass.
		/// </summary>
		private ViewOptions m_nState;
		/// <summary>
		/// Gap in logical units; layout and Paint convert it with LogicalToPhysical.
		/// </summary>
		private int m_nExternalGap;
		private Size m_sizInternalGap;
		/// <summary>
		/// Adornment thickness across the dock axis, stored negated from RecalcLayout's result.
		/// Layout subtracts it when moving the background rectangle.
		/// </summary>
		private int m_nAdornmentSize;
		private int m_nZOrder;
		/// <summary>
		/// Client origin from the last layout, used as the adornment offset in the
		/// ModeUnknown-without-ModeNormal paint case.
		/// </summary>
		private Point m_ptActualBarAreaOffset;

		/// <summary>
		/// Paints the content of the bar.
		/// </summary>
		protected abstract bool PaintClient(PaintBar paint, ref PaintInfo paintInfo);

		/// <summary>
		/// Handles the events sent to the bar.
		/// </summary>
		protected abstract int OnBarEvent(BarEvent barEvent, object param);

		/// <summary>
		/// Default border style, used when serializing and by ShouldSerializeBorder.
		/// </summary>
		protected abstract DockBorder DefaultDockBorder { get; }

		/// <summary>
		/// Default dock side, used when serializing and by ShouldSerializeDock.
		/// </summary>
		protected abstract DockArea DefaultDock { get; }

		void IDisposable.Dispose() {
			Dispose (true);
		}

		/// <summary>
		/// Releases the unmanaged resources.
		/// </summary>
		/// <param name="disposing">indicates if disposing was called</param>
		protected virtual void Dispose(bool disposing) {
			// Titles are created only by the Titles getter or by loading, so the collection can
			// still be null here.
			if (m_pTitleCollection != null)
				((IDisposable) m_pTitleCollection).Dispose ();
		}

		// 
		// private constructor code
		//
		private void m_init(ElementColor backColor) {
			// A new bar starts hidden, docked at the top, with Hidden and Outlined set. Its first
			// layout therefore sends ChangeDock and measures adornments.
			m_bVisible = false;
			m_nFlags = BarFlags.New;
			m_eDock = DockArea.Top;
			m_nState = ViewOptions.Hidden | ViewOptions.Outlined;
			m_rcActualBarArea = new Rectangle ();
			m_colAmbientBackColor = new AmbientColor (backColor);
		}

		/// <summary>
		/// Shared by load and save; each pers.Serialize call takes the field or its value together
		/// with a default.
		/// </summary>
		private void m_Serialize(bool saving, IPersistBase pers) {
			bool bAutoSizeSerialized;

			// The IsSerializing bit is cleared before any property is read or written.
			m_nFlags &= ~(BarFlags.IsSerializing );

			pers.Serialize( "Visible", ref m_bVisible, DefaultVisible );
			pers.Serialize("ZOrder", ref m_nZOrder, m_nZOrder);
			m_colAmbientBackColor.Serialize ("BackColor", pers);
			m_eDock = (DockArea) pers.Serialize ("Dock", m_eDock, DefaultDock);
			m_eBorder = (DockBorder) pers.Serialize ("DockBorder", m_eBorder, DefaultDockBorder);

			// Titles are persisted only when the subclass has set SupportTitles. On load, the
			// collection can be created through the given type name.
			if ((m_nFlags & BarFlags.SupportTitles) != 0)
			{
				m_pTitleCollection = (TitleCollection) pers.Serialize(
					"Titles", m_pTitleCollection, "TitleCollection",
					ObjFlags.Creatable
				);
			}

			pers.Serialize( "AutoSize", ref m_bAutoSize, true ); 
			// This is true whenever pers carries the Loading flag, whether or not an AutoSize
			// value was stored.
			bAutoSizeSerialized = ( pers.Flags & PersFlags.Loading ) != 0;

			// While loading an auto-sized bar, the sizes are reset to -1 before Width and Height
			// are read. A stored size then replaces -1 and turns AutoSize off below.
			if ( bAutoSizeSerialized && !saving && m_bAutoSize )
				m_nWidth = m_nHeight = -1;

			// The size entries are skipped only when saving while pers carries the Loading flag
			// and AutoSize is on; every other combination reads or writes them.
			if ( !bAutoSizeSerialized || !saving || !m_bAutoSize )
			{
				pers.Serialize( "Width", ref m_nWidth, -1 );
				pers.Serialize( "Height", ref m_nHeight, -1 );
			}

			// The post-load fixups and frame initialisation that follow run only when loading.
			if ( saving )
				return;

			// For example, loading AutoSize true with a stored Width of 120 sets m_nWidth to 120,
			// and this line then turns AutoSize off.
			if ( bAutoSizeSerialized && ( m_nWidth != -1 || m_nHeight != -1 ) )
				m_bAutoSize = false;

			// A fixed-size bar must not run the best-size pass, so Gridded is dropped.
			if ( !m_bAutoSize )
				m_nState &= ~ViewOptions.Gridded;

			// Recomputes CompactPaint and the dirty bits from the loaded values, then makes this
			// bar the ambient of the title collection.
			m_OnFrameInit ();
			AmbientUtils.SetFrameAmbient (m_pTitleCollection, this);
		} // m_Serialize ()


		/// <summary>
		/// Draws one adornment item through paintInfo.adornment after setting up adornmentInfo for
		/// this bar's color, border, offset and dock. It then restores adornmentBack, because Draw
		/// receives paintInfo by ref.
		/// </summary>
		private void m_PaintAdornments(PaintBar paintBar, AdornmentItem adornmentItem, ref Rectangle paintRectangle, 
			ref PaintInfo paintInfo, bool bHasOtherMargins
		)
		{
			IAdornment pAdornment = paintInfo.adornment; // save original adornments
			IAdornment pAdornmentBack = paintInfo.adornmentInfo.adornmentBack;

			// With the Background bit set, the adornment background uses BackColor; otherwise it
			// is transparent and bNoBack suppresses it.
			if ( bHasOtherMargins )
			{
				paintInfo.adornmentInfo.clrBack = BackColor;
			}
			else
			{
				paintInfo.adornmentInfo.clrBack = Color.Transparent;
				paintInfo.adornmentInfo.bNoBack = true;
			} // end if

			// The adornment itself is suppressed unless the caller passed TopLevelOnly.
			paintInfo.adornmentInfo.bNoAdornment = (paintBar & PaintBar.TopLevelOnly) == 0;
			paintInfo.adornmentInfo.dockBorder = m_eBorder;

			// The stored client origin is used as the offset only when ModeUnknown is set and
			// ModeNormal is clear; other modes draw with no offset.
			if ( ( paintInfo.paintBar & PaintBar.ModeNormal ) == 0 && ( paintInfo.paintBar & PaintBar.ModeUnknown ) != 0 )
				paintInfo.adornmentInfo.ptOffset = m_ptActualBarAreaOffset;
			else
				paintInfo.adornmentInfo.ptOffset = new Point (0,0);

			// The dock side is passed to the adornment as its numeric parameter.
			paintInfo.adornmentInfo.nParam = (int) m_eDock;

			if (pAdornment != null)
				pAdornment.Draw (adornmentItem, paintInfo.gx, ref paintRectangle, ref paintInfo.adornmentInfo, ref paintInfo);

			// restore original adornments
			paintInfo.adornmentInfo.adornmentBack = pAdornmentBack;
		} // PaintAdornments

		/// <summary>
		/// Total margin on each axis: adornment insets plus title margins. For example, back left 2
		/// and right 2 with title left 10 and right 0 gives a width of 14.
		/// </summary>
		private Size GetMargin()
		{
			Size size;
			size = new Size(
				m_rBack.left + m_rBack.right + m_rMargins.left + m_rMargins.right,
				m_rBack.top + m_rBack.bottom + m_rMargins.top + m_rMargins.bottom
			);
			return size;
		} // GetMargin
	
		/// <summary>
		/// Re-measures title margins and clears the Shown bit. Without titles, the margins become
		/// zero.
		/// </summary>
		private void OnCalculteTitlesSize(IGraphicsEx gx)
		{
			m_nState &= ~ViewOptions.Shown; // clear calculating margins state

			if ( m_pTitleCollection != null )
			{
				Rectangle rMargins = new Rectangle( 0, 0, 0, 0 );
				bool bOwnerGraphics = false;

				// 
				// Calculating Title margins
				//
				if ( gx == null )
				{
					gx = CreateGraphics();
					bOwnerGraphics = true;
				}

				// MeasureTitles returns per-side sizes packed into the Rectangle fields X, Y,
				// Width and Height, which map to left, top, right and bottom below.
				m_nHandleSize = m_pTitleCollection.MeasureTitles( gx, LayoutRepaintFlags, ref rMargins );

				if ( bOwnerGraphics )
					((IDisposable) gx).Dispose();

				m_rMargins.left = rMargins.X;
				m_rMargins.top = rMargins.Y;
				m_rMargins.right = rMargins.Width;
				m_rMargins.bottom = rMargins.Height;
			} else
			{
				m_rMargins = new DravoTec.WebForms.Internal.RECT( 0, 0, 0, 0 );
			} // end if
		}

		/// <summary>
		/// Re-measures the background adornment insets and clears Outlined. Without an adornment,
		/// the insets become zero and InternalLine is cleared.
		/// </summary>
		private void OnCalculateAdornmentsSize(IAdornment pAdornmentBack)
		{
			m_nState &= ~ViewOptions.Outlined;

			if ( pAdornmentBack != null )
			{
				Rectangle rOffsets, AdornmentWidth;
				AdornmentItem ai;

				//
				// Calculating Adornment WIDTH and offset margins for this element
				//
				rOffsets = new Rectangle( 0, 0, 0, 0 );
				AdornmentWidth = rOffsets;

				// With no border, the offsets stay zero, but the InternalLine flag and adornment
				// size below are still taken from the adornment.
				if ( m_eBorder != DockBorder.None )
				{
					// CompactPaint bars measure the back adornment without its external part.
					if ( ( m_nFlags & BarFlags.CompactPaint ) != 0 )
						ai = AdornmentItem.BackWithoutExternal;
					else
						ai = AdornmentItem.Back;

					pAdornmentBack.RecalcLayout( ai, ref rOffsets, ref AdornmentWidth, (int)m_eDock );
				}

				if ( ( pAdornmentBack.Flags & AdornmentFlags.InternalLine ) != 0 )
					m_nFlags |= BarFlags.InternalLine;
				else
					m_nFlags &= ~BarFlags.InternalLine;

				// RecalcLayout reports offsets as a shifted and shrunk rectangle; these lines turn
				// them into per-side insets. For example, X=3 and Width=-6 give left 3 and right
				// 3.
				m_rBack.left = rOffsets.X;
				m_rBack.top = rOffsets.Y;
				m_rBack.right = -rOffsets.Width - rOffsets.X;
				m_rBack.bottom = -rOffsets.Height - rOffsets.Y;

				// The thickness taken is the one across the dock axis: width for Left/Right docks,
				// height for Top/Bottom, stored negated.
				if ( IsVertical )
					m_nAdornmentSize = -AdornmentWidth.Width;
				else
				if ( IsHorizontal )
					m_nAdornmentSize = -AdornmentWidth.Height;
			} else
			{
				m_rBack = new DravoTec.WebForms.Internal.RECT( 0, 0, 0, 0 );
				m_nFlags &= ~BarFlags.InternalLine;
			} // end if 
		} // OnCalculateAdornmentsSize
	 
		/// <summary>
		/// Shrinks a rectangle by the title margins, and first by the adornment insets when
		/// bApplyExtraReduction is true.
		/// </summary>
		internal void DeflateByMargins( ref Rectangle rRect, bool bApplyExtraReduction )
		{ 
			if ( bApplyExtraReduction )
				m_rBack.DeflateRectangle( ref rRect );

			m_rMargins.DeflateRectangle( ref rRect );
		}// DeflateByMargins

		private void m_OnFrameInit()
		{
			// CompactPaint applies only when the border is not External and Compact or
			// PlotAreaOnly is set. The method then marks adornments, and the best size for
			// auto-sized bars, for recomputation.
			if ( m_eBorder != DockBorder.External && ( m_nFlags & ( BarFlags.Compact | BarFlags.PlotAreaOnly ) ) != 0 )
				m_nFlags |= BarFlags.CompactPaint;
			else
				m_nFlags &= ~BarFlags.CompactPaint;

			m_nState |= ViewOptions.Outlined;
			if ( m_bAutoSize )
				m_nState |= ViewOptions.Gridded;
		}

		internal Rectangle ClientRectangle
		{
			get { return m_rcActualBarClient; }
		}

		//
		// AutoSize
		//
		private bool LayoutAutoSize(BarLayoutEventArgs pLayoutEventArgs, Size size) {
			// Lays out the bar for one frame pass. size arrives as the stored width and height.
			// The method computes the bar's thickness across the dock axis, takes that strip off
			// pLayoutEventArgs.m_rect (and m_rectBack when m_bCalcDraw) so the next bar gets the
			// rest, and records the bar and client rectangles. It returns true when the thickness
			// came from auto sizing.
			int nBarEventResult = 0;
			bool bSizeChanged = false;
			bool bHorizontal = IsHorizontal;
			bool bVertical = IsVertical;
			bool bAutoSize = m_bAutoSize;
			Size barSizeMargin;

			// On the first layout after being hidden, ChangeDock is sent and a nonzero reply is
			// used as the thickness. Otherwise a fixed-size bar takes its stored thickness, and a
			// stored thickness of zero falls back to auto sizing for this pass only.
			if ((m_nState & ViewOptions.Hidden) != 0)
			{
				m_nState &= ~ViewOptions.Hidden;
				nBarEventResult = OnBarEvent( BarEvent.ChangeDock, null );

				if (!m_bAutoSize && nBarEventResult == 0)
				{
					if (bHorizontal)
					{
						if (m_nHeight != 0)
							size.Height = m_nHeight;
						else
							bAutoSize = true;
					} else
					if (bVertical)
					{
						if (m_nWidth != 0)
							size.Width = m_nWidth;
						else
							bAutoSize = true;
					}
				}
			} // end if

			// The layout is applied to the arguments only in calc-draw passes and for borders
			// other than External.
			if (pLayoutEventArgs.m_bCalcDraw && m_eBorder != DockBorder.External)
				pLayoutEventArgs.ApplyLayout ();

			barSizeMargin = GetMargin ();
			// The length along the edge is the full remaining rectangle. A fixed thickness has the
			// margins removed here and added back further down, after the margins may have been
			// re-measured. For example, a fixed height of 40 with margin height 8 becomes 32, then
			// 40 again.
			if (bHorizontal)
			{
				size.Width = pLayoutEventArgs.m_rect.Width;
				if (nBarEventResult != 0)
					size.Height = nBarEventResult;
				else
				if (!bAutoSize)
					size.Height -= barSizeMargin.Height;
			} else
			if (bVertical)
			{
				size.Height = pLayoutEventArgs.m_rect.Height;
				if (nBarEventResult != 0)
					size.Width = nBarEventResult;
				else
				if (!bAutoSize)
					size.Width -= barSizeMargin.Width;
			}

			IAdornment pAdornment = pLayoutEventArgs.m_adornment;

			// A full layout forces adornment insets to be re-measured.
			if ((pLayoutEventArgs.m_flags & LayoutFlag.FullLayout) != 0)
				m_nState |= ViewOptions.Outlined;

			if (bAutoSize)
				m_nState |= ViewOptions.Gridded;

			if ((m_nState & ViewOptions.Outlined) != 0)
				OnCalculateAdornmentsSize (pAdornment);

			if ((m_nState & ViewOptions.Shown) != 0)
				OnCalculteTitlesSize (pLayoutEventArgs.m_gx);

			// The margin is re-read because the two calls above may have changed the insets.
			barSizeMargin = GetMargin ();

			// Best-size pass. The available size is the remaining length minus the ambient's
			// plot-area margins (when PlotAreaOnly) and minus this bar's margins. The subclass
			// answers BestSize by writing bestSize.size, and the thickness becomes best size plus
			// margins plus physical gap: for example, 20 + 6 + 4 = 30.
			if ((m_nState & ViewOptions.Gridded) != 0)
			{
				m_nState &= ~ViewOptions.Gridded;

				BarBestSize bestSize = new BarBestSize();
				bestSize.rTotal = pLayoutEventArgs.m_rect;

				Size sizeNear = new Size (0, 0);
				Size sizeFar = new Size (0, 0);
				if ((m_nFlags & BarFlags.PlotAreaOnly) != 0 && m_pAmbient != null)
					m_pAmbient.GetMargins (ref sizeNear, ref sizeFar);

				bestSize.nCurrDockPos = bestSize.nDockPos = m_eDock;

				if (bHorizontal)
					bestSize.size = new Size (size.Width - sizeNear.Width - sizeFar.Width, size.Height);
				else
				if (bVertical)
					bestSize.size = new Size (size.Width, size.Height - sizeNear.Height - sizeFar.Height);

				bestSize.size.Width -= barSizeMargin.Width;
				bestSize.size.Height -= barSizeMargin.Height;
				bestSize.sizeAvail  = bestSize.size;
				bestSize.gx = pLayoutEventArgs.m_gx;
				bestSize.printing = ( pLayoutEventArgs.m_flags & LayoutFlag.Print ) != 0;
				OnBarEvent( BarEvent.BestSize, bestSize );

				// The width is kept at least as large as the title measure, whichever way the bar
				// is docked.
				bestSize.size.Width = Math.Max(bestSize.size.Width, m_nHandleSize);
				int 	nPhisicalGap = m_pAmbient.LogicalToPhysical (m_nExternalGap);

				if ( bHorizontal )
					size.Height = bestSize.size.Height + barSizeMargin.Height + nPhisicalGap;
				else
				if ( bVertical )
					size.Width = bestSize.size.Width + barSizeMargin.Width + nPhisicalGap;

				bSizeChanged = true;
			} else
			if (bAutoSize)
			{
				bSizeChanged = true;
			} else
			if (bHorizontal)
			{
				size.Height += barSizeMargin.Height;
			} else
			if (bVertical)
			{
				size.Width += barSizeMargin.Width;
			}

			// The bar never exceeds the remaining layout rectangle.
			size.Width = Math.Min (size.Width, pLayoutEventArgs.m_rect.Width);
			size.Height = Math.Min (size.Height, pLayoutEventArgs.m_rect.Height);
			pLayoutEventArgs.m_rectLastBarClient.Size = size;

			int nX = pLayoutEventArgs.m_rect.X;
			int nY = pLayoutEventArgs.m_rect.Y;

			// Horizontal bars: a Bottom bar sits at the bottom edge, and any other horizontal bar
			// advances m_rect.Y. Both shrink the remaining height. For example, Y=0 and H=300 with
			// a 40 top bar leaves Y=40 and H=260.
			if (bHorizontal)
			{
				int nSize = size.Height;
				int nEdge;

				if (m_eDock == DockArea.Bottom)
				{
					nY = pLayoutEventArgs.m_rect.Bottom - nSize;
					nEdge = pLayoutEventArgs.m_rect.Y - pLayoutEventArgs.m_rectBack.Y;
				} else
				{
					nEdge = pLayoutEventArgs.m_rectBack.Bottom;
					pLayoutEventArgs.m_rect.Y += nSize;
					if (pLayoutEventArgs.m_bCalcDraw)
					{
						// Without an internal line, the background moves by the thickness less the
						// adornment size; with one, its edge snaps to the new layout edge.
						if ((m_nFlags & BarFlags.InternalLine) == 0)
							pLayoutEventArgs.m_rectBack.Y += nSize - m_nAdornmentSize;
						else
							pLayoutEventArgs.m_rectBack.Y = pLayoutEventArgs.m_rect.Y;
					}
				}

				pLayoutEventArgs.m_rect.Height -= nSize;
				if (pLayoutEventArgs.m_bCalcDraw)
				{
					if ((m_nFlags & BarFlags.InternalLine) == 0)
						pLayoutEventArgs.m_rectBack.Height -= nSize - m_nAdornmentSize;
					else
					if (m_eDock != DockArea.Top)
						pLayoutEventArgs.m_rectBack.Height = pLayoutEventArgs.m_rect.Height + nEdge;
					else
						pLayoutEventArgs.m_rectBack.Height = nEdge - pLayoutEventArgs.m_rectBack.Y;
				}
			} else
			if (bVertical)
			{
				// Vertical bars mirror the horizontal case: Right sits at the right edge, and any
				// other vertical bar advances m_rect.X.
				int nSize = size.Width;
				int nEdge;

				if (m_eDock == DockArea.Right)
				{
					nX = pLayoutEventArgs.m_rect.Right - nSize;
					nEdge = pLayoutEventArgs.m_rect.X - pLayoutEventArgs.m_rectBack.X;
				} else
				{
					nEdge = pLayoutEventArgs.m_rectBack.Right;
					pLayoutEventArgs.m_rect.X += nSize;
					if (pLayoutEventArgs.m_bCalcDraw)
					{
						if ((m_nFlags & BarFlags.InternalLine) == 0)
							pLayoutEventArgs.m_rectBack.X += nSize - m_nAdornmentSize;
						else
							pLayoutEventArgs.m_rectBack.X = pLayoutEventArgs.m_rect.X;
					}
				}

				pLayoutEventArgs.m_rect.Width -= nSize;
				if (pLayoutEventArgs.m_bCalcDraw)
				{
					if ((m_nFlags & BarFlags.InternalLine) == 0)
						pLayoutEventArgs.m_rectBack.Width -= nSize - m_nAdornmentSize;
					else
					if (m_eDock != DockArea.Left)
						pLayoutEventArgs.m_rectBack.Width = pLayoutEventArgs.m_rect.Width + nEdge;
					else
						pLayoutEventArgs.m_rectBack.Width = nEdge - pLayoutEventArgs.m_rectBack.X;
				}
			}

			int nClientX = nX;
			int nClientY = nY;
			// With an External border, the client rectangle excludes the adornment insets and its
			// origin shifts by the left and top insets.
			if (m_eBorder == DockBorder.External)
			{
				pLayoutEventArgs.m_rectLastBarClient.Height -= m_rBack.top + m_rBack.bottom;
				pLayoutEventArgs.m_rectLastBarClient.Width -= m_rBack.left + m_rBack.right;
				nClientY += m_rBack.top;
				nClientX += m_rBack.left;
			}

			pLayoutEventArgs.m_rectLastBar.Location = new Point (nX, nY);
			pLayoutEventArgs.m_rectLastBar.Size = size;
			pLayoutEventArgs.m_rectLastBarClient.Location = new Point (nClientX, nClientY);

			// calcule the real bar rectangle    
			m_rcActualBarArea.Location = pLayoutEventArgs.m_rectLastBar.Location;
			m_rcActualBarArea.Size = size;

			// save real client rectangle;
			m_rcActualBarClient = pLayoutEventArgs.m_rectLastBarClient;
			m_ptActualBarAreaOffset = pLayoutEventArgs.m_rectLastBarClient.Location;

			return bSizeChanged;
		} // LayoutAutoSize

		protected internal void RecalcFrameLayout (bool bNeedAutoSize)
		{ 
			// An auto-sized bar is marked for adornment re-measuring and a best-size pass only
			// when the caller asks for it.
			if ( bNeedAutoSize && m_bAutoSize )
				m_nState |= ViewOptions.Outlined | ViewOptions.Gridded;

			// Relayout is suppressed while IgnoreLayout is nonzero or before an ambient is set.
			if (m_pAmbient != null && m_nIgnoreLayout == 0)
				m_pAmbient.RecalcLayout();
		}

		protected internal BarFlags Flags
		{
			get { return m_nFlags; }
			set { m_nFlags = value; }
		}

		internal ViewOptions State
		{
			get { return m_nState; }
			set { m_nState = value; }
		}

		protected int ExternalGap
		{
			get
			{
				// The getter yields 0 unless CompactPaint is set, but layout and Paint read the
				// field directly, so there the gap does not depend on CompactPaint.
				if ((m_nFlags & BarFlags.CompactPaint) == 0)
					return 0;
				return m_nExternalGap;
			}
			set { m_nExternalGap = value; }
		}

		protected Size InternalGap
		{
			get { return m_sizInternalGap; }
			set { m_sizInternalGap = value; }
		}

		protected bool Compact
		{
			get { return (m_nFlags & BarFlags.Compact) != 0; }
			set
			{
				// Changing Compact recomputes CompactPaint and repaints, but requests no relayout.
				if (value)
					m_nFlags |= BarFlags.Compact;
				else
					m_nFlags &= ~BarFlags.Compact;
				m_OnFrameInit ();
				Repaint ();
			}
		}

		protected TitleCollection Titles
		{
			get
			{
				// Created on first access and given this bar as its ambient.
				if (m_pTitleCollection == null)
				{
					m_pTitleCollection = new TitleCollection ();
					AmbientUtils.SetFrameAmbient (m_pTitleCollection, this);
				}
				return m_pTitleCollection;
			}
		}

		protected internal IAmbientDisplay Ambient
		{
			get { return m_pAmbient; }
		}

		protected bool PlotAreaOnly
		{
			get { return (m_nFlags & BarFlags.PlotAreaOnly) != 0; }
			set
			{
				// Unlike Compact, this setter also requests a relayout with auto sizing.
				if (value)
					m_nFlags |= BarFlags.PlotAreaOnly;
				else
					m_nFlags &= ~BarFlags.PlotAreaOnly;
				m_OnFrameInit ();
				RecalcFrameLayout (true);
			}
		}

		//
		// Paint
		//
		protected bool Paint(PaintBar paintBar, ref PaintInfo paintInfo)
		{
			// Paints the bar using the rectangles from the last layout. It returns false without
			// painting while the ambient is serializing. The method draws the frame and
			// background, derives the client rectangle, paints titles, calls PaintClient, and
			// finally shrinks paintInfo.r by the bar's thickness.
			if (m_pAmbient.IsSerializing)
				return false;

			Rectangle rOriginal = paintInfo.r;
			Region oldClip = null;
			Region newClip = null;

			// With the BarArea bit set, drawing uses the stored bar rectangle, and the caller's
			// rectangle is restored afterwards.
			if ((paintBar & PaintBar.BarArea) != 0)
				paintInfo.r = m_rcActualBarArea;

			// The frame pass is skipped only when ModeUnknown is set without ModeNormal.
			bool bPaintFrame;
			if ((paintBar & PaintBar.ModeUnknown) != 0)
				bPaintFrame = (paintBar & PaintBar.ModeNormal) != 0;
			else
				bPaintFrame = true;

			bool bHasOtherMargins = (paintBar & PaintBar.Background) != 0;
			bool bInternalBorder = m_eBorder == DockBorder.Internal;

			// The host background is painted only with the Background bit set and ModeNormal
			// clear, and for External borders only when BackColor is not fully opaque.
			bool bPaintHostBackground;
			if (!bHasOtherMargins || (paintBar & PaintBar.ModeNormal) != 0)
				bPaintHostBackground = false;
			else
			if (m_eBorder != DockBorder.External)
				bPaintHostBackground = true;
			else
				bPaintHostBackground = BackColor.A != 255;

			if (bPaintFrame)
			{
				// An External border adornment is drawn around the whole bar, but only at top
				// level.
				if (m_eBorder == DockBorder.External && (paintBar & PaintBar.TopLevelOnly) != 0)
				{
					Rectangle rBar = paintInfo.r;
					m_PaintAdornments (paintBar, AdornmentItem.Back, ref rBar, ref paintInfo, bHasOtherMargins);
				}

				// Outside normal mode, painting stops after the frame pass.
				if ((paintBar & PaintBar.ModeNormal) == 0)
					return true;
			} else
			if (bPaintHostBackground)
			{
				paintInfo.adornmentInfo.host.PaintBackground (ref paintInfo, ref paintInfo.r, m_eBorder);
			}

			paintInfo.adornmentBack = null;
			// The background is filled with BackColor when the Background bit is set and the
			// border is not Internal.
			if (bHasOtherMargins && !bInternalBorder)
				DrawingHelper.PaintAdornmentInfo (ref paintInfo, ref paintInfo.r, paintInfo.adornmentBack, BackColor);

			bool bHorizontal = IsHorizontal;
			bool bVertical = IsVertical;
			IAdornment pAdornment = paintInfo.adornment;

			if ((m_nState & ViewOptions.Outlined) != 0)
				OnCalculateAdornmentsSize (pAdornment);

			if ((m_nState & ViewOptions.Shown) != 0)
				OnCalculteTitlesSize (paintInfo.gx);

			Size sizeNear = new Size (0, 0);
			Size sizeFar = new Size (0, 0);
			Rectangle rClient = paintInfo.r;

			// In normal mode, an External border's insets come off the client rectangle.
			if ((paintBar & PaintBar.ModeNormal) != 0 && m_eBorder == DockBorder.External)
				m_rBack.DeflateRectangle (ref rClient);

			// Aligns the bar with the plot area by trimming the ambient's near and far margins
			// along the bar's length.
			if ((m_nFlags & BarFlags.PlotAreaOnly) != 0 && m_pAmbient != null)
			{
				m_pAmbient.GetMargins (ref sizeNear, ref sizeFar);
				if (bHorizontal)
				{
					rClient.X += sizeNear.Width;
					rClient.Width -= sizeNear.Width + sizeFar.Width;
				} else
				if (bVertical)
				{
					rClient.Y += sizeNear.Height;
					rClient.Height -= sizeNear.Height + sizeFar.Height;
				}
			}

			// Near and far margins along the length are the title margins, plus the adornment
			// insets for Internal borders. They are removed to get the content rectangle and added
			// back at the following step so the titles have room.
			sizeNear.Width = m_rMargins.left;
			sizeNear.Height = m_rMargins.top;
			sizeFar.Width = m_rMargins.right;
			sizeFar.Height = m_rMargins.bottom;

			if (bInternalBorder)
			{
				sizeNear.Width += m_rBack.left;
				sizeNear.Height += m_rBack.top;
				sizeFar.Width += m_rBack.right;
				sizeFar.Height += m_rBack.bottom;
			}

			if (bHorizontal)
			{
				rClient.X += sizeNear.Width;
				rClient.Width -= sizeNear.Width + sizeFar.Width;
			} else
			if (bVertical)
			{
				rClient.Y += sizeNear.Height;
				rClient.Height -= sizeNear.Height + sizeFar.Height;
			}

			// Compact bars shrink to the size the subclass reports in
			// GetCompactDisplaySizeAndLayout.
			if ((m_nFlags & BarFlags.Compact) != 0)
				m_GetAdjustedRect (paintInfo.gx, m_eDock, ref rClient);

			// The physical gap is taken off the thickness. The content is offset by the full gap
			// for Internal borders on Top or Left, and by half the gap otherwise. For example, a
			// gap of 6 on a non-internal top bar gives height -6 and Y +3.
			if (m_nExternalGap != 0)
			{
				int nGap = m_pAmbient.LogicalToPhysical (m_nExternalGap);
				int nOffset = bInternalBorder ? nGap : nGap / 2;

				if (bHorizontal)
				{
					rClient.Height -= nGap;
					if (!bInternalBorder || m_eDock == DockArea.Top)
						rClient.Y += nOffset;
				} else
				if (bVertical)
				{
					rClient.Width -= nGap;
					if (!bInternalBorder || m_eDock == DockArea.Left)
						rClient.X += nOffset;
				}
			}

			m_rcActualBarAreaAdornmentRect = rClient;

			if (bHorizontal)
			{
				rClient.X -= sizeNear.Width;
				rClient.Width += sizeNear.Width + sizeFar.Width;
			} else
			if (bVertical)
			{
				rClient.Y -= sizeNear.Height;
				rClient.Height += sizeNear.Height + sizeFar.Height;
			}

			// An Internal border adornment is drawn around the client rectangle with titles
			// included.
			if (bInternalBorder)
				m_PaintAdornments (paintBar, AdornmentItem.BackWithoutExternal, ref rClient, ref paintInfo, bHasOtherMargins);

			OnBarEvent (BarEvent.PrepareGraphics, paintInfo.gx);

			// In normal mode with a real Graphics, drawing is clipped to the paint rectangle. Both
			// the new clip and the saved old clip are disposed after PaintClient.
			if ((paintBar & PaintBar.ModeNormal) != 0 && paintInfo.gx.Graphics != null)
			{
				oldClip = paintInfo.gx.Clip;
				newClip = new Region (paintInfo.r);
				paintInfo.gx.Clip = newClip;
			}

			// Titles are painted in the border strips between rClient and rClient deflated by the
			// title margins; the content gets the inner rectangle.
			if (m_pTitleCollection != null)
			{
				Rectangle rInner = rClient;
				m_rMargins.DeflateRectangle (ref rInner);
				Rectangle[] rTitles = DrawingHelper.GetBorderRectanglesFromBounds (ref rClient, ref rInner, 0);
				m_pTitleCollection.PaintTitles (new MarkerPainter (paintInfo.gx), rTitles);
				rClient = rInner;
			}

			paintInfo.rClient = rClient;
			// The transparent fill changes no pixels, but it is issued with this bar as the
			// graphics' CurrentObject.
			paintInfo.gx.CurrentObject = this;
			paintInfo.gx.FillRectangle (Brushes.Transparent, rClient);
			paintInfo.gx.CurrentObject = null;
			bool bResult = PaintClient (paintBar, ref paintInfo);

			if (newClip != null)
			{
				paintInfo.gx.Clip = oldClip;
				if (oldClip != null)
					oldClip.Dispose ();
				newClip.Dispose ();
			}

			if ((paintBar & PaintBar.BarArea) != 0)
				paintInfo.r = rOriginal;

			// paintInfo.r loses the bar's thickness so the caller's next bar paints in the
			// remainder, mirroring layout: Top and Left bars also move the origin.
			if (IsHorizontal)
			{
				int nHeight = m_rcActualBarArea.Height;
				if (m_eDock == DockArea.Top)
					paintInfo.r.Y += nHeight;
				paintInfo.r.Height -= nHeight;
			} else
			if (IsVertical)
			{
				int nWidth = m_rcActualBarArea.Width;
				if (m_eDock == DockArea.Left)
					paintInfo.r.X += nWidth;
				paintInfo.r.Width -= nWidth;
			}

			return bResult;
		} // Paint()

		/// <summary>
		/// Shrinks rect to the subclass's compact size and places it by the preferred layout. When
		/// IsRightOrBottomDock is true, the width and X change; otherwise the height and Y. If the
		/// needed size exceeds rect, rect is left unchanged.
		/// </summary>
		private void m_GetAdjustedRect( IGraphicsEx gx, DockArea eDock, ref Rectangle rect )
		{ 
			int nWidth, nEnd;
			ContentLayout eDisplayLayout;
			Size sizMinimun;

			sizMinimun = this.GetCompactDisplaySizeAndLayout( gx, rect, out eDisplayLayout );

			if ( DrawingHelper.IsRightOrBottomDock( eDock ) )
			{
				nWidth = Math.Max( sizMinimun.Width, this.m_nHandleSize );
				if ( nWidth > rect.Width )
					return;
				nEnd = rect.Right;
				rect.Width = nWidth;
			} else
			{
				nWidth = sizMinimun.Height;
				if ( nWidth > rect.Height )
					return;
				nEnd = rect.Bottom;
				rect.Height = nWidth;
			} // end if

			switch ( eDisplayLayout )
			{
				case ContentLayout.Near:
					break;

				case ContentLayout.Far:
					if ( DrawingHelper.IsRightOrBottomDock( eDock ) )
						rect.X = nEnd - nWidth;
					else
						rect.Y = nEnd - nWidth;
					break;

				case ContentLayout.Center:
					// For example, Y=10, Bottom=110 and a height of 40 give Y += (110-10-40+1)/2 =
					// 30, so Y=40.
					if ( DrawingHelper.IsRightOrBottomDock( eDock ) )
						rect.X += ( nEnd - rect.X - nWidth + 1 ) / 2;
					else
						rect.Y += ( nEnd - rect.Y - nWidth + 1 ) / 2;
					break;
			} // switch
		} // m_GetAdjustedRect()

		protected int	IgnoreLayout
		{
			get { return m_nIgnoreLayout; }
			set { m_nIgnoreLayout = value; }
		}

		protected Rectangle PaintRectangle
		{
			get { return m_rcActualBarAreaAdornmentRect; }
		}
		/// <summary>
		/// AddToFrame method. Do not use, is for internal use only.
		/// </summary>
		void IDockableBar.AddToFrame (IFrame frame) {
			// The counter is raised around Init so relayout requests made by the subclass during
			// Init do not reach the ambient.
			m_nIgnoreLayout++;
			m_pFrame = frame;
			OnBarEvent (BarEvent.Init, null);
			m_nIgnoreLayout--;
		}

		int IDockableBar.ExternalGap {
			get { 
				return ExternalGap;
			}
		}

		/// <summary>
		/// Frame property in IDockableBar interface.
		/// </summary>
		IFrame IDockableBar.Frame {
			get {
				return m_pFrame;
			}
		}

		internal bool IsVertical { get { return m_eDock == DockArea.Left || m_eDock == DockArea.Right; } }
		internal bool IsHorizontal  { get { return m_eDock == DockArea.Top || m_eDock == DockArea.Bottom; } }

		void IRequiresFrameAmbient.SetAmbient(IFrameAmbient ambient) {
			m_pAmbient = ambient;
			// Re-assigning Visible triggers a relayout and VisibleChanged now that an ambient
			// exists.
			Visible = m_bVisible;
		}

		Font IAmbientDisplay.AmbientFont {
			get {
				if (m_pAmbient != null)
					return m_pAmbient.AmbientFont;
				else
					return null;
			}
		}

		void IAmbientDisplay.Repaint() {
			Repaint();
		}

		Color IAmbientDisplay.GetElementColor(ElementColor colorType) {
			return m_pAmbient.GetElementColor (colorType);
		}

		int IAmbientDisplay.LogicalToPhysical(int logicalSize) {
			return m_pAmbient.LogicalToPhysical( logicalSize );
		}

		void IAmbientDisplay.ShowContextMenu( Point loc, IUIObject uiobject, bool hasMembers ) {
		}

		void IFrameAmbient.UpdateMargin(RepaintFlags flags) {
			// When the flags include layout bits, titles are marked for re-measuring and
			// auto-sized bars for a best-size pass, then layout and client area are updated. Every
			// call repaints.
			if ( ( flags & LayoutRepaintFlags ) != 0 )
			{
				m_nState |= ViewOptions.Shown;
				if ( m_bAutoSize )
					m_nState |= ViewOptions.Gridded;
				RecalcFrameLayout (true);
				OnBarEvent( BarEvent.ChangeClient, true );
			}
			Repaint ();
		}

		void IFrameAmbient.GetMargins( ref Size sizMargin, ref Size sizMarginToSerialize ) {
			// This bar reports zero margins to the objects that use it as their ambient.
			sizMargin.Width = sizMargin.Height = 0;
			sizMarginToSerialize.Width = sizMarginToSerialize.Height = 0;
		}

		bool IFrameAmbient.IsSerializing {
			get {
				return m_pAmbient.IsSerializing;
			}
		}

		void IAmbientDisplay.RecalcLayout() {
			if ( m_pAmbient != null )
				m_pAmbient.RecalcLayout();
		}

		protected virtual bool DefaultVisible {
			get {
				return false;
			}
		}

		// this virtual method returns the button size as a minimum wxh and the preferred Dock Layout Near/Center/Far
		protected virtual Size GetCompactDisplaySizeAndLayout( IGraphicsEx gx, Rectangle r, out ContentLayout layout) {
			// The default asks for no minimum size and near alignment; subclasses override it for
			// compact display.
			layout = ContentLayout.Near;
			return Size.Empty;
		}

		[ NotifyParentProperty(true), EldevexDescription("DockableBar.BackColor") ]
		public Color BackColor {
			get {
				return m_colAmbientBackColor.Get( m_pAmbient );
			}
			set {
				m_colAmbientBackColor.Set( value );
				Repaint();
			}
		}

		[ NotifyParentProperty(true), EldevexDescription("DockableBar.Border") ]
		public DockBorder Border {
			get { return m_eBorder; }
			set {
				m_eBorder = value;
				m_OnFrameInit();
				RecalcFrameLayout (true);
			}
		}
		
		#pragma warning disable 0067
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ZOrder {
			get { return m_nZOrder;}
			set { m_nZOrder = value; RecalcFrameLayout (true); }
		}
		#pragma warning restore 0067

		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public bool ShouldSerializeBackColor() {
			// Only a color set explicitly on this bar is serialized.
			return !m_colAmbientBackColor.IsFromAmbient;
		}

		public void ResetBackColor()
		{
			// Goes through the BackColor setter, so it also repaints.
			BackColor = Color.Empty;
		}

		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public bool ShouldSerializeVisible() {
			return m_bVisible != DefaultVisible;
		}
		
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public bool ShouldSerializeBorder() {
			return Border != DefaultDockBorder;
		}

		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public bool ShouldSerializeDock() {
			return Dock != DefaultDock;
		}

		[Browsable ( false )]
		public event EventHandler VisibleChanged;

		/// <summary>
		/// Raises the VisibleChanged event.
		/// </summary>
		protected virtual void OnVisibleChanged(EventArgs e) {
			// Raised by the Visible setter after the relayout request.
			if (VisibleChanged != null)
				VisibleChanged (this, e);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		protected DockableBar(ElementColor backColor) { m_init( backColor ); }

		/// <summary>
		/// Serialize method.
		/// </summary>
		protected void Serialize(bool saving, IPersistBase pers) { m_Serialize(saving, pers); }

		/// <summary>
		/// Returns a IGraphicsEx like a Graphics class.
		/// </summary>
		protected static IGraphicsEx CreateGraphics() {
            // Graphics for the screen (window handle zero); the caller owns and disposes it, as
            // OnCalculteTitlesSize does.
            return new DravoTec.WebForms.Internal.GraphicsEx(System.Drawing.Graphics.FromHwnd(IntPtr.Zero));
		}

		/// <summary>
		/// Returns the Control.
		/// </summary>
		protected object Control {
			get { return null; }
		}

		/// <summary>
		/// Returns the Display Rectangle.  Do not use, is for internal use only.
		/// </summary>
		internal Rectangle DisplayRectangle {
			get {
				// The stored size with adornment insets and title margins removed; a 0x0 size is
				// returned unchanged.
				Rectangle r = new Rectangle (0, 0, m_nWidth, m_nHeight);
				if (m_nWidth != 0 || m_nHeight != 0)
					DeflateByMargins (ref r, true);
				return r;
			}
		}

		/// <summary>
		/// Refreshed the Control.
		/// </summary>
		protected internal void Repaint() { if (m_pAmbient != null) m_pAmbient.Repaint(); }

		/// <summary>
		/// Refreshed the specified control portion.
		/// </summary>
		protected internal void Repaint(Rectangle r) { Repaint(); }
		
		/// <summary>
		/// Gets the Id that is used for serialization.
		/// </summary>
		/// <returns>The Id_Bar_ZOrder string format</returns>
		protected string GetId() {
			// For example, ZOrder 3 gives "D,3"; the invariant culture keeps the digits
			// independent of locale.
			return string.Format(CultureInfo.InvariantCulture, "{0},{1}", 'D', ZOrder);
		}


		/// <summary>
		/// Calculates every size. Do not use, is for internal use only.
		/// </summary>
		void IDockableBar.RecalcLayout(BarLayoutEventArgs args) {
			// The laid-out size is written back, so the next pass starts from it and Width and
			// Height report it. ChangeClient then lets the subclass update its inner region.
			LayoutAutoSize (args, new Size (m_nWidth, m_nHeight));
			m_nWidth = args.m_rectLastBar.Size.Width;

			m_nHeight = args.m_rectLastBar.Size.Height;
			OnBarEvent( BarEvent.ChangeClient, true );	// calc the inner region
		}

		/// <summary>
		/// Paint the element. Do not use, is for internal use only.
		/// </summary>
		bool IDockableBar.Paint (PaintBar paintBar,ref PaintInfo paintInfo)
			{ return Paint (paintBar, ref paintInfo); }
		
		/// <summary>
		/// IDockableBar interface, PaintTest performs the visible condition.
		/// </summary>
		bool IDockableBar.PaintTest (PaintBar paintBar) {
			// Active elements always paint; other bars paint unless InteractiveOnly is set.
			if ( ( paintBar & PaintBar.ActiveElement ) != 0 )
				return true;

			return ( m_nFlags & BarFlags.InteractiveOnly ) == 0; // this flag is for insert modes
		}

		/// <summary>
		/// Sends an event to the element. Do not use, is for internal use only.
		/// </summary>
		int IDockableBar.BarEvent(BarEvent e, object param) { return OnBarEvent (e, param); }

		/// <summary>
		/// Returns the underlaying control object. Always null - it is unused in dockable bar.
		/// </summary>
		object IDockableBar.Control { get { return null; } }

		/// <summary>
		/// IHitTest interface, HitTest performs a hittest in the current position.
		/// </summary>
		IHitTestElement IHitTest.HitTest(int x, int y) {
			return null;
		}
					
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AutoSize {
			get { return m_bAutoSize;}
			set {
				// Toggles only the best-size marker; no relayout is requested.
				m_bAutoSize = value;
				if ( m_bAutoSize )
					m_nState |= ViewOptions.Gridded;
				else
					m_nState &= ~ViewOptions.Gridded;
			}
		} // AutoSize

		[ NotifyParentProperty(true), EldevexDescription("DockableBar.Visible"), DefaultValue(false) ]
		public virtual bool Visible { 
			get {
				return m_bVisible;
			}
			set {
				// Relayout does not force auto sizing here.
				m_bVisible = value;
				RecalcFrameLayout( false );
				OnVisibleChanged(EventArgs.Empty);
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Width {
			get { return m_nWidth;}
			set {
				// Setting a size turns auto sizing off first, so the flag passed to
				// RecalcFrameLayout has no effect on the state bits. Width and Height behave alike
				// despite passing different values.
				AutoSize = false;
				m_nWidth = value;
				OnBarEvent (BarEvent.ChangeClient, true);

				RecalcFrameLayout (true);
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Height {
			get { return m_nHeight;}
			set { 
				AutoSize = false;
				m_nHeight = m_nHeight = value;
				OnBarEvent (BarEvent.ChangeClient, true);

				RecalcFrameLayout (false);
			}
		}

		[ NotifyParentProperty(true), EldevexDescription("DockableBar.Docked") ]
		public DockArea Dock { 
			get { return m_eDock;}
			// Requests a relayout so the bar moves to its new edge.
			set { m_eDock = value;
				RecalcFrameLayout (false); // calculate the correct layout for the Dock position
			}
		}
	} // class DockableBar
} // namespace DravoTec.WebForms
