/*
 * Numbered option values that IResourceLookup.LookupString takes by reference. The enum has no
 * [Flags] attribute. Option1 through Option28 and a few later members are single bits, but from
 * Option32 on, most values combine bits. For example, Option32 = 0x00300000 = Option29 | Option31.
 */
using System.Xml.Serialization;
using System.Web.Caching;
using System.Web;
using System.Web.UI;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	internal enum ElementFlags {
		Option1 = 0x00000001,
		Option2 = 0x00000002,
		Option3 = 0x00000004,
		Option4 = 0x00000008,
		Option5 = 0x00000010,
		Option6 = 0x00000020,
		Option7 = 0x00000040,
		Option8 = 0x00000080,
		Option9 = 0x00000100,
		Option10 = 0x00000200,
		Option11 = 0x00000400,
		Option12 = 0x00000800,
		Option13 = 0x00001000,
		Option14 = 0x00002000,
		Option15 = 0x00004000,
		Option16 = 0x00008000,
		Option17 = 0x00010000,
		Option18 = 0x00020000,
		Option19 = 0x00040000,
		Option20 = 0x00080000,
		Option21 = 0x00100000,
		/// <summary>
		/// Option22 and Option28 are both 0x40000000, so comparisons and ToString cannot tell them
		/// apart.
		/// </summary>
		Option22 = 0x40000000,
		Option23 = 0x01000000,
		Option24 = 0x02000000,
		Option25 = 0x08000000,
		Option26 = 0x10000000,
		Option27 = 0x20000000,
		Option28 = 0x40000000,
		/// <summary>
		/// Option21, Option29 and Option30 all hold 0x00100000 and compare equal.
		/// </summary>
		Option29 = 0x00100000,
		Option30 = 0x00100000,
		Option31 = 0x00200000,
		Option32 = 0x00300000,
		Option33 = 0x00400000,
		Option34 = 0x00500000,
		Option35 = 0x00600000,
		Option36 = 0x00700000,
		Option37 = 0x00800000,
		Option38 = 0x00900000,
		Option39 = 0x00A00000,
		Option40 = 0x00B00000,
		Option41 = 0x00C00000
	}
} // DravoTec.WebForms.Internal
