using System;
namespace DravoTec.WebForms.Internal
{
	[Flags]
	public enum SmoothFlags
	{
		None		= 0,
		Fill		= 1,
		Border		= 2,
		Text		= 4,
		TextSystem = 8,
		/// <summary>
		/// Default = 1 | 2 | 8 = 11: fill, border and system text, but not Text.
		/// </summary>
		Default		= Fill | Border | TextSystem,
		// Names the chart code uses; DataText is text smoothing.
		Antialias = Fill | Border,
		DataText = Text,
		Patterns = 0x10,
		ComplexStripes = 0x20,
		Annotations = 0x40,
		Adornments = 0x80,
		ChartObject = 0x100,
	}
}
