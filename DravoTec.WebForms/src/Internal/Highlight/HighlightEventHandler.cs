namespace DravoTec.WebForms.Internal.Highlight {
	// delegates
	public delegate void HighlightEventHandler(object sender, HighlightEventArgs e);
}
