/*
 * Lists the connection and session states the client can report, as an int-backed enum whose
 * values follow declaration order. The first eleven members, NotDefined (0) through
 * LicenseUpgradeNeeded (10), each carry a LocalizedDescription with a resource key and display
 * text. The members from DISCONNECTED on have none. Because the values are positional, inserting a
 * member shifts every number after it.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{

    /// <summary>
    /// ConnectionState
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// The keys do not always match the member names (for example, FailToConnect uses
        /// "FailedToConnect"). Search for the key when translating.
        /// </summary>
        [LocalizedDescription("Inf_ConnectionState_NotDefined", "Not defined")]
        NotDefined,

        [LocalizedDescription("Inf_ConnectionState_FailedToConnect", "Failed to connect")]
        FailToConnect,

        /// <summary>
        /// The key spells the state as Loggedin with a lowercase i, unlike the member name
        /// LoggedIn.
        /// </summary>
        [LocalizedDescription("Inf_ConnectionState_Loggedin", "Logged in")]
        LoggedIn,

        [LocalizedDescription("Inf_ConnectionState_AuthenticationRequired", "Authentication required")]
        AuthenticationRequired,

        /// <summary>
        /// This key and its text spell Licence, while LicenseExpired and LicenseInvalid below spell
        /// License, so use each key exactly as written.
        /// </summary>
        [LocalizedDescription("Inf_ConnectionState_LicenceRequired", "Licence required")]
        LicenceRequired,
        /// <summary>
        /// ServerNotExists uses the key "NoServer"; the key string must stay unchanged for the
        /// translations.
        /// </summary>
        [LocalizedDescription("Inf_ConnectionState_NoServer", "Server doesn't exist")]
        ServerNotExists,
        [LocalizedDescription("Inf_ConnectionState_Initializing", "Initializing")]
        Initializing,
        [LocalizedDescription("Inf_ConnectionState_LicenseExpired", "License expired")]
        LicenseExpired,
        [LocalizedDescription("Inf_ConnectionState_LicenseInvalid", "License invalid")]
        LicenseInvalid,
        /// <summary>
        /// The display text is just Upgrade required, shorter than the member name.
        /// </summary>
        [LocalizedDescription("Inf_ConnectionState_ServerUpgradeRequiered", "Upgrade required")]
        ServerUpgradeRequiered,

        /// <summary>
        /// The key is spelled "LicenseUpfradeNeeded", and that exact spelling is what is looked up.
        /// </summary>
        [LocalizedDescription("Inf_ConnectionState_LicenseUpfradeNeeded", "This version needs license upgrade")]
        LicenseUpgradeNeeded,
        /// <summary>
        /// DISCONNECTED is value 11 and the first member without a LocalizedDescription, so neither
        /// it nor any member after it has a resource key.
        /// </summary>
        DISCONNECTED,
        // Names the server and other parts use.
        Unknown,
        CheckConnection,
        Refreshing,
        Refreshed,
        Locked,
        WarningsReturned,
        /// <summary>
        /// None is value 18 and is a separate value from NotDefined, which is 0 and so is
        /// default(ConnectionState).
        /// </summary>
        None,
        Reconnecting,
        Disconnecting,
        Authenticating,
        AuthenticatingProvision,
        ServerCannotFindServer,
        OldClient,
        NewClient,
        ServerAlreadyInitialized,
        ServerConnectionFailure,
        ServerIsNotInitalized,
        ServerIsInitalized,
        ServerIsConnected,
        ServerHasAlarms,
        CONNECTED,
        NeverConnected,
        NoConnection,
        Disconnect,
        IsAuthorized,
        InitializationInProgreess,
        NoListenersReachable,
        NotAuthenticated,
        Authenticated,
        AuthenticatingInProgress,
        InitilizationCompleted,
        NoServerReachable,
        UnAuthorized,
        ServerIsBusy,
        WrongDatabase,
        ModuleNotLoaded,
        WaitingForInitConfigurations,
        FailToRetrieveData,
        ServerIsNotReady,
        ServerDoesntExist,
        AuthorizationRequired,
        SessionCloused,
        Valid,
        MaintenanceExpired,
        InvalidLicense,
        ServiceNumberExceedLicenseMax,
        SecurityStampCheckError,
        DirectAccessBlocked,
        ServerNotFound,
        UserNotAuthinticated,
        PasswordMustChange,
        PasswordExpired,
        Error,
        Authorized,
        IncompatibleServerAndClient,
        ServerLicenseExpiration,
        LocalLicenseExpired,
        RemoteConnected,
        Updated,
        /// <summary>
        /// NotResponding is the last member, so new states added after it leave all existing values
        /// unchanged.
        /// </summary>
        NotResponding
    }
}
