namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// Sent by a frame around the painting of one of its bars.
	/// </summary>
	public class BarPaintEventArgs : System.EventArgs
	{
	}
}
