/*
 * Highlight mode bits. StateMask (On | Dimmed | Url = 7) isolates the state from the Transition,
 * GlobalChange and Immediate bits.
 */
using System;

namespace DravoTec.WebForms.Internal.Highlight {
	[Flags]
	public enum HighlightModes {
		None				= 0,

		On					= 1 << 0,
		Dimmed				= 1 << 1,
		Url					= 1 << 2,

		StateMask			= On|Dimmed|Url,

		Transition			= 1 << 8,
		GlobalChange		= 1 << 9,

		Immediate			= 1 << 16,
		UrlCheck			= Immediate,

    };
}
