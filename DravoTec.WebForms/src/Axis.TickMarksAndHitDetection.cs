/*
 * Paints an axis's tick marks, grid lines, custom grid lines, title and sections, and answers hit
 * tests by running the same paint path in detection mode. DetectHit calls Paint with every element
 * flag plus Before and reads the returned AxisPaint bits. Detected yields a snapped axis value,
 * stored as contextValue and read back through LastHitValue. After yields the title, and Before
 * yields the axis itself. The tick helpers fall through to 3D wall and floor drawing when Show3D
 * is set. The file also holds label swapping and clearing, section disposal, title docking and the
 * Min property, whose sentinel value switches the axis to automatic scaling.
 */
namespace DravoTec.WebForms
{
	using DravoTec.WebForms.Internal;
    using System;
    using System.ComponentModel;
	using System.Drawing;
	using System.Diagnostics;

	#region Axis
	public abstract partial class Axis : AxisSectionBase, 
        IPersistable, ILegendItemCollection, IUIObject, IScrollBarContainer, IRequiresAmbient, IRequiresIndex, IDisposable
    {
        #region Validator
        internal double ValidatedMin
        {
            get
            {
                return dataMin;
            }
        }
        internal double ValidatedMax
        {
            get
            {
                return dataMax;
            }
        }
        /// <summary>
        /// Holds the value worked out by the most recent DetectHit that hit the axis line; other
        /// results leave it unchanged.
        /// </summary>
        internal double LastHitValue
        {
            get
            {
                return contextValue;
            }
        }
        #endregion
        #region Drawing helpers
        /// <summary>
        /// Draws a horizontal tick at row position around info.xyAxis. With xyAxis=100, tickSize=4
        /// and iDir=1, Inside spans 101..105, Outside spans 97..100, and any other mark spans
        /// 97..105.
        /// </summary>
        private static void PaintTickMarks(MarkerPainter painter, ref AxisPaintInfo info, int position, ref SectionAttributes attributes, int tickSize)
        {
            // In 3D the flat tick is replaced entirely by wall lines, so tickMark is ignored
            // there.
            if (painter.IsFlag(AttributesFlags.Show3D))
            {
                PaintWallGridLine(painter, attributes.penGrid, position, attributes.showGrid, ref info, tickSize);
                return;
            }
            if (attributes.tickMark != TickMark.None)
            {
                int iTick1 = info.xyAxis + ((attributes.tickMark == TickMark.Inside) ? info.iDir : (-tickSize + info.iDir));
                int iTick2 = info.xyAxis + ((attributes.tickMark == TickMark.Outside) ? 0 : (tickSize + info.iDir));
                painter.m_gx.DrawLine(attributes.penGrid, iTick1, position, iTick2, position);
            }
            if (attributes.showGrid)
            {
                painter.DrawHorizontalWall(attributes.penGrid, position, true);
            }
        }
        /// <summary>
        /// Mirror of PaintTickMarks for the other orientation: offsets are subtracted from xyAxis
        /// and the tick is vertical at column position.
        /// </summary>
        private static void PaintOppositeTickMarks(MarkerPainter painter, ref AxisPaintInfo info, int position, ref SectionAttributes attributes, int tickSize)
        {
            if (painter.IsFlag(AttributesFlags.Show3D))
            {
                PaintFloorWallLines(painter, attributes.penGrid, position, attributes.showGrid, ref info, tickSize);
                return;
            }
            if (attributes.tickMark != TickMark.None)
            {
                int iTick1 = info.xyAxis - ((attributes.tickMark == TickMark.Inside) ? info.iDir : (-tickSize + info.iDir));
                int iTick2 = info.xyAxis - ((attributes.tickMark == TickMark.Outside) ? 0 : (tickSize + info.iDir));
                painter.m_gx.DrawLine(attributes.penGrid, position, iTick1, position, iTick2);
            }
            if (attributes.showGrid)
            {
                painter.DrawVerticalWall(attributes.penGrid, position, true);
            }
        }
        /// <summary>
        /// Draws the optional back-wall grid line, then a tick in 3D space. When nWall is nonzero
        /// it replaces size as the tick length.
        /// </summary>
        private static void PaintWallGridLine(MarkerPainter painter, Pen pen, int position, bool showGrid, ref AxisPaintInfo info, int size)
        {
            if (showGrid)
            {
                painter.DrawHorizontalWall(pen, position, info.back);
            }
            ScaleInfoBase scale = painter.m_scaleInfo;
            if (info.nWall != 0)
            {
                size = info.nWall;
            }
            // An axis lying at the wall depth draws its tick along z, one pixel left of the axis.
            // Otherwise the tick runs along x at the axis depth, in the direction given by
            // m_x3DSig.
            if (info.zAxis == scale.m_zWall && info.nWall != 0)
            {
                painter.m_engine3D.DrawLine(painter.m_gx, pen, info.xyAxis - 1, position, scale.m_zWall, info.xyAxis - 1, position, scale.m_zWall + scale.m_zSig * size);
                return;
            }
            painter.m_engine3D.DrawLine(painter.m_gx, pen, info.xyAxis, position, info.zAxis, info.xyAxis + scale.m_x3DSig * (size - 1), position, info.zAxis);
        }
        private static void PaintFloorWallLines(MarkerPainter painter, Pen pen, int position, bool showGrid, ref AxisPaintInfo info, int size)
        {
            ScaleInfoBase scale = painter.m_scaleInfo;
            if (info.nWall != 0)
            {
                size = info.nWall;
            }
            // Without a floor there is no tick at all; only the grid line is drawn, at wall depth
            // from chart bottom to one pixel above the top.
            if (!scale.HasFloor)
            {
                if (showGrid)
                {
                    painter.m_engine3D.DrawLine(painter.m_gx, pen, position, scale.m_rcChart.bottom, scale.m_zWall, position, scale.m_rcChart.top - 1, scale.m_zWall);
                }
                return;
            }
            if (showGrid)
            {
                painter.DrawVerticalWall(pen, position, info.back);
            }
            // Same choice as PaintWallGridLine: a z-direction tick at wall depth, offset one pixel
            // down, or a vertical tick of size-1 pixels.
            if (info.zAxis == scale.m_zWall && info.nWall != 0)
            {
                painter.m_engine3D.DrawLine(painter.m_gx, pen, position, info.xyAxis + 1, scale.m_zWall, position, info.xyAxis + 1, scale.m_zWall + scale.m_zSig * size);
                return;
            }
            painter.m_engine3D.DrawLine(painter.m_gx, pen, position, info.xyAxis, info.zAxis, position, info.xyAxis + size - 1, info.zAxis);
        }
        private void PaintCustomGrid(MarkerPainter painter, AxisPaint paint, ref AxisPaintInfo info)
        {
            // Custom grids are never painted during detection. DetectHit reaches them through the
            // customGridsOnly path instead.
            if ((paint & AxisPaint.CustomGrid) != 0 && customGridLines != null && !painter.m_bDetecting)
            {
                this.customGridLines.ApplyToItems(painter, this, (paint & AxisPaint.Before) == AxisPaint.Before);
                // Reporting CustomGrid|After tells the caller that the custom grid was applied in
                // this pass.
                info.axisPaintRet |= (AxisPaint.CustomGrid | AxisPaint.After);
            }
        }
        #endregion
        #region Drawing
        /// <summary>
        /// Because of the Conditional attribute, calls to this method are removed unless the SERVER
        /// symbol is defined.
        /// </summary>
        [Conditional("SERVER")]
        private void DrawBoundsPolygon(MarkerPainter painter, Rectangle[] rects, ref AxisPaintInfo info)
        {
            IGraphicsEx l_graphics3D = painter.m_gx;
            // A transparent fill is drawn only when the axis has no sections, with CurrentObject
            // set so the drawn area is tagged with this axis.
            if (this.sections == null || this.sections.Count == 0)
            {
                l_graphics3D.CurrentObject = this;
                if (painter.IsFlag(AttributesFlags.Show3D))
                {
                    Point3D[] ptDest = new Point3D[4];
                    ptDest[0] = new Point3D(bounds.X, bounds.Y, info.zAxis);
                    ptDest[1] = new Point3D(bounds.Right, bounds.Y, info.zAxis);
                    ptDest[2] = new Point3D(bounds.Right, bounds.Bottom, info.zAxis);
                    ptDest[3] = new Point3D(bounds.X, bounds.Bottom, info.zAxis);
                    painter.m_engine3D.Polygon3D(painter.m_gx, ptDest, 4, Brushes.Transparent, null);
                }
                else
                {
                    l_graphics3D.FillRectangle(Brushes.Transparent, this.bounds);
                }
                l_graphics3D.CurrentObject = null;
            }
            if (info.scrollBarVisible)
            {
                l_graphics3D.CurrentObject = this;
                // The scroll bar rectangle is taken from index 5 of rects.
                this.PaintScrollBar(painter, rects[5], ref info);
                l_graphics3D.CurrentObject = null;
            }
        }
        /// <summary>
        /// When detecting, the title area is filled black and tested with DetectCheck instead of
        /// drawn.
        /// </summary>
        private void PaintAxisBody(MarkerPainter painter, Rectangle rect, ref AxisPaintInfo info, HighlightState highlight)
        {
            if (this.title == null)
            {
                return;
            }
            Rectangle l_rcTitle = ComputeLabelBounds(painter, rect, ref info);
            if (!painter.m_bDetecting)
            {
                this.title.Draw(painter, null, ref l_rcTitle, false, highlight);
                return;
            }
            painter.m_gx.FillRectangle(Brushes.Black, l_rcTitle);
            if (painter.DetectCheck())
            {
                info.axisPaintRet |= AxisPaint.After;
                // With DetectArea, clearing Detected makes DetectHit return the title rather than
                // an axis value for this hit.
                if ((styles & AxisStyles.DetectArea) != 0)
                {
                    info.axisPaintRet &= ~AxisPaint.Detected;
                }
            }
        }
        internal void PaintSections(MarkerPainter painter)
        {
            // Sections are only painted; they take no part in detection, and the ignore state is
            // discarded.
            if (sections == null || painter.m_bDetecting)
            {
                return;
            }
            foreach (AxisSection l_section in sections)
            {
                HighlightState l_state;
                HighlightState l_ignoreState;
                l_section.GetHighlightStates(painter, out l_state, out l_ignoreState);
                l_section.PaintSection(painter, this, l_state);
            }
        }
        internal IUIObject DetectHit(MarkerPainter painter, int x, int y, Rectangle[] rects, ref RepaintFlags flags, bool customGridsOnly)
        {
            // Reset on every call; it becomes true only when the hit falls on the Before result.
            this.hasHit = false;
            if (customGridsOnly)
            {
                if (customGridLines == null)
                {
                    return null;
                }
                return customGridLines.HitTest(painter, this, false);
            }
            AxisSection l_section;
            // Runs the full paint in detection mode, and l_section receives the section hit, if
            // any.
            AxisPaint l_result = this.Paint(painter, rects, ref flags, AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before, out l_section);
            if ((l_result & AxisPaint.Detected) != 0)
            {
                // The pixel coordinate along the axis direction is converted to a data value.
                int l_pixel = IsHorizontal(painter.m_scaleInfo) ? x : y;
                double l_value = PixelToValue(l_pixel);
                if (this.IsPrimaryHorizontalFor(painter.m_scaleInfo.m_bUseXData))
                {
                    // For the primary horizontal axis in the mode selected by m_bUseXData, the
                    // value is shifted down by half a unit before snapping.
                    l_value -= 0.5;
                }
                // Snaps to the step grid starting at dataMin, truncating toward zero. With
                // dataMin=0, step=10 and value 29.7, this gives 20, which is kept only if it maps
                // back to the same pixel, so snapping happens only when steps are finer than a
                // pixel.
                double l_step = (baseOffset != 0d) ? baseOffset : labelAngle2;
                double l_snapped = (int)((l_value - dataMin) / l_step);
                l_snapped *= l_step;
                l_snapped += dataMin;
                if (ValueToPixel(l_snapped) == l_pixel)
                {
                    l_value = l_snapped;
                }
                this.contextValue = l_value;
                if (l_section == null)
                {
                    return this;
                }
                return l_section;
            }
            // Detected beats After (title), and After beats Before (axis hit); when no bit is set
            // there is no hit.
            if ((l_result & AxisPaint.After) != 0)
            {
                return this.title;
            }
            if ((l_result & AxisPaint.Before) != 0)
            {
                this.hasHit = true;
                return this;
            }
            return null;
        }
        #endregion
        #region Rectangles
        /// <summary>
        /// Returns the title rectangle inside rect, sized sizeTitle across the axis and inset by
        /// nSeparation from the outer edge.
        /// </summary>
        private static Rectangle ComputeLabelBounds(MarkerPainter painter, Rectangle rect, ref AxisPaintInfo info)
        {
            ScaleInfoBase scale = painter.m_scaleInfo;
            // Secondary axes are shifted right and up by the 3D depth displacement.
            if (info.bAxis2)
            {
                rect.Offset(scale.m_zDesp, -scale.m_zDesp);
            }
            if (info.bHorz)
            {
                if (info.bAxis2)
                {
                    rect.Y += info.nSeparation;
                }
                else
                {
                    // The primary horizontal title sits at the bottom: with Bottom=100,
                    // sizeTitle=20 and nSeparation=5, Y=76, covering rows 76..95.
                    rect.Y = rect.Bottom - info.sizeTitle - info.nSeparation + 1;
                }
                rect.Height = info.sizeTitle;
                return rect;
            }
            // For a vertical axis in 3D, the axis-edge endpoints at zAxis are projected to get the
            // on-screen X, Y and height. The X placement below then still applies.
            if (painter.IsFlag(AttributesFlags.Show3D))
            {
                int l_iWidth = rect.Width;
                rect.Width = info.sizeTitle;
                if (info.bAxis2)
                {
                    rect.X = info.xyAxis;
                    Point3D point10 = new Point3D(rect.X, rect.Y, info.zAxis);
                    Point3D point11 = new Point3D(rect.X, rect.Bottom, info.zAxis);
                    Point pt10 = painter.m_engine3D.Project(ref point10);
                    Point pt11 = painter.m_engine3D.Project(ref point11);
                    rect.X = pt10.X + l_iWidth - rect.Width;
                    rect.Y = pt10.Y;
                    rect.Height = pt11.Y - pt10.Y;
                }
                else
                {
                    rect.X = info.xyAxis - l_iWidth;
                    Point3D point10 = new Point3D(rect.X + l_iWidth, rect.Y, info.zAxis);
                    Point3D point11 = new Point3D(rect.X + l_iWidth, rect.Bottom, info.zAxis);
                    Point pt10 = painter.m_engine3D.Project(ref point10);
                    Point pt11 = painter.m_engine3D.Project(ref point11);
                    rect.X = pt10.X - l_iWidth;
                    rect.Y = pt10.Y;
                    rect.Height = pt11.Y - pt10.Y;
                }
            }
            if (info.bAxis2)
            {
                // For the secondary axis the title is right-aligned: final X is Right - sizeTitle
                // - nSeparation + 1.
                rect.X = rect.Right - info.sizeTitle - info.nSeparation + 1;
            }
            else
            {
                rect.X += info.nSeparation;
            }
            rect.Width = info.sizeTitle;
            return rect;
        }
        #endregion
        #region SetDock entry point
        private void ApplyTitleDock(ScaleInfoBase scale)
        {
            if (title == null)
            {
                return;
            }
            // Docked is cleared while Dock is reassigned and set again afterwards.
            title.Flags &= ~TitleFlags.Docked;
            if (IsFarSide(scale))
            {
                title.Dock = this.IsHorizontal(scale) ? DockArea.Top : DockArea.Right;
            }
            else
            {
                // The near side gets Bottom when horizontal, while a vertical axis uses Left on
                // this side.
                title.Dock = this.IsHorizontal(scale) ? DockArea.Bottom : DockArea.Left;
            }
            title.Flags |= TitleFlags.Docked;
        }
        #endregion
        #region Labels management
        /// <summary>
        /// Exchanges the axis's label collections with the caller's. Calling it twice with the same
        /// variables restores the original state.
        /// </summary>
        internal void SwapLabels(ref ILabelCollection currentLabels, ref ILabelCollection currentKeyLabels)
        {
            ILabelCollection label = currentLabels;
            ILabelCollection keylabel = currentKeyLabels;
            // The axis's own labels are read through the Labels and KeyLabels properties, not the
            // fields.
            currentLabels = Labels;
            currentKeyLabels = KeyLabels;
            this.labels = label;
            this.keyLabels = keylabel;
        }
        internal void ClearLabels()
        {
            if (this.labels != null)
            {
                this.labels.Clear();
                this.labels = null;
            }
            if (this.keyLabels != null)
            {
                this.keyLabels.Clear();
                this.keyLabels = null;
            }
            // The primary horizontal axis also requests a Level3 repaint, in addition to the label
            // repaint.
            RepaintFlags repaint = RepaintFlags.Labels;
            if (this.IsPrimaryHorizontal())
            {
                repaint |= RepaintFlags.Level3;
            }
			Repaint(repaint);
        }
		/// <summary>
		/// double.MaxValue and double.MinValue act as "not set" markers; NaN and infinities still
		/// count as valid here.
		/// </summary>
		static bool IsValidValue(double value)
        {
			return value != double.MaxValue && value != double.MinValue;
        }
        #endregion
        #region Clear
        internal void DisposeSections()
        {
            if (this.sections != null)
            {
                ((IDisposable)this.sections).Dispose();
                // Nulling the field makes later PaintSections and DrawBoundsPolygon calls treat
                // the axis as having no sections.
                this.sections = null;
            }
        }
        #endregion
        #region Attributes
        internal bool YAxis
        {
            get
            {
                return isVertical;
            }
        }
        #region Scala minima
        /// <summary>
        /// Sets or returns the minimum XValue to be displayed in an XYData Axis.s Scale.
        /// </summary>
        [RefreshProperties(RefreshProperties.All), NotifyParentProperty(true), EldevexDescription("Axis.Min"), TypeConverter(typeof(MinMaxConverter))]
        public double Min
        {
            get
            {
                return minValue;
            }
            // A real value fixes the minimum and turns AutoScale off. Either sentinel stores
            // double.MaxValue and turns AutoScale back on.
            set
            {
                if (IsValidValue(value))
                {
                    minValue = value;
                    styles &= ~AxisStyles.AutoScale;
                }
                else
                {
                    minValue = double.MaxValue;
                    styles |= AxisStyles.AutoScale;
                }
                // The extra content repaint happens only in design mode; a layout repaint is
                // requested on every set.
                if (Ambient != null && Ambient.DesignMode)
                {
                    Repaint(RepaintFlags.AxisContent);
                }
                this.RequestLayoutRepaint();
            }
        }
        #endregion
        #endregion
    }
	#endregion
}
