/*
 * Round-trips G3 device descriptions through XML. GetXMLG3InfoString writes a Units root holding
 * one Unit element per device, with child elements named after the ParameterXMLAttributes members.
 * ParseG3InfoString reads that shape back through ParseG3Info and ReadG3Info, which match children
 * by name, so their order doesn't matter. Devices are identified by serial number alone, and that
 * is what deduplicates the input HashSet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace FENROBEX.Data.Device.G3
{

	public class G3DeviceInfo
	{
		public string Version {
			get;
			set;
		}

		public string SerialNumber {
			get;
			set;
		}

		public string ModelCode {
			get;
			set;
		}

		public string HwVersion {
			get;
			set;
		}

		public G3ProductTypeEnum Product {
			get;
			set;
		}

		public string Com {
			get;
			set;
		}

		public ushort BoxCode {
			get;
			set;
		}

		public int Baudrate {
			get;
			set;
		}

		/// <summary>
		/// Equality is by SerialNumber only, so two infos that differ just in port or baud rate
		/// count as the same device. A null SerialNumber on the compared item throws.
		/// </summary>
		public override bool Equals (object obj)
		{
			var item = obj as G3DeviceInfo;
			if (item == null)
				return false;
			
			return item.SerialNumber.Equals (this.SerialNumber);
		}

		/// <summary>
		/// Hashes the one field Equals compares, which keeps HashSet lookups consistent; a null
		/// SerialNumber throws.
		/// </summary>
		public override int GetHashCode ()
		{
			return SerialNumber.GetHashCode ();
		}
	}

	public class G3DeviceInfoUtility
	{
		public static string GetXMLG3InfoString (HashSet<G3DeviceInfo> G3deviceInfoList,
			bool isUTF8 = true)
		{
			string output = null;
			using (MemoryStream memoryStream = new MemoryStream ()) {


				// The chosen encoding is also named in the XML declaration, and the bytes are
				// decoded below with the matching Encoding so the returned string agrees with it.
				var s = new XmlWriterSettings ();
				s.Indent = true;
				if (isUTF8)
					s.Encoding = new UTF8Encoding ();
				else
					s.Encoding = new UnicodeEncoding ();

				using (var w = XmlWriter.Create (memoryStream, s))
				{
					w.WriteStartDocument ();

					w.WriteStartElement (G3DeviceInfoUtility.ParameterXMLAttributes.Units.ToString ());

					BuildXML (G3deviceInfoList, w);

					w.WriteEndElement ();
					w.WriteEndDocument ();
				}


				// The stream is read only after the writer's using block ends because disposing
				// the writer flushes its buffered output into the stream; reading earlier could
				// cut the string short.
				if (isUTF8)
					output = System.Text.Encoding.UTF8.GetString (memoryStream.ToArray ());
				else
					output = System.Text.Encoding.Unicode.GetString (memoryStream.ToArray ());
			}
			return output;
		}

		static void BuildXML(HashSet <G3DeviceInfo> G3deviceInfoList, XmlWriter writer)
		{
			// A null list still yields a valid document with an empty Units element.
			if (G3deviceInfoList != null)
			{
				foreach (G3DeviceInfo G3 in G3deviceInfoList)
				{
					writer.WriteStartElement (ParameterXMLAttributes.Unit.ToString ());
					BuildG3XML (G3, writer);
					writer.WriteEndElement ();
				}
			}
		}

		/// <summary>
		/// Writes the fields in a fixed order, with Product as its integer value. A null string
		/// property throws on ToString and aborts the whole document.
		/// </summary>
		static void BuildG3XML (G3DeviceInfo G3, XmlWriter writer)
		{
			writer.WriteElementString (ParameterXMLAttributes.Com.ToString (), G3.Com.ToString ());
			writer.WriteElementString (ParameterXMLAttributes.BoxCode.ToString (), G3.BoxCode.ToString ());
			writer.WriteElementString (ParameterXMLAttributes.Baudrate.ToString (), G3.Baudrate.ToString ());
			writer.WriteElementString (ParameterXMLAttributes.Product.ToString (), ((int)G3.Product).ToString());
			writer.WriteElementString (ParameterXMLAttributes.SerialNumber.ToString (), G3.SerialNumber.ToString());
			writer.WriteElementString (ParameterXMLAttributes.Version.ToString (), G3.Version.ToString ());
			writer.WriteElementString (ParameterXMLAttributes.ModelCode.ToString (), G3.ModelCode.ToString ());
			writer.WriteElementString (ParameterXMLAttributes.HwVersion.ToString (), G3.HwVersion.ToString ());
		}

		/// <summary>
		/// Parses the G3 device info string.
		/// </summary>
		/// <returns>The parsed device info list.</returns>
		/// <param name="XMLString">XML string.</param>
		public static List<G3DeviceInfo> ParseG3InfoString(string XMLString)
		{
			List <G3DeviceInfo> G3DeviceInfoList = null;
			using (var stringReader = new StringReader (XMLString))
			{
				using (XmlTextReader reader = new XmlTextReader (stringReader))
				{
					// DTDs are skipped and no external resources are resolved. Read and then
					// MoveToContent step past the declaration onto the root. An empty root such as
					// <Units/> makes the method return null rather than an empty list. A null
					// XMLString throws from StringReader.
					reader.DtdProcessing = DtdProcessing.Ignore;
					reader.XmlResolver = null;
					reader.Read ();

					reader.MoveToContent ();
					if (!reader.IsEmptyElement)
					{
						G3DeviceInfoList = ParseG3Info (reader);	
					}
				}
			}
			return G3DeviceInfoList;
		}

		/// <summary>
		/// Parses the G3 device info units.
		/// </summary>
		/// <returns>The parsed device info list.</returns>
		/// <param name="reader">Reader.</param>
		public static List< G3DeviceInfo> ParseG3Info(XmlReader reader)
		{
			List <G3DeviceInfo> G3DeviceInfoList = new List< G3DeviceInfo>();

			// Throws if the root isn't named Units. The loop runs while the current node is a Unit
			// element, and a unit whose reading throws is caught and left out of the list.
			reader.ReadStartElement (G3DeviceInfoUtility.ParameterXMLAttributes.Units.ToString());

			reader.MoveToContent ();
			while (reader.Name == G3DeviceInfoUtility.ParameterXMLAttributes.Unit.ToString ())
			{
				try
				{
					reader.MoveToContent ();
					reader.ReadStartElement (G3DeviceInfoUtility.ParameterXMLAttributes.Unit.ToString ());
					G3DeviceInfo cacheParameter = ReadG3Info (reader);
					reader.ReadEndElement ();
					reader.MoveToContent ();
					G3DeviceInfoList.Add (cacheParameter);
				}
				catch
				{
				}
			}
			reader.ReadEndElement ();
			reader.MoveToContent ();

			return G3DeviceInfoList;
		}


		/// <summary>
		/// Reads a single G3 device info.
		/// </summary>
		/// <returns>The device info.</returns>
		/// <param name="reader">Reader.</param>
		static G3DeviceInfo ReadG3Info(XmlReader reader)
		{

			G3DeviceInfo G3deviceInfo = new G3DeviceInfo();
			// Reads child elements until MoveToContent reaches the Unit end tag. nameof yields the
			// same member names the writer emits.
			while (reader.MoveToContent() == XmlNodeType.Element)
			{
				switch (reader.Name)
				{
					case nameof (G3DeviceInfoUtility.ParameterXMLAttributes.Com):
						G3deviceInfo.Com = reader.ReadElementString ();
						break;
					case nameof (G3DeviceInfoUtility.ParameterXMLAttributes.BoxCode):
						UInt16 boxCode;
						// A value that fails to parse, such as 70000, which exceeds ushort, leaves
						// 0.
						UInt16.TryParse (reader.ReadElementString (), out boxCode);
						G3deviceInfo.BoxCode = boxCode;
						break;
					case nameof (G3DeviceInfoUtility.ParameterXMLAttributes.Baudrate):
						int baud;
						int.TryParse (reader.ReadElementString (), out baud);
						G3deviceInfo.Baudrate = baud;
						break;
					case nameof (G3DeviceInfoUtility.ParameterXMLAttributes.Product):
						int product;
						int.TryParse (reader.ReadElementString (), out product);
						// The integer is cast without a range check, so an unknown code is stored
						// as it is.
						G3deviceInfo.Product = (G3ProductTypeEnum)product;
						break;
					case nameof (G3DeviceInfoUtility.ParameterXMLAttributes.SerialNumber):
						G3deviceInfo.SerialNumber = reader.ReadElementString ();
						break;
					case nameof (G3DeviceInfoUtility.ParameterXMLAttributes.Version):
						G3deviceInfo.Version = reader.ReadElementString ();
						break;
					case nameof (G3DeviceInfoUtility.ParameterXMLAttributes.ModelCode):
						G3deviceInfo.ModelCode = reader.ReadElementString ();
						break;
					case nameof (G3DeviceInfoUtility.ParameterXMLAttributes.HwVersion):
						G3deviceInfo.HwVersion = reader.ReadElementString ();
						break;
					default:
						// Extra elements are skipped whole, subtree included, so they don't stop
						// parsing.
						reader.ReadOuterXml();
						break;
				}
			}

			return G3deviceInfo;
		}

		/// <summary>
		/// Member names double as XML element names on both the write and the read side, so
		/// renaming one changes the format.
		/// </summary>
		public enum ParameterXMLAttributes
		{
			Units,
			Unit,
			Version,
			SerialNumber,
			Product,
			Com,
			BoxCode,
			Baudrate,
			ModelCode,
			HwVersion
		}
	}
}
