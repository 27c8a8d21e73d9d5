using System;
using Android.App;
using Android.Widget;
using AndroidX.ViewPager2.Widget;
using FENROBEX.Data.Common;
using FENROBEX.ClientCommunication.Tests;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Mobile.Core.Communication;
using Google.Android.Material.TextField;
using Xunit;

namespace FENROBEX.Mobile.Tests
{
    /// <summary>The app on the Android stand-in: identifying the server (143), and the login screen.</summary>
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
            // The server started as its service host starts it (112's FENROBEX.config in the development data
            // folder, plain http), on a free port given through its own setting.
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
            var activity = (MainActivity)instrumentation.NewActivity(typeof(MainActivity), null);
            instrumentation.CallActivityOnCreate(activity, null);
            instrumentation.CallActivityOnStart(activity);
            instrumentation.CallActivityOnResume(activity);

            // Logged out: the pager holds the device search and the server login pages.
            var pager = activity.FindViewById<ViewPager2>(Resource.Id.pager);
            instrumentation.RunOnMainSync(() => pager.CurrentItem = 1);
            var login = activity.FindViewById<TextInputLayout>(Resource.Id.urlTextInputLayout);
            Assert.Equal("", login.EditText.Text);

            instrumentation.RunOnMainSync(() => activity.FindViewById<Button>(Resource.Id.buttConnect).PerformClick());
            Android.OS.Looper.MainLooper.Idle(TimeSpan.FromSeconds(5));

            Assert.True(login.ErrorEnabled);
            Assert.Equal("Please enter URL", login.Error);
            Assert.Equal("Please enter url, username, password", activity.FindViewById<TextView>(Resource.Id.loginMessage).Text);
            Assert.True(activity.FindViewById<Button>(Resource.Id.buttConnect).Enabled);
        }
    }
}
