/*
 * Each license state is a separate bit starting at 1, and no member is zero.
 */
using System;

namespace DravoTec.WebForms.Internal {
	[Flags]
	public enum LicenseTypes {
		Invalid = 1 << 0,
		Trial	= 1 << 1,
		Local	= 1 << 2,
		Expired	= 1 << 3,
	};
}
