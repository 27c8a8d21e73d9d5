/*
 * A resizable data array. SetSize takes series and point counts, and series can be reordered,
 * removed or shifted.
 */
namespace DravoTec.WebForms.Internal {
	public interface IDataArrayEx : IDataArray {
		void SetSize(int seriesCount, int pointCount, bool allocHidden);
		void ReorderSeries(int[] order);
		void RemoveSeries(int seriesIndex);
		void ShiftData(int offset);
		IDataEx Data { get; set; }
		CompactFormulaHandler CompactFormula { get; set; }
		void Clear();
	};
}
