namespace DravoTec.WebForms.Adornments
{
	/// <summary>
	/// An adornment that paints the chart's background.
	/// </summary>
	public interface IBackgroundAdornment
	{
	}
}
