/*
 * Contract for choosing the active map provider, which is exposed both as a GMap.NET GMapProvider
 * and as a FENROBEX MapProvider, and for listing the providers that servers offer.
 */
using GMap.NET.MapProviders;
using FENROBEX.Data.Common;
using FENROBEX.Data.Map;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Client.Infrastructers.Services
{
    public interface IMapProviderService
    {
        GMapProvider GetCurrentGMapProvider();
        void SetCurrentProvider(MapProviderType providerCode);
        MapProvider GetCurrentFENROBEXProvider();
        IEnumerable<MapProvider> GetListOfServerMapProviders(ServerCompositeKey key);

        /// <summary>
        /// Two overloads share this name: this one returns a Task of status and list, while the
        /// next returns void and delivers its results through a callback.
        /// </summary>
        Task<Tuple<PQZStatus, List<MapProvider>>> GetListOfServerMapProvidersAsync(ServerCompositeKey key);
        void GetListOfServerMapProvidersAsync(ServerCompositeKey key, Action<ServerCompositeKey, IEnumerable<MapProvider>, string> callback);
        /// <summary>
        /// The callback receives the combined provider list plus one PQZStatus for each server key.
        /// </summary>
        void GetListOfEnabledMapProvidersFromListOfServers(IEnumerable<ServerCompositeKey> servers, Action<IEnumerable<MapProvider>, Dictionary<ServerCompositeKey, PQZStatus>> callback);
    }
}
