/*
 * Scales a numeric axis either linearly, with round tick steps and range ends, or logarithmically
 * when the axis has a LogBase, where the tick step is multiplied by the base at each power.
 * AdjustRange and AdjustStep settle the bounds and steps first. GetFirstStep then seeds unitStep,
 * and GetNextStep advances it while walking the ticks.
 */
using System;

namespace DravoTec.WebForms
{
	internal class LogarithmicAxisScale : AxisDataCursor, AxisStepper
	{
		public LogarithmicAxisScale(Axis axis, IDataArray data, int index) : base(axis, data, index)
		{
		}

		public bool IsActive()
		{
			return true;
		}

		public virtual void AdjustRange(ref double min, ref double max)
		{
			bool forceZero = (ownerAxis.Style & AxisStyles.ForceZero) != 0;
			double logBase = ownerAxis.LogBase;
			// With a log base, min rounds down and max rounds up to whole exponents of the base,
			// and ForceZero sets min to zero instead.
			if (logBase != 0)
			{
				if (forceZero)
					min = 0;
				else
					min = Math.Pow(logBase, GeometryMath.FloorWithTolerance(ownerAxis.ToLog(min)));
				max = Math.Pow(logBase, GeometryMath.CeilingWithTolerance(ownerAxis.ToLog(max)));
				return;
			}

			if (forceZero)
			{
				if (min > 0)
					min = 0;
				if (max < 0)
					max = 0;
			}

			double range = Math.Abs(max - min);
			if (range == 0)
				return;

			// Starts from the power of ten at the range's magnitude and tries ever finer units
			// until the rounded span is within 110% of the range. Min 3 and max 87 give unit 10,
			// rounding to 0 and 90; 90 is within 92.4, so one pass suffices. With ForceZero only
			// max is rounded.
			int exponent = (int)GeometryMath.FloorWithTolerance(Math.Log10(range));
			double newMin = min;
			double newMax = max;
			do
			{
				double unit = Math.Pow(10, exponent);
				newMax = GeometryMath.CeilingWithTolerance(max / unit) * unit;
				if (!forceZero)
					newMin = GeometryMath.FloorWithTolerance(min / unit) * unit;
				exponent--;
			}
			while (Math.Abs(newMax - newMin) > 1.1 * range);

			min = newMin;
			max = newMax;
		}

		public virtual void AdjustStep(double range, ref double step, ref double minorStep)
		{
			AxisFormat format = ownerAxis.LabelsFormat.Format;
			int decimals = AdjustDecimals(format, ownerAxis.LabelsFormat.Decimals);
			// The unit is the power of ten taken from log10 of the range minus 0.5: a range of 100
			// gives exponent 1 and unit 10, so a step of 23 rounds up to 30.
			int exponent = (int)GeometryMath.FloorWithTolerance(Math.Log10(range) - 0.5);
			double unit = Math.Pow(10, exponent);
			double precision = Math.Pow(10, decimals);
			double newStep = GeometryMath.CeilingWithTolerance(step / unit) * unit;

			// If rounding up added more than a tenth of the range, a unit ten times smaller is
			// tried, unless that unit falls to the label precision.
			if (newStep - step > 0.1 * range)
			{
				unit /= 10;
				if (unit > Math.Pow(10, -decimals))
					newStep = GeometryMath.CeilingWithTolerance(step / unit) * unit;
			}

			if ((ownerAxis.Style & AxisStyles.AutoMinorStep) == 0)
			{
				minorStep = 0;
			}
			else if (newStep >= 2 * step)
			{
				minorStep = newStep / 10;
			}
			else
			{
				// The leading digit chooses the minor step: 30 with unit 10 gives digit 3 and a
				// minor step of 10. A leading 1 is read as 10 of the next smaller unit, so a step
				// of 10 gives a minor step of 2.
				int digit = (int)GeometryMath.FloorWithTolerance(newStep / unit);
				if (digit == 1)
				{
					digit = 10;
					unit /= 10;
				}

				if (digit <= 5)
					minorStep = 1;
				else if (digit == 6 || digit == 8 || digit == 10)
					minorStep = 2;
				else if (digit == 7)
					minorStep = 7;
				else if (digit == 9)
					minorStep = 3;

				minorStep = minorStep * unit;
			}

			if ((ownerAxis.Style & AxisStyles.AllowHalf) != 0 && newStep >= step * 2 && newStep > 2 / precision)
				newStep /= 2;

			// Both steps are rounded up to the label decimals, so ticks match the printed
			// precision.
			step = GeometryMath.CeilingWithTolerance(newStep * precision) / precision;
			minorStep = GeometryMath.CeilingWithTolerance(minorStep * precision) / precision;
		}

		public virtual double GetFirstStep(double value, double origin, double step, ref bool centered)
		{
			InitializeData();
			unitStep = Math.Abs(step);
			value = SeekValue(value, origin);

			if ((ownerAxis.Style & AxisStyles.AutoFirstLabel) == 0)
				return 0;

			if (ownerAxis.LogBase != 0)
			{
				// On a log axis the step grows with each power of the base from the origin, and
				// tick placement is left to GetNextStep.
				unitStep *= Math.Pow(ownerAxis.LogBase, value - origin);
				return 0;
			}

			double first = Math.Ceiling(value / unitStep) * unitStep;
			return AdvanceCursor(true, first - value, ref first);
		}

		public virtual double GetNextStep(double value, double limit, out bool hasData, out bool showLabel, ref double next)
		{
			showLabel = true;
			hasData = HasData();
			value = GetEffectiveValue(value);
			double logBase = ownerAxis.LogBase;

			if (logBase != 0)
			{
				// Passing the next power raises the step by the base: with base 10 and step 1,
				// value 10 gives 11 > 10.1, so the step becomes 10. From 1 to 9 only the value
				// equal to the step gets a label, unless ShowIntermediateLogLabels is set.
				if (value + unitStep > unitStep * logBase + unitStep / logBase)
				{
					unitStep *= logBase;
					showLabel = true;
				}
				else
				{
					showLabel = value == unitStep || (ownerAxis.Style & AxisStyles.ShowIntermediateLogLabels) != 0;
				}
			}

			return AdvanceCursor(false, unitStep, ref next);
		}

		protected override double TransformValue(double value)
		{
			return value + unitStep;
		}

		public virtual string Format(double value, ValueFormat format)
		{
			return format.FormatNumber(value);
		}

		private int AdjustDecimals(AxisFormat format, int decimals)
		{
			// Percent labels get two more decimals. Scientific labels lose one per digit of the
			// larger bound's magnitude: 5000 gives ceil(log10 5000) - 1 = 3 fewer.
			if (format == AxisFormat.Percentage)
			{
				decimals += 2;
			}
			else if (format == AxisFormat.Scientific)
			{
				double largest = Math.Max(Math.Abs(ownerAxis.Min), Math.Abs(ownerAxis.Max));
				int magnitude = (int)(Math.Ceiling(Math.Log10(largest)) - 1);
				decimals -= magnitude;
			}
			return decimals;
		}
	}
}
