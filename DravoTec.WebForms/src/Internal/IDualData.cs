/*
 * Exposes Data and RawData, a DualData switch, and scale and random-data preparation.
 */
namespace DravoTec.WebForms.Internal {
	public interface IDualData {
		IDataEx Data { get; }
		IDataEx RawData { get; }
		bool DualData { get; set; }
		bool RecalculateScaleIfNeeded();
		void PrepareRandomDataIfNeeded();
	}
}
