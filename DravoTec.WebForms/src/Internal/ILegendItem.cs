/*
 * A legend box item that also exposes its PointAttributes.
 */
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	public interface ILegendItem : ILegendBoxItem {
		PointAttributes Attributes { get; }
	}
}
