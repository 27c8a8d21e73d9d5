namespace DravoTec.WebForms.Internal {
	/// <summary>
	/// A collection that is told when a collection editor has finished with it.
	/// </summary>
	public interface ICollectionEditable {
		void EndEdit();
	}
}
