namespace DravoTec.WebForms {
	using System;
	using DravoTec.WebForms.Internal;
	using System.Drawing;
	
	/// <summary>
	/// Paints point labels and computes marker positions.
	/// </summary>

	internal sealed partial class MarkerPainter : PaintMarkBase {
		/// <summary>
		/// Paints the current point label.
		/// </summary>
		public override void PaintCurrentPointLabel(Point point3, bool useMarker) {
			if (!m_attributesThis.pointLabels.visible)
				return;
			
			if (useMarker) {
				if (m_clippedFlagsLast != 0)
					return;
			} else {
				if (m_clippedFlags != 0)
					return;
			}
			
			if (m_bDetecting)
				return;
			
			// The point index is saved because, when useMarker is set, m_currentPoint is
			// temporarily moved to the previous point; every exit after this line puts it back
			// (hidden value here, normal end below).
			int iPointSave = m_currentPoint;
			
			// With useMarker the label belongs to the point one step back along the painting
			// direction (m_pointSign), which is why m_clippedFlagsLast rather than m_clippedFlags
			// was checked above.
			if (useMarker)
				m_currentPoint -= m_pointSign;
			
			double dValue = m_scaleInfo.m_data.Y[m_currentSeries, m_currentPoint];
			
			if (DataValues.IsHiddenValue(dValue)) {
				m_currentPoint = iPointSave;
				return;
			}
			
			Point p3DLabel = m_labelOffset;
			// The label angle is kept in tenths of a degree, e.g. 45 becomes 450; it is divided by
			// 10.0 again when converted to radians below.
			int angle = m_attributesThis.pointLabels.angle * 10;
			DrawTextStyles fStyles = DrawTextStyles.NoClipping;
			
			if (m_attributesThis.pointLabels.richText) fStyles |= DrawTextStyles.RichText;
			
			DrawText udtLabels;
			
			// Values below the initial value use a second, lazily cached DrawText with one
			// alignment mirrored, and the horizontal label offset is negated so the label sits on
			// the opposite side.
			if (m_dValue < m_iniValue) {
				if (m_udtLabelsInvert == null) {
					StringAlignment	align = m_labelsAlignment;
					StringAlignment	lineAlign = m_labelsLineAlignment;
					
					// Line alignment is mirrored when exactly one of "chart is horizontal" and
					// "label is rotated" holds; otherwise the horizontal alignment is mirrored.
					if (m_scaleInfo.m_bHorizontal != (angle == 0)) {
						lineAlign = MirrorAlignment(lineAlign);
					} else {
						align = MirrorAlignment(align);
					}
					
					m_udtLabelsInvert = new DrawText(m_attributesThis.pointLabels.textColor, align, lineAlign, fStyles, angle);
				}
				
				udtLabels = m_udtLabelsInvert;
				p3DLabel.X = -p3DLabel.X;
			} else {
				if (m_udtLabels == null)
					m_udtLabels = new DrawText(m_attributesThis.pointLabels.textColor, m_labelsAlignment, m_labelsLineAlignment, fStyles, angle);
				
				udtLabels = m_udtLabels;
			}
			
			// Only when labels are painted directly (no pointLabelInfo collector) and a marker is
			// drawn: the label is pushed off the marker by markerSize + 1 along the label angle.
			// Example: angle 0, markerSize 4 gives iY = -5, so Near moves the label 5 pixels down
			// and Far 5 up; Center alignment gets no shift. With a collector, PaintPointLabel
			// passes the same margin to AddLabel instead.
			if (pointLabelInfo == null && (m_dwTypeProp & GalleryProp.Marker) != 0 && m_attributesThis.markerShape != MarkerShape.None) {
				int iX, iY;
				
				if (angle == 0) {
					iX = 0;
					iY = -(m_attributesThis.markerSize + 1);
				} else {
					double marginAngle = GeometryMath.DegreesToRadians(angle / (10.0));
					iY = (int) (-Math.Cos(marginAngle) * (m_attributesThis.markerSize + 1));
					iX = (int) (-Math.Sin(marginAngle) * (m_attributesThis.markerSize + 1));
				}
				
				if (m_labelsLineAlignment == StringAlignment.Near) {
					p3DLabel.Y -= iY;
					p3DLabel.X -= iX;
				} else if (m_labelsLineAlignment == StringAlignment.Far) {
					p3DLabel.Y += iY;
					p3DLabel.X += iX;
				}
			}
			
			String sLabel;
			
			// Without a format string the raw Y value is divided by the axis ScaleUnit and
			// formatted with the axis's active format.
			if (m_attributesThis.pointLabels.format == null)
				sLabel = m_axisY.GetActiveValueFormat().FormatNumber(dValue / m_axisY.ScaleUnit);
			else
				sLabel = m_chart.FormatInfoString(m_attributesThis.pointLabels.format, HitType.Point, m_currentSeries, m_currentPoint, GetInfoStringFlag.None, null);
			
			// The event can replace the text or return null; a null label is skipped below but the
			// point index is still restored.
			sLabel = GetPointLabelFromEvent(m_axisY, sLabel, m_currentSeries, m_currentPoint);
			// The user offset is added after the inversion above, so it is never negated for
			// values below the initial value.
			p3DLabel.Offset(m_labelOffsetUser.X, m_labelOffsetUser.Y);
			
			// For unconnected galleries that use initial values with a fully centered label, the
			// label is moved halfway between the point and the projected zero baseline on the
			// value axis. Example: point3.X = 200 and the baseline projects to X = 100, giving X =
			// 150.
			if (!m_bConnected && (m_dwTypeProp & GalleryProp.UseIniValues) != 0 &&
				m_attributesThis.pointLabels.alignment == StringAlignment.Center &&
				m_attributesThis.pointLabels.lineAlignment == StringAlignment.Center) {
				Point3D p = new Point3D();
				Point pp;
				
				p.z = m_p3DMarker.z;
				
				if (m_scaleInfo.m_bHorizontal) {
					p.y = m_p3DMarker.y;
					p.x = m_xyZero;
					pp = m_engine3D.Project(ref p);
					pp.X = (point3.X + pp.X) / 2;
				} else {
					p.x = m_p3DMarker.x;
					p.y = m_xyZero;
					pp = m_engine3D.Project(ref p);
					pp.Y = (point3.Y + pp.Y) / 2;
				}
				
				point3.X = pp.X;
				point3.Y = pp.Y;
			}
			
			point3.Y += p3DLabel.Y;
			point3.X += p3DLabel.X;
			
			if (sLabel != null)
				PaintPointLabel(udtLabels, sLabel, point3);
			
			m_currentPoint = iPointSave;
		}

