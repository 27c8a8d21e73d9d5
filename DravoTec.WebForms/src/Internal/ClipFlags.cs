/*
 * Three independent clip bits; Both is its own bit 0x0004, so Left | Right (0x0003) never equals
 * Both.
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
	internal enum ClipFlags
	{
		Left = 0x0001,
		Right = 0x0002,
		Both = 0x0004
	}
} // DravoTec.WebForms.Internal
