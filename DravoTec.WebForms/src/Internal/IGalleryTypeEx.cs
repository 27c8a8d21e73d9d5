/*
 * Adds to IGalleryType rectangle-adjusting scale resizing, per-series activation with an
 * IDualData, data conversion and a wizard validation override.
 */
using System.Windows.Forms;
using System.Drawing;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	public interface IGalleryTypeEx : IGalleryType {
		bool ScaleResize( int nGallery, IGraphicsEx gx, ref Rectangle pRect, bool printing );
		bool CanActivate(int nGallery, int nSeries);
		void Activate(int nGallery, bool bActivate, int nSeries, IDualData chartData);
		bool ConvertData(int nGallery);		
		void OverrideWizardValidation(ValidationInfo validationInfo);
	}

}
