/*
 * A hit test at mouse coordinates; the out UI object is assigned even when the result is false.
 */
namespace DravoTec.WebForms.Internal {
	public interface IGalleryTypeHitTest {
		bool HitTest( int nGallery, PaintMarkBase pms, int xMouse, int yMouse, out IUIObject objHit );

	} // interface IGalleryTypeHitTest

} // DravoTec.WebForms.Internal
