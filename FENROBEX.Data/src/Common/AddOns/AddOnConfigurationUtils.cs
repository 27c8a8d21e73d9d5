/*
 * Reads and writes the XML form of an add-on configuration. The layout is an AddOn root holding
 * AddOnType, AddOnName and AddOnVersion, followed by optional CopyIntelDlls and CompliancePath
 * elements, and each element name comes from the name of an XMLAttributes enum member.
 * GetAddOnConfiguration moves a forward-only reader through those elements in that fixed order and
 * builds an AddOnConfiguration. WriteAddOnConfigurations emits the same layout and returns it as a
 * string. The writer always includes CopyIntelDlls and writes CompliancePath only when it is
 * non-empty, and the reader accepts this because it treats both elements as optional.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace FENROBEX.Data.Common.AddOns
{
  public static class AddOnConfigurationUtils
  {
    #region Methods
    public static AddOnConfiguration GetAddOnConfiguration(byte[] configurationData)
    {
      using (Stream configStream = new MemoryStream(configurationData))
      {
        using (XmlReader reader = XmlReader.Create(configStream))
        {
          reader.Read();
          reader.MoveToContent();

          // ReadStartElement and ReadElementString throw XmlException when the current element has
          // a different name, so the children must appear in exactly this order.
          reader.ReadStartElement(XMLAttributes.AddOn.ToString());
          reader.MoveToContent();
          string addOnType = reader.ReadElementString(XMLAttributes.AddOnType.ToString());
          if (string.IsNullOrEmpty(addOnType))
          {
            throw new ArgumentException("Missing add on type");
          }

          AddOnTypeEnum type;
          // Enum.TryParse also accepts a numeric string, so a number parses even when no member
          // has that name.
          if (!Enum.TryParse(addOnType, out type))
          {
            throw new ArgumentException("Missing add on type");
          }

          reader.MoveToContent();
          string addOnName = reader.ReadElementString(XMLAttributes.AddOnName.ToString());
          if (string.IsNullOrEmpty(addOnName))
          {
            throw new ArgumentException("Missing add on name");
          }

          reader.MoveToContent();
          string addOnVersion = reader.ReadElementString(XMLAttributes.AddOnVersion.ToString());
          if (string.IsNullOrEmpty(addOnVersion))
          {
            throw new ArgumentException("Missing add on version");
          }
          Version version;
          if (!Version.TryParse(addOnVersion, out version))
          {
            throw new ArgumentException("Missing add on version");
          }

          reader.MoveToContent();
          bool copyIntelDll = false;
          if (reader.IsStartElement(XMLAttributes.CopyIntelDlls.ToString()))
          {
            // A value that bool.TryParse rejects leaves copyIntelDll false instead of failing the
            // read.
            bool.TryParse(reader.ReadElementString(XMLAttributes.CopyIntelDlls.ToString()), out copyIntelDll);
          }

          reader.MoveToContent();
          string compliancePath = string.Empty;
          // When CompliancePath is absent the configuration keeps an empty string, which matches
          // what the writer omits.
          if (reader.IsStartElement(XMLAttributes.CompliancePath.ToString()))
          {
            compliancePath = reader.ReadElementString(XMLAttributes.CompliancePath.ToString());
          }

          reader.MoveToContent();

          return new AddOnConfiguration(type, addOnName, version, copyIntelDll) { CompliancePath = compliancePath };
        }
      }
    }

    public static string WriteAddOnConfigurations(string addonName, AddOnTypeEnum addonType, string addonVersion, bool copyIntelDlls, string compliancePath, bool isUTF8 = true)
    {
      string contents = string.Empty;
      Encoding encoding;
      MemoryStream memStream = new MemoryStream();
      if (isUTF8)
      {
        encoding = new UTF8Encoding();
      }
      else
      {
        encoding = new UnicodeEncoding();
      }
      // Disposing the writer closes memStream; ToArray still works on a closed MemoryStream, so
      // the bytes are copied out below instead of being read from memStream directly.
      using (XmlTextWriter writer = new XmlTextWriter(memStream, encoding))
      {
        writer.Formatting = Formatting.Indented;
        writer.WriteStartDocument();
        writer.WriteStartElement(XMLAttributes.AddOn.ToString());
        writer.WriteElementString(XMLAttributes.AddOnType.ToString(), addonType.ToString());
        writer.WriteElementString(XMLAttributes.AddOnName.ToString(), addonName);
        writer.WriteElementString(XMLAttributes.AddOnVersion.ToString(), addonVersion);
        writer.WriteElementString(XMLAttributes.CopyIntelDlls.ToString(), copyIntelDlls.ToString());
        
        if (!string.IsNullOrEmpty(compliancePath))
        {
          writer.WriteElementString(XMLAttributes.CompliancePath.ToString(), compliancePath);
        }
        writer.WriteEndElement();
        writer.WriteEndDocument();
      }
      // StreamReader detects the UTF-16 byte order mark that UnicodeEncoding writes by default,
      // and otherwise reads UTF-8, so both encodings decode to the same text, including the XML
      // declaration.
      Stream memStreamNew = new MemoryStream(memStream.ToArray());
      using (TextReader tr = new StreamReader(memStreamNew))
      {
        contents = tr.ReadToEnd();
      }
      return contents;
    }
    #endregion Methods
  }
}
