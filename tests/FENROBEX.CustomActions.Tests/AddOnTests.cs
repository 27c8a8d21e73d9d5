using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace FENROBEX.CustomActions.Tests
{
    /// <summary>
    /// CopyAddOns (setup folder to the service), ClientAddOns (the user's add-ons to a custom APPDIR) and
    /// CopyModbusMapping (the service's Modbus mappings to the user).
    /// </summary>
    public class AddOnTests : InstallerRun
    {
        [Fact]
        public void CopyAddOnsReplacesEachShippedAddOnDropsRetiredOnesAndKeepsOthers()
        {
            Write(Path.Combine(SetupDir, "AddOns", "Gateway", "G5", "G5Gateway.dll"), "new");
            Write(Path.Combine(SetupDir, "AddOnsUI", "Gateway", "G5", "view.xml"), "new");
            Write(Path.Combine(ServiceData, "AddOns", "Gateway", "G5", "G5Gateway.dll"), "old");
            Write(Path.Combine(ServiceData, "AddOns", "Gateway", "G5", "old.dll"), "old");
            Write(Path.Combine(ServiceData, "AddOns", "Tasks", "ReportIEEE519Consumers", "Task.dll"), "old");
            Write(Path.Combine(ServiceData, "AddOns", "Tasks", "Mine", "MineTask.dll"), "user");

            Assert.Equal(ActionResult.Success, CopyAddOnsCustomAction.CustomActions.CopyAddOns(Session));
            Assert.Equal("new", Read(Path.Combine(ServiceData, "AddOns", "Gateway", "G5", "G5Gateway.dll")));
            Assert.False(File.Exists(Path.Combine(ServiceData, "AddOns", "Gateway", "G5", "old.dll")));
            Assert.False(Directory.Exists(Path.Combine(ServiceData, "AddOns", "Tasks", "ReportIEEE519Consumers")));
            Assert.Equal("user", Read(Path.Combine(ServiceData, "AddOns", "Tasks", "Mine", "MineTask.dll")));
            Assert.Equal("new", Read(Path.Combine(ServiceData, "AddOnsUI", "Gateway", "G5", "view.xml")));
        }

        [Fact]
        public void CopyAddOnsFailsWithoutAnAddOnsFolderInTheSetup()
        {
            Assert.Equal(ActionResult.Failure, CopyAddOnsCustomAction.CustomActions.CopyAddOns(Session));
        }

        [Fact]
        public void ClientAddOnsCopiesTheUsersAddOnsToACustomInstallFolder()
        {
            Write(Path.Combine(UserData, "AddOns", "Tasks", "ReportIEEE519Generation", "Task.dll"), "old");
            Write(Path.Combine(UserData, "AddOns", "Tasks", "Export", "ExportTask.dll"), "new");
            Write(Path.Combine(UserData, "AddOnsUI", "Tasks", "Export", "view.xml"), "new");

            Assert.Equal(ActionResult.Success, CopyAddOnsCustomAction.CustomActions.ClientAddOns(Session));
            Assert.False(Directory.Exists(Path.Combine(UserData, "AddOns", "Tasks", "ReportIEEE519Generation")));
            Assert.Equal("new", Read(Path.Combine(MainDir, "AddOns", "Tasks", "Export", "ExportTask.dll")));
            Assert.Equal("new", Read(Path.Combine(MainDir, "AddOnsUI", "Tasks", "Export", "view.xml")));
        }

        [Fact]
        public void CopyModbusMappingAddsTheServicesMappingsTheUserLacks()
        {
            string mappings = Path.Combine("AddOns", "Gateway", "Modbus", "Configurations", "Mappings");
            Write(Path.Combine(ServiceData, mappings, "a.xml"), "service");
            Write(Path.Combine(ServiceData, mappings, "b.xml"), "service");
            Write(Path.Combine(UserData, mappings, "a.xml"), "user");

            Assert.Equal(ActionResult.Success, CopyAddOnsCustomAction.CustomActions.CopyModbusMapping(Session));
            Assert.Equal("user", Read(Path.Combine(UserData, mappings, "a.xml")));
            Assert.Equal("service", Read(Path.Combine(UserData, mappings, "b.xml")));
        }

        [Fact]
        public void CopyModbusMappingMakesTheUsersMappingFolderWhenItIsMissing()
        {
            string mappings = Path.Combine("AddOns", "Gateway", "Modbus", "Configurations", "Mappings");
            Write(Path.Combine(ServiceData, mappings, "a.xml"), "service");

            Assert.Equal(ActionResult.Success, CopyAddOnsCustomAction.CustomActions.CopyModbusMapping(Session));
            Assert.Equal("service", Read(Path.Combine(UserData, mappings, "a.xml")));
        }
    }
}
