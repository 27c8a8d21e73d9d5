/*
 * Groups a ResourceSet, a MemoryStream and a BinaryReader. Because this is a struct with reference
 * fields, every copy points to the same three objects, so closing one copy's stream closes it for
 * all.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Web.Caching;
using System.Web;
using System.Web.UI;
using System.Resources;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	internal struct ResourceBundle
	{
		internal ResourceSet Resources;
		internal MemoryStream Buffer;
		internal BinaryReader Reader;
	}
} // DravoTec.WebForms.Internal
