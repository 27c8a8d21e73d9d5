// Stand-in for GMap.NET.Core's GMaps (GMap.NET, not served by any registry here): the tile manager's settings that a
// map control hands on (tile source, route cache). No tiles are fetched here.
namespace GMap.NET
{
    public class GMaps
    {
        public static readonly GMaps Instance = new GMaps();

        public AccessMode Mode { get; set; } = AccessMode.ServerAndCache;

        public bool UseRouteCache { get; set; } = true;
    }
}
