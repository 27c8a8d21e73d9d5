using System;

namespace DravoTec.WebForms.Internal
{
	[Flags]
	public enum TraceFlags
	{
		None = 0,
		Verbose = 1,
		EventLog = 2,
		Url	= 4,
		/// <summary>
		/// Default = 1 | 2 | 4 = 7, every trace target.
		/// </summary>
		Default = Verbose | EventLog | Url,
		// Levels the output settings trace.
		Error = 8,
		Warning = 16,
		Data = 32,
	};
}
