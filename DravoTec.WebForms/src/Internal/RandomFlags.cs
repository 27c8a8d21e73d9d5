/*
 * Options for IDataEx.RandomIfNeeded: None, or the Invalidate bit.
 */
using System;
namespace DravoTec.WebForms.Internal {

	[Flags]
	public enum RandomFlags {
		None					= 0x0000,
		Invalidate				= 0x0001,
    };
}
