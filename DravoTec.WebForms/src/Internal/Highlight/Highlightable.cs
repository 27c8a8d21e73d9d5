/*
 * Results of CanHighlight; each value is a separate bit, and no member is zero.
 */
using System;

namespace DravoTec.WebForms.Internal.Highlight {
	[Flags]
	public enum Highlightable {
		No				= 1 << 0,
		Yes				= 1 << 1,
		Unknown			= 1 << 2,
	};

}
