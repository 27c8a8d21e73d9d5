/*
 * Runs four background polling loops on pool threads: one for the component refresh and three for
 * push event streams. They share one lazily created instance, and its IsJobCancelled flag and the
 * application's cancellation token stop every loop at its next pass. Each loop checks login,
 * blocks while the service must be inactive, and backs off while disconnected. Each push loop
 * opens a server push session when none is stored and keeps its id on the application. It then
 * runs the matching update operation again and again. WaitIfNeededAfterPush sets the pause after
 * each pass from the status and from whether the app is in the foreground.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Core.Enums;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Core.Services
{
    public class PushDataToApp
    {
        #region Property and instant

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance only once, even when several
        /// threads read Instant together.
        /// </summary>
        private static readonly Lazy<PushDataToApp> lazy = new Lazy<PushDataToApp>(() => new PushDataToApp());

        public static PushDataToApp Instant => lazy.Value;

        /// <summary>
        /// The flag is read only at the top of each pass, so a loop that is inside a delay or a
        /// blocking wait finishes that wait before it stops. No code in this class sets the flag
        /// back to false.
        /// </summary>
        public bool IsJobCancelled { get; set; } = false;
        #endregion

        #region Life cycle

        private PushDataToApp()
        {
        }
        #endregion

        #region Constant

        /// <summary>
        /// This is the foreground pause between push attempts after a pass that failed or was
        /// skipped.
        /// </summary>
        private readonly TimeSpan NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD = TimeSpan.FromMinutes(1);

        /// <summary>
        /// The component loop uses this pause while disconnected and at the end of every connected
        /// pass.
        /// </summary>
        private readonly TimeSpan NOT_CONNECTED_COMPONENT_REFRESH_WAIT_PERIOD = TimeSpan.FromMinutes(20);

        /// <summary>
        /// This extra pause follows a successful load, so a good load waits 4 h plus the 20 min at
        /// the end of the pass.
        /// </summary>
        private readonly TimeSpan REFRESH_COMPONENTS_WAIT_PERIOD = TimeSpan.FromHours(4);

        /// <summary>
        /// This is the foreground pause for the event loops while the component list is empty.
        /// </summary>
        private readonly TimeSpan NO_COMPONENTS_WAIT_PERIOD = TimeSpan.FromSeconds(20);

        /// <summary>
        /// This is the upper bound for the background wait in WaitIfNeededAfterPush. A Set on the
        /// event ends the wait sooner.
        /// </summary>
        private readonly TimeSpan NEW_ATTEMPT_TIMEOUT = TimeSpan.FromMinutes(10);

        #endregion

        #region Start Push processes

        /// <summary>
        /// Starts the component refresh loop and returns at once. The task is not kept, so each
        /// call starts one more loop.
        /// </summary>
        internal void StartComponentAndEventsRefresh(string URL)
        {
            // The token is taken once, on the caller's thread, so if TokenSource is later replaced
            // this loop does not see it.
            CancellationToken ct = FENROBEXApplication.Instance.TokenSource.Token;
            Task.Run(async () => {
            while (!ct.IsCancellationRequested &&
                   !IsJobCancelled)
            {
                try
                {
                // Logging out ends the task, and nothing restarts it here.
                if (!FENROBEXApplication.Instance.IsServiceLogin())
                    break;

                // Wait blocks the pool thread itself until the event is set. If the event is
                // already set, the call returns at once.
                if (FENROBEXApplication.Instance.IsServiceNeedToBeInactive())
                    FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Wait();

                // The continue skips the delay at the end of the pass, so a disconnected pass
                // waits exactly 20 min.
                if (FENROBEXApplication.Instance.ConnectionState != Data.Enums.FENROBEXConnectionState.Connected)
                {
                    await Task.Delay(NOT_CONNECTED_COMPONENT_REFRESH_WAIT_PERIOD);
                    continue;
                }

                try
                {
                    // Only OK adds the 4 h pause. Any other status, or an exception (which is
                    // caught and dropped), falls through to the 20 min retry delay below.
                    PQZStatus status = await FENROBEXApplication.Instance.LoadCompsAndEvents(false);
                    if (status == PQZStatus.OK)
                        await Task.Delay(REFRESH_COMPONENTS_WAIT_PERIOD);
                }
                catch (Exception ex) { }
                }
                catch (Exception ex) { }
                    
                // This delay runs after every connected pass, whether it succeeded or failed.
                await Task.Delay(NOT_CONNECTED_COMPONENT_REFRESH_WAIT_PERIOD);
            }});
        }

        /// <summary>
        /// Push loop for added or deleted components. It opens a push session while none is stored,
        /// then runs UpdatePushNewOrDeleteCompOperation on each pass.
        /// </summary>
        internal void StartComponentPushRefresh(string URL)
        {
            Task.Run(async () => {
                CancellationToken ct = FENROBEXApplication.Instance.TokenSource.Token;
                while (!ct.IsCancellationRequested &&
                       !IsJobCancelled)
                {
                    try
                    {
                        if (!FENROBEXApplication.Instance.IsServiceLogin())
                            return;

                        // Unlike the other loops, this one resets the event before waiting. It
                        // therefore always blocks until a later Set, even if the event was already
                        // signaled. The reset also leaves the event unsignaled for the other loops
                        // that wait on it.
                        if (FENROBEXApplication.Instance.IsServiceNeedToBeInactive())
                        {
                            FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Reset();
                            FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Wait();
                        }

                        if (FENROBEXApplication.Instance.ConnectionState != Data.Enums.FENROBEXConnectionState.Connected)
                        {
                            // SESSION_NOT_EXIST is passed to force a pause: 1 min in the
                            // foreground, or up to 10 min in the background.
                            await WaitIfNeededAfterPush(PQZStatus.SESSION_NOT_EXIST, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                            continue;
                        }

                        // A null service session is sent as Guid.Empty, and the request still goes
                        // out.
                        Guid session = Guid.Empty;
                        if (FENROBEXApplication.Instance.ServiceSessionID != null)
                            session = (Guid)FENROBEXApplication.Instance.ServiceSessionID;

                        PQZStatus status;
                        // The id is stored on the application, so it is reused across passes. A
                        // new session is requested only while the id is null.
                        if (FENROBEXApplication.Instance.PushDeleteOrNewCompsSessionID == null)
                        {
                            var pushEvents = new GetPushEventsRecord(null, 0, 0, 0, PushEventCommand.START_SESSION);
                            pushEvents.EventRequestType = EventRequestTypeEnum.PUSH;
                            var request = new FENROBEXRequest();
                            request.SessionID = session;
                            request.AddRecord(pushEvents);
                            var responseAndStatus = await FENROBEXCommunicationUtils.SendResponseAsync(URL, request, FENROBEXApplication.Instance.OPEN_PUSH_SESSION_TIMEOUT, true);
                            var start = responseAndStatus.Item1;
                            status = responseAndStatus.Item2;
                            bool isPushSessionOpen = false;
                            // The session counts as open only when the status is OK and the first
                            // record is a PushEventsRecord with command READY. Any other reply
                            // leaves the id null, so a later pass tries again.
                            if (status == PQZStatus.OK)
                            {
                                var pushResp = start.GetRecord(0) as PushEventsRecord;
                                if (pushResp != null && pushResp.Command == PushEventCommand.READY)
                                {
                                    FENROBEXApplication.Instance.PushDeleteOrNewCompsSessionID = pushResp.sessionID;
                                    isPushSessionOpen = true;
                                }
                            }

                            if (isPushSessionOpen is false)
                            {
                                await WaitIfNeededAfterPush(PQZStatus.SESSION_NOT_EXIST, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                                continue;
                            }
                        }

                        // This runs on every connected pass once an id is stored, including the
                        // pass that has just opened the session.
                        status = await FENROBEXApplication.Instance.UpdatePushNewOrDeleteCompOperation();
                        // OK or HISTORICAL_INFORMATION_RETRIEVED starts the next pass at once; any
                        // other status pauses first.
                        await WaitIfNeededAfterPush(status, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                    }
                    catch (Exception ex)
                    {
                        //CloseSessionIfyNeeded
                        try
                        {
                            // After an exception the session is closed, if one is stored, and the
                            // next pass starts after a wait.
                            if (FENROBEXApplication.Instance.PushDeleteOrNewCompsSessionID != null)
                                await FENROBEXApplication.Instance.ClosePushSession(FENROBEXApplication.Instance.ServiceSessionID, PushSessionTypeEnum.AddOrDeleteCompPush);
                        }
                        catch (Exception) { }
                        // This pause happens even when closing the session threw, because the
                        // inner catch drops that error.
                        await WaitIfNeededAfterPush(PQZStatus.SESSION_NOT_EXIST, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                    }
                }
            });
        }

        /// <summary>
        /// Same flow as StartComponentPushRefresh, but for PQ events, with its own session id and a
        /// check that components exist. Here the inactive check waits without resetting the event.
        /// </summary>
        internal void StartPQEventsRefresh(string URL)
        {
            Task.Run(async () => {
                CancellationToken ct = FENROBEXApplication.Instance.TokenSource.Token;
                while (!ct.IsCancellationRequested &&
                       !IsJobCancelled)
                {
                    try
                    {
                        if (!FENROBEXApplication.Instance.IsServiceLogin())
                            return;

                        if (FENROBEXApplication.Instance.IsServiceNeedToBeInactive())
                            FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Wait();

                        if (FENROBEXApplication.Instance.ConnectionState != Data.Enums.FENROBEXConnectionState.Connected)
                        {
                            await WaitIfNeededAfterPush(PQZStatus.SESSION_NOT_EXIST, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                            continue;
                        }

                        Guid session = Guid.Empty;
                        if (FENROBEXApplication.Instance.ServiceSessionID != null)
                            session = (Guid)FENROBEXApplication.Instance.ServiceSessionID;

                        int compCount = 0;
                        // The count is read under the shared read lock so it does not overlap
                        // writers of Components. ExitReadLock sits in finally, so the lock is
                        // released even if the read throws.
                        FENROBEXApplication.Instance.CompRWLock.EnterReadLock();
                        try
                        {
                            compCount = FENROBEXApplication.Instance.Components.Count;
                        }
                        finally
                        {
                            FENROBEXApplication.Instance.CompRWLock.ExitReadLock();
                        }

                        // With no components, no push session is opened. The pause is 20 s in the
                        // foreground, or up to 10 min in the background.
                        if (compCount == 0)
                        {
                            await WaitIfNeededAfterPush(PQZStatus.SESSION_NOT_EXIST, NO_COMPONENTS_WAIT_PERIOD);
                            continue;
                        }

                        PQZStatus status;
                        if (FENROBEXApplication.Instance.PushMobilePQEventsSessionID == null)
                        {
                            var pushEvents = new GetPushEventsRecord(null, 0, 0, 0, PushEventCommand.START_SESSION);
                            pushEvents.EventRequestType = EventRequestTypeEnum.PUSH;
                            var request = new FENROBEXRequest();
                            request.SessionID = session;
                            request.AddRecord(pushEvents);
                            var responseAndStatus = await FENROBEXCommunicationUtils.SendResponseAsync(URL, request, FENROBEXApplication.Instance.OPEN_PUSH_SESSION_TIMEOUT, true);
                            var start = responseAndStatus.Item1;
                            status = responseAndStatus.Item2;
                            bool isPushSessionOpen = false;
                            if (status == PQZStatus.OK)
                            {
                                var pushResp = start.GetRecord(0) as PushEventsRecord;
                                if (pushResp != null && pushResp.Command == PushEventCommand.READY)
                                {
                                    FENROBEXApplication.Instance.PushMobilePQEventsSessionID = pushResp.sessionID;
                                    isPushSessionOpen = true;
                                }
                            }

                            if (isPushSessionOpen is false)
                            {
                                await WaitIfNeededAfterPush(PQZStatus.SESSION_NOT_EXIST, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                                continue;
                            }
                        }

                        // The pause after this call follows the same status rule as the component
                        // push loop.
                        status = await FENROBEXApplication.Instance.UpdatePushMobilePQEventsOperation();
                        await WaitIfNeededAfterPush(status, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                    }
                    catch (Exception ex)
                    {
                        //CloseSessionIfyNeeded
                        try
                        {
                            // Only the PQ event session is closed; the other loops' sessions stay
                            // as they are.
                            if (FENROBEXApplication.Instance.PushMobilePQEventsSessionID != null)
                                await FENROBEXApplication.Instance.ClosePushSession(FENROBEXApplication.Instance.ServiceSessionID, PushSessionTypeEnum.PQEventPush);
                        }
                        catch (Exception) { }
                        await WaitIfNeededAfterPush(PQZStatus.SESSION_NOT_EXIST, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                    }
                }
            });
        }

        /// <summary>
        /// Push loop for system events, built like StartPQEventsRefresh. It stores
        /// PushSystemEventsSessionID and, on error, closes the SystemEventPush session type.
        /// </summary>
        internal void StartSystemEventsRefresh(string URL)
        {
            Task.Run(async () =>
            {
                CancellationToken ct = FENROBEXApplication.Instance.TokenSource.Token;
                while (!ct.IsCancellationRequested &&
                       !IsJobCancelled)
                {
                    try
                    {
                        if (!FENROBEXApplication.Instance.IsServiceLogin())
                            return;

                        if (FENROBEXApplication.Instance.IsServiceNeedToBeInactive())
                            FENROBEXApplication.Instance.ServiceManualResetEventForPushDisabled.Wait();

                        if (FENROBEXApplication.Instance.ConnectionState != Data.Enums.FENROBEXConnectionState.Connected)
                        {
                            await WaitIfNeededAfterPush(PQZStatus.SESSION_NOT_EXIST, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                            continue;
                        }

                        Guid session = Guid.Empty;
                        if (FENROBEXApplication.Instance.ServiceSessionID != null)
                            session = (Guid)FENROBEXApplication.Instance.ServiceSessionID;

                        int compCount = 0;
                        FENROBEXApplication.Instance.CompRWLock.EnterReadLock();
                        try
                        {
                            compCount = FENROBEXApplication.Instance.Components.Count;
                        }
                        finally
                        {
                            FENROBEXApplication.Instance.CompRWLock.ExitReadLock();
                        }

                        if (compCount == 0)
                        {
                            await WaitIfNeededAfterPush(PQZStatus.SESSION_NOT_EXIST, NO_COMPONENTS_WAIT_PERIOD);
                            continue;
                        }

                        PQZStatus status;
                        // This id is separate from the other two loops' ids, so each stream opens
                        // and closes its own server session.
                        if (FENROBEXApplication.Instance.PushSystemEventsSessionID == null)
                        {
                            var pushEvents = new GetPushEventsRecord(null, 0, 0, 0, PushEventCommand.START_SESSION);
                            pushEvents.EventRequestType = EventRequestTypeEnum.PUSH;
                            var request = new FENROBEXRequest();
                            request.SessionID = session;
                            request.AddRecord(pushEvents);
                            var responseAndStatus = await FENROBEXCommunicationUtils.SendResponseAsync(URL, request, FENROBEXApplication.Instance.OPEN_PUSH_SESSION_TIMEOUT, true);
                            var start = responseAndStatus.Item1;
                            status = responseAndStatus.Item2;
                            bool isPushSessionOpen = false;
                            if (status == PQZStatus.OK)
                            {
                                var pushResp = start.GetRecord(0) as PushEventsRecord;
                                if (pushResp != null && pushResp.Command == PushEventCommand.READY)
                                {
                                    FENROBEXApplication.Instance.PushSystemEventsSessionID = pushResp.sessionID;
                                    isPushSessionOpen = true;
                                }
                            }

                            if (isPushSessionOpen is false)
                            {
                                await WaitIfNeededAfterPush(PQZStatus.SESSION_NOT_EXIST, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                                continue;
                            }
                        }

                        status = await FENROBEXApplication.Instance.UpdatePushSystemEventsOperation();
                        await WaitIfNeededAfterPush(status, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                    }
                    catch (Exception ex)
                    {
                        //CloseSessionIfyNeeded
                        try
                        {
                            if (FENROBEXApplication.Instance.PushSystemEventsSessionID != null)
                                await FENROBEXApplication.Instance.ClosePushSession(FENROBEXApplication.Instance.ServiceSessionID, PushSessionTypeEnum.SystemEventPush);
                        }
                        catch (Exception) { }
                        await WaitIfNeededAfterPush(PQZStatus.SESSION_NOT_EXIST, NOT_CONNECTED_APP_FORGROUND_WAIT_PERIOD);
                    }
                }
            });
        }

        /// <summary>
        /// Sets the pause after a pass: none after success, a timed delay in the foreground, or a
        /// blocking wait in the background.
        /// </summary>
        private async Task WaitIfNeededAfterPush(PQZStatus status, TimeSpan delayDurationWhenAppRun)
        {
            // For example, OK returns at once. SESSION_NOT_EXIST with the app in the foreground
            // awaits delayDurationWhenAppRun, such as 1 min.
            if (status != PQZStatus.OK &&
                status != PQZStatus.HISTORICAL_INFORMATION_RETRIEVED)
            {
                if (!FENROBEXApplication.IsAppInForground())
                {
                    // Because the event is reset before the wait, a Set made before this call
                    // cannot shorten it. Only a Set during the wait or the 10 min timeout ends it.
                    // Wait is synchronous, so it holds the pool thread for that time, and its
                    // result is ignored.
                    FENROBEXApplication.Instance.ServiceManualResetEvent.Reset();
                    FENROBEXApplication.Instance.ServiceManualResetEvent.Wait(NEW_ATTEMPT_TIMEOUT);
                }
                else
                {
                    await Task.Delay(delayDurationWhenAppRun);
                }
            }
        }
        #endregion
    }
}
