/*
 * Gathers string keys, tags, separator chars and int codes in one static class, so code that
 * stores a value and code that reads it back name the same literal. Each member is const, so its
 * value is copied into the code that uses it at compile time; after changing a value here, that
 * code must be rebuilt to see the change. Keys compare as exact, case-sensitive text, so the
 * value, not the constant's name, is what counts. Renaming a value also leaves anything saved
 * under the old text unreachable through the new one.
 */
namespace FENROBEX.Mobile.Data
{
    public static class PreferensesConsts
    {
        /// <summary>
        /// Changing this text points every lookup at a different name, so whatever was kept under
        /// "sharedPreferences" would no longer be found.
        /// </summary>
        public const string SHARED_PREFERENCE = "sharedPreferences";

        // Login
        public const string SCADA_CLIENT = "FENROBEX";
        public const string FRAGMENT_ID = "FRAG_ID";
        /// <summary>
        /// The constant names User and Password differ in case from their values; lookups use the
        /// values "user" and "password" exactly as written.
        /// </summary>
        public const string User = "user";
        public const string Password = "password";
        public const string URL = "url";
        /// <summary>
        /// The stored key is just "IP", much shorter than the constant name, so a search for the
        /// key text must look for "IP".
        /// </summary>
        public const string USER_ENTERED_IP = "IP";
        public const string IS_USE_SSL = "isUseSSL";
        public const string IS_REBOOT_DEVICE_REQUEST = "isRebootDeviceRequest";

        // Improvements
        public const string NEW_EVENTS_COUNTER = "newEventsCounter";
        public const string SCREEN_HEIGHT = "screenHeight";
        public const string MAP_DATA_HEIGHT = "mapDataHeight";

        // Main activity
        public const string COMP_GUID = "compID";
        public const string CONNECTION_STATE = "connectionState";
        /// <summary>
        /// Values here such as "snackbarEventReciever" and "statusMassage" are compared letter for
        /// letter, so their spelling is part of the key and cannot change on one side only.
        /// </summary>
        public const string EVENT_SNACKBAR = "snackbarEventReciever";
        public const string STATUS_MESSAGE = "statusMassage";

        /// <summary>
        /// One key for the session and one for each of three push ids; all four values begin with
        /// "old" followed by the name.
        /// </summary>
        public const string OLD_SESSION_ID = "oldSessionID";
        public const string OLD_COMP_PUSH_ID = "oldCompPushID";
        public const string OLD_PQ_EVENT_PUSH_ID = "oldPQEventPushID";
        public const string OLD_SYSTEM_EVENT_PUSH_ID = "oldSystemEventPushID";

        /// <summary>
        /// The int codes in this class are 10 here, 80 for TIME_ZONE_CODE and 100 for
        /// ADMIN_LOGIN_CODE, all different, so code comparing a returned request code can tell them
        /// apart.
        /// </summary>
        public const int PERMISSIONS_REQUEST_CODE = 10;

        // Events/Fragment/ConfigSettingsDialog
        public const char CONF_LIST_SEPERATOR_CHAR = '#';
        /// <summary>
        /// Both separators are char, not string, so they can be passed straight to the char
        /// overloads of String.Split or IndexOf.
        /// </summary>
        public const char CONF_LIST_SEPERATOR_CHAR2 = '$';

        // === Real time data ===
        // Grid option
        public const string GRID_TYPE = "gridType";
        /// <summary>
        /// The saved text is "gridType", "gridValidity" and "gridID"; how the constant names are
        /// spelled has no effect on what is stored.
        /// </summary>
        public const string GRID_VALAIDITY_FLAG = "gridValidity";
        public const string GRID_ID = "gridID";

        // Stream settings
        public const string IS_COMP_SUPPORT_PHASOR_ANG_SINGLE_PRM = "phasorAngSinglePrm";

        // === Fragment Main Option ===
        public const string GRID_RMS_FRAGMENT = "gridRMSFragment";
        public const string GRID_THD_FRAGMENT = "gridTHDFragment";
        public const string GRID_POWER_FRAGMENT = "gridPowerFragment";
        public const string GRID_HARMONICS_FRAGMENT = "gridHarmonicsFragment";

        /// <summary>
        /// Eight waveform tags cover first, second and third alone, each pair, all three and none,
        /// the same combinations as the eight WaveformPrmSelectionType members.
        /// </summary>
        public const string WAVEFORM_FIRST_FRAGMENT = "waveformFirstFragment";
        public const string WAVEFORM_SECOND_FRAGMENT = "waveformSecondFragment";
        public const string WAVEFORM_THIRD_FRAGMENT = "waveformThirdFragment";

