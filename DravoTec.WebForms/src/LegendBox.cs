/*
 * Builds and paints a chart legend as a dockable bar: it measures the legend item collections that
 * the ambient supplies, picks a rows-by-columns grid that fits the docked area, and draws each
 * item's value text next to a key name or a marker. CalcLayout, helped by CalcItems and
 * GetOptimalBars, fills the shared layout fields (item count and size, key width, marker size,
 * margins, rows, columns). GetDisplaySize, GetCol, InnerPaint and PaintItems then read those
 * fields, so layout must run before sizing or painting. A Recalc bit in workFlags marks the layout
 * stale: ambient changes, dock and size events and several setters set it, and CalcLayout clears
 * it. Layout and painting both walk the same filtered, sorted list from GetParts, so the items
 * measured are the items painted. Optional attributes, set per collection or per item, can hide
 * items, recolor text or change the font style.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.ComponentModel.Design;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// Class for specifying the properties of the <see cref="Chart"/> legend box.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ToolboxItem(false)]
	public sealed class LegendBox: DockableBar, IRequiresAmbient, IPersistable, IDisposable, IUIObject
	{
		/// <summary>
		/// Used as the default MarginY and as the lower bound for itemMargin, which CalcLayout
		/// keeps at no less than this plus one.
		/// </summary>
		private const int kInternalGap = 7;
		private const int kDefaultMarginX = 5;
		/// <summary>
		/// Given to ExternalGap in the constructor; GetOptimalBars subtracts ExternalGap when
		/// HidePartial is set.
		/// </summary>
		private const int kToolLeft = 10;
		private IAmbient ambient;
		/// <summary>
		/// Total count of visible items across all parts, summed by CalcItems; zero makes
		/// GetOptimalBars return an empty grid, and then InnerPaint paints nothing.
		/// </summary>
		private int itemCount;
		/// <summary>
		/// Width of the key column placed beside each value: the widest key name plus margin, or
		/// three marker sizes, plus half an item margin. CalcLayout adds it into itemWidth.
		/// </summary>
		private int keyWidth;
		/// <summary>
		/// Grid size, written only by GetOptimalBars with clamping through CalcLayout; BestSize
		/// compares its own unclamped result against these.
		/// </summary>
		private int columns;
		private int rows;
		private int itemWidth;
		private int itemHeight;
		/// <summary>
		/// Set to the font height; CalcLayout adds it once to itemHeight as row spacing, and
		/// GetDisplaySize subtracts it so the last row carries no trailing gap.
		/// </summary>
		private int itemInternalGap;
		private int itemMargin;
		private int markerSize;
		private LegendBoxStyles flags;
		private AmbientColor textColor;
		private AmbientFont font;
		private ContentLayout contentLayout;			// layout when in compact mode
		/// <summary>
		/// Holds the Recalc bit (layout is stale) and the DockChanged bit (a dock change is waiting
		/// for the next ChangeClient event).
		/// </summary>
		private LayoutFlags workFlags;
		private Rectangle clientRect;					// re-calc at PaintClient
		private CustomLegendItemCollection items;
		private LegendItemAttributesCollection itemAttributes;
		private int marginX, marginY;
		private SeriesPointIndex legendIndex;
		private HighlightLegendAttributes highlight;

		///<summary>
		/// Constructor for LegendBox.
		///</summary>
        public LegendBox() : this(null) { }

        /// <summary>
        /// The ambient may be null, as it is from the public constructor, until SetAmbient supplies
        /// one. Repaint and CalcLayout do nothing without it.
        /// </summary>
        internal LegendBox(IAmbient ambient)
			: base(ElementColor._LegendBox)
		{
			this.ambient = ambient;
			this.flags = LegendBoxStyles.ShowMenu;
			this.contentLayout = ContentLayout.Center;
			this.textColor = new AmbientColor(ElementColor._LegendBoxText);
			this.font = new AmbientFont();
			// Starting as stale makes the first paint or size query build the layout.
			this.workFlags = LayoutFlags.Recalc;

			PlotAreaOnly = true;
			AutoSize = true;
			Dock = DockArea.Bottom;
			// Keeps the rule that Compact is true whenever contentLayout is not Spread, matching
			// the Center default set above; Serialize and the ContentLayout setter keep the same
			// rule.
			Compact = true;		// most used by default
			Border = DockBorder.Sunken;
			ExternalGap = kToolLeft;
			Flags |= BarFlags.SupportTitles;

			// Margins are logical units; every use converts them through ScaleInfo and doubles
			// them to count both sides.
			marginX = kDefaultMarginX;
			marginY = kInternalGap;
			ZOrder = 30;
		}

		/// <summary>
		/// Passes the new ambient on to both child collections, which may still be null here, and
		/// marks the layout stale because font, color and scale come from the ambient.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
			AmbientUtils.SetAmbient(this.itemAttributes, ambient);
			AmbientUtils.SetAmbient(this.items, ambient);

			workFlags |= LayoutFlags.Recalc;
		}

		/// <summary>
		/// One method both stores and loads, depending on store; on load each parent.Serialize call
		/// returns the read value, which is assigned back. CustomItems is read only from file
		/// version 3 and PlotAreaOnly only from version 4, so older files keep the current values.
		/// </summary>
		void IPersistable.Serialize(bool store, IPersistBase parent)
		{
			base.Serialize(store, parent);
			this.font.Serialize("Font", parent);
			this.contentLayout = (ContentLayout)parent.Serialize("ContentLayout", (Enum)this.contentLayout, (Enum)ContentLayout.Center);
			this.flags = (LegendBoxStyles)parent.Serialize("Flags", (Enum)this.flags, (Enum)LegendBoxStyles.ShowMenu);
			this.textColor.Serialize("TextColor", parent);
			this.highlight = (HighlightLegendAttributes)parent.Serialize("Highlight", (object)this.highlight, "HighlightLegendAttributes", ObjFlags.None);
			parent.Serialize("MarginX", ref this.marginX, kDefaultMarginX);
			parent.Serialize("MarginY", ref this.marginY, kInternalGap);
			this.itemAttributes = (LegendItemAttributesCollection)parent.Serialize("ItemAttributes", (object)this.itemAttributes, "LegendItemAttributesCollection", ObjFlags.AlwaysRead);
			if (parent.FileVersion >= 3)
				this.items = (CustomLegendItemCollection)parent.Serialize("CustomItems", (object)this.items, "CustomLegendItemCollection", ObjFlags.AlwaysRead);
			if (parent.FileVersion >= 4)
			{
				// PlotAreaOnly is a property, so it goes through a local for the ref call and is
				// written back only on load.
				bool plotAreaOnly = PlotAreaOnly;
				parent.Serialize("PlotAreaOnly", ref plotAreaOnly, true);
				if (!store)
					PlotAreaOnly = plotAreaOnly;
			}
			// After loading, Compact is derived again from the loaded layout so the two stay
			// consistent.
			if (!store)
				Compact = (contentLayout != ContentLayout.Spread);
		}

		/// <summary>
		/// See <see cref="Element.Dispose"/>.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			this.font.Dispose();
			DrawingHelper.DisposeIfPossible(this.items);
		}

		/// <summary>
		/// Does nothing while no ambient is attached.
		/// </summary>
		private void Repaint(RepaintFlags flags)
		{
			if (ambient != null)
				ambient.Repaint(flags);
		}

		/// <summary>
		/// See <see cref="Element.OnBarEvent"/>.
		/// </summary>
		protected override int OnBarEvent(BarEvent barEvent, object param)
		{
			// Every event returns 0. Only visibility, dock, client, size, graphics preparation and
			// best-size requests do work; the other listed events are ignored.
			switch (barEvent)
			{
				case BarEvent.VisibleChanged:
				{
					Repaint(RepaintFlags.Layout);
					break;
				}

				case BarEvent.ChangeDock:
				{
					// Recalc is set right away, and DockChanged makes the next ChangeClient force
					// Recalc even when its parameter is false.
					this.workFlags |= LayoutFlags.Recalc | LayoutFlags.DockChanged;
					break;
				}

				case BarEvent.ChangeClient:
				{
					// Either a true parameter or a waiting dock change marks the layout stale, and
					// the DockChanged bit is used up at that point.
					if ((bool)param || (this.workFlags & LayoutFlags.DockChanged) != 0)
					{
						this.workFlags |= LayoutFlags.Recalc;
						this.workFlags &= ~LayoutFlags.DockChanged;
					}
					break;
				}

				case BarEvent.Init:
				case BarEvent.SetDoubleBuffer:
				case BarEvent.ShowContextMenu:
				case BarEvent.ParentVisible:
				case BarEvent.ChangeColors:
				case BarEvent.Repaint:
				{
					break;
				}

				case BarEvent.PrepareGraphics:
				{
					if (ambient != null)
						ambient.PrepareGraphics(param as IGraphicsEx);
					break;
				}

				case BarEvent.SizeChanged:
				{
					// A nonzero parameter also triggers a repaint; the layout is marked stale for
					// any size change.
					if ((int)param != 0)
						Repaint();
					this.workFlags |= LayoutFlags.Recalc;
					break;
				}

				// Runs a full layout on the offered size to refresh item metrics, then computes an
				// unclamped grid for the requested dock position inside the size less both
				// margins. For example, 400x100 with margins 5 and 7 at scale 1 leaves 390x86.
				// When that grid differs from the stored clamped one, Recalc is set again, because
				// CalcLayout had cleared it.
				case BarEvent.BestSize:
				{
					BarBestSize bs = (BarBestSize)param;
					Size availableSize = bs.sizeAvail;
					Rectangle rc = new Rectangle(0, 0, availableSize.Width, availableSize.Height);
					CalcLayout(bs.gx, ref rc, bs.printing);
					int marginX = ambient.ScaleInfo.LogicalToPhysical(this.marginX * 2);
					int marginY = ambient.ScaleInfo.LogicalToPhysical(this.marginY * 2);
					availableSize.Width -= marginX;
					availableSize.Height -= marginY;
					int layoutColumns, layoutRows;
					GetOptimalBars(bs.nDockPos, ref availableSize, out layoutRows, out layoutColumns, false);

					bs.size = GetDisplaySize(layoutColumns, layoutRows);
					if (layoutRows != this.rows || layoutColumns != this.columns)
						this.workFlags |= LayoutFlags.Recalc;
					break;
				}
			}
			return 0;
		}

		/// <summary>
		/// See <see cref="Bar.PaintClient"/>.
		/// </summary>
		protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo)
		{
			// Rebuilds the layout only when it is stale and the paint request asks for
			// recalculation. Passing rMain lets the scale info take the main rectangle into
			// account.
			IGraphicsEx gx = paintInfo.gx;
			bool printing = (paint & PaintBar.Printing) != 0;
			Rectangle innerRect = paintInfo.rClient;

			if ((workFlags & LayoutFlags.Recalc) != 0 && (paint & PaintBar.Recalc) != 0)
				CalcLayout(gx, ref innerRect, printing, ref paintInfo.rMain);

			return InnerPaint(gx, innerRect);
		}

		/// <summary>
		/// See <see cref="Bar.GetCompactDisplaySizeAndLayout"/>.
		/// </summary>
		protected override Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, Rectangle r, out ContentLayout layout)
		{
			// Unlike PaintClient, this rebuilds whenever the layout is stale, whatever the paint
			// flags say, and reports the current content layout.
			if ((workFlags & LayoutFlags.Recalc) != 0)
				CalcLayout(gx, ref r, false);

			layout = contentLayout;
			return GetDisplaySize(this.columns, this.rows);
		}

		/// <summary>
		/// Width is columns times itemWidth plus both margins plus 1. Height is rows times
		/// itemHeight plus both margins, minus one internal gap, plus 1. Example: 3 columns of 80
		/// with marginX 5 gives 240+10+1=251; 2 rows of 30 (font 15 plus gap 15) with marginY 7
		/// gives 60+14-15+1=60.
		/// </summary>
		private Size GetDisplaySize(int logicalCX, int logicalCY)
		{
			int lx = ambient.ScaleInfo.LogicalToPhysical(this.marginX*2);
			int ly = ambient.ScaleInfo.LogicalToPhysical(this.marginY*2);
			return new Size(logicalCX * this.itemWidth + lx + 1,
				logicalCY * this.itemHeight + ly - this.itemInternalGap + 1);
		}

		#region IHitTestElement Members

		HitType IHitTestElement.HitType
		{
			// With a legend index the hit counts as a legend icon; otherwise it counts as the
			// element itself.
			get	{ return (this.legendIndex == null) ? HitType.Element : HitType.LegendIcon; }
		}

		object IHitTestElement.ContextData
		{
			get	{ return this.legendIndex; }
		}

		#endregion

		#region IUIObject Members

		int IUIObject.GetCommandMenu()
		{
			// Finds the dock command for the current side by offsetting ToolLeft by the DockArea
			// value, and checks it.
			CommandId dockId = CommandId.ToolLeft + (int)this.Dock;
			ICommand dock = ambient.GetCommand(dockId);
			dock.Checked = true;
			return 99;
		}

		void IUIObject.OnCommandEvent(object clientData, CommandsEventArgs arg, ref bool repaint)
		{
			CommandId cmd = (CommandId)arg.nID;
			switch (cmd)
			{
				case CommandId.Font:
				{
					Font = DrawingHelper.PassThroughFont(Font, ref repaint);
					break;
				}
				// A dock command carries its target DockArea in nID2.
				case CommandId.ToolLeft:
				{
					Dock = (DockArea)arg.nID2;
					return;
				}
			}
		}

		string IUIObject.GetString(UIString id)
		{
			switch (id)
			{
				// Only the element name is answered; every other request gets null.
				case UIString.ElementName:	 return GetId();
			}
			return null;
		}

		object IUIObject.GetValue(UIValue id)
		{
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		#endregion

		#region Paint Component

		/// <summary>
		/// Returns true without painting when the grid is empty, and false after painting. The row
		/// and column counters are shared across all parts, so the parts flow one after another
		/// through a single grid rather than each starting a new one.
		/// </summary>
		private bool InnerPaint(IGraphicsEx gx, Rectangle client)
		{
			if (this.rows == 0 || this.columns == 0)
				return true;

			Rectangle rFrame = client;
			ScaleInfoBase scale = ambient.ScaleInfo;
			int marginX = scale.LogicalToPhysical(this.marginX);
			int marginY = scale.LogicalToPhysical(this.marginY);
			// rFrame keeps the unshrunk area, and its bottom is the clipping limit in PaintItems;
			// the inner client rectangle loses one margin on each side.
			client.Inflate(-marginX, -marginY);

			this.clientRect = client;
			
			MarkerPainter dp = new MarkerPainter(ambient as Chart, gx);
			dp.AttributesGlobal.markerSize = (short) this.markerSize;

			Rectangle r = Rectangle.Empty, rText = Rectangle.Empty;
			
			r.X = rText.X = client.X;
			r.Y = rText.Y = client.Y;
			int columnWidth, rowHeight;
			GetCol(client, out columnWidth, out rowHeight);

			DrawTextStyles styles = DrawTextStyles.None;
			if ((this.flags & LegendBoxStyles.Wordbreak) != 0)
				styles |= DrawTextStyles.WordBreak;
			else
				styles |= DrawTextStyles.SingleLine;

			// In Left layout with single-line text, rows may be taller than an item (see GetCol),
			// so items are centered vertically within them.
			if (contentLayout == ContentLayout.Left && (this.flags & LegendBoxStyles.Wordbreak) == 0)
				r.Y += (rowHeight - this.itemHeight) / 2;

			// Left to right, the value text starts after the key column; right to left, the key
			// column sits after the text.
			if (!IsRightToLeft)
				r.X += this.keyWidth;

			int row = 0, col = 0;
			foreach (ILegendItemCollection sc in GetParts())
				PaintItems(dp, sc, client, ref r, ref rText, ref row, ref col, columnWidth, rowHeight, styles, ref rFrame);

			dp.ReleaseResources();
			return false;
		}

		/// <summary>
		/// Returns true when the painter is in detecting mode and DetectCheck reports a hit.
		/// Part-level attributes may replace the text color and font. Each item then draws its
		/// value, then its key name or marker, and moves r to the next grid cell.
		/// </summary>
		private bool PaintItems(MarkerPainter dp, ILegendItemCollection sc, Rectangle client,
			ref Rectangle r, ref Rectangle rText, ref int row, ref int col, int iColumnWidth,
			int iRowHeight, DrawTextStyles textAlign, ref Rectangle rPart)
		{
			bool detected = false;
			bool useMarkerHeight = false;
			int markerHeight = 0;
			int bottom = rPart.Bottom;

			Font font = Font;
			Font baseFont = font;
			bool fontCreated = false;

			Color textColor;
			// Monochrome charts always use black legend text.
			if (dp.IsStyle(ChartStyles.Monochrome))
				textColor = Color.Black;
			else
				textColor = TextColor;

			bool inverted = false;
			if (this.itemAttributes != null)
			{
				LegendItemAttributes partAttributes = this.itemAttributes.GetItem((ILegendBoxItemCollection)sc);
				if (partAttributes != null)
				{
					SetLegendAttributes(partAttributes, ref textColor, ref font);
					// SetLegendAttributes creates a new Font only when it changes the style, so a
					// different reference means this method owns that font and must dispose it at
					// the end.
					if (!object.ReferenceEquals(font, baseFont))
					{
						fontCreated = true;
						baseFont = font;
					}
					inverted = partAttributes.Inverted;
				}
			}

			StringAlignment hAlign = IsRightToLeft ? StringAlignment.Far : StringAlignment.Near;
			StringAlignment vAlign = StringAlignment.Near;
			dp.InitializeScale(false);
			// The collection can ask for markers as tall as a row; otherwise markerHeight stays 0.
			sc.BeforeLoop(dp, inverted, true, ref useMarkerHeight);
			if (useMarkerHeight)
				markerHeight = iRowHeight;

			// The row height is clipped to what is left above the frame bottom.
			r.Height = Math.Min(iRowHeight, bottom - r.Y);
			rText.Y = r.Y;
			rText.Height = r.Height;
			// With HidePartial, a part whose first row would not fit fully, not counting the
			// trailing gap, is skipped entirely.
			if ((this.flags & LegendBoxStyles.HidePartial) != 0 && r.Y + iRowHeight - this.itemInternalGap > bottom)
				return detected;

			DrawText dt = new DrawText(textColor, hAlign, vAlign, textAlign);
			DrawText render = new DrawText(textColor, StringAlignment.Near, StringAlignment.Near);
			// see comment at hilghighFlag
			dp.m_flags |= PaintMarkFlags.NoHighlightAttr;
			IGraphicsEx g = dp.m_gx;

			string name, value;
			ILegendBoxItem item;
			int nIndex;
			while (sc.NextItem(dp, false, out name, out value, out item, out nIndex))
			{
				#region Inner Loop

				// Items with no value text are skipped without using up a grid cell.
				if (string.IsNullOrEmpty(value))
					continue;

				if (r.Y > client.Bottom)
					break;

				Color itemColor = textColor;
				if (this.itemAttributes != null)
				{
					LegendItemAttributes attributes = this.itemAttributes.GetItem((ILegendBoxItemCollection)sc, nIndex);
					if (attributes != null)
					{
						// Hidden items are skipped without using up a cell, matching the count
						// reduction in ItemsCount.
						if (!attributes.Visible)
							continue;
						SetLegendAttributes(attributes, ref itemColor, ref font);
					}
				}

				// Text width is the column less the key column, clipped to the client's right
				// edge. Example: column 120, keyWidth 40, r.X 440, right edge 500 gives
				// min(80,60)+1=61. Right to left, the key width is taken off after clipping.
				if (hAlign != StringAlignment.Far)
					r.Width = Math.Min(iColumnWidth - this.keyWidth, client.Right - r.X) + 1;
				else
					r.Width = Math.Min(iColumnWidth, client.Right - r.X) - this.keyWidth + 1;

				if (dp.m_highlightState == HighlightState.Dimmed)
					itemColor = dp.DimmedColor(itemColor);

				// When detecting, the text area is filled with the painter's fill brush instead of
				// drawing the text; the key name is handled the same way below.
				if (!dp.m_bDetecting)
					dt.DrawString(g, font, value, ref r, itemColor);
				else
				{
					Size textSize = g.MeasureString(value, font).ToSize();
					Rectangle messageRectangle = DrawingHelper.AlignRectangle(ref r, ref textSize, hAlign, vAlign, false, hAlign == StringAlignment.Far);
					g.FillRectangle(dp.m_brushFill, messageRectangle);
				}

				if (sc.HasKeyLegends)
				{
					// The colon goes on the side facing the value text.
					if (hAlign != StringAlignment.Far)
						name += ":";
					else
						name = ":" + name;

					if (hAlign != StringAlignment.Far)
					{
						// Left to right, the key sits in the keyWidth column just left of the
						// value, indented by a quarter item margin; right to left, it starts one
						// item margin past the value's right edge.
						rText.X = r.Left - this.keyWidth + this.itemMargin / 4;
						rText.Width = Math.Min(this.keyWidth, client.Right - rText.X) - 1;
					}
					else
					{
						rText.X = r.Right + this.itemMargin;
						rText.Width = Math.Min(this.keyWidth, client.Right - rText.X) - 1 - this.itemMargin / 4;
					}

					if (!dp.m_bDetecting)
						render.DrawString(g, font, name, ref rText, itemColor);
					else
					{
						Size nameSize = g.MeasureString(name, font).ToSize();
						Rectangle nameRectangle = DrawingHelper.AlignRectangle(ref rText, ref nameSize, StringAlignment.Near, StringAlignment.Near, false, hAlign == StringAlignment.Far);
						g.FillRectangle(dp.m_brushFill, nameRectangle);
					}
				}
				else if ((this.flags & LegendBoxStyles.NoColor) == 0)
				{
					int markerX;
					if (hAlign != StringAlignment.Far)
						markerX = r.X - (this.keyWidth + this.itemMargin / 2) / 2;
					else
						markerX = Math.Max(r.Right + this.itemMargin, client.X) + this.markerSize - this.itemMargin / 4;
					int markerY = r.Y + this.markerSize;
					dp.DrawMarkerAt(markerX, markerY, this.markerSize, markerHeight, sc.DrawLine(dp));
				}

				// An item-level font replaces the part font only for that item; it is disposed
				// here so the next item starts from the part font again.
				if (!object.ReferenceEquals(font, baseFont))
				{
					font.Dispose();
					font = baseFont;
				}

				// Detection stops at the first hit so the caller can report it.
				if (dp.m_bDetecting && dp.DetectCheck())
				{
					detected = true;
					break;
				}

				// Moves to the next column. After the last column, X returns to the client's left
				// edge (plus the key column left to right) and Y drops one row. Painting stops
				// when HidePartial finds the new row overflowing or when all rows are used.
				++col;
				if (col < this.columns)
				{
					r.X += iColumnWidth;
					continue;
				}

				r.X = client.X;
				if (hAlign != StringAlignment.Far)
					r.X += this.keyWidth;

				r.Y += iRowHeight;
				if ((this.flags & LegendBoxStyles.HidePartial) != 0 && r.Bottom - this.itemInternalGap > bottom)
					break;

				r.Height = Math.Min(iRowHeight, bottom - r.Y);
				rText.Y = r.Y;
				rText.Height = r.Height;
				col = 0;
				++row;
				if (row >= this.rows)
					break;

				#endregion
			}
			// Releases painter resources, both text renderers and any part-level font this call
			// created.
			sc.AfterLoop(dp);
			dp.ReleaseResources();
			dt.Dispose();
			render.Dispose();
			if (fontCreated)
				baseFont.Dispose();

			g.CurrentObject = null;
			return detected;
		}

		#region Compact Mode

		/// <summary>
		/// Runs the layout with an empty main rectangle, for callers that have none.
		/// </summary>
		private void CalcLayout(IGraphicsEx gx, ref Rectangle client, bool printing)
		{
			Rectangle mainRect = Rectangle.Empty;
			CalcLayout(gx, ref client, printing, ref mainRect);
		}

		/// <summary>
		/// Nothing changes without an ambient, and Recalc then stays set. If no graphics object is
		/// given, a temporary one is created and disposed at the end. An empty client rectangle
		/// falls back to DisplayRectangle.
		/// </summary>
		private void CalcLayout(IGraphicsEx gx, ref Rectangle client, bool printing, ref Rectangle mainRect)
		{
			if (ambient == null)
				return;

			ambient.UpdateScaleInfo(gx, printing, mainRect);
			ScaleInfoBase scale = ambient.ScaleInfo;
			// Recalc is cleared before measuring, so an event during layout that sets it again is
			// not lost.
			workFlags &= ~LayoutFlags.Recalc;

			bool disposeGraphics = false;
			if (gx == null)
			{
				gx = DockableBar.CreateGraphics();
				disposeGraphics = true;
			}

			Rectangle area = client.IsEmpty ? DisplayRectangle : client;
			int marginX = scale.LogicalToPhysical(MarginX * 2);
			int marginY = scale.LogicalToPhysical(MarginY * 2);
			Size availableSize = new Size(area.Width - marginX, area.Height - marginY);

			Font font = Font;
			int nItemHeight = (int) gx.GetFontHeight(font);
			// Font height seeds itemHeight, the row gap and half of it the marker size. Example:
			// height 14 gives itemHeight and gap 14, markerSize 7; an "o" 6 wide gives itemMargin
			// max(6,8)=8.
			this.itemInternalGap = this.itemHeight = nItemHeight;
			this.markerSize = nItemHeight / 2;
			SizeF sizef = gx.MeasureString("o", font);
			Size size = sizef.ToSize();
			this.itemMargin = Math.Max(size.Width, kInternalGap + 1);

			this.itemCount = 0;
			this.itemWidth = 0;
			this.keyWidth = 0;

			// The per-part maxima and the item count start at zero and are accumulated over all
			// visible parts before the grid is chosen.
			foreach (ILegendItemCollection sc in GetParts())
				CalcItems(sc, gx, printing);

			// Each cell holds the key column plus the widest text, and each row holds the tallest
			// text plus one gap.
			this.itemWidth += this.keyWidth;
			this.itemHeight += this.itemInternalGap;
			GetOptimalBars(Dock, ref availableSize, out this.rows, out this.columns, true);

			if (disposeGraphics)
				((IDisposable)gx).Dispose();
		}

		/// <summary>
		/// Parts with no visible items add nothing. Name and key widths measured in logical units
		/// are converted to physical when printing. For parts without key names, the key column is
		/// three marker sizes; with markerSize 7 and itemMargin 8 that is 21+4=25.
		/// </summary>
		private void CalcItems(ILegendItemCollection sc, IGraphicsEx gx, bool printing)
		{
			int count = ItemsCount(sc);
			if (count == 0)
				return;

			Font font = Font;
			bool physical;
			Size keySize;
			Size textSize = sc.GetTextExtent(gx, font, out physical, out keySize);
			int maxName = textSize.Width;
			int maxKey = 0;
			if (sc.HasKeyLegends)
				maxKey = keySize.Width + this.itemMargin;

			if (printing && !physical)
			{
				ScaleInfoBase scale = ambient.ScaleInfo;
				maxName = scale.LogicalToPhysical(maxName);
				maxKey = scale.LogicalToPhysical(maxKey);
			}

			// Horizontal docks add an item margin after the text to space cells along the row.
			if (IsHorizontal)
				maxName += this.itemMargin;

			int maximumWidth;
			if (sc.HasKeyLegends)
				maximumWidth = maxKey;
			else
				maximumWidth = this.markerSize * 3;

			maximumWidth += this.itemMargin / 2;
			this.itemCount += count;
			this.itemWidth = Math.Max(this.itemWidth, maxName);
			this.keyWidth = Math.Max(this.keyWidth, maximumWidth);
			this.itemHeight = Math.Max(this.itemHeight, textSize.Height);
		}

		/// <summary>
		/// With HidePartial off, one gap is added back because the last row needs none; with it on,
		/// marginY less ExternalGap is added instead. Left or top docks spread the items over as
		/// few columns as the rows allow, then balance the rows. Example: 10 items, maxRows 4 gives
		/// 3 columns and ceil(10/3)=4 rows. Other docks do the same with rows and columns swapped.
		/// </summary>
		private void GetOptimalBars(DockArea dock, ref Size availableSize, out int layoutRows, out int layoutColumns, bool clamp)
		{
			if (this.itemCount == 0)
			{
				layoutRows = layoutColumns = 0;
				return;
			}

			int availableHeight;
			if ((this.flags & LegendBoxStyles.HidePartial) == 0)
				availableHeight = availableSize.Height + this.itemInternalGap;
			else
				availableHeight = availableSize.Height + this.marginY - ExternalGap;

			int maxColumns = Math.Min(this.itemCount, availableSize.Width / this.itemWidth);
			int maxRows = Math.Min(this.itemCount, availableHeight / this.itemHeight);

			if (DrawingHelper.IsLeftOrTopDock(dock))
			{
				if (maxRows == 0)
				{
					layoutRows = layoutColumns = 0;
					return;
				}
				layoutColumns = (this.itemCount + maxRows - 1) / maxRows;
				if (layoutColumns == 0)
				{
					layoutRows = 0;
					return;
				}
				// When even maxRows leaves more columns than fit, the rows are kept at their
				// maximum rather than balanced.
				if (layoutColumns > maxColumns)
					layoutRows = Math.Min(this.itemCount, maxRows);
				else
					layoutRows = (this.itemCount + layoutColumns - 1) / layoutColumns;
			}
			else
			{
				if (maxColumns == 0)
				{
					layoutRows = layoutColumns = 0;
					return;
				}
				layoutRows = (this.itemCount + maxColumns - 1) / maxColumns;
				if (layoutRows == 0)
				{
					layoutColumns = 0;
					return;
				}
				if (layoutRows > maxRows)
					layoutColumns = Math.Min(this.itemCount, maxColumns);
				else
					layoutColumns = (this.itemCount + layoutRows - 1) / layoutRows;
			}

			// Only CalcLayout clamps; BestSize takes the unclamped grid so that it can ask for
			// more room.
			if (clamp)
			{
				layoutRows = Math.Min(layoutRows, maxRows);
				layoutColumns = Math.Min(layoutColumns, maxColumns);
			}

			// A grid with zero columns still gets one column when Wordbreak is set or HidePartial
			// is off.
			if (layoutColumns == 0 && ((this.flags & LegendBoxStyles.Wordbreak) != 0 || (this.flags & LegendBoxStyles.HidePartial) == 0))
				layoutColumns = 1;
		}

		/// <summary>
		/// Right or bottom docks, or Left layout, stretch rows to fill the height: height 90 with 2
		/// rows and itemHeight 30 gives 45. Left or top docks, or Left layout, stretch columns the
		/// same way. InnerPaint has already checked that rows and columns are nonzero.
		/// </summary>
		private void GetCol(Rectangle r, out int columnWidth, out int rowHeight)
		{
			rowHeight = this.itemHeight;
			if (DrawingHelper.IsRightOrBottomDock(Dock) || contentLayout == ContentLayout.Left)
				rowHeight = Math.Max(rowHeight, r.Height / this.rows);

			columnWidth = this.itemWidth;
			if (DrawingHelper.IsLeftOrTopDock(Dock) || contentLayout == ContentLayout.Left)
				columnWidth = Math.Max(columnWidth, r.Width / this.columns);
		}

		private bool IsRightToLeft
		{
			get
			{
				// Right-to-left layout comes either from the ambient or from the RightAlign style.
				if (ambient.RightToLeft || (flags & LegendBoxStyles.RightAlign) != 0)
					return true;

				return false;
			}
		}
		#endregion

		#region Components

		/// <summary>
		/// Keeps collections shown in the legend and not hidden by a part-level attribute. When
		/// attributes exist they are sorted by the attribute comparer; otherwise the ambient's
		/// order is kept.
		/// </summary>
		private ICollection GetParts()
		{
			ILegendItemCollection[] dCollection = ambient.LegendBoxItems;
			ArrayList alRes = new ArrayList();
			
			for (int i = 0; i < dCollection.Length; i++)
			{
				ILegendItemCollection sc = dCollection[i];
				if (!sc.ShowInLegend)
					continue;
				if (this.itemAttributes != null)
				{
					LegendItemAttributes attr = this.itemAttributes.GetItem((ILegendBoxItemCollection)sc);
					if (attr != null && !attr.Visible)
						continue;
				}					
				alRes.Add(sc);
			}						

			if (this.itemAttributes != null)
				alRes.Sort(this.itemAttributes.CreateComparer());

			return alRes;
		}

		/// <summary>
		/// Starts from the collection's visible count and subtracts each labelled entry whose
		/// attribute, found by label index, hides it; empty labels are not checked.
		/// </summary>
		private int ItemsCount(ILegendItemCollection sc)
		{
			int nCount = sc.CountVisible();
			if (this.itemAttributes != null)
			{
				ILabelCollection lc = sc.Labels;
				if (lc != null)
				{
					for (int i = 0; i < lc.Count; ++i)
					{
						if (!string.IsNullOrEmpty(lc[i]))
						{
							LegendItemAttributes attr = this.itemAttributes.GetItem((ILegendBoxItemCollection)sc, i);
							if (attr != null && !attr.Visible)
								--nCount;
						}
					}
				}
			}
			
			return nCount;
		}

		private static void SetLegendAttributes(LegendItemAttributes attr, ref Color color, ref Font font)
		{
			// An empty color leaves the color unchanged.
			if (!attr.TextColor.IsEmpty)
				color = attr.TextColor;
			// A style of -1 means no override; any other style creates a new Font that the caller
			// must dispose.
			if (attr.FontStyle != (FontStyle)(-1))
				font = new Font(font, attr.FontStyle);
		}

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// See <see cref="DockableBar.DefaultDockBorder"/>.
		/// </summary>
		protected override DockBorder DefaultDockBorder
		{
			get	{ return DockBorder.Sunken; }
		}

		/// <summary>
		/// See <see cref="DockableBar.DefaultDock"/>.
		/// </summary>
		protected override DockArea DefaultDock
		{
			get	{ return DockArea.Bottom; }
		}

		/// <summary>
		/// See <see cref="DockableBar.DefaultVisible"/>.
		/// </summary>
		protected override bool DefaultVisible
		{
			get	{ return true; }
		}

		/// <summary>
        /// See <see cref="Element.ToString" />.
		/// </summary>
		public override string ToString()
		{
			return "Legend Box";
		}

        /// <summary>
        /// <para>
        /// Gets or sets the <see cref="LegendBox" /> text foreground color.
        /// </para>
        /// </summary>
		[NotifyParentProperty(true)]
		public Color TextColor
		{
			// Reads through the ambient-aware holder; setting it repaints without marking the
			// layout stale.
			get	{ return textColor.Get(ambient); }
			set
			{
				textColor.Set(value);
				Repaint();
			}
		}

        /// <summary>
        /// <para>
        /// Gets or sets the font of text displayed by the <see cref="LegendBox" />.
        /// </para>
        /// </summary>
		[Browsable(false)]
		public Font Font
		{
			get	{ return font.Get(ambient); }
			set
			{
				font.Set(value);
				// A font change alters every measurement, so the frame layout is recalculated.
				RecalcFrameLayout(true);
			}
		}

        /// <summary>
        /// <para>
        /// Gets or sets the <see cref="LegendBoxStyles" /> of the <see cref="LegendBox" />.
        /// </para>
        /// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LegendBoxStyles Style
		{
			get	{ return flags; }
			set
			{
				// Repaints, but does not itself set the Recalc bit.
				flags = value;
				Repaint();
			}
		}

        /// <summary>
        /// <para>
        /// Gets or sets the <see cref="ContentLayout" /> of the <see cref="LegendBox" />.
        /// </para>
        /// </summary>
		[DefaultValue(ContentLayout.Center), NotifyParentProperty(true)]
		[EldevexDescriptionAttribute("LegendBox.ContentLayout")]
		public ContentLayout ContentLayout
		{
			get	{ return contentLayout; }
			set
			{
				// Keeps the Compact rule and marks the layout stale before repainting.
				contentLayout = value;
				Compact = (contentLayout != ContentLayout.Spread);
				workFlags |= LayoutFlags.Recalc;
				Repaint();
			}
		}

		[DefaultValue(true), NotifyParentProperty(true)]
		[EldevexDescriptionAttribute("LegendBox.PlotAreaOnly")]
		public new bool PlotAreaOnly
		{
			// Redeclared only to carry its default value and description; storage stays in the
			// base class.
			get { return base.PlotAreaOnly; }
			set	{ base.PlotAreaOnly = value; }
		}

        /// <summary>
        /// <para>
        /// Gets or sets the horizontal offset of the <see cref="LegendBox" />.
        /// </para>
        /// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MarginX
		{
			get	{ return marginX; }
			set
			{
				// The value is logical and is scaled when layout and painting use it.
				marginX = value;
				RecalcFrameLayout(true);
			}
		}

        /// <summary>
        /// <para>
        /// Gets or sets the vertical offset of the <see cref="LegendBox" />.
        /// </para>
        /// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MarginY
		{
			get	{ return marginY; }
			set
			{
				marginY = value;
				RecalcFrameLayout(true);
			}
		}

        /// <summary>
        /// <para>
        /// Specifies a highlight color attributes for <see cref="LegendBox" />.
        /// </para>
        /// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HighlightLegendAttributes Highlight
		{
			// There is no setter; the value comes only from Serialize and stays null until loaded.
			get	{ return highlight; }
		}

        /// <summary>
        /// <para>
        /// Gets or sets the custom legend items into the extra legend boxes.
        /// </para>
        /// </summary>
        /// <seealso cref="CustomLegendItemCollection"/>
        /// <seealso cref="CustomLegendItem"/>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CustomLegendItemCollection CustomItems
		{
			get
			{
				// Created lazily with the current ambient; once created,
				// ShouldSerializeCustomItems returns true.
				if (this.items == null)
					this.items = new CustomLegendItemCollection(ambient);
				return this.items;
			}
		}

        /// <summary>
        /// <para>
        /// Specifies per item attributes of legend items.
        /// </para>
        /// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LegendItemAttributesCollection ItemAttributes
		{
			get
			{
				// While this is null, GetParts, ItemsCount and PaintItems skip all attribute
				// filtering, sorting and styling; reading the property creates it.
				if (this.itemAttributes == null)
					this.itemAttributes = new LegendItemAttributesCollection(ambient);
				return this.itemAttributes;
			}
		}

        /// <summary>
        /// <para>
        /// Collection of titles assigned to the <see cref="LegendBox" />.
        /// </para>
        /// </summary>
        /// <seealso cref="TitleCollection"/>
        /// <seealso cref="Title"/>
		[PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("DravoTec.Designer.BratetoCollectionEditor,DravoTec.Designer, Version=7.0.3754.18536", typeof(UITypeEditor))]
		[EldevexDescriptionAttribute("LegendBox.Titles"), NotifyParentProperty(true)]
		public new TitleCollection Titles
		{
			get	{ return base.Titles; }
		}

		/// <summary>
		/// Recalculate chart layout.
		/// </summary>
		public void SizeToFit()
		{
			// Needs an attached ambient, which it dereferences directly.
			ambient.Repaint(RepaintFlags.NoRecalc|RepaintFlags.NoSave);
		}

		/// <summary>
		/// See <see cref="Element.ShouldSerializeFont"/>.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			// The font is persisted only when it was set locally rather than taken from the
			// ambient.
			return !font.IsFromAmbient;
		}

		/// <summary>
		/// See <see cref="Element.ShouldSerializeTextColor"/>.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor()
		{
			return !textColor.IsFromAmbient;
		}

		/// <summary>
		/// See <see cref="Element.ShouldSerializeCustomItems"/>.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCustomItems()
		{
			return this.items != null;
		}
		#endregion
	}
}
