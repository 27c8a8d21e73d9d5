/*
 * Draws each point of a series as a lone marker at its 3D marker position, with no lines between
 * points. A highlighted point gets the point attributes worked out for the Lines gallery.
 */
namespace DravoTec.WebForms.Galleries
{
	public sealed class Scatter : DravoTec.WebForms.Internal.IGalleryType
	{
		void DravoTec.WebForms.Internal.IGalleryType.Reset()
		{
		}

		int DravoTec.WebForms.Internal.IGalleryType.GetNumSeries( int series)
		{
			// Each series counts as one, whatever index is passed.
			return 1;
		}

		DravoTec.WebForms.Internal.GalleryProp DravoTec.WebForms.Internal.IGalleryType.GetProperties( int series)
		{
			return (DravoTec.WebForms.Internal.GalleryProp.Horz | DravoTec.WebForms.Internal.GalleryProp.Marker | DravoTec.WebForms.Internal.GalleryProp.XY | DravoTec.WebForms.Internal.GalleryProp.Centered | DravoTec.WebForms.Internal.GalleryProp.Axis);
		}

		object DravoTec.WebForms.Internal.IGalleryType.GetAttr( int series, DravoTec.WebForms.Internal.GalleryAttribute attribute, object value, DravoTec.WebForms.Internal.PaintMarkBase paintMark)
		{
			if ( attribute == DravoTec.WebForms.Internal.GalleryAttribute.Highlight)
			{
				// Only Highlight gets an answer; any other attribute returns null.
				return DravoTec.WebForms.Chart.GetPointAttributes( DravoTec.WebForms.Gallery.Lines, value);
			}
			return null;
		}

		void DravoTec.WebForms.Internal.IGalleryType.Paint( int series, DravoTec.WebForms.Internal.PaintMarkBase paintMark, out int result, out int step)
		{
			// The marker is drawn only when painting is on and no clipping flag is set, so clipped
			// points are skipped.
			if (paintMark.m_bPaint && paintMark.m_clippedFlags == 0)
			{
				paintMark.DrawMarker( paintMark.m_p3DMarker.x, paintMark.m_p3DMarker.y, paintMark.m_p3DMarker.z);
			}
			result = 0;
			step = 1;
		}

		public override string ToString()
		{
			return "Scatter";
		}
	}
}