        public const string WAVEFORM_FIRST_SECOND_FRAGMENT = "waveformFirstSecondFragment";
        public const string WAVEFORM_FIRST_THIRD_FRAGMENT = "waveformSecondThirdFragment";
        public const string WAVEFORM_SECOND_THIRD_FRAGMENT = "waveformSecondThirdFragment";

        public const string WAVEFORM_FIRST_SECOND_THIRD_FRAGMENT = "waveformFirstSecondThirdFragment";
        public const string WAVEFORM_NONE_FRAGMENT = "waveformNoneFragment";

        public const string PHASOR_FRAGMENT = "phasorFragment";
        /// <summary>
        /// Phasor chart tags come in plain and normalised pairs for volt, amp, amp with volt and
        /// empty: four each. This matches the plain range 6 to 9 and the normalised range 10 to 13
        /// of SecondarySelectionType.
        /// </summary>
        public const string CHART_VOLT_PHASOR_FRAGMENT = "chartVoltPhasorFragment";
        public const string CHART_VOLT_PHASOR_NORMALIZE_FRAGMENT = "chartVoltPhasorNormlizeFragment";
        public const string CHART_AMP_PHASOR_FRAGMENT = "chartAmpPhasorFragment";
        public const string CHART_AMP_PHASOR_NORMALIZE_FRAGMENT = "chartAmpPhasorNormlizeFragment";
        public const string CHART_AMP_VOLT_PHASOR_FRAGMENT = "chartAmpVoltPhasorFragment";
        public const string CHART_AMP_VOLT_PHASOR_NORMALIZE_FRAGMENT = "chartAmpVoltPhasorNormlizeFragment";
        public const string CHART_EMPTY_PHASOR_FRAGMENT = "chartEmptyPhasorFragment";
        public const string CHART_EMPTY_PHASOR_NORMALIZE_FRAGMENT = "chartEmptyPhasorNormlizeFragment";

        /// <summary>
        /// Harmonic chart tags cover volt and amp for each of even, odd, all and none, each with
        /// and without the fundamental: 2 × 4 × 2 = 16 constants, grouped like the first four
        /// HarmonicPrmSelectionType members.
        /// </summary>
        public const string CHART_VOLT_HARMONIC_EVEN_FRAGMENT = "chartVoltHarmonicEvenFragment";
        public const string CHART_VOLT_HARMONIC_EVEN_WITHOUT_FUND_FRAGMENT = "chartVoltHarmonicEvenWithoutFundFragment"; 

        public const string CHART_AMP_HARMONIC_EVEN_FRAGMENT = "chartAmpHarmonicEvenFragment";
        public const string CHART_AMP_HARMONIC_EVEN_WITHOUT_FUND_FRAGMENT = "chartAmpHarmonicEvenWithoutFundFragment";

        public const string CHART_VOLT_HARMONIC_ODD_FRAGMENT = "chartVoltHarmonicOddFragment";
        public const string CHART_VOLT_HARMONIC_ODD_WITHOUT_FUND_FRAGMENT = "chartVoltHarmonicOddWithoutFundFragment";

        public const string CHART_AMP_HARMONIC_ODD_FRAGMENT = "chartAmpHarmonicOddFragment";
        public const string CHART_AMP_HARMONIC_ODD_WITHOUT_FUND_FRAGMENT = "chartAmpHarmonicOddWithoutFundFragment";

        public const string CHART_VOLT_HARMONIC_ALL_FRAGMENT = "chartVoltHarmonicAllFragment";
        public const string CHART_VOLT_HARMONIC_ALL_WITHOUT_FUND_FRAGMENT = "chartVoltHarmonicAllWithoutFundFragment";

        public const string CHART_AMP_HARMONIC_ALL_FRAGMENT = "chartAmpHarmonicAllFragment";
        public const string CHART_AMP_HARMONIC_ALL_WITHOUT_FUND_FRAGMENT = "chartAmpHarmonicAllWithoutFundFragment";

        public const string CHART_VOLT_HARMONIC_NONE_FRAGMENT = "chartVoltHarmonicNoneFragment";
        public const string CHART_VOLT_HARMONIC_NONEL_WITHOUT_FUND_FRAGMENT = "chartVoltHarmonicNoneWithoutFundFragment";

