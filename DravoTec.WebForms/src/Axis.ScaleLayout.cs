using System;
using System.Drawing;

namespace DravoTec.WebForms {
	public abstract partial class Axis: AxisSectionBase, Internal.IPersistable, Internal.ILegendItemCollection, Internal.IUIObject, Internal.IScrollBarContainer, Internal.IRequiresAmbient, Internal.IRequiresIndex, System.IDisposable {

		/// <summary>
		/// Picks the tick step for an auto-step axis and, on horizontal axes with automatic label
		/// layout, the label orientation that gives the smallest step. Returns early for hidden
		/// axes, fixed steps, an invalid data minimum or a log axis.
		/// </summary>
		internal void LayoutTicks(Internal.ScaleInfoBase scaleInfo, Internal.IGraphicsEx graph, int maxSize, bool applyMargins)
		{
			double range;
			Size labelSize;
			bool hasLabels;
			AxisStyles axisStyle;
			int actualSize;

			if(baseOffset <= 0.0d)
				baseOffset = 0.0d;
			if((styles & AxisStyles.Hide) != 0)
				return;
			if(!IsAutoStep)
				return;
			if(!IsValidValue(dataMin))
				return;

			// On a log axis the step is a power of the base at the order of the data minimum, e.g.
			// base 10 and a minimum of 350 give floor(log10 350) = 2 and a step of 100.
			if(logBase != 0.0d) {
				labelAngle2 = -System.Math.Pow(logBase, System.Math.Floor(ToLog(dataMin)));
				return;
			}

			// Padding and end inset are taken off first so that labels are fitted only into the
			// span the scale is drawn on.
			if(applyMargins)
				maxSize -= bottomPadding + endInset;

			if(labelFormatter == null)
				UpdateSections(scaleInfo);

			if(labelFormatter.IsActive() && !autoScale) {
				if(!IsValidValue(maxValue) || !IsValidValue(minValue))
					return;
				range = maxValue - minValue;
			}
			else if(autoScale)
				range = System.Math.Abs(scaleMax - scaleMin);
			else
				range = System.Math.Abs(dataMax - dataMin);

			// With no room left the whole range becomes a single step.
			if(maxSize < 0) {
				labelAngle2 = -System.Math.Abs(range);
				return;
			}

			range = FitLabelSpacing(scaleInfo, range, maxSize);
			if(range == 0.0d) {
				labelAngle2 = 0.0d;
				return;
			}

			// The label size is measured once and reused for every orientation that is tried
			// below.
			Internal.ILabelCollection labelCollection = ResolveLabels(graph, false, out labelSize);
			hasLabels = !labelCollection.IsEmpty;
			// The style and angle are saved so that a repaint is requested only when trying the
			// orientations actually changed them.
			axisStyle = styles;
			actualSize = labelAngle;

			// Each pass starts from one level of horizontal text so that a layout left by an
			// earlier run does not carry over.
			if((styles & AxisStyles.AutoLabelLayout) != 0)
				ApplyLabelOrientation(AxisStateKind.Unset);

			ComputeStepSize(scaleInfo, range, maxSize, labelSize, hasLabels);

			if(IsHorizontal(scaleInfo) && (styles & AxisStyles.AutoLabelLayout) != 0 && hasLabels) {
				AxisStateKind bestState = AxisStateKind.Unset;
				double bestStep = System.Math.Abs(labelAngle2);
				// Each orientation from Minimal up to, but not including, Extended is tried. A
				// state is kept only when its step is strictly smaller than the best step so far, so
				// on a tie the earlier state stays.
				for(AxisStateKind state = AxisStateKind.Minimal; state < AxisStateKind.Extended; state++) {
					ApplyLabelOrientation(state);
					ComputeStepSize(scaleInfo, range, maxSize, labelSize, hasLabels);
					if(System.Math.Abs(labelAngle2) < bestStep) {
						bestState = state;
						bestStep = System.Math.Abs(labelAngle2);
					}
				}
				// Applying Unset when no state won brings back the plain layout.
				ApplyLabelOrientation(bestState);
				ComputeStepSize(scaleInfo, range, maxSize, labelSize, hasLabels);
				if(styles != axisStyle || actualSize != labelAngle)
					Repaint(repaintFlags);
			}
		}

