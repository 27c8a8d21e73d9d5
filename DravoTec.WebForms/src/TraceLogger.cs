/*
 * Writes formatted messages to the current request's ASP.NET trace, but only when a request exists
 * and tracing is on; Info uses Trace.Write and the other levels use Trace.Warn.
 */
#define SERVER

namespace DravoTec.WebForms
{
	using System.Globalization;
	using System.Diagnostics;
	using System.Web;

	/// <summary>
	/// Handling of the Asp.Net tracing infrastructure
	/// </summary>
	internal static class TraceLogger
	{
		const string prefix = "DravoTec ";

		/// <summary>
		/// Calls compile in only where SERVER is defined at the call site.
		/// </summary>
		[Conditional("SERVER")]
		public static void WriteTrace(LogLevel ts, string text, params object[] pars)
		{
			HttpContext context = System.Web.HttpContext.Current;
			// Without a current request, the message is dropped silently.
			if (context != null)
			{
				if (context.Trace.IsEnabled)
				{
					// Any level other than Info or Warning is labelled "Error".
					if (ts == LogLevel.Info)
						context.Trace.Write(prefix + "Info", string.Format(CultureInfo.CurrentCulture, text, pars));
					else
						context.Trace.Warn(prefix + ((ts == LogLevel.Warning)? "Warning": "Error"), 
							string.Format(CultureInfo.CurrentCulture, text, pars));
				}
			}
		}
	}

}
