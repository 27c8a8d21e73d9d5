using System;
using System.ComponentModel;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// A property description kept in the chart's string table under a key such as
	/// "Axis.ScaleUnit". The text is looked up on first use; a key the table lacks is shown as it
	/// is.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class EldevexDescriptionAttribute : DescriptionAttribute
	{
		private bool resolved;

		public EldevexDescriptionAttribute(string key) : base(key)
		{
		}

		public override string Description
		{
			get
			{
				if (!resolved)
				{
					resolved = true;
					string text = Chart.GetResourceString(DescriptionValue);
					if (text != null)
						DescriptionValue = text;
				}
				return DescriptionValue;
			}
		}
	}
}
