/*
 * Layout option bits in two groups: layout behaviour in the low bits, and output mode (Print,
 * PrintLike, Interactive) from 0x1000 up.
 */
using System;
namespace DravoTec.WebForms.Internal {
	[Flags]
	public enum LayoutFlag {
		None				= 0x0000,
		FullLayout			= 0x0001,
		NoVisible			= 0x0002,
		ClientImage			= 0x0004,		
		BuiltinBorder		= 0x0008,
		IgnoreBars			= 0x0010,

		Print				= 0x1000,
		PrintLike			= 0x2000,
		Interactive			= 0x4000,
    };
}
