// Stand-in for GMap.NET.Core's map providers (GMap.NET, not served by any registry here): the providers the client
// chooses between by MapProviderType, with the keys that the map licence sets on the Bing and Google ones.
namespace GMap.NET.MapProviders
{
    public static class GMapProviders
    {
        public static readonly EmptyProvider EmptyProvider = new EmptyProvider();
        public static readonly BingMapProvider BingMap = new BingMapProvider("BingMap");
        public static readonly BingMapProvider BingHybridMap = new BingMapProvider("BingHybridMap");
        public static readonly BingMapProvider BingSatelliteMap = new BingMapProvider("BingSatelliteMap");
        public static readonly GoogleMapProvider GoogleMap = new GoogleMapProvider();
        public static readonly OpenCycleMapProvider OpenCycleMap = new OpenCycleMapProvider();
        public static readonly OviMapProvider OviMap = new OviMapProvider("OviMap");
        public static readonly OviMapProvider OviHybridMap = new OviMapProvider("OviHybridMap");
        public static readonly OviMapProvider OviSatelliteMap = new OviMapProvider("OviSatelliteMap");
        public static readonly OviMapProvider OviTerrainMap = new OviMapProvider("OviTerrainMap");
    }

    public class EmptyProvider : GMapProvider
    {
        public EmptyProvider()
        {
            Name = "None";
        }
    }

    public class BingMapProvider : GMapProvider
    {
        public BingMapProvider(string name)
        {
            Name = name;
        }

        public string ClientKey { get; set; }

        public bool ForceSessionIdOnTileAccess { get; set; }
    }

    public class GoogleMapProvider : GMapProvider
    {
        public GoogleMapProvider()
        {
            Name = "GoogleMap";
        }

        public string ApiKey { get; set; }
    }

    public class OpenCycleMapProvider : GMapProvider
    {
        public OpenCycleMapProvider()
        {
            Name = "OpenCycleMap";
        }
    }

    public class OviMapProvider : GMapProvider
    {
        public OviMapProvider(string name)
        {
            Name = name;
        }
    }
}
