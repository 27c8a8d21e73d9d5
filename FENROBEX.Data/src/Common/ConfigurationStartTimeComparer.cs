using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Common
{
	/// <summary>
	/// The comparer class, that compare configurations by start time.
	/// <typeparam name="T">Type of Value in configuration</typeparam>
	/// </summary>
	internal class ConfigurationStartTimeComparer<T> : IComparer<Configurations.ConfigurationValues.ConfigurationValueAndTimes<T>>
	{
		/// <summary>
		/// Compares the specified configuration objects.
		/// </summary>
		/// <param name="x">The first configuration object.</param>
		/// <param name="y">The second configuration object.</param>
		/// <returns>1 - if first start time more then last one; -1 - not more; 0 - equals.</returns>
		public int Compare(Configurations.ConfigurationValues.ConfigurationValueAndTimes<T> x, Configurations.ConfigurationValues.ConfigurationValueAndTimes<T> y)
		{
			// StartTime must be comparable with == and >; a null x or y throws.
			if (x.StartTime == y.StartTime)
			{
				return 0;
			}
			else if (x.StartTime > y.StartTime)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		}
	}
}
