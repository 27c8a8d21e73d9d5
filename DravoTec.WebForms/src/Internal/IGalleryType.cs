/*
 * A gallery contract keyed by gallery number that provides a series count, properties, attributes
 * and Paint. Paint returns a series and a point through out parameters.
 */
using System.Windows.Forms;

using DravoTec.WebForms.Internal;


namespace DravoTec.WebForms.Internal {
	public interface IGalleryType {
		int GetNumSeries(int nGallery);
		GalleryProp GetProperties(int nGallery);
		object GetAttr(int nGallery, GalleryAttribute nAttr, object objParam, PaintMarkBase pms);
		void Paint(int nGallery, PaintMarkBase pms, out int pnChangeSeries, out int pnChangePoint);
		void Reset();
	}
}
