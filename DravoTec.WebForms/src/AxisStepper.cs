namespace DravoTec.WebForms
{
	/// <summary>
	/// Lays out the ticks and labels of an axis: widens the range and rounds the step to values
	/// that suit the scale, finds the first tick and walks from tick to tick, and formats a label.
	/// </summary>
	internal interface AxisStepper
	{
		/// <summary>
		/// True while the stepper lays out the axis itself, so a fixed Min and Max set the range
		/// it steps through.
		/// </summary>
		bool IsActive();
		void AdjustRange(ref double min, ref double max);
		void AdjustStep(double range, ref double step, ref double minorStep);
		/// <summary>
		/// Starts a walk at value for ticks step apart counted from origin; the result is the
		/// distance from value to the first tick.
		/// </summary>
		double GetFirstStep(double value, double origin, double step, ref bool centered);
		/// <summary>
		/// The distance from value to the next tick, with whether data lies there and whether the
		/// tick gets a label.
		/// </summary>
		double GetNextStep(double value, double limit, out bool hasData, out bool showLabel, ref double next);
		string Format(double value, ValueFormat format);
	}

	/// <summary>
	/// An axis stepped by the sizes in Axis.CustomSteps, used in turn and then again from the
	/// first; the labels and range are those of a numeric axis.
	/// </summary>
	internal sealed class CustomStepScale : LogarithmicAxisScale
	{
		private readonly double[] steps;
		private int index;

		public CustomStepScale(Axis axis, double[] steps) : base(axis, null, 0)
		{
			this.steps = steps;
		}

		public override double GetFirstStep(double value, double origin, double step, ref bool centered)
		{
			index = 0;
			return base.GetFirstStep(value, origin, step, ref centered);
		}

		public override double GetNextStep(double value, double limit, out bool hasData, out bool showLabel, ref double next)
		{
			hasData = false;
			showLabel = true;
			if (steps.Length == 0)
				return base.GetNextStep(value, limit, out hasData, out showLabel, ref next);
			double step = steps[index];
			index = (index + 1) % steps.Length;
			next = value + step;
			return step;
		}
	}
}
