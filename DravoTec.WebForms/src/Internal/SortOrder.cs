/*
 * Two sort directions. Ascending is zero, so it is what an uninitialized SortOrder field holds.
 */
using System.Xml.Serialization;
using System.Web.Caching;
using System.Web;
using System.Web.UI;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	internal enum SortOrder
	{
		Ascending = 0x00000000,
		Descending = 0x00000001
	}
} // DravoTec.WebForms.Internal
