using System.Drawing.Drawing2D;
using System.IO;
using DravoTec.WebForms;
using Xunit;

namespace DravoTec.Tests
{
	/// <summary>
	/// Chart parts that work without drawing: point patterns and saving a user's view.
	/// </summary>
	public class ChartPartsTests
	{
		static Chart CreateChart()
		{
			Chart chart = new Chart();
			chart.Gallery = Gallery.Bar;
			chart.Data.Series = 2;
			chart.Data.Points = 4;
			for (int p = 0; p < 4; p++)
			{
				chart.Data[0, p] = 10 + p;
				chart.Data[1, p] = 20 - p;
			}
			return chart;
		}

		[Fact]
		public void SeriesPattern_FollowsThePatternSetForAllSeries()
		{
			Chart chart = CreateChart();
			chart.AllSeries.Pattern = HatchStyle.Cross;

			Assert.Equal(HatchStyle.Cross, chart.Series[1].Pattern);
		}

		[Fact]
		public void PersonalizeSave_HandsTheViewToTheHandler()
		{
			Chart chart = CreateChart();
			Stream saved = null;
			chart.Personalized += (sender, e) =>
			{
				if (e.Action == PersonalizeAction.Save)
					saved = e.Stream;
			};

			chart.Personalize.Save();

			Assert.NotNull(saved);
			Assert.True(saved.Length > 0);
		}
	}
}
