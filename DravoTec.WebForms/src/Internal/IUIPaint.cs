/*
 * Disposable image painter. SetImage supplies an image and size, PaintImage draws one image index,
 * and CalcSize measures the image using a gap.
 */
using System;
using System.Drawing;

namespace DravoTec.WebForms.Internal {
	public interface IUIPaint : IDisposable {
		void SetImage(Image image, int width, int height);
		void PaintImage(IGraphicsEx gx, int imageIndex, HiliteFlags hiliteFlags, CommandStates commandState, ref Rectangle r, ref CommandPaint cmdPaint);
		Size CalcSize(int imageGap);
	};
}
