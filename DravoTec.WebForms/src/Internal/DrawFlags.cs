/*
 * Five single-bit drawing options, 0x01 through 0x10, that combine with bitwise OR; no member is
 * zero, so an empty set must be written as a cast 0.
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
	internal enum DrawFlags {
		Outline = 0x00000001,
		Fill = 0x00000002,
		Shadow = 0x00000004,
		Highlight = 0x00000008,
		Border = 0x00000010
	}
} // DravoTec.WebForms.Internal
