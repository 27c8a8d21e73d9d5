/*
 * Extends IData with clearing, rescaling, random fill driven by RandomFlags, per-value sizing and
 * fitting, and reordering and shifting. Compaction is exposed as a flag, a factor and another
 * IDataEx.
 */
namespace DravoTec.WebForms.Internal {
	public interface IDataEx : IData {
		void Clear();
		void RecalculateScale();
		void RandomIfNeeded(RandomFlags flags);
		void AdjustSize(IDataArrayEx dataArray, int seriesIndex, int pointIndex);
		void FitNewValue(int seriesIndex, int pointIndex, bool isXValue, double value);
		bool CommitChanges();
		void ReorderSeries(int[] order);
		void ShiftData(int offset);
		bool Compacted { get; }
		double CompactedBy { get; }
		IDataEx CompactedData { get; }
	} // interface IDataEx

} //DravoTec.WebForms.Internal
