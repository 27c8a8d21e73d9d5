/*
 * Defines the one-byte codes used in a push-event session exchange. Request commands start at 1,
 * acknowledgements at 101, and error and other codes at 121 and above. Several members take their
 * value from the member before them, so changing or inserting one can move the values of those
 * that follow.
 */
namespace FENROBEX.Data.RecordsContainer
{
   
    /// <summary>
    /// The enum is backed by byte, so every member must fit in 0 to 255. The highest value now is
    /// READY at 155.
    /// </summary>
    public enum PushEventCommand : byte
    {
        // Commands:
        //---------------------------------------------------------
        Session_Initiation = 1,
        /// <summary>
        /// This value is derived from Session_Initiation and comes out as 2. Changing
        /// Session_Initiation moves this code with it.
        /// </summary>
        Session_Request = Session_Initiation + 1,
        //---------------------------------------------------------
        Session_Termination = 10,
        //---------------------------------------------------------

        // Commands Ack :
        //---------------------------------------------------------
        Session_Initiation_OK = 101,
        Session_Request_OK = Session_Initiation_OK + 1,
        /// <summary>
        /// Chained through Session_Request_OK, this resolves to 103. That places it in the
        /// acknowledgement block, even though its name does not end in OK.
        /// </summary>
        Time_Out = Session_Request_OK + 1,
        //---------------------------------------------------------

        Session_Termination_OK = 110,
        //---------------------------------------------------------

        // Errors :
        //---------------------------------------------------------
        Unknown_Session_ID = 121,
        Unable_To_Allocate_Session = 122,
        No_ObjectID_Defined = 123,
        No_EventsClassID_Defined = 124,
        // Names the server and other parts use.
        PushEventsSessionIDNotRegisteredInServer = 125,
        FiltersAreNotDefinedWell = 126,
        SessionIsTerminated = 127,
        TimeWaitForEventIsElapse = 128,
        AnswerContainEvents = 129,
        CreateNewSession = 130,
        Terminate = 131,
        PushEvent = 132,
        AnswerEventSessionID = 133,
        Ping = 134,
        Follow = 135,
        Termination = 136,
        PingReply = 137,
        TerminationReply = 138,
        FollowReply = 139,
        SuspendReply = 140,
        RefusedDueToMaxReachedErrorReply = 141,
        RefusedDueLicenseErrorReply = 142,
        RefusedDueClientBelongsToDifferentGroupErrorReply = 143,
        CloseTrigger = 144,
        RestartPush = 145,
        CloseFENROBEX = 146,
        Sleep = 147,
        SoundAlarm = 148,
        WakeUp = 149,
        Start = 150,
        CloseOperation = 151,
        SyncToken = 152,
        StartPushPostLogin = 153,
        START_SESSION = 154,
        READY = 155,
        //---------------------------------------------------------
    }
}
