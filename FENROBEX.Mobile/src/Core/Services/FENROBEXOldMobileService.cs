/*
 * An Android background service that restores connection settings from shared preferences, logs in
 * when needed, and then runs five background loops. One loop reloads components and events
 * periodically, three keep push sessions for new or deleted components, PQ events and system
 * events, and one sends a network-operation request on a fixed period. All loops share one
 * CancellationTokenSource on the application singleton; StartUpdates swaps in a new source and
 * cancels the old one, so earlier loops stop at their next check. Each loop stops the service when
 * the application reports no service login, and blocks on a shared ManualResetEvent while the
 * service must be inactive. After a failed or unconnected round, each push loop backs off through
 * WaitIfNeededAfterPush, and OnDestroy closes the service session in the background.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Core.Enums;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.Mobile.Helpers.Connection;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Core.Services
{
    /// <summary>
    /// This service maintains the requests for refreshing components and PQ Events - in persistence performance 
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "FENROBEX.UpdateService" })]
    public class FENROBEXOldMobileService : Android.App.Service
    {
        #region Private Fields
        private Android.OS.IBinder _binder;

        private Dictionary<Guid, FENROBEX.Mobile.Data.SolsaVel> _componentMap = new Dictionary<Guid, FENROBEX.Mobile.Data.SolsaVel>();

        //In milisec-10 seconds.
        private const int UPDATE_COMPONENTS_TIME_IN_MILLISEC = 10000;

        private readonly TimeSpan USER_CRADENTIALS_CHANGED_WAIT_PERIOD = TimeSpan.FromMinutes(10);
        private readonly TimeSpan NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD = TimeSpan.FromMinutes(1);
        private readonly TimeSpan NOT_CONNECTED_COMPONENT_REFRESH_WAIT_PERIOD = TimeSpan.FromMinutes(20);
        // After a successful reload the component loop waits this period and then the 20-minute
        // period at the end of its body, so successful reloads are about 4 h 20 min apart.
        private readonly TimeSpan REFRESH_COMPONENTS_WAIT_PERIOD = TimeSpan.FromHours(4);
        // Foreground delay used by the PQ and system event loops when the application holds no
        // components yet, so they recheck soon after the first load.
        private readonly TimeSpan NO_COMPONENTS_WAIT_PERIOD = TimeSpan.FromSeconds(20);
        // Longest time WaitIfNeededAfterPush blocks while the app is in the background; after it
        // expires, the loop retries even if nothing signalled the event.
        private readonly TimeSpan NEW_ATTEMPT_TIMEOUT = TimeSpan.FromMinutes(10);
        // Period of the network-operation loop, applied after both successful and failed sends.
        private readonly TimeSpan NOP_TIME_PERIOD = TimeSpan.FromMinutes(12);
        private bool _isEventsInitialized = false;
        private Dictionary<SolsaVel, List<FENROBEX.Data.Events.PQEvent>> _compToPQEventListMap;
        private bool _isThreadExisted = false;
        // Static, so it is shared by every instance of the service; it makes StartUpdates run one
        // call at a time, so two callers cannot both install a token source and start two sets of
        // loops.
        private static readonly object _startUpdatesLock = new object();
        #endregion
        #region Override Methods

        // Returning null means clients cannot bind to this service; it only runs through start
        // requests.
        public override Android.OS.IBinder OnBind(Android.Content.Intent intent)
        {
            return null;
        }

        [return: Android.Runtime.GeneratedEnum]
        public override Android.App.StartCommandResult OnStartCommand(Android.Content.Intent intent, [Android.Runtime.GeneratedEnum] Android.App.StartCommandFlags flags, int startId)
        {
            // Cancelling here asks loops from an earlier start to end at their next cancellation
            // check; StartUpdates cancels again when it installs the new source.
            if (FENROBEXApplication.Instance.TokenSource != null)
            {
                FENROBEXApplication.Instance.TokenSource.Cancel();
            }
            // Login is awaited inside this task, so OnStartCommand returns at once and the work
            // runs on a thread-pool thread.
            Task.Run(async () =>
            {
                try
                {
                    var preferences = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
                    // These keys must match whatever code writes the preferences; a missing key
                    // yields null, which the login branch below treats as not configured.
                    string serviceURL = preferences.GetString("url", null);
                    string user = preferences.GetString("user", null);
                    string pass = preferences.GetString("password", null);
                    // When the key is absent the stored state defaults to NotConnected, so the
                    // first start after installation goes through the login branch.
                    FENROBEX.Mobile.Data.Enums.FENROBEXConnectionState connectionState = (FENROBEX.Mobile.Data.Enums.FENROBEXConnectionState)preferences.GetInt("connectionState", (short)FENROBEXConnectionState.NotConnected);

                    FENROBEXApplication.Instance.ConnectionState = connectionState;
                    FENROBEXApplication.Instance.ServiceURL = serviceURL;
                    // Already connected with a live session ID: the loops start without a new
                    // login.
                    if (FENROBEXApplication.Instance.ConnectionState == FENROBEX.Mobile.Data.Enums.FENROBEXConnectionState.Connected
                        && FENROBEXApplication.Instance.ServiceSessionID != null)
                    {
                        StartUpdates();
                    }
                    else if (FENROBEXApplication.Instance.IsServiceLogin())
                    {
                        // All three settings must be present. If any is empty, neither
                        // StartUpdates nor StopSelf runs, and the service stays started with no
                        // loops.
                        if (!String.IsNullOrEmpty(serviceURL) && !String.IsNullOrEmpty(user) && !String.IsNullOrEmpty(pass))
                        {
                            // The gateway is created only once and is seeded with the current
                            // session ID and URL; an existing gateway is left untouched.
                            if (FENROBEXApplication.Instance.GeneralConnectionGateway == null)
                            {
                                FENROBEXApplication.Instance.GeneralConnectionGateway = new ServiceConnectionGateway();
                                FENROBEXApplication.Instance.GeneralConnectionGateway.SessionID = FENROBEXApplication.Instance.ServiceSessionID;
                                FENROBEXApplication.Instance.GeneralConnectionGateway.URL = FENROBEXApplication.Instance.ServiceURL;
                            }

                            // The login status is not inspected; StartUpdates runs either way, and
                            // the loops then check ConnectionState on each pass.
                            var status = await FENROBEXApplication.Instance.ConnectToServer(user, pass, serviceURL);
                            StartUpdates();
                        }
                    }
                    else
                    {
                        // No service login is active, so there is nothing to refresh and the
                        // service ends itself.
                        StopSelf();
                    }
                }
                catch (Exception)
                {
                }
            });
            // Sticky lets Android recreate the service after it is killed and call OnStartCommand
            // again. The intent is not read here, so a restart with a null intent takes the same
            // path.
            return Android.App.StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            try
            {
                // The ID is captured before the field is cleared, so the background close still
                // receives the old value after the field is set to null below.
                Guid? oldServiceSession = FENROBEXApplication.Instance.ServiceSessionID;
                if (FENROBEXApplication.Instance.ServiceSessionID != null)
                {
                    // The close task is not awaited, so OnDestroy does not wait for the server to
                    // answer.
                    Task.Run(() =>
                    {
                        return FENROBEXApplication.Instance.CloseSession(true, oldServiceSession);
                    });
                    // The ID is cleared right away, so a later start sees no session and logs in
                    // again instead of reusing a closed one.
                    FENROBEXApplication.Instance.ServiceSessionID = null;
                }

                base.OnDestroy();
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region Public Methods

        // Called from OnStartCommand after the connection state is known; each call replaces every
        // loop that is running.
        public void StartUpdates()
        {
            lock (_startUpdatesLock)
            {
                var oldSource = FENROBEXApplication.Instance.TokenSource;
                // The new source is installed before the old one is cancelled, so each Start
                // method below reads a token that is still live.
                FENROBEXApplication.Instance.TokenSource = new System.Threading.CancellationTokenSource();
                if (oldSource != null)
                {
                    oldSource.Cancel();
                }
                // Each loop receives the URL held at this moment; a later URL change reaches the
                // loops only through another StartUpdates call.
                StartComponentAndEventsRefresh(FENROBEXApplication.Instance.ServiceURL);
                StartComponentPushRefresh(FENROBEXApplication.Instance.ServiceURL);
                StartPQEventsRefresh(FENROBEXApplication.Instance.ServiceURL);
                StartSystemEventsRefresh(FENROBEXApplication.Instance.ServiceURL);
                StartNOPRefresh(FENROBEXApplication.Instance.ServiceURL);
            }
        }
        #endregion
        #region Private Methods
        // Reloads components and events through LoadCompsAndEvents while connected; the URL
        // argument is not used in the body.
        private void StartComponentAndEventsRefresh(string URL)
        {
            var ct = FENROBEXApplication.Instance.TokenSource.Token;
            Task.Run(async () =>
            {
                // Cancellation is checked only here, and the delays do not take the token. A loop
                // cancelled during the 4-hour wait ends only after up to 4 h 20 min.
                while (!ct.IsCancellationRequested)
                {
                    try
                    {
                        // A lost service login ends the whole service, not just this loop; the
                        // other loops reach the same check and also call StopSelf.
                        if (FENROBEXApplication.Instance.IsServiceLogin() == false)
                        {
                            this.StopSelf();
                            break;
                        }
                        /// While app is out of forground, we need to pause this thread until app become forground.
                        if (FENROBEXApplication.Instance.IsServiceNeedToBeInactive())
                        {
                            // This loop waits without resetting the event, so if the event is
                            // already set it passes straight through.
                            FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Wait();
                        }

                        if (FENROBEXApplication.Instance.ConnectionState == FENROBEX.Mobile.Data.Enums.FENROBEXConnectionState.Connected)
                        {
                            try
                            {
                                PQZStatus status = await FENROBEXApplication.Instance.LoadCompsAndEvents(false);
                                // Only OK adds the long wait. An error or a non-OK status falls
                                // through to the 20-minute delay, so a failed reload is retried 20
                                // minutes later.
                                if (status == PQZStatus.OK)
                                {
                                    await Task.Delay(REFRESH_COMPONENTS_WAIT_PERIOD);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    await Task.Delay(NOT_CONNECTED_COMPONENT_REFRESH_WAIT_PERIOD);
                }
            });
        }
        // Keeps a push session for new or deleted components and repeatedly calls
        // UpdatePushNewOrDeleteCompOperation, reopening the session when none is held.
        private void StartComponentPushRefresh(string URL)
        {
            // The token is read before the task starts, so a TokenSource replaced later is not
            // picked up here.
            var ct = FENROBEXApplication.Instance.TokenSource.Token;
            Task.Run(async () =>
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
                while (!ct.IsCancellationRequested)
                {
                    try
                    {
                        if (FENROBEXApplication.Instance.IsServiceLogin() == false)
                        {
                            this.StopSelf();
                            break;
                        }
                        /// While app is out of forground, we need to pause this thread until app become forground.
                        if (FENROBEXApplication.Instance.IsServiceNeedToBeInactive())
                        {
                            // Unlike the other loops, this one resets the shared event before
                            // waiting, so it blocks until some other code sets the event again.
                            // Because the event is shared, the reset also makes the other loops'
                            // Wait calls block.
                            FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Reset();
                            FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Wait();
                        }
                        
                        if (FENROBEXApplication.Instance.ConnectionState != FENROBEX.Mobile.Data.Enums.FENROBEXConnectionState.Connected)
                        {
                            await WaitIfNeededAfterPush(PQZStatus.Undefined, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                            continue;
                        }
                            // When no service session exists, Guid.Empty is sent as the request
                            // session.
                            Guid oldServiceSession = Guid.Empty;
                            if (FENROBEXApplication.Instance.ServiceSessionID != null)
                            {
                                oldServiceSession = FENROBEXApplication.Instance.ServiceSessionID.Value;
                            }
                            // The push session is opened only when no ID is stored; once stored,
                            // the ID is reused on every pass until other code clears it.
                            if (FENROBEXApplication.Instance.PushDeleteOrNewCompsSessionID == null)
                            {
                                // The open request carries one GetPushEventsRecord with the
                                // SyncToken command and the ComponentsPush request type.
                                GetPushEventsRecord pushComponentsEvent = new GetPushEventsRecord(null, 0, 0, 0, PushEventCommand.SyncToken);
                                pushComponentsEvent.EventRequestType = EventRequestTypeEnum.ComponentsPush;
                                FENROBEXRequest request = new FENROBEXRequest();
                                request.SessionID = oldServiceSession;
                                request.AddRecord(pushComponentsEvent);
                                // Opening a push session uses the application's
                                // OPEN_PUSH_SESSION_TIMEOUT instead of the regular request
                                // timeout.
                                Tuple<FENROBEXResponse, PQZStatus> res = await FENROBEXCommunicationUtils.SendResponseAsync(URL, request, FENROBEXApplication.Instance.OPEN_PUSH_SESSION_TIMEOUT, true);
                                bool IsSessionKeyRetrieved = false;

                                if (res.Item2 == PQZStatus.OK)
                                {
                                    // Only the first record of the response is examined. It must
                                    // be a PushEventsRecord whose command is StartPushPostLogin,
                                    // and the session ID it carries becomes this loop's push
                                    // session.
                                    PushEventsRecord pRecord = res.Item1.GetRecord(0) as PushEventsRecord;
                                    if (pRecord != null && pRecord.Command == PushEventCommand.StartPushPostLogin)
                                    {
                                        FENROBEXApplication.Instance.PushDeleteOrNewCompsSessionID = pRecord.sessionID;
                                        IsSessionKeyRetrieved = true;
                                    }
                                }

                                // Without a session ID the loop backs off and tries to open the
                                // session again on its next pass.
                                if (IsSessionKeyRetrieved == false)
                                {
                                    await WaitIfNeededAfterPush(PQZStatus.Undefined, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                                    continue;
                                }
                            }

                            PQZStatus pushNewOrDeleteCompsStatus = await FENROBEXApplication.Instance.UpdatePushNewOrDeleteCompOperation();

                            // OK and SessionClosed return without waiting, so the next push call
                            // follows at once; any other status waits before the next round.
                            await WaitIfNeededAfterPush(pushNewOrDeleteCompsStatus, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                        
                    }
                    catch (Exception)
                    {
                        // After an exception, an open push session is closed with the current
                        // service session ID, and any error from the close is ignored so the loop
                        // survives.
                        try
                        {
                            if (FENROBEXApplication.Instance.PushDeleteOrNewCompsSessionID != null)
                            {
                                await FENROBEXApplication.Instance.ClosePushSession(FENROBEXApplication.Instance.ServiceSessionID, PushSessionTypeEnum.AddOrDeleteCompPush);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // The back-off runs with Undefined, which always counts as a failure, so
                        // it waits either the foreground delay or the background timeout.
                        await WaitIfNeededAfterPush(PQZStatus.Undefined, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                    }
                }
            });
        }
        // Same pattern as the component push loop, for PQ events, with PushMobilePQEventsSessionID
        // as the stored session and UpdatePushMobilePQEventsOperation as the repeated call.
        private void StartPQEventsRefresh(string URL)
        {
            var ct = FENROBEXApplication.Instance.TokenSource.Token;
            Task.Run(async () =>
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
                while (!ct.IsCancellationRequested)
                {                   
                try
                {
                    if (FENROBEXApplication.Instance.IsServiceLogin() == false)
                    {
                        this.StopSelf();
                        break;
                    }
                    /// While app is out of forground, we need to pause this thread until app become forground.
                    if (FENROBEXApplication.Instance.IsServiceNeedToBeInactive())
                    {
                        FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Wait();
                    }

                    if (FENROBEXApplication.Instance.ConnectionState != FENROBEX.Mobile.Data.Enums.FENROBEXConnectionState.Connected)
                    {
                        await WaitIfNeededAfterPush(PQZStatus.Undefined, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                        continue;
                    }

                        Guid oldServiceSession = Guid.Empty;
                        if (FENROBEXApplication.Instance.ServiceSessionID != null)
                        {
                            oldServiceSession = FENROBEXApplication.Instance.ServiceSessionID.Value;
                        }
                        int cCount = 0;
                        // Only the count is read under CompRWLock's read lock, and the lock is
                        // released in finally even if reading the count throws.
                        FENROBEXApplication.Instance.CompRWLock.EnterReadLock();
                        try
                        {
                            cCount = FENROBEXApplication.Instance.Components.Count;
                        }
                        finally
                        {
                            FENROBEXApplication.Instance.CompRWLock.ExitReadLock();
                        }
                        // With no components there is nothing to push events for. In the
                        // foreground the loop rechecks after 20 seconds; in the background it
                        // waits on the event for up to 10 minutes.
                        if (cCount == 0)
                        {
                            await WaitIfNeededAfterPush(PQZStatus.Undefined, NO_COMPONENTS_WAIT_PERIOD);
                            continue;
                        }

                        if (FENROBEXApplication.Instance.PushMobilePQEventsSessionID == null)
                        {
                            // This session is opened with the same ComponentsPush request type as
                            // the component push session; only the ID it is stored under differs.
                            GetPushEventsRecord pushComponentsEvent = new GetPushEventsRecord(null, 0, 0, 0, PushEventCommand.SyncToken);
                            pushComponentsEvent.EventRequestType = EventRequestTypeEnum.ComponentsPush;
                            FENROBEXRequest request = new FENROBEXRequest();
                            request.SessionID = oldServiceSession;
                            request.AddRecord(pushComponentsEvent);
                            Tuple<FENROBEXResponse, PQZStatus> res = await FENROBEXCommunicationUtils.SendResponseAsync(URL, request, FENROBEXApplication.Instance.OPEN_PUSH_SESSION_TIMEOUT, true);
                            bool IsSessionKeyRetrieved = false;

                            if (res.Item2 == PQZStatus.OK)
                            {
                                PushEventsRecord pRecord = res.Item1.GetRecord(0) as PushEventsRecord;
                                if (pRecord != null && pRecord.Command == PushEventCommand.StartPushPostLogin)
                                {
                                    FENROBEXApplication.Instance.PushMobilePQEventsSessionID = pRecord.sessionID;
                                    IsSessionKeyRetrieved = true;
                                }
                            }
                            if (IsSessionKeyRetrieved == false)
                            {
                                await WaitIfNeededAfterPush(PQZStatus.Undefined, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                                continue;
                            }
                        }

                        // The status returned here decides whether the next PQ event round starts
                        // immediately or after a back-off.
                        PQZStatus pushMobileStatus = await FENROBEXApplication.Instance.UpdatePushMobilePQEventsOperation();
                        await WaitIfNeededAfterPush(pushMobileStatus, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                }
                catch (Exception)
                {
                    try
                    {
                        if (FENROBEXApplication.Instance.PushMobilePQEventsSessionID != null)
                        {
                            // The close is tagged PQEventPush, so it targets this loop's push
                            // session and not the others.
                            await FENROBEXApplication.Instance.ClosePushSession(FENROBEXApplication.Instance.ServiceSessionID, PushSessionTypeEnum.PQEventPush);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    await WaitIfNeededAfterPush(PQZStatus.Undefined, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                }
                }
            });
        }

        // Same pattern for system events, with PushSystemEventsSessionID as the stored session and
        // UpdatePushSystemEventsOperation as the repeated call.
        private void StartSystemEventsRefresh(string URL)
        {
            var ct = FENROBEXApplication.Instance.TokenSource.Token;
            Task.Run(async () =>
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
                while (!ct.IsCancellationRequested)
                {
                    try
                    {
                        if (FENROBEXApplication.Instance.IsServiceLogin() == false)
                        {
                            this.StopSelf();
                            break;
                        }
                        /// While app is out of forground, we need to pause this thread until app become forground.
                        if (FENROBEXApplication.Instance.IsServiceNeedToBeInactive())
                        {
                            FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Wait();
                        }

                        if (FENROBEXApplication.Instance.ConnectionState != FENROBEX.Mobile.Data.Enums.FENROBEXConnectionState.Connected)
                        {
                            await WaitIfNeededAfterPush(PQZStatus.Undefined, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                            continue;
                        }
                        
                        Guid oldServiceSession = Guid.Empty;
                        if (FENROBEXApplication.Instance.ServiceSessionID != null)
                        {
                            oldServiceSession = FENROBEXApplication.Instance.ServiceSessionID.Value;
                        }
                        int cCount = 0;
                        FENROBEXApplication.Instance.CompRWLock.EnterReadLock();
                        try
                        {
                            cCount = FENROBEXApplication.Instance.Components.Count;
                        }
                        finally
                        {
                            FENROBEXApplication.Instance.CompRWLock.ExitReadLock();
                        }
                        // As in the PQ event loop, an empty component list delays this loop by the
                        // short no-components period in the foreground.
                        if (cCount == 0)
                        {
                            await WaitIfNeededAfterPush(PQZStatus.Undefined, NO_COMPONENTS_WAIT_PERIOD);
                            continue;
                        }

                        // Opened with the same SyncToken and ComponentsPush request as the other
                        // two push sessions, and stored separately.
                        if (FENROBEXApplication.Instance.PushSystemEventsSessionID == null)
                        {
                            GetPushEventsRecord pushComponentsEvent = new GetPushEventsRecord(null, 0, 0, 0, PushEventCommand.SyncToken);
                            pushComponentsEvent.EventRequestType = EventRequestTypeEnum.ComponentsPush;
                            FENROBEXRequest request = new FENROBEXRequest();
                            request.SessionID = oldServiceSession;
                            request.AddRecord(pushComponentsEvent);
                            Tuple<FENROBEXResponse, PQZStatus> res = await FENROBEXCommunicationUtils.SendResponseAsync(URL, request, FENROBEXApplication.Instance.OPEN_PUSH_SESSION_TIMEOUT, true);
                            bool IsSessionKeyRetrieved = false;

                            if (res.Item2 == PQZStatus.OK)
                            {
                                PushEventsRecord pRecord = res.Item1.GetRecord(0) as PushEventsRecord;
                                if (pRecord != null && pRecord.Command == PushEventCommand.StartPushPostLogin)
                                {
                                    FENROBEXApplication.Instance.PushSystemEventsSessionID = pRecord.sessionID;
                                    IsSessionKeyRetrieved = true;
                                }
                            }
                            if (IsSessionKeyRetrieved == false)
                            {
                                await WaitIfNeededAfterPush(PQZStatus.Undefined, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                                continue;
                            }
                        }

                        // OK or SessionClosed starts the next round at once; any other status
                        // backs off.
                        PQZStatus pushMobileStatus = await FENROBEXApplication.Instance.UpdatePushSystemEventsOperation();
                        await WaitIfNeededAfterPush(pushMobileStatus, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            if (FENROBEXApplication.Instance.PushSystemEventsSessionID != null)
                            {
                                // The close is tagged SystemEventPush, so it targets this loop's
                                // push session and not the others.
                                await FENROBEXApplication.Instance.ClosePushSession(FENROBEXApplication.Instance.ServiceSessionID, PushSessionTypeEnum.SystemEventPush);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        await WaitIfNeededAfterPush(PQZStatus.Undefined, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                    }
                }
            });
        }

        // Sends a NetworkOperationPush request every 12 minutes. Unlike the other loops, it does
        // not check ConnectionState or the component count.
        private void StartNOPRefresh(string URL)
        {
            var ct = FENROBEXApplication.Instance.TokenSource.Token;
            Task.Run(async () =>
            {
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
                while (!ct.IsCancellationRequested)
                {
                    try
                    {
                        if (FENROBEXApplication.Instance.IsServiceLogin() == false)
                        {
                            this.StopSelf();
                            break;
                        }
                        /// While app is out of forground, we need to pause this thread until app become forground.
                        if (FENROBEXApplication.Instance.IsServiceNeedToBeInactive())
                        {
                            FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Wait();
                        }

                        // aaa holds the service session ID, or Guid.Empty when none exists.
                        Guid aaa = Guid.Empty;
                        if (FENROBEXApplication.Instance.ServiceSessionID != null)
                        {
                            aaa = FENROBEXApplication.Instance.ServiceSessionID.Value;
                        }
                        ConfigurationParameterAndValueContainer mobileParameter = new ConfigurationParameterAndValueContainer();
                        // The session ID goes both into the operation's parameters, as a string
                        // under MobileSessionID, and into the request header below.
                        mobileParameter.AddParamWithValue(StandardConfigurationEnum.MobileSessionID, aaa.ToString());
                        OperationRequestRecord nopPush = new OperationRequestRecord(null, OperationType.NetworkOperationPush, mobileParameter);
                        // Each request gets a new request ID, paired with the same session ID.
                        FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), aaa);
                        request.AddRecord(nopPush);
                        Tuple<FENROBEXResponse, PQZStatus> res = await FENROBEXCommunicationUtils.SendResponseAsync(URL, request, FENROBEXApplication.REGULAR_REQUEST_TIMEOUT, true);
                        // The reply is not checked; the loop waits the full period either way. If
                        // sending throws, the same delay runs before the next try.
                        await Task.Delay(NOP_TIME_PERIOD);
                    }
                    catch (Exception)
                    {
                        await Task.Delay(NOP_TIME_PERIOD);
                    }
                }
            });
        }
        
        // Does nothing for OK or SessionClosed. For any other status it waits on
        // ServiceManualResetEvent while the app is in the background, and delays by the given
        // period while it is in the foreground.
        private async Task WaitIfNeededAfterPush(PQZStatus status, TimeSpan delayDurationWhenAppRun)
        {
            if (status != PQZStatus.OK && status != PQZStatus.SessionClosed)
            {
                if (FENROBEXApplication.IsAppInForground() == false)
                {
                    // The reset ensures the wait below lasts until some other code sets the event
                    // or the timeout passes, even if the event was set earlier.
                    FENROBEXApplication.Instance.ServiceManualResetEvent.Reset();
                    // This Wait is synchronous and holds a thread-pool thread. Its result is
                    // ignored, so a signal and a timeout both lead to the next attempt. Example:
                    // with the app in the background and no signal, the call returns after 10
                    // minutes.
                    FENROBEXApplication.Instance.ServiceManualResetEvent.Wait(NEW_ATTEMPT_TIMEOUT);
                }
                else
                {
                    // In the foreground the wait is asynchronous and cannot be cut short by the
                    // event; with the 1-minute period the loops passed in, the next attempt starts
                    // 1 minute later.
                    await Task.Delay(delayDurationWhenAppRun);
                }
            }
        }

        // Waits 10 seconds while connected and 1 minute otherwise.
        private async Task WaitBeforeNextRequests()
        {
            if (FENROBEXApplication.Instance.ConnectionState == FENROBEX.Mobile.Data.Enums.FENROBEXConnectionState.Connected)
            {
                // UPDATE_COMPONENTS_TIME_IN_MILLISEC is an int, so this uses the milliseconds
                // overload of Task.Delay.
                await Task.Delay(UPDATE_COMPONENTS_TIME_IN_MILLISEC);
            }
            else
            {
                await Task.Delay(NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
            }
        }

        /// <summary>
        /// Builds the components from their configurations and replaces the application's component list.
        /// </summary>
        private void GetUpdates(Dictionary<Guid, ConfigurationParameterAndValueContainer> objectsAndConfigurations)
        {
            List<SolsaVel> comps = new List<SolsaVel>();

            // Each dictionary entry builds one SolsaVel from its key and configuration container,
            // in the dictionary's enumeration order.
            foreach (var pair in objectsAndConfigurations)
            {
                SolsaVel component = new SolsaVel(pair.Key, pair.Value);
                comps.Add(component);
            }

            // The whole list is replaced, not merged. An empty dictionary yields an empty list,
            // which makes the PQ and system event loops wait at their component count check.
            FENROBEXApplication.Instance.Components = comps;
        }
        #endregion
    }

    /// <summary>
    /// Adds no data to EventArgs; it only gives the event a distinct type.
    /// </summary>
    public class ServiceConnectedArgs : EventArgs
    {
    }
}
