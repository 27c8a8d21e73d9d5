/*
 * Runs a Firebase JobDispatcher job that restores the server connection from saved preferences and
 * then keeps it alive. OnStartJob works on a background task: it reads the URL, credentials and
 * connection state, reconnects if needed, and calls StartUpdates. StartUpdates starts the
 * PushDataToApp refresh loops and a NOP loop that sends a request every twelve minutes. OnStopJob
 * and the NOP loop both go through FinishServiceSteps, which raises the cancel flags and closes
 * the current session. State is shared through the FENROBEXApplication singleton, the
 * PushDataToApp cancel flag and the static IsServiceRunning property.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Firebase.JobDispatcher;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.Mobile.Helpers;
using FENROBEX.Mobile.Helpers.Connection;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Core.Services
{
    /// <summary>  
    /// Used to get data from PQView Server using JobSchedulerAPI and keep the server session alive.  
    /// </summary>  
    [Service(Name = "fenrobex.mobile.core.services.FENROBEXMobileJobService", Exported = false, Permission = "android.permission.BIND_JOB_SERVICE"), IntentFilter(new String[] { "com.firebase.jobdispatcher.ACTION_EXECUTE" })]
    public class FENROBEXMobileJobService : JobService
    {
        readonly TimeSpan USER_CRADENTIALS_CHANGED_WAIT_PERIOD = TimeSpan.FromMinutes(10);
        readonly TimeSpan NEW_ATTEMPT_TIMEOUT = TimeSpan.FromMinutes(10);
        // Pause between NOP requests, also used after an exception so that repeated failures do
        // not make the loop spin.
        readonly TimeSpan NOP_TIME_PERIOD = TimeSpan.FromMinutes(12);

        private const int UPDATE_COMPONENTS_TIME_IN_MILLISEC = 10000;
        // Set by FinishServiceSteps and checked by the NOP loop on each pass; cleared again
        // whenever a new job starts.
        private bool _isJobCancelled = false;

        internal const String TAG = "push-notification-service";
        public override bool OnStartJob(IJobParameters jobParameters)
        {
            _isJobCancelled = false;
            PushDataToApp.Instant.IsJobCancelled = false;
            // Cancelling the previous token source makes any NOP loop from an earlier run stop at
            // its next check, before StartUpdates installs a new source.
            if (FENROBEXApplication.Instance.TokenSource != null)
            {
                FENROBEXApplication.Instance.TokenSource.Cancel();
            }

            Task.Run(async () =>
            {
                try
                {
                    ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
                    String URLOfService = prefs.GetString("url", null);
                    String userName = prefs.GetString("user", null);
                    String password = prefs.GetString("password", null);

                    // A missing key defaults to 2, cast through short into the enum; the value is
                    // stored on the singleton before the check below reads it back.
                    FENROBEXConnectionState? connectionState = (FENROBEXConnectionState)(short)prefs.GetInt("connectionState", 2);
                    FENROBEXApplication.Instance.ConnectionState = connectionState.Value;
                    FENROBEXApplication.Instance.ServiceURL = URLOfService;
                    // Already connected with a session, so only the refresh loops need to be
                    // restarted.
                    if (FENROBEXApplication.Instance.ConnectionState == FENROBEXConnectionState.Connected && FENROBEXApplication.Instance.ServiceSessionID != null) //No actions needed
                    {
                        StartUpdates(jobParameters);
                        return;
                    }
                    else if (FENROBEXApplication.Instance.IsServiceLogin())
                    {
                        // If any saved value is empty, this branch does nothing further and does
                        // not call JobFinished.
                        if (!String.IsNullOrEmpty(URLOfService) && !String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(password))
                        {
                            // A gateway is created only when none exists, seeded with the current
                            // session ID and URL before ConnectToServer runs.
                            if (FENROBEXApplication.Instance.GeneralConnectionGateway == null)
                            {
                                FENROBEXApplication.Instance.GeneralConnectionGateway = new ServiceConnectionGateway();
                                FENROBEXApplication.Instance.GeneralConnectionGateway.SessionID = FENROBEXApplication.Instance.ServiceSessionID;
                                FENROBEXApplication.Instance.GeneralConnectionGateway.URL = FENROBEXApplication.Instance.ServiceURL;
                            }
                            PQZStatus status = await FENROBEXApplication.Instance.ConnectToServer(userName, password, URLOfService);
                            // StartUpdates runs after the connect attempt whatever status it
                            // returns.
                            StartUpdates(jobParameters);//For update the start system time
                            return;
                        }
                    }
                    else //Service is disconnected
                    {
                        // Login is not active, so the state is cleared and the job is reported
                        // finished without asking for a reschedule.
                        FinishServiceSteps(jobParameters);
                        base.JobFinished(jobParameters, false);
                    }
                }
                catch (Exception)
                {
                }
            });
            // Returning true tells the dispatcher that work continues on the background task,
            // which reports completion later through JobFinished.
            return true;
        }
        public override bool OnStopJob(IJobParameters jobParameters)
        {
            FinishServiceSteps(jobParameters);
            // Passing true asks the dispatcher to reschedule the job, and returning true also asks
            // for a retry.
            base.JobFinished(jobParameters, true);
            return true;
        }
        // Static so that other code can see whether the update loops were started; StartUpdates
        // sets it true and FinishServiceSteps sets it false.
        public static bool IsServiceRunning { get; set; }
        private void FinishServiceSteps(IJobParameters jobParameters)
        {
            try
            {
                IsServiceRunning = false;

                _isJobCancelled = true;
                PushDataToApp.Instant.IsJobCancelled = true;
                // The ID is captured before the property is nulled, so the background CloseSession
                // call still receives the old session.
                Guid? oldServiceSession = FENROBEXApplication.Instance.ServiceSessionID;
                if (FENROBEXApplication.Instance.ServiceSessionID != null)
                {
                    // CloseSession is not awaited, and the session ID is cleared right after the
                    // task is queued.
                    Task.Run(() =>
                    {
                        return FENROBEXApplication.Instance.CloseSession(true, oldServiceSession);
                    });
                    FENROBEXApplication.Instance.ServiceSessionID = null;
                }
            }
            catch (Exception)
            {
            }
        }
        public void StartUpdates(IJobParameters jobParameters)
        {
            IsServiceRunning = true;
            // A fresh token source must exist before StartNOPRefresh reads its token on the new
            // task, since OnStartJob cancelled the old one.
            FENROBEXApplication.Instance.TokenSource = new CancellationTokenSource();
            PushDataToApp.Instant.StartComponentAndEventsRefresh(FENROBEXApplication.Instance.ServiceURL);
            PushDataToApp.Instant.StartComponentPushRefresh(FENROBEXApplication.Instance.ServiceURL);
            PushDataToApp.Instant.StartPQEventsRefresh(FENROBEXApplication.Instance.ServiceURL);
            PushDataToApp.Instant.StartSystemEventsRefresh(FENROBEXApplication.Instance.ServiceURL);
            StartNOPRefresh(FENROBEXApplication.Instance.ServiceURL, jobParameters);
        }

        private void StartNOPRefresh(String URL, IJobParameters jobParameters)
        {
            Task.Run(async () =>
            {
                CancellationToken ct = FENROBEXApplication.Instance.TokenSource.Token;
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);

                // The loop stops when the token is cancelled by a later OnStartJob or when
                // FinishServiceSteps sets the job flag.
                while (!ct.IsCancellationRequested && !_isJobCancelled)
                {
                    try
                    {
                        // Losing the login ends the loop after clearing the session and flags.
                        if (!FENROBEXApplication.Instance.IsServiceLogin())
                        {
                            FinishServiceSteps(jobParameters);
                            break;
                        }
                        else
                        {
                            // While the service has to be inactive, the loop blocks on the reset
                            // event until other code sets it.
                            if (FENROBEXApplication.Instance.IsServiceNeedToBeInactive())
                            {
                                FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Wait();
                            }
                            // With no session, Guid.Empty is sent both as the message content and
                            // as the request's session ID.
                            Guid sessionID = Guid.Empty;
                            if (FENROBEXApplication.Instance.ServiceSessionID != null)
                            {
                                sessionID = FENROBEXApplication.Instance.ServiceSessionID.Value;
                            }
                            ConfigurationParameterAndValueContainer paramsContainer = new ConfigurationParameterAndValueContainer();
                            paramsContainer.AddParamWithValue<string>(StandardConfigurationEnum.MessageContent, sessionID.ToString());

                            OperationRequestRecord opRequestRecord = new OperationRequestRecord(null, OperationType.NOP, paramsContainer);
                            FENROBEXRequest pqRequest = new FENROBEXRequest(Guid.NewGuid(), sessionID);
                            pqRequest.AddRecord(opRequestRecord);

                            // Sent with the shared regular timeout, and the loop goes on whether
                            // or not the call succeeds.
                            var response = await FENROBEXCommunicationUtils.SendResponseAsync(URL, pqRequest, FENROBEXApplication.REGULAR_REQUEST_TIMEOUT, true);
                        }
                        //Delay
                        await Task.Delay(NOP_TIME_PERIOD);                        
                    }
                    catch (Exception)
                    {
                        await Task.Delay(NOP_TIME_PERIOD);
                    }
                }
                // Reached once the loop exits through cancellation, the job flag or a lost login,
                // and reports the job done without a reschedule.
                base.JobFinished(jobParameters, false);
            });
        }

        // Builds a notification that opens MainActivity when tapped and dismisses itself; the
        // fixed notification ID means a repeat call replaces the earlier one instead of adding
        // another.
        private static void AddOrUpdateWrongCradentialsPushNotification()
        {
            Intent notificationIntent = new Intent(Application.Context, typeof(MainActivity));
            PendingIntent pendingIntent = PendingIntent.GetActivity(Application.Context, 0, notificationIntent, PendingIntentFlags.UpdateCurrent);
            AndroidX.Core.App.NotificationCompat.Builder builder = null;
            // From Android O onward the builder takes a channel ID; older versions use the
            // constructor without a channel.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.O)
            {
                builder = new AndroidX.Core.App.NotificationCompat.Builder(Application.Context, "sapphireChannel")
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .SetContentTitle(Application.Context.Resources.GetString(Resource.String.INVALID_SESNSION_CRADENTIALS_PUSH_PANEL_TITLE))
                .SetSmallIcon(Resource.Drawable.ios_push_badge);
            }
            else
            {
                builder = new AndroidX.Core.App.NotificationCompat.Builder(Application.Context)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .SetContentTitle(Application.Context.Resources.GetString(Resource.String.INVALID_SESNSION_CRADENTIALS_PUSH_PANEL_TITLE))
                .SetSmallIcon(Resource.Drawable.ios_push_badge);
            }
            var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            notificationManager.Notify(1002, builder.Build());
        }


    }
 }
