namespace DravoTec.WebForms.Internal {
	/// <summary>
	/// An item of a label-aware collection: it has a text and knows the owner to tell of changes.
	/// </summary>
	public interface ILabelItem {
		string Text { get; set; }
		void SetOwner(ILabelTextOwner owner);
	}

	/// <summary>
	/// The owner of labelled items; an item reports its new text at its index.
	/// </summary>
	public interface ILabelTextOwner {
		void a(int index, string text);
	}
}
