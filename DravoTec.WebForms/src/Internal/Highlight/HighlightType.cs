/*
 * Item kinds passed with an item to GetState and CanHighlight; the values run from Series = 0 to
 * Unknown = 10.
 */
namespace DravoTec.WebForms.Internal.Highlight {
	public enum HighlightType {
		Series,
		Point,
		SeriesPoint,
		Axis,
		AxisValue,
		AxisSection,
		AxisSectionText,
		Attributes,
		CustomGridLine,
		Pane,
		Unknown
	};

}
