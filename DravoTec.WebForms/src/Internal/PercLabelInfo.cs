/*
 * Holds a format, label collection, count and size together with a StringBuilder. Copies of this
 * struct share the same builder and collection.
 */
using System.Drawing;
using System.Text;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	public struct PercLabelInfo {
		public StringBuilder m_sb;
		public string m_sFormat;
		public ILabelCollection m_pLabel;
		public int m_nLabelCount;
		public Size m_szSizeLabel;
	}
}
