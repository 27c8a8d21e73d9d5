using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Provider's types
    /// </summary>
    public enum MapProviderType
    {
        /// <summary>
        /// Not defined provider
        /// </summary>
        NotDefined = 0,
        /// <summary>
        /// Bing's hybrid map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_BingHybridMapProvider", "Bing hybrid map")]
        BingHybridMapProvider,
        /// <summary>
        /// Bing's map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_BingMapProvider", "Bing map")]
        BingMapProvider,
        /// <summary>
        /// Bing's satellite map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_BingSatelliteMapProvider", "Bing satellite map")]
        BingSatelliteMapProvider,
        /// <summary>
        /// Google's hybrid map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_GoogleHybridMapProvider", "Google hybrid map provider")]
        GoogleHybridMapProvider,
        /// <summary>
        /// Google's map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_GoogleMapProvider", "Google map provider")]
        GoogleMapProvider,
        /// <summary>
        /// Google's satellite map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_GoogleSatelliteMapProvider", "Google satellite map provider")]
        GoogleSatelliteMapProvider,
        /// <summary>
        /// Google's terrain map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_GoogleTerrainMapProvider", "Google terrain map")]
        GoogleTerrainMapProvider,
        /// <summary>
        /// Open street map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_OpenStreetMapProvider", "Open street map")]
        OpenStreetMapProvider,
        /// <summary>
        /// Ovi's hybrid map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_OviHybridMapProvider", "Ovi hybrid map")]
        OviHybridMapProvider,
        /// <summary>
        /// Ovi's map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_OviMapProvider", "Ovi map")]
        OviMapProvider,
        /// <summary>
        /// Ovi's satellite map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_OviSatelliteMapProvider", "Ovi satellite map")]
        OviSatelliteMapProvider,
        /// <summary>
        /// Ovi's terrain map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_OviTerrainMapProvider", "Ovi terrain map")]
        OviTerrainMapProvider,
        /// <summary>
        /// Yahoo's hybrid map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_YahooHybridMapProvider", "Yahoo hybrid map")]
        YahooHybridMapProvider,
        /// <summary>
        /// Yahoo's map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_YahooMapProvider", "Yahoo map")]
        YahooMapProvider,
        /// <summary>
        /// Yahoo's satellite map
        /// </summary>
        [LocalizedDescription("Inf_MapPRoviderType_YahooSatelliteMapProvider", "Yahoo satellite map")]
        YahooSatelliteMapProvider,
        // Names the server and other parts use.
        Empty,
        OpenCycleMap,
        Bing,
        Google,
    }
}
