using System;

namespace DravoTec.WebForms.Internal {
	/// <summary>
	/// Records which plot margins are already in use.
	/// </summary>
	[Flags]
	public enum UsedMargins {
		Left		= 0x0001,		// Left
		Top			= 0x0002,		// Top
		Right		= 0x0004,		// Right
		Bottom		= 0x0008,		// Bottom
	};
}
