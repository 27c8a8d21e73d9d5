/*
 * The client area inside a frame, extending IFrameAmbient. LayoutClient runs with a
 * LayoutClientState, PaintClient draws into a rectangle passed by reference, and GetAdornmentInfo
 * can change the AdornmentInfo it receives.
 */
using System.Drawing;

using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	public enum LayoutClientState {
		PreLayout,
		Layout,
		PreLayoutPaint,
		LayoutPaint
	};

	public interface IFrameClient : IFrameAmbient {
		void LayoutClient( BarLayoutEventArgs args, LayoutClientState layoutState );
		void GetAdornmentInfo( ref AdornmentInfo info );
		void PaintClient( PaintBar paint, IGraphicsEx gx, ref Rectangle r );
	} // interface IFrameClient

} //DravoTec.WebForms.Internal