		/// <summary>
		/// Paints a point label with its optional background and border.
		/// </summary>
		/// <param name="pt"></param>
		/// <param name="sLabel"></param>
		/// <param name="point3"></param>
		public override void PaintPointLabel(DrawText pt, String sLabel, Point point3) {
			// With a collector the label is only recorded, with the marker margin (markerSize + 1,
			// or 0 without a marker) and the background and border, and nothing is drawn here.
			if (pointLabelInfo != null) {
				int	i = 0;
				
				if ((m_dwTypeProp & GalleryProp.Marker) != 0 && m_attributesThis.markerShape != MarkerShape.None)
					i = m_attributesThis.markerSize + 1;
				
				pointLabelInfo.AddLabel(pt, sLabel, point3, i, m_labelFont, aag, aah);
				return;
			}
			
			// CurrentObject is null while the label is drawn; the saved value is put back at the
			// end so the caller sees it unchanged.
			object oldObj = m_gx.CurrentObject;
			m_gx.CurrentObject = null;
			
			if (aag != null || aah != null) {
				Rectangle rectLabel;
				// If GetTextBounds returns a polygon, background and border follow it; otherwise
				// the out rectangle is used. Fill comes before border, and the text is drawn last
				// on top of both.
				Point[] points = pt.GetTextBounds(m_gx, m_labelFont, sLabel, point3, out rectLabel);
				
				if (points != null) {
					if (aag != null)
						m_gx.FillPolygon(aag, points);
					if (aah != null)
						m_gx.DrawPolygon(aah, points);
				} else {
					if (aag != null)
						m_gx.FillRectangle(aag, rectLabel);
					if (aah != null)
						m_gx.DrawRectangle(aah, rectLabel);
				}
			}
			
			pt.DrawString(m_gx, m_labelFont, sLabel, point3);
			
			m_gx.CurrentObject = oldObj;
		}

		/// <summary>
		/// Executes the GetPointLabel event before displaying the label.
		/// </summary>
		/// <param name="axis"></param>
		/// <param name="label"></param>
		/// <param name="serie"></param>
		/// <param name="point"></param>
		/// <returns></returns>
		public override String GetPointLabelFromEvent(Axis axis, String label, int serie, int point) {
			// Only axes with the Notify style raise the event. A handled event yields null, which
			// PaintCurrentPointLabel treats as "paint nothing".
			if ((axis.Style & AxisStyles.Notify) != 0) {
				PointLabelEventArgs e = new PointLabelEventArgs(label, serie, point, axis);
				m_chart.OnGetPointLabel(e);
				if (e.Handled)
					return null;
				else {
					if (e.TextChanged)
						label = e.Text;
				}
			}
			return label;
		}

