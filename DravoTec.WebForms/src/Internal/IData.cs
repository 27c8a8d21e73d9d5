/*
 * Chart data exposed as the Y, X and YFrom arrays, settable series and point counts, and
 * hidden-value checks. The per-series and per-point totals return a combined value and also give
 * the positive and negative sums through out parameters. The real-time offsets and GetPointIndex
 * map point numbers and offsets to indexes.
 */
namespace DravoTec.WebForms.Internal {
	public interface IData {
		IDataArray Y { get; }
		IDataArray X { get; }
		IDataArray YFrom { get; }
		SeriesAttributesCollection GetSeriesAttributes();
		ILabelCollection GetValuesLegend(bool keys);
		double GetSeriesTotal(int seriesIndex, out double totalPossitive, out double totalNegative);
		double GetPointTotal(int pointIndex, out double totalPossitive, out double totalNegative);
		bool IsHidden(int seriesIndex, int pointIndex);

		int Series { get; set; }
		int Points { get; set; }
		int RealTimeDataOffset { get; }
		int RealTimeLabelOffset { get; }
		int RealTimeHeadPosition { get; }

		int GetPointIndex(int point);
		int GetPointIndexFromOffset(int offset);

		bool InterpolateHidden { get; }

		void SuspendUpdate();
		void ResumeUpdate();
	} // interface IData

} //DravoTec.WebForms.Internal
