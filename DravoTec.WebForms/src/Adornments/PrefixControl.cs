using System.ComponentModel;
using System.Web.UI;

namespace DravoTec.WebForms.Adornments
{
	/// <summary>
	///		Implements an adornment prefix control; the designer registers the tag prefix of the
	///		adornment types through it.
	/// </summary>
	[ToolboxItem(false)]
	public class PrefixControl : Control
	{
		public PrefixControl()
		{
		}
	}
}