		/// <summary>
		/// Works out how many labels fit along the scale, turns that count into a step and stores
		/// it as a negative in labelAngle2. Where baseOffset is not positive, the minor step goes
		/// into baseOffset, also as a negative.
		/// </summary>
		private void ComputeStepSize(Internal.ScaleInfoBase scaleInfo, double range, int scaleSize, Size labelSize, bool hasLabels) {
			bool horizontal = IsHorizontal(scaleInfo);
			int gap = scaleInfo.LogicalToPhysical((int)Font.Size);

			// Two label rows hold twice as many labels, so the usable length is doubled and the
			// gap between labels is halved.
			if((styles & AxisStyles.Show2Levels) != 0 && (!scaleInfo.m_rotatedView || !horizontal)) {
				scaleSize *= 2;
				gap /= 2;
			}

			labelSize.Width += gap;
			labelSize.Height = (int)(labelSize.Height * heightFactor);
			if(labelAngle != 0)
				RotateSize(horizontal, ref labelSize, labelAngle);

			int count;
			// In a rotated view the axis length is projected, and the count uses the projected X
			// span. Unless the axis is horizontal with rotated text, the Y span is also used,
			// whichever allows more labels.
			if(scaleInfo.m_rotatedView) {
				Internal.Point3D point = new Internal.Point3D();
				point.z = 0;
				point.y = 0;
				point.x = 0;
				System.Drawing.Point tail = scaleInfo.m_engine3D.Project(ref point);
				if(horizontal)
					point.x = scaleSize;
				else
					point.y = scaleSize;
				System.Drawing.Point head = scaleInfo.m_engine3D.Project(ref point);
				count = System.Math.Abs(head.X - tail.X) / labelSize.Width;
				if(!horizontal || (styles & AxisStyles.RotateText) == 0)
					count = System.Math.Max(System.Math.Abs(head.Y - tail.Y) / labelSize.Height, count);
			}
			else
				count = scaleSize / (horizontal ? labelSize.Width : labelSize.Height);

			// A count of zero is treated as one, so the step is never wider than the whole range.
			// For example, a range of 100 with 7 labels gives 14.29, raised to minStep if minStep
			// is larger.
			double minorStep = System.Math.Abs(range / System.Math.Max(count, 1));
			minorStep = System.Math.Max(minorStep, minStep);
			double step = minorStep;

			if(!hasLabels && (styles & AxisStyles.RoundStep) != 0)
				labelFormatter.AdjustStep(range, ref step, ref minorStep);

			// A zero step from AdjustStep marks both values as -1.
			if(step == 0.0d) {
				baseOffset = labelAngle2 = -1.0d;
				return;
			}

			// The step is rounded up to a whole number of bars, e.g. a step of 2.3 with a bar
			// width of 0.5 becomes 2.5.
			if(barWidth != 1.0d)
				step = GeometryMath.CeilingWithTolerance(step / barWidth) * barWidth;

			// With text labels the step is also rounded up to a multiple of labelSpacing, and the
			// minor step is set equal to it.
			if(hasLabels || labelSpacing != 1.0d)
				minorStep = step = GeometryMath.CeilingWithTolerance(step / labelSpacing) * labelSpacing;

			labelAngle2 = -step;
			if(baseOffset <= 0.0d)
				baseOffset = -minorStep;
		}

		internal Internal.RepaintFlags AffectedMargins
		{
			get {
				return repaintFlags;
			}
		}

