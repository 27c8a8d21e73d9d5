/*
 * Manages an axis's visible range, zoom state, persistence and per-paint setup. SetScrollView
 * clamps a requested range against the data bounds (dataMin/dataMax), stores it through ToLog into
 * scaleMin/scaleMax, switches on autoScale and requests a repaint. Zoom and ZoomOff wrap it by
 * saving and restoring autoScrollExtent through pixelsPerUnitBeforeZoom, with isInverted recording
 * whether that saved value is held. Serialize walks the fields in groups gated by FileContents
 * bits, passing each current value and storing what the archive returns. DrawAxis runs a fixed
 * sequence of range, title, scale-source, margin, tick and scrollbar steps, and CreateScaleSource
 * chooses the stepping object it uses.
 */
namespace DravoTec.WebForms
{
    using DravoTec.WebForms.Internal;
    using System;
    using System.ComponentModel;
    using System.Drawing;

    public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IUIObject, IScrollBarContainer, IRequiresAmbient, IRequiresIndex, IDisposable
    {
        internal Axis(bool stdFormat, bool yAxis)
        {
            // isVertical comes from stdFormat, while yAxis only chooses the default position
            // below.
            this.isVertical = stdFormat;
            this.valueFormat = new ValueFormat(this.Ambient);
            this.barWidth = this.labelSpacing = 1.0;
            this.styles = AxisStyles.Default;
            // Min starts at double.MaxValue and max at double.MinValue, an inverted range that
            // SetScrollView detects as dataMin > dataMax and handles in its else branch.
            this.dataMin = this.minValue = double.MaxValue;
            this.dataMax = this.maxValue = double.MinValue;
            this.calculatedPixelsPerUnitValue = 1.0;
            this.separation = 4;
            this.axisPosition = yAxis ? AxisPosition.Left : AxisPosition.Top;
            this.ambientFont = new AmbientFont();
            this.axisLine = new Line(ElementColor.AxisLine);
            this.axisIndex = -1;
            this.heightFactor = 1.5;
            this.contextValue = double.NaN;
            this.decimals = 100;
            this.trimming = StringTrimming.None;
        }

        public void SetScrollView(double min, double max)
        {
            RepaintFlags none = RepaintFlags.None;
            // Scale info is refreshed before it is read, so m_bUseXData reflects the current state
            // when choosing whether to pad.
            this.Ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
            ScaleInfoBase scaleInfo = this.Ambient.ScaleInfo;
            // For the primary horizontal axis the request is widened by half a unit on each side,
            // e.g. 2..5 becomes 1.5..5.5; GetScrollView takes 0.5 back off under its own
            // condition.
            if (this.IsPrimaryHorizontalFor(scaleInfo.m_bUseXData))
            {
                min -= 0.5;
                max += 0.5;
            }
            // With a valid data range the request is clamped into it: data 0..10 and request -3..4
            // give 0..4, and an empty or reversed result returns without changing anything.
            if (this.dataMin <= this.dataMax)
            {
                min = Math.Max(min, this.dataMin);
                max = Math.Min(max, this.dataMax);
                if (min >= max)
                {
                    return;
                }
            }
            else
            {
                // Here dataMin > dataMax, e.g. the constructor's MaxValue/MinValue pair:
                // Math.Min(min, MaxValue) is min and Math.Max(max, MinValue) is max, so the
                // request passes through unchanged but still must satisfy min < max.
                min = Math.Min(min, this.dataMin);
                max = Math.Max(max, this.dataMax);
                if (min >= max)
                {
                    return;
                }
            }
            // The view bounds are kept in ToLog form, so code reading MinView/MaxView gets
            // converted values rather than the raw request.
            this.scaleMin = this.ToLog(min);
            this.scaleMax = this.ToLog(max);
            // Setting a view clears autoScrollExtent; Zoom depends on saving that value before it
            // calls this method.
            this.autoScrollExtent = 0.0;
            this.autoScale = true;
            none = RepaintFlags.Contents;
            // The axes and legend areas are repainted too only when the primary horizontal axis is
            // shown in the legend.
            if (this.IsPrimaryHorizontal() && ((ILegendItemCollection) this).ShowInLegend)
            {
                none |= RepaintFlags.AxesArea | RepaintFlags.LegendArea;
            }
            this.Repaint(none);
        }

        /// <summary>
        /// Returns the range from GetRange(…, false), removing the half-unit padding for a
        /// non-vertical axis when X data is not used, e.g. 1.5..5.5 comes back as 2..5.
        /// </summary>
        public void GetScrollView(out double min, out double max)
        {
            this.GetRange(out min, out max, false);
            if (!this.isVertical && !this.Ambient.ScaleInfo.UseXData)
            {
                min += 0.5;
                max -= 0.5;
            }
        }

        public void Zoom(double min, double max)
        {
            // Only the first Zoom saves autoScrollExtent, so repeated zooms keep the value from
            // before zooming began. isInverted stays set even if SetScrollView returns early on an
            // empty range.
            if (!this.isInverted)
            {
                this.isInverted = true;
                this.pixelsPerUnitBeforeZoom = this.autoScrollExtent;
            }
            this.SetScrollView(min, max);
            this.AdjustScaleBounds();
        }

        public void ZoomOff()
        {
            // Without a saved pre-zoom value there is nothing to restore, so the call does
            // nothing.
            if (!this.isInverted)
            {
                return;
            }
            // Restores the extent saved by the first Zoom and clears the flag; axis labels are
            // repainted as well for the primary horizontal axis.
            this.autoScrollExtent = this.pixelsPerUnitBeforeZoom;
            this.isInverted = false;
            RepaintFlags contents = RepaintFlags.Contents | RepaintFlags.SetDirty;
            if (this.IsPrimaryHorizontal())
            {
                contents |= RepaintFlags.AxisLabels;
            }
            this.Repaint(contents);
        }

        /// <summary>
        /// Font is written only when it is set on the axis rather than taken from the ambient.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFont()
        {
            return !this.ambientFont.IsFromAmbient;
        }

        /// <summary>
        /// A nonzero label angle is persisted only while the AutoLabelLayout style is off.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeLabelAngle()
        {
            return ((this.labelAngle != 0) && !this.HasStyle(AxisStyles.AutoLabelLayout));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeStaggered()
        {
            return (this.Staggered && !this.HasStyle(AxisStyles.AutoLabelLayout));
        }

        /// <summary>
        /// Sections are persisted only when non-empty, and then only if there is no ambient or the
        /// ambient reports no extensions.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeSections()
        {
            if ((this.sections == null) || (this.sections.Count <= 0))
            {
                return false;
            }
            if (this.Ambient == null)
            {
                return true;
            }
            return !this.Ambient.HasExtensions;
        }

        /// <summary>
        /// Same rule as ShouldSerializeSections, applied to custom grid lines.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeCustomGridLines()
        {
            if ((this.customGridLines == null) || (this.customGridLines.Count == 0))
            {
                return false;
            }
            if (this.Ambient == null)
            {
                return true;
            }
            return !this.Ambient.HasExtensions;
        }

        void IPersistable.Serialize(bool nonDefaultsOnly, IPersistBase sa)
        {
            // originalStyles keeps the Hide bit so it can be put back if this pass reads Style but
            // not the Scale group.
            FileContents fileContents = (FileContents) sa.FileContents;
            AxisStyles originalStyles = this.styles;
            // Index is processed before any FileContents check, so it is handled in every pass.
            sa.Serialize("Index", ref this.axisIndex, this.axisIndex);
            if ((fileContents & FileContents.General) != 0)
            {
                this.styles = (AxisStyles) sa.Serialize("Style", this.styles, AxisStyles.Default);
                // When bit 2 of sa.Flags is set, single style bits are also handled as separate
                // named entries, each call returning the updated flag word that is written back
                // into styles.
                if (((int) sa.Flags & 2) != 0)
                {
                    uint num = (uint) this.styles;
                    num = DrawingHelper.SerializeFlags(sa, "AutoScale", num, 0x1000u, true, true);
                    num = DrawingHelper.SerializeFlags(sa, "Notify", num, 0x2u, false, true);
                    num = DrawingHelper.SerializeFlags(sa, "Visible", num, 0x40u, true, false);
                    num = DrawingHelper.SerializeFlags(sa, "ForceZero", num, 0x2000u, true, true);
                    num = DrawingHelper.SerializeFlags(sa, "Staggered", num, 0x4u, false, true);
                    num = DrawingHelper.SerializeFlags(sa, "Inverted", num, 0x40000u, false, true);
                    this.styles = (AxisStyles) num;
                }
                this.valueFormat = (ValueFormat) sa.Serialize("LabelsFormat", this.valueFormat, "ValueFormat", ObjFlags.None);
                this.altValueFormat = (ValueFormat) sa.Serialize("DataFormat", this.altValueFormat, "ValueFormat", ObjFlags.None);
                sa.Serialize("LogBase", ref this.logBase, 0.0);
                sa.Serialize("LabelAngle", ref this.labelAngle, (short) 0);
                base.SerializeSectionBase(sa);
                sa.Serialize("FirstLabel", ref this.firstLabel, 0);
                this.axisLine = (Line) sa.Serialize("Line", this.axisLine, "Line", ObjFlags.Long);
                this.axisPosition = (AxisPosition) sa.Serialize("Position", this.axisPosition, this.IsFirstAxis() ? AxisPosition.Left : AxisPosition.Top);
                sa.Serialize("Separation", ref this.separation, 4);
                sa.Serialize("LineSpacing", ref this.heightFactor, 1.5);
                // The two entries below exist only from file version 5; for older versions these
                // fields keep their current values.
                if (sa.FileVersion >= 5)
                {
                    sa.Serialize("MaxSizePercentage", ref this.decimals, 100);
                    this.trimming = (StringTrimming) sa.Serialize("LabelTrimming", this.trimming, StringTrimming.None);
                }
            }
            if ((fileContents & FileContents.Text) != 0)
            {
                this.labels = (ILabelCollection) sa.Serialize("Labels", this.labels, "LabelCollection", ObjFlags.Collection);
                this.keyLabels = (ILabelCollection) sa.Serialize("KeyLabels", this.keyLabels, "LabelCollection", ObjFlags.Collection);
                // On a full pass both label collections get UseData set to whether this is the
                // primary horizontal axis.
                if (!nonDefaultsOnly)
                {
                    if (this.labels != null)
                    {
                        ((LabelCollection) this.labels).UseData = this.IsPrimaryHorizontal();
                    }
                    if (this.keyLabels != null)
                    {
                        ((LabelCollection) this.keyLabels).UseData = this.IsPrimaryHorizontal();
                    }
                }
            }
            if ((fileContents & FileContents.Fonts) != 0)
            {
                this.ambientFont.Serialize("Font", sa);
            }
            if ((fileContents & FileContents.Scale) != 0)
            {
                // The defaults differ: under AutoScale the current Min/Max values themselves,
                // otherwise the constructor's MaxValue/MinValue empty-range pair.
                if ((this.styles & AxisStyles.AutoScale) != 0)
                {
                    sa.Serialize("Min", ref this.minValue, this.minValue);
                    sa.Serialize("Max", ref this.maxValue, this.maxValue);
                }
                else
                {
                    sa.Serialize("Min", ref this.minValue, double.MaxValue);
                    sa.Serialize("Max", ref this.maxValue, double.MinValue);
                }
                // The default is 0 for a non-negative value and the value itself when negative,
                // e.g. -1 is offered with default -1; MinorStep follows the same rule.
                sa.Serialize("Step", ref this.labelAngle2, (this.labelAngle2 >= 0.0) ? 0.0 : this.labelAngle2);
                sa.Serialize("MinorStep", ref this.baseOffset, (this.baseOffset >= 0.0) ? 0.0 : this.baseOffset);
                sa.Serialize("ScaleUnit", ref this.barWidth, 1.0);
                sa.Serialize("LabelValue", ref this.labelSpacing, 1.0);
                sa.Serialize("PixelsPerUnit", ref this.autoScrollExtent, 0.0);
                // On a full pass with bit 2 of sa.Flags set, a missing array is replaced by an
                // empty one before the call.
                if (!nonDefaultsOnly && (this.customSteps == null) && (((int) sa.Flags & 2) != 0))
                {
                    this.customSteps = new double[0];
                }
                this.customSteps = (double[]) sa.Serialize("CustomSteps", this.customSteps, string.Empty, ObjFlags.Array);
                // Empty arrays become null, so customSteps is either null or non-empty, which
                // CreateScaleSource relies on when it tests for null.
                if ((this.customSteps != null) && (this.customSteps.Length == 0))
                {
                    this.customSteps = null;
                }
            }
            else if (!nonDefaultsOnly)
            {
                // When the Scale group is absent on a full pass, the Hide bit is put back from
                // originalStyles, so reading Style under General leaves the axis's visibility as
                // it was.
                this.styles &= ~AxisStyles.Hide;
                this.styles |= originalStyles & AxisStyles.Hide;
            }
            if ((fileContents & FileContents.ScrollZoomInfo) != 0)
            {
                sa.Serialize("ScrollPosition", ref this.firstVisibleLabel, 0);
                sa.Serialize("Zoomed", ref this.isInverted, false);
                sa.Serialize("PixelsPerUnitBeforeZoom", ref this.pixelsPerUnitBeforeZoom, 0.0);
            }
            if ((fileContents & FileContents.Titles) != 0)
            {
                this.title = (Title) sa.Serialize("Title", this.title, "Title", ObjFlags.None);
            }
            if ((fileContents & FileContents.AxisSections) != 0)
            {
                // Sections read here are given this axis as owner, but only on a full pass.
                this.sections = (AxisSectionCollection) sa.Serialize("Sections", this.sections, "AxisSectionCollection", ObjFlags.Collection);
                if (!nonDefaultsOnly && (this.sections != null))
                {
                    this.sections.Axis = this;
                }
            }
            // Custom grid lines are gated by bit 0x8000 of FileContents and get this axis as owner
            // on a full pass.
            if ((sa.FileContents & 0x8000) != 0)
            {
                this.customGridLines = (CustomGridLineCollection) sa.Serialize("CustomGridlines", this.customGridLines, "CustomGridLineCollection", ObjFlags.Collection);
                if (!nonDefaultsOnly && (this.customGridLines != null))
                {
                    this.customGridLines.Axis = this;
                }
            }
        }

        void IDisposable.Dispose()
        {
            // Releases labels, sections, custom grid lines, title, font and the embedded scroll
            // object.
            this.ClearLabels();
            this.DisposeSections();
            this.ReleaseCustomGridLines();
            DrawingHelper.DisposeIfPossible(this.title);
            this.ambientFont.Dispose();
            DrawingHelper.DisposeIfPossible(this.embeddedScroll);
            DrawingHelper.DisposeIfPossible(this.title);
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            // The axis takes the ambient first, then each child object; the title's owner is reset
            // to this axis afterwards.
            this.SetAmbient(ambient);
            AmbientUtils.SetAmbient(this.customGridLines, ambient);
            AmbientUtils.SetAmbient(this.labels, ambient);
            AmbientUtils.SetAmbient(this.keyLabels, ambient);
            AmbientUtils.SetAmbient(this.title, ambient);
            AmbientUtils.SetAmbient(this.axisLine, ambient);
            AmbientUtils.SetAmbient(this.valueFormat, ambient);
            AmbientUtils.SetAmbient(this.altValueFormat, ambient);
            AmbientUtils.SetAmbient(this.sections, ambient);
            if (this.title != null)
            {
                this.title.Owner = this;
            }
        }

        void IRequiresIndex.SetIndex(int index)
        {
            // Stores the index that Serialize reads and writes as "Index".
            this.axisIndex = index;
        }

        private bool HasStyle(AxisStyles _styles)
        {
            // True when any bit of the given mask is set in styles.
            return ((this.styles & _styles) != 0);
        }

        /// <summary>
        /// Sets or clears every bit of the mask according to value.
        /// </summary>
        private void SetStyle(AxisStyles _styles, bool value)
        {
            if (value)
            {
                this.styles |= _styles;
            }
            else
            {
                this.styles &= ~_styles;
            }
        }

        internal void ReleaseCustomGridLines()
        {
            // The collection is disposed and the field nulled, so a second call does nothing.
            if (this.customGridLines != null)
            {
                ((IDisposable) this.customGridLines).Dispose();
                this.customGridLines = null;
            }
        }

        /// <summary>
        /// These properties expose dataMin/dataMax, the bounds SetScrollView clamps against.
        /// </summary>
        protected double MinValidated
        {
            get
            {
                return this.dataMin;
            }
            set
            {
                this.dataMin = value;
            }
        }

        protected double MaxValidated
        {
            get
            {
                return this.dataMax;
            }
            set
            {
                this.dataMax = value;
            }
        }

        /// <summary>
        /// MinView and MaxView expose scaleMin/scaleMax, which SetScrollView fills with ToLog
        /// values.
        /// </summary>
        protected double MinView
        {
            get
            {
                return this.scaleMin;
            }
            set
            {
                this.scaleMin = value;
            }
        }

        protected double MaxView
        {
            get
            {
                return this.scaleMax;
            }
            set
            {
                this.scaleMax = value;
            }
        }

        protected double CalculatedPixelsPerUnit
        {
            get
            {
                return this.calculatedPixelsPerUnitValue;
            }
            set
            {
                this.calculatedPixelsPerUnitValue = value;
            }
        }

        /// <summary>
        /// Exposes bottomPadding, which DrawAxis subtracts from the pane size.
        /// </summary>
        protected int PaneOffsetFromMin
        {
            get
            {
                return this.bottomPadding;
            }
        }

        protected void UpdateScrollSize(int value)
        {
            this.scrollSize = value;
        }

        /// <summary>
        /// Runs once per paint in this order: range, title dock, a rebuilt scale source into
        /// labelFormatter, then margins, before the usable size is computed.
        /// </summary>
        internal void DrawAxis(ScaleInfoBase scaleInfo, IGraphicsEx graph, int paneTop, int paneBottom, int widthView, int heightView)
        {
            this.UpdateScaleRange(scaleInfo);
            this.ApplyTitleDock(scaleInfo);
            this.UpdateSections(scaleInfo);
            this.SetMargins(widthView, heightView);
            // For example, a vertical axis with paneBottom 400, bottomPadding 20 and endInset 10
            // gets size 370.
            int size = this.isVertical ? paneBottom : paneTop;
            size -= this.bottomPadding + this.endInset;
            // Hidden axes skip tick layout and have their scroll range reset, but the scale factor
            // is still updated below.
            if (this.Visible)
            {
                this.LayoutTicks(scaleInfo, graph, size, false);
                this.Recalculate(scaleInfo, size, false);
            }
            else
            {
                this.ResetScrollRange();
            }
            this.UpdateScaleFactor(size, false);
            if (this.HasScrollBar(scaleInfo))
            {
                this.InitScrollBar(scaleInfo, size);
            }
            // The axis's repaintFlags bits are ORed into the scale info's used-margin flags
            // through a cast.
            scaleInfo.m_usedMargins |= (UsedMargins) this.repaintFlags;
        }

        private void UpdateSections(ScaleInfoBase scaleInfo)
        {
            this.labelFormatter = this.CreateScaleSource(scaleInfo, null);
        }

        /// <summary>
        /// Chooses the stepping object: explicit customSteps take precedence over everything else.
        /// When the X array is left null, data comes from the scale info.
        /// </summary>
        internal AxisStepper CreateScaleSource(ScaleInfoBase scaleInfo, IData data)
        {
            if (this.customSteps != null)
            {
                return new CustomStepScale(this, this.customSteps);
            }
            IDataArray xArray;
            int num;
            // Passed data supplies its own X array and point count; otherwise X comes from
            // scaleInfo only for the primary horizontal axis not using X data.
            if (data != null)
            {
                xArray = data.X;
                num = data.Points;
            }
            else
            {
                xArray = (this.IsPrimaryHorizontal() && !scaleInfo.m_bUseXData) ? scaleInfo.m_data.X : null;
                num = this.Ambient.ScaleInfo.m_pointCount;
            }
            // Formats ordered at or after Date use date stepping, but only when there are no
            // labels; every other case falls back to LogarithmicAxisScale.
            if (this.valueFormat.Format >= AxisFormat.Date)
            {
                ILabelCollection labels2 = this.GetLabels();
                if (labels2.IsEmpty)
                {
                    return new DateTimeAxisScale(this, xArray, num);
                }
            }
            return new LogarithmicAxisScale(this, xArray, num);
        }

        /// <summary>
        /// Stores the proportion in minStep without any further processing.
        /// </summary>
        internal void SetPaneOffset(double proportion)
        {
            this.minStep = proportion;
        }
    }
}
