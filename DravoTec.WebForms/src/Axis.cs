/*
 * Part of the chart axis: it sizes and paints a scroll bar for an axis whose data runs past the
 * visible area, measures the widest date label, and snaps scale bounds to the base offset step. It
 * also answers the chart's hit-test, context menu, naming and legend queries. The scroll routines
 * share the axis scale fields (dataMin/dataMax, scaleMin/scaleMax, autoScrollExtent,
 * firstVisibleLabel). Chart-wide settings, scale info and commands come from Ambient.
 * InitScrollBar creates embeddedScroll, so it has to run before PaintScrollBar, which uses it
 * without a null check.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using DravoTec.WebForms.Adornments;
using DravoTec.WebForms.Dhtml;

namespace DravoTec.WebForms
{
	#region Axis
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract partial class Axis : AxisSectionBase,
		//IScrollBarContainer : UpdateScrollPosition, GetScrollBar, GetOwnerId
		DravoTec.WebForms.Internal.IScrollBarContainer,
		DravoTec.WebForms.Internal.ILegendItemCollection,
		DravoTec.WebForms.Internal.IUIObject,
		DravoTec.WebForms.Internal.IPersistable,
		DravoTec.WebForms.Internal.IRequiresAmbient,
		DravoTec.WebForms.Internal.IRequiresIndex,
		IDisposable
	{
		#region Constants
		internal const int	MinLabelWidth		= 40;
		internal const int	LabelGap			= 6;

		private const int LineThickness			= 1;

		private const int MaxLabelCount			= 100;
		private const int TickLength			= 4;
		private const double ScrollBarScale		= 1.5;
		#endregion

		#region Fields ......................................................................
		private bool              isVertical;
		private int               axisIndex;
		private Internal.AmbientFont ambientFont;
		private Line              axisLine;
		private AxisPosition      axisPosition;
		private int               separation;
		private bool              autoScale;
		private Internal.RepaintFlags repaintFlags;

		private AxisStyles        styles;

		private double            minValue;
		private double            maxValue;
		private double            dataMin;
		private double            dataMax;
		private double            scaleMin;
		private double            scaleMax;
		private double            calculatedPixelsPerUnitValue;
		private double            autoScrollExtent;
		private double            logBase;
		private AxisStepper       labelFormatter;
		private double            labelAngle2;
		private double            baseOffset;
		private double            minStep;
		private double[]          customSteps;

		private int               scrollSize;
		private int               firstVisibleLabel;

		private DravoTec.WebForms.Internal.EmbeddedScrollBar embeddedScroll;

		private bool              isInverted;
		private double            pixelsPerUnitBeforeZoom;

		private ValueFormat       valueFormat;
		private ValueFormat       altValueFormat;
		private double            labelSpacing;
		private double            barWidth;
		private int               firstLabel;
		private short             labelAngle;
		private double            heightFactor;
		private int               decimals;
		private StringTrimming    trimming;

		private Title             title;
		private DravoTec.WebForms.Internal.ILabelCollection      keyLabels;
		private DravoTec.WebForms.Internal.ILabelCollection      labels;
		private AxisSectionCollection sections;
		private CustomGridLineCollection customGridLines;

		private int               bottomPadding;
		private int               endInset;
		private Rectangle         bounds;
		private bool              hasHit;
		private double            contextValue;
		#endregion

		/// <summary>
		/// Caps label spacing a so the scrollable extent fits the available pixels. Example:
		/// availableSpace 300 and a physical extent of 2 give a fitted value of 150, so a = 200
		/// drops to 150. Non-scrollable axes return a unchanged.
		/// </summary>
		private double	FitLabelSpacing(Internal.ScaleInfoBase si, double a, int availableSpace)
		{
			if (IsScrollable(si))
			{
				double extent = si.LogicalToPhysical(autoScrollExtent);
				double fitted = availableSpace/extent;
				if (fitted<a)
					a = fitted;
			}
			return a;
		}

		/// <summary>
		/// Returns the largest scroll position, not a label count. The range left over after one
		/// screen is divided by interval and rounded up. Example: a log range of 20, availableSpace
		/// 300 and extent 30 fill 10 units, so (20-10)/2 gives 5. An interval of 0, a
		/// non-scrollable axis or a range that fits all give 0.
		/// </summary>
		private int	CountVisibleLabels(Internal.ScaleInfoBase si, int availableSpace, double interval)
		{
			int maxScrollPos = 0;
			if (IsScrollable(si))
			{
				double totalRange = Math.Abs(ToLog(dataMax)-ToLog(dataMin));
				if (interval != 0)
				{
					double extent = si.LogicalToPhysical(autoScrollExtent);
					maxScrollPos = (int)GeometryMath.CeilingWithTolerance((totalRange-availableSpace/extent)/interval);
					maxScrollPos = Math.Max(maxScrollPos, 0);
				}
			}
			return maxScrollPos;
		}

		void Internal.IScrollBarContainer.UpdateScrollPosition(DravoTec.WebForms.Internal.EmbeddedScrollBar bar)
		{
			// Copies the bar position into the axis first, so handlers of the chart's OnUserScroll
			// event already see the new position.
			ScrollPosition = bar.Position;
			((Chart)Ambient).OnUserScroll(new AxisEventArgs(this));
		}

		Internal.EmbeddedScrollBar Internal.IScrollBarContainer.GetScrollBar(bool vert)
		{
			// Refreshes the chart's scale info before returning embeddedScroll, so the bar
			// reflects the current layout.
			Ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
			return this.embeddedScroll;
		}

		string Internal.IScrollBarContainer.GetOwnerId()
		{
			return ((Internal.IUIObject)this).GetString(Internal.UIString.Id);
		}

		bool HasScrollBar(Internal.ScaleInfoBase si)
		{
			// Never true while printing. It also needs the chart's ScrollBars style and a non-zero
			// scrollSize.
			return !si.IsPrinting && si.IsStyle(ChartStyles.ScrollBars) && scrollSize!=0;
		}

		private void InitScrollBar(Internal.ScaleInfoBase si, int availableSpace)
		{
			if (this.embeddedScroll==null)
				this.embeddedScroll = new DravoTec.WebForms.Internal.EmbeddedScrollBar(this);

			DravoTec.WebForms.Internal.EmbeddedScrollBar.Flags dwSbFlags = DravoTec.WebForms.Internal.EmbeddedScrollBar.Flags.DrawBox;
			if (IsHorizontal(si))
				dwSbFlags |= DravoTec.WebForms.Internal.EmbeddedScrollBar.Flags.Horz;

			// The position is set before Initialize, which receives the visible fraction of the
			// data. Example: a scale of 0–10 over data 0–40 passes 0.25.
			this.embeddedScroll.Position = firstVisibleLabel;
			this.embeddedScroll.Initialize(availableSpace, (this.scaleMax-this.scaleMin)/(this.dataMax-this.dataMin), scrollSize, dwSbFlags);
		}

		private void	PaintScrollBar(MarkerPainter painter, System.Drawing.Rectangle rSc, ref DravoTec.WebForms.Internal.AxisPaintInfo pAxisInfo)
		{
			DravoTec.WebForms.Internal.ScaleInfoBase si = painter.m_scaleInfo;
			// Trims the strip along the axis by the padding and end inset. Horizontal axes are
			// trimmed from the left by bottomPadding, vertical ones from the top by endInset; both
			// lose the sum of the two in length.
			if (si.m_bHorizontal)
			{
				rSc.X += bottomPadding;
				rSc.Width -= (bottomPadding + endInset);
			}
			else
			{
				rSc.Y += endInset;
				rSc.Height -= (bottomPadding + endInset);
			}

			int xyAxis = pAxisInfo.xyAxis;
			// An embedded bar moves the axis coordinate by the wall thickness, in opposite
			// directions for horizontal and vertical axes.
			if (pAxisInfo.bEmbeddedScroll)
			{
				if (pAxisInfo.bHorz)
					xyAxis += pAxisInfo.nWall;
				else
					xyAxis -= pAxisInfo.nWall;
			}

			bool bSwitch = IsFarSide(si);
			if (bSwitch)
			{
				// Far-side axes sit behind the 3D depth, so the strip and the axis coordinate are
				// shifted by m_zDesp.
				rSc.Offset(si.m_zDesp, -si.m_zDesp);
				if (pAxisInfo.bHorz)
					xyAxis -= si.m_zDesp;
				else
					xyAxis += si.m_zDesp;
			}

			Rectangle rEsc;
			// The bar is a 10-pixel strip with a 1-pixel gap from the axis line. The far side
			// flips which side of the line it lands on.
			if (pAxisInfo.bHorz)
			{
				if (bSwitch)
					rEsc = new Rectangle(rSc.X, xyAxis+1, rSc.Width, 10);
				else
					rEsc = new Rectangle(rSc.X, xyAxis-10-1, rSc.Width, 10);
			}
			else
			{
				if (bSwitch)
					rEsc = new Rectangle(xyAxis-10-1, rSc.Y, 10, rSc.Height);
				else
					rEsc = new Rectangle(xyAxis+1, rSc.Y, 10, rSc.Height);
			}

			Color clrTop = ((Internal.IAmbientDisplay)Ambient).GetElementColor(DravoTec.WebForms.Internal.ElementColor.Axis);
			// A fully transparent axis color (alpha 0) falls back to the border color.
			if (clrTop.A == 0)
				clrTop = ((Internal.IAmbientDisplay)Ambient).GetElementColor(DravoTec.WebForms.Internal.ElementColor.Border);

			Color clrArea;
			if (axisLine != null)
				clrArea = axisLine.Color;
			else
				clrArea = ((Internal.IAmbientDisplay)Ambient).GetElementColor(DravoTec.WebForms.Internal.ElementColor.DarkShadow);

			embeddedScroll.Paint(painter.m_gx, clrTop, clrArea, ref rEsc);
		}

		private Size	MeasureLabels(DravoTec.WebForms.Internal.IGraphicsEx gx, Font font, ValueFormat vf)
		{
			// Takes the widest label sample by sample. The start date is 21 December, and at most
			// six days are added, so the day stays within 21–27. That keeps it valid in every
			// month measured below.
			DateTime d1970current = new DateTime(1970, 12, 21);
			DateTime prev = d1970current;
			bool textFound = false;
			Size size = this.MeasureValue(gx, font, DrawingHelper.ToOADateValue(d1970current), 0.0, vf);

			string str = vf.FormatDateTime(d1970current, new CultureInfo("en-US"));
			// When the en-US rendering holds an 'M', the next six days are measured as well. prev
			// keeps the date that produced a new widest width.
			if (str.IndexOf('M') != -1)
			{
				textFound = true;
				for (int count=0; count<6; ++count)
				{
					d1970current = d1970current.AddDays(1.0);
					Size sz = this.MeasureValue(gx, font, DrawingHelper.ToOADateValue(d1970current),
						0.0, vf);
					if (sz.Width > size.Width)
						prev = d1970current;
					size = new Size(Math.Max(sz.Width, size.Width),
						Math.Max(sz.Height, size.Height));
				}
			}

			// When the rendering holds a 'D', every month is measured on prev's day of month, and
			// maxDate keeps the widest one.
			if (str.IndexOf('D') != -1)
			{
				System.DateTime maxDate = prev;
				for (int mthCount=1; mthCount<=12; ++mthCount)
				{
					DateTime date = new DateTime(prev.Year, mthCount, prev.Day);
					Size sz = this.MeasureValue(gx, font, DrawingHelper.ToOADateValue(date), 0.0, vf);
					if (sz.Width > size.Width)
						maxDate = date;
					size = new Size(Math.Max(sz.Width, size.Width), Math.Max(sz.Height, size.Height));
				}

				if (textFound)
				{
					// Starting on the 12th of the widest month, steps up to seven days to reach
					// prev's weekday, then measures that date too.
					DateTime date = new DateTime(1970, maxDate.Month, 12);
					for (int count=0; count<7 && date.DayOfWeek != prev.DayOfWeek; ++count)
						date = date.AddDays(1.0);
					Size sz = this.MeasureValue(gx, font, DrawingHelper.ToOADateValue(date), 0.0, vf);
					size = new Size(Math.Max(sz.Width, size.Width), Math.Max(sz.Height, size.Height));
				}
			}
			return size;
		}

		private LabelCollection		CreateLabels()
		{
			LabelCollection marks = new LabelCollection(Ambient);
			marks.UseData = true;
			return marks;
		}

		private void AdjustScaleBounds()
		{
			// Snaps scaleMin/scaleMax outward to whole multiples of |baseOffset| counted from
			// dataMin. A zero offset leaves them unchanged.
			double indDiff = Math.Abs(baseOffset);
			if (indDiff == 0)
				return;

			if (logBase != 0)
			{
				// Log scales snap to whole exponents, clamped to the log of the data range.
				scaleMin = Math.Max(ToLog(dataMin), Math.Floor(scaleMin));
				scaleMax = Math.Min(ToLog(dataMax), Math.Ceiling(scaleMax));
				return;
			}

			if (dataMin < dataMax)
			{
				// Example: dataMin 0, offset 5, scale 7–12: floor(1.4) gives 5 and ceiling(2.4)
				// gives 15, so the scale becomes 5–15.
				scaleMin = dataMin + GeometryMath.FloorWithTolerance((scaleMin-dataMin)/indDiff)*indDiff;
				scaleMax = dataMin + GeometryMath.CeilingWithTolerance((scaleMax-dataMin)/indDiff)*indDiff;

			}
			else
			{
				// With reversed data (dataMin above dataMax) the rounding directions swap, so the
				// snap still widens the scale.
				scaleMin = dataMin + GeometryMath.CeilingWithTolerance((scaleMin-dataMin)/indDiff)*indDiff;
				scaleMax = dataMin + GeometryMath.FloorWithTolerance((scaleMax-dataMin)/indDiff)*indDiff;
			}
		}

		#region Server side hit testing
		
		HitType Internal.IHitTestElement.HitType
		{
			// A hit that recorded a label reports AxisLabel; any other hit reports the axis
			// itself.
			get	{ return hasHit ? HitType.AxisLabel : HitType.Axis; }
		}

		object  Internal.IHitTestElement.ContextData
		{
			get { return contextValue; }
		}
		#endregion
		//IUIObject ========================================================
		int  Internal.IUIObject.GetCommandMenu()
		{
			DravoTec.WebForms.Internal.ICommand cmd;
			int index = 0;
			{
				cmd = Ambient.GetCommand(CommandId.EditTitle);
				// Title editing is offered only when there is no title or its text is not rich
				// text.
				cmd.Enabled = title==null || !title.RichText;
				cmd = Ambient.GetCommand(CommandId.ContextMenuAxis);
				index = cmd.SubCommands.IndexOf((int)CommandId.CompactMarks);
			}

			Ambient.GetCommand(CommandId.AxisGrid).Checked = this.Grids.Major.Visible;
			Ambient.GetCommand(CommandId.Axis2Levels).Checked = HasStyle(AxisStyles.Show2Levels);
			Ambient.GetCommand(CommandId.AxisVertical).Checked = labelAngle == 90;
			Ambient.GetCommand(CommandId.AxisInterlaced).Checked = this.Grids.Interlaced;

			{
				// Here cmd is the axis context-menu command. CompactMarks is added two entries
				// before the end of its submenu, only for the primary horizontal axis with a date
				// format, and only if it is not already present.
				bool bDate = IsPrimaryHorizontal() && valueFormat.IsDate;
				bool bIgnore = cmd.Commands.IgnoreDirty;

				// The insertion runs with IgnoreDirty set, and the previous flag is restored
				// afterwards.
				cmd.Commands.IgnoreDirty = true;

				if (index < 0 && bDate)
					cmd.SubCommands.Insert(cmd.SubCommands.Count-2, (int)CommandId.CompactMarks);

				cmd.Commands.IgnoreDirty = bIgnore;
			}
			return (int)UIType.LayoutFontAxis;
		}

		void Internal.IUIObject.OnCommandEvent(object ul, Internal.CommandsEventArgs ue, ref bool bSet)
		{
			switch ((CommandId)ue.nID)
			{
			 	case CommandId.AxisVisible:			Visible = !Visible; break;
				case CommandId.AxisShowLabels:		
					// Toggles the HideText bit of Style without touching the other style bits.
					if ((Style & AxisStyles.HideText) != 0)
						Style &= ~AxisStyles.HideText;
					else
						Style |= AxisStyles.HideText;
					break;
				case CommandId.AxisVertical:		LabelAngle = (short)((LabelAngle == 0) ? 90 : 0); break;
				case CommandId.Axis2Levels:			Staggered = !Staggered; break;				
				case CommandId.AxisInterlaced:		Grids.Interlaced = !Grids.Interlaced; break;

				case CommandId.CompactDay:
				case CommandId.CompactMonth:
				case CommandId.CompactQuarter:
				case CommandId.CompactYear:
					// Compact date commands are not handled here. They are passed on through
					// bContinue only for a date-formatted primary horizontal axis.
					if (IsPrimaryHorizontal() && valueFormat.IsDate)
						ue.bContinue = true;
					break;

				default:
					// Every command not listed here goes to the section base handler.
					base.HandleCommand(ul, ue);
					break;
			}
		}

		string  Internal.IUIObject.GetString(Internal.UIString ws)
		{
			switch (ws)
			{
				case Internal.UIString.DefaultText:
				{
					// Rounds the hit value to the nearest label. Example: dataMin 0, spacing 2 and
					// context 5 give 2.5 + 0.5, which floors to label 3.
					if (!double.IsNaN(contextValue) && HasLegends)
					{
						double range =(contextValue-dataMin)/labelSpacing;
						int index = (int)GeometryMath.FloorWithTolerance(range+0.5);
						return labels[index];
					}
					// Without a label hit, the title text is used first, then the table string for
					// the axis direction.
					if (title!=null)
						return title.Text;
					Internal.IAmbient ctx = Ambient;
					if (isVertical)
			    		return ctx.GetStringFromTable("YAxis");
					return ctx.GetStringFromTable("XAxis");
				}
				case Internal.UIString.Id:
				{
					// Y axes are named by pane and axis index ("Y,pane,index"), X axes by axis
					// index only. The invariant culture keeps the numbers culture-neutral.
					if (this is AxisY)
			    		return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", 'Y', ((AxisY)this).Pane.Index, axisIndex);
					return string.Format(CultureInfo.InvariantCulture, "{0},{1}", 'X', axisIndex);
				}
			}
			return null;
		}

		bool  Internal.IUIObject.MouseTrack(int x, int y)
		{
			// The coordinates are ignored; tracking follows the last hit test.
			return hasHit;
		}

		//Internal.ILegendItemCollection ========================================================
		bool  Internal.ILegendItemCollection.ShowInLegend
		{	get
			{
				// The checks are ordered: a custom legend hides axis items, a single-series or
				// each-bar gallery shows them, and otherwise key labels must exist.
				if ((Ambient.ScaleInfo.m_dwTypeProp & DravoTec.WebForms.Internal.GalleryProp.CustomLegend) != 0)
					return false;
				if ((Ambient.ScaleInfo.m_dwTypeProp & DravoTec.WebForms.Internal.GalleryProp.OneSeries) != 0)
					return true;
				if (Ambient.ScaleInfo.IsFlag(DravoTec.WebForms.Internal.AttributesFlags.EachBar))
					return true;
				if (keyLabels != null)
					return keyLabels.Count > 0;
				return false;
			}
		}

		int  Internal.ILegendItemCollection.CountVisible()
		{
			bool emptyLabels = labels!=null && labels.CountNotEmpty!=labels.Count;
			// With some empty labels and fewer marks than points, only the visible window starting
			// at firstVisibleLabel is counted, less its empty labels.
			if (emptyLabels && Ambient.ScaleInfo.m_nNumMark!=Ambient.ScaleInfo.m_pointCount)
			{
				int n = Ambient.ScaleInfo.m_nNumMark;
				// The bound is exclusive, so m_nNumMark labels from firstVisibleLabel are
				// checked against a start of m_nNumMark.
				for (int i=0; i<Ambient.ScaleInfo.m_nNumMark; ++i)
				{
					if (labels[firstVisibleLabel+i].Length==0)
						--n;
				}
				return n;
			}
			// Otherwise, if some labels are empty, the count is all non-empty labels; with no
			// empty labels it is the mark count.
			if (emptyLabels)
				return labels.CountNotEmpty;
			return Ambient.ScaleInfo.m_nNumMark;
		}

		bool  Internal.ILegendItemCollection.HasKeyLegends
		{	get
			{	return HasKeyLegends;
			}
		}


		#region HasLegends
		private bool HasLegends
		{
			get
			{
				if (labels!=null && labels.Count!=0)
					return true;
				return false;
			}
		}
		#endregion

		private bool HasKeyLegends
		{
			get
			{
				if (keyLabels!=null)
					return keyLabels.Count != 0;
				return false;
			}
		}

		private static bool	HasSharedData(Internal.ScaleInfoBase si)
		{
			// True only when the X data exists and is marked shared.
			return si.m_data.X.HasData && si.m_data.X.Shared;
		}

		bool  Internal.ILegendItemCollection.DrawLine(Internal.PaintMarkBase painter)
		{
			// Legend markers draw as lines only for galleries that need a pen and only when 3D is
			// off.
			if ((painter.m_dwTypeProp & DravoTec.WebForms.Internal.GalleryProp.NeedPen)!=0
				&& !painter.IsFlag(DravoTec.WebForms.Internal.AttributesFlags.Show3D))
				return true;
			return false;
		}

	}
	#endregion
}
