/*
 * Paint helpers for an axis: carving the axis strip out of the layout rectangles, resolving
 * highlight and dim colours, choosing label angle and alignment, drawing the axis line, drawing
 * labels with overlap culling, and drawing a callout box for a highlighted axis value. The methods
 * share one AxisPaintInfo passed by ref. ApplyLabelLayout writes alignment, lineAlignment and
 * useTwoLevels into it, and PaintLabel reads them. ReserveBounds writes the shrunken rectangle
 * back into the caller's array. Positions come from ValueToPixel plus the offsets in the info, and
 * 3D cases go through the painter's engine.
 */
using System;
using System.Drawing;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms
{
    public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IUIObject, IScrollBarContainer, IRequiresAmbient, IRequiresIndex, IDisposable
    {
        /// <summary>
        /// Draws the highlight overlay for one axis value, a tick mark and a small boxed label, but
        /// only when highlighting is on, the axis itself is in the Highlighted state and the value
        /// is highlightable. On the back pass it only flags that grid work is needed afterwards and
        /// draws no label.
        /// </summary>
        private void PaintAxisElement(MarkerPainter painter, ref AxisPaintInfo info, ref SectionAttributes attributes, int x, int y)
        {
            if ((painter.m_modeHighlight & HighlightModes.On) == 0)
                return;

            IGraphicsEx gx = painter.m_gx;
            AxisValue axisValue = new AxisValue(this);
            IHighlightResolver resolver = painter.m_highlightManager.Resolver;
            bool canHighlight = false;
            if (resolver.GetState(HighlightType.Axis, axisValue) == HighlightState.Highlighted)
                canHighlight = resolver.CanHighlight(HighlightType.AxisValue, axisValue) != Highlightable.No;

            if (!canHighlight)
                return;

            // Tick styling is taken from the major grid's tick mark, so the overlay tick looks
            // like a major tick.
            attributes.ReadLineInfo(painter, this.Grids.Major, this.Grids.Major.TickMark, true, HighlightState.Always);
            double value = axisValue.Value;
            int pixel = ValueToPixel(value + info.gridOffset);
            // Smoothing is turned off for dashed lines and then restored, so the graphics state is
            // unchanged after the tick is drawn.
            SmoothFlags smooth = gx.Smooth;
            if (attributes.dashLine)
                gx.Smooth = SmoothFlags.None;

            if (info.bHorz)
            {
                x = pixel;
                PaintOppositeTickMarks(painter, ref info, x, ref attributes, info.nTick);
            }
            else
            {
                y = pixel;
                PaintTickMarks(painter, ref info, y, ref attributes, info.nTick);
            }

            if (attributes.dashLine)
                gx.Smooth = smooth;

            // On the back pass, setting Grid and After in axisPaintRet is the only effect beyond
            // the tick; the callout label is skipped.
            if (info.back)
            {
                info.axisPaintRet = info.axisPaintRet | (AxisPaint.Grid | AxisPaint.After);
                return;
            }

            double labelValue = value + info.labelOffset + info.dataOffset;
            string text = labelFormatter.Format(labelValue, GetActiveValueFormat());
            Size size = info.gx.MeasureString(text, Font).ToSize();

            // The box sits 6 pixels from the tick. On a primary horizontal axis at pixel 100 with
            // a 40x12 label, x becomes 106 and y moves up by 18, so the box lies above and to the
            // right of the tick.
            if (info.bHorz)
            {
                if (info.bAxis2)
                {
                    x -= size.Width + 6;
                    y += 6;
                }
                else
                {
                    x += 6;
                    y -= size.Height + 6;
                }
            }
            else
            {
                if (info.bAxis2)
                    x -= size.Width + 6;
                else
                    x += 6;
                y += 4;
            }

            // The rectangle is grown by 2 horizontally and 1 vertically for the fill and border,
            // then shrunk back so the text starts at the unpadded origin.
            Rectangle rect = new Rectangle(new Point(x, y), size);
            rect.Inflate(2, 1);
            info.gx.FillRectangle(SystemBrushes.Info, rect);
            info.gx.DrawRectangle(Pens.Black, rect);
            rect.Inflate(-2, -1);
            info.gx.DrawString(text, Font, Brushes.Black, rect.X, rect.Y, StringFormat.GenericDefault);
        }

        /// <summary>
        /// Draws one tick label, or a black rectangle in detection mode. It takes the label
        /// position along the axis, applies gaps, projects it in 3D, offsets alternate rows in
        /// two-level mode, picks the text, and blanks it if it would collide with the previous
        /// label in the same row. lastNear and lastFar persist across calls and track the last
        /// drawn position of each row.
        /// </summary>
        private void PaintLabel(MarkerPainter painter, ref AxisPaintInfo info, int x, int y, ref SectionAttributes attributes, double value, int index, int position, ref int lastNear, ref int lastFar, bool checkOverlap, double offset, double labelValue, bool checkUnclipped)
        {
            // When the label offset differs from the grid offset, only the coordinate along the
            // axis is recomputed. The other coordinate is kept from the caller.
            if (offset != info.gridOffset)
            {
                int pixel = ValueToPixel(value + offset);
                if (info.bHorz)
                    x = pixel;
                else
                    y = pixel;
            }

            x -= info.xGap;
            y += info.yGap;

            Point point;
            if (info.is3D)
            {
                Point3D point3D = new Point3D();
                point3D.x = x;
                point3D.y = y;
                point3D.z = info.zAxis;
                ScaleInfoBase scaleInfo = painter.m_scaleInfo;
                // Labels on the wall plane are pushed out from the wall by nWall in the scale's z
                // direction.
                if (info.zAxis == scaleInfo.m_zWall)
                    point3D.z = point3D.z + scaleInfo.m_zSig * info.nWall;
                point = painter.m_engine3D.Project(ref point3D);
            }
            else
            {
                point = new Point(x, y);
            }

            // In two-level mode, labels whose index parity matches labelOffset's parity go on the
            // second row, moved by one label height or width along iDir.
            bool alternate = info.useTwoLevels && (index & 1) == (info.labelOffset & 1);
            if (alternate)
            {
                if (info.bHorz)
                    point.Y += info.iDir * info.szLabel.Height;
                else
                    point.X -= info.iDir * info.szLabel.Width;
            }

            if (info.rightAligned && info.alignment == StringAlignment.Far)
                point.X += info.szLabel.Width;

            string text = string.Empty;
            // The label index is the number of label steps from paintMin. The +0.1 absorbs
            // rounding: with value 30, paintMin 0, dataOffset 0 and spacing 10, the quotient 3.0
            // becomes 3.1 and floors to 3.
            int labelIndex = (int)GeometryMath.FloorWithTolerance((value - info.paintMin + info.dataOffset) / labelSpacing + 0.1);
            bool checkSpacing;
            if (info.hasLabels)
            {
                // With explicit labels, an index equal to lastLabelIndex gives empty text, so the
                // same label is not repeated. Explicit labels are never checked for overlap.
                if (labelIndex != info.lastLabelIndex)
                    text = info.pLabel[labelIndex];
                checkSpacing = false;
            }
            else
            {
                text = labelFormatter.Format(labelValue, valueFormat);
                checkSpacing = checkOverlap || (!info.clipped && checkUnclipped);
            }

            if (checkSpacing)
            {
                // Distance is measured to the last label drawn in the same row. With positions 100
                // and 140 and a label 50 wide, 50 > 40, so the text is blanked and lastNear is
                // left unchanged, and the next label is compared with position 100.
                int distance = Math.Abs(position - (alternate ? lastFar : lastNear));
                Size size = info.gx.MeasureString(text, attributes.font).ToSize();
                if (labelAngle != 0)
                    RotateSize(info.bHorz, ref size, labelAngle);

                bool overlaps = info.bHorz ? size.Width > distance : size.Height > distance;
                if (overlaps)
                    text = string.Empty;
                else if (alternate)
                    lastFar = position;
                else
                    lastNear = position;
            }

            Rectangle rect = new Rectangle(info.rcLabel.Left + point.X, info.rcLabel.Top + point.Y, info.rcLabel.Width, info.rcLabel.Height);
            // In detection mode the label rectangle is filled solid black and no text or label
            // event is involved.
            if (painter.m_bDetecting)
            {
                info.gx.FillRectangle(Brushes.Black, rect);
                return;
            }

            // The painter may replace the text through its axis-label event before drawing.
            text = painter.GetAxisLabelFromEvent(this, text);
            if (!info.clipped)
            {
                attributes.drawText.DrawString(info.gx, attributes.font, text, point);
                return;
            }

            // When wrapping is allowed, the clip rectangle gets the adjusted axis size as its
            // height, so wrapped lines have room.
            if ((attributes.drawText.FormatFlags & StringFormatFlags.NoWrap) == 0)
                rect.Height = info.adjustedSize;
            attributes.drawText.DrawString(info.gx, attributes.font, text, ref rect);
        }

        /// <summary>
        /// Removes the axis strip from rectangles[nRectangleIndex], stores it in bounds and writes
        /// the rest back. Rectangle is a struct, so the final store is needed. The strip is capped
        /// at the rectangle's own size. For example, a horizontal primary axis with adjustedSize 20
        /// on (0,0,400,300) gives bounds (0,0,400,20) and leaves (0,20,400,280). Secondary
        /// horizontal axes take the bottom, primary vertical axes take the right and secondary
        /// vertical axes take the left.
        /// </summary>
        private void ReserveBounds(Rectangle[] rectangles, ref AxisPaintInfo info)
        {
            Rectangle rect = rectangles[info.nRectangleIndex];
            if (info.bHorz)
            {
                int height = Math.Min(info.adjustedSize, rect.Height);
                if (info.bAxis2)
                {
                    this.bounds = new Rectangle(rect.Left, rect.Bottom - height, rect.Width, height);
                }
                else
                {
                    this.bounds = new Rectangle(rect.Left, rect.Top, rect.Width, height);
                    rect.Y += height;
                }
                rect.Height -= height;
                // Bounds are then shortened at the low end by bottomPadding and at the high end by
                // endInset.
                this.bounds.X += this.bottomPadding;
                this.bounds.Width -= this.bottomPadding + this.endInset;
            }
            else
            {
                int width = Math.Min(info.adjustedSize, rect.Width);
                if (info.bAxis2)
                {
                    this.bounds = new Rectangle(rect.Left, rect.Top, width, rect.Height);
                    rect.X += width;
                }
                else
                {
                    this.bounds = new Rectangle(rect.Right - width, rect.Top, width, rect.Height);
                }
                rect.Width -= width;
                this.bounds.Y += this.endInset;
                this.bounds.Height -= this.bottomPadding + this.endInset;
            }

            rectangles[info.nRectangleIndex] = rect;
        }

        /// <summary>
        /// Returns the axis highlight state and dims both colours in place when it is Dimmed. Never
        /// means highlighting is off, and the colours are left untouched. Normal means the axis
        /// cannot be highlighted.
        /// </summary>
        private HighlightState ResolveHighlight(MarkerPainter painter, ref Color lineColor, ref Color textColor)
        {
            HighlightState state = HighlightState.Never;
            if (painter.m_modeHighlight == 0)
                return state;

            bool dimLine = false;
            bool dimText = false;
            AxisValue axisValue = new AxisValue(this);
            IHighlightResolver resolver = painter.m_highlightManager.Resolver;
            if (resolver.CanHighlight(HighlightType.Axis, axisValue) == Highlightable.No)
            {
                state = HighlightState.Normal;
            }
            else
            {
                axisValue.Axis = this;
                state = resolver.GetState(HighlightType.Axis, axisValue);
                if (state == HighlightState.Dimmed)
                    dimText = dimLine = true;
            }

            if (dimText)
                textColor = painter.DimmedColor(textColor);
            if (dimLine)
                lineColor = painter.DimmedColor(lineColor);
            return state;
        }

        /// <summary>
        /// Sets label alignment in info and returns the label angle in tenths of a degree, so
        /// labelAngle 45 gives 450. textStyles is None except for non-centred horizontal labels,
        /// which get SingleLine.
        /// </summary>
        private int ApplyLabelLayout(MarkerPainter painter, Rectangle[] rectangles, ref AxisPaintInfo info, out DrawTextStyles textStyles)
        {
            int angle = this.labelAngle * 10;
            bool centered = info.bHorz;

            // For rotated horizontal text, the screen direction from the projected centre of
            // rectangles[5] to the midpoint of its right edge is added to the angle. When AngleY
            // lies strictly between 90 and 270, the vector is taken the other way, which changes
            // the result by 180 degrees.
            if (painter.m_rotatedView && info.bHorz && (styles & AxisStyles.RotateText) != 0)
            {
                Point3D center = default(Point3D);
                int centerX = (rectangles[5].Right + rectangles[5].Left) / 2;
                int centerY = (rectangles[5].Bottom + rectangles[5].Top) / 2;
                center.x = centerX;
                center.y = centerY;
                center.z = 0;
                painter.m_engine3D.Transform(ref center);
                Point3D edge = default(Point3D);
                edge.x = rectangles[5].Right;
                edge.y = centerY;
                edge.z = 0;
                painter.m_engine3D.Transform(ref edge);

                if (painter.m_engine3D.AngleY >= 270 || painter.m_engine3D.AngleY <= 90)
                    angle += (int)(GeometryMath.RadiansToDegrees(Math.Atan2((double)center.y - (double)edge.y, (double)edge.x - (double)center.x)) * 10d);
                else
                    angle += (int)(GeometryMath.RadiansToDegrees(Math.Atan2((double)edge.y - (double)center.y, (double)center.x - (double)edge.x)) * 10d);
            }
            else if (painter.m_rotatedView)
            {
                centered = false;
                // In other rotated views, labels are not centred and two levels are kept only on
                // vertical axes.
                info.useTwoLevels = info.useTwoLevels && !info.bHorz;
            }

            StringAlignment nearAlignment = StringAlignment.Near;
            StringAlignment farAlignment = StringAlignment.Far;
            StringAlignment nearLineAlignment = StringAlignment.Near;
            StringAlignment farLineAlignment = StringAlignment.Far;
            StringAlignment sideLineAlignment = StringAlignment.Center;

            // Angled labels are centred across their line. Exactly vertical angles on a vertical
            // axis centre the text and put it on the side chosen by comparing bAxis2 with the
            // upper half. Angles above 180 on a horizontal axis swap near and far.
            if (this.labelAngle != 0 && !painter.m_bDetecting)
            {
                bool upperHalf = this.labelAngle <= 180;
                bool vertical = this.labelAngle == 90 || this.labelAngle == 270;
                centered = false;
                farLineAlignment = nearLineAlignment = StringAlignment.Center;
                if (vertical && !info.bHorz)
                {
                    farAlignment = nearAlignment = StringAlignment.Center;
                    sideLineAlignment = info.bAxis2 == upperHalf ? StringAlignment.Near : StringAlignment.Far;
                }
                else if (!upperHalf && info.bHorz)
                {
                    farAlignment = StringAlignment.Near;
                    nearAlignment = StringAlignment.Far;
                }
            }

            textStyles = DrawTextStyles.None;
            if (info.bHorz)
            {
                info.lineAlignment = info.bAxis2 ? farLineAlignment : nearLineAlignment;
                if (centered)
                {
                    info.alignment = StringAlignment.Center;
                    return angle;
                }

                // The near or far choice for non-centred horizontal labels depends on whether the
                // z and x 3D signs agree. It is inverted when the scale has no floor and inverted
                // again for the secondary axis.
                bool flip = painter.m_scaleInfo.m_zSig == painter.m_scaleInfo.m_x3DSig;
                if (!painter.m_scaleInfo.HasFloor)
                    flip = !flip;

                info.alignment = info.bAxis2 == flip ? farAlignment : nearAlignment;
                textStyles = textStyles | DrawTextStyles.SingleLine;
            }
            else
            {
                info.lineAlignment = sideLineAlignment;
                if (this.labelAngle == 0)
                    info.alignment = (styles & AxisStyles.LeftAligned) != 0 ? nearAlignment : farAlignment;
                else
                    info.alignment = info.bAxis2 ? nearAlignment : farAlignment;
            }

            return angle;
        }

        /// <summary>
        /// Draws the axis line one iDir step outside xyAxis, at depth zAxis. It spans the reserved
        /// rectangle minus bottomPadding and endInset, with one extra pixel kept clear at the
        /// endInset end. The pen is disposed after the single line.
        /// </summary>
        private void DrawAxisLine(MarkerPainter painter, Rectangle[] rectangles, ref AxisPaintInfo info)
        {
            using (Pen pen = painter.CreatePen(axisLine, ElementColor.AxisLine))
            {
                if (info.bHorz)
                {
                    painter.m_engine3D.DrawLine(painter.m_gx, pen, rectangles[info.nRectangleIndex].Left + this.bottomPadding, info.xyAxis - info.iDir, info.zAxis, rectangles[info.nRectangleIndex].Right - this.endInset - 1, info.xyAxis - info.iDir, info.zAxis);
                }
                else
                {
                    painter.m_engine3D.DrawLine(painter.m_gx, pen, info.xyAxis + info.iDir, rectangles[info.nRectangleIndex].Top + this.endInset + 1, info.zAxis, info.xyAxis + info.iDir, rectangles[info.nRectangleIndex].Bottom - this.bottomPadding, info.zAxis);
                }
            }
        }
    }
}
