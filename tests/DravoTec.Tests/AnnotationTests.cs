using System.Drawing;
using DravoTec.WebForms;
using DravoTec.WebForms.Annotation;
using Xunit;

namespace DravoTec.Tests
{
	/// <summary>
	/// Annotation objects used through the extension's public classes, as a page builds them.
	/// </summary>
	public class AnnotationTests
	{
		/// <summary>
		/// A text annotation with no font of its own, added before the extension is attached to a
		/// chart, has no font to fit its text with yet: it is added, and the fit is done once the
		/// chart gives it the default font.
		/// </summary>
		[Fact]
		public void TextAnnotation_AddedBeforeChartIsAttached_IsAddedAndFittedOnAttach()
		{
			Annotations annotations = new Annotations();
			AnnotationText note = new AnnotationText("Peak demand");

			annotations.List.Add(note);

			Assert.Equal(1, annotations.List.Count);
			annotations.Chart = new Chart();
			Assert.True(note.Width > 20, "Width " + note.Width);
			Assert.True(note.Height > 5, "Height " + note.Height);
		}

		/// <summary>
		/// Flip mirrors a polygon in place, about the centre of its own bounds.
		/// </summary>
		[Fact]
		public void Polygon_Flip_MirrorsVerticesInPlace()
		{
			AnnotationPolygon polygon = new AnnotationPolygon(new Point[] { new Point(100, 50), new Point(140, 50), new Point(120, 90) });

			polygon.Flip(false);
			Assert.Equal(new Point[] { new Point(140, 50), new Point(100, 50), new Point(120, 90) }, (Point[])polygon.Vertices);

			polygon.Flip(true);
			Assert.Equal(new Point[] { new Point(140, 90), new Point(100, 90), new Point(120, 50) }, (Point[])polygon.Vertices);
		}
	}
}
