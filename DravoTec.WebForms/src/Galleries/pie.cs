/*
 * Draws one data series as a pie or doughnut chart, places a percentage label for each slice, and
 * maps a mouse position back to the slice under it. Paint and HitTest both size the chart through
 * CalculateBoundingBoxAndLabelMargin, which reserves room for labels and then calls
 * CalculateBoundingBox to shrink for exploded slices and flatten for 3D. Both then walk the slices
 * from the start angle, and both ask AdjustSliceSeparation how far each slice is pushed out. The
 * option bits in flags and the numeric settings are shared by drawing, serialization and the
 * public properties. Property setters ask the ambient host, when one is set, to repaint.
 */
#define SERVER
namespace DravoTec.WebForms.Galleries {
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing;
    using DravoTec.WebForms;
    using DravoTec.WebForms.Internal;

    [DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.3754.18536", "System.ComponentModel.Design.Serialization.CodeDomSerializer")]
    public sealed class Pie : IGalleryType, IGalleryTypeHitTest, IPersistable, IRequiresAmbient {
        #region fields
        /// <summary>
        /// Host set through IRequiresAmbient.SetAmbient; while it is null, property changes skip
        /// the repaint request.
        /// </summary>
        IAmbient ambient;
        /// <summary>
        /// Text stored by GetAttr for GalleryAttribute.DesignString; ToString returns it when it is
        /// not null.
        /// </summary>
        string str;
        /// <summary>
        /// Largest percentage of the chart width or height that label margins may take; the rest
        /// stays for the pie itself.
        /// </summary>
        int maximumLabelMargin = 0x46;
        /// <summary>
        /// Bit set of PieOptions; each bool property reads or toggles one bit.
        /// </summary>
        PieOptions flags = PieOptions.Defaults;
        /// <summary>
        /// Chooses which slices are pushed out by sliceSeparation when a point has no separation of
        /// its own (see AdjustSliceSeparation).
        /// </summary>
        ExplodingMode explodingMode = ExplodingMode.None;
        /// <summary>
        /// Explode distance as a percentage of the horizontal radius, used when the exploding mode
        /// selects a slice.
        /// </summary>
        int sliceSeparation = 0x14;
        /// <summary>
        /// Radius percentage cut out of the middle for doughnuts.
        /// </summary>
        int doughnutThickness = 0x32;
        /// <summary>
        /// Gap added to each label margin and used as the leader line length.
        /// </summary>
        int labelLineBreak = 10;
        /// <summary>
        /// Degrees for the first slice edge; Paint starts at its negation, so the default 90 starts
        /// at -90.
        /// </summary>
        int startAngle = 0x5a;
        /// <summary>
        /// Internal bit values behind the Square, Shadows, LabelsInside, ShowLines and Stacked
        /// properties.
        /// </summary>
        enum PieOptions {
            Square2 = 0x1,
            Shadows2 = 0x2,
            LabelsInside2 = 0x4,
            ShowLines2 = 0x8,
            Stacked2 = 0x10,
            /// <summary>
            /// 13 is Square2 | LabelsInside2 | ShowLines2 (1 + 4 + 8), matching the DefaultValue
            /// attributes of those three properties.
            /// </summary>
            Defaults = 13
        }
        #endregion

        public Pie() {
            // Initialize holds the defaults so GalleryAttribute.Reset can restore them later with
            // the same values.
            Initialize();
        }
        void Initialize() {
            maximumLabelMargin = 70;
            flags = PieOptions.Defaults;
            explodingMode = ExplodingMode.None;
            sliceSeparation = 20;
            doughnutThickness = 50;
            labelLineBreak = 10;
            startAngle = 90;
        }

        #region IGalleryType Members
        /// <summary>
        /// Two formats are handled: a NetWriter serializer gets each option bit as its own named
        /// boolean, and any other serializer gets the whole flags enum against PieOptions.Defaults.
        /// The numeric settings follow in both cases, each with its default value.
        /// </summary>
        void IPersistable.Serialize(bool serializing, IPersistBase serializer) {
            if ((serializer.Flags & PersFlags.NetWriter) != 0) {
                // Each SerializeFlags call takes the mask and returns it, so the result is
                // threaded through all five calls and written back to flags afterwards.
                uint mask = (uint)flags;
                // The first boolean argument in each of these calls matches the DefaultValue of
                // the matching public property: true for Square, LabelsInside and ShowLines, false
                // for Shadows and Stacked.
                mask = DrawingHelper.SerializeFlags(serializer, "Square", mask, (uint)PieOptions.Square2, true, true);
                mask = DrawingHelper.SerializeFlags(serializer, "Shadows", mask, (uint)PieOptions.Shadows2, false, true);
                mask = DrawingHelper.SerializeFlags(serializer, "LabelsInside", mask, (uint)PieOptions.LabelsInside2, true, true);
                mask = DrawingHelper.SerializeFlags(serializer, "ShowLines", mask, (uint)PieOptions.ShowLines2, true, true);
                mask = DrawingHelper.SerializeFlags(serializer, "Stacked", mask, (uint)PieOptions.Stacked2, false, true);
                flags = (PieOptions)mask;
            } else {
                // Enums go through the serializer as Enum, so the result is unboxed back to
                // PieOptions.
                flags = (PieOptions)(object)serializer.Serialize("Flags", (Enum)flags, (Enum)PieOptions.Defaults);
            }

            serializer.Serialize("MaximumLabelMargin", ref this.maximumLabelMargin, 70);
            serializer.Serialize("SliceSeparation", ref this.sliceSeparation, 20);
            explodingMode = (ExplodingMode)(object)serializer.Serialize("ExplodingMode", (Enum)explodingMode, (Enum)ExplodingMode.None);
            serializer.Serialize("DoughnutThickness", ref this.doughnutThickness, 50);
            serializer.Serialize("LabelLineBreak", ref this.labelLineBreak, 10);
            serializer.Serialize("StartAngle", ref this.startAngle, 90);
        }
        /// <summary>
        /// Nothing to do here; settings are restored through GetAttr with GalleryAttribute.Reset
        /// instead.
        /// </summary>
        void IGalleryType.Reset() {
        }
        int IGalleryType.GetNumSeries(int series) {
            // A pie always reports one series, whatever index is passed.
            return 1;
        }
        GalleryProp IGalleryType.GetProperties(int seriesIndex) {
            // The seriesIndex is ignored. The Stacked bit decides between linked and multi-curve
            // behaviour, which is why the Stacked setter recomputes these properties.
            return GalleryProp.EnableWireFrame | 
                GalleryProp.EnableVertBar | 
                GalleryProp.EnableHorzBar | 
                GalleryProp.MultiSeriesValues |
                (Stacked ? GalleryProp.LinkedCurves : GalleryProp.MultiCurve);
        }
        /// <summary>
        /// Only Reset, Highlight and DesignString have an effect; every other attribute returns
        /// null.
        /// </summary>
        object IGalleryType.GetAttr(int seriesIndex, GalleryAttribute index, object value, PaintMarkBase pm) {
            switch (index) {
                case GalleryAttribute.Reset:
                    Initialize();
                    break;
                case GalleryAttribute.Highlight:
                    return Chart.GetPointAttributes(Gallery.Pie, value);
                case GalleryAttribute.DesignString:
                    str = value as string;
                    break;
                case GalleryAttribute.NumSeriesPaint:
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// Shrinks rc in place for exploded slices and for 3D depth, then derives the center and
        /// radii from the final rectangle. The explode distance is returned in separation and the
        /// 3D side height in depth.
        /// </summary>
        void CalculateBoundingBox(PaintMarkBase pm, ref Rectangle rc, out int depth, ref int centerX, ref int centerY, ref int radiusX, ref int radiusY, out int separation) {
            separation = 0;
            // Separation comes from the current point, from per-slice separation across the
            // series, or from an exploding mode.
            if (pm.m_attributesThis.sliceSeparation != 0 || pm.IsMulti(MultiFlag.SeparateSlice) || explodingMode != ExplodingMode.None) {
                separation = pm.m_attributesThis.sliceSeparation;
                if (separation == 0 && explodingMode != ExplodingMode.None) {
                    // The point has no separation of its own, but an exploding mode is active, so
                    // the class-wide sliceSeparation is used.
                    separation = sliceSeparation;
                }
                // With separate slices, every point is visited to find the largest separation, so
                // the pie shrinks enough for the slice pushed out farthest.
                if (pm.IsMulti(MultiFlag.SeparateSlice)) {
                    int points = pm.m_scaleInfo.m_data.Points;
                    for (int i = 0; i < points; ++i) {
                        pm.BeginLoop();
                        int pointSeparation = pm.m_attributesThis.sliceSeparation;
                        if (pointSeparation > separation) {
                            separation = pointSeparation;
                        }
                        pm.EndLoop(0, 1);
                    }
                    // The loop moved the engine's point cursor, so the previous point and series
                    // are cleared before Paint starts its own loop.
                    pm.m_previousPoint = -1;
                    pm.m_previousSeries = -1;
                }
                if (separation != 0) {
                    // Shrinking each half by sep/(100+sep) leaves room for the outward offset.
                    // Example: width 200 and separation 20 give 20*100/120 = 16 per side, so width
                    // 168 and radius 84; the slice offset of 20% of 84 (16) brings it back to the
                    // original 100.
                    int halfWidth = rc.Width / 2;
                    int halfHeight = rc.Height / 2;
                    rc.Inflate(-(separation * halfWidth / (100 + separation)), -(separation * halfHeight / (100 + separation)));
                }
            }

            depth = 0;
            if (pm.IsFlag(AttributesFlags.Show3D)) {
                // The tilt comes from the 3D engine when rotated, otherwise it is 40 degrees. It
                // is folded into the range 0 to 89 so that flattening and depth grow as the view
                // tilts away from straight on.
                int angle = pm.m_engine3D.Rotated ? pm.m_engine3D.AngleX : 40;
                if (angle > 180) {
                    angle = 360 - angle;
                }
                if (angle >= 90) {
                    angle = 180 - angle;
                }
                // Only an angle of exactly 90 is still here after the folds above; it is capped at
                // 85 so the pie never flattens to nothing.
                if (angle >= 90) {
                    angle = 85;
                }
                int flattening = DrawingHelper.MultiplyDivide(rc.Height, angle, 90);
                depth = DrawingHelper.MultiplyDivide(rc.Height / 3, angle, 90);
                // The ellipse loses the flattened height and is moved down by half the difference
                // between flattening and depth, which centers the top face plus its side wall.
                rc.Height -= flattening;
                rc.Y += (flattening - depth) / 2;
            }

            radiusX = rc.Width / 2;
            radiusY = rc.Height / 2;
            centerX = (rc.Left + rc.Right) / 2;
            centerY = (rc.Top + rc.Bottom) / 2;
        }

        /// <summary>
        /// Reserves label margins inside the chart rectangle, squares the area if Square is set,
        /// then applies explode and 3D shrinking. It returns the pie rectangle, and it also returns
        /// the label clip area and whether labels must be clipped.
        /// </summary>
        Rectangle CalculateBoundingBoxAndLabelMargin(PaintMarkBase pm, out PercLabelInfo labels, out int centerX, out int centerY,
            out int radiusX, out int radiusY, out Rectangle labelArea, out bool clipLabels, out int depth, out int separation) {
            const int ONE = 1;
            
            Rectangle rc = pm.m_rcChart;
            pm.InitPercentageLabel(out labels);
            clipLabels = false;
            // The label area is the chart rectangle grown by one pixel in each direction, so a
            // clip set to it still includes the last row and column.
            labelArea = rc;
            labelArea.Width += ONE;
            labelArea.Height += ONE;
            if(pm.m_attributesThis.pointLabels.visible) {
                // Each side gets one label size plus the line break gap.
                int labelMarginX = labels.m_szSizeLabel.Width + labelLineBreak;
                int labelMarginY = labels.m_szSizeLabel.Height + labelLineBreak;
                // The pie must keep at least (100 - maximumLabelMargin) percent of the width.
                // Example: width 400, margin 70 gives minWidth 120. A 190-pixel label plus 10
                // wants 200 per side, leaving 0, so the margin is clamped to (400-120)/2 = 140 and
                // labels get clipped.
                int minWidth = rc.Width * (100 - maximumLabelMargin) / 100;
                if(rc.Width - labelMarginX * 2 < minWidth) {
                    labelMarginX = (rc.Width - minWidth) / 2;
                    clipLabels = true;
                }
                rc.Width -= labelMarginX * 2;
                rc.X += labelMarginX;
                // The height is clamped the same way as the width.
                int minHeight = rc.Height * (100 - maximumLabelMargin) / 100;
                if(rc.Height - labelMarginY * 2 < minHeight) {
                    labelMarginY = (rc.Height - minHeight) / 2;
                    clipLabels = true;
                }
                rc.Height -= labelMarginY * 2;
                rc.Y += labelMarginY;
            }
            DrawingHelper.GetSquareCenter(ref rc, out centerX, out centerY, out radiusX, out radiusY, (flags & PieOptions.Square2) != 0);
            CalculateBoundingBox(pm, ref rc, out depth, ref centerX, ref centerY, ref radiusX, ref radiusY, out separation);
            
            return rc;
        }
        int AdjustSliceSeparation(int sep, int i, int points) {
            if (sep != 0)
                return sep;
            switch(this.explodingMode) {
                case ExplodingMode.All: return this.sliceSeparation;
                case ExplodingMode.First: return i == 0 ? this.sliceSeparation : sep;
                case ExplodingMode.Last: return i == points - 1 ? this.sliceSeparation : sep;
            }
            return sep;
        }
        /// <summary>
        /// Draws each slice of the current series and then its label, inside one BeginLoop/EndLoop
        /// pair per point. Slices are laid out forward from the start angle until one would end on
        /// the left half. Drawing then restarts from the first slice going the other way, so both
        /// halves meet on the left.
        /// </summary>
        void IGalleryType.Paint(int seriesIndex, PaintMarkBase pm, out int xTicksCount, out int yTicksCount) {
            Flag3D f3d = Flag3D.None;
            Rectangle labelArea;
            bool clipLabels;
            int leftLabelY = 0;
            int rightLabelY = 0;
            xTicksCount = 1;
            yTicksCount = 0;
            bool show3d = pm.IsFlag(AttributesFlags.Show3D);
            // The same exploded test is used in CalculateBoundingBox and HitTest; it must stay in
            // step with them.
            bool exploded = pm.m_attributesThis.sliceSeparation != 0 || pm.IsMulti(MultiFlag.SeparateSlice) || explodingMode != ExplodingMode.None;

            PercLabelInfo labels;
            int centerX, centerY, radiusX, radiusY, depth, separation;
            Rectangle rc = CalculateBoundingBoxAndLabelMargin(pm, out labels, out centerX, out centerY, out radiusX, out radiusY,
                out labelArea, out clipLabels, out depth, out separation);

            // Nothing is drawn when the pie has no size or the series total is zero or negative.
            if (radiusX == 0 || radiusY == 0 || pm.m_dTotalSeries <= 0)
                return;
            if (depth <= 0)
                show3d = false;

            IData data = pm.m_scaleInfo.m_data;
            int points = data.Points;
            int direction = 1;
            // Exploded 3D pies ignore StartAngle and start at -90; others start at -startAngle.
            double current = (exploded && show3d) ? -90 : -startAngle;
            int firstIndex = 0;
            // A rotated, non-exploded 3D pie turns by AngleY, so the slice crossing the new start
            // edge must be drawn first.
            int rotation = (!exploded && show3d && pm.m_engine3D.Rotated) ? pm.m_engine3D.AngleY : 0;
            if (rotation != 0) {
                // The rotation is converted into data units, and values are added until they pass
                // the total. Example: rotation 90 and total 100 start at 25. With values 30, 40,
                // 30 the sums are 55, 95, then 125 at k = 2, so the third slice comes first and
                // current = -startAngle + 95/100*360.
                double accumulated = rotation * pm.m_dTotalSeries / 360;
                for (int k = 0; k < points; ++k) {
                    double value = Math.Abs(DataValues.ZeroIfHidden(data.Y[pm.m_currentSeries, k]));
                    accumulated += value;
                    if (accumulated > pm.m_dTotalSeries) {
                        current = -startAngle + (accumulated - value) / pm.m_dTotalSeries * 360;
                        firstIndex = k;
                        break;
                    }
                }
            }
            // Kept so the backward pass can restart from the same edge.
            double initialAngle = current;

            Rectangle holeRect;
            if (pm.m_attributesThis.gallery == Gallery.Doughnut) {
                holeRect = rc;
                // The hole is the pie rectangle shrunk by doughnutThickness percent of each
                // radius; 50 on radius 100 removes 50 from each side.
                holeRect.Inflate(-(radiusX * doughnutThickness / 100), -(radiusY * doughnutThickness / 100));
                f3d |= Flag3D.PieHole;
            } else {
                holeRect = Rectangle.Empty;
            }

            Rectangle previousLabel = Rectangle.Empty;
            Rectangle labelRect = Rectangle.Empty;
            Region oldClip, clipRegion;
            // Labels are clipped to the label area only when their margins had to be squeezed; the
            // previous clip is restored after the loop.
            if (clipLabels) {
                clipRegion = new Region(labelArea);
                oldClip = pm.m_gx.Clip;
                pm.m_gx.Clip = clipRegion;
            } else {
                oldClip = null;
                clipRegion = null;
            }

            int index = firstIndex;
            // Adding points before the modulo keeps the index from going negative when direction
            // is -1. Example: with 5 points, index 0 becomes (0+5-1)%5 = 4.
            for (int i = 0; i < points; ++i, index += points + direction) {
                index %= points;
                pm.m_currentPoint = index;
                pm.BeginLoop();
                // m_dAcumMax wraps back into the range 0 to total, so running sums stay below one
                // full turn.
                if (pm.m_dAcumMax > pm.m_dTotalSeries)
                    pm.m_dAcumMax -= pm.m_dTotalSeries;

                double percentage = pm.m_dMarkerValue / pm.m_dTotalSeries;
                // Zero or negative slices draw nothing, but EndLoop is still called so every
                // BeginLoop stays paired.
                if (percentage <= 0) {
                    pm.EndLoop(0, 0);
                    continue;
                }

                // Example: a value of 25 out of a total of 100 gives percentage 0.25 and sweep 90
                // degrees, or -90 when going backward.
                double sweep = direction * (percentage * 360);
                double endAngle = current + sweep;
                double midAngle = current + sweep / 2;
                GeometryMath.NormalizeAngle(ref endAngle);
                GeometryMath.NormalizeAngle(ref midAngle);

                // The first forward slice whose end lands between 90 and 270 is not drawn here.
                // The pass switches to backward and resets the angle and running sum. The i--
                // together with the loop increment retries the same count, starting at the slice
                // before firstIndex.
                if (direction > 0 && endAngle > 90 && endAngle < 270) {
                    direction = -1;
                    index = firstIndex;
                    current = initialAngle;
                    pm.m_dAcumMax = 0;
                    i--;
                    pm.EndLoop(0, 0);
                    continue;
                }

                // A point's own separation wins; otherwise the exploding mode may push out every
                // slice, the first one or the last one.
                int explode = AdjustSliceSeparation(pm.m_attributesThis.sliceSeparation, index, points);
                pm.SelectPoint(pm.m_currentSeries, index, false);
                pm.CreateGDIObjects(true);
                Rectangle sliceRect = rc;
                Rectangle sliceHole = holeRect;
                int offsetX = 0, offsetY = 0;
                if (explode != 0) {
                    // The push-out is explode percent of radiusX along the middle of the slice,
                    // with the vertical part scaled by radiusY/radiusX. Example: 20, radiusX 100,
                    // radiusY 50 give offsets up to 20 and 10.
                    int offset = explode * radiusX / 100;
                    GeometryMath.GetEllipsePoint(midAngle, offset, offset * radiusY / radiusX, 0, 0, out offsetX, out offsetY);
                    sliceRect.Offset(offsetX, offsetY);
                    sliceHole.Offset(offsetX, offsetY);
                }

                // Exploded slices always get inner borders, because their sides show; otherwise
                // the attribute decides.
                if (pm.IsFlag(AttributesFlags.InternalBorder) || exploded) {
                    f3d |= Flag3D.InternalBorder;
                } else {
                    f3d &= ~Flag3D.InternalBorder;
                }

                pm.SelectSeriesPointUIObject(pm.m_currentSeries, index);

                double sweepAngle, startEllipse, midEllipse;
                // On an ellipse, angles on the circle are converted to drawing angles. The sweep
                // sign is corrected to match the direction, and a full 360 sweep is kept as it is.
                if (radiusX == radiusY) {
                    sweepAngle = sweep;
                    startEllipse = current;
                    midEllipse = midAngle;
                } else {
                    startEllipse = GeometryMath.ComputeAngleFromOffset(current, radiusX, radiusY);
                    if (sweep != 360)
                        sweepAngle = GeometryMath.ComputeAngleFromOffset(current + sweep, radiusX, radiusY) - startEllipse;
                    else
                        sweepAngle = 360;
                    if (direction < 0 && sweepAngle > 0)
                        sweepAngle -= 360;
                    if (direction > 0 && sweepAngle < 0)
                        sweepAngle += 360;
                    midEllipse = GeometryMath.ComputeAngleFromOffset(midAngle, radiusX, radiusY);
                }

                bool shadow;
                // Shadows are only drawn for solid or gradient fills.
                if (pm.m_attributesThis.fillMode == FillMode.Solid || pm.m_attributesThis.fillMode == FillMode.Gradient)
                    shadow = (flags & PieOptions.Shadows2) != 0;
                else
                    shadow = false;

                pm.m_engine3D.PieSlice(pm.m_gx, ref sliceRect, startEllipse, sweepAngle, pm.m_brushFill, pm.m_penBorder, f3d, depth, ref sliceHole, exploded, shadow);

                string pcLabel = null;
                if (pm.m_attributesThis.pointLabels.visible) {
                    // The percentage text can be replaced by the point-label event handler, which
                    // may also return null to suppress it.
                    pcLabel = pm.GetPercentageLabel(labels, percentage);
                    pcLabel = pm.GetPointLabelFromEvent(pm.m_axisY, pcLabel, pm.m_currentSeries, pm.m_currentPoint);
                }

                if (pcLabel != null) {
                    StringAlignment xAlign = StringAlignment.Near;
                    StringAlignment yAlign = StringAlignment.Near;
                    int xLabel = 0;
                    int yLabel = 0;
                    bool showLines = (flags & PieOptions.ShowLines2) != 0;
                    Size szLabel = pm.m_gx.MeasureString(pcLabel, pm.m_labelFont).ToSize();
                    Pen penLine = new Pen(pm.m_attributesThis.pointLabels.textColor);
                    bool placedInside = false;

                    // Inside placement is tried only for pies without a hole and with LabelsInside
                    // set. If it fails, the label falls back to outside placement below.
                    if (holeRect.IsEmpty && (flags & PieOptions.LabelsInside2) != 0) {
                        double angleStart = startEllipse;
                        double angleEnd = startEllipse + sweepAngle;
                        GeometryMath.NormalizeAngle(ref angleStart);
                        GeometryMath.NormalizeAngle(ref angleEnd);
                        // For backward sweeps the edges are swapped, so angleStart is always the
                        // edge met first when going in increasing angle.
                        if (sweep < 0)
                            DrawingHelper.SwapDoubles(ref angleStart, ref angleEnd);
                        double tanStart = Math.Tan(GeometryMath.DegreesToRadians(angleStart));
                        double tanEnd = Math.Tan(GeometryMath.DegreesToRadians(angleEnd));
                        double deltaX, deltaY;
                        // Each branch handles one pair of quadrants for the two slice edges. It
                        // offsets the label box from the center so that its corners stay between
                        // the two edge lines, using the edge tangents. Slices wider than 270
                        // degrees keep the label at the center.
                        if (Math.Abs(sweep) > 270) {
                            deltaX = deltaY = 0;
                        } else if (angleStart >= 270 && angleEnd >= 270) {
                            deltaY = (szLabel.Width * tanStart * tanEnd - szLabel.Height * tanStart) / (tanStart - tanEnd);
                            deltaX = deltaY / tanStart;
                        } else if (angleStart >= 270 && angleEnd <= 90) {
                            deltaX = szLabel.Height / (tanEnd - tanStart);
                            deltaY = deltaX * tanStart;
                        } else if (angleStart >= 270) {
                            deltaX = deltaY = 0;
                        } else if (angleStart <= 90 && angleEnd <= 90) {
                            deltaX = (szLabel.Width * tanStart + szLabel.Height) / (tanEnd - tanStart);
                            deltaY = deltaX * tanEnd - szLabel.Height;
                        } else if (angleStart <= 90 && angleEnd <= 180) {
                            deltaX = -(szLabel.Width * tanStart) / (tanStart - tanEnd);
                            deltaY = deltaX * tanEnd;
                        } else if (angleStart <= 90) {
                            deltaX = -szLabel.Width;
                            deltaY = 0;
                        } else if (angleStart <= 180 && angleEnd <= 180) {
                            deltaX = (szLabel.Height - szLabel.Width * tanStart) / (tanStart - tanEnd);
                            deltaY = deltaX * tanEnd;
                        } else if (angleStart <= 180 && angleEnd <= 270) {
                            deltaY = -(szLabel.Height * tanEnd) / (tanEnd - tanStart);
                            deltaX = deltaY / tanEnd - szLabel.Width;
                        } else if (angleStart <= 180) {
                            deltaX = -szLabel.Width;
                            deltaY = -szLabel.Height;
                        } else if (angleEnd <= 180) {
                            deltaX = 0;
                            deltaY = -szLabel.Height;
                        } else {
                            deltaY = -((szLabel.Width * tanStart + szLabel.Height) * tanEnd) / (tanEnd - tanStart);
                            deltaX = (deltaY + szLabel.Height) / tanStart;
                        }

                        labelRect.X = (int)deltaX + centerX + offsetX;
                        labelRect.Y = (int)deltaY + centerY + offsetY;
                        labelRect.Size = szLabel;
                        // The label is moved along the middle angle until it fits inside the
                        // slice; only on success is it used as the inside position.
                        if (GeometryMath.TryShiftRectangleByAngle(ref labelRect, ref sliceRect, GeometryMath.DegreesToRadians(midEllipse))) {
                            xLabel = labelRect.X;
                            yLabel = labelRect.Y;
                            placedInside = true;
                        }
                    }

                    if (!placedInside) {
                        // With lines, labels stack per side. leftLabelY and rightLabelY hold the
                        // lowest y already used, so the next label on that side starts below it.
                        if (showLines) {
                            int lineLength = pm.m_scaleInfo.LogicalToPhysical(labelLineBreak);
                            // The line length is scaled by radiusY/radiusX for the vertical
                            // radius, so the leader stays proportional on ellipses.
                            int lineLengthY = radiusY * lineLength / radiusX;
                            int side = midAngle > 180 ? 1 : -1;
                            yAlign = StringAlignment.Center;
                            bool leftSide = midAngle > 90 && midAngle < 270;
                            int edgeX;
                            if (leftSide) {
                                xAlign = StringAlignment.Far;
                                xLabel = rc.Left - lineLength - separation;
                                yLabel = leftLabelY;
                                edgeX = rc.Left;
                            } else {
                                xAlign = StringAlignment.Near;
                                xLabel = rc.Right + lineLength + separation;
                                yLabel = rightLabelY;
                                edgeX = rc.Right;
                            }

                            int startX, startY, endX, endY;
                            // The leader runs from lineLength inside the rim to lineLength outside
                            // it, along the slice's middle angle.
                            GeometryMath.GetEllipsePoint(midAngle, radiusX - lineLength, radiusY - lineLengthY, centerX + offsetX, centerY + offsetY, out startX, out startY);
                            GeometryMath.GetEllipsePoint(midAngle, radiusX + lineLength, radiusY + lineLengthY, centerX + offsetX, centerY + offsetY, out endX, out endY);
                            // The natural line end lies above the next free slot, so the line
                            // bends to reach the label. If the slot is past the rim point on the
                            // slice's side, the line goes through an elbow; otherwise it is cut
                            // where the leader meets the label row, but never beyond the pie edge.
                            if (endY < yLabel) {
                                int elbowX, elbowY;
                                GeometryMath.GetEllipsePoint(midAngle, radiusX + 2, radiusY + 2, centerX, centerY, out elbowX, out elbowY);
                                if (side * yLabel >= side * elbowY) {
                                    pm.m_gx.DrawLine(penLine, startX, startY, elbowX, elbowY);
                                    // A label within a third of its height below the elbow gets a
                                    // straight horizontal run; a larger drop goes across to the
                                    // pie edge first and then slants.
                                    if (yLabel - elbowY <= szLabel.Height / 3) {
                                        pm.m_gx.DrawLine(penLine, elbowX, elbowY, xLabel, elbowY);
                                    } else {
                                        pm.m_gx.DrawLine(penLine, elbowX, elbowY, edgeX, elbowY);
                                        pm.m_gx.DrawLine(penLine, edgeX, elbowY, xLabel, yLabel);
                                    }
                                } else {
                                    int crossX, crossY;
                                    if (endY == centerY) {
                                        crossY = (xLabel - centerX) * (endY - centerY) / (endX - centerX) + centerY;
                                        crossX = xLabel;
                                    } else {
                                        crossX = (yLabel - centerY) * (endX - centerX) / (endY - centerY) + centerX;
                                        crossY = yLabel;
                                    }
                                    if (leftSide ? crossX < edgeX : crossX > edgeX) {
                                        crossX = edgeX;
                                        crossY = (crossX - centerX) * (endY - centerY) / (endX - centerX) + centerY;
                                    }
                                    pm.m_gx.DrawLine(penLine, startX, startY, crossX, crossY);
                                    pm.m_gx.DrawLine(penLine, crossX, crossY, xLabel, yLabel);
                                }
                            } else {
                                // The label slot is free, so the label sits at the end of a
                                // straight leader.
                                yLabel = endY;
                                pm.m_gx.DrawLine(penLine, startX, startY, endX, endY);
                                pm.m_gx.DrawLine(penLine, endX, endY, xLabel, yLabel);
                            }

                            if (leftSide)
                                leftLabelY = yLabel + szLabel.Height;
                            else
                                rightLabelY = yLabel + szLabel.Height;
                        } else {
                            // Without lines, the label is anchored on the rim and aligned away
                            // from the pie: right-aligned on the left half and bottom-aligned on
                            // the upper half.
                            GeometryMath.GetEllipsePoint(midAngle, radiusX, radiusY, centerX + offsetX, centerY + offsetY, out xLabel, out yLabel);
                            labelRect.Size = szLabel;
                            if (midAngle > 90 && midAngle < 270) {
                                xAlign = StringAlignment.Far;
                                labelRect.X = xLabel - szLabel.Width;
                            } else {
                                xAlign = StringAlignment.Near;
                                labelRect.X = xLabel;
                            }
                            if (midAngle > 180) {
                                yAlign = StringAlignment.Far;
                                labelRect.Y = yLabel - szLabel.Height;
                            } else {
                                yAlign = StringAlignment.Near;
                                labelRect.Y = yLabel;
                            }
                            // On the lower half of a 3D pie, the label is moved below the side
                            // wall by depth plus one.
                            if (show3d && midAngle < 180) {
                                labelRect.Y += depth + 1;
                                yLabel += depth + 1;
                            }

                            // Only the label placed just before is checked. An overlap pushes the
                            // new one away from it in the direction of the slice's quarter.
                            // Example: previous bottom 120 and new top 110 at 90 degrees give a
                            // shift of 11.
                            Rectangle overlap = Rectangle.Intersect(previousLabel, labelRect);
                            if (!overlap.IsEmpty) {
                                int shift;
                                if (midAngle >= 45 && midAngle < 135) {
                                    shift = Math.Abs(previousLabel.Bottom - labelRect.Top) + 1;
                                    yLabel += shift;
                                    labelRect.Y += shift;
                                } else if (midAngle >= 135 && midAngle < 225) {
                                    shift = Math.Abs(previousLabel.Left - labelRect.Right) + 1;
                                    xLabel -= shift;
                                    labelRect.X -= shift;
                                } else if (midAngle >= 225 && midAngle < 315) {
                                    shift = Math.Abs(previousLabel.Top - labelRect.Bottom) + 1;
                                    yLabel -= shift;
                                    labelRect.Y -= shift;
                                } else {
                                    shift = Math.Abs(previousLabel.Right - labelRect.Left) + 1;
                                    xLabel += shift;
                                    labelRect.X += shift;
                                }
                            }
                            previousLabel = labelRect;
                        }
                    }

                    penLine.Dispose();
                    DrawTextStyles dts = DrawTextStyles.None;
                    if (pm.m_attributesThis.pointLabels.richText)
                        dts = DrawTextStyles.RichText;
                    DrawText drawText = new DrawText(pm.m_attributesThis.pointLabels.textColor, xAlign, yAlign, dts);
                    // Labels are painted right after their slice, inside the same
                    // BeginLoop/EndLoop.
                    pm.PaintPointLabel(drawText, pcLabel, new Point(xLabel, yLabel));
                    drawText.Dispose();
                }

                // The angle advances by the signed sweep, so a backward pass walks down from
                // initialAngle.
                current += sweep;
                pm.EndLoop(0, 0);
            }

            if (clipRegion != null) {
                pm.m_gx.Clip = oldClip;
                clipRegion.Dispose();
            }
            // The per-point loop raised m_nValues; it is lowered by points - 1 here, and the
            // current point is set to m_lastPoint.
            pm.m_nValues -= points - 1;
            pm.m_currentPoint = pm.m_lastPoint;
        }

        /// <summary>
        /// Returns true and sets m_currentPoint when the mouse is over a slice of the current
        /// series. The slice is found by turning the mouse into an angle on the same ellipse that
        /// Paint uses.
        /// </summary>
        bool IGalleryTypeHitTest.HitTest(int gallery, PaintMarkBase pm, int mouseX, int mouseY, out IUIObject ownerUI) {
            ownerUI = null;
            if (pm.m_dTotalSeries == 0)
                return false;

            bool show3d = pm.IsFlag(AttributesFlags.Show3D);
            PercLabelInfo labels;
            int centerX, centerY, radiusX, radiusY, depth, separation;
            Rectangle labelArea;
            bool clipLabels;
            CalculateBoundingBoxAndLabelMargin(pm, out labels, out centerX, out centerY, out radiusX, out radiusY,
                out labelArea, out clipLabels, out depth, out separation);
            if (radiusX == 0 || radiusY == 0)
                return false;

            bool exploded = pm.m_attributesThis.sliceSeparation != 0 || pm.IsMulti(MultiFlag.SeparateSlice) || explodingMode != ExplodingMode.None;
            // Screen y grows downward, so it is flipped to make angles increase counter-clockwise.
            int sizeY = centerY - mouseY;
            int sizeX = mouseX - centerX;
            int distance = (int)Math.Sqrt((double)(sizeX * sizeX) + (double)(sizeY * sizeY));
            // The offsets are divided by the radii so the angle matches the ellipse angles used
            // when drawing.
            double angle = GeometryMath.GetAngleDegrees((double)sizeX / (double)radiusX, (double)sizeY / (double)radiusY);
            GeometryMath.NormalizeAngle(ref angle);
            IData data = pm.m_scaleInfo.m_data;

            int rotation = (!exploded && show3d && pm.m_engine3D.Rotated) ? pm.m_engine3D.AngleY : 0;
            // This mirrors Paint's start rules (90 for exploded 3D, otherwise startAngle, minus
            // the 3D rotation), expressed as a positive angle that decreases slice by slice.
            double current = ((exploded && show3d) ? 90 : startAngle) - rotation;
            GeometryMath.NormalizeAngle(ref current);

            int index = 0;
            // The mouse is above the start edge, so the walk first finds the slice that crosses 0
            // degrees. Its sweep is added back and 360 is added, so the loop below continues from
            // that slice.
            if (angle > current) {
                while (current >= 0) {
                    current -= Math.Abs(DataValues.ZeroIfHidden(data.Y[pm.m_currentSeries, index]) / pm.m_dTotalSeries * 360);
                    index++;
                }
                index--;
                current += Math.Abs(DataValues.ZeroIfHidden(data.Y[pm.m_currentSeries, index]) / pm.m_dTotalSeries * 360);
                current += 360;
            }

            for (; index < data.Points; ++index) {
                double value = DataValues.ZeroIfHidden(data.Y[pm.m_currentSeries, index]);
                current -= Math.Abs(value / pm.m_dTotalSeries * 360);
                // The first slice whose far edge passes below the mouse angle contains the mouse
                // direction; only the radius still decides the hit.
                if (current < angle) {
                    int outerRadius;
                    int innerRadius = 0;
                    int offsetX = 0, offsetY = 0;
                    pm.SelectPoint(pm.m_currentSeries, index, false);
                    int explode = AdjustSliceSeparation(pm.m_attributesThis.sliceSeparation, index, data.Points);
                    if (explode != 0) {
                        offsetX = explode * radiusX / 100;
                        offsetY = explode * radiusY / 100;
                    }

                    int pointX, pointY;
                    // The outer limit is the rim at this angle, pushed out by the slice's explode
                    // offset.
                    GeometryMath.GetEllipsePoint(angle, radiusX + offsetX, radiusY + offsetY, 0, 0, out pointX, out pointY);
                    outerRadius = (int)Math.Sqrt((double)(pointX * pointX + pointY * pointY));

                    // For gallery value 13, the doughnut hole share is added to the inner offsets,
                    // so the hole is not a hit.
                    if (gallery == 13) {
                        offsetX += radiusX * doughnutThickness / 100;
                        offsetY += radiusY * doughnutThickness / 100;
                    }
                    // The inner limit is the offset ellipse, so the gap left by exploding and the
                    // hole both miss.
                    if (offsetX != 0 || offsetY != 0) {
                        int innerX, innerY;
                        GeometryMath.GetEllipsePoint(angle, offsetX, offsetY, 0, 0, out innerX, out innerY);
                        innerRadius = (int)Math.Sqrt((double)(innerX * innerX + innerY * innerY));
                    }

                    if (distance <= outerRadius && distance >= innerRadius) {
                        pm.m_currentPoint = index;
                        return true;
                    }
                    // Outside the radii, only the lower half of a 3D pie can still hit, through
                    // its side wall up to depth pixels.
                    if (!pm.IsFlag(AttributesFlags.Show3D) || !(angle >= 180))
                        return false;
                    pm.m_currentPoint = index;
                    return mouseY + (pointY - centerY) <= depth;
                }
            }
            return false;
        }
        void IRequiresAmbient.SetAmbient(IAmbient ambient) {
            this.ambient = ambient;
        }
        #endregion
        #region private helpers
        /// <summary>
        /// Asks the host for a visual repaint; without a host, nothing happens.
        /// </summary>
        void Repaint() {
            if (ambient != null) {
                ambient.Repaint(RepaintFlags.VisualData); 
            }
        }
        void SetFlag(PieOptions flag, bool value) {
            if (value) {
                this.flags |= flag;
            } else {
                this.flags &= ~flag;
            }
            Repaint();
        }
        #endregion

        /// <summary>
        /// Converts this <see cref='DravoTec.WebForms.Galleries.Pie'/> to a human-readable string.
        /// </summary>
        /// <returns>
        /// A <see cref='System.String'/> that represents this <see cref='DravoTec.WebForms.Galleries.Pie'/>.
        /// </returns>
        public override string ToString() {
            // Text set through GetAttr with DesignString takes precedence over the fixed name.
            if(str != null)
                return str;
            return "Pie/Doughnut";
        }

        #region public properties

        /// <summary>
        /// Gets or sets the maximum percentage allowed for the labels margins (0-100 range).
        /// </summary>
        [DravoTec.WebForms.Internal.EldevexDescription("Pie.MaximumLabelMargin"), DefaultValue(70), NotifyParentProperty(true)]
        public int MaximumLabelMargin {
            get {
                return maximumLabelMargin;
            }
            set {
                // Values are clamped to 0 to 100 and, unlike the other setters, no repaint is
                // requested.
                maximumLabelMargin = Math.Max(0, Math.Min(value, 100));
            }
        }
        /// <summary>
        /// Gets or sets whether to use a square aspect ratio.
        /// </summary>
        [DravoTec.WebForms.Internal.EldevexDescription("Pie.Square"), DefaultValue(true), NotifyParentProperty(true)]
        public bool Square {
            get {
                return ((flags & PieOptions.Square2) != 0);
            }
            set {
                // SetFlag sets or clears the bit and then repaints.
                SetFlag(PieOptions.Square2, value);
            }
        }
        /// <summary>
        /// Gets or sets whether to add a shadow or not.
        /// </summary>
        [DravoTec.WebForms.Internal.EldevexDescription("Pie.Shadows"), DefaultValue(false), NotifyParentProperty(true)]
        public bool Shadows {
            get {
                return ((flags & PieOptions.Shadows2) != 0);
            }
            set {
                SetFlag(PieOptions.Shadows2, value);
            }
        }
        /// <summary>
        /// Gets or sets whether to draw the labels inside the slices or not.
        /// </summary>
        [DravoTec.WebForms.Internal.EldevexDescription("Pie.LabelsInside"), DefaultValue(true), NotifyParentProperty(true)]
        public bool LabelsInside {
            get {
                return ((this.flags & PieOptions.LabelsInside2) != 0);
            }
            set {
                SetFlag(PieOptions.LabelsInside2, value);
            }
        }
        /// <summary>
        /// Gets or sets whether to draw connecting lines or not.
        /// </summary>
        [DravoTec.WebForms.Internal.EldevexDescription("Pie.ShowLines"), DefaultValue(true), NotifyParentProperty(true)]
        public bool ShowLines {
            get {
                return ((this.flags & PieOptions.ShowLines2) != 0);
            }
            set {
                SetFlag(PieOptions.ShowLines2, value);
            }
        }
        /// <summary>
        /// Gets or sets the exploding mode.
        /// </summary>
        [DravoTec.WebForms.Internal.EldevexDescription("Pie.ExplodingMode"), DefaultValue(ExplodingMode.None), NotifyParentProperty(true)]
        public ExplodingMode ExplodingMode {
            get {
                return this.explodingMode;
            }
            set {
                // The new mode is read by CalculateBoundingBox, Paint and HitTest when they next
                // run.
                this.explodingMode = value;
                Repaint();
            }
        }
        /// <summary>
        /// Gets or sets the separation between slices in pixels.
        /// </summary>
        [DravoTec.WebForms.Internal.EldevexDescription("Pie.SliceSeparation"), DefaultValue(20), NotifyParentProperty(true)]
        public int SliceSeparation {
            get {
                return this.sliceSeparation;
            }
            set {
                // Not clamped; the value is used as a percentage of the radius.
                this.sliceSeparation = value;
                Repaint();
            }
        }
        /// <summary>
        /// Gets or sets whether to operate in stacked mode or not.
        /// </summary>
        [DravoTec.WebForms.Internal.EldevexDescription("Pie.Stacked"), DefaultValue(false), NotifyParentProperty(true)]
        public bool Stacked {
            get {
                return (flags & PieOptions.Stacked2) != 0;
            }
            set {
                // Stacked changes what GetProperties returns, so the global typeProp is recomputed
                // and a full recalculation is requested besides the repaint from SetFlag.
                SetFlag (PieOptions.Stacked2, value);
                if (ambient != null) {
                    AttributesBase attrs = ambient.GlobalAttributes;
                    attrs.typeProp = attrs.galleryType.GetProperties ( (int) attrs.gallery);
                    ambient.Repaint (RepaintFlags.Calculations | RepaintFlags.Render | RepaintFlags.VisualData);
                }
            }
        }
        /// <summary>
        /// Gets or sets the thickness of the doughnut.
        /// </summary>
        [DravoTec.WebForms.Internal.EldevexDescription("Pie.DoughnutThickness"), DefaultValue(50), NotifyParentProperty(true)]
        public int DoughnutThickness {
            get {
                return doughnutThickness;
            }
            set {
                // Clamped to 0 to 100, since it is a percentage of each radius.
                doughnutThickness = Math.Max(0, Math.Min(value, 100));
                Repaint();
            }
        }
        /// <summary>
        /// Gets or sets the spacing, in pixels, between the pie and its labels.
        /// </summary>
        [DravoTec.WebForms.Internal.EldevexDescription("Pie.LabelLineBreak"), DefaultValue(10), NotifyParentProperty(true)]
        public int LabelLineBreak {
            get {
                return labelLineBreak;
            }
            set {
                // Not clamped; it feeds both the label margins and the leader line length.
                labelLineBreak = value;
                Repaint();
            }
        }
        /// <summary>
        /// Gets or sets the graph's starting angle (0-360).
        /// </summary>
        [DravoTec.WebForms.Internal.EldevexDescription("Pie.StartAngle"), DefaultValue(90), NotifyParentProperty(true)]
        public int StartAngle {
            get {
                return startAngle;
            }
            set {
                // Not normalized here; Paint negates it and GeometryMath.NormalizeAngle handles
                // the angles that follow from it.
                startAngle = value;
                Repaint();
            }
        }
        #endregion public properties
    }
}