		private void ApplyLabelOrientation(AxisStateKind state) {
			switch(state) {
				case AxisStateKind.Minimal:
					styles |= AxisStyles.Show2Levels;
					labelAngle = 0;
					break;

				case AxisStateKind.Unset:
					styles &= ~AxisStyles.Show2Levels;
					labelAngle = 0;
					break;

				case AxisStateKind.Partial:
					styles &= ~AxisStyles.Show2Levels;
					labelAngle = 45;
					break;

				case AxisStateKind.Full:
					styles &= ~AxisStyles.Show2Levels;
					labelAngle = 90;
					break;
			}
		}

		/// <summary>
		/// Swaps both min/max pairs, which an inverted axis needs so that its minimum holds the
		/// larger value.
		/// </summary>
		private void NormalizeRanges() {
			DrawingHelper.SwapDoubles(ref minValue, ref maxValue);
			DrawingHelper.SwapDoubles(ref dataMin, ref dataMax);
		}

		/// <summary>
		/// Widens the current range so that it holds the value
		/// </summary>
		/// <param name="value">A new value we want to map to this axis</param>
		/// <returns>true - if the range was changed, false otherwise</returns>
		internal bool ExpandRange(double value) {
			bool mapped = false;
			if((styles & AxisStyles.AutoScale) == 0)
				return false;
			if(DataValues.IsHiddenValue(value))
				return false;

			// On an inverted axis minValue holds the top of the range and maxValue the bottom. A
			// pair still in normal order, or still unset, is swapped before it is compared.
			if((styles & AxisStyles.Inverted) != 0) {
				if(minValue < maxValue || minValue == double.MaxValue)
					NormalizeRanges();
				if(value < maxValue) {
					maxValue = value;
					mapped = true;
				}
				if(value > minValue) {
					minValue = value;
					mapped = true;
				}
			}
			else {
				if(value < minValue) {
					minValue = value;
					mapped = true;
				}
				if(value > maxValue) {
					maxValue = value;
					mapped = true;
				}
			}

			return mapped;
		}

		internal ValueFormat GetActiveValueFormat() {
			if(altValueFormat == null)
				return valueFormat;
			else
				return altValueFormat;
		}

		/// <summary>
		/// Fills in the minumum and maxumum values on the Axis
		/// </summary>
		/// <param name="minValue">Minimum mapped to this Axis</param>
		/// <param name="maxValue">Maximum mapped to this Axis</param>
		internal void GetRange(out double minValue, out double maxValue, bool correctMinMax) {
			// Without correction the raw scale bounds are returned, possibly in log units and
			// reversed. With correction they are linear and ordered low to high.
			if(!correctMinMax) {
				minValue = scaleMin;
				maxValue = scaleMax;
			}
			else if(scaleMin < scaleMax) {
				minValue = ToLinear(scaleMin);
				maxValue = ToLinear(scaleMax);
			}
			else {
				minValue = ToLinear(scaleMax);
				maxValue = ToLinear(scaleMin);
			}
		}

		private void UpdateScaleFactor(int sizePix, bool applyMargins) {
			if(applyMargins)
				sizePix -= bottomPadding + endInset;
			// An empty data set or a zero-width scale gets one pixel per unit, so the mapping
			// never divides by zero.
			if(dataMin == double.MaxValue || scaleMax == scaleMin)
				calculatedPixelsPerUnitValue = 1.0d;
			else
				calculatedPixelsPerUnitValue = sizePix / (scaleMax - scaleMin);
		}

