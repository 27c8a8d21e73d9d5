/*
 * XML-serialisable choice of map provider, wrapped in a MapProviders container that holds the
 * current selection.
 */
using FENROBEX.Client.Infrastructers.Enums;
using System;
using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data.Workspace
{
    [Serializable]
    [XmlType]
    public class MapProvider
    {
        /// <summary>
        /// The parameterless constructor, which the serialiser also uses, defaults to
        /// OpenStreetMap. A stored ProviderCode attribute replaces it on load.
        /// </summary>
        public MapProvider()
        {
            this.ProviderCode = MapProviderType.OpenStreetMapProvider;
        }

        public MapProvider(MapProviderType providerCode)
        {
            this.ProviderCode = providerCode;
        }

        [XmlAttribute]
        public MapProviderType ProviderCode { get; set; }
    }

    [Serializable]
    [XmlType]
    public class MapProviders
    {
        public MapProviders()
        {
            CurrentProvider = new MapProvider();
        }

        [XmlElement]
        public MapProvider CurrentProvider { get; set; }
    }
}
