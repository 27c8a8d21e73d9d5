namespace DravoTec.WebForms.Internal
{
	using System;

	/// <summary>
	/// Carries a license key on a class. GetLicenseKey never returns null.
	/// </summary>
	[AttributeUsage (AttributeTargets.Class)]
	internal sealed class ProductLicenseAttribute : System.Attribute
	{
		/// <summary>
		/// Represents the license key.
		/// </summary>
		private readonly string licenseKey;

		/// <summary>
		/// Initializes the attribute with the license key.
		/// </summary>
		public ProductLicenseAttribute(string licenseKey)
		{
			this.licenseKey = licenseKey;
		}

		/// <summary>
		/// Gets the license key, or an empty string when none is set.
		/// </summary>
		public string GetLicenseKey()
		{
			// A null key becomes string.Empty, so callers need no null check.
			if (this.licenseKey != null)
			{
				return this.licenseKey;
			}

			return string.Empty;
		}
	}
}
