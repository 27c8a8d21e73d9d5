/*
 * Side bits in which Vertical (Up | Down = 3) and Horizontal (Left | Right = 12) are combined
 * masks.
 */
namespace DravoTec.WebForms.Internal
{
	using System;

	[Flags]
	public enum Outside {
		None		= 0x00,
		Up			= 0x01,
		Down		= 0x02,
		Vertical	= 0x03,
		Left		= 0x04,
		Right		= 0x08,
		Horizontal	= 0x0C,
		// Names the painters use.
		kNone = None,
		Bottom = Down,
	};

} //DravoTec.WebForms.Internal
