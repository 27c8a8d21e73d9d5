using System;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using TelroLor;
using Xunit;

namespace FENROBEX.Gateways.Tests
{
    /// <summary>
    /// The LINAX PQ5000 gateway (FENROBEX.LINAX.PQ5000.Gateway) against the device's web pages: it logs in with the
    /// admin password, reads the device's status (security, clock) and hands the server the device's event log as
    /// events.
    /// </summary>
    public class PQ5000GatewayTests
    {
        private static readonly PQZDateTime Sag = new PQZDateTime(2024, 3, 1, 10, 0, 0);

        private static string Device(string page) =>
            page == "/cb/status" ? "<status><security><value>false</value></security><time><value>2024-03-01T12:00:00+02:00</value></time></status>"
            : page == "/cb/logger/faultrecorder/download/pqeventlogger?num=1000" ?
                "<events><event id=\"1\" t=\"" + Sag.TicksTelroLor / 1000000000 + "\" d=\"0.2\" type=\"1\" ph=\"1\"><value1>184</value1><reference>230</reference></event>" +
                "<event id=\"2\" t=\"" + Sag.TicksTelroLor / 1000000000 + "\" d=\"1\" type=\"9\" ph=\"1\"><value1>0</value1><reference>230</reference></event></events>"
            : "";

        [Fact]
        public void PQ5000GatewayLogsInAndHandsOverTheDevicesEvents()
        {
            using (HttpDevice device = new HttpDevice(Device))
            using (GatewayHost host = new GatewayHost("LINAX.PQ5000"))
            {
                // The device's address stands under the Password setting, its password under PasswordClear.
                host.Set(StandardConfigurationEnum.STD_PASSWORD, FENROBEXType.STRING, device.Address);
                host.Set(StandardConfigurationEnum.PasswordClear, FENROBEXType.STRING, "admin1");
                Assert.Equal(AddOn.HostView.StatusCode.Success, host.OpenConnection().StatusCode);
                Assert.Contains("/cb/value/config/sys.security.adminPw?value=admin1", device.Requests);

                EventsRecord events = Assert.IsType<EventsRecord>(host.Request(new GetEventsRecord(host.ComponentID, (Sag - PQZTimeSpan.FromHours(1)).TicksTelroLor, (Sag + PQZTimeSpan.FromHours(1)).TicksTelroLor)));
                // The event of an unknown type is left out.
                PQEvent sag = Assert.IsType<PQEvent>(events.GetEventsContainer().GetAllEvents().Single());
                Assert.Equal(new object[] { EventClass.Sag, Sag, 184f, 80f }, new object[] { sag.Class, sag.StartTime, sag.Value, sag.Deviation });
            }
        }

        [Fact]
        public void PQ5000GatewayRefusesARequestOnceItIsClosed()
        {
            using (HttpDevice device = new HttpDevice(Device))
            using (GatewayHost host = new GatewayHost("LINAX.PQ5000"))
            {
                host.Set(StandardConfigurationEnum.STD_PASSWORD, FENROBEXType.STRING, device.Address);
                host.Set(StandardConfigurationEnum.PasswordClear, FENROBEXType.STRING, "admin1");
                Assert.Equal(AddOn.HostView.StatusCode.Success, host.OpenConnection().StatusCode);
                Assert.Equal(AddOn.HostView.StatusCode.Success, host.Gateway.Close().StatusCode);

                Assert.Equal("Closed", host.Gateway.Status);
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                request.AddRecord(new GetEventsRecord(host.ComponentID, (Sag - PQZTimeSpan.FromHours(1)).TicksTelroLor, (Sag + PQZTimeSpan.FromHours(1)).TicksTelroLor));
                AddOn.HostView.IOperationStatus status = host.Gateway.RequestDevice(host.ConnectionID, request.ID, PQZBinaryWriter.WriteMessage(request), out byte[] _);
                Assert.Equal(new object[] { AddOn.HostView.StatusCode.Failure, "Gateway is closed or suspended" }, new object[] { status.StatusCode, status.StatusDescription });
            }
        }
    }
}
