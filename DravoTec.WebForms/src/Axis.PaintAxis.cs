/*
 * Paints one axis's tick marks, grid lines, interlaced bands and labels through the MarkerPainter
 * passed in as paintBase. PaintAxis first sets the 3D gaps and the edge rules for grid lines, then
 * runs one or two passes: a minor pass when minor steps differ from major ones, then a major pass.
 * Each pass starts at dMin, gets its step sizes from labelFormatter, turns each value into a pixel
 * with ValueToPixel, and hands that pixel to PaintTickMarks or PaintOppositeTickMarks and then to
 * PaintLabel. It shares state with those helpers through the ref paintInfo and axisLine, and it
 * writes the last tick pixel back to paintInfo.xAct/yAct.
 */
using System;
using System.Drawing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	public abstract partial class Axis: AxisSectionBase, IPersistable, ILegendItemCollection, IUIObject, IScrollBarContainer, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		/// <summary>
		/// rectangle is indexed by paintInfo.nRectangleIndex, and dMin/dMax are the value range to
		/// walk. changeFlag sets whether grid lines may sit on the plot edges, and nPaint sets
		/// whether labels are drawn.
		/// </summary>
		private void PaintAxis(PaintMarkBase paintBase, Rectangle[] rectangle, RepaintFlags changeFlag, AxisPaint nPaint, ref SectionAttributes axisLine, ref AxisPaintInfo paintInfo, double dMin, double dMax)
		{
			IGraphicsEx		gx;
			ScaleInfoBase	scaleInfo;
			bool			bHighlightGrid;
			bool			bShow3D;
			int				xStart, yStart;
			bool			bDashGrid;
			bool			bMajor;
			bool			bRepeat;
			bool			bEven;
			double			dTickInterval;
			bool			bDoLabels;
			int				nTick;
			GridLine		gridLine;
			int				nLabel;
			int				nFirstLabel;
			int				nOffset;
			double			dTickOffset;
			bool			bBreakZero;
			double			y;
			double			dStep;
			bool			bCentered;
			bool			bShowEnds;
			int				nIndex;
			bool			clip, bottomClip;
			int				lastx;
			int				lasty;
			int				nDirection;
			bool			bFirst;

			MarkerPainter	m = paintBase as MarkerPainter;

			gx = m.m_gx;
			scaleInfo = m.m_scaleInfo;

			bShow3D = m.IsFlag(AttributesFlags.Show3D);
			SmoothFlags		oldSmooth = gx.Smooth;
				
			// bHighlightGrid lets a grid line be drawn on the near edge of the plot rectangle;
			// bDashGrid later does the same for the far edge.
			if (m.m_axesStyle != AxesStyle.None)
			{
				if (bShow3D)
				{
					bHighlightGrid = (m.m_axesStyle == AxesStyle.Math);
				}
				else
				{
					bHighlightGrid = false;
				}
			}
			else
			{
				bHighlightGrid = true;
			}

			xStart = 0;
			yStart = 0;

			// A repaint flag for this axis (AxisX/AxisX2 or AxisY/AxisY2) turns on drawing at the
			// edges, whatever the axes style is.
			if (paintInfo.bHorz)
			{
				if (paintInfo.bAxis2)
				{
					if ((changeFlag & RepaintFlags.AxisX2) != 0)
					{
						bHighlightGrid = true;
					}
				}
				else
				{
					if ((changeFlag & RepaintFlags.AxisX) != 0)
					{
						bHighlightGrid = true;
					}
				}
				yStart = paintInfo.xyAxis;
			
				paintInfo.yGap = paintInfo.nGap;
				// In 3D, the first axis of a group that is off the wall plane is moved by the wall
				// depth instead of the tick length.
				if (bShow3D && (paintInfo.zAxis != scaleInfo.m_zWall) && paintInfo.bFirstInGroup && (paintInfo.nWall != 0))
				{
					paintInfo.yGap += paintInfo.nWall;
				}
				else
				{
					paintInfo.yGap += paintInfo.nTick;
				}
			}
			else
			{
				if (paintInfo.bAxis2)
				{
					if ((changeFlag & RepaintFlags.AxisY2) != 0)
					{
						bHighlightGrid = true;
					}
				}
				else
				{
					if ((changeFlag & RepaintFlags.AxisY) != 0)
					{
						bHighlightGrid = true;
					}
				}
			
				xStart = paintInfo.xyAxis;
				paintInfo.xGap = paintInfo.nGap;
			
				if (bShow3D && (paintInfo.zAxis != scaleInfo.m_zWall) && paintInfo.bFirstInGroup && (paintInfo.nWall != 0))
				{
					// For vertical axes the wall offset takes its sign from m_x3DSig, so the gap
					// moves toward the side the 3D depth is drawn on.
					paintInfo.xGap -= scaleInfo.m_x3DSig * paintInfo.nWall;
				}
				else
				{
					paintInfo.xGap += paintInfo.nTick;
				}
			}

			bDashGrid = bHighlightGrid || (m.m_axesStyle == AxesStyle.Math);

			bEven = IsPrimaryHorizontalFor(scaleInfo.m_bUseXData);
			dTickInterval = 0;
			// Categories are centred on half steps: with dMin 0 and dMax 10, the walk starts at
			// 0.5 and dMax becomes 9.5.
			if (bEven)
			{
				dTickInterval = 0.5;
				dMax -= dTickInterval;
			}

			// Minor steps that differ from the major ones are painted first, then the major ones
			bMajor = (baseOffset == labelAngle2) || (baseOffset == 0);
			bRepeat = true;

			while (bRepeat)
			{
				// The major pass sets bRepeat to false, so the loop always ends after a major
				// pass; a minor pass leaves bRepeat true.
				if (bMajor)
				{
					bDoLabels = ((styles & AxisStyles.HideText) == 0) && ((nPaint & AxisPaint.Labels) != 0);
					nFirstLabel = firstLabel;
					dStep = labelAngle2;
					gridLine = Grids.Major;
					bRepeat = false;
				}
				else
				{
					bDoLabels = false;
					nFirstLabel = 0;
					dStep = baseOffset;
					gridLine = Grids.Minor;
				}

				axisLine.ReadGridInfo(m, gridLine, paintInfo.highlightGridState);

				axisLine.major = bMajor;

				if (m.m_bDetecting) 
				{
					axisLine.showGrid = false;
				}

				// The back pass draws the grid only without GridFront, and the front pass only
				// with it, so each grid is drawn once.
				if (paintInfo.back)
				{
					if ((styles & AxisStyles.GridFront) != 0)
					{
						axisLine.showGrid = false;
					}
				}
				else
				{
					if ((styles & AxisStyles.GridFront) == 0)
					{
						axisLine.showGrid = false;
					}
				}

				paintInfo.lastLabelIndex = -1;
				paintInfo.labelOffset = 0;
				nOffset = 0;
				dTickOffset = 0;

				if (bEven)
				{
					dTickOffset = dTickInterval;
					nOffset = scaleInfo.m_data.RealTimeDataOffset;
					paintInfo.labelOffset = scaleInfo.m_data.RealTimeLabelOffset;
				}

				bBreakZero = ShowsBreakZero();

				// With break-zero the walk starts at 0 and runs up to dMax; it later turns around
				// to cover the negative values.
				if (bBreakZero)
				{
					y = 0;
				}
				else
				{
					y = dMin + dTickInterval;
				}

				bCentered = bMajor && ((styles & AxisStyles.Centered) != 0);

				double logMin = ToLog(bBreakZero ? 0 : paintInfo.paintMin + dTickInterval);
				// GetFirstStep may turn off centring through bCentered, so bShowEnds has to be
				// worked out after this call.
				dStep = Math.Max(labelFormatter.GetFirstStep(ToLog(y), logMin, dStep, ref bCentered), 0);

				bShowEnds = ((styles & AxisStyles.ShowEnds) != 0) || bCentered;

				nTick = paintInfo.nTick;
				// Minor ticks are half as long as major ones; a negative nTick keeps its direction
				// after the halving.
				if (!bMajor)
				{
					nTick /= 2;
				}

				paintInfo.gridOffset = 0;
				if (bCentered)
				{
					if (bEven)
					{
						paintInfo.gridOffset = dTickInterval;
					}

					if (((styles & AxisStyles.LongTick) != 0) && bMajor && !m.m_rotatedView)
					{
						if (paintInfo.nTick >= 0)
						{
							nTick += paintInfo.labelPixels;
						}
						else
						{
							nTick -= paintInfo.labelPixels;
						}
					}
				}

				// On a linear scale the first nFirstLabel steps are skipped: with nFirstLabel 3
				// and baseOffset 2, dStep is 6, or 5 with even spacing.
				if ((logBase == 0) && (nFirstLabel != 0))
				{
					double dSteps = nFirstLabel;
					if (baseOffset > 0)
					{
						dSteps *= baseOffset;
					}

					if (bEven)
					{
						dStep = dSteps - 1;
					}
					else
					{
						dStep = dSteps;
					}
				}

				// RealTime: this is the starting point for ticks/label painting
				paintInfo.dataOffset = 0;
				// In real-time mode ticks stay fixed to the data and do not scroll with the view.
				// With nOffset 7, labelOffset 0 and xCol 5, dataOffset is 2, mod is 2, and dStep
				// grows by 3.
				if (bEven && (nOffset != 0))
				{
					double xCol = Math.Abs(labelAngle2);
					paintInfo.dataOffset = nOffset - paintInfo.labelOffset - GeometryMath.FloorWithTolerance((nOffset - paintInfo.labelOffset) / xCol) * xCol;
					int mod = (int)(nOffset - GeometryMath.FloorWithTolerance(nOffset / xCol) * xCol);
					if (mod != 0)
					{
						dStep += xCol - mod;
					}
				}

				y += dStep;
				nLabel = (int)(dMin + dTickInterval);

				if (sections != null)
				{
					sections.ResetState(false);
				}

				nIndex = 0;
				if (bCentered)
				{
					lastx = ValueToPixel(dMin);
				}
				else
				{
					lastx = 0;
				}
				lasty = lastx;
				bottomClip = false;
				clip = false;
				nDirection = 1;
				bFirst = true;

				// This is the loop that paints ticks and labels
				while (true)
				{
					// The tolerance is a thousandth of a step, so rounding error at dMax or dMin
					// does not drop the last tick.
					double dTolerance = nDirection * (dStep / 1000);
					bool bForceLabel = false;

					// On passing dMax, bShowEnds adds one tick clipped to dMax and forces its
					// label. Otherwise break-zero mode turns around: it negates the step and walks
					// down from -dStep, resetting section state.
					if (y > dMax + dTolerance)
					{
						if (bShowEnds && !clip && (y != dMax + dStep))
						{
							dStep = dMax - (y - dStep);
							clip = true;
							y = dMax;
							lastx = nIndex;
							bForceLabel = true;
						}
						else
						{
							if (!bBreakZero)
							{
								break;
							}

							y = -dStep;
							dStep = -dStep;
							nDirection = -1;
							nLabel = 1;

							if (sections != null)
							{
								sections.RestoreAttributes(ref axisLine);
								sections.ResetState(true);
							}
							continue;
						}
					}

					// Going below dMin adds at most one clipped end tick at dMin; after that the
					// loop ends.
					if (y < dMin - dTolerance)
					{
						if (!bShowEnds || bottomClip || (y == dMin + dStep))
						{
							break;
						}

						y = dMin;
						bottomClip = true;
						lastx = nIndex;
						bForceLabel = true;
					}

					double dLabelShift = paintInfo.dataOffset;
					double dLabelValue = y + paintInfo.labelOffset + paintInfo.dataOffset;
					bool bLabelFlag;
					bool bShowLabel;
					// GetNextStep may change dLabelValue and sets whether the label is shown. The
					// step is made negative when walking downward.
					double dNextStep = nDirection * Math.Max(labelFormatter.GetNextStep(y, dMax, out bLabelFlag, out bShowLabel, ref dLabelValue), 0);
					dLabelValue = dLabelValue * labelSpacing / barWidth;

					if (sections != null)
					{
						paintInfo.axisSection = sections.ResolveSection(m, this, bMajor, dLabelValue, ref axisLine);
					}

					bool showLine = (axisLine.tickMark != TickMark.None);

					bool bInterlace = bMajor && axisLine.interlaced && paintInfo.back && !m.m_bDetecting;
					// Bands alternate by label parity; comparing against nOffset parity keeps
					// bands fixed to the data when real-time scrolling shifts the start.
					if (bInterlace && ((nLabel & 1) != (nOffset & 1)))
					{
						using (Brush brush = new SolidBrush(axisLine.colorInterlaced))
						{
							if (nDirection < 0)
							{
								// When walking downward the range is passed as lower bound first,
								// so FillAxisRange always gets an ascending range.
								m.FillAxisRange(brush, axisLine.colorInterlaced, y + dNextStep + paintInfo.gridOffset, y + paintInfo.gridOffset, this);
							}
							else
							{
								m.FillAxisRange(brush, axisLine.colorInterlaced, y + paintInfo.gridOffset, y + paintInfo.gridOffset + dNextStep, this);
							}
						}
					}

					// The graphics object's current object is cleared while ticks are drawn and
					// restored before labels are painted.
					object currrenObject = gx.CurrentObject;
					
					gx.CurrentObject = null;

					// Work out where this label goes on the axis
					nIndex = ValueToPixel(scaleInfo, y + paintInfo.gridOffset);

					// Anti-aliasing is turned off for dashed lines and turned back on after the
					// tick is drawn.
					if (axisLine.dashLine)
					{
						gx.Smooth = SmoothFlags.None;
					}

					if (paintInfo.bHorz)
					{
						xStart = nIndex;
						// A tick on the far edge of the rectangle is skipped unless bDashGrid is
						// set, and one on the near edge unless bHighlightGrid is set. This keeps
						// grid lines off the axis line itself.
						if ((showLine || axisLine.showGrid) &&
							(bDashGrid || xStart < rectangle[paintInfo.nRectangleIndex].Right - 1) &&
							(bHighlightGrid || xStart > rectangle[paintInfo.nRectangleIndex].Left + 1))
						{
							PaintOppositeTickMarks(m, ref paintInfo, xStart, ref axisLine, nTick);
						}
					}
					else
					{
						yStart = nIndex;
						if ((showLine || axisLine.showGrid) &&
							(bDashGrid || yStart > rectangle[paintInfo.nRectangleIndex].Top + endInset + 1) &&
							(bHighlightGrid || yStart < rectangle[paintInfo.nRectangleIndex].Bottom - bottomPadding - 1))
						{
							PaintTickMarks(m, ref paintInfo, yStart, ref axisLine, nTick);
						}
					}
               	
					if (axisLine.dashLine)
					{
						gx.Smooth = oldSmooth;
					}

					// Centred labels sit half a step back, between two ticks. On the first tick
					// the label is shifted once more with even spacing, forced when the step is
					// non-zero, and hidden when the step is zero.
					if (bCentered)
					{
						dLabelShift -= dStep / 2 - dTickOffset;
						if (bFirst)
						{
							if (bEven)
							{
								dLabelShift -= dTickInterval;
							}
							else if (dStep != 0)
							{
								bForceLabel = true;
							}
							else
							{
								bShowLabel = false;
							}
						}
					}

					gx.CurrentObject = currrenObject;

					// A shifted label is painted only if its shifted value still lies within
					// dMin..dMax.
					if (bDoLabels && bShowLabel &&
						((dLabelShift == 0) || ((y + dLabelShift <= dMax) && (y + dLabelShift >= dMin))))
					{
						// With custom steps each label can have its own width, so its rectangle is
						// measured again for the current step.
						if (paintInfo.clipped && (customSteps != null))
						{
							Size szLabel = MeasureAxisSize(dStep, paintInfo.clipped, paintInfo.bHorz, paintInfo.useTwoLevels, paintInfo.szLabel);
							paintInfo.rcLabel = GetAlignedRectangle(paintInfo.alignment, paintInfo.lineAlignment, szLabel);
						}

						PaintLabel(m, ref paintInfo, xStart, yStart, ref axisLine, y, nLabel, nIndex, ref lastx, ref lasty, bForceLabel, dLabelShift, dLabelValue, bLabelFlag);

						// In hit-detection mode the walk stops at the first label hit and reports
						// Detected.
						if (m.m_bDetecting && m.DetectCheck())
						{
							paintInfo.axisPaintRet |= AxisPaint.Detected;
							break;
						}
					}

					nLabel++;
					dStep = dNextStep;
					y += dStep;
					bFirst = false;
				}

				if (sections != null)
				{
					sections.RestoreAttributes(ref axisLine);
				}

				// The grid pen is disposed after each pass; ReadGridInfo reads it again at the
				// start of the next pass.
				if (axisLine.penGrid != null)
				{
					axisLine.penGrid.Dispose();
				}

				// After a minor pass the loop goes round once more as the major pass.
				bMajor = true;
			}

			// The pixel of the last tick drawn is passed back for use after this call.
			paintInfo.xAct = xStart;
			paintInfo.yAct = yStart;
		}
	}
}
