namespace DravoTec.WebForms.Internal {
	/// <summary>
	/// An item that the legend box and the data grid show.
	/// </summary>
	public interface ILegendBoxItem {
	}

	/// <summary>
	/// A source of legend box items.
	/// </summary>
	public interface ILegendBoxItemCollection {
	}
}
