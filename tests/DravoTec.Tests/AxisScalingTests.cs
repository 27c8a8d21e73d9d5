using DravoTec.WebForms;
using Xunit;

namespace DravoTec.Tests
{
	/// <summary>
	/// The rule the value axis of a chart rests on: auto-scaling takes the data range, ForceZero
	/// pulls the minimum to 0, and the ends are widened to the coarsest multiples of a power of
	/// ten that add no more than a tenth to the span.
	/// </summary>
	public class AxisScalingTests
	{
		static Axis ScaleFor(bool forceZero, params double[] values)
		{
			Chart chart = new Chart();
			chart.AxisY.ForceZero = forceZero;
			chart.Data.Series = 1;
			chart.Data.Points = values.Length;
			for (int p = 0; p < values.Length; p++)
				chart.Data[0, p] = values[p];
			chart.Data.RecalculateScale();
			return chart.AxisY;
		}

		[Theory]
		[InlineData(12, 37, 0, 40)]     // 0..37 widened to tens: 40 adds less than a tenth
		[InlineData(10, 35, 0, 35)]     // tens would give 40, more than a tenth over 35
		[InlineData(103, 187, 0, 200)]
		[InlineData(0.2, 0.73, 0, 0.8)]
		[InlineData(-5, 17, -5, 17)]    // the range already holds 0
		public void AutoScale_WithForceZero(double low, double high, double expectedMin, double expectedMax)
		{
			Axis axis = ScaleFor(true, low, high, (low + high) / 2);
			Assert.Equal(expectedMin, axis.Min, 10);
			Assert.Equal(expectedMax, axis.Max, 10);
		}

		[Fact]
		public void AutoScale_WithoutForceZero_KeepsTheDataMinimum()
		{
			Axis axis = ScaleFor(false, 101, 139, 120);
			Assert.Equal(100, axis.Min, 10);
			Assert.Equal(140, axis.Max, 10);
		}

		[Fact]
		public void DefaultAxis_ForcesZero()
		{
			Assert.True(new Chart().AxisY.ForceZero);
		}
	}
}
