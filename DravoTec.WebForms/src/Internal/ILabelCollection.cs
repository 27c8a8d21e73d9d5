/*
 * Indexed string labels. GetTextExtent measures them with a font and reports through out whether
 * the size is fresh.
 */
using System.Windows.Forms;
using System.Drawing;

namespace DravoTec.WebForms.Internal {
	public interface ILabelCollection {
		string this[int index] { get; set; }
		Size GetTextExtent(IGraphicsEx gx, Font font, bool setFont, out bool fresh);
		int Count{ get; }
		int CountNotEmpty { get; }
		bool IsEmpty { get; }
		void Clear();
	}
}
