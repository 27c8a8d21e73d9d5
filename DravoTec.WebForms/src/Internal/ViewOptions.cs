/*
 * View option bits. Hidden and Shown are separate bits, so a value can carry both or neither, and
 * each must be tested on its own.
 */
using System;
using System.Xml.Serialization;
using System.Web.Caching;
using System.Web;
using System.Web.UI;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	[Flags]
	internal enum ViewOptions
	{
		Hidden = 0x0001,
		Shown = 0x0002,
		Outlined = 0x0004,
		Marked = 0x0008,
		Labeled = 0x0010,
		Gridded = 0x0020
	}
} // DravoTec.WebForms.Internal