        public const string CHART_AMP_HARMONIC_NONE_FRAGMENT = "chartAmpHarmonicNoneFragment";
        public const string CHART_AMP_HARMONIC_NONE_WITHOUT_FUND_FRAGMENT = "chartAmpHarmonicNoneWithoutFundFragment";

        public const string HARMONIC_FRAGMENT = "harmonicFragment";

        /// <summary>
        /// Four button tags, one for each RealTimeMainSelectionType member; the phasor tag starts
        /// "PHASOR" in capitals, and since tags compare case-sensitively that casing is part of its
        /// value.
        /// </summary>
        public const string GRID_BUTTON_FRAGMENT = "gridButtonFragment";
        public const string PHASOR_BUTTON_FRAGMENT = "PHASORButtonFragment";
        public const string HARMONICS_BUTTON_FRAGMENT = "harmonicsButtonFragment";
        public const string WAVEFORM_BUTTON_FRAGMENT = "waveformButtonFragment";

        // === Fragment Settings Option ===
        public const string PQZIP_SETTINGS_FIXED_QUALITY_FRAGMENT = "PQZIPfIXEDqUALITYsETTINGS";
        /// <summary>
        /// Mixed-case values such as "PQZIPfIXEDqUALITYsETTINGS" and "PQZIPFixedRationSettings" are
        /// matched as exact strings, so their letters and case must stay exactly as they are.
        /// </summary>
        public const string PQZIP_SETTINGS_FIXED_Ratio_FRAGMENT = "PQZIPFixedRationSettings";

        public const string DEVICE_URL_CONNECTION_FRAGMENT = "DeviceUrlConnectionFragment";
        public const string DEVICE_CONNECTION_FRAGMENT = "DeviceConnectionFragment";

        // === Off line data ===
        // Option button
        public const string BUTTON_SELECTION_TYPE = "buttonSelectionType";
        public const string SECONDARY_BUTTONS_SELECTION_TYPE = "secondaryButtonsSelectionType";

        // Harmonic check boxes
        public const string HARMONIC_CHECK_BOX_SELECTION_TYPE = "harmonicCheckBoxSelectionType";

        // Charts check boxs
        public const string WAVEFORM_VOLT_CHECK_BOX_SELECTION_TYPE = "waveformVoltCheckBoxSelectionType";
        public const string WAVEFORM_CURRENT_CHECK_BOX_SELECTION_TYPE = "waveformCurrentCheckBoxSelectionType";

        // === Event Dialog ===
        public const string EVENT_ID = "eventID";
        public const string ATTACHMENT_FILE_NAME = "attachmentFileName";
        public const string ATTACHMENT_FILE_PATH = "attachmentFilePath";

        public const string FILTER_SCREEN_PREFERENCE = "filter_event_preference";
        public const string MAIN_SCREEN_PREFERENCE = "main_screen_preference";

        public const string SERVER_COMPS_AND_EVENTS_FRAGMENT = "compsAndEvents";
        public const string MAP_FRAGMENT = "mapFragment";

        // Notification center
        public const string CHANNEL_ID = "my_channel_01";
        public const string CHANNEL_NAME = "sapphireChannel";

        /// <summary>
        /// Three distinct ids, 1000, 1001 and 1002; with Android's notification manager, posting
        /// again under the same id replaces the earlier notification with that id, so each kind
        /// keeps a single slot.
        /// </summary>
        public const int PQ_EVENT_NOTIFICATION_ID = 1000;
        public const int SYSTEM_EVENT_NOTIFICATION_ID = 1001;
        public const int WRONG_CRADENTIALS_NOTIFICATION_ID = 1002;

        public const string PUSH_NOTIFICATION_PREFERENCE = "pushNotification";

        // Components / Events 
        public const int COMPONENTS_FRAG_ID = 0;
        public const int EVENTS_FRAG_ID = 1;

        // lat lng message
        public const string LAT_LNG = "latLng";

        // system event type
        public const string SYSTEM_EVENT_TYPE = "logType";

        // === Filter events ===
        // event interval
        public const string LOAD_EVENT_INTERVAL = "event_interval_to_load";

        // comp max events count
        public const string LOAD_MAX_PQ_EVENTS = "comp_max_pq_events";
        public const string LOAD_MAX_SYSTEM_EVENTS = "comp_max_system_events";

