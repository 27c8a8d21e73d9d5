namespace DravoTec.WebForms.Internal {
	/// <summary>
	/// An object that a data provider can be handed to.
	/// </summary>
	public interface IAssignDataProvider {
		IDataProvider DataProvider { set; }
	}
}
