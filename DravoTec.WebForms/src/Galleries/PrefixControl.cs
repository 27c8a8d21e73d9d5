using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;

namespace DravoTec.WebForms.Galleries
{
	/// <summary>
	///		Implements a gallery prefix control.
	/// </summary>
    [ToolboxItem(false)]
    public class PrefixControl : Control
	{
		// methods:

		/// <summary>
		///		Default constructor.
		/// </summary>
		public PrefixControl()
		{
		}
	}
}