        public const string COMPS_OPTIONS_PREFERENCE = "comps";
        public const string ALL_COMPS_PREFERENCE = "all_comps";
        public const string ALL_PQEVENTS_PREFERENCE = "all_pqEvents";
        public const string ALL_SYSTEMEVENTS_PREFERENCE = "all_systemEvents";

        // filter
        public const string COMPS_FILTER_PREFERENCE = "filter_comps";
        public const string PQEVENT_FILTER_PREFERENCE = "filter_pqEvents";
        public const string SYSTEM_PUSH_FILTER_PREFERENCE = "filter_systemEvents";
        /// <summary>
        /// The push filter and the presentation filter for system events have separate keys, so
        /// each can be saved and read without touching the other.
        /// </summary>
        public const string SYSTEM_PRESENTATION_FILTER_PREFERENCE = "filter_systemEvents_for_presentation";
        public const string CURRENT_NUM = "currentNum";

        // Is need to user login
        public const string IS_NEED_TO_LOGIN = "isNeedTologin";

        // Dialog fragments
        public const string LOAD_ATTACHMENT_DIALOG_FRAGMENT = "loadAttachmentDialogFragment";
        public const string OPEN_OR_DOWNLOAD_ATTACHMENT_FRAGMENT = "loadAttachmentDialogFragment";
        public const string ABOUT_DIALOG_FRAGMENT = "aboutDialogFragment";

        // Check if device login sucessfully in earlier
        public const string IS_ADMIN_CREDENTIALS_LOGIN = "isAdminCredentialsLogin";
        public const string IS_DEVICE_ALREADY_LOGIN = "isDeviceAlreadyLogin";
        public const string IS_USER_ADDED_DEVICE = "isUserAddedDevice";
        public const string IS_USER_EDIT_DEVICE = "isUserEditDevice";
        public const string IS_DEVICE_ENHANCED_SECURITY = "isDeviceEnhancedSecurity";
        public const string DEVICE_TYPE = "deviceType";

        // Dialog fragment tag for settings
        public const string LOAD_TIME_SETTINGS_DIALOG_FRAGMENT = "loadTimeSettingsDialogFragment";
        public const string LOAD_DATE_SETTINGS_DIALOG_FRAGMENT = "loadDateSettingsDialogFragment";

        public const string LOAD_LOGIN_AS_ADMIN_MSG_DIALOG_FRAGMENT = "loadLoginAsAdminDialogFragment";

        public const string LOAD_SET_OR_REFRESH_DIALOG_FRAGMENT = "loadSetOrRefreshDialogFragment";
        public const string LOAD_SET_OR_EXIT_DIALOG_FRAGMENT = "loadSetOrExitDialogFragment";

        public const string TIME_SETTINGS = "timeSettings";
        /// <summary>
        /// "timeZoneSettings" is the same text TimeZoneSettingsActivity uses as the extra name when
        /// it posts back the chosen row index, so a reader using this constant gets that int.
        /// </summary>
        public const string TIME_ZONE_SETTINGS = "timeZoneSettings";

        /// <summary>
        /// One key for each time part that IOnTimeSetListener.OnTimeSet passes besides the view:
        /// hour, minute and second.
        /// </summary>
        public const string HOUR = "hour";
        public const string MINUTE = "minute";
        public const string SECOND = "second";

        public const string IS_24_TIME_VIEW = "is24View";
        public const string IS_SYNC_MANUALLY = "isSyncManually";

        public const string DAY = "day";
        public const string MONTH = "month";
        public const string YEAR = "year";

        // Time zone result code
        public const int TIME_ZONE_CODE = 80;

        public const int ADMIN_LOGIN_CODE = 100;

        public const string IS_DIALOG_FROM_FRAGMENT = "isDialogFromFragment";

        #region Firebase analytics keys and values

        // === Firebase analytics keys and values ===
        // Connecting service ==========================================
        public const string FirebaseAnalytics_SERVICE_CONNECTING_ID = "100";
        /// <summary>
        /// Each analytics group below has a numeric string id, an item name and a content type or
        /// event name; the ids run from "100" to "107" in file order.
        /// </summary>
        public const string FirebaseAnalytics_SERVICE_CONNECTING_ITEM_NAME = "Connecting Service";
        /// <summary>
        /// The item name and content type carry the same text here and in the next two groups.
        /// </summary>
        public const string FirebaseAnalytics_SERVICE_CONNECTING_CONTENT_TYPE = "Connecting Service";
        // =============================================================

