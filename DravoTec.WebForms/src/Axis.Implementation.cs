/*
 * Computes the sizes, paint settings, scale ranges and scroll state an axis uses to lay out, draw
 * and hit-test itself. BuildPaintInfo collects tick length, wall width, gap, label size and the
 * axis line position into an AxisPaintInfo, and uses ClipLabel and RotateSize to fit the labels.
 * UpdateScaleRange sets dataMin and dataMax. Recalculate then turns the pixel width and step into
 * scrollSize and firstVisibleLabel, and turns those into scaleMin and scaleMax. HitTest checks a
 * detect point against the bounds, then the title, then the sections.
 */
using System;
using System.Drawing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	public abstract partial class Axis : DravoTec.WebForms.AxisSectionBase, DravoTec.WebForms.Internal.IPersistable, DravoTec.WebForms.Internal.ILegendItemCollection, DravoTec.WebForms.Internal.IUIObject, DravoTec.WebForms.Internal.IScrollBarContainer, DravoTec.WebForms.Internal.IRequiresAmbient, DravoTec.WebForms.Internal.IRequiresIndex, IDisposable
	{
		#region Axis size helpers

		/// <summary>
		/// Places a rectangle of the given size against an anchor at the origin: Far puts it wholly
		/// left or above, Center centres it, and Near leaves it at 0. Example: size 40x20 with both
		/// Center gives X=-20 and Y=-10+1=-9, so vertical centring moves it down one pixel.
		/// </summary>
		private static Rectangle GetAlignedRectangle(StringAlignment horizontal, StringAlignment vertical, Size size)
		{
			Rectangle rect = new Rectangle(0, 0, size.Width, size.Height);
			if (vertical == StringAlignment.Far)
				rect.Y = -size.Height;
			else if (vertical == StringAlignment.Center)
				rect.Y = -size.Height / 2 + 1;
			if (horizontal == StringAlignment.Far)
				rect.X = -size.Width;
			else if (horizontal == StringAlignment.Center)
				rect.X = -size.Width / 2;
			return rect;
		}

		/// <summary>
		/// Converts distance to pixels along the axis and doubles it if asked, takes the cross
		/// dimension from defaultSize, then rotates the result by labelAngle; when measure is
		/// false, defaultSize is returned unrotated.
		/// </summary>
		private Size MeasureAxisSize(double distance, bool measure, bool horizontal, bool doubled, Size defaultSize)
		{
			if (!measure)
				return defaultSize;
			int pixels = Math.Abs(DistanceToPixel(Math.Abs(distance)));
			if (doubled)
				pixels *= 2;
			Size size = new Size();
			if (horizontal)
			{
				size.Width = pixels;
				size.Height = defaultSize.Height;
			}
			else
			{
				size.Height = pixels;
				size.Width = defaultSize.Width;
			}
			RotateSize(horizontal, ref size, this.labelAngle);
			return size;
		}

		/// <summary>
		/// Returns the bounding size of a box turned by angle degrees, with the dimension along the
		/// axis capped so it never exceeds the cross dimension divided by sin (horizontal) or cos
		/// (vertical). Example, horizontal, 100x20 at 30 degrees: width=(int)(86.6+10)=96, capped
		/// at 20/0.5=40; height=(int)(50+20*0.866/2)=58. The 1e-13 checks skip the cap when the
		/// divisor is near zero.
		/// </summary>
		private static void RotateSize(bool horizontal, ref Size size, int angle)
		{
			if (angle == 0)
				return;
			double radians = GeometryMath.DegreesToRadians(angle);
			double sin = Math.Abs(Math.Sin(radians));
			double cos = Math.Abs(Math.Cos(radians));
			if (horizontal)
			{
				int width = (int)(size.Width * cos + size.Height * sin);
				if (sin > 1e-13)
				{
					int maxWidth = (int)(size.Height / sin);
					if (maxWidth < width)
						width = maxWidth;
				}
				size.Height = (int)(size.Width * sin + size.Height * cos / 2d);
				size.Width = width;
			}
			else
			{
				int height = (int)(size.Width * sin + size.Height * cos);
				if (cos > 1e-13)
				{
					int maxHeight = (int)(size.Height / cos);
					if (maxHeight < height)
						height = maxHeight;
				}
				size.Width = (int)(size.Width * cos + size.Height * sin);
				size.Height = height;
			}
		}

		#endregion

		#region DravoTec.WebForms.Internal.AxisPaintInfo

		/// <summary>
		/// axisRectangles needs at least five entries: index 0 supplies Right, 1 Bottom, 2 Left and
		/// 3 Top for the axis line, and ClipLabel reads index 4 as the plot area.
		/// </summary>
		private AxisPaintInfo BuildPaintInfo(ScaleInfoBase scaleInfo, IGraphicsEx gx, bool is3D, Rectangle [] axisRectangles)
		{
			AxisPaintInfo paintInfo = new AxisPaintInfo();
			paintInfo.gx = gx;
			paintInfo.is3D = is3D;
			paintInfo.axisPaintRet = AxisPaint.None;
			paintInfo.bAxis2 = this.axisPosition == AxisPosition.Far;
			paintInfo.bHorz = IsHorizontal(scaleInfo);
			paintInfo.scrollBarVisible = HasScrollBar(scaleInfo);
			// The scroll bar is embedded in the wall only when it is visible, the chart is 3D with
			// the ScrollBars style, and this is the first axis on the near side.
			paintInfo.bEmbeddedScroll = paintInfo.scrollBarVisible && is3D && scaleInfo.IsStyle(ChartStyles.ScrollBars) && !paintInfo.bAxis2 && IsFirstAxis();
            paintInfo.nGap = scaleInfo.LogicalToPhysical(1);
			paintInfo.nSeparation = scaleInfo.LogicalToPhysical(separation);
			// A visible scroll bar takes 10 pixels; when it is embedded, the axis line is not
			// shifted, and the wall is widened instead.
			int scrollBarSize;
			if (paintInfo.scrollBarVisible)
				scrollBarSize = 10;
			else
				scrollBarSize = 0;
			int scrollOffset;
			if (paintInfo.bEmbeddedScroll)
				scrollOffset = 0;
			else
				scrollOffset = scrollBarSize;
			int wallWidth = scaleInfo.LogicalToPhysical(scaleInfo.m_wallWidth);
			if (paintInfo.bEmbeddedScroll)
			{
				paintInfo.nTick = 0;
				// The wall is at least 10 logical units so that the embedded bar fits inside it.
				paintInfo.nWall = scaleInfo.LogicalToPhysical(Math.Max(scaleInfo.m_wallWidth, 10));
			}
			else
			{
				// In 3D, a wall of non-zero width replaces the ticks; ticks are 6 logical units
				// long otherwise.
				if (is3D)
				{
					paintInfo.nWall = wallWidth;
					if (paintInfo.nWall == 0)
					{
						paintInfo.nTick = scaleInfo.LogicalToPhysical(6);
					}
					else
					{
						paintInfo.nTick = 0;
					}
				}
				else
				{
					paintInfo.nWall = 0;
					paintInfo.nTick = scaleInfo.LogicalToPhysical(6);
				}
			}
			paintInfo.rightAligned = false;
			if (paintInfo.bHorz)
			{ // X axis
				if (paintInfo.bAxis2)
				{ // axis2
					paintInfo.zAxis = scaleInfo.m_zWall;
					// Far axes get a negative tick length so that ticks point the other way; nGap
					// takes the same sign further down.
					paintInfo.nTick = -paintInfo.nTick; // invert
					paintInfo.nRectangleIndex = 1;
					paintInfo.xyAxis = axisRectangles[paintInfo.nRectangleIndex].Bottom - scrollOffset;
				}
				else
				{ // axis1
					paintInfo.zAxis = scaleInfo.HasFloor ? (scaleInfo.m_zSig  > 0 ? 0 : scaleInfo.m_zMax) : scaleInfo.m_zWall;
					paintInfo.nRectangleIndex = 3;
					paintInfo.xyAxis = axisRectangles[paintInfo.nRectangleIndex].Top + scrollOffset;
				}
			}
			else
			{ // Y axis
				if (paintInfo.bAxis2)
				{ // axis2
					paintInfo.xyAxis = axisRectangles[2].Left + scrollOffset;
					paintInfo.nTick = -paintInfo.nTick; // invert
					paintInfo.nRectangleIndex = 2;
				}
				else
				{ // axis1
					paintInfo.xyAxis = axisRectangles[0].Right - scrollOffset;
					paintInfo.nRectangleIndex = 0;
				}
				// rightAligned must be computed from the original Far flag before IsFarSide
				// overwrites bAxis2, and zAxis then uses the overwritten value.
				paintInfo.rightAligned = paintInfo.bAxis2 != (scaleInfo.m_zSig < 0);
				paintInfo.bAxis2 = IsFarSide(scaleInfo);
				paintInfo.zAxis = scaleInfo.m_x3DSig > 0 != paintInfo.bAxis2 ? scaleInfo.m_zMax : 0;
			}
			paintInfo.nGap = (paintInfo.nTick < 0) ?  -paintInfo.nGap : paintInfo.nGap;

			if (this.title != null)
			{
				paintInfo.sizeTitle = this.title.MeasureHeight(gx);
			}
			else
			{
				paintInfo.sizeTitle = 0;
			}
			paintInfo.useTwoLevels = ((this.styles & AxisStyles.Show2Levels) != 0);
			// ClipLabel may later set clipped again when the label is too wide.
			paintInfo.clipped = (this.styles & AxisStyles.NotClipped) == 0 && (!this.IsAutoStep || this.customSteps != null);
			paintInfo.iDir = paintInfo.bAxis2 ? -1 : 1;
			// The label size is clipped before it is rotated, so the width limit applies to the
			// unrotated label.
			paintInfo.pLabel = ResolveLabels(gx, false, out paintInfo.szLabel);
			ClipLabel(axisRectangles, ref paintInfo);
			
			if (this.labelAngle != 0)
				RotateSize(paintInfo.bHorz, ref paintInfo.szLabel, this.labelAngle);

			paintInfo.hasLabels = !paintInfo.pLabel.IsEmpty;
			paintInfo.labelPixels = paintInfo.bHorz ? paintInfo.szLabel.Height : paintInfo.szLabel.Width;
			paintInfo.lastLabelIndex = -1;
			paintInfo.labelOffset = 0;
			// paintMin is the lower end of the range, even when the axis is inverted and dataMin
			// exceeds dataMax.
			paintInfo.paintMin = this.dataMin < this.dataMax ? this.dataMin : this.dataMax;
			paintInfo.yGap = paintInfo.xGap = 0;
			paintInfo.gridOffset = 0;
			paintInfo.dataOffset = 0;
			// adjustedSize is the total thickness the axis needs. Example: labelPixels 15, doubled
			// for two levels to 30, +10 for a non-embedded scroll bar, +2 separation, +1 gap, +6
			// tick, +12 title = 61.
			paintInfo.adjustedSize = paintInfo.labelPixels;
			if ((this.styles & AxisStyles.HideText) != 0)
				paintInfo.adjustedSize = 0;
			if ((this.styles & AxisStyles.Show2Levels) != 0)
				paintInfo.adjustedSize *= 2;
			if (!paintInfo.bEmbeddedScroll && paintInfo.scrollBarVisible)
				paintInfo.adjustedSize += 10;
			paintInfo.adjustedSize += paintInfo.nSeparation + Math.Abs(paintInfo.nGap) + Math.Abs(paintInfo.nTick) + paintInfo.sizeTitle;
			return paintInfo;
		}

		/// <summary>
		/// Limits label width to a percentage (decimals) of the plot area's height for horizontal
		/// axes or its width for vertical ones; 100 turns the limit off. Example: plot height 200
		/// and decimals 25 give a limit of 50, so a label 80 wide becomes 50 and is marked clipped
		/// unless NotClipped is set. An empty plot area triggers an ambient repaint.
		/// </summary>
		private void ClipLabel(Rectangle[] axisRectangles, ref AxisPaintInfo paintInfo)
		{
			if (this.decimals == 100)
				return;
			Rectangle plotRect = axisRectangles[4];
			int available;
			if (paintInfo.bHorz)
				available = plotRect.Height;
			else
				available = plotRect.Width;
			int maxLabel = available * this.decimals / 100;
			if (paintInfo.szLabel.Width > maxLabel)
			{
				paintInfo.szLabel.Width = maxLabel;
				paintInfo.clipped = (this.styles & AxisStyles.NotClipped) == 0;
			}
			if (plotRect.IsEmpty && Ambient != null)
				Ambient.Repaint(this.repaintFlags);
		}

	    #endregion
        
		#region Axis scale methods
		
		/// <summary>
		/// For the first non-vertical axis without X data, the range counts points: it starts at 1
		/// under AutoScale or at minValue otherwise, moves back by half, and spans m_pointCount.
		/// Example: 5 points under AutoScale give 0.5..5.5, so each point sits on an integer. The
		/// Inverted style swaps the two ends.
		/// </summary>
		internal void UpdateScaleRange(ScaleInfoBase scaleInfo)
		{
			if (IsPrimaryHorizontal() && !scaleInfo.m_bUseXData)
			{
				if (AutoScale)
					this.dataMin = 1d;
				else
					this.dataMin = this.minValue;
				this.dataMin -= 0.5;
				this.dataMax = this.dataMin + scaleInfo.m_pointCount;
				if ((this.styles & AxisStyles.Inverted) != 0)
					DrawingHelper.SwapDoubles(ref this.dataMin, ref this.dataMax);
			}
			else
			{
				this.dataMin = this.minValue;
				this.dataMax = this.maxValue;
			}
		}

		/// <summary>
		/// False when the axis is hidden, when dataMin is double.MaxValue, or when dataMax is
		/// -double.MaxValue.
		/// </summary>
		private bool HasValidRange()
		{
			if ((this.styles & AxisStyles.Hide) != 0)
				return false;
			if (this.dataMin == double.MaxValue)
				return false;
			return this.dataMax != -double.MaxValue;
		}

		/// <summary>
		/// dataMin equal to double.MaxValue gives false before the other tests run; dataMin equal
		/// to -double.MaxValue gives true; otherwise the result is true only for a descending
		/// range.
		/// </summary>
		private bool ChartMath()
		{
			if (this.dataMin == double.MaxValue)
				return false;
			if (this.dataMin == -double.MaxValue)
				return true;
			return this.dataMin > this.dataMax;
		}

		#endregion	

		#region Axis scale dimension methods

		/// <summary>
		/// When the chart is horizontal the isVertical flag is read as is, and when it is not the
		/// flag is flipped.
		/// </summary>
		protected internal bool IsHorizontal(ScaleInfoBase scaleInfo)
		{
			if (scaleInfo.m_bHorizontal)
			{
				return isVertical;
			}
			else
			{
				return !isVertical;
			}
		}

		private bool IsPrimaryHorizontalFor(bool is3D)
		{
			return !is3D && IsPrimaryHorizontal();
		}
		
		private bool IsPrimaryHorizontal()
		{
			return !isVertical && IsFirstAxis();
		}

		/// <summary>
		/// For axes drawn vertically, a negative m_zSig swaps the far and near sides.
		/// </summary>
		private bool IsFarSide(ScaleInfoBase scaleInfo)
		{
			bool result = (this.axisPosition == AxisPosition.Far);

			if (!IsHorizontal(scaleInfo) && scaleInfo.m_zSig < 0)
				return !result;
			else
				return result;
		}

		protected internal bool IsY()
		{
			return isVertical;
		}

		private bool IsFirstAxis()
		{
			return axisIndex == 0;
		}

		internal virtual Pane GetPane()
		{
			return null;
		}

	    internal int Index => axisIndex;

	    /// <summary>
	    /// True only with the BreakZero style and a range from GetRange that lies strictly on both
	    /// sides of zero.
	    /// </summary>
	    internal bool ShowsBreakZero()
		{
			if ( (this.styles & AxisStyles.BreakZero) == 0)
				return false;

			double min;
			double max;
			this.GetRange(out min, out max, true);
			if (min < 0)
				return max > 0;
			return false;
		}

		#endregion

		#region Axis properties helper methods

		/// <summary>
		/// labelAngle2 holds the step as its magnitude, and a zero or negative value marks the step
		/// as automatic.
		/// </summary>
		internal bool IsAutoStep => this.labelAngle2 <= 0d;
	    internal double CurrentStep => Math.Abs(this.labelAngle2);

	    /// <summary>
	    /// Needs the Axis gallery property, then either the AllowScroll style or isInverted, then a
	    /// non-zero autoScrollExtent.
	    /// </summary>
	    private bool IsScrollable(ScaleInfoBase scaleInfo)
		{
			if ((scaleInfo.m_dwTypeProp & DravoTec.WebForms.Internal.GalleryProp.Axis) == 0)
				return false;
			if (!scaleInfo.IsStyle(ChartStyles.AllowScroll) && !this.isInverted)
				return false;
			return this.autoScrollExtent != 0d;
		}

		internal bool Zoomed => this.isInverted;

		internal bool CalculateScrollFromMinMax => this.autoScale;

		#endregion

		#region Axis calculate methods

		/// <summary>
		/// Rounds toward zero with tolerance: floor for positive values and ceiling for negative
		/// ones.
		/// </summary>
		internal void RoundStep()
		{
			if (this.calculatedPixelsPerUnitValue > 0)
				this.calculatedPixelsPerUnitValue = GeometryMath.FloorWithTolerance(this.calculatedPixelsPerUnitValue);
			else
				this.calculatedPixelsPerUnitValue = GeometryMath.CeilingWithTolerance(this.calculatedPixelsPerUnitValue);
		}

		/// <summary>
		/// Leaves the scroll state unchanged when the width after padding is not positive or the
		/// step is zero. With autoScale, counts in ToLog units the whole steps hidden before
		/// scaleMin and after scaleMax. Example: data 0..100, visible 20..60, step 10 give
		/// firstVisibleLabel 2 and scrollSize 2+4=6; a width of 410 gives autoScrollExtent
		/// (410-10)/40=10. Otherwise scrollSize comes from CountVisibleLabels.
		/// </summary>
		private void CalculatePixelRange(ScaleInfoBase scaleInfo, int axisWidthPixels, bool adjust)
		{
			if (adjust)
				axisWidthPixels -= this.bottomPadding + this.endInset;
			if (axisWidthPixels <= 0)
				return;
			double step = GetAbsoluteStep();
			if (step == 0)
				return;
			int previousScrollSize = this.scrollSize;
			if (CalculateScrollFromMinMax)
			{
				this.firstVisibleLabel = (int) GeometryMath.FloorWithTolerance(Math.Abs((this.scaleMin - ToLog(this.dataMin)) / ToLog(step)));
				this.scrollSize = this.firstVisibleLabel + (int) GeometryMath.CeilingWithTolerance(Math.Abs(ToLog(this.dataMax) - this.scaleMax) / ToLog(step));
				this.autoScrollExtent = (axisWidthPixels - 10) / Math.Abs(this.scaleMax - this.scaleMin);
			}
			else
			{
				this.scrollSize = CountVisibleLabels(scaleInfo, axisWidthPixels, step);
				this.firstVisibleLabel = Math.Min(this.firstVisibleLabel, this.scrollSize);
			}

			// Repaints only when the scroll bar appears or disappears.
			if ((this.scrollSize != 0) != (previousScrollSize != 0))
				Repaint(this.repaintFlags);
		}

		/// <summary>
		/// Shrinks the data range by firstVisibleLabel steps at the start and by the remaining
		/// scrollSize-firstVisibleLabel steps at the end; the step is negated for a descending
		/// range. Continuing the example: scaleMin=0+2*10=20 and scaleMax=100-4*10=60.
		/// </summary>
		private void UpdateScrollRange(ScaleInfoBase scaleInfo)
		{
			double step = GetAbsoluteStep();
			if (this.dataMin > this.dataMax)
				step = -step;
			if (step == 0)
			{
				this.scaleMin = ToLog(this.dataMin);
				this.scaleMax = ToLog(this.dataMax);
				return;
			}
			this.scaleMin = ToLog(this.dataMin) + this.firstVisibleLabel * ToLog(step);
			this.scaleMax = ToLog(this.dataMax) - (this.scrollSize - this.firstVisibleLabel) * ToLog(step);
			if (IsPrimaryHorizontalFor(scaleInfo.m_bUseXData))
				scaleInfo.ScrollDataTo((int)(this.scaleMin - this.dataMin));
		}
		
		/// <summary>
		/// A non-zero baseOffset takes precedence over the step held in labelAngle2.
		/// </summary>
		private double GetAbsoluteStep()
		{
			double step = Math.Abs(this.baseOffset);
			if (step == 0.0)
				step = Math.Abs(this.labelAngle2);
			return step;
		}
	    #endregion

        #region Axis UI methods

        /// <summary>
        /// CalculatePixelRange must run first because UpdateScrollRange reads the scrollSize and
        /// firstVisibleLabel it sets.
        /// </summary>
        internal void Recalculate(ScaleInfoBase scaleInfo, int axisWidthPixels, bool adjust)
		{
			CalculatePixelRange(scaleInfo, axisWidthPixels, adjust);
			UpdateScrollRange(scaleInfo);
		}

		/// <summary>
		/// Makes the visible range equal to the full data range.
		/// </summary>
		private void ResetScrollRange()
		{
			this.scaleMax = this.dataMax;
			this.scaleMin = this.dataMin;
		}

		#endregion

		#region Detect methods

		/// <summary>
		/// A point outside the bounds gives None and a point on the title gives After; any other
		/// point gives Detected, with detectIndex set to the section found there (possibly null)
		/// and that section's highlight suppressed.
		/// </summary>
		private AxisPaint HitTest(MarkerPainter vars, ref AxisPaintInfo paintInfo, ref AxisSection detectIndex)
		{
			if (!this.bounds.Contains(vars.m_xDetect, vars.m_yDetect))
				return AxisPaint.None;

			if (title != null)
			{
				Rectangle rectAxisTitle = ComputeLabelBounds(vars, this.bounds, ref paintInfo);
				if (rectAxisTitle.Contains(vars.m_xDetect, vars.m_yDetect))
					return AxisPaint.After;
			}

			detectIndex = FindSectionAt(vars, vars.m_xDetect, vars.m_yDetect);
			if (detectIndex != null)
				detectIndex.suppressHighlight = true;

			return AxisPaint.Detected;
		}

		#endregion
	}
}
