using System;
using System.Xml.Linq;

namespace FENROBEX.Data.Map
{
    /// <summary>
    /// A map provider as a server keeps it: its code, whether it is enabled and its license.
    /// Between server and client it travels as one element named and attributed by
    /// MapProviderAttributes. Two providers are equal when their codes are equal, so lists
    /// from several servers merge into one.
    /// </summary>
    public class MapProvider
    {
        public static readonly MapProvider Empty = new MapProvider("Empty", true, null);

        public MapProvider(string mapCode, bool isEnabled, string license)
        {
            MapCode = mapCode;
            IsEnabled = isEnabled;
            License = license;
            IsChanged = false;
        }

        public MapProvider(string xml)
        {
            XElement element = XElement.Parse(xml);
            MapCode = (string)element.Attribute(MapProviderAttributes.MapProviderCode.ToString());
            IsEnabled = (string)element.Attribute(MapProviderAttributes.Status.ToString()) != MapProviderAttributes.Disable.ToString();
            License = (string)element.Attribute(MapProviderAttributes.License.ToString());
            IsChanged = false;
        }

        public string MapCode { get; set; }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { if (_isEnabled != value) IsChanged = true; _isEnabled = value; }
        }

        private string _license;

        public string License
        {
            get { return _license; }
            set { if (_license != value) IsChanged = true; _license = value; }
        }

        /// <summary>
        /// Set when IsEnabled or License changed after the provider was made; the client saves only changed providers.
        /// </summary>
        public bool IsChanged { get; set; }

        public override string ToString()
        {
            var element = new XElement(MapProviderAttributes.MapProvider.ToString(),
                new XAttribute(MapProviderAttributes.MapProviderCode.ToString(), MapCode ?? string.Empty),
                new XAttribute(MapProviderAttributes.Status.ToString(), (IsEnabled ? MapProviderAttributes.Enable : MapProviderAttributes.Disable).ToString()));
            if (License != null)
            {
                element.Add(new XAttribute(MapProviderAttributes.License.ToString(), License));
            }
            return element.ToString(SaveOptions.DisableFormatting);
        }

        public override bool Equals(object obj)
        {
            var other = obj as MapProvider;
            return other != null && string.Equals(MapCode, other.MapCode, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return MapCode == null ? 0 : MapCode.GetHashCode();
        }
    }
}