		/// <summary>
		/// Converts a logical value to the physical coordinate on the Axis
		/// </summary>
		/// <param name="scaleInfo">Scaling information object</param>
		/// <param name="dValue">the double value to convert to physical coordinates (pixel)</param>
		/// <returns>Position in pixels</returns>
		protected internal virtual int ValueToPixel(Internal.ScaleInfoBase scaleInfo, double dValue) {
			// The 0.5 makes the int cast round to nearest. The clamp to about 2^30 keeps the cast
			// and the sign multiply within int range.
			double pixel = (ToLog(dValue)-scaleMin)*calculatedPixelsPerUnitValue + 0.5;
			if(pixel > 1073741823)
				pixel = 1073741823;
			else if(pixel < -1073741824)
				pixel = -1073741824;
			// Padding is added after the clamp, so positions can run just past that bound.
			pixel += bottomPadding;

			return isVertical ?
				scaleInfo.m_minYPix + scaleInfo.m_ySign * (int)pixel :
				scaleInfo.m_minXPix + scaleInfo.m_xSign * (int)pixel ;
		}

		/// <summary>
		/// Converts a physical pixel coordinate to a data value on the Axis
		/// </summary>
		/// <param name="scaleInfo">Scaling parameters</param>
		/// <param name="xyPixel">pixel position on the <c>Axis</c></param>
		/// <returns>value</returns>
		protected internal virtual double PixelToValue (Internal.ScaleInfoBase scaleInfo, int xyPixel) {
			double value;
			if(isVertical)
				value = (xyPixel - scaleInfo.m_minYPix - scaleInfo.m_ySign * bottomPadding) / (calculatedPixelsPerUnitValue * scaleInfo.m_ySign) + scaleMin;
			else
				value = (xyPixel - scaleInfo.m_minXPix - scaleInfo.m_xSign * bottomPadding) / (calculatedPixelsPerUnitValue * scaleInfo.m_xSign) + scaleMin;

			// Reverses ValueToPixel and converts a log position back to a linear value.
			return ToLinear(value);
		}

		/// <summary>
		/// Converts a logarithmic value specified for this axis to its "real" non logged value
		/// </summary>
		/// <param name="value">A logarithmic value from this Axis</param>
		/// <returns>A value in "real" non-log form</returns>
		internal double ToLinear(double value) {
			if(logBase == 0.0d)
				return value;
			if(logBase == System.Math.E)
				return System.Math.Exp(value);
			return System.Math.Pow(logBase, value);
		}

		/// <summary>
		/// Computes a value of a normal value in log form according to the axis base
		/// </summary>
		/// <param name="value">A non-logarithmic value we want to convert into log form</param>
		/// <returns>A logarithmic value</returns>
		internal double ToLog(double value) {
			if(logBase == 0.0d)
				return value;
			// Zero or negative values have no logarithm, so they map to minus the format's decimal
			// count.
			if(value <= 0.0d)
				return -valueFormat.Decimals;
			if(logBase == 10.0d)
				return System.Math.Log10(value);
			if(logBase == System.Math.E)
				return System.Math.Log(value);
			return DrawingHelper.LogBase(value, logBase);
		}

		/// <summary>
		/// Records which margin of the chart this axis occupies.
		/// </summary>
		/// <param name="scaleInfo">Scaling parameters</param>
		internal void ApplyRepaintFlags(Internal.ScaleInfoBase scaleInfo) {
			bool hor = IsHorizontal(scaleInfo);
			bool farSide = IsFarSide(scaleInfo);
			if(farSide)
				repaintFlags = hor ? Internal.RepaintFlags.Top : Internal.RepaintFlags.Right;
			else
				repaintFlags = hor ? Internal.RepaintFlags.Bottom : Internal.RepaintFlags.Left;

			valueFormat.AffectedMargins = repaintFlags;
			if(altValueFormat != null)
				altValueFormat.AffectedMargins = repaintFlags;
		}

		private void SetMargins(int padding, int inset) {
			bottomPadding = padding;
			endInset = inset;
		}

