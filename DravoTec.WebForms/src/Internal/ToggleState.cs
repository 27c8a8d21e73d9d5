/*
 * Off is zero and so is the value of any uninitialized ToggleState; On is one.
 */
using System.Xml.Serialization;
using System.Web.Caching;
using System.Web;
using System.Web.UI;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	internal enum ToggleState
	{
		Off = 0x00000000,
		On = 0x00000001,
	}
} // DravoTec.WebForms.Internal
