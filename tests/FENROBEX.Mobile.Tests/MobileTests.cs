using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using AndroidX.ViewPager2.Widget;
using FENROBEX.Data.Common;
using FENROBEX.ClientCommunication.Tests;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Gateways.Tests;
using FENROBEX.LocalService.Tests;
using FENROBEX.Mobile.Activities.Devices;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Dialogs;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.PQZBinary;
using FENROBEX.Security;
using FENROBEX.Server.Managers.Security;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.TextField;
using TelroLor;
using Xunit;

namespace FENROBEX.Mobile.Tests
{
    /// <summary>The app on the Android stand-in: identifying the server (FENROBEX.Server), the login screen, logging
    /// in, the component list, the device clock screen.</summary>
    public class MobileTests
    {
        static MobileTests()
        {
            if (Application.Context == null)
                Instrumentation.NewApplication(typeof(Application), null);
        }

        [Fact]
        public void IdentifyReadsTheServersAnswer()
        {
            // The server started as its service host starts it (FENROBEX.LocalService's FENROBEX.config in the
            // development data folder, plain http), on a free port given through its own setting.
            using (var running = new RunningServer())
            {
                int port = running.Port;
                // GET http://127.0.0.1:port/FENROBEX5/rpqz/identify, as the login screen sends it.
                var result = FENROBEXCommunicationUtils.IdentifyAsync(string.Format(FENROBEXCommunicationUtils.HTTP_URL_PATTERN, "127.0.0.1:" + port), false).Result;
                Assert.Equal(PQZStatus.OK, result.Item2);
                Assert.Equal(new Guid("5b0f3c2e-6f1d-4c39-9a57-1d0e6f2b7a41"), result.Item1.ServerGuid);
                Assert.Equal(RunningStatus.Running, result.Item1.Status);

                // A server that is not there (nothing at FENROBEX4): no answer, an http error.
                var missing = FENROBEXCommunicationUtils.Identify("http://127.0.0.1:" + port + "/FENROBEX4");
                Assert.Null(missing.Item1);
                Assert.Equal(PQZStatus.HttpError, missing.Item2);
            }
        }

        [Fact]
        public void LoginActivityRefusesAnEmptyServerAddress()
        {
            var instrumentation = new Instrumentation();
            var activity = StartLogIn(instrumentation);
            var login = activity.FindViewById<TextInputLayout>(Resource.Id.urlTextInputLayout);
            Assert.Equal("", login.EditText.Text);

            instrumentation.RunOnMainSync(() => activity.FindViewById<Button>(Resource.Id.buttConnect).PerformClick());
            Android.OS.Looper.MainLooper.Idle(TimeSpan.FromSeconds(5));

            Assert.True(login.ErrorEnabled);
            Assert.Equal("Please enter URL", login.Error);
            Assert.Equal("Please enter url, username, password", activity.FindViewById<TextView>(Resource.Id.loginMessage).Text);
            Assert.True(activity.FindViewById<Button>(Resource.Id.buttConnect).Enabled);
        }

        [Fact]
        public void ConnectPostsTheLogInToTheServerAndShowsItsAnswer()
        {
            using (var running = new RunningServer())
            {
                var instrumentation = new Instrumentation();
                var activity = StartLogIn(instrumentation);
                instrumentation.RunOnMainSync(() =>
                {
                    activity.FindViewById<TextInputLayout>(Resource.Id.urlTextInputLayout).EditText.Text = "127.0.0.1:" + running.Port;
                    activity.FindViewById<TextInputLayout>(Resource.Id.textInputLayout).EditText.Text = "admin";
                    activity.FindViewById<TextInputLayout>(Resource.Id.passwordTextInputLayout).EditText.Text = "secret";
                    activity.FindViewById<Button>(Resource.Id.buttConnect).PerformClick();
                });
                Assert.True(SpinWait.SpinUntil(() => activity.FindViewById<Button>(Resource.Id.buttConnect).Enabled, TimeSpan.FromSeconds(60)));

                // No licence is installed: the server refuses the log-in, and stays up.
                Assert.Equal("The license is invalid", activity.FindViewById<TextView>(Resource.Id.loginMessage).Text);
                Assert.Equal(PQZStatus.OK, FENROBEXCommunicationUtils.Identify(string.Format(FENROBEXCommunicationUtils.HTTP_URL_PATTERN, "127.0.0.1:" + running.Port)).Item2);
            }
        }

        [Fact]
        public void TheAppsLogInRequestGetsASessionFromTheLocalServer()
        {
            using (var local = new LocalServer(DataBaseType.SQLite))
                Assert.NotNull(FENROBEXSecurityManager.Instance.GetSession(AppLogIn(local)));
        }

        [Fact]
        public async Task TheAppsComponentListHoldsTheMeterAddedToTheLocalServer()
        {
            using (var meter = new HttpDevice(page => null))
            using (var local = new LocalServer(DataBaseType.SQLite))
            using (var route = new BinaryRoute(local))
            {
                Guid id = local.AddG4Meter(local.LogIn(), "Feeder 1", meter.Port);
                FENROBEXApplication.Instance.ServiceSessionID = AppLogIn(local);
                FENROBEXApplication.Instance.ServiceURL = route.Url;

                // The app's refresh of its component list (all of the session's components, with their names).
                Assert.Equal(PQZStatus.OK, await FENROBEXApplication.Instance.LoadComps());
                var component = FENROBEXApplication.Instance.Components.Single();
                Assert.Equal(id, component.ID);
                Assert.Equal("Feeder 1", component.VirtualName);
            }
        }

