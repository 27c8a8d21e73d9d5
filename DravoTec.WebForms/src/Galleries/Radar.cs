/*
 * Draws a radar (polar) chart. Each series' points sit around a shared center at evenly stepped
 * angles, and each point's distance from the center is proportional to its value between the scale
 * minimum and maximum. Paint shrinks the chart rectangle to leave room for axis labels, then draws
 * the spokes and background with PaintGrid and the value rings or polygons with PaintValueAxis. It
 * then walks every visible series, calling PaintMarker for each segment between consecutive points
 * and for a closing segment. The same pass also does click detection when pm.m_bDetecting is set,
 * and it stops early once a hit is found. The display options are bits in gFlags, shared by the
 * properties, Serialize and the painting code.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;

namespace DravoTec.WebForms.Galleries
{
	[ DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.3754.18536", "System.ComponentModel.Design.Serialization.CodeDomSerializer") ]
	public sealed class Radar : Internal.IGalleryType, Internal.IRequiresAmbient, Internal.IPersistable
	{
		// Attributes /////////////////////////////////////////////////////////////
		private RadarOptions gFlags;
		/// <summary>
		/// Supplied through SetAmbient; while it is null, option changes change the flags but
		/// request no repaint.
		/// </summary>
		private Internal.IAmbient m_ambient;

		// Constructor //////////////////////////////////////////////////////////
		public Radar()
		{
			Reset();
		}

		// Method //////////////////////////////////////////////////////////////
		private void Reset()
		{
			gFlags = RadarOptions.Default;
		}

		// IPersistable ///////////////////////////////////////////////////////////
		void Internal.IPersistable.Serialize(bool isLoading, Internal.IPersistBase pb)
		{
			// In multi-property mode each option is persisted as its own named boolean, working on
			// the flags as a uint and casting back. The boolean after each mask equals that
			// property's DefaultValue attribute. Otherwise the whole enum is persisted as one
			// value, defaulting to RadarOptions.Default.
			if ((pb.Flags & Internal.PersFlags.MultiProperty) != 0)
			{
				unchecked
				{
					uint dw = (uint) gFlags;
					dw = DrawingHelper.SerializeFlags(pb, "ShowLines", dw, (uint) RadarOptions.ShowLines, true, true);
					dw = DrawingHelper.SerializeFlags(pb, "FillArea", dw, (uint) RadarOptions.FillArea, false, true);
					dw = DrawingHelper.SerializeFlags(pb, "Circular", dw, (uint) RadarOptions.Circular, false, true);
					dw = DrawingHelper.SerializeFlags(pb, "Closed", dw, (uint) RadarOptions.Closed, true, true);
					dw = DrawingHelper.SerializeFlags(pb, "Clockwise", dw, (uint) RadarOptions.Clockwise, true, true);
					dw = DrawingHelper.SerializeFlags(pb, "Shadows", dw, (uint) RadarOptions.Shadows, false, true);
					gFlags = (RadarOptions) dw;
				}
			}
			else
				gFlags = (RadarOptions) pb.Serialize(null, gFlags, RadarOptions.Default);
		}

		// IGalleryType ///////////////////////////////////////////////////////////
		void Internal.IGalleryType.Reset()
		{
		}

		// IGalleryType ///////////////////////////////////////////////////////////
		int Internal.IGalleryType.GetNumSeries(int seriesCount)
		{
			// Reports one regardless of the series count passed in.
			return 1;
		}

		// IGalleryType ///////////////////////////////////////////////////////////
		Internal.GalleryProp Internal.IGalleryType.GetProperties(int numSeries)
		{
			// Marks the gallery as XY, connected, marker-drawing and pen-requiring, and rules out
			// 3D, clustering and cross-tab layouts.
			return 
				  Internal.GalleryProp.NeedPen |
				  Internal.GalleryProp.Connected | 
				  Internal.GalleryProp.Marker | 
				  Internal.GalleryProp.XY |
				  Internal.GalleryProp.No3D | 
				  Internal.GalleryProp.NoCluster | 
				  Internal.GalleryProp.NoCrossTab;
		}

		// IGalleryType ///////////////////////////////////////////////////////////
		object Internal.IGalleryType.GetAttr(int numSeries, Internal.GalleryAttribute attrib, object info, Internal.PaintMarkBase pm)
		{
			// Only Reset and Highlight are handled. Reset restores the option defaults, Highlight
			// borrows the line gallery's point attributes, and every other attribute yields null.
			switch (attrib)
			{
				case Internal.GalleryAttribute.Reset:
					Reset(); 
					break;

				case Internal.GalleryAttribute.Highlight:
					return Chart.GetPointAttributes(Gallery.Lines, info);
			}
			return null;
		}

		// IGalleryType ///////////////////////////////////////////////////////////
		void Internal.IGalleryType.Paint(int numSeries, 
			Internal.PaintMarkBase pm, 
			out int repeat, out int offsetDepth)
		{
			// Defaults for a normal paint; a detection hit later sets repeat to 0.
			repeat = 1;
			offsetDepth = 0;

			Internal.IData data = pm.m_scaleInfo.m_data;
			int nValues = data.Points;
			Rectangle rc = pm.m_rcChart;

			// leave room for the labels
			if (pm.m_axisX.Visible)
			{
				Internal.ILabelCollection alLabels = pm.m_axisX.GetLabels();
				int iLabels = alLabels.Count;
				Size sizeLabel;

				// With no explicit labels, the point count formatted as text serves as a sample
				// label size; for example, 12 points measures "12".
				if (iLabels == 0)
				{
					CultureInfo ci = pm.m_culture;
					const string cf = "{0}";
					string sLabel = string.Format(ci, cf, nValues);
					sizeLabel = pm.m_gx.MeasureString(sLabel, pm.m_axisX.Font).ToSize();
				}
				else
				{
					bool bExtentFlag;
					sizeLabel = alLabels.GetTextExtent(pm.m_gx, pm.m_axisX.Font, false, out bExtentFlag);
				}

				// Negative inflation shrinks rc by the label width on the left and right and by
				// the label height on the top and bottom.
				rc.Inflate(-sizeLabel.Width, -sizeLabel.Height);
			}

			int iCenterX, iCenterY, iWidth, iHeight;
			// iWidth and iHeight act as radii below (ellipses are drawn twice their size from rc's
			// corner), so they are clamped to at least 1.
			DrawingHelper.GetSquareCenter(ref rc, out iCenterX, out iCenterY, out iWidth, out iHeight, true);
			iWidth = Math.Max(iWidth, 1);
			iHeight = Math.Max(iHeight, 1);
			bool bUseXData = ((pm.m_flags & Internal.PaintMarkFlags.UseXData) != 0);

			// Angular step in degrees. A manual axis step is used as-is, X data defaults to 45,
			// and otherwise 360 is split evenly, so 8 points gives 45 degrees per spoke.
			double dStep;
			if (!pm.m_axisX.IsAutoStep)
				dStep = pm.m_axisX.Step;
			else if (bUseXData)
				dStep = 45;
			else
				dStep = 360d / nValues;

			// A negative step makes the angles decrease as points advance.
			if (!Clockwise)
				dStep = -dStep;

			// grid lines
			int nSpokes = PaintGrid(pm, iCenterX, iCenterY, iWidth, iHeight, rc, dStep);

			// paint vert axis -------------------------------------------------
			if (!PaintValueAxis(pm, iCenterX, iCenterY, iWidth, iHeight, dStep, nSpokes, Circular))
				return;

			// Category mode starts at -90, the same direction as the 270 start PaintGrid uses for
			// its first spoke. With X data, each point's angle is taken from its X value instead.
			double dAngle = bUseXData ? 0d : -90d;
			bool bHit = false;
			int hitSeries = 0, hitPoint = 0;

			for (int nSeries = pm.m_firstSeries; nSeries <= pm.m_lastSeries; nSeries++)
			{
				pm.m_currentSeries = nSeries;
				pm.SelectSeries(nSeries);

				if (pm.IsFlag(Internal.AttributesFlags.HideSeries))
					continue;

				bool bFirstHidden = false;
				bool bStop = false;
				int x = 0, y = 0;
				int xPrev = 0, yPrev = 0;
				int xFirst = 0, yFirst = 0;
				double dPrevValue = 0;
				double minY = pm.m_minY;
				double maxY = pm.m_maxY;
				// Pixels per value unit along a radius; PaintValueAxis has already returned false
				// if maxY <= minY, so the divisor is positive. For example, iWidth 100 with a
				// range of 0..50 gives 2, so a value of 20 lands at radius 40.
				double dScale = iWidth / (maxY - minY);

				for (int nPoint = 0; nPoint < nValues; nPoint++)
				{
					pm.m_currentPoint = nPoint;
					pm.BeginLoop();
					pm.CreateGDIObjects(true);
					// Once a hit is recorded with InBetween set, the next visible point is still
					// processed before stopping. This gives the marker at the far end of a hit
					// segment one chance to claim the hit.
					bStop = bHit;
					double value = pm.m_dValue;

					if (bUseXData)
						dAngle = Clockwise ? pm.m_dXValue : -pm.m_dXValue;

					GeometryMath.NormalizeAngle(ref dAngle);

					// A hidden first point suppresses the closing segment later. A hidden later
					// point draws only the previous point's marker (bSkipLine true), so no line
					// runs into the gap.
					if (DataValues.IsHiddenValue(value))
					{
						if (nPoint == 0)
							bFirstHidden = true;
						else if (!DataValues.IsHiddenValue(dPrevValue)
							&& !PaintMarker(pm, xPrev, yPrev, x, y, nSeries, nPoint, nPoint - 1, true, iCenterX, iCenterY, ref hitSeries, ref hitPoint))
						{
							bHit = true;
							if ((pm.m_flags & Internal.PaintMarkFlags.InBetween) == 0)
								bStop = true;
							if (bStop)
								break;
						}
					}
					else
					{
						// Out-of-range values leave x and y at their previous position and draw
						// nothing for this step.
						if (value <= maxY && value >= minY)
						{
							value -= minY;
							int r = (int) (value * dScale);
							GeometryMath.GetEllipsePoint(dAngle, r, r, iCenterX, iCenterY, out x, out y);

							// The first point is only remembered as the closing target. Its marker
							// is drawn by the next call, because PaintMarker places the marker at
							// its first coordinate pair.
							if (nPoint == 0)
							{
								xFirst = x;
								yFirst = y;
							}
							else if (!DataValues.IsHiddenValue(dPrevValue)
								&& !PaintMarker(pm, xPrev, yPrev, x, y, nSeries, nPoint, nPoint - 1, false, iCenterX, iCenterY, ref hitSeries, ref hitPoint))
							{
								bHit = true;
								if ((pm.m_flags & Internal.PaintMarkFlags.InBetween) == 0)
									bStop = true;
								if (bStop)
									break;
							}
						}

						xPrev = x;
						yPrev = y;

						if (bStop)
							break;
					}

					dPrevValue = value;
					dAngle += dStep;
					pm.EndLoop(0, 0);
				}

				if (bStop)
					break;

				// A series ending on a hidden value already had its last marker drawn at that gap,
				// so the final segment and the closing segment are skipped.
				if (DataValues.IsHiddenValue(dPrevValue))
					continue;

				// draw the series
				pm.m_bConnected = false;
				pm.BeginLoop();
				pm.CreateGDIObjects(true);

				// When the series is open, targeting the last point itself makes the final call a
				// zero-length segment that effectively draws only the last marker.
				if (!Closed)
				{
					xFirst = x;
					yFirst = y;
				}

				// pm.m_currentPoint still holds the last loop index here. This draws the segment
				// from the last point back to the first and the last point's marker, skipping the
				// line if the first point was hidden.
				if (!PaintMarker(pm, x, y, xFirst, yFirst, nSeries, pm.m_currentPoint, pm.m_currentPoint, bFirstHidden, iCenterX, iCenterY, ref hitSeries, ref hitPoint))
				{
					bHit = true;
					break;
				}

				pm.EndLoop(0, 0);

				// When the series is closed, the first point's marker is redrawn with no line so
				// that it sits over the closing segment. Its marker index of -1 keeps the point
				// label from being painted twice.
				if (bFirstHidden || pm.m_bDetecting || (gFlags & RadarOptions.Closed) == 0)
					continue;

				pm.m_currentPoint = 0;
				pm.m_bConnected = false;
				pm.BeginLoop();
				pm.CreateGDIObjects(true);
				PaintMarker(pm, xFirst, yFirst, xFirst, yFirst, nSeries, 0, -1, true, iCenterX, iCenterY, ref hitSeries, ref hitPoint);
				pm.EndLoop(0, 0);
			}

			// click detection
			if (bHit)
			{
				// A hit is reported through the current series and point; repeat = 0 signals the
				// hit to the caller.
				pm.m_currentSeries = hitSeries;
				pm.m_currentPoint = hitPoint;
				offsetDepth = 0;
				repeat = 0;
				return;
			}

			// All points of the series were consumed in this one pass, so the count is reduced by
			// all but one; for example, 10 points subtracts 9.
			pm.m_nValues -= nValues - 1;
			pm.m_currentPoint = pm.m_lastPoint;
		}

		// Method //////////////////////////////////////////////////////////////
		private int PaintGrid(Internal.PaintMarkBase pm, int iCenterX, int iCenterY, int iWidth, int iHeight, Rectangle rc, double dStep)
		{
			Axis axis = pm.m_axisX;
			bool bMonochrome = pm.IsStyle(ChartStyles.Monochrome);
			Point[] ap = new Point[3];
			ap[0].X = iCenterX;
			ap[0].Y = iCenterY;
			bool bCircular = Circular;
			bool bShadows = Shadows;
			Color colInside = pm.InsideColor;
			// Spoke count is the truncated whole number of steps in a turn: a step of 45 gives 8,
			// a step of -30 gives 12, and a step of 50 gives 7.
			int nSpokes = (int) Math.Abs(360d / dStep);
			int deltaR, deltaG, deltaB;

			// Shading per-channel increment; for example, red 200 with 8 spokes gives 200 / 9 =
			// 22.
			if (bShadows && colInside.A != 0 && !bMonochrome)
			{
				deltaR = colInside.R / (nSpokes + 1);
				deltaG = colInside.G / (nSpokes + 1);
				deltaB = colInside.B / (nSpokes + 1);
			}
			else
			{
				bShadows = false;
				deltaR = 0;
				deltaG = 0;
				deltaB = 0;
			}

			Brush brushInside = new SolidBrush(colInside);
			Pen penX = pm.m_axisX.Line.CreatePen(Color.Empty);
			Pen penY = pm.m_axisY.Line.CreatePen(Color.Empty);

			// The circular background spans twice the radius from rc's corner. It is filled only
			// without shadows, because shadows paint one pie slice per spoke instead.
			if (bCircular && !pm.m_bDetecting)
			{
				if (!bShadows)
					pm.m_gx.FillEllipse(brushInside, rc.Left, rc.Top, iWidth * 2, iHeight * 2);

				pm.m_gx.DrawEllipse(penX, rc.Left, rc.Top, iWidth * 2, iHeight * 2);
			}

			GridLine grid = axis.Grids.Major;
			bool bGridlines = grid.Visible;
			Pen penGrid = null;
			if (bGridlines)
				penGrid = pm.CreatePen(grid, Internal.ElementColor.Grid);

			Internal.ILabelCollection labels = axis.GetLabels();
			int labelCount = labels.Count;
			int firstLabel = axis.FirstLabel;
			Font font = axis.Font;
			Color colText = bMonochrome ? Color.Black : axis.TextColor;
			double dAngle = ((pm.m_flags & Internal.PaintMarkFlags.UseXData) != 0) ? 0 : 270;
			int labelStep = axis.IsAutoStep ? 1 : (int) axis.Step;
			Color colShade = colInside;
			Brush brushShade = brushInside;

			pm.m_gx.CurrentObject = null;
			int x1, y1;
			GeometryMath.GetEllipsePoint(dAngle, iWidth, iHeight, iCenterX, iCenterY, out x1, out y1);

			for (int i = 0; i < nSpokes; i++)
			{
				// Spoke i gets a label when (i + 1 + labelStep - firstLabel) is a multiple of
				// labelStep. For example, with labelStep 2 and firstLabel 1, spokes 0, 2, 4 and so
				// on are labelled.
				bool bLabel = !pm.m_bDetecting && axis.Visible && (i + 1 + (labelStep - firstLabel)) % labelStep == 0;

				// labels
				if (bLabel)
					PaintLabels(pm, nSpokes, labels, labelCount, font, colText, x1, y1, dAngle, i);

				dAngle += dStep;
				GeometryMath.NormalizeAngle(ref dAngle);
				int x2, y2;
				GeometryMath.GetEllipsePoint(dAngle, iWidth, iHeight, iCenterX, iCenterY, out x2, out y2);
				ap[1].X = x1;
				ap[1].Y = y1;
				ap[2].X = x2;
				ap[2].Y = y2;

				// The vertex order of the wedge triangle is swapped for clockwise drawing.
				if (Clockwise)
					DrawingHelper.SwapPoints(ref ap[1], ref ap[2]);

				if (!pm.m_bDetecting)
				{
					if (bShadows)
						brushShade = new SolidBrush(colShade);

					// fill area
					if (!bCircular)
					{
						// Polygon mode fills the wedge formed by the center and two spoke ends,
						// then draws its outer edge with the X-axis pen, building the outline.
						pm.m_gx.FillPolygon(brushShade, ap);
						pm.m_gx.DrawLine(penX, ap[1].X, ap[1].Y, ap[2].X, ap[2].Y);
					}
					else if (bShadows)
						pm.m_gx.FillPie(brushShade, rc, dAngle - dStep, dStep);

					if (bShadows)
						brushShade.Dispose();

					// Spokes are drawn only where labelled. The first spoke always uses the Y-axis
					// pen; the others need gridlines on, which is also the only case where penGrid
					// exists.
					if (bLabel && (i == 0 || bGridlines))
						pm.m_gx.DrawLine(i == 0 ? penY : penGrid, iCenterX, iCenterY, x1, y1);
				}

				x1 = x2;
				y1 = y2;

				// Shadows darken the colour over the first half of the spokes and lighten it back
				// over the rest; with 8 spokes, i 0 to 3 darken and i 4 to 7 lighten.
				if (bShadows)
				{
					if (i < (nSpokes + 1) / 2)
						colShade = DrawingHelper.ColorFromArgb(colInside.A, colShade.R - deltaR, colShade.G - deltaG, colShade.B - deltaB);
					else if (i != nSpokes)
						colShade = DrawingHelper.ColorFromArgb(colInside.A, colShade.R + deltaR, colShade.G + deltaG, colShade.B + deltaB);
					else
						colShade = colInside;
				}
			}

			// The pens and the background brush are created per call and released here.
			penX.Dispose();
			penY.Dispose();
			if (penGrid != null)
				penGrid.Dispose();

			brushInside.Dispose();
			return nSpokes;
		}

		// Method //////////////////////////////////////////////////////////////
		private static void PaintLabels(Internal.PaintMarkBase pm, int nSpokes, Internal.ILabelCollection labels, int labelCount, Font font, Color colFont, int x, int y, double angle, int iPoint)
		{
			// Alignment depends only on the angle: exactly 90 or 270 is centered, strictly between
			// them is far-aligned horizontally, and 180 or more is far-aligned vertically.
			StringAlignment xAdj = StringAlignment.Near;
			StringAlignment yAdj;

			// align
			if (angle == 270 || angle == 90)
				xAdj = StringAlignment.Center;
			else if (angle >= 90 && angle <= 270)
				xAdj = StringAlignment.Far;

			yAdj = (angle >= 180) ? StringAlignment.Far : StringAlignment.Near;

			// get value
			string sLabel;
			// Label text comes from the axis labels when there are any. With X data it is the
			// spoke's angle in whole degrees (spoke 3 of 8 gives 135°); otherwise it is the
			// 1-based spoke number. An event handler may then replace it.
			if (labelCount != 0)
				sLabel = labels[iPoint];
			else if ((pm.m_flags & Internal.PaintMarkFlags.UseXData) != 0)
			{
				CultureInfo ci = pm.m_culture;
				const string cf = "{0}°";
				sLabel = string.Format(ci, cf, iPoint * 360 / nSpokes);
			}
			else
			{
				CultureInfo ci = pm.m_culture;
				const string cf2 = "{0}";
				sLabel = string.Format(ci, cf2, iPoint + 1);
			}

			// paint
			sLabel = pm.GetAxisLabelFromEvent(pm.m_axisX, sLabel);
			Internal.DrawText drawText = new Internal.DrawText(colFont, xAdj, yAdj);
			drawText.DrawString(pm.m_gx, font, sLabel, new Point(x, y));
			drawText.Dispose();
		}

		// Method //////////////////////////////////////////////////////////////
		private static bool PaintValueAxis(Internal.PaintMarkBase pm, int iCenterX, int iCenterY, int iWidth, int iHeight, double dStep, int nSpokes, bool bCircular)
		{
			double minY = pm.m_minY;
			double maxY = pm.m_maxY;

			// An empty or inverted range returns false, which makes Paint draw no series and keeps
			// the scale factor positive.
			if (minY >= maxY)
				return false;

			Axis axisY = pm.m_axisY;
			AxisStyles axisStyle = axisY.Style;

			// A hidden axis or a detection pass draws nothing but still lets Paint continue.
			if ((axisStyle & AxisStyles.Hide) != 0 || pm.m_bDetecting)
				return true;

			double dValueStep = axisY.CurrentStep;
			// With no step computed yet, ticks are laid out against iHeight and the step is read
			// again.
			if (dValueStep <= 0)
			{
				axisY.LayoutTicks(pm.m_scaleInfo, pm.m_gx, iHeight, true);
				dValueStep = axisY.CurrentStep;
			}

			bool bPaintText = (axisStyle & AxisStyles.HideText) == 0;
			// Written as !(x > 0) so a NaN step is also rejected.
			if (!(dValueStep > 0))
				return true;

			ValueFormat lf = axisY.LabelsFormat;
			Font fontLabel = axisY.Font;
			bool bMonochrome = pm.IsStyle(ChartStyles.Monochrome);
			Internal.ILabelCollection alLabels = axisY.GetLabels();
			int iLabels = alLabels.Count;
			Color colText = bMonochrome ? Color.Black : axisY.TextColor;
			GridLine lineGrid = axisY.Grids.Major;
			bool bPaintGrids = lineGrid.Visible;
			Pen penGrid = pm.CreatePen(lineGrid, Internal.ElementColor.Grid);
			Internal.DrawText drawText = new Internal.DrawText(colText, StringAlignment.Near, StringAlignment.Near);
			double dScale = iWidth / (maxY - minY);

			// first label
			Size size = pm.m_gx.MeasureString(lf.FormatNumber(pm.m_maxY), fontLabel).ToSize();
			int yLabel = size.Height;

			int x1 = 0, y1 = 0;

			// Rings run from one step above the minimum up to maxY; for example, 0..100 with step
			// 25 gives radii for 25, 50, 75 and 100.
			for (double yValue = minY + dValueStep; yValue <= maxY; yValue += dValueStep)
			{
				double dAngle = 270;
				int r = (int) ((yValue - minY) * dScale);

				if (bPaintGrids && bCircular)
					pm.m_gx.DrawEllipse(penGrid, iCenterX - r, iCenterY - r, r * 2, r * 2);

				// Spoke 0 gets the label and a small tick. Later iterations join spoke ends into a
				// polygon ring, but only with gridlines on and not in circular mode. The nSpokes +
				// 1 iterations wrap back to the start.
				for (int iPoint = 0; iPoint <= nSpokes; iPoint++)
				{
					// paint line
					int x2, y2;
					GeometryMath.GetEllipsePoint(dAngle, r, r, iCenterX, iCenterY, out x2, out y2);

					if (iPoint == 0)
					{
						if (bPaintText)
						{
							string sLabel;
							if (iLabels == 0)
								sLabel = lf.FormatNumber(yValue);
							else
							{
								// make sure that label text and center of the marker match
								int iLabel = (int) GeometryMath.FloorWithTolerance((yValue - minY) / axisY.LabelValue + 0.1);
								sLabel = alLabels[iLabel];
							}

							sLabel = pm.GetAxisLabelFromEvent(axisY, sLabel);
							drawText.DrawString(pm.m_gx, fontLabel, sLabel, new Point(x2 + 4, y2 - yLabel / 2));
						}

						pm.m_gx.DrawLine(penGrid, x2 - 2, y2, x2 + 2, y2);
					}
					else
					{
						if (!bPaintGrids || bCircular)
							break;

						pm.m_gx.DrawLine(penGrid, x1, y1, x2, y2);
					}

					dAngle += dStep;
					x1 = x2;
					y1 = y2;
				}
			}

			drawText.Dispose();
			penGrid.Dispose();
			return true;
		}

		// Method //////////////////////////////////////////////////////////////
		private bool PaintMarker(Internal.PaintMarkBase pm, int x, int y, int xNext, int yNext, int nSeries, int nPoint, int nMarkerPoint, bool bSkipLine, int iCenterX, int iCenterY, ref int hitSeries, ref int hitPoint)
		{
			// Returns false when a detection hit is recorded. bSkipLine suppresses the fill, the
			// line and the segment hit test, leaving only the marker at (x, y).
			bool bCancel = false;
			bool bDetecting = pm.m_bDetecting;

			if (!bSkipLine)
			{
				pm.SelectSeriesPointUIObject(nSeries, nPoint);

				// fill area
				if (FillArea) 
				{
					// The fill is the triangle formed by the two points and the chart center.
					Point[] ap = new Point[3];
					ap[0].X = x;
					ap[0].Y = y;
					ap[1].X = xNext;
					ap[1].Y = yNext;
					ap[2].X = iCenterX;
					ap[2].Y = iCenterY;

					pm.m_gx.FillPolygon(pm.m_brushFill, ap);
				}

				if (ShowLines)
					pm.m_gx.DrawLine(pm.m_penBorder, x, y, xNext, yNext);

				// click detection
				if (bDetecting && pm.DetectCheck())
				{
					hitSeries = nSeries;
					hitPoint = nMarkerPoint;
					pm.m_flags |= Internal.PaintMarkFlags.InBetween;
					bCancel = true;
					pm.ResetDetect();
				}
			}

			int iPoint = nPoint;
			int step;
			// A positive or zero markerStep draws every step-th point, with a minimum of 1. A
			// negative one shifts the pattern, so -3 marks points 1, 4, 7 and so on.
			if (pm.m_attributesThis.markerStep >= 0)
				step = Math.Max(pm.m_attributesThis.markerStep, (short) (1));
			else
			{
				step = -pm.m_attributesThis.markerStep;
				iPoint += step - 1;
			}

			// marker shape
			if ((int) pm.m_attributesThis.markerShape != 0 && iPoint % step == 0)
			{
				// A highlighted point gets its GDI objects rebuilt before its marker is drawn.
				if ((pm.m_flags & (Internal.PaintMarkFlags.HighlightPoint | Internal.PaintMarkFlags.HighlightMarker)) != 0
					&& pm.SelectPoint(pm.m_currentSeries, nMarkerPoint, false))
					pm.CreateGDIObjects(true);

				pm.SelectSeriesPointUIObject(nSeries, nMarkerPoint);
				pm.DrawMarker(x, y, 0);

				if (bDetecting && pm.DetectCheck())
				{
					pm.m_flags &= ~Internal.PaintMarkFlags.InBetween;
					hitSeries = nSeries;
					hitPoint = nMarkerPoint;
					return false;
				}
			}

			// Detection stops before labels, returning false only if the segment registered a hit.
			if (bDetecting)
				return !bCancel;

			pm.m_gx.CurrentObject = null;

			// labels
			if (pm.m_attributesThis.pointLabels.visible && nMarkerPoint != -1)
				pm.PaintCurrentPointLabel(new Point(x, y), nMarkerPoint != nPoint);

			return true;
		}

		// IRequiresAmbient ///////////////////////////////////////////////////////
		void Internal.IRequiresAmbient.SetAmbient(Internal.IAmbient ambient)
		{
			m_ambient = ambient;
		}

		// Method //////////////////////////////////////////////////////////////
		private void SetOption(RadarOptions option, bool value)
		{
			// Sets or clears one option bit, then asks for a repaint.
			if (value)
				gFlags |= option;
			else
				gFlags &= ~option;

			RequestRepaint();
		}

		// Method //////////////////////////////////////////////////////////////
		private void RequestRepaint()
		{
			// Requests both invalidation and recalculation; does nothing until an ambient is set.
			if (m_ambient != null)
				m_ambient.Repaint(Internal.RepaintFlags.Invalidate | Internal.RepaintFlags.Recalc);
		}

		public override string ToString()
		{
			return "Radar / Polar";
		}

		// Properties //////////////////////////////////////////////////////////
		[NotifyParentProperty(true)]
		[Internal.EldevexDescriptionAttribute("Radar.ShowLines")]
		[DefaultValue(true)]
		public bool ShowLines
		{
			// Each option property reads its bit from gFlags and writes it through SetOption.
			get { return (gFlags & RadarOptions.ShowLines) != 0; }
			set { SetOption(RadarOptions.ShowLines, value); }
		}

		[Internal.EldevexDescriptionAttribute("Radar.FillArea")]
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public bool FillArea
		{
			get { return (gFlags & RadarOptions.FillArea) != 0; }
			set { SetOption(RadarOptions.FillArea, value); }
		}

		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public bool Circular
		{
			get { return (gFlags & RadarOptions.Circular) != 0; }
			set { SetOption(RadarOptions.Circular, value); }
		}

		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		public bool Closed
		{
			get { return (gFlags & RadarOptions.Closed) != 0; }
			set { SetOption(RadarOptions.Closed, value); }
		}

		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool Shadows
		{
			get { return (gFlags & RadarOptions.Shadows) != 0; }
			set { SetOption(RadarOptions.Shadows, value); }
		}

		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool Clockwise
		{
			get { return (gFlags & RadarOptions.Clockwise) != 0; }
			set { SetOption(RadarOptions.Clockwise, value); }
		}
	}
}
