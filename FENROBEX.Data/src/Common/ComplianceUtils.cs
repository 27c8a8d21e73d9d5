using FENROBEX.Data.Common.Compliance;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace FENROBEX.Data.Common
{
	/// <summary>
	/// Утилит для Compliance.
	/// </summary>
	public static class ComplianceUtils
	{
		/// <summary>
		/// The EN 50160 compliance code.
		/// </summary>
		public const string EN50160_COMPLIANCE_CODE = "EN50160";

		/// <summary>
		/// The GOST compliance code.
		/// </summary>
		public const string GOST_COMPLIANCE_CODE = "GOST";

		/// <summary>
		/// The IEEE 519 compliance code.
		/// </summary>
		public const string IEEE_519 = "IEEE519";

		/// <summary>
		/// Код Compliance NRS.
		/// </summary>
		public const string NRS_COMPLIANCE_CODE = "NRS";

		/// <summary>
		/// Код FOL Compliance.
		/// </summary>
		public const string FOL_COMPLIANCE_CODE = "FOL";

		/// <summary>
		/// Gets the user geo id.
		/// </summary>
		/// <param name="geoId">The geo id.</param>
		/// <returns>reId.</returns>
		[DllImport("kernel32.dll")]
		private static extern int GetUserGeoID(int geoId);

		/// <summary>
		/// Парсинг компилансов.
		/// </summary>
		/// <param name="xml">
		/// The xml.
		/// </param>
		/// <returns>
		/// </returns>
		public static IEnumerable<ComplianceDescription> ParseComplianceDesrcriptions(string xml)
		{
			// Entries missing either code or name are dropped.
			List<ComplianceDescription> decompositions = new List<ComplianceDescription>();

			using (StringReader sr = new StringReader(xml))
			{
				using (XmlReader reader = XmlReader.Create(sr))
				{
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element && reader.Name == "Compliance")
						{
							string code = string.Empty;
							string name = string.Empty;

							// Loops until the Compliance end tag; ReadElementContentAsString
							// already moves past each element it reads.
							while (!reader.EOF && !(reader.NodeType == XmlNodeType.EndElement && reader.Name == "Compliance"))
							{
								if (reader.NodeType == XmlNodeType.Element && reader.Name == "Code")
								{
									code = reader.ReadElementContentAsString();
								}
								else if (reader.NodeType == XmlNodeType.Element && reader.Name == "Name")
								{
									name = reader.ReadElementContentAsString();
								}
								else
								{
									reader.Read();
								}
							}

							if (!string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(name))
							{
								decompositions.Add(new ComplianceDescription(code, name));
							}
						}
					}
				}
			}

			return decompositions;
		}

		/// <summary>
		/// Gets the automatic compliance.
		/// </summary>
		/// <returns></returns>
		public static string GetAutoCompliance()
		{
			string result;
			// Returns 0 when the call fails, which falls through to the default.
			int locationID = GetLocationID();
			switch (locationID)
			{
				case 7:
				case 29:
				case 130:
				case 203:
				case 228:
				case 247:
					result = GOST_COMPLIANCE_CODE;
					break;
				case 39:
				case 166:
				case 244:
					result = IEEE_519;
					break;
				case 117:
					result = EN50160_COMPLIANCE_CODE;
					break;
				case 209:
				case 254:
					result = NRS_COMPLIANCE_CODE;
					break;
				case 177:
					result = FOL_COMPLIANCE_CODE;
					break;
				default:
					// Any unlisted location, including 0, gets EN 50160.
					result = EN50160_COMPLIANCE_CODE;
					break;
			}
			
			return result;
		}

		/// <summary>
		/// Gets the location ID.
		/// </summary>
		/// <returns></returns>
		public static int GetLocationID()
		{
			try
			{
				// The value 16 is passed straight through as the geo class argument.
				return GetUserGeoID(16);
			}
			catch
			{
				return 0;
			}
		}
	}
}