        /// <summary>The app's log-in request as the login screen builds it (user and password encrypted with TripleDES): its session.</summary>
        private static Guid AppLogIn(LocalServer local)
        {
            var request = FENROBEXCommunicationUtils.CreateOpenSessionRequest(Encryption.EncryptWithTripleDES("admin"), Encryption.EncryptWithTripleDES("secret"));
            var answer = new MemoryStream();
            local.Server.RequestBinary(new MemoryStream(PQZBinaryWriter.WriteMessage(request))).CopyTo(answer);
            var opened = (OperationResponseRecord)((FENROBEXResponse)PQZBinaryReader.ReadMessage(answer.ToArray(), null, false)).GetRecord(0);
            Assert.Equal(PQZStatus.OK, opened.Status);
            return Guid.Parse(opened.OperationConfigurationResult.GetConfigurationValue<string>(SessionSettings.SessionID));
        }

        /// <summary>
        /// The local server's binary requests at the address the app posts them to (Url/rpqz/bin): the local server hosts
        /// no REST endpoint, so each post is handed to its RequestBinary.
        /// </summary>
        private sealed class BinaryRoute : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly string Url;

            public BinaryRoute(LocalServer local)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = string.Format(FENROBEXCommunicationUtils.HTTP_URL_PATTERN, "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port);
                probe.Stop();
                _listener.Prefixes.Add(Url + "/rpqz/");
                _listener.Start();
                Task.Run(() =>
                {
                    while (_listener.IsListening)
                        try
                        {
                            var context = _listener.GetContext();
                            local.Server.RequestBinary(context.Request.InputStream).CopyTo(context.Response.OutputStream);
                            context.Response.Close();
                        }
                        catch (Exception) { }
                });
            }

            public void Dispose() => _listener.Close();
        }

        [Fact]
        public void TheDeviceClockScreenOpens()
        {
            var clock = new ConfigurationParameterAndValueContainer();
            clock.AddParamWithValue(StandardConfigurationEnum.MainSNTPAddr, "127.0.0.1");
            FENROBEXApplication.Instance.SetDateTimeFormats(); // as MainActivity does at its start
            FENROBEXApplication.Instance.GeneralConnectionGateway = new G6DeviceConnectionGateway { TimeSettingsConfigurationParametersVal = clock };

            var instrumentation = new Instrumentation();
            var activity = (DeviceTimeSettingsActivity)instrumentation.NewActivity(typeof(DeviceTimeSettingsActivity), null);
            instrumentation.CallActivityOnCreate(activity, null);
            instrumentation.CallActivityOnStart(activity);
            instrumentation.CallActivityOnResume(activity);
            Assert.True(DeviceTimeSettingsActivity.IsRunning);
            Assert.Equal("127.0.0.1", activity.FindViewById<EditText>(Resource.Id.mainSNTPField).Text);
            instrumentation.CallActivityOnStop(activity);
        }

        [Fact]
        public void DeviceSettingValuesReadBackAsTheyWereSet()
        {
            // Polarity -1 is the spinner's third position (2), both ways.
            Assert.Equal(2, DeviceConnectionGateway.FromConfPolarityValToSpinnerPos(DeviceConnectionGateway.FromPolaritySpinnerPosToConfVal(2)));
            // The device clock as the time screen sends it, an afternoon hour (dd/MM/yyyy HH:mm:ss).
            var clock = ConnectionGateway.GetConfAndVal(new CustomConfiguration(CustomConfigurationEnum.syncTimeMode, FENROBEXType.PQZTIME), "25/12/2024 14:30:00");
            Assert.Equal(14, ((FENROBEXValue<PQZDateTime>)clock.ConfigurationValue).Value.Hour);
        }

        [Fact]
        public void PlainDevicesCompareAndTheNotApplicableTableKeepsItsVoltageRow()
        {
            var id = Guid.NewGuid();
            Assert.True(new Data.SolsaVel(id, "Meter").Equals(new Data.SolsaVel(id, "Meter")));

            var rows = DataGridUtils.AddGridRows(new TableLayout(Application.Context), 1, false, TopologyEnum.NotApplicable, SecondarySelectionType.None);
            Assert.Equal(2, rows.Count);
        }

        [Fact]
        public void TheFabHidesOnScrollAndAPickedDateNeedsNoListener()
        {
            var fab = new FloatingActionButton(Application.Context);
            AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.Behavior behavior = new ScrollAwareFABBehavior(Application.Context, null);
            behavior.OnNestedScroll(new AndroidX.CoordinatorLayout.Widget.CoordinatorLayout(Application.Context), fab, fab, 0, 10, 0, 0);
            Assert.Equal(Android.Views.ViewStates.Gone, fab.Visibility);

            new DatePickerDialogFragment().OnDateSet(null, 2024, 0, 1);
        }

        /// <summary>MainActivity started, logged out, on its server login page.</summary>
        private static MainActivity StartLogIn(Instrumentation instrumentation)
        {
            var activity = (MainActivity)instrumentation.NewActivity(typeof(MainActivity), null);
            instrumentation.CallActivityOnCreate(activity, null);
            instrumentation.CallActivityOnStart(activity);
            instrumentation.CallActivityOnResume(activity);

            // Logged out: the pager holds the device search and the server login pages.
            var pager = activity.FindViewById<ViewPager2>(Resource.Id.pager);
            instrumentation.RunOnMainSync(() => pager.CurrentItem = 1);
            return activity;
        }
    }
}
