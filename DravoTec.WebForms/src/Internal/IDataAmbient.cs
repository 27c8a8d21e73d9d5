/*
 * Extends IAmbient with calls that take or report on an IData. They cover value fitting against an
 * axis, change and size-change notices, axis scale adjust and reset, point invalidation and
 * plot-area scrolling. They also cover data-source column lookup and reading from an
 * IDataProvider. ISite is exposed for design-time use through ChangeDataSourceAtDesignTime.
 */
using System.ComponentModel;

namespace DravoTec.WebForms.Internal {
	public interface IDataAmbient : IAmbient {
		bool FitNewValue(Axis axis, int series, int point, double value);
		void DataChanged(IData data);
		void DataSizeChanged(IData data);
		void AdjustAxesScale();
		void ResetAxesScale();
		SeriesAttributesCollection GetSeriesAttributes(IData data);
		ILabelCollection GetValuesLegend(IData data, bool keys);
		void InvalidatePoint(int pointIndex, GalleryProp typeProp, bool invalidatePrevious, bool includeLegend, int extraDistance);
		void ScrollPlotArea(int increment, bool scrollLabels, bool useStep);
		void SetData(DataValues data);
		ISite Site { get; }
		void ChangeDataSourceAtDesignTime();
		PropertyDescriptorCollection CurrentDataSourceColumns { get; }
		PropertyDescriptorCollection GetDataSourceColumns(object dataSource);
		void ReadFromDataProvider( IDataProvider dataProvider );
		bool IsSeriesStacked(int series);
		void RemoveSeriesAttributes(int series);
	}
}