		/// <summary>
		/// Executes the GetAxisLabel event before displaying the label.
		/// </summary>
		/// <param name="axis"></param>
		/// <param name="label"></param>
		/// <returns></returns>
		public override String GetAxisLabelFromEvent(Axis axis, String label) {
			// Unlike the point-label event, Handled is not consulted here; only a changed text
			// replaces the label.
			if ((axis.Style & AxisStyles.Notify) != 0) {
				AxisLabelEventArgs e = new AxisLabelEventArgs(axis, label);
				m_chart.OnGetAxisLabel(e);
				if (e.TextChanged)
					return e.Text;
			}
			return label;
		}

		/// <summary>
		/// Computes the marker position on the X axis.
		/// </summary>
		/// <param name="series"></param>
		/// <param name="point"></param>
		/// <param name="dPos"></param>
		/// <returns></returns>
		public override int GetMarkerPos(int series, int point, out double dPos) {
			Axis axis = m_axisX;
			
			// With X data the position is the data value itself; otherwise it is derived from the
			// point index. Example: ValidatedMin 0, point 3, centered gives 3.5. Inverted with
			// ValidatedMax 10 gives 10 + 3 + 1 = 14, and 13.5 when centered.
			if ((m_flags & PaintMarkFlags.UseXData) != 0)
				dPos = m_scaleInfo.m_data.X[series, point];
			else if ((axis.Style & AxisStyles.Inverted) == 0) {
				dPos = point + axis.ValidatedMin;
				if ((m_dwTypeProp & GalleryProp.Centered) != 0)
					dPos += 0.5;
			}
			else {
				dPos = axis.ValidatedMax + point + 1;
				if ((m_dwTypeProp & GalleryProp.Centered) != 0)
					dPos -= 0.5;
			}
			return axis.ValueToPixel(dPos);
		}

		/// <summary>
		/// Adds the crossing of a segment with a vertical edge.
		/// </summary>
		/// <param name="rectA"></param>
		/// <param name="rectB"></param>
		/// <param name="aPoints"></param>
		/// <param name="nPoints"></param>
		/// <param name="iEdge"></param>
		static void AddVerticalEdgeCrossing(ref RECT rectA, ref RECT rectB, ref Point[] aPoints, ref int nPoints, int iEdge) {
			int iY;
			
			// At most two crossings are collected. The segment is taken as the diagonal of rectA
			// from (left, top) to (right, bottom), and Y is interpolated at X = iEdge. Example:
			// rect 0,0,10,20 and iEdge 5 give iY 10. A zero-width rectangle is skipped, which
			// avoids dividing by zero.
			if (nPoints < 2) {
				if (rectA.right != rectA.left)	{
					iY = rectA.top + DrawingHelper.MultiplyDivide(rectA.bottom - rectA.top, iEdge - rectA.left, rectA.right - rectA.left);
					if (iY >= rectB.top && iY <= rectB.bottom)
						aPoints[nPoints++] = new Point(iEdge, iY);
				}
			}	
		}
				
		/// <summary>
		/// Adds the crossing of a segment with a horizontal edge.
		/// </summary>
		/// <param name="rectA"></param>
		/// <param name="rectB"></param>
		/// <param name="aPoints"></param>
		/// <param name="nPoints"></param>
		/// <param name="iEdge"></param>
		static void AddHorizontalEdgeCrossing(ref RECT rectA, ref RECT rectB, ref Point[] aPoints, ref int nPoints, int iEdge) {
			int iX;
			
			// Same as the vertical case with the axes swapped: X is interpolated at Y = iEdge and
			// kept only if it lies within rectB's left..right.
			if (nPoints < 2) {
				if (rectA.top != rectA.bottom) {
					iX = rectA.left + DrawingHelper.MultiplyDivide(rectA.right - rectA.left, iEdge - rectA.top, rectA.bottom - rectA.top);
					if (iX >= rectB.left && iX <= rectB.right)
						aPoints[nPoints++] = new Point(iX, iEdge);
				}
			}
		}
		
