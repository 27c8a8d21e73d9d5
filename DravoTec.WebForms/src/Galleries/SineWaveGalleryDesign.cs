using System;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Galleries {
	sealed internal class SineWaveGalleryDesign : IGalleryDesign {
		double gs, gt;

		public SineWaveGalleryDesign() {
		}

		void IGalleryDesign.GetRandomData(double[] data, Random rand, int s, int ss, int i, int ii) {
			int ss0 = ss == 1 ? 2 : ss;
			// Product of sine and cosine lies in [-1,1], so (1+p)/2 maps into [0,1] and the value
			// stays within [gs,gt]. A single series is treated as two so the divisor is never zero.
			data[0] = gs + (1 + Math.Sin(s * 2 * Math.PI / (ss0 - 1)) * Math.Cos((i + 5) * 2 * Math.PI / (ss0 - 1))) * (gt - gs) / 2;
		}

		/// <summary>
		/// Stores the bounds GetRandomData scales into; call this first or values span zero.
		/// </summary>
		void IGalleryDesign.SetRange(double min, double max) {
			gs = min;
			gt = max;
		}

		int IGalleryDesign.DesiredSeries {
			get {
				return -1;
			}
		}

		int IGalleryDesign.DesiredPoints {
			get {
				return -1;
			}
		}

		string IGalleryDesign.GetLabel(int s) {
			return null;
		}
	}
}
