using System.ComponentModel;

namespace DravoTec.WebForms
{
	/// <summary>
	/// Shows the axis a series is plotted against as an expandable object.
	/// </summary>
	public class AxisSelectionConverter : ExpandableObjectConverter
	{
	}

	/// <summary>
	/// Shows the pane a series is painted in as an expandable object.
	/// </summary>
	public class PanesSelectionConverter : ExpandableObjectConverter
	{
	}

	/// <summary>
	/// Edits an array of colours element by element.
	/// </summary>
	public class ColorArrayConverter : ArrayConverter
	{
	}

	/// <summary>
	/// Edits an axis minimum or maximum.
	/// </summary>
	public class MinMaxConverter : DoubleConverter
	{
	}

	/// <summary>
	/// Computes one compacted value of a series from the points start to end, both included.
	/// </summary>
	public delegate double CompactFormulaHandler(IDataArray data, int series, int start, int end);

	/// <summary>
	/// The flags of ImageSettings: b is Interactive, c ExcludeMarkersFromMap.
	/// </summary>
	[System.Flags]
	internal enum s
	{
		None = 0,
		b = 0x1,
		c = 0x2,
	}

	/// <summary>
	/// The type whose namespace heads the names of the chart's embedded resources.
	/// </summary>
	internal sealed class ChartResources
	{
	}
}
