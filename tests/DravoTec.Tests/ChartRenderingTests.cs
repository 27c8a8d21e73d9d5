using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Web.UI.WebControls;
using DravoTec.WebForms;
using DravoTec.WebForms.Annotation;
using DravoTec.WebForms.Internal;
using Xunit;

namespace DravoTec.Tests
{
	public class ChartRenderingTests
	{
		static Chart CreateChart()
		{
			Chart chart = new Chart();
			chart.Width = new Unit(320);
			chart.Height = new Unit(200);
			chart.Gallery = Gallery.Bar;
			chart.Data.Series = 2;
			chart.Data.Points = 6;
			for (int p = 0; p < 6; p++)
			{
				chart.Data[0, p] = 10 + 5 * p;
				chart.Data[1, p] = 40 - 4 * p;
			}
			return chart;
		}

		[Fact]
		public void RenderToStream_WritesPngOfTheChartSize_WithImageTag()
		{
			Chart chart = CreateChart();
			Annotations annotations = new Annotations();
			annotations.Chart = chart;
			AnnotationText note = new AnnotationText("Peak");
			note.Left = 40; note.Top = 30; note.Width = 80; note.Height = 24;
			annotations.List.Add(note);

			MemoryStream png = new MemoryStream();
			StringWriter map = new StringWriter();
			StringWriter tag = new StringWriter();
			chart.RenderToStream(png, map, tag);

			byte[] bytes = png.ToArray();
			Assert.True(bytes.Length > 8);
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { bytes[0], bytes[1], bytes[2], bytes[3] });
			using (Bitmap image = new Bitmap(new MemoryStream(bytes)))
			{
				Assert.True(image.RawFormat.Equals(ImageFormat.Png));
				Assert.Equal(new Size(320, 200), image.Size);
			}
			Assert.Contains("<img", tag.ToString());
			Assert.Contains("WIDTH=\"320px\"", tag.ToString());
			Assert.Contains("<map", map.ToString());
		}

		/// <summary>
		/// No licence is installed here, so the licence check keeps the data out of the picture:
		/// the chart paints its background (BackColor) inside its border and the plot stays empty.
		/// </summary>
		[Fact]
		public void Render_WithoutLicence_PaintsBackgroundAndBorderButNoData()
		{
			Chart chart = CreateChart();
			chart.BackColor = Color.FromArgb(255, 240, 200);

			MemoryStream png = new MemoryStream();
			chart.RenderToStream(png, null, null);

			using (Bitmap image = new Bitmap(new MemoryStream(png.ToArray())))
			{
				Color inside = image.GetPixel(300, 180);
				Assert.Equal(chart.BackColor.ToArgb(), inside.ToArgb());
				// The border runs along the edge in a colour other than the background.
				Assert.NotEqual(chart.BackColor.ToArgb(), image.GetPixel(2, 100).ToArgb());
				// The bars of the data would fill the middle of the plot; unlicensed it stays
				// background.
				Assert.Equal(chart.BackColor.ToArgb(), image.GetPixel(200, 150).ToArgb());
			}
		}

		/// <summary>
		/// Unlicensed the chart adds no point labels, so the organizer is driven the way the marker
		/// painter drives it (Reset, AddLabel per point, DrawLabels, DisposeLabels): an arranged
		/// render of two labels, then a render where only the first point is left.
		/// </summary>
		[Fact]
		public void PointLabelOrganizer_AfterPointsAreRemoved_DrawsNoLabelOfARemovedPoint()
		{
			PointLabelOrganizer organizer = new PointLabelOrganizer();
			organizer.AutoArrange = true;
			using (Font font = new Font(FontFamily.GenericSansSerif, 10))
			{
				RenderLabels(organizer, font, "First", "Second");
				using (Bitmap image = RenderLabels(organizer, font, "First"))
				{
					// The second label sat around (200, 100); nothing may be drawn there now.
					for (int x = 160; x < 260; x++)
						for (int y = 70; y < 130; y++)
							Assert.Equal(Color.White.ToArgb(), image.GetPixel(x, y).ToArgb());
				}
			}
		}

		static Bitmap RenderLabels(PointLabelOrganizer organizer, Font font, params string[] labels)
		{
			BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
			Bitmap image = new Bitmap(320, 200);
			using (Graphics g = Graphics.FromImage(image))
			using (GraphicsEx gx = new GraphicsEx(g, false))
			{
				g.Clear(Color.White);
				typeof(PointLabelOrganizer).GetMethod("Reset", flags).Invoke(organizer, null);
				for (int i = 0; i < labels.Length; i++)
				{
					DrawText text = new DrawText(Color.Black, StringAlignment.Center, StringAlignment.Far);
					typeof(PointLabelOrganizer).GetMethod("AddLabel", flags).Invoke(organizer,
						new object[] { text, labels[i], new Point(40 + 160 * i, 50 * (i + 1)), 0, font, null, null });
				}
				typeof(PointLabelOrganizer).GetMethod("DrawLabels", flags).Invoke(organizer, new object[] { gx, false });
				typeof(PointLabelOrganizer).GetMethod("DisposeLabels", flags).Invoke(organizer, null);
			}
			return image;
		}

		/// <summary>
		/// A border that shows a title on its left side asks the chart for it: it gets the last
		/// title docked to the left.
		/// </summary>
		[Fact]
		public void BorderTitle_IsTheLastTitleDockedLeft()
		{
			Chart chart = CreateChart();
			TitleDockable first = new TitleDockable("First");
			first.Dock = DockArea.Left;
			first.BackColor = Color.Red;
			TitleDockable last = new TitleDockable("Last");
			last.Dock = DockArea.Left;
			last.BackColor = Color.Blue;
			chart.Titles.Add(first);
			chart.Titles.Add(last);

			using (Bitmap image = new Bitmap(60, 100))
			using (Graphics graphics = Graphics.FromImage(image))
			{
				Rectangle bounds = new Rectangle(0, 0, 60, 100);
				((IAdornmentHost)chart).DrawElement(new GraphicsEx(graphics), AdornmentElement.BackObjectLeft, ref bounds);

				Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(30, 2).ToArgb());
			}
		}
	}
}