		internal void PaintAxis(Internal.ScaleInfoBase scaleInfo, Internal.IGraphicsEx graph, ref Rectangle bounds, Internal.RepaintFlags flags) {
			ApplyRepaintFlags(scaleInfo);
			// Bounds are changed only when this axis's margin is among those being repainted.
			if((repaintFlags & flags) != 0) {
				UpdateScaleRange(scaleInfo);
				DrawingHelper.ApplyRepaintOffset(ref bounds, repaintFlags, GetAdjustedSize(scaleInfo, graph));
				if(customGridLines != null)
					customGridLines.ExpandBounds(scaleInfo, this, flags, ref bounds, graph);
			}
		}

		private void RequestLayoutRepaint() {
			Repaint(repaintFlags | Internal.RepaintFlags.Layout | Internal.RepaintFlags.Scale);
		}

		internal int GetAdjustedSize(Internal.ScaleInfoBase scaleInfo, Internal.IGraphicsEx graph) {
			// An axis with no valid range takes up no margin.
			if(!HasValidRange())
				return 0;
			Rectangle[] margins = scaleInfo.GetMarginsArray();
			return BuildPaintInfo(scaleInfo,graph,scaleInfo.IsFlag(Internal.AttributesFlags.Show3D),margins).adjustedSize;
		}

		internal Internal.ILabelCollection GetLabels() {
			Internal.ILabelCollection result = null;
			// Key labels take priority over ordinary labels unless they are empty. With
			// IgnoreLabels, or with neither collection present, a new empty collection is
			// returned, so callers never get null.
			if((styles & AxisStyles.IgnoreLabels) == 0) {
				result = keyLabels;
				if(keyLabels == null || keyLabels.IsEmpty)
					result = labels;
			}

			if(result != null)
				return result;

			return LabelFactory.GetInstance();
		}

		Internal.ILabelCollection ResolveLabels(Internal.IGraphicsEx graph, bool ignoreBestfit, out Size labelSize) {
			Internal.ILabelCollection labelCollection = GetLabels();
			Size textSize;
			bool fitted;

			if(!labelCollection.IsEmpty)
				textSize = labelCollection.GetTextExtent(graph, Font, true, out fitted);
			else
				textSize = MeasureLabels(graph,Font,ignoreBestfit);

			// A small pad of 2 pixels in width and 1 in height is added around the measured text.
			labelSize = new Size(textSize.Width + 2, textSize.Height + 1);

			return labelCollection;
		}

		Size MeasureValue(Internal.IGraphicsEx graph, Font font, double minValue, double maxValue, ValueFormat dataLabelFormat) {
			string mString;
			SizeF size;
			// When the first value is invalid the second is used in its place. When both are
			// invalid the size is empty.
			if(!IsValidValue(minValue))
				minValue = maxValue;
			if(IsValidValue(minValue)) {
				mString = dataLabelFormat.FormatNumber(minValue * labelSpacing / barWidth);
				size = graph.MeasureString(mString, font);
				return size.ToSize();
			}
			return new Size(0, 0);
		}

		/// <summary>
		/// Gets the size of the text possibly rendered on this axis.
		/// </summary>
		/// <param name="graph">A device context to measure text on</param>
		/// <param name="font">Font to use for font size calculation</param>
		/// <param name="ignoreBestfit">Should the active value format be used?</param>
		/// <returns>The size of the text part of the axis</returns>
		internal Size MeasureLabels(Internal.IGraphicsEx graph, Font font,bool ignoreBestfit) {
			ValueFormat mFormat;
			Size textSize1, textSize2;
			if(ignoreBestfit)
				mFormat = GetActiveValueFormat();
			else
				mFormat = valueFormat;

			if(mFormat.IsDateTime)
				return MeasureLabels(graph, font, mFormat);
			// Both ends of the range are measured and the larger width and height are kept, since
			// either end may give the widest label.
			textSize1 = MeasureValue(graph, font, dataMax, maxValue, mFormat);
			textSize2 = MeasureValue(graph, font, dataMin, minValue, mFormat);
			return new Size(Math.Max(textSize2.Width, textSize1.Width), Math.Max(textSize2.Height, textSize1.Height));
		}
	}
}
