/*
 * Looks up a string by type and key. The flags pass by reference, so the lookup can both read and
 * change the caller's ElementFlags.
 */
using System;
using System.Xml.Serialization;
using System.Web.Caching;
using System.Web;
using System.Web.UI;
using System.Resources;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	internal interface IResourceLookup {
		string LookupString(Type type, string key, ref ElementFlags flags);
	}
} // DravoTec.WebForms.Internal
