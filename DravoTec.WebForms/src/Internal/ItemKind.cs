/*
 * Four sequential values from 0 to 3, not bit flags. OR-ing two values yields another member, for
 * example Second | Third equals Fourth.
 */
using System.Xml.Serialization;
using System.Web.Caching;
using System.Web;
using System.Web.UI;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	internal enum ItemKind
	{
		First = 0x00000000,
		Second = 0x00000001,
		Third = 0x00000002,
		Fourth = 0x00000003
	}
} // DravoTec.WebForms.Internal
