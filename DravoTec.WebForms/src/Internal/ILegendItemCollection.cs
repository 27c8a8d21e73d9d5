/*
 * A legend item collection. BeforeLoop, NextItem and AfterLoop each take a PaintMarkBase.
 * BeforeLoop can change continousMarker through ref, and NextItem returns bool with the key text,
 * legend text, item and index as out values. GetTextExtent returns the total size and gives the
 * key size separately.
 */
using System.Drawing;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms.Internal {
	public interface ILegendItemCollection : ILegendBoxItemCollection {
		bool ShowInLegend{ get; }
		bool HasKeyLegends { get; }
		int CountVisible();
		bool DrawLine(PaintMarkBase pms);
		void BeforeLoop(PaintMarkBase pms, bool inverted, bool currentViewOnly, ref bool continousMarker);
		bool NextItem(PaintMarkBase pms, bool includeHidden, out string keyText, out string legendText, out ILegendBoxItem item, out int itemIndex);
		void AfterLoop(PaintMarkBase pms);
		bool GetHighlightArgs(Chart chart, int item, HighlightEventArgs args);
		Size GetTextExtent(IGraphicsEx gx, Font font, out bool freshSize, out Size sizeKey);
		ILabelCollection Labels { get; }
	}
}
