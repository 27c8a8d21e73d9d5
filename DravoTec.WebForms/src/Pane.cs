/*
 * Represents one stacked band of a chart's plot area, with its own Y-axis collection, optional
 * title, back color and background adornment. The owning ambient first assigns an index and
 * ambient, then calls MeasureSize to cache the title strip size, then LayoutOffsets to place the
 * band. After that it calls the paint, resolve and hit-test methods, all of which read the cached
 * offsets and title size. A hidden pane reports empty bounds and skips painting. Property setters
 * ask the ambient to repaint with flags matching what they affect.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;
using DravoTec.WebForms.Adornments;

namespace DravoTec.WebForms
{
    [TypeConverter(typeof(InstanceDescriptorConverter))]
    public class Pane : MarshalByRefObject, IRequiresAmbient, IRequiresIndex, IPersistable, IUIObject, IDisposable
    {
        /// <summary>
        /// Gap used below the plot when there is no title and no explicit separation, except in
        /// compact layouts, which use 0.
        /// </summary>
        private const int DefaultSeparation = 15;
        /// <summary>
        /// Gap added after a measured title when Separation is left at -1.
        /// </summary>
        private const int TitleSeparation = 4;

        private IAmbient ambient;
        private AmbientColor backColor;
        private Title title;
        private int offsetFromMin;
        private int offsetFromMax;
        private double proportion;
        /// <summary>
        /// -1 means automatic: MeasureSize then picks TitleSeparation or DefaultSeparation.
        /// </summary>
        private int separation;
        /// <summary>
        /// Cached result of MeasureSize, read by GetTitleBounds and LayoutOffsets. It stays -1
        /// until the first measurement.
        /// </summary>
        private int titleSize;
        private AxisYCollection axes;
        private IAdornment insideBackground;
        private int index;
        private bool visible;

        public Pane() : this(null)
        {
        }

        public Pane(int index) : this(null)
        {
            // The chained constructor runs first and sets index to -1, so this assignment replaces
            // that value.
            this.index = index;
        }

        internal Pane(IAmbient ambient)
        {
            this.ambient = ambient;
            // -1 marks a pane not yet placed in a collection; SetIndex later supplies the real
            // position.
            index = -1;
            separation = -1;
            proportion = 1d;
            titleSize = -1;
            // The axis collection gets this pane as its owner, so axes created here belong to this
            // pane.
            axes = new AxisYCollection(ambient, this);
            backColor = new AmbientColor(ElementColor.PlotArea);
            visible = true;
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            this.ambient = ambient;
            AmbientUtils.SetAmbient(axes, ambient);
            // Title may still be null here because it is created lazily by the Title getter; the
            // null check follows only for the alignment reset.
            AmbientUtils.SetAmbient(title, ambient);
            if (title != null)
                title.AlignmentDefault = StringAlignment.Near;
        }

        void IRequiresIndex.SetIndex(int index)
        {
            this.index = index;
        }

        void IPersistable.Serialize(bool loading, IPersistBase persist)
        {
            FileContents contents = (FileContents)persist.FileContents;
            // Stored values are compared against the defaults given here, for example Proportion 1
            // and Separation -1.
            persist.Serialize("Index", ref index, 0);
            persist.Serialize("Proportion", ref proportion, 1d);
            persist.Serialize("Separation", ref separation, -1);
            // Colors and the background adornment round-trip only when the file contents include
            // ColorsAndStyles. Otherwise the current values are left as they are.
            if ((contents & FileContents.ColorsAndStyles) != 0)
            {
                backColor.Serialize("BackColor", persist);
                insideBackground = (IAdornment)persist.Serialize("InsideBackground", insideBackground, null, ObjFlags.Polymorphic);
            }
            // The returned object replaces the field, so code holding the old collection reference
            // may not see loaded axes.
            axes = (AxisYCollection)persist.Serialize("Axes", axes, "AxisYCollection", ObjFlags.Collection | ObjFlags.KeepInstance);
            // Titles round-trip only when the Titles flag is set. A pane without a title is passed
            // through as null.
            if ((contents & FileContents.Titles) != 0)
                title = (Title)persist.Serialize("Title", title, "Title", ObjFlags.None);
            persist.Serialize("Visible", ref visible, true);
        }

        void IDisposable.Dispose()
        {
            ((IDisposable)axes).Dispose();
            // Title is created on demand, so it is disposed only if it exists. The axis collection
            // is always created in the constructor.
            if (title != null)
                ((IDisposable)title).Dispose();
        }

        private void Repaint()
        {
            if (ambient != null)
                ambient.Repaint(RepaintFlags.Redraw);
        }

        private void Repaint(RepaintFlags flags)
        {
            if (ambient != null)
                ambient.Repaint(flags);
        }

        /// <summary>
        /// The result depends on title height and Separation. Examples: title height 20 with
        /// separation -1 gives 20+4=24; with separation 6 it gives 26; no title with separation 3
        /// gives 3; no title with separation -1 gives 15, or 0 when compact.
        /// </summary>
        internal int MeasureSize(IGraphicsEx g, bool compact)
        {
            int size = 0;
            if (title != null)
                size = title.MeasureHeight(g);

            // A title that measures 0 high is treated the same as no title.
            if (size > 0)
                size += separation >= 0 ? separation : TitleSeparation;
            else if (separation >= 0)
                size += separation;
            else
                size += compact ? 0 : DefaultSeparation;

            titleSize = size;
            return titleSize;
        }

        internal void PaintAxes(ScaleInfoBase scaleInfo, IGraphicsEx g, RepaintFlags flags, ref Rectangle rect)
        {
            if (!visible)
                return;
            // Rect is passed by reference so the axes can shrink it for their labels. A hidden
            // pane leaves it untouched.
            axes.Arrange(scaleInfo, g, flags, ref rect);
        }

        internal void PaintAllAxes(ScaleInfoBase scaleInfo, IGraphicsEx g, int start, int end)
        {
            if (!visible)
                return;
            foreach (Axis axis in axes)
                axis.DrawAxis(scaleInfo, g, start, end, offsetFromMin, offsetFromMax);
        }

        internal AxisPaint ResolveAxisPaint(MarkerPainter painter, Rectangle[] rects, AxisPaint paint)
        {
            // Returning None tells the caller that nothing of this pane still needs painting.
            if (!visible)
                return AxisPaint.None;
            // The title is drawn only in the pass that carries the Before flag, so it is not drawn
            // twice when the caller paints in several passes.
            if ((paint & AxisPaint.Before) != 0)
                PaintTitle(painter);
            paint = axes.Paint(painter, rects, paint);
            return paint;
        }

        internal void PaintContent(MarkerPainter painter, IAdornment background, bool paintAxes)
        {
            if (!visible)
                return;
            if (painter.IsFlag(AttributesFlags.Show3D))
                Paint3DWalls(painter);
            else
                PaintFlatFrame(painter, background);
            if (paintAxes)
                ((AxisCollection)axes).Draw(painter);
        }

        private void PaintFlatFrame(PaintMarkBase mark, IAdornment background)
        {
            // Monochrome rendering never fills with color; it can still fill with a background
            // adornment.
            Color fillColor = mark.IsStyle(ChartStyles.Monochrome) ? Color.Transparent : BackColor;
            // The pane's own adornment takes precedence over the one supplied by the caller.
            if (Background != null)
                background = insideBackground;

            bool fill = fillColor != Color.Transparent || background != null;
            Rectangle rect = GetInnerBounds(mark.m_scaleInfo);
            // Filling also requires the painter's Background bar flag. CurrentObject is set around
            // the fill so the graphics layer attributes it to this pane, then cleared.
            if (fill && (mark.m_wPaintBar & PaintBar.Background) != 0)
            {
                mark.m_gx.CurrentObject = this;
                DrawingHelper.PaintAdornment(mark.m_gx, ref rect, background, fillColor);
                mark.m_gx.CurrentObject = null;
            }

            switch (mark.m_axesStyle)
            {
                case AxesStyle.None:
                    return;
                // In color mode Frame3D draws one sunken edge and returns. In monochrome mode it
                // breaks out and gets plain lines like FlatFrame.
                case AxesStyle.Frame3D:
                    if (!mark.IsStyle(ChartStyles.Monochrome))
                    {
                        // The rectangle grows by one pixel so the edge covers the right and bottom
                        // lines of the fill.
                        rect.Width += 1;
                        rect.Height += 1;
                        Color frameColor = BackColor;
                        // A fully transparent back color would give an invisible edge, so the
                        // ambient background color is used instead.
                        if (frameColor.A == 0)
                            frameColor = ((IAmbientDisplay)Ambient).GetElementColor(ElementColor.Background);
                        SimpleBorderCore.DrawEdge(mark.m_gx, ref rect, BorderCoreType.SunkenOuter | BorderCoreType.Flat, BorderCoreFlag.Rect, frameColor, false);
                        return;
                    }
                    break;
                case AxesStyle.Math:
                case AxesStyle.FlatFrame:
                    break;
                // Any unrecognized style draws no frame lines.
                default:
                    return;
            }

            bool left = true;
            bool right = true;
            bool top = true;
            bool bottom = true;
            // Math style draws only the sides whose margins the scale uses. FlatFrame draws all
            // four.
            if (mark.m_axesStyle == AxesStyle.Math)
            {
                UsedMargins leftMargin, rightMargin, bottomMargin, topMargin;
                // In a horizontal chart the axes are swapped, so the left side maps to the Bottom
                // margin, the top side to the Right margin, and so on.
                if (mark.m_scaleInfo.m_bHorizontal)
                {
                    leftMargin = UsedMargins.Bottom;
                    rightMargin = UsedMargins.Top;
                    bottomMargin = UsedMargins.Left;
                    topMargin = UsedMargins.Right;
                }
                else
                {
                    leftMargin = UsedMargins.Left;
                    rightMargin = UsedMargins.Right;
                    bottomMargin = UsedMargins.Bottom;
                    topMargin = UsedMargins.Top;
                }
                left = (mark.m_scaleInfo.m_usedMargins & leftMargin) != 0;
                right = (mark.m_scaleInfo.m_usedMargins & rightMargin) != 0;
                bottom = (mark.m_scaleInfo.m_usedMargins & bottomMargin) != 0;
                top = (mark.m_scaleInfo.m_usedMargins & topMargin) != 0;
            }

            // Monochrome forces black lines. Otherwise Color.Empty is passed to CreatePen.
            Color lineColor = mark.IsStyle(ChartStyles.Monochrome) ? Color.Black : Color.Empty;

            // Vertical frame edges are drawn with the Y axis line style, and horizontal edges with
            // the X axis style.
            Axis axis = mark.m_axisY;
            using (Pen pen = axis.Line.CreatePen(lineColor))
            {
                if (left)
                {
                    // An inverted axis swaps the line's start and end points; the covered pixels
                    // are the same.
                    if ((axis.Style & AxisStyles.Inverted) == 0)
                        mark.m_gx.DrawLine(pen, rect.Left, rect.Bottom, rect.Left, rect.Top);
                    else
                        mark.m_gx.DrawLine(pen, rect.Left, rect.Top, rect.Left, rect.Bottom);
                }
                if (right)
                {
                    if ((axis.Style & AxisStyles.Inverted) == 0)
                        mark.m_gx.DrawLine(pen, rect.Right, rect.Bottom, rect.Right, rect.Top);
                    else
                        mark.m_gx.DrawLine(pen, rect.Right, rect.Top, rect.Right, rect.Bottom);
                }
            }

            axis = mark.m_axisX;
            using (Pen pen = axis.Line.CreatePen(lineColor))
            {
                if (top)
                {
                    if ((axis.Style & AxisStyles.Inverted) == 0)
                        mark.m_gx.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Top);
                    else
                        mark.m_gx.DrawLine(pen, rect.Right, rect.Top, rect.Left, rect.Top);
                }
                if (bottom)
                {
                    if ((axis.Style & AxisStyles.Inverted) == 0)
                        mark.m_gx.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                    else
                        mark.m_gx.DrawLine(pen, rect.Right, rect.Bottom, rect.Left, rect.Bottom);
                }
            }
        }

        private void Paint3DWalls(PaintMarkBase mark)
        {
            // Walls are built as 3D cuboids through the painter's engine. Math style draws only
            // three edge lines instead.
            ScaleInfoBase scaleInfo = mark.m_scaleInfo;
            bool hasFloor = scaleInfo.HasFloor;
            Color wallColor = mark.IsStyle(ChartStyles.Monochrome) ? Color.Transparent : BackColor;
            // Wall thickness is stored in logical units and is converted to physical pixels here.
            int wallWidth = mark.m_scaleInfo.LogicalToPhysical(scaleInfo.m_wallWidth);
            Rectangle rect = GetInnerBounds(scaleInfo);
            mark.m_gx.CurrentObject = null;

            switch (mark.m_axesStyle)
            {
                case AxesStyle.None:
                    return;
                case AxesStyle.Frame3D:
                case AxesStyle.FlatFrame:
                    break;
                case AxesStyle.Math:
                    {
                        Color lineColor = mark.IsStyle(ChartStyles.Monochrome) ? Color.Black : Color.Empty;
                        // Math style in 3D draws a vertical line at the wall position, a line
                        // along the bottom, and a depth line from z 0 to m_zMax, then returns
                        // without drawing walls.
                        using (Pen pen = mark.m_axisX.Line.CreatePen(lineColor))
                        {
                            mark.m_engine3D.DrawLine(mark.m_gx, pen, scaleInfo.m_xWall, rect.Y - 1, 0, scaleInfo.m_xWall, rect.Bottom, 0);
                        }
                        using (Pen pen = mark.m_axisY.Line.CreatePen(lineColor))
                        {
                            mark.m_engine3D.DrawLine(mark.m_gx, pen, rect.Left, rect.Bottom, 0, rect.Right + 1, rect.Bottom, 0);
                            mark.m_engine3D.DrawLine(mark.m_gx, pen, scaleInfo.m_xWall, rect.Bottom, 0, scaleInfo.m_xWall, rect.Bottom, scaleInfo.m_zMax);
                        }
                        return;
                    }
                default:
                    return;
            }

            // A transparent color falls back to the ambient background color, except in monochrome
            // mode, where the walls stay transparent.
            if (!mark.IsStyle(ChartStyles.Monochrome) && wallColor.A == 0)
                wallColor = ((IAmbientDisplay)Ambient).GetElementColor(ElementColor.Background);

            bool ownsPen;
            Pen wallPen = mark.CreateBorderPen(wallColor, BorderEffect.Opposite, out ownsPen);
            Brush wallBrush = new SolidBrush(wallColor);
            mark.m_engine3D.SelectColor(mark.m_gx, wallBrush, wallColor, BorderEffect.None);

            // Scrolling counts only when both ScrollBars and AllowScroll are set.
            bool scrollable = scaleInfo.IsStyle(ChartStyles.ScrollBars) ? scaleInfo.IsStyle(ChartStyles.AllowScroll) : false;
            // An auto-scrolling axis gets a wall at least 10 pixels thick, so a 4-pixel wall
            // becomes 10. This also applies to the floor below.
            int sideWallWidth = scrollable && mark.m_axisY.AutoScroll ? Math.Max(wallWidth, 10) : wallWidth;
            int floorHeight = scrollable && mark.m_axisX.AutoScroll ? Math.Max(wallWidth, 10) : wallWidth;

            mark.m_gx.CurrentObject = this;
            Point3D from = default(Point3D);
            Point3D to = default(Point3D);
            from.x = scaleInfo.m_xWall;
            // The side wall starts at m_xWall and grows sideways in the direction of m_x3DSig.
            to.x = scaleInfo.m_xWall + sideWallWidth * scaleInfo.m_x3DSig;
            from.y = rect.Y;
            // The side wall extends down past the plot by the floor height so it meets the floor
            // when one is drawn.
            to.y = rect.Bottom + (hasFloor ? floorHeight : 0);
            // Depth is padded by wallWidth on the side that m_zSig points away from, so the side
            // wall also covers the back wall's thickness.
            from.z = scaleInfo.m_zSig > 0 ? 0 : -wallWidth;
            to.z = scaleInfo.m_zSig > 0 ? scaleInfo.m_zMax + wallWidth : scaleInfo.m_zMax;
            mark.m_engine3D.Cuboid(mark.m_gx, from, to, wallBrush, wallPen, null, Face.All, Flag3D.None);

            // The back wall reuses the side wall's y range, including any floor extension, and
            // sits at m_zWall with thickness taken along m_zSig.
            from.x = rect.Left;
            to.x = rect.Right;
            from.z = scaleInfo.m_zWall;
            to.z = scaleInfo.m_zWall + wallWidth * scaleInfo.m_zSig;
            mark.m_engine3D.Cuboid(mark.m_gx, from, to, wallBrush, wallPen, null, Face.All, Flag3D.None);

            if (hasFloor)
            {
                // The floor lies below the plot bottom and spans the full depth from 0 to m_zMax.
                from.x = rect.Left;
                to.x = rect.Right;
                from.y = rect.Bottom;
                to.y = rect.Bottom + floorHeight;
                from.z = 0;
                to.z = scaleInfo.m_zMax;
                mark.m_engine3D.Cuboid(mark.m_gx, from, to, wallBrush, wallPen, null, Face.All, Flag3D.None);
            }

            // The brush is always created here and is disposed. The pen is disposed only when
            // CreateBorderPen reports that the caller owns it.
            wallBrush.Dispose();
            if (ownsPen)
                wallPen.Dispose();
            mark.m_gx.CurrentObject = null;
        }

        private void PaintTitle(MarkerPainter painter)
        {
            ScaleInfoBase scaleInfo = painter.m_scaleInfo;
            if (!ShowsTitle(painter))
                return;
            Rectangle rect = GetTitleBounds(scaleInfo);
            HighlightState state = HighlightState.Never;
            // Highlight state is looked up only when highlighting is active. Otherwise the title
            // is drawn as never highlighted.
            if (painter.m_modeHighlight != 0)
                state = painter.m_highlightManager.Resolver.GetState(HighlightType.Pane, this);
            title.Draw(painter, null, ref rect, true, state);
        }

        private bool ShowsTitle(PaintMarkBase mark)
        {
            // Titles are suppressed in rotated views even when one exists.
            return title != null && !mark.m_rotatedView;
        }

        internal IUIObject HitTest(MarkerPainter painter, Rectangle[] rects, int x, int y, bool ignorePane)
        {
            // Axes win over the pane, and the pane wins over its title. A hidden pane has empty
            // inner bounds, so only its axes can be hit.
            IUIObject hit = axes.HitTest(painter, rects, x, y, ignorePane);
            if (hit != null)
                return hit;
            if (!ignorePane && GetInnerBounds(painter.m_scaleInfo).Contains(x, y))
                return this;
            if (visible && ShowsTitle(painter) && GetTitleBounds(painter.m_scaleInfo).Contains(x, y))
                return title;
            return null;
        }

        internal Rectangle GetInnerBounds(ScaleInfoBase scaleInfo)
        {
            // Hidden panes report Rectangle.Empty, which makes them untargetable in HitTest and
            // zero-sized in BoundingRectangle.
            if (!visible)
                return Rectangle.Empty;
            Rectangle rect = (Rectangle)scaleInfo.m_rcChart;
            if (scaleInfo.m_bHorizontal)
            {
                rect.X += offsetFromMin;
                rect.Width -= offsetFromMin + offsetFromMax;
            }
            else
            {
                // Screen Y grows downward, so a vertical pane's top is moved by offsetFromMax. For
                // example, with a chart at Y 0 and height 400, and offsets Min 200 and Max 0, the
                // result is Y 0 and height 200.
                rect.Y += offsetFromMax;
                rect.Height -= offsetFromMin + offsetFromMax;
            }
            return rect;
        }

        private Rectangle GetTitleBounds(ScaleInfoBase scaleInfo)
        {
            Rectangle rect = (Rectangle)scaleInfo.m_rcChart;
            // The title rectangle is shifted up and right by the 3D depth displacement, so it
            // lines up with the front of the walls.
            rect.Y -= scaleInfo.m_zDesp;
            rect.X += scaleInfo.m_zDesp;
            // This uses the size cached by MeasureSize, so MeasureSize must run before the title
            // bounds mean anything.
            int size = titleSize;
            if (scaleInfo.m_bHorizontal)
            {
                // In horizontal layout the title is a vertical strip of width size, placed at the
                // pane's max edge.
                rect.X = rect.Right - offsetFromMax - 1;
                rect.Width = size;
            }
            else
            {
                // In vertical layout the title is a strip of height size, placed just above the
                // pane's inner top.
                rect.Y += offsetFromMax - size + 1;
                rect.Height = size;
            }
            return rect;
        }

        internal void UpdateTitleDock(ScaleInfoBase scaleInfo)
        {
            if (title != null)
                title.Dock = scaleInfo.m_bHorizontal ? DockArea.Left : DockArea.Top;
        }

        /// <summary>
        /// Start and end are the caller's running margins and are updated in place by this pane's
        /// title size. Total is the divisor of both offsets and must be non-zero. Example with
        /// titleSize 0, length 400, position 1, proportion 1, total 2, start 0 and end 0:
        /// offsetFromMin = 0·200+0 = 0 and offsetFromMax = 1·200+0 = 200. The int casts truncate
        /// toward zero.
        /// </summary>
        internal void LayoutOffsets(int length, double position, double total, ref int start, ref int end)
        {
            start = start + titleSize;
            end = end - titleSize;
            offsetFromMin = (int)((position - proportion) * length / total + end);
            offsetFromMax = (int)((total - position) * length / total + start);
        }

        internal int OffsetFromMin
        {
            get { return offsetFromMin; }
        }

        internal int OffsetFromMax
        {
            get { return offsetFromMax; }
        }

        internal void ResetOffsets()
        {
            offsetFromMin = offsetFromMax = 0;
        }

        internal int Index
        {
            get { return index; }
        }

        internal IAmbient Ambient
        {
            get { return ambient; }
        }

        HitType IHitTestElement.HitType
        {
            get { return HitType.Pane; }
        }

        object IHitTestElement.ContextData
        {
            get { return null; }
        }

        int IUIObject.GetCommandMenu()
        {
            ICommand command = ambient.GetCommand(CommandId.EditTitle);
            // Editing the title is enabled only when title changes are allowed and there is either
            // no title yet or a plain-text one. Ambient must be set before this is called.
            command.Enabled = ambient.ScaleInfo.IsChangeAllowed(AllowChanges.Titles) && (title == null || !title.RichText);
            return 34;
        }

        void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled)
        {
            CommandId id = (CommandId)e.nID;
            // Commands other than Color are passed on by setting bContinue.
            if (id != CommandId.Color)
            {
                e.bContinue = true;
                return;
            }

            Color current = BackColor;
            Color paletteColor = ambient.GetPaletteColor(e.nID2);
            // A fully transparent pane color means the pane shows through to the chart, so the
            // chart's back color is changed instead.
            if (current.A == 0)
            {
                ((Chart)ambient).BackColor = paletteColor;
                return;
            }

            // A color inherited from the ambient is changed at its source, the chart's plot-area
            // color, keeping that color's alpha.
            if (backColor.IsFromAmbient)
            {
                Chart chart = (Chart)ambient;
                Color plotAreaColor = chart.PlotAreaColor;
                chart.PlotAreaColor = DrawingHelper.ColorWithAlpha(plotAreaColor.A, ambient.GetPaletteColor(e.nID2));
                return;
            }

            // A pane-specific color keeps its own alpha. For example, an alpha of 128 with a red
            // palette entry gives red at alpha 128.
            Color own = backColor.Get(null);
            BackColor = DrawingHelper.ColorWithAlpha(own.A, paletteColor);
        }

        string IUIObject.GetString(UIString which)
        {
            switch (which)
            {
                case UIString.Caption:
                    if (title != null)
                        return title.Text;
                    return string.Empty;
                case UIString.Key:
                    // For index 2 the key is "B,2". The invariant culture keeps the number format
                    // the same in every locale.
                    return string.Format(CultureInfo.InvariantCulture, "{0},{1}", 'B', index);
                default:
                    return string.Empty;
            }
        }

        object IUIObject.GetValue(UIValue which)
        {
            if (which == UIValue.BackColor)
                return BackColor;
            return null;
        }

        bool IUIObject.MouseTrack(int x, int y)
        {
            return false;
        }

        public override string ToString()
        {
            // Shows a one-based number, so index 0 gives "Pane #1" and an unassigned index of -1
            // gives "Pane #0".
            return "Pane #" + (index + 1).ToString(CultureInfo.InvariantCulture);
        }

        [EldevexDescription("Pane.Visible")]
        [NotifyParentProperty(true)]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                // Showing or hiding a pane changes docking, axis layout and the pane arrangement,
                // so all of these are invalidated, not only the drawing.
                Repaint(RepaintFlags.Dock | RepaintFlags.Redraw | RepaintFlags.Axes | RepaintFlags.Panes);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AxisYCollection Axes
        {
            get { return axes; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [EldevexDescription("Pane.AxisY")]
        public AxisY AxisY
        {
            // The first axis of the collection serves as the pane's primary Y axis.
            get { return axes[0]; }
        }

        [EldevexDescription("Pane.Proportion")]
        [NotifyParentProperty(true)]
        [DefaultValue(1d)]
        public double Proportion
        {
            get { return proportion; }
            set
            {
                // Proportion is this pane's relative share used by LayoutOffsets, so a change
                // needs a new layout as well as a redraw.
                proportion = value;
                Repaint(RepaintFlags.Layout | RepaintFlags.Redraw);
            }
        }

        [DefaultValue(-1)]
        [EldevexDescription("Pane.Separation")]
        [NotifyParentProperty(true)]
        public int Separation
        {
            get { return separation; }
            set
            {
                // -1 restores the automatic gap chosen in MeasureSize.
                separation = value;
                Repaint(RepaintFlags.Layout | RepaintFlags.Redraw);
            }
        }

        [NotifyParentProperty(true)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EldevexDescription("Pane.Title")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Title Title
        {
            get
            {
                // Reading Title creates one on demand, which makes ShouldSerializeTitle return
                // true and gives the pane a title strip at the next layout.
                if (title == null)
                {
                    title = new Title();
                    title.AlignmentDefault = StringAlignment.Near;
                    title.Alignment = StringAlignment.Near;
                    AmbientUtils.SetAmbient(title, ambient);
                }
                return title;
            }
            set
            {
                // Null is accepted and removes the title. A new title receives the current
                // ambient.
                title = value;
                AmbientUtils.SetAmbient(title, ambient);
                Repaint(RepaintFlags.Layout | RepaintFlags.Redraw);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IAdornment Background
        {
            get { return insideBackground; }
            set
            {
                insideBackground = value;
                // The adornment is hosted by the ambient only when the ambient implements
                // IAdornmentHost; otherwise the host is set to null.
                if (insideBackground != null)
                    insideBackground.Host = Ambient as IAdornmentHost;
                Repaint();
            }
        }

        [EldevexDescription("Pane.BackColor")]
        public Color BackColor
        {
            // The stored color is resolved against the ambient, so the value returned may be the
            // chart's plot-area color rather than one set on this pane.
            get { return backColor.Get(ambient); }
            set
            {
                backColor.Set(value);
                Repaint();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Rectangle BoundingRectangle
        {
            get
            {
                // Scale info is refreshed first so the bounds reflect the current layout. An
                // ambient is required.
                ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
                return GetInnerBounds(ambient.ScaleInfo);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackColor()
        {
            return !backColor.IsFromAmbient;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetBackColor()
        {
            backColor.Set(Color.Empty);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeTitle()
        {
            return title != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeAxisY()
        {
            // Only panes after the first persist their AxisY.
            return index > 0;
        }
    }
}
