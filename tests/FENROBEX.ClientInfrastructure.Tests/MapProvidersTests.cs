using System;
using System.Linq;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Map;
using Xunit;

namespace FENROBEX.ClientInfrastructure.Tests
{
    public class MapProvidersTests
    {
        [Fact]
        public void ProvidersOfSeveralServersMergeByCodeAndFinishWhenEveryServerAnswered()
        {
            // The map settings ask every connected server for its providers; replies come one by one.
            var servers = new SynchronizedMultiServerMapProvidersContainer(3);
            var failing = new ServerCompositeKey("net.tcp://127.0.0.1/FENROBEX", Guid.NewGuid());

            servers.AddMapProviders(new[] { new MapProvider("OpenStreetMapProvider", true, null), new MapProvider("BingMapProvider", true, "key-1") });
            servers.AddMapProviders(new[] { new MapProvider("<MapProvider MapProviderCode=\"BingMapProvider\" Status=\"Enable\" License=\"key-2\" />") });
            Assert.False(servers.IsFinished);
            servers.AddError(failing, PQZStatus.FAILED_TO_CONNECT);

            Assert.True(servers.IsFinished);
            Assert.Equal(new[] { "OpenStreetMapProvider", "BingMapProvider" }, servers.Providers.Select(p => p.MapCode));
            Assert.Equal(PQZStatus.FAILED_TO_CONNECT, servers.Errors[failing]);
        }
    }
}
