using System.IO;
using DravoTec.WebForms;
using DravoTec.WebForms.DataProviders;
using Xunit;

namespace DravoTec.Tests
{
	/// <summary>
	/// Data handling of the chart core (DravoTec.WebForms): value storage, X values and the text data provider.
	/// </summary>
	public class ChartDataTests
	{
		[Fact]
		public void AggressiveAllocation_FarPointIsStored()
		{
			Chart chart = new Chart();
			chart.Data.AggressiveAllocation = true;
			chart.Data.Series = 1;
			chart.Data[0, 300] = 42;
			Assert.Equal(42, chart.Data[0, 300]);
		}

		[Fact]
		public void XValues_UnsharingKeepsEverySeries()
		{
			Chart chart = new Chart();
			chart.Data.Series = 2;
			chart.Data.Points = 3;
			for (int p = 0; p < 3; p++)
			{
				chart.Data.X[0, p] = p;
				chart.Data.X[1, p] = 10 + p;
			}
			chart.Data.X.Shared = false;
			Assert.Equal(12, chart.Data.X[1, 2]);
		}

		[Fact]
		public void TextProvider_HeaderOnlyInputReadsNoPoints()
		{
			Chart chart = new Chart();
			chart.DataSourceSettings.DataSource = new TextProvider(new StringReader("Month\tSales\r\n"));
			chart.DataSourceSettings.ReloadData();
			Assert.Equal(0, chart.Data.Points);
		}
	}
}
