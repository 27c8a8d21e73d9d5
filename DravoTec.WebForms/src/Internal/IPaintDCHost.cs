namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// Turns a painted object into its UI object for hit-testing and menus.
	/// </summary>
	public interface IPaintDCHost
	{
		IUIObject BuildUIObject(object obj);
	}
}
