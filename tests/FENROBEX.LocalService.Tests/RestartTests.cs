using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using Xunit;

namespace FENROBEX.LocalService.Tests
{
    // A G4 meter added on SQLite, then the server stopped and started on the same data folder as FENROBEX.LocalService
    // does it. The start keeps a stored device only if the licence allows it, and Express (no licence, as here) allows
    // none: a client's instant data request for the meter is answered No_Such_Object. Behind that check, the start's
    // own loading of the stored components (GetPhysicalAndVirtualComponentsFromServerDAL) gives back the meter: its
    // unit type, the configuration it was added with, its gateway, and not among those whose database needs an upgrade.
    public partial class LocalServerTests
    {
        [Fact]
        public void ADeviceStoredBeforeARestartIsLoadedAgainAndRefusedByTheExpressLicence()
        {
            WithG4Meter((meter, voltage) =>
            {
                using (var local = new LocalServer(DataBaseType.SQLite))
                {
                    Guid id = local.AddG4Meter(local.LogIn(), "G4", meter.Port);
                    try
                    {
                        local.Restart();
                        var read = new FENROBEXRequest(Guid.NewGuid(), local.LogIn());
                        read.AddRecord(new GetInstantDataRecord(id, new[] { voltage }));
                        var refused = Assert.IsType<ErrorRecord>(((FENROBEXResponse)PQZxmlReader.ReadMessage(local.Server.RequestXML(PQZxmlWriter.WriteMessage(read, true)))).GetRecord(0));
                        Assert.Equal(PQZStatus.No_Such_Object, refused.Status);
                        Assert.Equal(id, refused.ObjectID);
                        var loaded = new object[2];
                        typeof(SolsaVelsManager).GetMethod("GetPhysicalAndVirtualComponentsFromServerDAL", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(SolsaVelsManager.Instance, loaded);
                        var stored = Assert.IsType<FENROBEXPhysicalComponent>(Assert.Single((List<FENROBEXLocalComponent>)loaded[0]));
                        Assert.Empty((List<FENROBEXLocalComponent>)loaded[1]);
                        Assert.Equal(id, stored.CompGuid);
                        Assert.Equal("G4_Fix", stored.UnitType);
                        Assert.Equal(meter.Port.ToString(), stored.GetLastConfiguration<string>(StandardConfigurationEnum.J_PORT));
                        Assert.NotNull(stored.DeviceGateway);
                    }
                    finally
                    {
                        // A meter the licence refused is not among the components the server deletes: its folder goes here.
                        string folder = Path.Combine(SolsaVelsManager.Instance.ComponentsBaseDirectory, "Comp_" + id.ToString("N"));
                        if (Directory.Exists(folder))
                            Directory.Delete(folder, true);
                    }
                }
            });
        }
    }
}