        // Logout service ==============================================
        public const string FirebaseAnalytics_SERVICE_LOGOUT_ID = "101";
        public const string FirebaseAnalytics_SERVICE_LOGOUT_ITEM_NAME = "Logout Service";
        public const string FirebaseAnalytics_SERVICE_LOGOUT_CONTENT_TYPE = "Logout Service";
        /// <summary>
        /// Event names are single PascalCase words with no spaces, unlike the item names.
        /// </summary>
        public const string FirebaseAnalytics_SERVICE_LOGOUT_EVENT = "ServiceLogout";
        // =============================================================

        // Destroy service =============================================
        public const string FirebaseAnalytics_SERVICE_CLOSE_ID = "102";
        public const string FirebaseAnalytics_SERVICE_CLOSE_ITEM_NAME = "Close Service";
        public const string FirebaseAnalytics_SERVICE_CLOSE_CONTENT_TYPE = "Close Service";
        public const string FirebaseAnalytics_SERVICE_DESTROYED_EVENT = "ServiceDestroyed";
        // =============================================================

        // Service is running but application data object not exists (detected in app startup)
        public const string FirebaseAnalytics_SERVICE_RUNNING_BUT_OBJECT_NOT_EXIST_ID = "103";
        /// <summary>
        /// From "103" on, groups have no content type, and each item name repeats the comment above
        /// it word for word.
        /// </summary>
        public const string FirebaseAnalytics_SERVICE_RUNNING_BUT_OBJECT_NOT_EXIST_ITEM_NAME = "Service is running but application data object not exists (detected in app startup)";
        public const string FirebaseAnalytics_SERVICE_RUNNING_BUT_OBJECT_NOT_EXIST_EVENT = "ServiceRunningWithoutObject";

        // Service not running but user in login state (detected in app startup)
        public const string FirebaseAnalytics_SERVICE_NOT_RUNNING_WHILE_LOGIN_STATE_ID = "104";
        public const string FirebaseAnalytics_SERVICE_NOT_RUNNING_WHILE_LOGIN_STATE_ITEM_NAME = "Service not running but user in login state (detected in app startup)";
        public const string FirebaseAnalytics_SERVICE_NOT_RUNNING_WHILE_LOGIN_STATE_EVENT = "ServiceNotRunningWhileLoginState";
        /// <summary>
        /// Group "104" is the only one with two event names; this second one shares its id and item
        /// name.
        /// </summary>
        public const string FirebaseAnalytics_SERVICE_NOT_RUNNING_WHILE_LOGIN_STATE_SINGLETON_NULL_EVENT = "ServiceNotRunningWhileLoginStateFoundBySingletonNotExist";
        // =============================================================

        // Service is running in logout state (detected in app startup)
        public const string FirebaseAnalytics_SERVICE_RUNNING_WHILE_LOGOUT_STATE_ID = "105";
        public const string FirebaseAnalytics_SERVICE_RUNNING_WHILE_LOGOUT_STATE_ITEM_NAME = "Service is running in logout state (detected in app startup)";
        public const string FirebaseAnalytics_SERVICE_RUNNING_WHILE_LOGOUT_STATE_EVENT = "ServiceRunningWhileLogoutState";
        // =============================================================

        // Service is running in login state (detected in app startup), the system act OK
        public const string FirebaseAnalytics_SERVICE_RUNNING_WHILE_LOGIN_STATE_ID = "106";
        public const string FirebaseAnalytics_SERVICE_RUNNING_WHILE_LOGIN_STATE_ITEM_NAME = "Service is running in login state (detected in app startup), the system act OK";
        public const string FirebaseAnalytics_SERVICE_RUNNING_WHILE_LOGIN_STATE_EVENT = "ServiceRunningWhileLoginState";
        // =============================================================

        // Service not running in logout state (detected in app startup), the system act OK
        public const string FirebaseAnalytics_SERVICE_NOT_RUNNING_WHILE_LOGOUT_STATE_ID = "107";
        public const string FirebaseAnalytics_SERVICE_NOT_RUNNING_WHILE_LOGOUT_STATE_ITEM_NAME = "Service not running in logout state (detected in app startup), the system act OK";
        public const string FirebaseAnalytics_SERVICE_NOT_RUNNING_WHILE_LOGOUT_STATE_EVENT = "ServiceNotRunningWhileLogoutState";
        // =============================================================

        public const string FirebaseAnalytics_ERROR_CONNECT_TO_DEVICE = "Error connect to device";

        #endregion
    }
}
