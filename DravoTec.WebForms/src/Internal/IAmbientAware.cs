namespace DravoTec.WebForms.Internal {
	/// <summary>
	/// An object that is set up once its ambient is known.
	/// </summary>
	public interface IAmbientAware {
		void Initialize();
	}
}
