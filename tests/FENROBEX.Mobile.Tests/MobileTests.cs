using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using AndroidX.ViewPager2.Widget;
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Mobile;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Fragments.Login_Fragments;
using FENROBEX.PQZxml;
using Google.Android.Material.TextField;
using Xunit;

namespace FENROBEX.Mobile.Tests
{
    /// <summary>The app on the Android stand-in: the server identify call, and the login screen.</summary>
    public class MobileTests
    {
        static MobileTests()
        {
            if (Application.Context == null)
                Instrumentation.NewApplication(typeof(Application), null);
        }

        /// <summary>A server on 127.0.0.1 answering GET {prefix}/rpqz/identify as 143's REST handler does
        /// (PQZxmlWriter.WriteMessageIdentify of the server's IdentifyResponse), or with the given HTTP status.</summary>
        static string Serve(Func<HttpListenerContext, bool> handle, out HttpListener listener)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/FENROBEX5/rpqz/");
            listener.Start();
            var l = listener;
            Task.Run(() =>
            {
                while (l.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = l.GetContext(); } catch { return; }
                    handle(ctx);
                    ctx.Response.Close();
                }
            });
            return string.Format(FENROBEXCommunicationUtils.HTTP_URL_PATTERN, "127.0.0.1:" + port);
        }

        [Fact]
        public void IdentifyReadsTheServersAnswer()
        {
            var serverGuid = Guid.NewGuid();
            string url = Serve(ctx =>
            {
                Assert.Equal("GET", ctx.Request.HttpMethod);
                Assert.Equal("/FENROBEX5/rpqz/identify", ctx.Request.Url.AbsolutePath);
                string body = PQZxmlWriter.WriteMessageIdentify(new IdentifyResponse(Guid.NewGuid(), new Version(5, 2, 1, 0), serverGuid, RunningStatus.Started), true);
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.ContentType = "application/xml";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                return true;
            }, out var listener);
            using (listener)
            {
                var result = FENROBEXCommunicationUtils.IdentifyAsync(url, false).Result;

                Assert.Equal(PQZStatus.OK, result.Item2);
                Assert.Equal(serverGuid, result.Item1.ServerGuid);
                Assert.Equal(new Version(5, 2, 1, 0), result.Item1.ProductVersion);
                Assert.Equal(RunningStatus.Started, result.Item1.Status);
            }
        }

        [Fact]
        public void IdentifyReportsAFailedHttpAnswerWithoutAResponse()
        {
            string url = Serve(ctx => { ctx.Response.StatusCode = 503; return true; }, out var listener);
            using (listener)
            {
                var result = FENROBEXCommunicationUtils.Identify(url);

                Assert.Null(result.Item1);
                Assert.NotEqual(PQZStatus.OK, result.Item2);
            }
        }

        [Fact]
        public void LoginActivityRefusesAnEmptyServerAddress()
        {
            var instrumentation = new Instrumentation();
            var activity = (MainActivity)instrumentation.NewActivity(typeof(MainActivity), null);
            instrumentation.CallActivityOnCreate(activity, null);
            instrumentation.CallActivityOnStart(activity);
            instrumentation.CallActivityOnResume(activity);

            // Logged out: the pager holds the device search and the server login pages.
            var pager = activity.FindViewById<ViewPager2>(Resource.Id.pager);
            instrumentation.RunOnMainSync(() => pager.CurrentItem = 1);
            var login = activity.FindViewById<TextInputLayout>(Resource.Id.urlTextInputLayout);
            Assert.NotNull(login);
            Assert.Equal("", login.EditText.Text);

            instrumentation.RunOnMainSync(() => activity.FindViewById<Button>(Resource.Id.buttConnect).PerformClick());
            Android.OS.Looper.MainLooper.Idle(TimeSpan.FromSeconds(5));

            Assert.True(login.ErrorEnabled);
            Assert.Equal("Please enter URL", login.Error);
            Assert.Equal("Please enter url, username, password", activity.FindViewById<TextView>(Resource.Id.loginMessage).Text);
            Assert.True(activity.FindViewById<Button>(Resource.Id.buttConnect).Enabled);
            Assert.True(pager.UserInputEnabled);
        }
    }
}
