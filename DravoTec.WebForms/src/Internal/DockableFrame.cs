/*
 * Paints docked bars into a frame rectangle, giving each visible bar that accepts frame-client
 * painting a strip along its docked edge. The space left over shrinks after each bar, so later
 * bars stack inward. The outside rectangle lives in a plain field exposed through the property.
 */
namespace DravoTec.WebForms.Internal {

	public sealed class DockableFrame : DockableFrameCore {
		internal System.Drawing.Rectangle OutsideRect;

		public DockableFrame(IFrameClient frameClient): base(frameClient) {
		}

		public override System.Drawing.Rectangle OutsideRectangle {
			get {
				return this.OutsideRect;
			}
			set {
				this.OutsideRect = value;
			}
		}

		public override void PostAdd(IDockableBar bar) {
		}

		public override PaintBar PaintInClient(IGraphicsEx gx, ref System.Drawing.Rectangle r, PaintBar paint) {
			return PaintBar.Background;
		}

		/// <summary>
		/// Bars are laid out in collection order. For example, a 100-wide r with a left bar of
		/// width 20 leaves X+20 and width 80 for the next bar. Because r is a value parameter, the
		/// caller's rectangle is unchanged.
		/// </summary>
		public void PaintBars(System.Drawing.Rectangle r, PaintBar paint, ref PaintInfo paintInfo) {
			foreach (IDockableBar bar in this.Bars) {
				if (bar.Visible && bar.PaintTest(PaintBar.FrameClient)) {
					paintInfo.r = r;
					switch (bar.Dock) {
						case DravoTec.WebForms.DockArea.Left:
							paintInfo.r.Width = bar.Width;
							break;
						case DravoTec.WebForms.DockArea.Top:
							paintInfo.r.Height = bar.Height;
							break;
						case DravoTec.WebForms.DockArea.Right:
							paintInfo.r.X = r.Right - bar.Width;
							paintInfo.r.Width = bar.Width;
							break;
						case DravoTec.WebForms.DockArea.Bottom:
							paintInfo.r.Y = r.Bottom - bar.Height;
							paintInfo.r.Height = bar.Height;
							break;
						// Other dock values get the whole remaining rectangle and do not shrink
						// it.
						default:
							break;
					}
					paintInfo.rClient = paintInfo.r;
					bar.Paint(paint, ref paintInfo);
					DockableFrame.ReduceRectangle(bar, ref r);
				}
			}
		}

		static void ReduceRectangle(IDockableBar bar, ref System.Drawing.Rectangle r) {
			DravoTec.WebForms.DockArea dock = bar.Dock;
			int size;
			// Edge bars subtract their width or height, and Left or Top also shift the origin.
			if (dock != DravoTec.WebForms.DockArea.Top && dock != DravoTec.WebForms.DockArea.Bottom) {
				if (dock != DravoTec.WebForms.DockArea.Left && dock != DravoTec.WebForms.DockArea.Right)
					return;
				size = bar.Width;
				if (dock == DravoTec.WebForms.DockArea.Left)
					r.X += size;
				r.Width -= size;
			} else {
				size = bar.Height;
				if (dock == DravoTec.WebForms.DockArea.Top)
					r.Y += size;
				r.Height -= size;
			}
		}
	}
}
