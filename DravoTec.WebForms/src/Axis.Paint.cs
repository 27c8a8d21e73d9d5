/*
 * Paints one chart axis and, when the painter is in detection mode, finds the axis section or
 * element under the detect point. Paint builds an AxisPaintInfo from the painter's scale and
 * graphics. It then either returns early on a detected section, or lays out the labels, resolves
 * the highlight colours and passes a SectionAttributes to PaintAxis and PaintAxisElement.
 * FindSectionAt serves the detection path. Outside detection, Paint also reserves the axis bounds,
 * merges its repaint flags into the caller's and may draw the title body. The custom grid is
 * painted on every path that passes the early returns.
 */
using System;
using System.Drawing;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
    public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IUIObject, IScrollBarContainer, IRequiresAmbient, IRequiresIndex, IDisposable
    {
        /// <summary>
        /// Walks the sections from the last index down, so where ranges overlap the higher-indexed
        /// section wins. Returns null when there are no sections or none match.
        /// </summary>
        private AxisSection FindSectionAt(MarkerPainter painter, int x, int y)
        {
            if (this.sections == null)
            {
                return null;
            }
            int num = this.sections.Count - 1;
            AxisSection axisSection;
            // In 3D each section is filled through the painter, and DetectCheck reports whether
            // that fill reached the detect point.
            if (painter.IsFlag(AttributesFlags.Show3D))
            {
                while (num >= 0)
                {
                    axisSection = this.sections[num];
                    painter.FillAxisRange(painter.m_brushFill, painter.m_attributesThis.color, axisSection.From, axisSection.To, this);
                    if (painter.DetectCheck())
                    {
                        return axisSection;
                    }
                    num--;
                }
                return null;
            }
            // A vertical axis maps the y coordinate and a horizontal one maps x. For example, the
            // point (120, 40) on a horizontal axis converts pixel 120 to an axis value.
            int pixel = y;
            if (this.IsHorizontal(painter.m_scaleInfo))
            {
                pixel = x;
            }
            double value = this.PixelToValue(pixel);
            AxisSection axisSection2;
            while (num >= 0)
            {
                axisSection2 = this.sections[num];
                // Both bounds are inclusive, so a value exactly on a shared boundary matches the
                // higher-indexed section first.
                if (value >= axisSection2.From && value <= axisSection2.To)
                {
                    return axisSection2;
                }
                num--;
            }
            return null;
        }

        /// <summary>
        /// Returns flags for what was painted or detected and outputs the section found, or null.
        /// repaint is read to decide whether this axis is first in its group, and it receives this
        /// axis's repaintFlags at the end.
        /// </summary>
        internal AxisPaint Paint(MarkerPainter painter, Rectangle[] rects, ref RepaintFlags repaint, AxisPaint paintMask, out AxisSection section)
        {
            section = null;
            // An invalid range or a labelAngle2 of zero paints nothing.
            if (!this.HasValidRange() || this.labelAngle2 == 0d)
            {
                return AxisPaint.None;
            }
            this.autoScale = false;
            ScaleInfoBase scaleInfo = painter.m_scaleInfo;
            IGraphicsEx gx = painter.m_gx;
            bool visible = painter.IsFlag(AttributesFlags.Show3D);
            AxisPaintInfo axisPaintInfo = this.BuildPaintInfo(scaleInfo, gx, visible, rects);
            if (!axisPaintInfo.scrollBarVisible && !this.hasHit)
            {
                this.embeddedScroll = null;
            }
            HighlightState highlightState = HighlightState.Normal;
            bool hitTested = false;
            if (painter.m_bDetecting)
            {
                // Sections are only searched for points inside the chart rectangle. A match clears
                // suppressHighlight and returns Detected before anything is drawn.
                if (this.sections != null && painter.m_rcChart.Contains(painter.m_xDetect, painter.m_yDetect) && (section = this.FindSectionAt(painter, painter.m_xDetect, painter.m_yDetect)) != null)
                {
                    section.suppressHighlight = false;
                    return AxisPaint.Detected;
                }
                // Element hit testing is skipped in a rotated view. Setting hitTested keeps the
                // grid and label block below from running.
                if (!painter.m_rotatedView && (this.styles & AxisStyles.DetectArea) != (AxisStyles)0u)
                {
                    axisPaintInfo.axisPaintRet = this.HitTest(painter, ref axisPaintInfo, ref section);
                    hitTested = true;
                }
            }
            if (!hitTested && (paintMask & (AxisPaint.Grid | AxisPaint.Labels)) != AxisPaint.None)
            {
                if (axisPaintInfo.bHorz)
                {
                    // bFirstInGroup is true when the relevant repaint bit is still clear.
                    // Horizontal axes use bit 2 when bAxis2 is set and bit 8 otherwise; vertical
                    // axes use 4 and 1. For example, with repaint = 2 and bAxis2 set, 2 & 2 is
                    // non-zero, so the axis is not first and its line is drawn if no scroll bar
                    // shows.
                    axisPaintInfo.bFirstInGroup = (((int)repaint & 2) == 0 && axisPaintInfo.bAxis2 || ((int)repaint & 8) == 0 && !axisPaintInfo.bAxis2);
                }
                else
                {
                    axisPaintInfo.bFirstInGroup = (((int)repaint & 4) == 0 && axisPaintInfo.bAxis2 || ((int)repaint & 1) == 0 && !axisPaintInfo.bAxis2);
                }
                if (!axisPaintInfo.scrollBarVisible && !axisPaintInfo.bFirstInGroup)
                {
                    this.DrawAxisLine(painter, rects, ref axisPaintInfo);
                }
                // Monochrome forces black text. color2 may be altered by ResolveHighlight for
                // PaintAxis, and the unaltered colour is restored before PaintAxisElement.
                Color color = painter.IsStyle(ChartStyles.Monochrome) ? Color.Black : TextColor;
                Color color2 = color;
                Color color3 = this.Grids.InterlacedColor;
                highlightState = this.ResolveHighlight(painter, ref color2, ref color3);
                axisPaintInfo.highlightGridState = highlightState;
                // Only the grid treats Highlighted as Normal. The original highlightState still
                // reaches PaintAxisBody.
                if (axisPaintInfo.highlightGridState == HighlightState.Highlighted)
                {
                    axisPaintInfo.highlightGridState = HighlightState.Normal;
                }
                DrawTextStyles drawTextStyles;
                int num = this.ApplyLabelLayout(painter, rects, ref axisPaintInfo, out drawTextStyles);
                Size szLabel = this.MeasureAxisSize(this.labelAngle2, axisPaintInfo.clipped, axisPaintInfo.bHorz, axisPaintInfo.useTwoLevels, axisPaintInfo.szLabel);
                axisPaintInfo.rcLabel = GetAlignedRectangle(axisPaintInfo.alignment, axisPaintInfo.lineAlignment, szLabel);
                // Text stays single-line when the SingleLine style is set, when there are no
                // labels, or when labels use two levels. Clipped single-level labels word-break
                // instead.
                if ((this.styles & AxisStyles.SingleLine) == (AxisStyles)0u && axisPaintInfo.hasLabels)
                {
                    if (axisPaintInfo.useTwoLevels)
                    {
                        drawTextStyles |= DrawTextStyles.SingleLine;
                    }
                    else if (axisPaintInfo.clipped)
                    {
                        drawTextStyles |= DrawTextStyles.WordBreak;
                    }
                }
                else
                {
                    drawTextStyles |= DrawTextStyles.SingleLine;
                }
                if (!axisPaintInfo.clipped)
                {
                    drawTextStyles |= DrawTextStyles.NoClipping;
                }
                if (axisPaintInfo.hasLabels && (this.styles & AxisStyles.FixRightAligned) != (AxisStyles)0u)
                {
                    drawTextStyles |= DrawTextStyles.RightAlignBug;
                }
                // On the back pass, GridFront adds Grid | After to the result, asking the caller
                // for a second grid pass in front.
                axisPaintInfo.back = ((paintMask & AxisPaint.Before) != (AxisPaint)0);
                if (axisPaintInfo.back && (this.styles & AxisStyles.GridFront) != (AxisStyles)0u)
                {
                    axisPaintInfo.axisPaintRet |= (AxisPaint.Grid | AxisPaint.After);
                }
                double xAct;
                double yAct;
                this.GetRange(out xAct, out yAct, true);
                SectionAttributes uaPaint = default(SectionAttributes);
                uaPaint.drawText = new DrawText(color2, axisPaintInfo.alignment, axisPaintInfo.lineAlignment, drawTextStyles, num);
                uaPaint.drawText.Trimming = this.trimming;
                uaPaint.font = this.ambientFont.Get(base.Ambient);
                uaPaint.colorInterlaced = color3;
                uaPaint.interlaced = this.Grids.Interlaced;
                this.PaintAxis((PaintMarkBase)painter, rects, repaint, paintMask, ref uaPaint, ref axisPaintInfo, xAct, yAct);
                // The section comes from whatever PaintAxis stored in the paint info.
                section = axisPaintInfo.axisSection;
                uaPaint.drawText.Color = color;
                this.PaintAxisElement(painter, ref axisPaintInfo, ref uaPaint, axisPaintInfo.xAct, axisPaintInfo.yAct);
                // The DrawText is disposed only after both painting calls have used it.
                uaPaint.drawText.Dispose();
            }
            // In detection, only a Detected result returns here. Otherwise the method falls
            // through to the custom grid like a normal paint.
            if (painter.m_bDetecting)
            {
                if ((axisPaintInfo.axisPaintRet & AxisPaint.Detected) != (AxisPaint)0)
                {
                    return axisPaintInfo.axisPaintRet;
                }
            }
            else
            {
                this.ReserveBounds(rects, ref axisPaintInfo);
                // The caller's repaint gains this axis's flags, which are the bits the
                // bFirstInGroup test reads.
                repaint = (RepaintFlags)((int)repaint | (int)this.repaintFlags);
                this.DrawBoundsPolygon(painter, rects, ref axisPaintInfo);
                if ((paintMask & AxisPaint.Title) != (AxisPaint)0)
                {
                    this.PaintAxisBody(painter, this.bounds, ref axisPaintInfo, highlightState);
                }
            }
            // The current object is cleared before the custom grid is painted.
            gx.CurrentObject = null;
            this.PaintCustomGrid(painter, paintMask, ref axisPaintInfo);
            return axisPaintInfo.axisPaintRet;
        }
    }
}
