/*
 * Applies a map API key from a license XML string to a GMap.NET provider. SetLicense reads the
 * provider name and the key in two separate passes over the same string, then uses the name to
 * pick which provider type to configure. A provider whose runtime type doesn't match the named one
 * is left unchanged.
 */
using System;
using System.IO;
using System.Xml;
using GMap.NET.MapProviders;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.CoreModule.Services
{
    public static class MapUtils
    {

        public static void SetLicense(this GMapProvider provider, string licenseXML)
        {
            var providerName = ParseProvider(licenseXML);
            var key = ParseKey(licenseXML);
            // This also covers an empty license and a missing ProviderName attribute, since
            // GetAttribute yields null.
            if (string.IsNullOrEmpty(providerName))
            {
                return;
            }
            // Enum.Parse is case-sensitive here, so a name that isn't a MapProviderType member,
            // such as "bing", throws ArgumentException.
            var t = (MapProviderType)Enum.Parse(typeof(MapProviderType), providerName);
            switch (t)
            {
                case MapProviderType.Bing:
                    var bingProvider = provider as BingMapProvider;
                    if (bingProvider != null)
                    {
                        bingProvider.ForceSessionIdOnTileAccess = true;
                        bingProvider.ClientKey = key;
                    }
                    break;
                case MapProviderType.Google:
                    var googleProvider = provider as GoogleMapProvider;
                    if (googleProvider != null)
                    {
                        googleProvider.ApiKey = key;
                    }
                    break;
                default:
                    break;
            }
        }

        private static string ParseKey(string license)
        {
            if (string.IsNullOrEmpty(license))
            {
                return string.Empty;
            }
            var key = string.Empty;
            using (XmlReader reader = XmlReader.Create(new StringReader(license)))
            {
                reader.Read();

                // This skips the XML declaration and whitespace to reach the root element.
                // ReadStartElement then throws XmlException unless that root is named License.
                reader.MoveToContent();
                reader.ReadStartElement("License");
                reader.MoveToContent();
                // Once the License start tag has been read, the reader sits on its first child
                // element. The key therefore comes from that child, not from License, and is null
                // if the attribute is absent.
                key = reader.GetAttribute("Key");
            }
            return key;
        }

        private static string ParseProvider(string license)
        {
            if (string.IsNullOrEmpty(license))
            {
                return string.Empty;
            }
            var providerName = string.Empty;
            using (XmlReader reader = XmlReader.Create(new StringReader(license)))
            {
                reader.Read();

                reader.MoveToContent();
                reader.ReadStartElement("License");
                reader.MoveToContent();
                // This reads the same first child element as ParseKey.
                providerName = reader.GetAttribute("ProviderName");
            }
            return providerName;
        }
    }
}