		/// <summary>
		/// Clips a segment against a rectangle and collects the crossing points.
		/// </summary>
		/// <param name="rectA"></param>
		/// <param name="rectB"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="bA"></param>
		/// <param name="bO"></param>
		/// <param name="eA"></param>
		/// <param name="eO"></param>
		/// <param name="aPoints"></param>
		/// <param name="nPoints"></param>
		private	static void ClipSegmentToRect(ref RECT rectA, ref RECT rectB, int x, int y, bool bA, bool bO, Outside eA, Outside eO, ref Point[] aPoints, ref int nPoints) {
			int j, toppart, bottompart;
			RECT rectTest = new RECT();
			Outside oe;

			// Both rectangles are multiplied by x and y in place, so the caller's RECTs change.
			// The output points are multiplied again at the end, so with a factor of -1 they
			// return to the original orientation. rectA is the clip area; rectB's diagonal is the
			// segment.
			rectA.left = rectA.left * x;
			rectA.top = rectA.top * y;
			rectA.right = rectA.right * x;
			rectA.bottom = rectA.bottom * y;

			rectB.left = rectB.left * x;
			rectB.top = rectB.top * y;
			rectB.right = rectB.right * x;
			rectB.bottom = rectB.bottom * y;

			if (bA)	{
				oe = eA | eO;
				
				// If both ends lie outside on the same horizontal side, the segment cannot cross
				// the area, so nothing is added.
				if ((oe & Outside.Horizontal) != 0 && (eA & Outside.Horizontal) == (eO & Outside.Horizontal))
					return;
				
				if (eA == eO && (oe & Outside.Vertical) == 0)
					return;
				
				// The segment box may run bottom-up, so its vertical extent is normalized.
				// rectTest is its overlap with rectA, with +1 on right and bottom so the edges
				// count as inside.
				toppart = Math.Min(rectB.top, rectB.bottom);
				bottompart = Math.Max(rectB.top, rectB.bottom);
				rectTest.left = Math.Max(rectA.left, Math.Min(rectB.left, rectB.right));
				rectTest.top = Math.Max(rectA.top, toppart);
				rectTest.right = Math.Min(rectA.right, Math.Max(rectB.left, rectB.right)) + 1;
				rectTest.bottom = Math.Min(rectA.bottom, bottompart) + 1;
				
				if (!rectTest.IsEmpty()) {
					if ((oe & Outside.Up) != 0)
						AddHorizontalEdgeCrossing(ref rectB, ref rectTest, ref aPoints, ref nPoints, rectA.top);
					if ((oe & Outside.Down) != 0)
						AddHorizontalEdgeCrossing(ref rectB, ref rectTest, ref aPoints, ref nPoints, rectA.bottom);
				}
				
				// For the left and right edges, a crossing is accepted anywhere in the segment's
				// full vertical span when an end lies above or below; the final loop clamps it
				// into rectA anyway.
				if (bO) {
					if ((oe & Outside.Vertical) != 0) {
						rectTest.top = toppart;
						rectTest.bottom = bottompart + 1;
					}
					if ((oe & Outside.Left) != 0)
						AddVerticalEdgeCrossing(ref rectB, ref rectTest, ref aPoints, ref nPoints, rectA.left);
					if ((oe & Outside.Right) != 0)
						AddVerticalEdgeCrossing(ref rectB, ref rectTest, ref aPoints, ref nPoints, rectA.right);
				}
			}
			
			// Two crossings are ordered so the one nearer the segment's start X comes first.
			if (nPoints == 2 && Math.Abs(aPoints[0].X - rectB.left) > Math.Abs(aPoints[1].X - rectB.left))
				DrawingHelper.SwapPoints(ref aPoints[0], ref aPoints[1]);
			
			// The segment end is appended as the last point, so aPoints must hold up to three
			// entries.
			aPoints[nPoints].X = rectB.right;
			aPoints[nPoints].Y = rectB.bottom;
			nPoints++;
			
			// Each point is clamped into rectA and then scaled back by x and y.
			for (j = 0; j < nPoints; j++)
			{
				if (aPoints[j].X < rectA.left)
					aPoints[j].X = rectA.left;
				else if (aPoints[j].X > rectA.right)
					aPoints[j].X = rectA.right;
				
				if (aPoints[j].Y < rectA.top)
					aPoints[j].Y = rectA.top;
				else if (aPoints[j].Y > rectA.bottom)
					aPoints[j].Y = rectA.bottom;
				
				aPoints[j].X *= x;
				aPoints[j].Y *= y;
			}
		}
				
		/// <summary>
		/// Computes the marker position.
		/// </summary>
		public override void GetPointPos() {
			// Horizontal charts put the value on x and the index on y; otherwise the index goes on
			// x and the value on y. The z coordinate is left unchanged.
			if (m_scaleInfo.m_bHorizontal) {
				m_p3DMarker.x  = m_xyValue;
				m_p3DMarker.y  = m_xyIndex;
				return;
			}
			
			m_p3DMarker.x = m_xyIndex;
			m_p3DMarker.y = m_xyValue;
		}
	}
}
