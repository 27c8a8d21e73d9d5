/*
 * Lays out and paints a table of the chart's values as a docked bar, with series along one
 * direction and points along the other. Bar events and a dirty flag trigger ComputeLayoutBounds,
 * which reads scale info and data from the ambient, measures cells and labels, may align columns
 * to the chart's own point spacing, then sizes the visible window in UpdateScrollRanges and
 * SetBounds. PaintClient and PaintBody draw the backdrop, grid lines, row labels, header, value
 * cells and embedded scroll bars. Two PointLayout records hold the counts, scroll positions and
 * label widths that layout and painting share. Property setters, size changes and ambient changes
 * set layoutDirty, and the next layout pass clears it.
 */
namespace DravoTec.WebForms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Runtime.Remoting.Contexts;
	using System.Windows.Forms;
	using DravoTec.WebForms.Internal;
	using DravoTec.WebForms;
	using DravoTec.WebForms.Dhtml;
	using System.Reflection;

	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ToolboxItem(false)]
	public sealed partial class DataGrid 
		: DockableBar
		, IRequiresAmbient
		, IPersistable
		, IUIObject
		, IScrollBarContainer
	{
		/// <summary>
		/// Layout state for one direction of the grid: horizontalScroll describes columns and
		/// verticalScroll describes rows. totalCount is the number of items in that direction,
		/// markCount the number visible, and scrollPosition the first visible one. labelWidth is
		/// used only through verticalScroll, as the width of the row-label column. offset is the
		/// space reserved for a marker beside the labels.
		/// </summary>
		internal struct PointLayout
		{
			internal int totalCount;
			internal int scrollPosition;
			/// <summary>
			/// Starts at -1 from the constructor and is set by UpdateScrollRanges, which raises it
			/// to at least 1.
			/// </summary>
			internal int markCount;
			internal int labelWidth;
			internal ILegendItemCollection legendItems;
			internal int offset;
			internal EmbeddedScrollBar scrollBar;

			/// <summary>
			/// Creates the scroll bar only the first time, then re-initializes it on every call.
			/// The thumb is the visible fraction markCount / totalCount and the range is the number
			/// of hidden items. For example, with totalCount 12 and markCount 4 the thumb covers
			/// 0.333 and the range is 8.
			/// </summary>
			internal void AttachScrollBar( IScrollBarContainer container, int length, EmbeddedScrollBar.Flags flags )
			{
				if ( this.scrollBar == null )
				{
					this.scrollBar = new EmbeddedScrollBar( container );
				}
				// The saved position is applied before Initialize, so the bar starts at the
				// current first visible item.
				this.scrollBar.Position = this.scrollPosition;
				this.scrollBar.Initialize( length, ( double )this.markCount / ( double )this.totalCount, this.totalCount - this.markCount, flags );
			}
		}

		/// <summary>
		/// Exposes the data's X values as a label collection. Reading formats each value with the
		/// axis's active value format, and writing parses text back into the same X value.
		/// </summary>
		[System.Reflection.DefaultMember("Item")]
		class AxisLabelCollection : ILabelCollection
		{
			IData data;
			ValueFormat valueFormat;

			public AxisLabelCollection( Axis axis, IData data )
			{
				this.valueFormat = axis.GetActiveValueFormat();
				this.data = data;
			}

			string ILabelCollection.this[int index]
			{
				get
				{
					double num = this.data.X[index];
					// Hidden values read as an empty label instead of a formatted number.
					return (!DataValues.IsHiddenValue( num ) ? this.valueFormat.FormatNumber( num ) : string.Empty);
				}
				set
				{
					// A negative index is mapped to -(index + 1), so -1 becomes 0 and -3 becomes
					// 2.
					if(index < 0)
					{
						index = -(index + 1);
					}
					double y;
					double x;
					try
					{
						y = this.data.X[index];
						// Empty text writes the fixed value 1E+108 instead of parsing. Text that
						// fails to parse leaves the data unchanged, because the catch returns
						// before any write.
						x = ( string.IsNullOrEmpty( value ) ? 1E+108 : this.valueFormat.Parse( value ) );
					}
					catch (FormatException)
					{
						return;
					}
					// Writes only when the parsed value differs from the stored one, so setting
					// the same text causes no data change.
					if (y != x)
					{
						this.data.X[index] = x;
					}
				}
			}

			/// <summary>
			/// Both counts report the full number of points, and the collection never reports
			/// itself as empty.
			/// </summary>
			int ILabelCollection.CountNotEmpty
			{
				get
				{
					return this.data.Points;
				}
			}

			int ILabelCollection.Count
			{
				get
				{
					return this.data.Points;
				}
			}

			bool ILabelCollection.IsEmpty
			{
				get
				{
					return false;
				}
			}

			public Size GetTextExtent( IGraphicsEx gx, Font font, bool measureAll, out bool truncated )
			{
				truncated = false;
				return Size.Empty;
			}

			public void Clear()
			{
			}
		}

		const int layoutPassTwo = 2;
		const int layoutPassOne = 1;
		const int defaultMaxSizePercentage = 25;
		IAmbient ambient;
		IDataEx data;
		/// <summary>
		/// Set whenever size, options or the ambient change. ComputeLayoutBounds clears it, and
		/// painting recomputes the layout only while it is set.
		/// </summary>
		bool layoutDirty;
		PointLayout horizontalScroll;
		PointLayout verticalScroll;
		/// <summary>
		/// True when the column labels produced an alternate text extent. PaintRowText and
		/// PaintColumnText then choose between the two label texts based on it.
		/// </summary>
		bool hasTextExtent;
		bool usingRawDataSource;
		/// <summary>
		/// Chart-size mode: grid columns take the chart's own point spacing, mark count and scroll
		/// position, and do not use their own scrolling.
		/// </summary>
		bool chartSizeMode;
		/// <summary>
		/// Pixels left over when the available width is divided among columns. SetBounds adds them
		/// to the data area width.
		/// </summary>
		int scaleRemainder;
		/// <summary>
		/// Cached copy of IsVertical, refreshed by each layout pass and by Serialize. When it is
		/// set, points run down the rows and series across the columns.
		/// </summary>
		bool isVertical;
		/// <summary>
		/// Each series takes two rows, an X row and a Y row, so the series-direction count is
		/// doubled and indices are halved when values are read.
		/// </summary>
		bool useCompactView;
		/// <summary>
		/// True when the X values are shared and shown as headers, in which case they are not
		/// repeated as per-series rows.
		/// </summary>
		bool sharedDataSource;
		int cellWidth;
		int cellHeight;
		/// <summary>
		/// Column step used by ComputeContentSize. It holds the measured cell width from before
		/// chart-size mode or the spread layout widen cellWidth.
		/// </summary>
		int columnStride;
		/// <summary>
		/// Area of the value cells only, which lies below the header row and to the right of the
		/// label column.
		/// </summary>
		Rectangle dataBounds;
		/// <summary>
		/// Whole grid area, including the header row and the label column.
		/// </summary>
		Rectangle gridBounds;
		AmbientFont ambientFont;
		AmbientColor backColorDataAmbient;
		AmbientColor textColorDataAmbient;
		AmbientColor backColorDataAlternateAmbient;
		AmbientColor textColorDataAlternateAmbient;
		AmbientColor backColorHeaderAmbient;
		AmbientColor textColorHeaderAmbient;
		AmbientColor verticalGridColorAmbient;
		AmbientColor horizontalGridColorAmbient;
		bool showMarkers;
		Interlaced interlaced;
		bool showHeader;
		ContentLayout contentLayout;
		bool showHiddenSeries;
		short maxSizePercentage;
		bool hideXValues;
		bool useRawData;
		bool xValuesAsHeaders;
		bool isReadOnly;
		CellAttributesCollection cellAttributes;
		SeriesPointIndex seriesPointIndex;
		HighlightDataGridAttributes highlightAttributes;

		public DataGrid() : this( null )
		{}

		/// <summary>
		/// The ambient may be null here. Highlight attributes are then created later, when
		/// IRequiresAmbient.SetAmbient runs.
		/// </summary>
		internal DataGrid(IAmbient ambient)
			: base( (ElementColor)22 )
		{
			this.ambient = ambient;
			this.showMarkers = true;
			this.showHeader = true;
			this.interlaced = Interlaced.None;
			// -1 means no layout has run yet. The first ComputeLayoutBounds replaces it with a
			// real count.
			this.verticalScroll.markCount = this.horizontalScroll.markCount = -1;
			this.xValuesAsHeaders = true;
			this.maxSizePercentage = 25;
			this.backColorDataAmbient = new AmbientColor( (ElementColor)15 );
			this.textColorDataAmbient = new AmbientColor( (ElementColor)16 );
			this.backColorDataAlternateAmbient = new AmbientColor( (ElementColor)17 );
			this.textColorDataAlternateAmbient = new AmbientColor( (ElementColor)18 );
			this.backColorHeaderAmbient = new AmbientColor( (ElementColor)19 );
			this.textColorHeaderAmbient = new AmbientColor( (ElementColor)20 );
			this.verticalGridColorAmbient = new AmbientColor( (ElementColor)21 );
			// Both grid line colors start from the same ambient element, so they match until one
			// is set locally.
			this.horizontalGridColorAmbient = new AmbientColor( (ElementColor)21 );
			this.ambientFont = new AmbientFont();
			this.isReadOnly = true;
			this.contentLayout = DravoTec.WebForms.ContentLayout.Spread;
			this.layoutDirty = true;
			this.AutoSize = true;
			this.Dock = DockArea.Bottom;
			this.Flags |= BarFlags.PaintBackground;
			this.Border = DockBorder.Border;
			this.ExternalGap = 5;
			this.ZOrder = 20;
			if ( this.ambient != null )
			{
				this.EnsureHighlight();
			}
		}

		void InitializeLayout()
		{
			this.UpdateCompactMode();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
			this.ambientFont.Dispose();
			this.data = null;
		}

		/// <summary>
		/// Passes the new ambient on to the cell and highlight attributes and forces a fresh
		/// layout, since fonts, colors and scale info may all change with it.
		/// </summary>
		void IRequiresAmbient.SetAmbient( IAmbient ambient )
		{
			this.ambient = ambient;
			AmbientUtils.SetAmbient( this.cellAttributes, ambient );
			this.EnsureHighlight();
			this.layoutDirty = true;
		}

		/// <summary>
		/// The same sequence of calls both loads and saves, so the order of entries must not
		/// change. After either direction the orientation cache and the Compact flag are recomputed
		/// from the values just read or written.
		/// </summary>
		void IPersistable.Serialize( bool loading, IPersistBase persist )
		{
			Serialize( loading, persist );
			this.ambientFont.Serialize( "Font", persist );
			this.contentLayout = (DravoTec.WebForms.ContentLayout)persist.Serialize( "ContentLayout", this.contentLayout, DravoTec.WebForms.ContentLayout.Spread );
			this.interlaced = ( Interlaced )persist.Serialize( "Interlaced", this.interlaced, Interlaced.None );
			this.backColorDataAmbient.Serialize( "BackColorData", persist );
			this.textColorDataAmbient.Serialize( "TextColorData", persist );
			this.backColorDataAlternateAmbient.Serialize( "BackColorDataAlternate", persist );
			this.textColorDataAlternateAmbient.Serialize( "TextColorDataAlternate", persist );
			this.verticalGridColorAmbient.Serialize( "VerticalGridColor", persist );
			this.horizontalGridColorAmbient.Serialize( "HorizontalGridColor", persist );
			this.backColorHeaderAmbient.Serialize( "BackColorHeader", persist );
			this.textColorHeaderAmbient.Serialize( "TextColorHeader", persist );
			persist.Serialize( "ShowMarkers", ref this.showMarkers, true );
			persist.Serialize( "ShowHeader", ref this.showHeader, true );
			persist.Serialize( "ShowHiddenSeries", ref this.showHiddenSeries, false );
			persist.Serialize( "MaxSizePercentage", ref this.maxSizePercentage, (short)25 );
			persist.Serialize( "ReadOnly", ref this.isReadOnly, true );
			persist.Serialize( "UseRawData", ref this.useRawData, false );
			persist.Serialize( "XValuesAsHeaders", ref this.xValuesAsHeaders, true );
			// Cell attributes are stored with the ReferenceOnly flag, while highlight attributes
			// below are stored with no flags.
			this.cellAttributes = (CellAttributesCollection)persist.Serialize( "Cells", this.cellAttributes, "CellAttributesCollection", ObjFlags.ReferenceOnly );
			this.highlightAttributes = ( HighlightDataGridAttributes )persist.Serialize( "Highlight", this.highlightAttributes, "HighlightDataGridAttributes", (ObjFlags)0 );
			persist.Serialize( "FirstColumn", ref this.horizontalScroll.scrollPosition, 0 );
			persist.Serialize( "FirstRow", ref this.verticalScroll.scrollPosition, 0 );
			// The HideXValues entry is read or written only when the file version is 8 or later.
			// For older files the field keeps its current value.
			if ( persist.FileVersion >= 8 )
			{
				persist.Serialize( "HideXValues", ref this.hideXValues, false );
			}
			this.isVertical = this.IsVertical;
			this.UpdateCompactMode();
		}

		/// <summary>
		/// Does nothing when there is no ambient, such as before SetAmbient has run.
		/// </summary>
		void RequestRepaint( RepaintFlags flags )
		{
			if ( this.ambient != null )
			{
				this.ambient.Repaint( flags );
			}
		}

		/// <summary>
		/// Keeps an existing highlight object but clears its Target, or creates a new one. In both
		/// cases it is then bound to the current ambient.
		/// </summary>
		void EnsureHighlight()
		{
			if ( this.highlightAttributes != null )
			{
				this.highlightAttributes.Target = null;
			}
			else
			{
				this.highlightAttributes = new HighlightDataGridAttributes( null);
			}
			AmbientUtils.SetAmbient( this.highlightAttributes, this.ambient );
		}

		/// <summary>
		/// Called by an embedded scroll bar when the user moves it. The new position is stored in
		/// the matching direction and the bar repaints.
		/// </summary>
		void IScrollBarContainer.UpdateScrollPosition( EmbeddedScrollBar scrollBar )
		{
			if ( scrollBar.Horizontal )
			{
				this.horizontalScroll.scrollPosition = scrollBar.Position;
			}
			else
			{
				this.verticalScroll.scrollPosition = scrollBar.Position;
			}
			Repaint();
		}

		/// <summary>
		/// Refreshes the ambient's scale info before returning a bar, and creates the bar from the
		/// current data bounds if none is attached. The vertical bar is as long as the data area's
		/// height and the horizontal bar as long as its width.
		/// </summary>
		EmbeddedScrollBar IScrollBarContainer.GetScrollBar(bool vertical)
		{
			this.ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
			if ( vertical )
			{
				if ( this.verticalScroll.scrollBar == null )
				{
					this.verticalScroll.AttachScrollBar( this, this.dataBounds.Height, EmbeddedScrollBar.Flags.DrawBox | EmbeddedScrollBar.Flags.Top2Bottom );
				}
				return this.verticalScroll.scrollBar;
			}
			if ( this.horizontalScroll.scrollBar == null )
			{
				this.horizontalScroll.AttachScrollBar( this, this.dataBounds.Width, EmbeddedScrollBar.Flags.Horz | EmbeddedScrollBar.Flags.DrawBox );
			}
			return this.horizontalScroll.scrollBar;
		}

		string IScrollBarContainer.GetOwnerId()
		{
			return ((IUIObject)this).GetString( UIString.CtrlID );
		}

		/// <summary>
		/// Handles docking-framework events. Only BestSize computes a layout itself, and every case
		/// returns 0.
		/// </summary>
		protected override int OnBarEvent( BarEvent barEvent, object param )
		{
			switch ( barEvent )
			{
				case BarEvent.Init:
					this.InitializeLayout();
					break;
				case BarEvent.ChangeClient:
					// A client change forces relayout only when the parameter is true.
					if ( (bool)param )
					{
						this.layoutDirty = true;
					}
					break;
				case BarEvent.SizeChanged:
					this.layoutDirty = true;
					// Layout is always marked dirty on a size change, but a repaint happens only
					// when the parameter is non-zero.
					if ( (int)param != 0 )
					{
						Repaint();
					}
					break;
				case BarEvent.BestSize:
				{
					// Computes a preferred size by running a trial layout. When maxSizePercentage
					// is non-zero, the grid's extent across the dock side is capped to that share
					// of the total area. For example, with a total of 800x600 and 25%, a
					// bottom-docked grid may use the full available width but only 150 pixels of
					// height. A value of 0 leaves the total size uncapped.
					BarBestSize barBestSize = (BarBestSize)param;
					bool hor = (DockArea)barBestSize.nDockPos == DockArea.Top || (DockArea)barBestSize.nDockPos == DockArea.Bottom;
					bool ver = (DockArea)barBestSize.nDockPos == DockArea.Left || (DockArea)barBestSize.nDockPos == DockArea.Right;
					int totalW = barBestSize.rTotal.Width;
					int totalH = barBestSize.rTotal.Height;
					if ( this.maxSizePercentage != 0 )
					{
						totalW = totalW * this.maxSizePercentage / 100;
						totalH = totalH * this.maxSizePercentage / 100;
					}
					Rectangle rAvail;
					if ( hor )
					{
						rAvail = new Rectangle( 0, 0, barBestSize.sizeAvail.Width, totalH );
					}
					else if ( ver )
					{
						rAvail = new Rectangle( 0, 0, totalW, barBestSize.sizeAvail.Height );
					}
					else
					{
						// Floating or other dock positions use the available size uncapped.
						rAvail = new Rectangle( 0, 0, barBestSize.sizeAvail.Width, barBestSize.sizeAvail.Height );
					}
					this.ComputeLayoutBounds( barBestSize.gx, ref rAvail, barBestSize.printing );
					barBestSize.size = this.ComputeContentSize();
					// Each needed scroll bar adds a 10-pixel strip, which matches the strip
					// PaintHorizontalScrollBar and PaintVerticalScrollBar draw.
					if ( this.HasHorizontalScroll() )
					{
						barBestSize.size.Height += 10;
					}
					if ( this.HasVerticalScroll() )
					{
						barBestSize.size.Width += 10;
					}
					// The layout above was computed for a trial size, so it is marked dirty to be
					// redone against the real client area.
					this.layoutDirty = true;
					break;
				}
				case BarEvent.PrepareGraphics:
					if ( this.ambient != null )
					{
						this.ambient.PrepareGraphics( param as IGraphicsEx );
					}
					break;
				case BarEvent.VisibleChanged:
					this.RequestRepaint( RepaintFlags.RecBuffherLayout );
					break;
			}
			return 0;
		}

		/// <summary>
		/// Reuses the current layout unless it is dirty. The returned size includes 10 pixels for
		/// each visible scroll bar, and the content layout is reported alongside it.
		/// </summary>
		protected override Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, Rectangle r, out ContentLayout layout)
		{
			if ( this.layoutDirty )
			{
				this.ComputeLayoutBounds( gx, ref r, false );
			}
			Size sz = this.ComputeContentSize();
			if ( this.HasVerticalScroll() )
			{
				sz.Width += 10;
			}
			if ( this.HasHorizontalScroll() )
			{
				sz.Height += 10;
			}
			layout = this.contentLayout;
			return sz;
		}

		/// <summary>
		/// Builds a marker painter for this paint only and releases it afterwards. constrain is
		/// true when any bit of the 0x3000 mask is set in paint. A constrained paint lays out
		/// against rMain, and PaintBody then skips the scroll bars and leaves layout dirty.
		/// </summary>
		protected override bool PaintClient( PaintBar paint, ref PaintInfo paintInfo )
		{
			bool constrain = !(((int)paint & 0x3000) == 0);
			MarkerPainter painter = new MarkerPainter( this.ambient as Chart, paintInfo.gx );
			painter.InitializeScale( false );
			if ( this.layoutDirty )
			{
				this.ComputeLayoutBounds( paintInfo.gx, ref paintInfo.rClient, constrain, ref paintInfo.rMain );
			}
			this.PaintBody( painter, paintInfo.rClient, constrain );
			painter.ReleaseResources();
			return true;
		}

		/// <summary>
		/// Width is the label column plus columnStride for each visible column, and height is one
		/// cell per visible row plus the header row when shown. The extra pixel leaves room for the
		/// closing one-pixel grid lines. For example, label 60, stride 40, 5 columns gives 261.
		/// With cellHeight 18 and 4 rows plus a header, height is 90 + 1 = 91.
		/// </summary>
		Size ComputeContentSize()
		{
			int width = this.verticalScroll.labelWidth + this.columnStride * this.horizontalScroll.markCount + 1;
			int height;
			if ( this.showHeader )
			{
				height = this.cellHeight * ( this.verticalScroll.markCount + 1 );
			}
			else
			{
				height = this.cellHeight * this.verticalScroll.markCount;
			}
			return new Size( width, height + 1 );
		}

		#region IHitTestElement Members

		/// <summary>
		/// Reports a data hit only when a series/point index is present.
		/// </summary>
		HitType IHitTestElement.HitType
		{
			get
			{
				if ( this.seriesPointIndex == null )
				{
					return HitType.None;
				}
				return HitType.Sel_Data;
			}
		}

		object IHitTestElement.ContextData
		{
			get
			{
				return this.seriesPointIndex;
			}
		}

		#endregion

		#region IUIObject Members

		/// <summary>
		/// Marks the dock command for the current side as checked. The command id is ToolBottom
		/// offset by the Dock value. The method then returns 99.
		/// </summary>
		int IUIObject.GetCommandMenu()
		{
			CommandId commandId = CommandId.ToolBottom + (int)this.Dock;
			ICommand command = this.ambient.GetCommand( commandId );
			command.Checked = true;
			return 99;
		}

		void IUIObject.OnCommandEvent( object sender, CommandsEventArgs e, ref bool handled )
		{
			// Font commands pass the font through DrawingHelper.PassThroughFont. ToolLeft redocks
			// the bar on the side given in nID2. All other commands are ignored.
			CommandId commandId = (CommandId)e.nID;
			switch (commandId)
			{
				case CommandId.Font:
					this.Font = DrawingHelper.PassThroughFont( this.Font, ref handled );
					break;
				default:
					if (commandId != CommandId.ToolLeft)
					{
						break;
					}
					this.Dock = (DockArea)e.nID2;
					break;
			}
		}

		/// <summary>
		/// Only the control id is supplied. Every other string id yields null.
		/// </summary>
		string IUIObject.GetString(UIString id)
		{
			if ( id != UIString.CtrlID )
			{
				return null;
			}
			return this.GetId();
		}

		object IUIObject.GetValue( UIValue id )
		{
			return null;
		}

		bool IUIObject.MouseTrack( int x, int y )
		{
			return false;
		}

		#endregion

		/// <summary>
		/// Steps run in a fixed order: bounds, backdrop, grid lines with interlace fills, row
		/// labels, header, value cells, then scroll bars. Text therefore lands on top of the fills
		/// and lines. ChartObject smoothing is turned off while the grid is drawn and restored
		/// afterwards.
		/// </summary>
		void PaintBody( MarkerPainter painter, Rectangle bounds, bool constrain )
		{
			// Re-derives the data and grid rectangles from the bounds given to this paint, so
			// drawing matches the client area even when layout was not recomputed.
			this.SetBounds( bounds );
			IGraphicsEx graphicsEx = painter.m_gx;
			painter.m_flags |= PaintMarkFlags.NoHighlightAttr;
			this.PaintBackdrop( painter );
			GridPainter gridPainter = new GridPainter(this, painter, graphicsEx);
			SmoothFlags smooth = graphicsEx.Smooth;
			graphicsEx.Smooth = ( smooth & ~SmoothFlags.ChartObject );
			this.PaintHorizontalGrid( painter.m_gx, ref gridPainter );
			this.PaintVerticalGrid( painter.m_gx, ref gridPainter );
			this.PaintRowText( painter, ref gridPainter );
			if ( this.showHeader )
			{
				this.PaintColumnText( painter, ref gridPainter );
			}
			this.PaintValueCells( ref gridPainter );
			graphicsEx.Smooth = smooth;
			gridPainter.Release();
			// A constrained paint leaves layout dirty so the next normal paint recomputes it, and
			// it draws no scroll bars.
			if ( constrain )
			{
				this.layoutDirty = true;
				return;
			}
			this.PaintScrollBars( graphicsEx );
		}

		/// <summary>
		/// In monochrome style only a black line at the top of the grid is drawn. Otherwise the
		/// header band is filled when shown, and the data area is filled together with the label
		/// column to its left.
		/// </summary>
		void PaintBackdrop( MarkerPainter painter )
		{
			bool value = painter.IsStyle( ChartStyles.Monochrome );
			if ( value )
			{
				painter.m_gx.DrawLine( Pens.Black, this.dataBounds.X, this.gridBounds.Y, this.dataBounds.Right, this.gridBounds.Y );
				return;
			}
			if ( this.showHeader )
			{
				Brush brush = new SolidBrush( this.BackColorHeader );
				Rectangle rect = new Rectangle( this.dataBounds.X, this.gridBounds.Y, this.dataBounds.Width, this.cellHeight );
				painter.m_gx.FillRectangle( brush, rect );
				brush.Dispose();
			}
			Brush brush2 = new SolidBrush( this.BackColorData );
			painter.m_gx.FillRectangle( brush2, this.gridBounds.X, this.dataBounds.Y, this.dataBounds.Width + this.verticalScroll.labelWidth, this.dataBounds.Height );
			brush2.Dispose();
		}

		/// <summary>
		/// Draws one line at the top of each visible row and a final line at the bottom of the data
		/// area. Row i ends at dataBounds.Y + MultiplyDivide(i + 1, dataBounds.Height, markCount).
		/// For example, a height of 90 with 3 rows puts boundaries at 30, 60 and 90.
		/// </summary>
		void PaintHorizontalGrid( IGraphicsEx gx, ref GridPainter gridPainter )
		{
			Color color2;
			if (!gridPainter.monochrome)
			{
				color2 = this.HorizontalGridColor;
			}
			else
			{
				color2 = Color.Black;
			}
			Brush brush2 = new SolidBrush( color2 );
			Brush brush = null;
			if ( this.interlaced == Interlaced.Horizontal )
			{
				Color color;
				if (!gridPainter.monochrome)
				{
					color = this.BackColorDataAlternate;
				}
				else
				{
					color = Color.LightGray;
				}
				brush = new SolidBrush( color );
			}
			// Each horizontal line spans the label column plus the data area and is one pixel
			// high. Only its Y changes in the loop.
			Rectangle rect = new Rectangle(this.gridBounds.X, 0, this.dataBounds.Width + (this.dataBounds.X - this.gridBounds.X), 1);
			Rectangle r = new Rectangle(this.gridBounds.X, this.dataBounds.Y, this.verticalScroll.labelWidth, this.cellHeight);
			if ( this.showHeader )
			{
				gx.FillRectangle( brush2, this.dataBounds.X, this.gridBounds.Y, this.dataBounds.Width, 1 );
			}
			for ( int num = 0; num < this.verticalScroll.markCount; num++ )
			{
				r.Height = this.dataBounds.Y + DrawingHelper.MultiplyDivide(num + 1, this.dataBounds.Height, this.verticalScroll.markCount) - r.Y;
				rect.Y = r.Y;
				// Shading uses the absolute row index (num + scrollPosition), so a shaded row
				// stays shaded as it scrolls. With scrollPosition 1, the first visible row is
				// absolute row 1 and is shaded.
				if ( this.interlaced == Interlaced.Horizontal && (num + this.verticalScroll.scrollPosition) % 2 == 1 )
				{
					gx.FillRectangle( brush, rect.X + 1, rect.Y + 1, rect.Width - 1, this.cellHeight );
				}
				gx.FillRectangle( brush2, rect );
				r.Y = r.Bottom;
			}
			rect.Y = this.dataBounds.Bottom;
			gx.FillRectangle( brush2, rect );
			brush2.Dispose();
			if ( brush != null )
			{
				brush.Dispose();
			}
		}

		/// <summary>
		/// Draws the left edge of the label column first, then a line at the left of each visible
		/// column running from the header top to the data bottom, and finally the right edge.
		/// Column widths use the same proportional split as the rows.
		/// </summary>
		void PaintVerticalGrid( IGraphicsEx gx, ref GridPainter gridPainter )
		{
			Color color;
			if (!gridPainter.monochrome)
			{
				color = this.VerticalGridColor;
			}
			else
			{
				color = Color.Black;
			}
			Brush brush2 = new SolidBrush( color );
			Brush brush = null;
			if ( this.interlaced == Interlaced.Vertical )
			{
				Color color2;
				if (!gridPainter.monochrome)
				{
					color2 = this.BackColorDataAlternate;
				}
				else
				{
					color2 = Color.LightGray;
				}
				brush = new SolidBrush( color2 );
			}
			Rectangle rect = new Rectangle( this.gridBounds.X, this.dataBounds.Y, 1, this.dataBounds.Height + 1 );
			gx.FillRectangle( brush2, rect );
			rect.Y = this.gridBounds.Y;
			rect.Height = this.dataBounds.Height + (this.dataBounds.Y - this.gridBounds.Y);
			Rectangle r = new Rectangle( this.dataBounds.X, this.gridBounds.Y, this.cellWidth, this.cellHeight );
			for ( int columnIndex = 0; columnIndex < this.horizontalScroll.markCount; columnIndex++ )
			{
				r.Width = this.dataBounds.X + DrawingHelper.MultiplyDivide( columnIndex + 1, this.dataBounds.Width, this.horizontalScroll.markCount ) - r.X;
				rect.X = r.X;
				// Vertical interlacing shades columns whose absolute index is even.
				if ( this.interlaced == Interlaced.Vertical && (columnIndex + this.horizontalScroll.scrollPosition) % 2 == 0 )
				{
					gx.FillRectangle( brush, rect.X + 1, this.dataBounds.Y + 1, this.cellWidth, this.dataBounds.Height - 1 );
				}
				gx.FillRectangle( brush2, rect );
				r.X = r.Right;
			}
			// When the visible window runs past the last item, a closing line is drawn after the
			// last column in the loop.
			if ( this.horizontalScroll.scrollPosition + this.horizontalScroll.markCount > this.horizontalScroll.totalCount )
			{
				rect.X = r.X;
				gx.FillRectangle( brush2, rect );
			}
			rect.X = this.dataBounds.Right;
			// The right edge is one pixel taller so it meets the bottom line drawn by
			// PaintHorizontalGrid.
			rect.Height += 1;
			gx.FillRectangle( brush2, rect );
			brush2.Dispose();
			if ( brush != null )
			{
				brush.Dispose();
			}
		}

		/// <summary>
		/// Draws the label column for the visible rows, from scrollPosition up to
		/// min(scrollPosition + markCount, totalCount). The legend iteration is first advanced past
		/// the items above the window, and the loop stops early when the collection has no next
		/// item.
		/// </summary>
		void PaintRowText( MarkerPainter painter, ref GridPainter gridPainter )
		{
			bool skipOdd = this.useCompactView && !this.isVertical;
			int num = this.verticalScroll.scrollPosition + this.verticalScroll.markCount;
			num = Math.Min( num, this.verticalScroll.totalCount );
			int firstItem = this.ResolveScrollIndex( this.verticalScroll.scrollPosition, true );
			// In compact horizontal view each series has two rows and only the even row is
			// labeled. The first label to draw is therefore (firstItem + 1) / 2. For example, row
			// 3 gives 2, because rows 0 and 2 already carried labels for series 0 and 1.
			if ( skipOdd )
			{
				firstItem = (firstItem + 1) / 2;
			}
			bool value = false;
			this.verticalScroll.legendItems.BeforeLoop( painter, false, false, ref value );
			bool drawLine = this.verticalScroll.legendItems.DrawLine( painter );
			StringAlignment alignment = this.ambient.RightToLeft ? StringAlignment.Far : StringAlignment.Near;
			Color textColor;
			if ( this.interlaced == Interlaced.Horizontal )
			{
				textColor = this.TextColorDataAlternate;
			}
			else
			{
				textColor = Color.Empty;
			}
			gridPainter.a( (DravoTec.WebForms.Internal.Highlight.HighlightType)(this.isVertical ? 1 : 0), this.TextColorData, textColor, alignment );
			if ( !this.isVertical )
			{
				// Moves the painter's current series or point forward by the number of items
				// skipped, in the painter's direction sign.
				painter.m_currentSeries += painter.m_seriesSign * firstItem;
			}
			else
			{
				painter.m_currentPoint += painter.m_pointSign * firstItem;
			}
			int rowIndex = this.verticalScroll.scrollPosition;
			Rectangle r = new Rectangle( this.gridBounds.X, this.dataBounds.Y, this.verticalScroll.labelWidth, this.cellHeight );
			while ( rowIndex < num )
			{
				r.Height = this.dataBounds.Y + DrawingHelper.MultiplyDivide( rowIndex - this.verticalScroll.scrollPosition + 1, this.dataBounds.Height, this.verticalScroll.markCount ) - r.Y;
				if ( !skipOdd || (rowIndex & 1) == 0 )
				{
					string text;
					string legendText;
					ILegendBoxItem item;
					int index;
					// In vertical layout the rows are points, so hidden items are always included.
					// Otherwise hidden series are included only when showHiddenSeries is set.
					if ( !this.verticalScroll.legendItems.NextItem( painter, this.showHiddenSeries || this.isVertical, out text, out legendText, out item, out index ) )
					{
						break;
					}
					string displayText = ( this.hasTextExtent && this.isVertical ) ? text : legendText;
					bool alternate = this.interlaced == Interlaced.Horizontal && rowIndex % 2 == 1;
					gridPainter.PaintItem( true, index, index, rowIndex, -1, ref r, displayText, ref this.verticalScroll, alternate, drawLine );
				}
				rowIndex++;
				r.Y = r.Bottom;
			}
			this.verticalScroll.legendItems.AfterLoop( painter );
		}

		/// <summary>
		/// Draws the header row for the visible columns, using centered header text and no
		/// alternate color. It mirrors PaintRowText with the orientation roles exchanged.
		/// </summary>
		void PaintColumnText( MarkerPainter painter, ref GridPainter gridPainter )
		{
			bool skipOdd = this.useCompactView && this.isVertical;
			int num = this.horizontalScroll.scrollPosition + this.horizontalScroll.markCount;
			num = Math.Min( num, this.horizontalScroll.totalCount );
			int firstItem = this.ResolveScrollIndex( this.horizontalScroll.scrollPosition, false );
			if ( skipOdd )
			{
				firstItem = (firstItem + 1) / 2;
			}
			bool value = false;
			this.horizontalScroll.legendItems.BeforeLoop( painter, false, false, ref value );
			bool drawLine = this.horizontalScroll.legendItems.DrawLine( painter );
			int columnIndex = this.horizontalScroll.scrollPosition;
			gridPainter.a( (DravoTec.WebForms.Internal.Highlight.HighlightType)(this.isVertical ? 0 : 1), this.TextColorHeader, Color.Empty, StringAlignment.Center );
			if ( !this.isVertical )
			{
				painter.m_currentPoint += painter.m_pointSign * firstItem;
			}
			else
			{
				painter.m_currentSeries += painter.m_seriesSign * firstItem;
			}
			Rectangle r = new Rectangle( this.dataBounds.X, this.gridBounds.Y, this.cellWidth, this.cellHeight );
			while ( columnIndex < num )
			{
				r.Width = this.dataBounds.X + DrawingHelper.MultiplyDivide( columnIndex - this.horizontalScroll.scrollPosition + 1, this.dataBounds.Width, this.horizontalScroll.markCount ) - r.X;
				if ( !skipOdd || (columnIndex & 1) == 0 )
				{
					string text;
					string legendText;
					ILegendBoxItem item;
					int index;
					if ( !this.horizontalScroll.legendItems.NextItem( painter, this.showHiddenSeries || !this.isVertical, out text, out legendText, out item, out index ) )
					{
						break;
					}
					string displayText = ( this.hasTextExtent && !this.isVertical ) ? text : legendText;
					gridPainter.PaintItem( true, index, index, -1, columnIndex, ref r, displayText, ref this.horizontalScroll, false, drawLine );
				}
				columnIndex++;
				r.X = r.Right;
			}
			this.verticalScroll.legendItems.AfterLoop( painter );
		}

		/// <summary>
		/// Fills each visible cell with its formatted value. series advances by one per row and
		/// point by one per column, starting from the scroll positions mapped through
		/// ResolveScrollIndex. Cells entirely above or left of the grid are skipped. The row loop
		/// returns, and the column loop breaks, once a cell starts past the grid's bottom or right
		/// edge.
		/// </summary>
		void PaintValueCells( ref GridPainter gridPainter )
		{
			int width = this.dataBounds.Width;
			int height = this.dataBounds.Height;
			int lastColumn = this.horizontalScroll.scrollPosition + this.horizontalScroll.markCount;
			lastColumn = Math.Min( lastColumn, this.horizontalScroll.totalCount );
			int firstPoint = this.ResolveScrollIndex( this.horizontalScroll.scrollPosition, false );
			int lastRow = this.verticalScroll.scrollPosition + this.verticalScroll.markCount;
			lastRow = Math.Min( lastRow, this.verticalScroll.totalCount );
			int series = this.ResolveScrollIndex( this.verticalScroll.scrollPosition, true );
			Color textColor;
			if ( this.interlaced != Interlaced.None )
			{
				textColor = this.TextColorDataAlternate;
			}
			else
			{
				textColor = Color.Empty;
			}
			gridPainter.a( DravoTec.WebForms.Internal.Highlight.HighlightType.SeriesPoint, this.TextColorData, textColor, StringAlignment.Far );
			Rectangle r = this.dataBounds;
			int rowIndex = this.verticalScroll.scrollPosition;
			while ( rowIndex < lastRow )
			{
				r.Height = this.dataBounds.Y + DrawingHelper.MultiplyDivide( rowIndex - this.verticalScroll.scrollPosition + 1, height, this.verticalScroll.markCount ) - r.Y;
				if ( r.Bottom >= this.gridBounds.Y )
				{
					if ( r.Y > this.gridBounds.Bottom )
					{
						return;
					}
					// Skips hidden series in the row direction. In compact view the index steps by
					// 2 and is halved before the check. For example, if index 4 (series 2) is
					// hidden it moves to 6 (series 3).
					if ( !this.isVertical && this.HasHiddenSeries )
					{
						int step = this.useCompactView ? 2 : 1;
						while ( !this.IsSeriesShown( series / step ) )
						{
							series += step;
						}
					}
					int point = firstPoint;
					r.X = this.dataBounds.X;
					for ( int columnIndex = this.horizontalScroll.scrollPosition; columnIndex < lastColumn; columnIndex++ )
					{
						r.Width = this.dataBounds.X + DrawingHelper.MultiplyDivide( columnIndex - this.horizontalScroll.scrollPosition + 1, width, this.horizontalScroll.markCount ) - r.X;
						if ( r.Right >= this.gridBounds.X )
						{
							if ( r.X > this.gridBounds.Right )
							{
								break;
							}
							if ( this.isVertical && this.HasHiddenSeries )
							{
								int step = this.useCompactView ? 2 : 1;
								while ( !this.IsSeriesShown( point / step ) )
								{
									point += step;
								}
							}
							Axis axis;
							int seriesIndex;
							int pointIndex;
							// The returned seriesIndex and pointIndex are the real data indices
							// after any swap and compact halving. They are passed on for per-cell
							// styling.
							double value = this.GetAxisValue( series, point, out axis, out seriesIndex, out pointIndex, false );
							string text;
							if ( !DataValues.IsHiddenValue( value ) )
							{
								// Values are divided by the axis scale unit before formatting.
								// Hidden values produce a null text.
								text = axis.GetActiveValueFormat().FormatNumber( value / axis.ScaleUnit );
							}
							else
							{
								text = null;
							}
							bool alternate = ( this.interlaced == Interlaced.Horizontal && rowIndex % 2 != 0 )
								|| ( this.interlaced == Interlaced.Vertical && columnIndex % 2 != 0 );
							gridPainter.PaintItem( false, seriesIndex, pointIndex, rowIndex, columnIndex, ref r, text, ref this.horizontalScroll, alternate, false );
						}
						point++;
						r.X = r.Right;
					}
				}
				rowIndex++;
				series++;
				r.Y = r.Bottom;
			}
		}

		/// <summary>
		/// True only when hidden series are not being displayed and the ambient reports fewer
		/// visible series than it has in total.
		/// </summary>
		bool HasHiddenSeries
		{
			get
			{
				return !this.showHiddenSeries && this.ambient.ScaleInfo.m_seriesCount != this.ambient.ScaleInfo.m_visibleSeriesCount;
			}
		}

		/// <summary>
		/// Converts a scroll position, counted in displayed rows or columns, into a raw index along
		/// the series direction by skipping hidden series. For example, with step 1 and series 1
		/// hidden, index 2 resolves to series 3. In compact view with series 1 hidden, index 3
		/// resolves to 2 * 2 + 1 = 5, the Y row of series 2. The point direction, or a grid with no
		/// hidden series, returns the index unchanged.
		/// </summary>
		int ResolveScrollIndex( int index, bool vertical )
		{
			if ( vertical == this.isVertical || !this.HasHiddenSeries )
			{
				return index;
			}
			int count = 0;
			int series = -1;
			int step = this.useCompactView ? 2 : 1;
			while ( count <= index )
			{
				series++;
				if ( this.IsSeriesShown( series ) )
				{
					count += step;
				}
			}
			return series * step + index % step;
		}

		/// <summary>
		/// Sets the graphics' current object while the bars paint. A bar that is no longer needed
		/// is dropped, so the next AttachScrollBar creates a fresh one.
		/// </summary>
		void PaintScrollBars( IGraphicsEx gx )
		{
			gx.CurrentObject = this;
			if ( this.HasHorizontalScroll() )
			{
				this.PaintHorizontalScrollBar( gx );
			}
			else
			{
				this.horizontalScroll.scrollBar = null;
			}
			if ( this.HasVerticalScroll() )
			{
				this.PaintVerticalScrollBar( gx );
			}
			else
			{
				this.verticalScroll.scrollBar = null;
			}
			gx.CurrentObject = null;
		}

		/// <summary>
		/// Needed when not all columns fit, except in horizontal chart-size mode, where the columns
		/// follow the chart's own marks and scroll position.
		/// </summary>
		bool HasHorizontalScroll()
		{
			return this.horizontalScroll.markCount < this.horizontalScroll.totalCount && ( this.isVertical || !this.chartSizeMode );
		}

		/// <summary>
		/// Needed when not all rows fit, except in vertical chart-size mode.
		/// </summary>
		bool HasVerticalScroll()
		{
			return this.verticalScroll.markCount < this.verticalScroll.totalCount && ( !this.isVertical || !this.chartSizeMode );
		}

		/// <summary>
		/// Paints a 10-pixel strip under the data area. It uses the bar attached by
		/// UpdateScrollRanges or GetScrollBar.
		/// </summary>
		void PaintHorizontalScrollBar( IGraphicsEx gx )
		{
			Rectangle rect = new Rectangle(this.dataBounds.X, this.dataBounds.Bottom, this.dataBounds.Width, 10);
			this.horizontalScroll.scrollBar.Paint( gx, this.BackColorData, this.HorizontalGridColor, ref rect );
		}

		void PaintVerticalScrollBar( IGraphicsEx gx )
		{
			Rectangle rect = new Rectangle(this.dataBounds.Right, this.dataBounds.Y, 10, this.dataBounds.Height);
			this.verticalScroll.scrollBar.Paint( gx, this.BackColorData, this.VerticalGridColor, ref rect );
		}

		/// <summary>
		/// Starts from a one-pixel border in the horizontal grid color. It returns false, drawing
		/// nothing, when there is no cell attribute collection or its call returns false. A pen is
		/// made only when the resulting border is not the plain one-pixel default. The text color
		/// and font are replaced only when the attributes set them, and a font is created only for
		/// a non-regular style.
		/// </summary>
		bool ApplyCellStyle( IGraphicsEx gx, int series, int point, Rectangle bounds, ref Font font, ref Color textColor )
		{
			CellAttributes cellAttributes = new CellAttributes();
			cellAttributes.BorderWidth = 1;
			cellAttributes.BorderColor = this.HorizontalGridColor;
			if (this.cellAttributes == null)
			{
				return false;
			}
			if (!this.cellAttributes.a(cellAttributes, series, point))
			{
				return false;
			}
			Pen pen = null;
			Brush brush = null;
			if (cellAttributes.BorderColor != Color.Empty || cellAttributes.BorderWidth != 1)
			{
				pen = new Pen(cellAttributes.BorderColor, (float)cellAttributes.BorderWidth);
			}
			if (cellAttributes.BackColor != Color.Empty)
			{
				brush = new SolidBrush(cellAttributes.BackColor);
			}
			DataGrid.DrawCellFrame( gx, bounds, brush, pen );
			if (brush != null)
			{
				brush.Dispose();
			}
			if (pen != null)
			{
				pen.Dispose();
			}
			if (cellAttributes.TextColor != Color.Empty)
			{
				textColor = cellAttributes.TextColor;
			}
			if (cellAttributes.FontStyle != FontStyle.Regular)
			{
				font = new Font(font, cellAttributes.FontStyle);
			}
			return true;
		}

		/// <summary>
		/// Takes the font and text color from the highlight resources and draws the cell frame with
		/// their brush and pen.
		/// </summary>
		static void ApplyHighlightStyle(IGraphicsEx gx, Rectangle bounds, ref Font font, ref Color textColor, HighlightResources resources)
		{
			font = resources.Font;
			textColor = resources.Color;
			DataGrid.DrawCellFrame( gx, bounds, resources.Brush, resources.Pen );
		}

		/// <summary>
		/// The fill is inset by one pixel on the top and left, while the outline uses the original
		/// rectangle. For example, bounds (10, 20, 40, 18) fill (11, 21, 39, 17).
		/// </summary>
		static void DrawCellFrame( IGraphicsEx gx, Rectangle bounds, Brush brush, Pen pen )
		{
			Rectangle rectangle = bounds;
			bounds.X++;
			bounds.Y++;
			bounds.Height--;
			bounds.Width--;
			if ( brush != null )
			{
				gx.FillRectangle( brush, bounds );
			}
			if ( pen != null )
			{
				gx.DrawRectangle( pen, rectangle );
			}
		}

		/// <summary>
		/// The marker size is a third of the cell height. It is centered vertically and placed
		/// after the label offset. For example, a cellHeight of 18 gives size 6 at x = left +
		/// offset + 12.
		/// </summary>
		void DrawMarker( MarkerPainter painter, Rectangle bounds, int offset, bool highlight )
		{
			int num = this.cellHeight / 3;
			painter.m_attributesThis.markerSize = (short)num;
			painter.DrawMarkerAt( bounds.Left + offset + (this.cellHeight + num) / 2, (bounds.Top + bounds.Bottom) / 2, num, 0, highlight );
		}

		double GetAxisValue(int series, int point, out Axis axis, bool resolve)
		{
			int num;
			int pointIndex;
			return this.GetAxisValue( series, point, out axis, out num, out pointIndex, resolve );
		}

		/// <summary>
		/// With resolve set, both indices are first mapped through ResolveScrollIndex. In vertical
		/// layout series and point are swapped, because rows then hold points. In compact view an
		/// even series index reads X and an odd one reads Y of series index / 2. For example, index
		/// 5 reads Y of series 2.
		/// </summary>
		double GetAxisValue( int series, int point, out Axis axis, out int seriesIndex, out int pointIndex, bool resolve )
		{
			if (resolve)
			{
				series = this.ResolveScrollIndex( series, true );
				point = this.ResolveScrollIndex( point, false );
			}
			seriesIndex = series;
			pointIndex = point;
			if ( this.isVertical )
			{
				DrawingHelper.SwapInts( ref seriesIndex, ref pointIndex );
			}
			bool isXValue = false;
			if ( this.useCompactView )
			{
				isXValue = (seriesIndex & 1) == 0;
				seriesIndex = seriesIndex / 2;
			}
			AxisX axisX;
			AxisY axisY;
			this.ambient.GetSeriesAxes( seriesIndex, out axisX, out axisY );
			if ( isXValue )
			{
				axis = axisX;
				return this.data.X[seriesIndex, pointIndex];
			}
			axis = axisY;
			return this.data.Y[seriesIndex, pointIndex];
		}

		void ComputeLayoutBounds(IGraphicsEx gx, ref Rectangle bounds, bool constrain)
		{
			Rectangle rectangle = Rectangle.Empty;
			this.ComputeLayoutBounds(gx, ref bounds, constrain, ref rectangle);
		}

		/// <summary>
		/// Without an ambient nothing is computed and layout stays dirty. The steps depend on each
		/// other: MeasureCells sets the cell size and marker offsets, MeasureLabels uses them and
		/// may widen cells, UpdateScaleState may replace the widths with chart spacing, and
		/// UpdateScrollRanges uses the final sizes to pick the visible window.
		/// </summary>
		void ComputeLayoutBounds(IGraphicsEx gx, ref Rectangle bounds, bool constrain, ref Rectangle mainBounds)
		{
			if (this.ambient == null)
			{
				return;
			}
			this.ambient.UpdateScaleInfo(gx, constrain, mainBounds);
			ScaleInfoBase scaleInfo = this.ambient.ScaleInfo;
			// useRawData selects the raw data source instead of the processed one.
			// UpdateScaleState allows chart-size mode only for the processed one.
			this.data = (IDataEx)((!this.useRawData) ? scaleInfo.m_data : scaleInfo.m_dataRaw);
			this.usingRawDataSource = (object)this.data == (object)scaleInfo.m_dataRaw;
			this.layoutDirty = false;
			Font font = this.Font;
			bool value = false;
			if (gx == null)
			{
				// Measuring needs a graphics object. A temporary one is created here and disposed
				// once measuring is done.
				gx = DockableBar.CreateGraphics();
				value = true;
			}
			this.isVertical = this.IsVertical;
			bool showXValues;
			if (!this.data.X.HasData)
			{
				showXValues = false;
			}
			else
			{
				showXValues = !this.hideXValues;
			}
			// Compact view is used only when X values are present and not hidden and are not
			// already serving as shared headers.
			this.sharedDataSource = this.xValuesAsHeaders && showXValues && this.data.X.Shared;
			this.useCompactView = (showXValues && !this.sharedDataSource);
			int seriesCount;
			if (!this.showHiddenSeries)
			{
				seriesCount = scaleInfo.m_visibleSeriesCount;
			}
			else
			{
				seriesCount = this.data.Series;
			}
			int pointCount = this.data.Points;
			this.verticalScroll.totalCount = seriesCount;
			if (this.useCompactView)
			{
				// Compact view gives each series an X row and a Y row, so 3 visible series make 6
				// rows.
				this.verticalScroll.totalCount = this.verticalScroll.totalCount * 2;
			}
			this.horizontalScroll.totalCount = pointCount;
			this.MeasureCells(gx, font, scaleInfo, seriesCount);
			this.verticalScroll.legendItems = this.GetLegendItems(true);
			this.horizontalScroll.legendItems = this.GetLegendItems(false);
			if (this.isVertical)
			{
				// In vertical layout the row and column roles are exchanged before labels are
				// measured. Scroll positions stay with their own direction.
				this.SwapScrollStates();
			}
			this.MeasureLabels(gx, scaleInfo, font);
			this.UpdateScaleState(scaleInfo);
			if (value)
			{
				((IDisposable)gx).Dispose();
			}
			this.UpdateScrollRanges(scaleInfo, ref bounds);
		}

		/// <summary>
		/// Walks the displayed series, skipping hidden raw indices, and keeps the largest label
		/// extent of each series' Y axis, plus its X axis in compact view. For example, a widest
		/// label of 50 with padding 1 gives a cell width of 53. A font height of 13 with vertical
		/// padding 2 gives a cell height of 18.
		/// </summary>
		void MeasureCells(IGraphicsEx gx, Font font, ScaleInfoBase scaleInfo, int seriesCount)
		{
			Size size = new Size(0, 0);
			int num = 0;
			for (int shownIndex = 0; shownIndex < seriesCount; shownIndex++)
			{
				while (!this.IsSeriesShown(num))
				{
					num++;
				}
				AxisX axis;
				AxisY axisY;
				this.ambient.GetSeriesAxes(num, out axis, out axisY);
				Size size3 = axisY.MeasureLabels(gx, font, true);
				DrawingHelper.ExpandSize(size3, ref size);
				if (this.useCompactView)
				{
					size3 = axis.MeasureLabels(gx, font, true);
					DrawingHelper.ExpandSize(size3, ref size);
				}
				num++;
			}
			int verticalPadding = scaleInfo.LogicalToPhysical(2);
			int padding = scaleInfo.LogicalToPhysical(1);
			int fontHeight = (int)gx.GetFontHeight(font);
			this.cellWidth = size.Width + padding * 2 + 1;
			this.cellHeight = fontHeight + verticalPadding * 2 + 1;
			// Without markers no label space is reserved for them in either direction.
			if (!this.showMarkers)
			{
				this.verticalScroll.offset = this.horizontalScroll.offset = 0;
				return;
			}
			bool flag;
			if ((scaleInfo.m_dwTypeProp & DravoTec.WebForms.Internal.GalleryProp.OneSeries) != 0)
			{
				flag = true;
			}
			else
			{
				flag = scaleInfo.IsFlag(DravoTec.WebForms.Internal.AttributesFlags.EachBar);
			}
			// The marker offset is one cell height plus padding plus the marker size. With
			// cellHeight 18 and padding 1 that is 18 + 1 + 6 = 25. With the OneSeries gallery
			// property or the EachBar flag it goes to the column labels, and otherwise to the row
			// labels.
			int markerOffset = this.cellHeight + padding + this.cellHeight / 3;
			this.verticalScroll.offset = !flag ? markerOffset : 0;
			this.horizontalScroll.offset = flag ? markerOffset : 0;
		}

		/// <summary>
		/// Sets the row-label column width and widens cells to fit header text when the header is
		/// shown. Each width adds the direction's marker offset plus four margins. For example,
		/// header text 45 with offset 25 and margin 1 gives 74, so cellWidth becomes max(53, 74) =
		/// 74.
		/// </summary>
		void MeasureLabels(IGraphicsEx gx, ScaleInfoBase scaleInfo, Font font)
		{
			int margin = scaleInfo.LogicalToPhysical(1);
			bool value;
			Size extent2;
			Size extent = this.horizontalScroll.legendItems.GetTextExtent( gx, font, out value, out extent2 );
			this.hasTextExtent = !extent2.IsEmpty;
			if ( this.hasTextExtent )
			{
				extent = extent2;
			}
			int width = extent.Width;
			extent = this.verticalScroll.legendItems.GetTextExtent( gx, font, out value, out extent2 );
			this.verticalScroll.labelWidth = extent.Width;
			width += this.horizontalScroll.offset + margin * 4;
			this.verticalScroll.labelWidth += this.verticalScroll.offset + margin * 4;
			if ( this.showHeader )
			{
				this.cellWidth = Math.Max( width, this.cellWidth );
			}
		}

		/// <summary>
		/// Chart-size mode is allowed only for processed data, content layout value 0, a gallery
		/// with an axis, no X data, horizontal grid and chart, and a label column that fits left of
		/// the chart area. Even then it applies only if the chart's point spacing is at least the
		/// cell width.
		/// </summary>
		void UpdateScaleState(ScaleInfoBase scaleInfo)
		{
			this.columnStride = this.cellWidth;
			this.scaleRemainder = 0;
			if ( (object)this.data != (object)scaleInfo.m_data
				|| (int)this.contentLayout != 0
				|| (scaleInfo.m_dwTypeProp & DravoTec.WebForms.Internal.GalleryProp.Axis) == 0
				|| scaleInfo.m_bUseXData )
			{
				this.chartSizeMode = false;
			}
			else if ( this.isVertical || scaleInfo.m_bHorizontal )
			{
				this.chartSizeMode = false;
			}
			else
			{
				this.chartSizeMode = this.verticalScroll.labelWidth <= scaleInfo.m_rcChart.left - scaleInfo.m_rcControl.left;
			}
			if ( !this.chartSizeMode )
			{
				return;
			}
			// Adopts the chart's spacing and extends the label column to the chart's left edge.
			// For example, with the chart 80 pixels in and a spacing of 90, the label width
			// becomes 81 and the cell width 90.
			if ( scaleInfo.m_xyDist >= this.cellWidth )
			{
				this.scaleRemainder = scaleInfo.m_nRemainder;
				this.verticalScroll.labelWidth = scaleInfo.m_rcChart.left - scaleInfo.m_rcControl.left + 1;
				this.cellWidth = scaleInfo.m_xyDist;
			}
			else
			{
				this.chartSizeMode = false;
			}
		}

		/// <summary>
		/// Works out how many rows and columns fit. Overflow in cells is rounded up to give the
		/// number hidden. For example, 10 points at width 74 with an 81-pixel label column in 500
		/// pixels gives (821 - 500) / 74 = 4.34, so 5 are hidden and 5 shown. If that pass needs
		/// scroll bars, a second pass runs with 10 pixels less for each bar. Scroll positions are
		/// clamped to the new hidden counts.
		/// </summary>
		void UpdateScrollRanges( ScaleInfoBase scaleInfo, ref Rectangle bounds)
		{
			bool flag = false;
			int width = bounds.Width;
			int height = bounds.Height;
			for ( ;; )
			{
				int rowCount;
				if ( this.showHeader )
				{
					rowCount = this.verticalScroll.totalCount + 1;
				}
				else
				{
					rowCount = this.verticalScroll.totalCount;
				}
				double columnOverflow = ((double)(this.horizontalScroll.totalCount * this.cellWidth + this.verticalScroll.labelWidth) - (double)width) / this.cellWidth;
				double rowOverflow = ((double)(rowCount * this.cellHeight) - (double)height) / this.cellHeight;
				columnOverflow = Math.Max(columnOverflow, 0.0);
				rowOverflow = Math.Max(rowOverflow, 0.0);
				int scrollColumns = (int)Math.Ceiling(columnOverflow);
				this.horizontalScroll.scrollPosition = Math.Min(scrollColumns, this.horizontalScroll.scrollPosition);
				this.horizontalScroll.markCount = this.horizontalScroll.totalCount - scrollColumns;
				int scrollRows = (int)Math.Ceiling(rowOverflow);
				this.verticalScroll.scrollPosition = Math.Min(scrollRows, this.verticalScroll.scrollPosition);
				this.verticalScroll.markCount = this.verticalScroll.totalCount - scrollRows;
				// Chart-size mode takes the mark count and scroll position from the chart and
				// skips the second pass.
				if ( this.chartSizeMode )
				{
					if ( !this.isVertical )
					{
						this.horizontalScroll.markCount = scaleInfo.m_nNumMark;
						this.horizontalScroll.scrollPosition = scaleInfo.m_nScrollPos;
					}
					else
					{
						this.verticalScroll.markCount = scaleInfo.m_nNumMark;
						this.verticalScroll.scrollPosition = scaleInfo.m_nScrollPos;
					}
					break;
				}
				if ( flag )
				{
					break;
				}
				flag = true;
				if ( this.HasHorizontalScroll() )
				{
					height -= 10;
				}
				if ( this.HasVerticalScroll() )
				{
					width -= 10;
				}
			}
			// At least one row and one column are always kept, even when nothing fits.
			this.verticalScroll.markCount = Math.Max( 1, this.verticalScroll.markCount);
			this.horizontalScroll.markCount = Math.Max( 1, this.horizontalScroll.markCount);
			// For content layout value 0, cells are widened to fill the width and the leftover
			// pixels go to scaleRemainder. Continuing the example, (500 - 81 - 1) / 5 = 83 with a
			// remainder of 3.
			if ( !this.chartSizeMode && (int)this.contentLayout == 0 )
			{
				this.cellWidth = Math.Max(this.cellWidth, (width - this.verticalScroll.labelWidth - 1) / this.horizontalScroll.markCount);
				this.scaleRemainder = (width - this.verticalScroll.labelWidth - 1) % this.horizontalScroll.markCount;
			}
			this.SetBounds( bounds );
			if ( this.HasHorizontalScroll() )
			{
				this.horizontalScroll.AttachScrollBar( this, this.dataBounds.Width, EmbeddedScrollBar.Flags.Horz | EmbeddedScrollBar.Flags.DrawBox );
			}
			if ( this.HasVerticalScroll() )
			{
				this.verticalScroll.AttachScrollBar( this, this.dataBounds.Height, EmbeddedScrollBar.Flags.DrawBox | EmbeddedScrollBar.Flags.Top2Bottom );
			}
		}

		/// <summary>
		/// The data area starts one header row down, when the header is shown, and after the label
		/// column. Its size is visible rows times cellHeight, and visible columns times cellWidth
		/// plus the remainder. For example, 5 columns of 83 plus 3 gives 418.
		/// </summary>
		void SetBounds( Rectangle bounds )
		{
			this.dataBounds = this.gridBounds = bounds;
			if ( this.showHeader )
			{
				this.dataBounds.Y += this.cellHeight;
			}
			this.dataBounds.Height = this.verticalScroll.markCount * this.cellHeight;
			this.dataBounds.X += this.verticalScroll.labelWidth;
			this.dataBounds.Width = this.horizontalScroll.markCount * this.cellWidth + this.scaleRemainder;
		}

		/// <summary>
		/// Row labels come from the series attributes and column labels from the global X-axis
		/// attributes. In vertical layout SwapScrollStates then exchanges them.
		/// </summary>
		ILegendItemCollection GetLegendItems( bool series )
		{
			if ( series )
			{
				return this.ambient.ScaleInfo.m_data.GetSeriesAttributes();
			}
			return this.ambient.GlobalAttributes.axisX;
		}

		bool IsSeriesShown( int series )
		{
			return this.showHiddenSeries || this.ambient.IsSeriesVisible( series );
		}

		/// <summary>
		/// Exchanges only offset, totalCount and the legend items. Mark counts and label width are
		/// computed afterwards, and scroll positions stay with their own direction.
		/// </summary>
		void SwapScrollStates()
		{
			DrawingHelper.SwapInts( ref this.horizontalScroll.offset, ref this.verticalScroll.offset );
			DrawingHelper.SwapInts( ref this.horizontalScroll.totalCount, ref this.verticalScroll.totalCount );
			ILegendItemCollection items = this.verticalScroll.legendItems;
			this.verticalScroll.legendItems = this.horizontalScroll.legendItems;
			this.horizontalScroll.legendItems = items;
		}

		internal bool UseChartSize
		{
			get
			{
				return this.chartSizeMode;
			}
		}

		void UpdateCompactMode()
		{
			// Any content layout other than Spread makes the bar compact.
			this.Compact = (this.contentLayout != DravoTec.WebForms.ContentLayout.Spread);
		}

		protected override DockBorder DefaultDockBorder
		{
			get
			{
				return DockBorder.Border;
			}
		}

		protected override DockArea DefaultDock
		{
			get
			{
				return DockArea.Bottom;
			}
		}

		public override string ToString()
		{
			return "Data Grid";
		}

		/// <summary>
		/// A font change needs a full frame relayout, because it changes cell sizes. Color setters
		/// below only repaint.
		/// </summary>
		[Browsable(false)]
		public Font Font
		{
			get
			{
				return this.ambientFont.Get(this.ambient);
			}
			set
			{
				this.ambientFont.Set( value );
				RecalcFrameLayout( true );
			}
		}

		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.BackColorData")]
		[NotifyParentProperty(true)]
		public Color BackColorData
		{
			get
			{
				return this.backColorDataAmbient.Get(this.ambient);
			}
			set
			{
				this.backColorDataAmbient.Set( value );
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.TextColorData")]
		public Color TextColorData
		{
			get
			{
				return this.textColorDataAmbient.Get(this.ambient);
			}
			set
			{
				this.textColorDataAmbient.Set( value );
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.BackColorDataAlternate")]
		public Color BackColorDataAlternate
		{
			get
			{
				return this.backColorDataAlternateAmbient.Get(this.ambient);
			}
			set
			{
				this.backColorDataAlternateAmbient.Set( value );
				Repaint();
			}
		}

		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.TextColorDataAlternate")]
		[NotifyParentProperty(true)]
		public Color TextColorDataAlternate
		{
			get
			{
				return this.textColorDataAlternateAmbient.Get(this.ambient);
			}
			set
			{
				this.textColorDataAlternateAmbient.Set( value );
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.BackColorHeader")]
		public Color BackColorHeader
		{
			get
			{
				return this.backColorHeaderAmbient.Get(this.ambient);
			}
			set
			{
				this.backColorHeaderAmbient.Set( value );
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.TextColorHeader")]
		public Color TextColorHeader
		{
			get
			{
				return this.textColorHeaderAmbient.Get(this.ambient);
			}
			set
			{
				this.textColorHeaderAmbient.Set( value );
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.VerticalGridColor")]
		public Color VerticalGridColor
		{
			get
			{
				return this.verticalGridColorAmbient.Get(this.ambient);
			}
			set
			{
				this.verticalGridColorAmbient.Set( value );
				Repaint();
			}
		}

		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.HorizontalGridColor")]
		[NotifyParentProperty(true)]
		public Color HorizontalGridColor
		{
			get
			{
				return this.horizontalGridColorAmbient.Get(this.ambient);
			}
			set
			{
				this.horizontalGridColorAmbient.Set( value );
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.ContentLayout")]
		[DefaultValue(DravoTec.WebForms.ContentLayout.Spread)]
		public ContentLayout ContentLayout
		{
			get
			{
				return this.contentLayout;
			}
			// Changing the layout mode also changes the Compact flag and the cell widths, so
			// layout is redone.
			set
			{
				this.contentLayout = value;
				this.UpdateCompactMode();
				this.layoutDirty = true;
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.Interlaced")]
		[DefaultValue(Interlaced.None)]
		public Interlaced Interlaced
		{
			get
			{
				return this.interlaced;
			}
			set
			{
				this.interlaced = value;
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.ShowMarkers")]
		public bool ShowMarkers
		{
			get
			{
				return this.showMarkers;
			}
			// Markers change the label offsets, so layout is redone.
			set
			{
				this.showMarkers = value;
				this.layoutDirty = true;
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.ShowHeader")]
		[DefaultValue(true)]
		public bool ShowHeader
		{
			get
			{
				return this.showHeader;
			}
			set
			{
				this.showHeader = value;
				RecalcFrameLayout( true );
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.ShowHiddenSeries")]
		public bool ShowHiddenSeries
		{
			get
			{
				return this.showHiddenSeries;
			}
			set
			{
				this.showHiddenSeries = value;
				RecalcFrameLayout( true );
			}
		}

		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.ScrollPosition")]
		[Browsable(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public int ScrollPosition
		{
			// Scroll position along the point direction: columns in horizontal layout and rows in
			// vertical layout. The setter does not clamp, and the next layout limits the value to
			// the hidden count.
			get
			{
				if (!this.isVertical)
				{
					return this.horizontalScroll.scrollPosition;
				}
				return this.verticalScroll.scrollPosition;
			}
			set
			{
				if (this.isVertical)
				{
					this.verticalScroll.scrollPosition = value;
				}
				else
				{
					this.horizontalScroll.scrollPosition = value;
				}
				Repaint();
			}
		}

		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.ScrollSize")]
		[Browsable(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public int ScrollSize
		{
			// Refreshes scale info first, then returns the number of hidden items along the point
			// direction.
			get
			{
				this.ambient.UpdateScaleInfo( null, false, Rectangle.Empty );
				if ( !this.isVertical )
				{
					return this.horizontalScroll.totalCount - this.horizontalScroll.markCount;
				}
				return this.verticalScroll.totalCount - this.verticalScroll.markCount;
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.MaxSizePercentage")]
		[Browsable(false)]
		public short MaxSizePercentage
		{
			get
			{
				return this.maxSizePercentage;
			}
			// Zero removes the size cap used in BestSize. The setter repaints but does not mark
			// layout dirty.
			set
			{
				this.maxSizePercentage = value;
				Repaint();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.HideXValues")]
		[Browsable(false)]
		public bool HideXValues
		{
			get
			{
				return this.hideXValues;
			}
			set
			{
				this.hideXValues = value;
				RecalcFrameLayout( true );
			}
		}

		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.XValuesAsHeaders")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool XValuesAsHeaders
		{
			get
			{
				return this.xValuesAsHeaders;
			}
			set
			{
				this.xValuesAsHeaders = value;
				RecalcFrameLayout( true );
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public HighlightDataGridAttributes Highlight
		{
			get
			{
				return this.highlightAttributes;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool UseRawData
		{
			get
			{
				return this.useRawData;
			}
			set
			{
				this.useRawData = value;
				RecalcFrameLayout( true );
			}
		}

		[DravoTec.WebForms.Internal.EldevexDescriptionAttribute("DataGrid.ReadOnly")]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool ReadOnly
		{
			get
			{
				return this.isReadOnly;
			}
			// Only stored and persisted here, with no repaint or relayout.
			set
			{
				this.isReadOnly = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public CellAttributesCollection Cells
		{
			// Created on first access and bound to the ambient present at that moment.
			get
			{
				if ( this.cellAttributes == null )
				{
					this.cellAttributes = new CellAttributesCollection( this.ambient );
				}
				return this.cellAttributes;
			}
		}

		/// <summary>
		/// Designer serialization helpers: each reports true only when the value was set on the
		/// grid itself rather than taken from the ambient.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			return !this.ambientFont.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorData()
		{
			return !this.backColorDataAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColorData()
		{
			return !this.textColorDataAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorDataAlternate()
		{
			return !this.backColorDataAlternateAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColorDataAlternate()
		{
			return !this.textColorDataAlternateAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorHeader()
		{
			return !this.backColorHeaderAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColorHeader()
		{
			return !this.textColorHeaderAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeVerticalGridColor()
		{
			return !this.verticalGridColorAmbient.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeHorizontalGridColor()
		{
			return !this.horizontalGridColorAmbient.IsFromAmbient;
		}
	}
}
