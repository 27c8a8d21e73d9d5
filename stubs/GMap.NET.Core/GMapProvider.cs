// Stand-in for GMap.NET.Core's GMapProvider (GMap.NET, not served by any registry here): the base of the map tile
// providers. No tiles are downloaded here (Mono has no WPF map control to draw them), so a provider holds its name
// and the keys the client gives it.
namespace GMap.NET.MapProviders
{
    using System;

    public abstract class GMapProvider
    {
        public string Name { get; protected set; }

        /// <summary>
        /// The proxy that tile downloads go through (set by the client from its network settings).
        /// </summary>
        public static System.Net.IWebProxy WebProxy { get; set; }

        /// <summary>
        /// Raised when a tile download meets a proxy that asks for credentials.
        /// </summary>
        public static event EventHandler<GMapNeedProxyAuthenticationArgs> AuthenticationNeededEvent;

        public override string ToString()
        {
            return Name;
        }
    }

    public class GMapNeedProxyAuthenticationArgs : EventArgs
    {
    }
}
