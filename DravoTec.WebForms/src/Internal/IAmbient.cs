using System;
using System.Drawing;
using System.Globalization;

namespace DravoTec.WebForms.Internal {
	/// <summary>
	/// The chart as its parts (axes, panes, series, bars, collections) see it.
	/// </summary>
	public interface IAmbient : IFrameAmbient, ILinkHost {
		bool ShowPropertiesDialog(object focused, int pageIndex);
		void SetFocus();
		CultureInfo Culture { get; }
		bool DesignMode { get; }
		Command GetCommand(CommandId id);
		Color GetDefaultSeriesColor(int series);
		Color GetPaletteColor(int index);
		void GetSeriesAxes(int series, out AxisX axisX, out AxisY axisY);
		string GetStringFromTable(string key);
		AttributesBase GlobalAttributes { get; }
		/// <summary>
		/// True when the page handles clicks on the chart, so links call back.
		/// </summary>
		bool HasEvent { get; }
		bool HasExtensions { get; }
		bool IsSeriesVisible(int series);
		ILegendItemCollection[] LegendBoxItems { get; }
		void PrepareGraphics(IGraphicsEx gx);
		void ReloadLegendBox();
		void Repaint(RepaintFlags flags);
		void ReplaceAxis(Axis previous, Axis value);
		bool RightToLeft { get; }
		ScaleInfoBase ScaleInfo { get; }
		void UpdateScaleInfo(IGraphicsEx gx, bool constrain, Rectangle bounds);
	}
}
