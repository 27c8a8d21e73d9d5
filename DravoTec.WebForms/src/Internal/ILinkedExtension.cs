/*
 * Holds a Chart reference and a ChartId string, both settable.
 */
namespace DravoTec.WebForms.Internal {
	public interface ILinkedExtension {
		Chart Chart { get; set; }
		string ChartId { get; set; }
	};
}
