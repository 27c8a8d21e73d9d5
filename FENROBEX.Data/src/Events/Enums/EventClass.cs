/*
 * Defines the numeric event codes that devices and the server report, as a ushort enum whose
 * members are grouped by number band: device info from 1 up, controller events at 960 to 990,
 * device warnings and errors at 1000 and 2000, custom device codes from 20000, server codes mostly
 * from 25000 to 27701, power-quality codes from 30000, digital and analog inputs from 31000, and
 * user-defined and device-specific codes from 40000. Most members carry a LocalizedDescription
 * holding a resource key and a default text, and some also carry a CompositeMessageAttibute whose
 * template has numbered placeholders such as {0}. The enum itself holds no logic; its values and
 * attribute strings are data that other code reads to build names and messages. Explicit values
 * run up to PQField = 42010, and every member after it is numbered implicitly, so inserting,
 * removing or reordering a name there changes the value of each name that follows. No member has
 * the value 0.
 */
using System;
using System.Linq;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Translator.Utils;
namespace FENROBEX.Data.Events.Enums
{
    /// <summary>
    /// Underlying type is ushort, so every value must lie between 0 and 65535. A member numbered in
    /// the 70000-99999 range named by a region below would not compile. The numbers are the codes
    /// that devices and the server report, so changing a value changes what stored and incoming
    /// events mean; add new codes rather than renumbering.
    /// </summary>
    public enum EventClass : ushort
    {
        #region EVENT AREA 0 => 999
        // Device Standard Info Events
        /// <summary>
        /// Startup sequence initiated
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_STARTUP_SEQUENCE_INITIATED", "Unit startup sequence started")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_STARTUP_SEQUENCE_INITIATED = 1,
        /// <summary>
        /// Startup sequence done
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_STARTUP_SEQUENCE_DONE", "Unit startup sequence ended")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_STARTUP_SEQUENCE_DONE = 2,
        /// <summary>
        /// Shutdown sequence initiated
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_SHUTDOWN_SEQUENCE_INITIATED", "Unit shutdown sequence started")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_SHUTDOWN_SEQUENCE_INITIATED = 3,
        /// <summary>
        /// shutdown sequence done
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_SHUTDOWN_SEQUENCE_DONE", "Unit shutdown sequence ended")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_SHUTDOWN_SEQUENCE_DONE = 4,
        /// <summary>
        /// The resource key ends in "2" while the member name does not. Lookups go by the key
        /// string, not by the member name.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_REBOOT_MANUAL2", "Reboot unit by user's request")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_REBOOT_MANUAL = 5,
        /// <summary>
        /// Values 1 to 51 run without a gap, so each member in this run is one more than the member
        /// above it. A new device-info code must take an unused number such as 52 rather than shift
        /// these, because stored events keep the old numbers.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_REBOOT_AUTO", "Reboot unit by the system (Auto-reboot)")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_REBOOT_AUTO = 6,
        /// <summary>
        /// There are two upgrade start codes, 7 for the base file system and 8 for the version
        /// upgrade. Only one completion code (9) and one failure code (10) follow them.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_UPGRADE_BASE_INITIATED", "Upgrade Base File System started")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_UPGRADE_BASE_INITIATED = 7,
        /// <summary>
        /// The key and the member say FS, while the default text speaks of a version upgrade. Only
        /// the key string is used to find a translation; the default text is display text.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_UPGRADE_FS_INITIATED", "Upgrade G5 version started")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_UPGRADE_FS_INITIATED = 8,
        /// <summary>
        /// One success code covers both upgrade paths started by 7 and 8, so the code alone does
        /// not tell which path finished.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_UPGRADE_DONE", "Upgrade has been successfully done")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_UPGRADE_DONE = 9,
        /// <summary>
        /// One failure code likewise covers both upgrade paths, and it does not say at which step
        /// the upgrade stopped.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_UPGRADE_FAILED", "Upgrade failed")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_UPGRADE_FAILED = 10,
        /// <summary>
        /// Login (11) and logout (12) are a pair. The device session codes 14 to 18 are separate
        /// values and are not raised in place of these.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_USER_LOGIN", "User logged in to the system")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_USER_LOGIN = 11,
        /// <summary>
        /// Logout is 12, the partner of login 11. A display that pairs them has to match the two
        /// values; the names alone do not link them.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_USER_LOGOUT", "User logged out from the system")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_USER_LOGOUT = 12,
        /// <summary>
        /// Only the charged state has a code here. No member in this block marks the capacitors as
        /// discharged or discharging.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_SUPER_CAPACITORS_CHARGED", "Super capacitors fully charged")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_SUPER_CAPACITORS_CHARGED = 13,
        /// <summary>
        /// The device session codes run from 14 to 18: opened, closed, closed by an administrator,
        /// special session opened, and timed out.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_SESSION_OPENED", "New session has been opened")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_SESSION_OPENED = 14,
        /// <summary>
        /// Normal close is 15. A close forced by an administrator uses 16 and a close by timeout
        /// uses 18, so a count of closed sessions must add all three.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_SESSION_CLOSED", "Session closed")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_SESSION_CLOSED = 15,
        /// <summary>
        /// The member name says BANNED, while the default text says an old session was closed by a
        /// new admin session. The key follows the member name.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_SESSION_BANNED_BY_ADMINISTRATOR", "Old session closed by a new Admin session")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_SESSION_BANNED_BY_ADMINISTRATOR = 16,
        /// <summary>
        /// The default text names a Telnet session. Telnet logins also have a code of their own,
        /// 80, with a different value.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_SESSION_SPECIAL_SESSION_OPENED", "Special Telnet session opened")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_SESSION_SPECIAL_SESSION_OPENED = 17,
        /// <summary>
        /// Timeout is kept apart from the normal close at 15, so a handler can tell an idle session
        /// from one that was closed.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_SESSION_TIMED_OUT", "Session has timed out")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_SESSION_TIMED_OUT = 18,
        /// <summary>
        /// This code reports that many similar events arrived in a short time. The code carries no
        /// count, so how many events were grouped is not part of the value.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_EVENTS_FLOODED", "Notify for too many similar events in a short time")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_EVENTS_FLOODED = 19,
        /// <summary>
        /// Time codes 20 to 25 cover a jump, a source change, a quality change, a manual set, and
        /// the restore and save around startup and shutdown.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_BIG_TIME_JUMP", "A big jump in time has happened")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_BIG_TIME_JUMP = 20,
        /// <summary>
        /// A change of time source is 21. The SNTP codes 78 and 79 describe a similar switch with
        /// their own values.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_TIME_SOURCE_CHANGED", "Time source changed")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_TIME_SOURCE_CHANGED = 21,
        /// <summary>
        /// A change in time quality is 22, separate from the source change at 21.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_TIME_QUALITY_CHANGED", "Time quality changed")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_TIME_QUALITY_CHANGED = 22,
        /// <summary>
        /// A manual time setting also appears as DEVICE_SYS_144 and as the controller codes 971 and
        /// 972. Each of these has its own value, and none of them maps to another.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_TIME_MANUAL_SET", "Manual time has been set")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_TIME_MANUAL_SET = 23,
        /// <summary>
        /// The restore after startup (24) pairs with the save before shutdown (25).
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_TIME_RESTORED_AFTER_STARTUP", "Time sync has been restored after startup")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_TIME_RESTORED_AFTER_STARTUP = 24,
        /// <summary>
        /// The default text here reads "System Event 142", which does not repeat the member name.
        /// Value 142 itself belongs to DEVICE_SYS_142, which has a different text.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_TIME_SAVED_BEFORE_SHUTDOWN", "System Event 142")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_TIME_SAVED_BEFORE_SHUTDOWN = 25,
        /// <summary>
        /// Start (26) and end (27) bracket a calibration. A device completion code exists at 134
        /// and a calibration error code at 2004, each with its own value.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_CALIBRATION_START", "System calibration started")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_CALIBRATION_START = 26,
        /// <summary>
        /// The end code is 27. The default text does not tell a success from a failure; failures
        /// have the separate code 2004.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_CALIBRATION_END", "System calibration ended")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_CALIBRATION_END = 27,
        /// <summary>
        /// The key keeps the PRM segment of the member name. The default text says one parameter
        /// changed, but the code does not say which one.
        /// </summary>
        [LocalizedDescription("Common_EventClass_EVENT_CLASSIFICATION_STD_DEVICE_INFO_PRM_CONFIGURATION_CHANGED", "One of the configuration parameters has been changed")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_PRM_CONFIGURATION_CHANGED = 28,
        /// <summary>
        /// From here on several keys drop the "EventClass_" segment, so keys cannot be built from
        /// member names by a fixed rule.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_NEW_LICENSE_FILE", "New license file had been uploaded to the unit")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_NEW_LICENSE_FILE = 29,
        /// <summary>
        /// This key also lacks the EventClass_ segment, so a resource entry keyed in the
        /// Common_EventClass_ form would not match it.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_AUTO_NOMFREQ_SET", "Nominal frequency is set to auto")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_AUTO_NOMFREQ_SET = 30,
        /// <summary>
        /// Plug (31) and unplug (32) form a pair for the same cable.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_USB_CABLE_PLUG", "The USB cable was plugged-in")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_USB_CABLE_PLUG = 31,
        /// <summary>
        /// Unplug is 32, the partner of 31.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_USB_CABLE_UNPLUG", "The USB cable was unplugged")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_USB_CABLE_UNPLUG = 32,
        /// <summary>
        /// An invalid time delta is 33. It sits beside the time codes 20 to 25 in meaning but not
        /// in number.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_INVALID_TIME_DELTA", "Invalid time delta")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_INVALID_TIME_DELTA = 33,
        /// <summary>
        /// Open (34) and close (35) are a pair for Modbus connections.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_MODBUS_CONNECTION_OPENED", "New Modbus connection establish")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_MODBUS_CONNECTION_OPENED = 34,
        /// <summary>
        /// The default text of this close code begins with "New" as written. Only the key decides
        /// which translation is found.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_MODBUS_CONNECTION_CLOSED", "New Modbus connection disconnected")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_MODBUS_CONNECTION_CLOSED = 35,
        /// <summary>
        /// The default text gives the reason as no parameters left in the file. The code carries no
        /// file name.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_DB_FILE_REMOVE", "DB file remove because no parameters left in the file")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_DB_FILE_REMOVE = 36,
        /// <summary>
        /// A refused device password is 37. Server-side login failures use the separate code 27104.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_USER_PASSWORD_DENIED", "User password denied")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_USER_PASSWORD_DENIED = 37,
        /// <summary>
        /// Active (38) and inactive (39) are a state pair for the same alert. A display that shows
        /// the current state needs the latest of the two.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_LOW_BATTERY_SIGNAL_ACTIVE", "Low battery alert is on")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_LOW_BATTERY_SIGNAL_ACTIVE = 38,
        /// <summary>
        /// Inactive is 39, the partner of 38.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_LOW_BATTERY_SIGNAL_INACTIVE", "Low battery alert is off")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_LOW_BATTERY_SIGNAL_INACTIVE = 39,
        /// <summary>
        /// Codes 40 and 41 cover moving a temporary file and deleting a folder. Per the member
        /// name, the deletion comes from truncation.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_RELOCATE_PQZ_TMP_FILE", "Relocate pqz temporary file")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_RELOCATE_PQZ_TMP_FILE = 40,
        /// <summary>
        /// A deletion by truncate is 41. The server error 27018 in the 2000 block covers a failed
        /// removal on the device side.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_DELETE_PQZ_FOLDER_BY_TRUNCATE", "Delete a pqz folder by truncate")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_DELETE_PQZ_FOLDER_BY_TRUNCATE = 41,
        /// <summary>
        /// The key ends with a trailing space, and that space is part of the key string that is
        /// looked up.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_LICENSE_EXPIRED ", "License has been expired")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_LICENSE_EXPIRED = 42,
        /// <summary>
        /// Energy reset also has the separate code 137 and the counter-toggle code DEVICE_SYS_150.
        /// The three values are distinct.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_RESET_ENERGY_TRIGGERED", "Reset energy triggered")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_RESET_ENERGY_TRIGGERED = 43,
        /// <summary>
        /// The key holds a tab after "Common_" and a trailing space. Both are part of the key, so a
        /// resource entry must match them exactly.
        /// </summary>
        [LocalizedDescription("Common_\tEVENT_CLASSIFICATION_STD_DEVICE_INFO_PQZ_PUSHED_OK ", "PQZ files were pushed to FENROBEX server")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_PQZ_PUSHED_OK = 44,
        /// <summary>
        /// The default text is taken as written. Only the key is used for lookup, so changing the
        /// text does not change any translation.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_DOWNGRADE_ATTEMPT", "Dedicated an attempt to downgrade unit's version")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_DOWNGRADE_ATTEMPT = 45,
        /// <summary>
        /// One code covers both a switch between AC and DC and high current, so a handler cannot
        /// tell the two apart from the code alone.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_DEVICE_POWER_SUPPLY_CHANGE", "Power source switched between AC/DC, or high current detected")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_DEVICE_POWER_SUPPLY_CHANGE = 46,
        /// <summary>
        /// The key ends in CHANGE, while the member name ends in CHANGED. The key string is what
        /// must appear in the resources.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_PQZIP_PROCESS_STRESS_CHANGE", "PQZ Manager switched to stressed mode or back to normal mode")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_PQZIP_PROCESS_STRESS_CHANGED = 47,
        /// <summary>
        /// A board change is 48. The default text is taken as written.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_BOARD_CHANGED", "Board was change")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_BOARD_CHANGED = 48,
        /// <summary>
        /// Trailing space inside the key is part of the key.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_APPLY_FILE ", "Apply file mechanism")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_APPLY_FILE = 49,
        /// <summary>
        /// File codes 49 to 51 cover apply, delete and upload. Of these three, only the apply key
        /// carries a trailing space.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_DELETE_FILE", "Delete file")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_DELETE_FILE = 50,
        /// <summary>
        /// Upload is 51, the last code of the unbroken run from 1.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_INFO_UPLOAD_FILE", "Upload file")]
        EVENT_CLASSIFICATION_STD_DEVICE_INFO_UPLOAD_FILE = 51,
        /// <summary>
        /// Values 52 to 76 have no member. From here the device events switch to shorter DEVICE_
        /// names.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_DEVICE_GENERIC_WEB", "Generic web")]
        DEVICE_GENERIC_WEB = 77,
        /// <summary>
        /// This key repeats DEVICE as STD_DEVICE_DEVICE_, while the member name has a single
        /// DEVICE_.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_DEVICE_SNTP_SERVER_SWITCH_TO_ALTERNATIVE", "SNTP server switch to alternative")]
        DEVICE_SNTP_SERVER_SWITCH_TO_ALTERNATIVE = 78,
        /// <summary>
        /// This key drops the EVENT_CLASSIFICATION and DEVICE segments and reads
        /// Common_SNTP_SERVER_SOURCE_CHANGED.
        /// </summary>
        [LocalizedDescription("Common_SNTP_SERVER_SOURCE_CHANGED", "Device SNTP server source changed")]
        DEVICE_SNTP_SERVER_SOURCE_CHANGED = 79,
        /// <summary>
        /// The Telnet login key has a single DEVICE_ segment.
        /// </summary>
        [LocalizedDescription("Common_DEVICE_LOGIN_VIA_TELNET", "Telnet login")]
        DEVICE_LOGIN_VIA_TELNET = 80,
        /// <summary>
        /// Here the key has DEVICE_DEVICE_, the reverse of the Telnet key just above, which has
        /// one. The two keys cannot be produced from their member names by the same rule.
        /// </summary>
        [LocalizedDescription("Common_DEVICE_DEVICE_LOGIN_VIA_FTP", "FTP login")]
        DEVICE_LOGIN_VIA_FTP = 81,
        /// <summary>
        /// DSP restart (82) and failure to recover (83) share the STD_DEVICE_DSP_ key form. The
        /// name DSPStatus near the end has an implicit value of its own.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_DSP_RESTART", "Device DSP restart")]
        DEVICE_DSP_RESTART = 82,
        /// <summary>
        /// The number 2 in the member name and the text is part of the name; value 83 does not
        /// depend on it.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_DSP_FAIL2RECOVER", "Device DSP fail 2 recover")]
        DEVICE_DSP_FAIL2RECOVER = 83,
        /// <summary>
        /// Values 84 to 101 have no member.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_IP_CHANGED", "Device IP changed")]
        DEVICE_IP_CHANGED = 102,
        /// <summary>
        /// Members 103, 104, 106 and 112 carry no LocalizedDescription, so no display name is
        /// attached to them here. Value 105 has no member.
        /// </summary>
        DEVICE_DBG_PQZIP_BIAS_CHANGED = 103,
        /// <summary>
        /// Like 103, this member has no attribute, so reading a LocalizedDescription from its field
        /// by reflection returns nothing.
        /// </summary>
        DEVICE_DBG_WEB = 104,
        /// <summary>
        /// Value 106 follows the unused 105. This member has no attribute.
        /// </summary>
        DEVICE_DBG_SET2DEFAULT = 106,
        /// <summary>
        /// The running-firmware code is 107, right after the debug members 103 to 106.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_FIRMWARE_RUNNING", "Device firmware running")]
        DEVICE_FIRMWARE_RUNNING = 107,
        /// <summary>
        /// The key and the member say WRITE_FAIL, while the default text reads "write all". The key
        /// decides the lookup.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_PRMFLASH_WRITE_FAIL", "Device param flash write all")]
        DEVICE_PRMFLASH_WRITE_FAIL = 108,
        /// <summary>
        /// This device code is 109. The enum-wide names Unknown and Undefined near the end have the
        /// implicit values 42215 and 42105, so they are not the same code.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_EVENT_UNKNOWN", "Device unknown event")]
        DEVICE_EVENT_UNKNOWN = 109,
        /// <summary>
        /// Format (110) and format failure (111) are a pair for the same storage card.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_CF_FORMAT", "Device CF format")]
        DEVICE_CF_FORMAT = 110,
        /// <summary>
        /// The failure partner of 110 is 111.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_CF_FORMAT_FAIL", "Device CF format fail")]
        DEVICE_CF_FORMAT_FAIL = 111,
        /// <summary>
        /// This is the last of the four debug members without attributes in this run.
        /// </summary>
        DEVICE_DBG_HPM_MISS_CALC = 112,
        /// <summary>
        /// This start-of-shutdown code, 113, is separate from the shutdown codes 3 and 4 and from
        /// DEVICE_SYS_151.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_START_SHUTDOWN", "Device start shutdown")]
        DEVICE_START_SHUTDOWN = 113,
        /// <summary>
        /// The default text reads "configuration", while the member says RECONFIGURE.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_ETC_RECONFIGURE", "Device ETC configuration")]
        DEVICE_ETC_RECONFIGURE = 114,
        /// <summary>
        /// Clearing data is 115. It is not the same as the configuration change at 136.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_PQZIP_CLEAR_DATA", "Device PQZIP clear data")]
        DEVICE_PQZIP_CLEAR_DATA = 115,
        /// <summary>
        /// Codes 116 to 118 are the start, stop and state change of the same evaluation.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_AUDIT_PQ_EVALUATION_START", "PQ evaluation start")]
        DEVICE_AUDIT_PQ_EVALUATION_START = 116,
        /// <summary>
        /// Stop is 117, the partner of start 116.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_AUDIT_PQ_EVALUATION_STOP", "PQ evaluation stop")]
        DEVICE_AUDIT_PQ_EVALUATION_STOP = 117,
        /// <summary>
        /// A state change is 118. It carries no old or new state in the code itself.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_AUDIT_PQ_EVALUATION_CHANGE_STATE", "PQ evaluation changed")]
        DEVICE_AUDIT_PQ_EVALUATION_CHANGE_STATE = 118,
        /// <summary>
        /// This key lacks the EventClass_ segment that its neighbours 118 and 120 have.
        /// </summary>
        [LocalizedDescription("Common_DEVICE_DROPPED_EVENTS", "Device missed events")]
        DEVICE_DROPPED_EVENTS = 119,
        /// <summary>
        /// Dropped events have two codes, 119 for the device and 120 for the pqzip part, with
        /// different key forms.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_PQZIP_DROPPED_EVENTS", "PQZ missed events")]
        DEVICE_PQZIP_DROPPED_EVENTS = 120,
        /// <summary>
        /// A change of power configuration is 121. It differs from the power-source switch at 46.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_POWER_CONFIGURATION_CHANGED", "Device power configuration changed")]
        DEVICE_POWER_CONFIGURATION_CHANGED = 121,
        /// <summary>
        /// The member says SYSNET_TASK_RESTART, while the default text says a system task reset.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_SYSNET_TASK_RESTART", "Device system task reset")]
        DEVICE_SYSNET_TASK_RESTART = 122,
        /// <summary>
        /// A return of the network settings to default is 123.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_NETWORK2DEFAULT", "Device network back to default")]
        DEVICE_NETWORK2DEFAULT = 123,
        /// <summary>
        /// Codes 124, 125, 127 and 129 report initialisation failures of separate parts. Code 126
        /// between them is a send failure, not an init failure.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_INIT_FAIL_GPS", "Device init GPS fail")]
        DEVICE_INIT_FAIL_GPS = 124,
        /// <summary>
        /// The default text omits "init", though the member and the key include it.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_INIT_FAIL_FWU", "Device fail FWU")]
        DEVICE_INIT_FAIL_FWU = 125,
        /// <summary>
        /// A failed email from the device is 126. The server's email failure is 27700.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_EMAIL_SENDING_FAIL", "Device email sending fail")]
        DEVICE_EMAIL_SENDING_FAIL = 126,
        /// <summary>
        /// Email initialisation failure is 127, separate from a single failed send at 126.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_INIT_FAIL_EMAILS", "Device email init fail")]
        DEVICE_INIT_FAIL_EMAILS = 127,
        /// <summary>
        /// Device code 128. The power-quality code 30017 has a similar name but a separate value.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_START_VOLTAGE_DROPDOWN", "Device start voltage dropdown")]
        DEVICE_START_VOLTAGE_DROPDOWN = 128,
        /// <summary>
        /// Init failure of the event subsystem is 129.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_INIT_FAIL_PQEVENTS", "Device init PQ event fail")]
        DEVICE_INIT_FAIL_PQEVENTS = 129,
        /// <summary>
        /// A product type failure is 130. DEVICE_SYS_142 has a similar default text but its own
        /// value.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_PRODUCTTYPE_FAILURE", "Device product type failure")]
        DEVICE_PRODUCTTYPE_FAILURE = 130,
        /// <summary>
        /// A logger failure is 131.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_LOGGER_FAILURE", "Device logger failure")]
        DEVICE_LOGGER_FAILURE = 131,
        /// <summary>
        /// A text file report is 132. The code carries no file name.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_TXT_FILE_REPORT", "Device text file report")]
        DEVICE_TXT_FILE_REPORT = 132,
        /// <summary>
        /// A generic init is 133. It does not mark success or failure by itself.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_GENERIC_INIT", "Device generic init")]
        DEVICE_GENERIC_INIT = 133,
        /// <summary>
        /// Completion of a calibration is 134. It is separate from the end code 27.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_CALIBRATION_DONE", "Device calibration done")]
        DEVICE_CALIBRATION_DONE = 134,
        /// <summary>
        /// A RAM test is 135. The code does not say whether the test passed.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_RAMTEST", "Device RAM test")]
        DEVICE_RAMTEST = 135,
        /// <summary>
        /// This key lacks EventClass_, as does the next key at 137.
        /// </summary>
        [LocalizedDescription("Common_DEVICE_PQZIP_CONFIGURATION_CHANGED", "PQZIP configuration changed")]
        DEVICE_PQZIP_CONFIGURATION_CHANGED = 136,
        /// <summary>
        /// An energy reset is 137. See 43 and DEVICE_SYS_150 for the other energy codes.
        /// </summary>
        [LocalizedDescription("Common_DEVICE_ENERGY_RESET", "Energy reset")]
        DEVICE_ENERGY_RESET = 137,
        /// <summary>
        /// A general configuration change is 138. It is separate from 28, from 121 and from the
        /// warning codes 1000 to 1002.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_CONFIGURATION_CHANGED", "Device configuration changed")]
        DEVICE_CONFIGURATION_CHANGED = 138,
        /// <summary>
        /// End of file of the meter log is 139.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_METER_LOG_EOF", "Device meter log eof")]
        DEVICE_METER_LOG_EOF = 139,
        /// <summary>
        /// The code for the counter coming back after power-up is 140.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_ETC_BACK_AFTER_POWER_UP", "Device ETC back after power up")]
        DEVICE_ETC_BACK_AFTER_POWER_UP = 140,
        /// <summary>
        /// The default text spells the name differently from the member and the key. Only the key
        /// string matters for lookup.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_VIOLA_RESET", "Device VILOLA reset")]
        DEVICE_VIOLA_RESET = 141,
        /// <summary>
        /// The DEVICE_SYS_1xx names carry only their number. The display text in each attribute is
        /// the only meaning given to these codes here.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_SYS_142", "Init: Product Definition Failure")]
        DEVICE_SYS_142 = 142,
        /// <summary>
        /// The text names a status, but the code carries no status value.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_SYS_143", "Red LED Status")]
        DEVICE_SYS_143 = 143,
        /// <summary>
        /// Manual time setting, as in code 23, with a separate value.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_SYS_144", "Time Set Manually")]
        DEVICE_SYS_144 = 144,
        /// <summary>
        /// A line clamp is 145. The text gives no further detail.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_SYS_145", "Line Clamp")]
        DEVICE_SYS_145 = 145,
        /// <summary>
        /// A time bounce is 146. The code carries no timestamps.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_SYS_146", "PQzip Time Bounce")]
        DEVICE_SYS_146 = 146,
        /// <summary>
        /// The text ends with "status", but it has no placeholder, so no status value is filled
        /// into it.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_SYS_147", "Alarm Trigger: Destination Alarm status")]
        DEVICE_SYS_147 = 147,
        /// <summary>
        /// The default text ends with "Error ID" and has no placeholder, so no ID is merged into
        /// this text here.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_SYS_148", "Can't create configuration file: Error ID")]
        DEVICE_SYS_148 = 148,
        /// <summary>
        /// The figures in the default text are literal text and are not read from any setting.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_SYS_149", "Forcing mode: Fixed Ratio 20GB/Month")]
        DEVICE_SYS_149 = 149,
        /// <summary>
        /// A toggle of the energy counter sets is 150. Compare the energy reset codes 43 and 137.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_SYS_150", "Toggling energy counters sets")]
        DEVICE_SYS_150 = 150,
        /// <summary>
        /// Code 151 is the last DEVICE_SYS code. Values 152 to 200 have no member.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DEVICE_SYS_151", "Shutdown Sequence(initiated by web)")]
        DEVICE_SYS_151 = 151,
        /// <summary>
        /// Codes 201 and 202 are an enable and disable pair, and their keys lack EventClass_.
        /// </summary>
        [LocalizedDescription("Common_DEVICE_PQZIP_ENABLED", "Device enabled PQZIP")]
        DEVICE_PQZIP_ENABLED = 201,
        /// <summary>
        /// Disable is 202, the partner of 201.
        /// </summary>
        [LocalizedDescription("Common_DEVICE_PQZIP_DISABLED", "Device disabled PQZIP")]
        DEVICE_PQZIP_DISABLED = 202,
        /// <summary>
        /// Code 203 is the last device code before the reserved block at 300. Values 204 to 299
        /// have no member.
        /// </summary>
        [LocalizedDescription("Common_DEVICE_TIME_SYNC", "Device time sync")]
        DEVICE_TIME_SYNC = 203,
        /// <summary>
        /// Codes 300 to 350 are reserved slots with no description attribute. Each slot keeps its
        /// fixed value even though nothing is attached to it.
        /// </summary>
        Device_INIT_300 = 300,
        /// <summary>
        /// Each slot name ends with its own value, so Device_INIT_301 is 301. A new slot must keep
        /// that match, or the name no longer tells the value.
        /// </summary>
        Device_INIT_301 = 301,
        Device_INIT_302 = 302,
        Device_INIT_303 = 303,
        Device_INIT_304 = 304,
        Device_INIT_305 = 305,
        Device_INIT_306 = 306,
        Device_INIT_307 = 307,
        Device_INIT_308 = 308,
        Device_INIT_309 = 309,
        Device_INIT_310 = 310,
        /// <summary>
        /// The slots have no attribute, so they have neither a resource key nor a default text.
        /// </summary>
        Device_INIT_311 = 311,
        Device_INIT_312 = 312,
        Device_INIT_313 = 313,
        Device_INIT_314 = 314,
        Device_INIT_315 = 315,
        Device_INIT_316 = 316,
        Device_INIT_317 = 317,
        Device_INIT_318 = 318,
        Device_INIT_319 = 319,
        Device_INIT_320 = 320,
        Device_INIT_321 = 321,
        Device_INIT_322 = 322,
        Device_INIT_323 = 323,
        Device_INIT_324 = 324,
        Device_INIT_325 = 325,
        /// <summary>
        /// Slot values rise by one from 300. None of them may be reused for another member, because
        /// enum values must stay unique for parsing stored codes back to names.
        /// </summary>
        Device_INIT_326 = 326,
        Device_INIT_327 = 327,
        Device_INIT_328 = 328,
        Device_INIT_329 = 329,
        Device_INIT_330 = 330,
        Device_INIT_331 = 331,
        Device_INIT_332 = 332,
        Device_INIT_333 = 333,
        Device_INIT_334 = 334,
        Device_INIT_335 = 335,
        Device_INIT_336 = 336,
        Device_INIT_337 = 337,
        Device_INIT_338 = 338,
        Device_INIT_339 = 339,
        Device_INIT_340 = 340,
        /// <summary>
        /// These reserved members still count as defined values, so a check for whether a value is
        /// defined treats 325 as known.
        /// </summary>
        Device_INIT_341 = 341,
        Device_INIT_342 = 342,
        Device_INIT_343 = 343,
        Device_INIT_344 = 344,
        Device_INIT_345 = 345,
        Device_INIT_346 = 346,
        Device_INIT_347 = 347,
        Device_INIT_348 = 348,
        Device_INIT_349 = 349,
        /// <summary>
        /// Device_INIT_350 closes the reserved run. The next value, 351, is the one debug member
        /// with a description.
        /// </summary>
        Device_INIT_350 = 350,
        /// <summary>
        /// This resource key has no "Common_" prefix, unlike most keys.
        /// </summary>
        [LocalizedDescription("Device_DEBUG_351", "HPI: Lost Cycles")]
        Device_DEBUG_351 = 351,
        #endregion
        #region 960-990
        /// <summary>
        /// Members 960 to 990 carry both a display name and a CompositeMessageAttibute message
        /// template. Where the template has no {n} placeholders, the message text is fixed.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_POWER_ON", "Power On")]
        [CompositeMessageAttibute("Common_EVENT_G3_POWER_ON_MSG", "Power On")]
        POWER_ON = 960,

        /// <summary>
        /// The description key and the message key differ only by the _MSG suffix, and both default
        /// texts are the same.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_MODIFIED_PARAMETER_REWRITTEN", "Modified Parameter set was rewritten to the flash memory")]
        [CompositeMessageAttibute("Common_EVENT_G3_MODIFIED_PARAMETER_REWRITTEN_MSG", "Modified Parameter set was rewritten to the flash memory")]
        MODIFIED_PARAMETER_REWRITTEN = 961,

        /// <summary>
        /// The message key drops the second EVENT_ and reads Common_EVENT_G3_HISTORY_CLEARED_MSG,
        /// while the description key keeps it.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_EVENT_HISTORY_CLEARED", "Event history cleared")]
        [CompositeMessageAttibute("Common_EVENT_G3_HISTORY_CLEARED_MSG", "Event history cleared")]
        EVENT_HISTORY_CLEARED = 962,

        /// <summary>
        /// Energy history cleared is 963. Its message key keeps the full member name, unlike 962.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_ENERGY_HISTORY_CLEARED", "Energy history cleared")]
        [CompositeMessageAttibute("Common_EVENT_G3_ENERGY_HISTORY_CLEARED_MSG", "Energy history cleared")]
        ENERGY_HISTORY_CLEARED = 963,

        /// <summary>
        /// Activated (964) and deactivated (965) are a pair for the same error sequence.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_E7_OVER_TEMP_ERROR_ACTIVATED", "E7 Over Temperature error sequence activated")]
        [CompositeMessageAttibute("Common_EVENT_G3_E7_OVER_TEMP_ERROR_ACTIVATED_MSG", "E7 Over Temperature error sequence activated")]
        E7_OVER_TEMP_ERROR_ACTIVATED = 964,

        /// <summary>
        /// Deactivated is 965, the partner of 964.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_E7_OVER_TEMP_ERROR_DEACTIVATED", "E7 Over Temperature error sequence deactivated")]
        [CompositeMessageAttibute("Common_EVENT_G3_E7_OVER_TEMP_ERROR_DEACTIVATED_MSG", "E7 Over Temperature error sequence deactivated")]
        E7_OVER_TEMP_ERROR_DEACTIVATED = 965,

        /// <summary>
        /// The template expects two arguments: {0} is the group and {1} is the error. "\n" puts a
        /// line break into the formatted message.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_CAPACITOR_GROUP_PERFORMED_ERROR_FOUND", "Fault test of capacitor group has been performed")]
        [CompositeMessageAttibute("Common_EVENT_G3_CAPACITOR_GROUP_PERFORMED_ERROR_FOUND_MSG", "Capacitor group test has been performed Group: {0} \nfound faulty by: Err: {1}")]
        CAPACITOR_GROUP_PERFORMED_ERROR_FOUND = 966,

        /// <summary>
        /// This is the no-fault counterpart of 966. Its template has no placeholders, so no group
        /// number appears in the message.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_CAPACITOR_GROUP_PERFORMED_NO_ERROR_FOUND", "Capacitor group test has been performed no group errors found")]
        [CompositeMessageAttibute("Common_EVENT_G3_CAPACITOR_GROUP_PERFORMED_NO_ERROR_FOUND_MSG", "Capacitor group test has been performed no group errors found")]
        CAPACITOR_GROUP_PERFORMED_NO_ERROR_FOUND = 967,

        /// <summary>
        /// The message text adds "during installation procedure" to the description text, so the
        /// two strings differ here.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_CCT_POLARITY_WAS_CHANGED_AUTOMATICALLY", "CCT polarity was changed automatically")]
        [CompositeMessageAttibute("Common_EVENT_G3_CCT_POLARITY_WAS_CHANGED_AUTOMATICALLY_MSG", "CCT polarity was changed automatically during installation procedure")]
        CCT_POLARITY_WAS_CHANGED_AUTOMATICALLY = 968,

        /// <summary>
        /// Disabling (969) and clearing (970) concern the same error. Neither template has a
        /// placeholder.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_E6_SYNC_ERROR_MEASUREMENT_DISABLED", "E6 Synchronization Error Measurement system was Disabled")]
        [CompositeMessageAttibute("Common_EVENT_G3_E6_SYNC_ERROR_MEASUREMENT_DISABLED_MSG", "E6 Synchronization Error Measurement system was Disabled")]
        E6_SYNC_ERROR_MEASUREMENT_DISABLED = 969,

        /// <summary>
        /// Cleared is 970. It follows the disable code 969.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_E6_SYNC_ERROR_CLEARED", "E6 Synchronization Error has been Cleared")]
        [CompositeMessageAttibute("Common_EVENT_G3_E6_SYNC_ERROR_CLEARED_MSG", "E6 Synchronization Error has been Cleared")]
        E6_SYNC_ERROR_CLEARED = 970,

        /// <summary>
        /// Time (971) and date (972) settings have separate codes.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_TIME_SETTINGS_WAS_CHANGED", "Time settings was changed")]
        [CompositeMessageAttibute("Common_EVENT_G3_TIME_SETTINGS_WAS_CHANGED_MSG", "Time settings was changed")]
        TIME_SETTINGS_WAS_CHANGED = 971,

        /// <summary>
        /// A date setting change is 972. Like 971, its message is fixed text.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_DATE_SETTINGS_WAS_CHANGED", "Date settings was changed")]
        [CompositeMessageAttibute("Common_EVENT_G3_DATE_SETTINGS_WAS_CHANGED_MSG", "Date settings was changed")]
        DATE_SETTINGS_WAS_CHANGED = 972,

        /// <summary>
        /// The message adds a second sentence about the factory default set, which the description
        /// text does not contain.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_SYSTEM_FAILED_TO_RECOVER_CRC_ERROR_FACTORY_DEFAULT_ACTIVATED", "System failed to recover from parameter CRC error")]
        [CompositeMessageAttibute("Common_EVENT_G3_SYSTEM_FAILED_TO_RECOVER_CRC_ERROR_FACTORY_DEFAULT_ACTIVATED_MSG", "System failed to recover from parameter CRC error. Factory default parameter set was activated")]
        SYSTEM_FAILED_TO_RECOVER_CRC_ERROR_FACTORY_DEFAULT_ACTIVATED = 973,

        /// <summary>
        /// Automatic (974) and manual (975) operation modes are separate codes.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_AUTO_OPERATION_MODE_SET", "Automatic operation mode has been set")]
        [CompositeMessageAttibute("Common_EVENT_G3_AUTO_OPERATION_MODE_SET_MSG", "Automatic operation mode has been set")]
        AUTO_OPERATION_MODE_SET = 974,

        /// <summary>
        /// Manual mode is 975, the partner of 974.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_MANUAL_OPERATION_MODE_SET", "Manual operation mode has been set")]
        [CompositeMessageAttibute("Common_EVENT_G3_MANUAL_OPERATION_MODE_SET_MSG", "Manual operation mode has been set")]
        MANUAL_OPERATION_MODE_SET = 975,

        /// <summary>
        /// This code joins a shutdown with the alarm signal. The alarm signal alone uses 978.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_SYSTEM_SHUT_DOWN_ALARM_SIGNAL_ON", "System was shut down, ALARM signal was set ON")]
        [CompositeMessageAttibute("Common_EVENT_G3_SYSTEM_SHUT_DOWN_ALARM_SIGNAL_ON_MSG", "System was shut down, ALARM signal was set ON")]
        SYSTEM_SHUT_DOWN_ALARM_SIGNAL_ON = 976,

        /// <summary>
        /// The template expects two arguments: the harmonic order for H{0} and the number of
        /// seconds for {1}.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_PARALLEL_RESONANCE_DETECTED", "Parallel resonance has been detected")]
        [CompositeMessageAttibute("Common_EVENT_G3_PARALLEL_RESONANCE_DETECTED_MSG", "Parallel resonance has been detected at H{0}  Capacitors are disabled for the next {1} sec")]
        PARALLEL_RESONANCE_DETECTED = 977,

        /// <summary>
        /// Alarm on (978) and alarm cleared (979) are a pair.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_ALARM_SIGNAL_SET_ON", "ALARM signal was set ON")]
        [CompositeMessageAttibute("Common_EVENT_G3_ALARM_SIGNAL_SET_ON_MSG", "ALARM signal was set ON")]
        ALARM_SIGNAL_SET_ON = 978,

        /// <summary>
        /// Cleared is 979, the partner of 978.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_ALARM_SIGNAL_CLEARED", "ALARM signal was cleared")]
        [CompositeMessageAttibute("Common_EVENT_G3_ALARM_SIGNAL_CLEARED_MSG", "ALARM signal was cleared")]
        ALARM_SIGNAL_CLEARED = 979,

        /// <summary>
        /// Power factor control (980) and reactive energy control (981) are separate activation
        /// codes.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_PF_CONTROL_ACTIVATED", "Power Factor Control has been activated")]
        [CompositeMessageAttibute("Common_EVENT_G3_PF_CONTROL_ACTIVATED_MSG", "Power Factor Control has been activated")]
        PF_CONTROL_ACTIVATED = 980,

        /// <summary>
        /// Reactive energy control activated is 981. Its set point change is 983.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_REACTIVE_ENERGY_CONTROL_ACTIVATED", "Reactive Energy Control (kVAr) has been activated")]
        [CompositeMessageAttibute("Common_EVENT_G3_REACTIVE_ENERGY_CONTROL_ACTIVATED_MSG", "Reactive Energy Control (kVAr) has been activated")]
        REACTIVE_ENERGY_CONTROL_ACTIVATED = 981,

        /// <summary>
        /// The template expects one argument, the new set point.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_TARGET_PF_SET_POINT_CHANGED", "Target Power Factor set point was changed")]
        [CompositeMessageAttibute("Common_EVENT_G3_TARGET_PF_SET_POINT_CHANGED_MSG", "Target Power Factor set point was changed to: {0}")]
        TARGET_PF_SET_POINT_CHANGED = 982,

        /// <summary>
        /// One placeholder is followed by the literal unit VAr. Filled with 1500, the message reads
        /// "Target kVAr set point was changed to: 1500 VAr", so the argument should be the bare
        /// number.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_TARGET_KVAR_SET_POINT_CHANGED", "Target kVAr set point was changed")]
        [CompositeMessageAttibute("Common_EVENT_G3_TARGET_KVAR_SET_POINT_CHANGED_MSG", "Target kVAr set point was changed to: {0} VAr")]
        TARGET_KVAR_SET_POINT_CHANGED = 983,

        /// <summary>
        /// Enable (984) and disable (985) concern the same function. Codes 986 and 987 report its
        /// actual activation and release.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_DEEP_VOLT_DROP_CONTROL_FUNCTION_ENABLED", "Deep voltage drop control function has been ENABLED")]
        [CompositeMessageAttibute("Common_EVENT_G3_DEEP_VOLT_DROP_CONTROL_FUNCTION_ENABLED_MSG", "Deep voltage drop control function has been ENABLED")]
        DEEP_VOLT_DROP_CONTROL_FUNCTION_ENABLED = 984,

        /// <summary>
        /// Disabled is 985, the partner of 984.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_DEEP_VOLT_DROP_CONTROL_FUNCTION_DISABLED", "Deep voltage drop control function has been DISABLED")]
        [CompositeMessageAttibute("Common_EVENT_G3_DEEP_VOLT_DROP_CONTROL_FUNCTION_DISABLED_MSG", "Deep voltage drop control function has been DISABLED")]
        DEEP_VOLT_DROP_CONTROL_FUNCTION_DISABLED = 985,

        /// <summary>
        /// Detection of the drop is 986. The message adds that all available capacitor groups are
        /// connected.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_DEEP_VOLT_DROP_DETECTED_ALL_CAPACITOR_CONNECTED", "Deep voltage drop was detected")]
        [CompositeMessageAttibute("Common_EVENT_G3_DEEP_VOLT_DROP_DETECTED_ALL_CAPACITOR_CONNECTED_MSG", "Deep voltage drop was detected All available capacitor groups will be connected")]
        DEEP_VOLT_DROP_DETECTED_ALL_CAPACITOR_CONNECTED = 986,

        /// <summary>
        /// The end of the drop mode is 987. The message adds that normal operation resumes.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_DEEP_VOLT_DROP_DEACTIVATED", "Deep voltage drop mode has been deactivated")]
        [CompositeMessageAttibute("Common_EVENT_G3_DEEP_VOLT_DROP_DEACTIVATED_MSG", "Deep voltage drop mode has been deactivated Resuming normal operation")]
        DEEP_VOLT_DROP_DEACTIVATED = 987,

        /// <summary>
        /// This template has no {n} placeholders, so "XX" stays literal and no version numbers
        /// appear in the text.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_FIRMWARE_VERSION_WAS_UPGRADED", "Firmware version was upgraded")]
        [CompositeMessageAttibute("Common_EVENT_G3_FIRMWARE_VERSION_WAS_UPGRADED_MSG", "Firmware version was upgraded from XX to XX")]
        FIRMWARE_VERSION_WAS_UPGRADED = 988,

        /// <summary>
        /// This template has no {n} placeholders, so "XX" stays literal.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_TARGET_VOLT_CONTROL_SET_POINT_CHANGED", "Target voltage control set point was changed")]
        [CompositeMessageAttibute("Common_EVENT_G3_TARGET_VOLT_CONTROL_SET_POINT_CHANGED_MSG", "Target voltage control set point was changed to XX")]
        TARGET_VOLT_CONTROL_SET_POINT_CHANGED = 989,

        /// <summary>
        /// Code 990 is the last code of the 960 to 990 block.
        /// </summary>
        [LocalizedDescription("Common_EVENT_G3_TARGET_VOLT_CONTROL_ACTIVATED", "Target voltage control has been activated")]
        [CompositeMessageAttibute("Common_EVENT_G3_TARGET_VOLT_CONTROL_ACTIVATED_MSG", "Target voltage control has been activated")]
        TARGET_VOLT_CONTROL_ACTIVATED = 990,
        #endregion
        #region 1000-1999

        /// <summary>
        /// General warning events 
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_STD_DEVICE_WARNING_CHANNEL_CONFIGURATION", "Channel configuration has changed")]
        EVENT_CLASSIFICATION_STD_DEVICE_WARNING_CHANNEL_CONFIGURATION = 1000,
        /// <summary>
        /// The keys in the 1000 block carry no "Common_" prefix, except the last two.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_STD_DEVICE_WARNING_FEEDER_CONFIGURATION", "Feeder configuration has changed")]
        EVENT_CLASSIFICATION_STD_DEVICE_WARNING_FEEDER_CONFIGURATION = 1001,
        /// <summary>
        /// The network configuration change is 1002, the third of the unprefixed warning keys.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_STD_DEVICE_WARNING_NETWORK_CONFIGURATION", "Network configuration has changed")]
        EVENT_CLASSIFICATION_STD_DEVICE_WARNING_NETWORK_CONFIGURATION = 1002,
        /// <summary>
        /// The key and the member say HARMONICS_FACTOR_CHANGED, while the default text speaks of
        /// missing cycles that drop harmonics.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_STD_DEVICE_WARNING_PQZ_HARMONICS_FACTOR_CHANGED", "Missing cycles make the system drops out harmonics")]
        EVENT_CLASSIFICATION_STD_DEVICE_WARNING_PQZ_HARMONICS_FACTOR_CHANGED = 1003,
        /// <summary>
        /// A change of the tolerance ratio is 1004. The code carries no old or new ratio.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_STD_DEVICE_WARNING_PQZ_TOLERANCE_CHANGED", "PQZ tolerance ratio changed")]
        EVENT_CLASSIFICATION_STD_DEVICE_WARNING_PQZ_TOLERANCE_CHANGED = 1004,
        /// <summary>
        /// The figure 1000 in the default text is literal text. It is not a limit that this enum
        /// enforces.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_STD_DEVICE_WARNING_EVENTS_COUNTER_WARNING", "More than 1000 events raised by DSP on one interrupt")]
        EVENT_CLASSIFICATION_STD_DEVICE_WARNING_EVENTS_COUNTER_WARNING = 1005,
        /// <summary>
        /// A missed database event is 1006. The default text describes the case rather than naming
        /// it.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_STD_DEVICE_WARNING_INTERVAL_DB_MISSED_EVENT", "In case of a missed DB event")]
        EVENT_CLASSIFICATION_STD_DEVICE_WARNING_INTERVAL_DB_MISSED_EVENT = 1006,
        /// <summary>
        /// The misspelled "WARRNING" appears both in the key and in the member name, so references
        /// must use it as written.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_WARRNING_CODE_STORED_IN_DB_BUT_SHOULDNT", "Code is stored in DB although it shouldn't")]
        EVENT_CLASSIFICATION_STD_DEVICE_WARRNING_CODE_STORED_IN_DB_BUT_SHOULDNT = 1007,
        /// <summary>
        /// More parameters than the maximum is 1008. Code 2009 reports the related lack of space as
        /// an error.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_WARRNING_DB_MAX_PARAMETERS", "Get number of parameters more than max")]
        EVENT_CLASSIFICATION_STD_DEVICE_WARRNING_DB_MAX_PARAMETERS = 1008,
        #endregion
        #region 2000-2999
        /// <summary>
        /// Device error codes run from 2000 to 2022 without a gap.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_BAD_CONFIG", "Device misconfigured")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_BAD_CONFIG = 2000,
        /// <summary>
        /// A database failure is 2001. Compare the warnings 1006 to 1008.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_DB_FAILURE", "Database fail")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_DB_FAILURE = 2001,
        /// <summary>
        /// A memory card failure is 2002.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_SD_FAILURE", "Memory card (SD) fail")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_SD_FAILURE = 2002,
        /// <summary>
        /// A shutdown caused by a voltage drop is 2003. The device start-of-drop code is 128.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_SHUTDOWN_DUE_TO_VOLTAGE_DROP", "Device shutdown due to voltage drop")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_SHUTDOWN_DUE_TO_VOLTAGE_DROP = 2003,
        /// <summary>
        /// A calibration error is 2004. The default text is taken as written.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_CALIBRATION_ERROR", "There was an error during the calibrartion process")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_CALIBRATION_ERROR = 2004,
        /// <summary>
        /// A failed gzip compression of a data record is 2005.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_PQZ_COMPRESS_FILE_ERROR", "gzip compression of data record failed")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_PQZ_COMPRESS_FILE_ERROR = 2005,
        /// <summary>
        /// A file system input/output error is 2006.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_FS_ERROR", "Filesystem i/o error")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_FS_ERROR = 2006,
        /// <summary>
        /// The default text begins with a tab character.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_FAIL_UPLOAD_LICENSE", "\tA license file has been failed to be uploaded to the unit")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_FAIL_UPLOAD_LICENSE = 2007,
        /// <summary>
        /// The default text says the counter is not progressing. The code carries no counter value.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_ERRATIC_ETC", "ETC counter is not progressing")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_ERRATIC_ETC = 2008,
        /// <summary>
        /// No database space for parameters is 2009.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_NO_SPACE_FOR_PARAMETERS", "No space in the DB for parameters")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_NO_SPACE_FOR_PARAMETERS = 2009,
        /// <summary>
        /// The key describes setting a channel as disabled, while the default text says "Unknown
        /// channel".
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_SIGNINIG_CHANNEL_AS_DISABLE", "Unknown channel")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_SIGNINIG_CHANNEL_AS_DISABLE = 2010,
        /// <summary>
        /// The default text says the file is closed. Compare the warning 2017 about data lost
        /// between buffers.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_PQZ_FILE_IS_CLOSE", "The PQZ file is close")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_PQZ_FILE_IS_CLOSE = 2011,
        /// <summary>
        /// The default text says the device reboots to release the bus lock. The code itself
        /// triggers nothing.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_I2C_BUS_LOCKED", "I2C bus is locked and the system is going on a reboot in order to release the lock")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_I2C_BUS_LOCKED = 2012,
        /// <summary>
        /// An unexpected stop (2013) and a failure to start (2014) are separate codes. The start of
        /// a process is logged as the debug code 23003.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_PROCESS_STOP_UNEXPECTEDLY", "Process stop running unexpectedly")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_PROCESS_STOP_UNEXPECTEDLY = 2013,
        /// <summary>
        /// A failure to start is 2014, the partner of 2013.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_PROCESS_NOT_START_RUNNING", "Process not start running")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_PROCESS_NOT_START_RUNNING = 2014,
        /// <summary>
        /// The default text names a file and a recovery step. The code carries neither a file path
        /// nor a result.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_IEC61850_CID_CORRUPTED", "g5.cid was corrupted during system loading. New cid file has been created")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_IEC61850_CID_CORRUPTED = 2015,
        /// <summary>
        /// A failed update of the Modbus mapping file is 2016.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_FAILED_UPDATE_MODBUS_MAPPING_FILE", "Failed to update Modbus mapping file")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_FAILED_UPDATE_MODBUS_MAPPING_FILE = 2016,
        /// <summary>
        /// The key speaks of switching buffers, while the default text speaks of failing to handle
        /// a buffer.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_DATA_MISSING_DUE_TO_SWITCH_BUFFERS", "Failed to handle a buffer with PQZ binary data")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_DATA_MISSING_DUE_TO_SWITCH_BUFFERS = 2017,
        /// <summary>
        /// The default text ends with a space, which is part of the displayed text.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_FAILED_REMOVE_PQZ_FILE", "Truncate failed to remove PQZ file ")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_FAILED_REMOVE_PQZ_FILE = 2018,
        /// <summary>
        /// Default texts here begin with a space, which becomes part of the displayed text.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_LICENSE_ERROR", " Dedicated error with license")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_LICENSE_ERROR = 2019,
        /// <summary>
        /// A failed push is 2020, the error counterpart of the device info code 44.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_PUSH_FAIL", " Failed to push PQZ files to server")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_PUSH_FAIL = 2020,
        /// <summary>
        /// The trailing space in the key is part of the key.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_STD_DEVICE_ERROR_PTP_TIME_SOURCE_DISABLED ", "PTP time source disabled due to constant failures")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_PTP_TIME_SOURCE_DISABLED = 2021,
        /// <summary>
        /// The key contains a tab and a trailing space, and both must match the resource entry.
        /// </summary>
        [LocalizedDescription("Common_\tEVENT_CLASSIFICATION_STD_DEVICE_ERROR_FPGA_FAILED ", "FPGA programming failed")]
        EVENT_CLASSIFICATION_STD_DEVICE_ERROR_FPGA_FAILED = 2022,
        #endregion
        #region 3000-3999
        #endregion
        #region 4000-8999
        #endregion
        #region custom file parsing error 12000-12999
        /// <summary>
        /// The message template takes the file name as {0}. The four-argument form of the attribute
        /// also supplies a plain text without placeholders.
        /// </summary>
        [LocalizedDescription("Common_XML_PARSE_ERROR", "Fail to parse XML")]
        [CompositeMessageAttibute("Common_EventClass_XML_PARSE_ERROR", "Failed to parse file {0}", "Failed to parse file", true)]
        XML_PARSE_ERROR = 12000,
        #endregion
        #region custom severity info start - 20000
        /// <summary>
        /// The values in this block are 20000 to 20002.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_INFO_CLASS_A_LOG_STARTED", "Class A dedicated log start to capture - description includes the log id")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_INFO_CLASS_A_LOG_STARTED = 20000,
        /// <summary>
        /// Log started (20000) and log finished (20001) are a pair.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_INFO_CLASS_A_LOG_FINISHED", "Class A dedicated log capture ended - description includes the log id")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_INFO_CLASS_A_LOG_FINISHED = 20001,
        /// <summary>
        /// New file written is 20002, the last code of the custom info block.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_INFO_NEW_FILE_WRITTEN", "New file was written")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_INFO_NEW_FILE_WRITTEN = 20002,

        #endregion
        #region custom severity WARNINNG start 20100
        /// <summary>
        /// The values in this region start at 21000, not 20100.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_WARNING_TIME_SYNC", "Warning - time sync")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_WARNING_TIME_SYNC = 21000,
        /// <summary>
        /// An EEPROM CRC warning is 21001. The default text spells it differently from the key.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_WARNING_EEPROM_CRC", "Warning Eprom CRC")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_WARNING_EEPROM_CRC = 21001,
        /// <summary>
        /// An empty folder is 21002. A separate code, 21003, reports that there is nothing to
        /// process.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_WARNING_EMPTY_FOLDER", "Warning: no files in folder")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_WARNING_EMPTY_FOLDER = 21002,
        /// <summary>
        /// No files to process is 21003, the last custom device warning.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_WARNING_NO_FILES_TO_PROCESS", "Warning: no files to process")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_WARNING_NO_FILES_TO_PROCESS = 21003,

        #endregion
        #region custom severity error 22000
        /// <summary>
        /// The name says INFO, but the value sits in the 22000 block under the error region.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_INFO_CLASS_A_LOG_FAILURE", "Class A invalid input file")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_INFO_CLASS_A_LOG_FAILURE = 22000,
        #endregion
        #region custom severity debug 23000
        /// <summary>
        /// Values in this block are 23000 to 23004.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_DEBUG_GENERAL", "Device general error")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_DEBUG_GENERAL = 23000,
        /// <summary>
        /// Mismatched cycles is 23001. The default text carries no cycle counts.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_DEBUG_MISMATCH_CYCLES", "Device mismatch cycles")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_DEBUG_MISMATCH_CYCLES = 23001,

        /*
         *DEBUG SEVERITY */
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_DEBUG_CORRUPTED_EVENT", "Event structure is corrupted – data length is too long")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_DEBUG_CORRUPTED_EVENT = 23002,
        /// <summary>
        /// The member at 23002 above, under the DEBUG SEVERITY note, belongs to the same block.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_DEBUG_PROCESS_START", "Process start running")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_DEBUG_PROCESS_START = 23003,
        /// <summary>
        /// The text "(10sec,1min,10min)" is display text only. Nothing here enforces those
        /// intervals.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DEVICE_DEBUG_MULTIPLE_TIME_RECORD", "Time passed the same round timestamp (10sec,1min,10min) twice")]
        EVENT_CLASSIFICATION_CUSTOM_DEVICE_DEBUG_MULTIPLE_TIME_RECORD = 23004,


        #endregion
        #region fenrobex server events
        /*
         * FENROBEX server info codes 25000-25999
         */
        /*
         * Component info codes 25000-25099
         */
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_CREATED", "Component created")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_CREATED_MESSAGE", "Component {0} was created", "Component created", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_CREATED = 25000,
        /// <summary>
        /// The order of the two attributes on a member does not matter. Here
        /// CompositeMessageAttibute comes first.
        /// </summary>
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_DELETED_MESSAGE", "Component {0} was deleted", "Component deleted", true)]
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_DELETED", "Component deleted")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_DELETED = 25001,
        /// <summary>
        /// The template expects two arguments: the configuration name and its new value.
        /// </summary>
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_CONFIGURATION_CHANGED_MSG", "Configuration '{0}' was changed to : {1}", "Configuration was changed", true)]
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_CONFIGURATION_CHANGED", "Configuration changed")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_CONFIGURATION_CHANGED = 25002,
        /// <summary>
        /// A tag change is 25003. It has no message template, so no tag name appears in the message
        /// text.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_TAG_CHANGED", "Tag changed")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_TAG_CHANGED = 25003,
        /// <summary>
        /// A downloaded file is 25004. It has only a description; a failed download uses 27650.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_FILE_DOWNLOADED", "File downloaded")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_FILE_DOWNLOADED = 25004,
        /// <summary>
        /// A parsed file is 25005. A parse failure of an XML file uses 12000.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_FILE_PARSED", "File parsed")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_FILE_PARSED = 25005,
        /// <summary>
        /// These keys have no "Common_" prefix.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_UPGRADED", "Component was upgraded")]
        [CompositeMessageAttibute("EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_UPGRADED_MESSAGE", "Component {0} was upgradeed", "Component was upgraded", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_UPGRADED = 25006,
        /// <summary>
        /// The message key spells "CHANGEDD", which differs from the description key.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_PARAMETER_CALCULATION_CHANGED", "Component parameter calculation type was changed")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_PARAMETER_CALCULATION_CHANGEDD_MESSAGE", "Component parameter '{0}' calculation type was changed to '{1}'", "Component parameter calculation type was changed", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_PARAMETER_CALCULATION_CHANGED = 25007,
        /// <summary>
        /// The template expects two arguments, the start and end of the deleted range.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_DELETE_DATA", "Deleted data from data base")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_DELETE_DATA_MSG", "Deleted data from data base from {0} to {1}", "Deleted data from data base", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_DELETE_DATA = 25008,
        /// <summary>
        /// The template expects three arguments: what is recalculated, followed by the from and to
        /// bounds.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_RECALCULATE_DATA", "Started recalculation")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_RECALCULATE_DATA_MSG", "Started to recalculate {0} from {1} to {2}", "Started to recalculate data", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_RECALCULATE_DATA = 25009,
        /// <summary>
        /// Both texts of this four-argument attribute are the same, and the template has no
        /// placeholders.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_RESET_FILE_AND_FOLDERS", "Reset files and folders")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_RESET_FILE_AND_FOLDERS_MSG", "Reset files and folders", "Reset files and folders", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_RESET_FILE_AND_FOLDERS = 25010,
        /// <summary>
        /// The message key starts with a doubled "Common_Common_".
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_FINISH_CALCULATE_DATA", "Finished to calculate data")]
        [CompositeMessageAttibute("Common_Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_FINISH_CALCULATE_DATA_MSG", "Finished to calculate data", "Finished to calculate data", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_FINISH_CALCULATE_DATA = 25011,
        /// <summary>
        /// The message key has a doubled prefix. The template expects two arguments, the range
        /// bounds.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_FINISH_CALCULATE_DATA_NO_DATA_EXISTS", "Finished to calculate data - no data exists.")]
        [CompositeMessageAttibute("Common_Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_FINISH_CALCULATE_DATA_NO_DATA_EXISTS_MSG", "Finished to calculate data. no data exists from {0} to {1}", "Finished to calculate data. no data exists.", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_FINISH_CALCULATE_DATA_NO_DATA_EXISTS = 25012,
        /// <summary>
        /// Truncation of binary data (25013) and of summary data (25014) are separate codes, and
        /// neither has a template.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_TRUNCATE_BINARY_DATA", "Truncate binary data")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_TRUNCATE_BINARY_DATA = 25013,
        /// <summary>
        /// Summary data truncation is 25014.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_TRUNCATE_SUMMARY_DATA", "Truncate summary data")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_TRUNCATE_SUMMARY_DATA = 25014,
        /// <summary>
        /// The message key has a doubled prefix. The template expects two arguments, the old and
        /// new serial number.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_SERIAL_NUMBER_CHANGED", "Serial number has changed")]
        [CompositeMessageAttibute("Common_Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_SERIAL_NUMBER_CHANGED_MSG", "Serial number has changed from {0} to {1}", "Serial number has changed", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_SERIAL_NUMBER_CHANGED = 25015,
        /// <summary>
        /// The template and the plain text are the same string. CompositeMessageAttibute is listed
        /// before LocalizedDescription.
        /// </summary>
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_RECALCULATE_DATA_IN_VIRTUAL_MSG", "Recalculate data in virtual component", "Recalculate data in virtual component", true)]
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_RECALCULATE_DATA_IN_VIRTUAL", "Recalculate data in virtual component")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_RECALCULATE_DATA_IN_VIRTUAL = 25016,
        /// <summary>
        /// Update of new data is 25017, the partner of the recalculation code 25016. Both texts are
        /// identical.
        /// </summary>
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_UPDATE_NEW_DATA_IN_VIRTUAL_MSG", "Update new data in virtual component", "Update new data in virtual component", true)]
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_UPDATE_NEW_DATA_IN_VIRTUAL", "Update new data in virtual component")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_UPDATE_NEW_DATA_IN_VIRTUAL = 25017,
        /// <summary>
        /// The template expects five arguments, {0} to {4}. The sizes it reports are in MB.
        /// </summary>
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_AUTO_DELETE_DATA_MSG", "Delete data by {0}: from {1} to {2}, Need To Delete in Mb: {3}, Free space Mb: {4}", "Delete component data due to size limit", true)]
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_AUTO_DELETE_DATA", "Delete component data due to size limit")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_AUTO_DELETE_DATA = 25018,


        /*
         * Server info codes 25200-25299
         */
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SERVER_CREATED", "Server created")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SERVER_CREATED = 25200,
        /// <summary>
        /// Server info codes are 25200 to 25214. Codes 25019 to 25199 are not used.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SERVER_DELETED", "Server deleted")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SERVER_DELETED = 25201,
        /// <summary>
        /// The template expects two arguments, the configuration name and its value.
        /// </summary>
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SERVER_CONFIGURATION_CHANGED_MSG", "Event Configuration '{0}' was changed to : {1}", "Configuration was changed", true)]
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SERVER_CONFIGURATION_CHANGED", "Event Configuration changed")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SERVER_CONFIGURATION_CHANGED = 25202,
        /// <summary>
        /// Two placeholders, both inside quotes, take the configuration name and optional values.
        /// </summary>
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_CUSTOM_CONFIGURATION_UPDATE_MSG", "Configuration '{0}' was changed. Optional Values : '{1}'", "Configuration updated", true)]
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_CUSTOM_CONFIGURATION_UPDATE", "Configuration updated")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_CUSTOM_CONFIGURATION_UPDATE = 25203,
        /// <summary>
        /// Add (25204), update (25205) and remove (25206) of a remote server each take one
        /// placeholder.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_REMOTE_SERVER_CREATED", "Remote server added")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_REMOTE_SERVER_CREATED_MSG", "Remote server was added: {0}", "Remote server was added", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_REMOTE_SERVER_CREATED = 25204,
        /// <summary>
        /// Update is 25205. Its template fills the server into {0}.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_REMOTE_SERVER_UPDATE", "Remote server updated")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_REMOTE_SERVER_UPDATE_MSG", "Remote server was updated: {0}", "Remote server was updated", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_REMOTE_SERVER_UPDATE = 25205,
        /// <summary>
        /// Remove is 25206, which ends the remote-server trio.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_REMOTE_SERVER_DELETE", "Remote server removed")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_REMOTE_SERVER_DELETE_MSG", "Remote server was removed: {0}", "Remote server was removed", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_REMOTE_SERVER_DELETE = 25206,
        /// <summary>
        /// The template expects only the configuration name. It is used when the new value is
        /// empty.
        /// </summary>
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SERVER_CONFIGURATION_CHANGED_NO_CONFIG_VALUE_MSG", "Configuration {0} was changed to no value", "Configuration was changed", true)]
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SERVER_CONFIGURATION_CHANGED_NO_CONFIG_VALUE", "Event Configuration changed to no value")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SERVER_CONFIGURATION_CHANGED_NO_CONFIG_VALUE = 25207,
        /// <summary>
        /// The user is filled into {0}. Compare 25209, which closes a session and has no template.
        /// </summary>
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_OPEN_SESSION_MSG", "Session opened by user {0}", "Session opened by user", true)]
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_OPEN_SESSION", "Session opened by user")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_OPEN_SESSION = 25208,
        /// <summary>
        /// Unlike opening a session, closing a session has no message template.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_CLOSE_SESSION", "Session closed by user")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_CLOSE_SESSION = 25209,
        /// <summary>
        /// The template expects two arguments: the user whose session closed, then the admin user.
        /// </summary>
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SESSION_CLOSED_BY_ADMIN_MSG", "Session of user {0} was closed by admin user {1}", "Session was closed by admin", true)]
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SESSION_CLOSED_BY_ADMIN", "Session was closed by admin")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SESSION_CLOSED_BY_ADMIN = 25210,
        /// <summary>
        /// The key omits "INFO" while the member name contains it.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_NEW_EVENT_CREATED", "New event definition created")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_NEW_EVENT_CREATED = 25211,
        /// <summary>
        /// Deletion of an event definition is 25212. It has no message template.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_EVENT_DELETED", "Event definition deleted")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_EVENT_DELETED = 25212,
        /// <summary>
        /// An edit of an event definition is 25213. A load from file uses 25214 or 25630.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_EVENT_EDITED", "Event definition edited")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_EVENT_EDITED = 25213,
        /// <summary>
        /// This key has no "Common_" prefix.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_EVENT_FROM_FILE", "Event definition added/edited from file")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_EVENT_FROM_FILE = 25214,
        /*
         * Server user-group management 25300-25399 
         */

        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FENROBEX_REFRESH_USERS_COMPONENTS_PERMISSION", "Refresh users permissions")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FENROBEX_REFRESH_USERS_COMPONENTS_PERMISSION = 25301,

        /// <summary>
        /// The user and group codes start at 25301. Value 25300 has no member.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_ADDED", "User added")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_ADDED_MSG", "User '{0}' was added to the server", "User added", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_ADDED = 25302,

        /// <summary>
        /// Group codes mirror the user codes: add 25303, edit 25305 and delete 25307, each with one
        /// quoted placeholder.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_GROUP_ADDED", "Group added")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_GROUP_ADDED_MSG", "Group '{0}' was added to the server", "Group added", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_GROUP_ADDED = 25303,

        /// <summary>
        /// A user edit is 25304. Its template quotes the user name.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_EDITED", "User edited")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_EDITED_MSG", "User '{0}' was edited", "User edited", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_EDITED = 25304,

        /// <summary>
        /// A group edit is 25305.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_GROUP_EDITED", "Group edited")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_GROUP_EDITED_MSG", "Group '{0}' was edited", "Group edited", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_GROUP_EDITED = 25305,

        /// <summary>
        /// A user deletion is 25306.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_DELETED", "User deleted")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_DELETED_MSG", "User '{0}' was deleted", "User deleted", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_DELETED = 25306,

        /// <summary>
        /// A group deletion is 25307, the last of the paired user and group codes.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_GROUP_DELETED", "Group deleted")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_GROUP_DELETED_MSG", "Group '{0}' was deleted", "Group deleted", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_GROUP_DELETED = 25307,

        /// <summary>
        /// A password change is 25308. The template names only the user.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_PASSWORD_CHANGED", "User password has changed")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_PASSWORD_CHANGED_MSG", "Password of user {0} was changed", "User password has changed", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_PASSWORD_CHANGED = 25308,

        /// <summary>
        /// The template shows only the user, not the new name.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_USERNAME_CHANGED", "User user-name has changed")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_USERNAME_CHANGED_MSG", "Uaser-Name of user {0} was changed", "User user-name has changed", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_USERNAME_CHANGED = 25309,

        /// <summary>
        /// The template expects two arguments, the user and the new groups.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_GROUPS_CHANGED", "User groups has changed")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_GROUPS_CHANGED_MSG", "Groups of user {0} was changed. New groups : {1}", "User groups has changed", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_GROUPS_CHANGED = 25310,

        /// <summary>
        /// The template expects two arguments, the user and the new email.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_EMAIL_CHANGED", "User email has changed")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_EMAIL_CHANGED_MSG", "Email of user {0} was changed to : {1}", "User email has changed", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_EMAIL_CHANGED = 25311,

        /// <summary>
        /// The template expects two arguments, the user and the new permissions.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_PERMISSIONS_CHANGED", "User permissions has changed")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_PERMISSIONS_CHANGED_MSG", "Permissions of user {0} was changed to : {1}", "User permissions has changed", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_PERMISSIONS_CHANGED = 25312,

        /// <summary>
        /// The template expects two arguments, the user and the new priority.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_PRIORITY_CHANGED", "User priority has changed")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_PRIORITY_CHANGED_MSG", "Priority of user {0} was changed to : {1}", "User priority has changed", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_USER_PRIORITY_CHANGED = 25313,

        /*
         * Task Multi-Usage Component 25400-25499.
         */
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TASK_CREATING", "Task created")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TASK_CREATING_MESSAGE", "Task {0} was created", "Task created", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TASK_CREATING = 25400,
        /// <summary>
        /// The task codes used are 25400 to 25402.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TASK_DELETE", "Task deleted")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TASK_DELETE_MESSAGE", "Task {0} was deleted", "Task deleted", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TASK_DELETE = 25401,
        /// <summary>
        /// This code has no message template.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TASK_NOT_EXISTS", "Task not exists")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TASK_NOT_EXISTS = 25402,
        /// <summary>
        /// The file-process codes 25501, 25504, 25506, 25507 and 25508 leave gaps, and each value
        /// is fixed by hand.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_START", "Start to process file")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_START_MESSAGE", "Start to process file: {0}", "Start to process file", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_START = 25501,
        /// <summary>
        /// The template expects one argument, the file name.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_FINISHED_PROCESSING_FILE", "Finished process file")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_FINISHED_PROCESSING_FILE_MESSAGE", "Finished process file: {0}", "Finished process file", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_FINISHED_PROCESSING_FILE = 25504,
        /// <summary>
        /// The display text ends with a space.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_NAME", "File name ")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_NAME_MESSAGE", "File name: {0}", "File name", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_NAME = 25506,
        /// <summary>
        /// The pushed file is filled into {0}. This key ends in _MSG, while its neighbours end in
        /// _MESSAGE.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PUSHED", "File was pushed to component")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PUSHED_MSG", "File {0} was pushed to component", "File was pushed to component", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PUSHED = 25507,
        /// <summary>
        /// The key has a space after "Common_", and that space is part of the key.
        /// </summary>
        [LocalizedDescription("Common_ EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_FINISHED_PUSH_FILE", "Finished tranfering the file")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_FINISHED_PUSH_FILE_MESSAGE", "Finished transfering the file: {0}", "Finished transfering the file", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_FINISHED_PUSH_FILE = 25508,

        /// <summary>
        /// The tag codes are 25600 to 25602.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TAGS_REMOVE", "Tags removed")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TAGS_REMOVE = 25600,
        /// <summary>
        /// The key says TAG_REMOVE, but the member and the text describe adding a tag. Lookups use
        /// the key as written.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TAG_REMOVE", "New tag was added to server")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TAG_REMOVE_MSG", "New tag was added to server : {0}", "New tag was added to server", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TAG_ADDED = 25601,
        /// <summary>
        /// The template expects one argument, the tag.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TAG_REMOVED", "Tag was removed from server")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TAG_REMOVED_MSG", "Tag was removed from server : {0}", "Tag was removed from server", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_TAG_REMOVED = 25602,

        /// <summary>
        /// These keys keep the lowercase "successfully" and the spelling "INSTALED", while the
        /// member names are uppercase.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_INSTALED_successfully", "Add on installed successfully")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_INSTALED_successfully_MSG", "Add on {0} installed successfully", "Add on installed successfully", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_INSTALED_SUCCESSFULLY = 25610,
        /// <summary>
        /// Uninstall is 25611, the partner of install 25610. Its keys keep the same spellings.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_UNINSTALED_successfully", "Add on uninstalled successfully")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_UNINSTALED_successfully_MSG", "Add on {0} uninstalled successfully", "Add on uninstalled successfully", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_UNINSTALED_SUCCESSFULLY = 25611,

        /// <summary>
        /// The template expects one argument, the number of hours until the next run.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_FINISHED_SUCCESSFULLY_WITH_NEXT_RUN", "Daylight saving task finished successfully")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_FINISHED_SUCCESSFULLY_WITH_NEXT_RUN_MSG", "Daylight saving task finished successfully, next run in: {0} hours", "Daylight saving task finished successfully", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_FINISHED_SUCCESSFULLY_WITH_NEXT_RUN = 25612,
        /// <summary>
        /// The template expects one argument, the event.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_NEW_EVENT", "New event was loaded from file")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_NEW_EVENT_MSG", "Event {0} was loaded from file", "New event was loaded from file", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_NEW_EVENT = 25630,
        /// <summary>
        /// The info code 25631 is paired with the error code 25632. Each takes one placeholder.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_EVENT_SOURCE", "Event source detection info")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_EVENT_SOURCE_MSG", "Event source detection info : {0}", "Event source detection info", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_EVENT_SOURCE = 25631,
        /// <summary>
        /// The message attribute reuses the description key. The same key therefore supplies both
        /// the display name and the template.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_EVENT_SOURCE", "Event source detection error")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_EVENT_SOURCE", "Event source detection error : {0}", "Event source detection error", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_EVENT_SOURCE = 25632,
        /// <summary>
        /// The message key spells "CHANGEDT_MSG".
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_SERVER_LICENSE_CHANGED", "Server license has changed")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_SERVER_LICENSE_CHANGEDT_MSG", "Server license has changed to {0}", "Server license has changed", true)]
        EVENT_CLASSIFICATION_SERVER_LICENSE_CHANGED = 25640,
        /// <summary>
        /// These license codes have no message template.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_SERVER_LICENSE_DEACTIVATED", "License has deactivated")]
        EVENT_CLASSIFICATION_SERVER_LICENSE_DEACTIVATED = 25641,
        /// <summary>
        /// Deactivation found during an automatic check is 25642, separate from the plain
        /// deactivation at 25641.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_SERVER_LICENSE_DEACTIVATED_IN_AUTO_CHECK", "License has deactivated while checking status with license service")]
        EVENT_CLASSIFICATION_SERVER_LICENSE_DEACTIVATED_IN_AUTO_CHECK = 25642,
        /// <summary>
        /// The code is 25650. Values 25651 and 25652 have no member.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_SERVER_CUSTOM_SYSTEM_EVENT", "Custom system event")]
        EVENT_CLASSIFICATION_SERVER_CUSTOM_SYSTEM_EVENT = 25650,
        /// <summary>
        /// The message key spells "UPDATEDE_MSG".
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_BILLING_ADDED_UPDATED", "Billing was updated/added to server")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_BILLING_ADDED_UPDATEDE_MSG", "Billing was updated/added to server : {0}", "Billing was added to server", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_BILLING_ADDED_UPDATED = 25653,
        /// <summary>
        /// The description key repeats "REMOVED_REMOVED".
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_BILLING_REMOVED_REMOVED", "Billing was removed from server")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_BILLING_REMOVED_MSG", "Billing was removed from server : {0}", "Billing was removed from server", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_BILLING_REMOVED = 25654,
        /// <summary>
        /// The value is 26000 even though the member sits among the 25xxx server codes. The
        /// template expects four arguments.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_PQ_FAILURE", "Power Quality compliance failure")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_PQ_FAILURE_MSG", "Compliance {0} was failed to run from {1} to {2}. Fail type : {3}", "Compliance was failed", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_PQ_FAILURE = 26000,
        /// <summary>
        /// The template expects three arguments: the compliance, followed by the range bounds.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_PQ_CALCULATION_TO_LONG_DUE_TO_LONG_BINARY_INVESTIGATION", "Power Quality compliance calculation takes too long time")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_PQ_CALCULATION_TO_LONG_DUE_TO_LONG_BINARY_INVESTIGATION_MSG", "Compliance {0} was taking too long time for calculation from {1} to {2}. (Can be caused due to wrong configurations or wrong compliance limits)", "Compliance calculation takes too long time", true)]
        EVENT_CLASSIFICATION_PQ_CALCULATION_TO_LONG_DUE_TO_LONG_BINARY_INVESTIGATION = 26001,
        /// <summary>
        /// The value is 20611, inside the 20000 numeric band, although the member is listed with
        /// the server events. The template expects three arguments: event, threshold and channel.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_EVENT_COUNT_ABOVE_THREASHOLD", "Number of events exceeded the maximum")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_EVENT_COUNT_ABOVE_THREASHOLD_MSG", "Event {0} exceeded the maximum threashold {1} on channel {2}", "Number of events exceeded the maximum", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_EVENT_COUNT_ABOVE_THREASHOLD = 20611,
        /// <summary>
        /// The template expects one argument.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_HOLES_IN_DATA_DUE_TO_FREQUENCY_PROBLEM", "Event detection stopped due to problem in frequency")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_HOLES_IN_DATA_DUE_TO_FREQUENCY_PROBLEM_MSG", "Event detection of {0} stopped due to problem in frequency", "Event detection stopped due to problem in frequency", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_HOLES_IN_DATA_DUE_TO_FREQUENCY_PROBLEM = 20612,
        /// <summary>
        /// These members keep the "Common_" prefix in the member name itself. The template expects
        /// two arguments.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_DATA_ORDER_ERROR", "Error in data order while searching events")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_DATA_ORDER_ERROR_MSG", "Event detection of {0} stopped due to problem in data order. Req: {1}", "Event detection stopped due to problem in data order", true)]
        Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_DATA_ORDER_ERROR = 20613,
        /// <summary>
        /// The template expects two arguments, the expected and the real duration.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_TIME_DRIFTR", "Time drift warning")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_TIME_DRIFTR_MSG", "Expected duration {0}, real duraion {1}", "Time drift warning", true)]
        Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_TIME_DRIFTR = 20614,
        /// <summary>
        /// The template expects four arguments: the parameter, the start, the end and the request.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_DIFFERENT_QUANTITES_DIFFERENT_AMOUNT_OF_VALUES", "Event Detection: Data not exists for some parameters in time range, recalculate may solve this")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_DIFFERENT_QUANTITES_DIFFERENT_AMOUNT_OF_VALUES_MSG", "Parameter: {0}, Start Time {1} End Time {2}, Req: {3}", "Data not exists for some parameters in time range, recalculate may solve this", true)]
        Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_DIFFERENT_QUANTITES_DIFFERENT_AMOUNT_OF_VALUES = 20615,
        /// <summary>
        /// Codes 20616 to 20619 carry only a description.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_START_FETCHING_DATA", "Started file fetching from remote folder")]
        Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_START_FETCHING_DATA = 20616,
        /// <summary>
        /// End of fetching is 20617, the partner of start 20616.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_END_FETCHING_DATA", "Finished file fetching from remote folder")]
        Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_END_FETCHING_DATA = 20617,
        /// <summary>
        /// Start (20618) and end (20619) bracket file processing and component creation.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_START_PROCESSING_DATA", "Started file processing and component creation")]
        Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_START_PROCESSING_DATA = 20618,
        /// <summary>
        /// End of processing is 20619, the last of the four description-only codes.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_END_PROCESSING_DATA", "Finished file processing and component creation")]
        Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_END_PROCESSING_DATA = 20619,
        /// <summary>
        /// Uses its own message key with the default template "{0} \n{1}  {2}". Value 20620 has no
        /// member.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_WARNNING_DO_TRIGGERED", "Digital out was triggered from task")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_WARNNING_DO_TRIGGERED_MSG", "{0} \n{1}  {2}", "Digital out was triggered from task", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_WARNNING_DO_TRIGGERED = 20621,
        /// <summary>
        /// The value 27000 opens the connection block that the comment below describes.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_CONNECT_DEVICE", "Fail to connect the device")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_CONNECT_DEVICE_MSG", "Fail to connect the device: {0}", "Fail to connect the device", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_CONNECT_DEVICE = 27000,
        /*
         * 27000 - 27099 Connection
         */
        [LocalizedDescription("EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_COMPONENT_FAIL_TO_UPGRADED", "Fail to upgrade component")]
        [CompositeMessageAttibute("EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_COMPONENT_FAIL_TO_UPGRADED_MESSAGE", "Fail to upgrade component: {0}. Error: {1}.", "Fail to upgrade component", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_COMPONENT_FAIL_TO_UPGRADED = 27001,
        /// <summary>
        /// The misspelled "SVAE" is used in the keys and in the member name alike.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_COMPONENT_FAIL_TO_SVAE_TO_LOG_DIRECTORY", "Fail save to log directory")]
        [CompositeMessageAttibute("EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_COMPONENT_FAIL_TO_SVAE_TO_LOG_DIRECTORY_MESSAGE", "Fail save to log directory: {0}.", "Fail save to log directory", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_COMPONENT_FAIL_TO_SVAE_TO_LOG_DIRECTORY = 27002,
        /// <summary>
        /// These keys have no "Common_" prefix.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_COMPONENT_INVALID_USERNAME_OR_PASSWORD", "Invalid username or password")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_COMPONENT_INVALID_USERNAME_OR_PASSWORD = 27003,
        /// <summary>
        /// A wrong path is 27004. Its key also lacks Common_.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_PATH_NOT_FOUND", "Wrong path to folder")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_PATH_NOT_FOUND = 27004,
        /// <summary>
        /// This key returns to the Common_ prefix after the two unprefixed keys above.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_NOT_ENOUGH_PERMISSIONS", "No writing permissions, check username/password")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_NOT_ENOUGH_PERMISSIONS = 27005,
        /// <summary>
        /// A daylight-saving failure is 27006. The matching success code is 25612, whose template
        /// reports hours until the next run.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_CANT_CALCULATE_DAYLIGHT", "Can't calculate the correct daylight saving time")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_CANT_CALCULATE_DAYLIGHT = 27006,
        /// <summary>
        /// Codes 27006 and 27007 have no message template.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_COMPONENT_NOT_IN_WHITE_LIST", "Component not in white list")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_COMPONENT_NOT_IN_WHITE_LIST = 27007,
        /// <summary>
        /// The template expects one argument, the component.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_MOVE_COMPONENT_TO_BLACK_LIST", "Component was insert in to black list")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_MOVE_COMPONENT_TO_BLACK_LIST_MSG", "Component {0} was insert in to black list", "Component was insert in to black list", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_MOVE_COMPONENT_TO_BLACK_LIST = 27008,
        /// <summary>
        /// This member has only a message template and no LocalizedDescription.
        /// </summary>
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_REMOTE_COMPONENT_DOES_NOT_EXIST", "Remote component {0} doesn't exist", "Remote component doesn't exist", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_REMOTE_COMPONENT_DOES_NOT_EXIST = 27009,
        /*
         * 27100 - 27199 General
         */
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_DELETE_COMPONENT", "Fail to delete component")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_DELETE_COMPONENT = 27100,
        /// <summary>
        /// The template expects two arguments, the component and the error.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_LOAD_COMPONENT", "Fail to load component")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_LOAD_COMPONENT_MSG", "Fail to load component: {0}. Error: {1}", "Fail to load component", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_LOAD_COMPONENT = 27101,
        /// <summary>
        /// The template expects one argument, the remote server.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_OPEN_REMOTE_SERVER_SESSION", "Fail to open sesion with server")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_OPEN_REMOTE_SERVER_SESSION_MSG", "Fail to open session in remote server : {0}", "Fail to open sesion with server", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_OPEN_REMOTE_SERVER_SESSION = 27102,
        /// <summary>
        /// The template expects one argument, the certificate problem.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_CERTIFICATE_ERROR", "There was a problem with the SSL certificate")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_CERTIFICATE_ERROR_MSG", "There was a problem with the SSL certificate : {0}", "There was a problem with the SSL certificate", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_CERTIFICATE_ERROR = 27103,
        /// <summary>
        /// The template expects two arguments, the user and the reason.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_OPEN_SESSION", "Fail to open session")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_OPEN_SESSION_MSG", "Fail to open session for user {0} : {1}", "Fail to open session", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_OPEN_SESSION = 27104,
        /// <summary>
        /// The template expects two arguments, the compliance and the error.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_READ_COMPLIANCE", "Fail to read compliance")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_READ_COMPLIANCE_MSG", "Fail to read compliance {0}. Error : {1}", "Fail to read compliance", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_READ_COMPLIANCE = 27105,
        /// <summary>
        /// The value 27106 is in the error block, although the key and the member name say INFO.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_REMOTE_SERVER_CREATED_ERROR", "Fail to add remote server")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_REMOTE_SERVER_CREATED_ERROR_MSG", "Remote server '{0}' was failed to added: {1}", "Fail to add remote server", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_REMOTE_SERVER_CREATED_ERROR = 27106,
        /*
         * 27200 - 27299 Data
         */
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_DATA_FAIL_TO_HANDLE_RECORD", "Fail to handle record")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_DATA_FAIL_TO_HANDLE_RECORD_MSG", "Fail to handle record: {0}", "Fail to handle record", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_DATA_FAIL_TO_HANDLE_RECORD = 27200,
        /*
         * 27250 - 27299 file process
         */
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_TO_DELETE_FILE", "Fail to delete file")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_TO_DELETE_FILE = 27250,
        /// <summary>
        /// The file-process error codes run from 27250 to 27259.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_TO_COPY_FILE", "Fail to copy file")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_TO_COPY_FILE = 27251,
        /// <summary>
        /// The template expects one argument, the file.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_TO_PROCESS_FILE", "Fail process files")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_TO_PROCESS_FILE_MSG", "File {0} was failed to process.", "File was failed to process", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_TO_PROCESS_FILE = 27252,
        /// <summary>
        /// The template expects two arguments, the file and the record.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_TO_PROCESS_RECORD", "Fail process record")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_TO_PROCESS_RECORD_MSG", "File {0} was failed to process record : {1}", "File was failed to process record", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_TO_PROCESS_RECORD = 27253,
        /// <summary>
        /// This code has no message template.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_DURATION_DEVIATION_IS_TOO_LONG", "Fail to process file, duarion deviation is too long")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_DURATION_DEVIATION_IS_TOO_LONG = 27254,
        /// <summary>
        /// The template expects one argument, the file.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FILE_ALREDY_EXISTS", "Fail to process - file alredy exists")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FILE_ALREDY_EXISTS_MSG", "Fail to process - file {0} alredy exists", "Fail to process - file alredy exists", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FILE_ALREDY_EXISTS = 27255,
        /// <summary>
        /// The value 27256 falls among the errors although the name says INFO.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_PROCESS_FILE_PARTLY", "File processed partly")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_PROCESS_FILE_PARTLY_MESSAGE", "File processed partly: {0}", "File processed partly", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_FILE_PROCESS_PROCESS_FILE_PARTLY = 27256,

        #region ERROR 27256

        /// <summary>
        /// The message key places FTP after ERROR, while the description key places it before.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_FTP_ERROR_FAIL_TO_PARSE_FILE_OR_FOLDER_NAME", "FTP:Fail to parse file or folder name")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FTP_FAIL_TO_PARSE_FILE_OR_FOLDER_NAME_MESSAGE", "FTP:Fail to parse file or folder name: {0}", "FTP:Fail to parse file or folder name", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_PARSE_FILE_OR_FOLDER_NAME = 27257,

        /// <summary>
        /// The template expects one argument, the index.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_INVALID_FILE_OR_FOLDER_NAME_INDEX", "There is the  file or folder name with the same index")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_INVALID_FILE_OR_FOLDER_NAME_INDEX_MESSAGE", "There is the  file or folder name with the same index: {0}", "There is the  file or folder name with the same index", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_INVALID_FILE_OR_FOLDER_NAME_INDEX = 27258,

        #endregion 
        /// <summary>
        /// This message key is shorter than the description key.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_TO_TRANSFER_FILE", "Fail to transfer files")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_MSG", "Failed to tranfer the file {0} .", "Failed to transfer file", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FILE_PROCESS_FAIL_TO_TRANSFER_FILE = 27259,

        /*
         * 27300 - 27399 task error codes
         */
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_TASK_FAIL_TO_CHANGE_TYPE", "Fail to change task type")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_TASK_FAIL_TO_CHANGE_TYPE = 27300,
        /// <summary>
        /// The value 27301 follows 27300. Only codes 27300 to 27304 exist in this block.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_TASK_FAIL_TO_CHANGE_TRIGGER", "Fail to change tas trigger")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_TASK_FAIL_TO_CHANGE_TRIGGER = 27301,
        /// <summary>
        /// These two templates use the single-text form of the attribute, with no plain-text
        /// fallback. The template expects two arguments, the task and the error.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_TASK_FAIL_TO_CREATE", "Fail to create task")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_TASK_FAIL_TO_CREATE_MSG", "Task {0} was failed to craete : {1}")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_TASK_FAIL_TO_CREATE = 27302,
        /// <summary>
        /// This code has no message template.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_SEND_NOTIFICATION", "Fail to send notification")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_SEND_NOTIFICATION = 27303,
        /// <summary>
        /// The member name says GENERAL_ERROR_IN_TASK, while the keys say FAIL_In_TASK. The
        /// template expects two arguments.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_In_TASK", "General failure in task")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_In_TASK_MSG", "In task {0}. Error : {1}")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_GENERAL_ERROR_IN_TASK = 27304,
        /// <summary>
        /// The value is 27401. Values 27305 to 27400 have no member.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_GATEWAY_REPORT_PRMS_FAIL_STATUS", "Fail to read parameters in gateway")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_GATEWAY_REPORT_PRMS_FAIL_STATUS = 27401,

        /*
         * 27500-27599 add on  error codes
         */
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_ADDON_FAIL_TO_LOAD_FROM_DISK", "Fail to load add on")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_ADDON_FAIL_TO_LOAD_FROM_DISK_MSG", "Add on: {0} was failed to load. error details: {1}", "Fail to load add on", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_ADDON_FAIL_TO_LOAD_FROM_DISK = 27500,
        /// <summary>
        /// The message key ends "NOT_EXISTK_MSG".
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_ADDON_FOLDER_NOT_EXIST", "Fail to find add on folder")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_ADDON_FOLDER_NOT_EXISTK_MSG", "Fail to find add on folder: {0}", "Fail to find add on folder", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_ADDON_FOLDER_NOT_EXIST = 27501,
        /// <summary>
        /// Codes 27502 and 27503 have no message template.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_ADDON_FAILED_TO_START_GATEWAY", "Fail to start gateway")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_ADDON_FAILED_TO_START_GATEWAY = 27502,
        /// <summary>
        /// A task start failure is 27503. The gateway counterpart is 27502, and neither has a
        /// template.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_ADDON_FAILED_TO_START_TASK", "Fail to start task")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_ADDON_FAILED_TO_START_TASK = 27503,

        /// <summary>
        /// The keys say INFO while the members say ERROR. The template expects two arguments.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_FAIL_TO_INSTALED", "Fail to install add on")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_FAIL_TO_INSTALED_MSG", "Add on: {0} was failed to install. error details: {1}", "Fail to install add on", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_ADD_ON_FAIL_TO_INSTALED = 27504,
        /// <summary>
        /// The template expects two arguments, the add-on and the error details.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_FAIL_TO_UNINSTALED", "Fail to uninstall add on")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_ADD_ON_FAIL_TO_UNINSTALED_MSG", "Add on: {0} was failed to uninstall. error details: {1}", "Fail to uninstall add on", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_ADD_ON_FAIL_TO_UNINSTALED = 27505,
        /// <summary>
        /// The template expects three arguments: from, to and the exception.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_HISTORICAL_DATA_FAIL_TO_INSERT_DATA_TO_DB", "File insert historical data to d.b.")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_HISTORICAL_DATA_FAIL_TO_INSERT_DATA_TO_DB_MESSAGE", "File insert historical data to d.b. from {0} to {1}. ex : {2}", "File insert historical data to d.b.", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_HISTORICAL_DATA_FAIL_TO_INSERT_DATA_TO_DB = 27600,
        /// <summary>
        /// The key ends with an extra "B" that the member name lacks.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_CALCULATEB", "File to calculate")]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_TO_CALCULATE = 27601,

        /// <summary>
        /// The template expects one argument, the request. Its plain text is "XML Request".
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DATA_FETCHER_REQUEST", "Request Data")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_DATA_FETCHER_REQUEST_MSG", "Request: {0}.", "XML Request", true)]
        EVENT_CLASSIFICATION_CUSTOM_DATA_FETCHER_REQUEST = 27602,

        /// <summary>
        /// The template expects one argument, the response.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_DATA_FETCHER_RESPONSE", "Response Data")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_DATA_FETCHER_RESPONSE_MSG", "Response: {0}.", "XML Response", true)]
        EVENT_CLASSIFICATION_CUSTOM_DATA_FETCHER_RESPONSE = 27603,

        /* 
         * MISC
         */
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_DOWNLOAD_FILE", "Fail to download file")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_DOWNLOAD_FILE_MSG", "Fail to download file {0}. \nError : '{1}'.", "Fail to download file", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_DOWNLOAD_FILE = 27650,

        /// <summary>
        /// The template expects one argument, the error.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_SEND_EMAIL", "Fail to send email")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_SEND_EMAIL_MSG", "Fail to send email. \nError : '{0}'.", "Fail to send email", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_SEND_EMAIL = 27700,
        /// <summary>
        /// The template expects one argument, the error.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_SEND_SMS", "Fail to send SMS")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_SEND_SMS_MSG", "Fail to send SMS. \nError : '{0}'.", "Fail to send SMS", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_ERROR_FAIL_SEND_SMS = 27701,
        #endregion
        #region 30000-30099
        /// <summary>
        /// Power-quality event codes start at 30000. Value 30011 has no member.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DIP", "Dip")]
        EVENT_CLASSIFICATION_DIP = 30000,

        /// <summary>
        /// Swell is 30001. The implicit names Swell and Swells near the end are 42218 and 42273, so
        /// matching on the name text would pick a different code.
        /// </summary>
        [LocalizedDescription("Common_EventClass_SWELL", "Swell")]
        EVENT_CLASSIFICATION_SWELL = 30001,

        /// <summary>
        /// Interruption is 30002. The implicit name Interruption near the end has the different
        /// value 42180.
        /// </summary>
        [LocalizedDescription("Common_EventClass_INTERRUPTION", "Interruption")]
        EVENT_CLASSIFICATION_INTERRUPTION = 30002,

        /// <summary>
        /// The member name says TRANSIENT_WAVEFORM, while the key and the text say "Transient".
        /// </summary>
        [LocalizedDescription("Common_EventClass_TRANSIENT", "Transient")]
        EVENT_CLASSIFICATION_TRANSIENT_WAVEFORM = 30003,

        /// <summary>
        /// Each code from 30004 onward keeps its fixed value, and the numbers are independent of
        /// the order in which members are listed.
        /// </summary>
        [LocalizedDescription("Common_EventClass_FREQUENCY", "Frequency")]
        EVENT_CLASSIFICATION_FREQUENCY = 30004,

        /// <summary>
        /// The key and the text use "Flickering".
        /// </summary>
        [LocalizedDescription("Common_EventClass_FLICKERING", "Flickering")]
        EVENT_CLASSIFICATION_FLICKERING = 30005,

        /// <summary>
        /// The key and the text use "Harmonics".
        /// </summary>
        [LocalizedDescription("Common_EventClass_HARMONICS", "Harmonics")]
        EVENT_CLASSIFICATION_HARMONICS = 30006,

        /// <summary>
        /// The display text is plural.
        /// </summary>
        [LocalizedDescription("Common_EventClass_VARIATION", "Variations")]
        EVENT_CLASSIFICATION_VARIATION = 30007,

        /// <summary>
        /// The key and the text use "Unbalance".
        /// </summary>
        [LocalizedDescription("Common_EventClass_UNBALANCE", "Unbalance")]
        EVENT_CLASSIFICATION_UNBALANCE = 30008,

        /// <summary>
        /// The key uses "INTER_HARM", and the display text is "Interharmonics".
        /// </summary>
        [LocalizedDescription("Common_EventClass_INTER_HARM", "Interharmonics")]
        EVENT_CLASSIFICATION_INTER_HARM = 30009,

        /// <summary>
        /// The key and the text use "Main signaling".
        /// </summary>
        [LocalizedDescription("Common_EventClass_MAIN_SIGNALING", "Main signaling")]
        EVENT_CLASSIFICATION_MAIN_SIGNALING = 30010,

        /// <summary>
        /// The value is 30012 because 30011 is unused.
        /// </summary>
        [LocalizedDescription("Common_EventClass_INRUSH_CURRENT", "Inrush current")]
        EVENT_CLASSIFICATION_INRUSH_CURRENT = 30012,

        #region RAPID VOLTAGE
        /// <summary>
        /// Codes 30013 and 30014 are the Umax and Uss variants. The general rapid-voltage code is
        /// 30028.
        /// </summary>
        [LocalizedDescription("Common_EventClass_RAPID_VOLTAGE_CHANGES_UMAX", "Rapid voltage changes Umax")]
        EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES_UMAX = 30013,
        /// <summary>
        /// The Uss variant is 30014.
        /// </summary>
        [LocalizedDescription("Common_EventClass_RAPID_VOLTAGE_CHANGES_USS", "Rapid voltage changes Uss")]
        EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES_USS = 30014,
        #endregion        

        /// <summary>
        /// The negative waveform transient is displayed as "Notch".
        /// </summary>
        [LocalizedDescription("Common_EventClass_NOTCH", "Notch")]
        EVENT_CLASSIFICATION_TRANSIENT_WAVEFORM_NEGATIVE = 30015,

        /// <summary>
        /// The positive waveform transient is 30016.
        /// </summary>
        [LocalizedDescription("Common_EventClass_POSITIVE_TRANSIENT", "Positive transient")]
        EVENT_CLASSIFICATION_TRANSIENT_WAVEFORM_POSITIVE = 30016,

        /// <summary>
        /// The key and the member both spell "DROPDOW". Device code 128 has a similar name but a
        /// separate value.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_START_VOLTAGE_DROPDOW", "Voltage drop-down")]
        EVENT_CLASSIFICATION_START_VOLTAGE_DROPDOW = 30017,

        /// <summary>
        /// Values 30018 and 30019 have no member.
        /// </summary>
        [LocalizedDescription("Common_EventClass_SHORT_CURRENT_HARMONIC_DISTORTION", "Short current harmonic distortion")]
        EVENT_CLASSIFICATION_SHORT_CURRENT_HARMONIC_DISTORTION = 30020,

        /// <summary>
        /// The short-current THD code is 30021.
        /// </summary>
        [LocalizedDescription("Common_EventClass_SHORT_CURRENT_THD", "Short current THD")]
        EVENT_CLASSIFICATION_SHORT_CURRENT_THD = 30021,

        /// <summary>
        /// The short-current TDD code is 30022.
        /// </summary>
        [LocalizedDescription("Common_EventClass_SHORT_CURRENT_TDD", "Short current TDD")]
        EVENT_CLASSIFICATION_SHORT_CURRENT_TDD = 30022,

        /// <summary>
        /// The long-current codes are 30023 to 30025.
        /// </summary>
        [LocalizedDescription("Common_EventClass_LONG_CURRENT_HARMONIC_DISTORTION", "Long current harmonic distortion")]
        EVENT_CLASSIFICATION_LONG_CURRENT_HARMONIC_DISTORTION = 30023,

        /// <summary>
        /// The long-current THD code is 30024.
        /// </summary>
        [LocalizedDescription("Common_EventClass_LONG_CURRENT_THD", "Long current THD")]
        EVENT_CLASSIFICATION_LONG_CURRENT_THD = 30024,

        /// <summary>
        /// The long-current TDD code is 30025.
        /// </summary>
        [LocalizedDescription("Common_EventClass_LONG_CURRENT_TDD", "Long current TDD")]
        EVENT_CLASSIFICATION_LONG_CURRENT_TDD = 30025,

        /// <summary>
        /// Short and long interruptions have their own codes, separate from the general 30002.
        /// </summary>
        [LocalizedDescription("Common_EventClass_SHORT_INTERRUPTION", "Short interruption")]
        EVENT_CLASSIFICATION_SHORT_INTERRUPTION = 30026,

        /// <summary>
        /// The long-interruption code is 30027.
        /// </summary>
        [LocalizedDescription("Common_EventClass_LONG_INTERRUPTION", "Long interruption")]
        EVENT_CLASSIFICATION_LONG_INTERRUPTION = 30027,

        /// <summary>
        /// This is the general rapid-voltage code, separate from the Umax and Uss codes 30013 and
        /// 30014.
        /// </summary>
        [LocalizedDescription("Common_EventClass_RAPID_VOLTAGE_CHANGES", "Rapid voltage changes")]
        EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES = 30028,

        /// <summary>
        /// The fault-location code is 30029.
        /// </summary>
        [LocalizedDescription("Common_EventClass_FAULT_LOCATION", "Fault location")]
        EVENT_CLASSIFICATION_FAULT_LOCATION = 30029,

        /// <summary>
        /// The oscillation code is 30030.
        /// </summary>
        [LocalizedDescription("Common_EventClass_OSCILLATION", "Oscillation")]
        EVENT_CLASSIFICATION_OSCILLATION = 30030,

        /// <summary>
        /// The value is 30990, inside the power-quality block, even though the member is a server
        /// compliance event. The template expects three arguments.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_PQ_VIOLATION", "Compliance failed meeting standard conditions")]
        [CompositeMessageAttibute("Common_EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_PQ_VIOLATION_MSG", "Compliance {0} was failed meeting standard conditions from {1} to {2}", "Compliance was failed", true)]
        EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_PQ_VIOLATION = 30990,
        #endregion
        #region 31000-31999
        /// <summary>
        /// Digital-input codes run from 31000 to 31010, with 31999 for "no change".
        /// </summary>
        [LocalizedDescription("Common_EventClass_DICHANGE", "Digital input changed")]
        EVENT_CLASSIFICATION_DICHANGE = 31000,

        /// <summary>
        /// The rise code is 31001.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DIUP", "Digital input rise")]
        EVENT_CLASSIFICATION_DIUP = 31001,

        /// <summary>
        /// The fall code is 31002.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DIDOWN", "Digital input fall")]
        EVENT_CLASSIFICATION_DIDOWN = 31002,

        /// <summary>
        /// These two members lack the EVENT_CLASSIFICATION_ prefix.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DIPOSPULSE", "Digital input positive pulse")]
        DIPOSPULSE = 31003,

        /// <summary>
        /// The negative-pulse code is 31004.
        /// </summary>
        [LocalizedDescription("Common_EventClass_DINEGPULSE", "Digital input negative pulse")]
        DINEGPULSE = 31004,

        /// <summary>
        /// The default display text here is the key itself, not readable text.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_VIRTUAL_DIUP", "EVENT_CLASSIFICATION_VIRTUAL_DIUP")]
        EVENT_CLASSIFICATION_VIRTUAL_DIUP = 31005,

        /// <summary>
        /// The keys from here to the digital-input block's end have no "Common_" prefix.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_VIRTUAL_DIDOWN", "Virtual digital input fall")]
        EVENT_CLASSIFICATION_VIRTUAL_DIDOWN = 31006,

        /// <summary>
        /// The remote-channel codes are 31007 to 31010.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_REMOTE_CHANNEL_UP", "Remote digital input rise")]
        EVENT_CLASSIFICATION_REMOTE_CHANNEL_UP = 31007,

        /// <summary>
        /// The remote fall code is 31008.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_REMOTE_CHANNEL_DOWN", "Remote digital input fall")]
        EVENT_CLASSIFICATION_REMOTE_CHANNEL_DOWN = 31008,

        /// <summary>
        /// The remote change code is 31009.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_REMOTE_CHANNEL_CHANGE", "Remote digital input change")]
        EVENT_CLASSIFICATION_REMOTE_CHANNEL_CHANGE = 31009,

        /// <summary>
        /// The remote value code is 31010.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_REMOTE_CHANNEL_VALUE", "Remote digital input value")]
        EVENT_CLASSIFICATION_REMOTE_CHANNEL_VALUE = 31010,

        /// <summary>
        /// The value 31999 sits at the top of the digital-input block.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_VIRTUAL_DI_NOCHANGE", "Digital input no change")]
        EVENT_CLASSIFICATION_VIRTUAL_DI_NOCHANGE = 31999,


        /// <summary>
        /// The analog-input code is 32000, outside the 31000-31999 region named above.
        /// </summary>
        [LocalizedDescription("EVENT_CLASSIFICATION_AI_CHANGE", "AI change")]
        EVENT_CLASSIFICATION_AI_CHANGE = 32000,
        #endregion
        #region 33000-34999
        #endregion
        #region 35000-39999
        #endregion
        #region 40000 - 49999

        /// <summary>
        /// Event based on user settings
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_CUSTOM", "Event based on user settings")]
        EVENT_CLASSIFICATION_CUSTOM = 40000,
        /// <summary>
        /// Codes 40001 to 40032 are 32 user-defined slots. Only slot 1 has the "User defined"
        /// default text, while the others read "G4 custom event".
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_1", "User defined event 1")]
        Device_PQ_USERDEFINED_1 = 40001,
        /// <summary>
        /// The G4 custom slots continue from 40002.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_2", "G4 custom event 2")]
        Device_PQ_USERDEFINED_2 = 40002,
        /// <summary>
        /// The slot value equals 40000 plus its number, for example 40003 for slot 3.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_3", "G4 custom event 3")]
        Device_PQ_USERDEFINED_3 = 40003,
        /// <summary>
        /// Slot 4 is 40004.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_4", "G4 custom event 4")]
        Device_PQ_USERDEFINED_4 = 40004,
        /// <summary>
        /// Slot 5 is 40005.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_5", "G4 custom event 5")]
        Device_PQ_USERDEFINED_5 = 40005,
        /// <summary>
        /// Slot 6 is 40006.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_6", "G4 custom event 6")]
        Device_PQ_USERDEFINED_6 = 40006,
        /// <summary>
        /// Slot 7 is 40007.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_7", "G4 custom event 7")]
        Device_PQ_USERDEFINED_7 = 40007,
        /// <summary>
        /// Slot 8 is 40008.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_8", "G4 custom event 8")]
        Device_PQ_USERDEFINED_8 = 40008,
        /// <summary>
        /// Slot 9 is 40009.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_9", "G4 custom event 9")]
        Device_PQ_USERDEFINED_9 = 40009,
        /// <summary>
        /// Slot 10 is 40010.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_10", "G4 custom event 10")]
        Device_PQ_USERDEFINED_10 = 40010,
        /// <summary>
        /// Slot 11 is 40011.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_11", "G4 custom event 11")]
        Device_PQ_USERDEFINED_11 = 40011,
        /// <summary>
        /// Slot 12 is 40012.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_12", "G4 custom event 12")]
        Device_PQ_USERDEFINED_12 = 40012,
        /// <summary>
        /// Slot 13 is 40013.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_13", "G4 custom event 13")]
        Device_PQ_USERDEFINED_13 = 40013,
        /// <summary>
        /// Slot 14 is 40014.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_14", "G4 custom event 14")]
        Device_PQ_USERDEFINED_14 = 40014,
        /// <summary>
        /// Slot 15 is 40015.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_15", "G4 custom event 15")]
        Device_PQ_USERDEFINED_15 = 40015,
        /// <summary>
        /// Slot 16 is 40016.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_16", "G4 custom event 16")]
        Device_PQ_USERDEFINED_16 = 40016,
        /// <summary>
        /// Slot 17 is 40017.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_17", "G4 custom event 17")]
        Device_PQ_USERDEFINED_17 = 40017,
        /// <summary>
        /// Slot 18 is 40018.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_18", "G4 custom event 18")]
        Device_PQ_USERDEFINED_18 = 40018,
        /// <summary>
        /// Slot 19 is 40019.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_19", "G4 custom event 19")]
        Device_PQ_USERDEFINED_19 = 40019,
        /// <summary>
        /// Slot 20 is 40020.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_20", "G4 custom event 20")]
        Device_PQ_USERDEFINED_20 = 40020,
        /// <summary>
        /// Slot 21 is 40021.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_21", "G4 custom event 21")]
        Device_PQ_USERDEFINED_21 = 40021,
        /// <summary>
        /// Slot 22 is 40022.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_22", "G4 custom event 22")]
        Device_PQ_USERDEFINED_22 = 40022,
        /// <summary>
        /// Slot 23 is 40023.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_23", "G4 custom event 23")]
        Device_PQ_USERDEFINED_23 = 40023,
        /// <summary>
        /// Slot 24 is 40024.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_24", "G4 custom event 24")]
        Device_PQ_USERDEFINED_24 = 40024,
        /// <summary>
        /// Slot 25 is 40025.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_25", "G4 custom event 25")]
        Device_PQ_USERDEFINED_25 = 40025,
        /// <summary>
        /// Slot 26 is 40026.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_26", "G4 custom event 26")]
        Device_PQ_USERDEFINED_26 = 40026,
        /// <summary>
        /// Slot 27 is 40027.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_27", "G4 custom event 27")]
        Device_PQ_USERDEFINED_27 = 40027,
        /// <summary>
        /// Slot 28 is 40028.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_28", "G4 custom event 28")]
        Device_PQ_USERDEFINED_28 = 40028,
        /// <summary>
        /// Slot 29 is 40029.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_29", "G4 custom event 29")]
        Device_PQ_USERDEFINED_29 = 40029,
        /// <summary>
        /// Slot 30 is 40030.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_30", "G4 custom event 30")]
        Device_PQ_USERDEFINED_30 = 40030,
        /// <summary>
        /// Slot 31 is 40031.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_31", "G4 custom event 31")]
        Device_PQ_USERDEFINED_31 = 40031,
        /// <summary>
        /// Slot 32, 40032, is the last user-defined slot.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_USER_DEFINE_32", "G4 custom event 32")]
        Device_PQ_USERDEFINED_32 = 40032,
        //40033-40039
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_AGGREGATED", "Aggregated event")]
        EVENT_CLASSIFICATION_AGGREGATED = 40033,
        //40040 - 40099 pqdif events
        [LocalizedDescription("Common_PQDIF_EVENT", "Read PQDIF file")]
        PQDIF_EVENT = 40040,
        #endregion
        #region 50000 - 69999
        #endregion
        #region 70000-99999
        #endregion
        #region custom devices events
        #region PLC MV PRO EVENTS
        /// <summary>
        /// These codes are 42001 to 42008, numerically inside the 40000-49999 band although they
        /// are listed in a separate region. Odd values are disconnect events and even values are
        /// the matching enable events.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_PEAK_Disconnect", "Peak disconnect")]
        EVENT_CLASSIFICATION_STD_DEVICE_PLC_MV_PRO_PEAK_DISCONNECT = 42001,
        /// <summary>
        /// This is the enable partner of 42001.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_PEAK", "Peak")]
        EVENT_CLASSIFICATION_STD_DEVICE_PLC_MV_PRO_PEAK_ENABLE = 42002,
        /// <summary>
        /// I2T disconnect is 42003.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_I2T_Disconnect", "I2T disconnect")]
        EVENT_CLASSIFICATION_STD_DEVICE_PLC_MV_PRO_I2T_DISCONNECT = 42003,
        /// <summary>
        /// I2T enable is 42004.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_I2T", "I2T")]
        EVENT_CLASSIFICATION_STD_DEVICE_PLC_MV_PRO_I2T_ENABLE = 42004,
        /// <summary>
        /// MF disconnect is 42005.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_MF_Disconnect", "MF disconnect")]
        EVENT_CLASSIFICATION_STD_DEVICE_PLC_MV_PRO_MF_DISCONNECT = 42005,
        /// <summary>
        /// MF enable is 42006.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_MF", "MF")]
        EVENT_CLASSIFICATION_STD_DEVICE_PLC_MV_PRO_MF_ENABLE = 42006,
        /// <summary>
        /// SC disconnect is 42007.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_SC_Disconnect", "SC disconnect")]
        EVENT_CLASSIFICATION_STD_DEVICE_PLC_MV_PRO_SC_DISCONNECT = 42007,
        /// <summary>
        /// SC enable is 42008.
        /// </summary>
        [LocalizedDescription("Common_EVENT_CLASSIFICATION_SC", "SC")]
        EVENT_CLASSIFICATION_STD_DEVICE_PLC_MV_PRO_SC_ENABLE = 42008,
        #endregion
        /// <summary>
        /// None is 42009, not 0. A default or uninitialised EventClass is therefore 0, which has no
        /// named member, and it does not equal None.
        /// </summary>
        None = 42009,
        /// <summary>
        /// PQField = 42010 is the last explicit value. Every member below takes the previous value
        /// plus one, starting at 42011.
        /// </summary>
        PQField = 42010,
        #endregion
        /// <summary>
        /// AfterUserCustomEvent is 42011, the first implicit value. It has no attribute, as is true
        /// of every implicit member.
        /// </summary>
        AfterUserCustomEvent,
        /// <summary>
        /// The value is 42012, not the 42009 in the name. Value 42009 belongs to None.
        /// </summary>
        CommunicationFail_42009,
        Err_External_Event,
        FileOperation,
        Info_PQZIP_Configurations,
        ManualTrgFile,
        /// <summary>
        /// The value is 42017, counted from PQField: 42010 plus seven names.
        /// </summary>
        MaxOrAverageValues,
        SarEvent,
        SpecialScadaEventNoMask,
        StillingEvent,
        UserEvent,
        /// <summary>
        /// SystemAlert is 42022. The four alert names that follow take 42023 to 42026 in their
        /// listed order.
        /// </summary>
        SystemAlert,
        SystemAlertASDUOff,
        SystemAlertASDUOn,
        SystemAlertDeviceOff,
        SystemAlertDeviceOn,
        SystemAlertDSP,
        /// <summary>
        /// The value is 42028. The digits in the name are part of the identifier, not the value.
        /// </summary>
        ClassIEC61000_4_30,
        SystemAlertInformation,
        /// <summary>
        /// CommunicationEventClass is 42030, the last value before the comment line, which does not
        /// break the count.
        /// </summary>
        CommunicationEventClass,
        // Names the server and other parts use.
        MathCalculationError,
        /// <summary>
        /// CalculationProcessor is 42032, one after MathCalculationError at 42031.
        /// </summary>
        CalculationProcessor,
        FailToLoadAddOnsThatAppearsInFolder,
        FailToLoadAddOnFolderDoesnotExist,
        FailedToInitializeAddons,
        FailedToInitializeTaskAddons,
        /// <summary>
        /// ComplianceCalculated is 42037, Compliance 42038 and ComplianceCalculationTooLong 42039.
        /// These differ from the explicit compliance codes 26000, 26001 and 30990.
        /// </summary>
        ComplianceCalculated,
        /// <summary>
        /// Compliance (42038) and COMPLIANCE (42164) are separate members; C# names are
        /// case-sensitive.
        /// </summary>
        Compliance,
        ComplianceCalculationTooLong,
        /// <summary>
        /// COMPONENT_ADDITION is 42040 and AddComponent is 42041. Both differ from the explicit
        /// server code 25000.
        /// </summary>
        COMPONENT_ADDITION,
        AddComponent,
        /// <summary>
        /// ServerCreated is 42042, not 25200. A stored value of 25200 parses to
        /// EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_SERVER_CREATED instead.
        /// </summary>
        ServerCreated,
        /// <summary>
        /// RemoteServerAdded is 42043, while the explicit remote-server code is 25204.
        /// </summary>
        RemoteServerAdded,
        RemoteServerUpdated,
        ComponentUpdated,
        /// <summary>
        /// ServerDeleted is 42046, while the explicit code is 25201.
        /// </summary>
        ServerDeleted,
        RemoteServerDeleted,
        ComponentDeleted,
        FENROBEX_STATUS_DELETE_COMPONENT_INFO,
        FENROBEX_STATUS_DELETE_COMPONENT_ERROR,
        SystemServerEventServerCertificateError,
        SystemServerEventUnableToConnect,
        SystemEventComponentNotInWhiteList,
        SystemEventLocalComponentNotInWhiteList,
        NewComponentWasAdded,
        COMPONENT_NOT_CONNECTED,
        /// <summary>
        /// The value is 42057. The 27105 in the name is text only and does not equal the value.
        /// </summary>
        LOCAL_COMPLIANCE_PARSING_PROBLEM_27105,
        /// <summary>
        /// These three names take 42058, 42059 and 42060 in listed order. Their suffixes 25202,
        /// 25207 and 25203 are not their values.
        /// </summary>
        CONFIGURATION_PARAMETER_CHANGED_25202,
        CONFIGURATION_PARAMETER_CHANGED_25207,
        /// <summary>
        /// The value is 42060, the third of the trio.
        /// </summary>
        CONFIGURATION_PARAMETER_CHANGED_25203,
        BinaryDataRemovedDueToPrunning,
        HistoricalDataRemovedDueToPrunning,
        ComponentDeletedDataAccordingToDBSizeLimit,
        MeasurementsLimitsExceeding,
        SubCycleOscillatoryTransient,
        StepTransient,
        RetryFetchFailed,
        Data_Fetch_Failed_To_Send_Request_To_PQZIP,
        NotCommittedProtocolRquests,
        RecordCollectionFailed,
        GeneralErrorSexennium,
        DataFetchingIssue,
        TrayAssemblyFailed,
        DeviceResponseEvent,
        RapidVonltageChangeSteady,
        /// <summary>
        /// The value is 42076. Its digits are part of the name only.
        /// </summary>
        USR_FENROBEX_COM_0002,
        HistoricalExceptionEventDuplicationFiled,
        DuplicationFailedObjectReferenceSetToNull,
        HistoricalExceptionEventCreateFailed,
        HistoricalExceptionFailedToHandleCancelEvent,
        /// <summary>
        /// Invalid is 42081. It is not zero, so a default EventClass does not equal Invalid.
        /// </summary>
        Invalid,
        ProductUpdate,
        ExceptionOccurred,
        UA_SFTP_FINGERPRINT_FAILED,
        UA_ServerFileUploader_EXCEPTION,
        SftpClientError,
        InvalidIndexFileDir,
        NetworkError,
        ErrorDuringProcessingFiles,
        FetchingError,
        FailToFindRemoteComponentConfigurationsInLocalServer,
        PushFileSucceededToRemoteCompoment,
        PushFilePartialSucceededToRemoteCompoment,
        PushFileFailedToRemoteCompoment,
        FileProcessReadRecordError,
        FileProcessSucceeded,
        FileProcessFailed,
        FailtoCopyfiletoBackupfolder,
        FileAlreadyExistInIncomeOrLocalComponentFolder,
        HistoricalCalculation,
        RecalculationError,
        /// <summary>
        /// MessageSmsSendError is 42102. The explicit SMS failure code is 27701.
        /// </summary>
        MessageSmsSendError,
        MailAuthenticationError,
        /// <summary>
        /// MailSendFailed is 42104. The explicit email failure code is 27700.
        /// </summary>
        MailSendFailed,
        /// <summary>
        /// Undefined is 42105. Like None and Invalid, it is not the default value 0.
        /// </summary>
        Undefined,
        ClientRequestForRecalc,
        Error_ScheduledTask,
        SYSTEM_FENROBEX_ERROR_EVENT,
        AddEventConfigurationFromFile,
        EditEvent,
        DeleteEvent,
        DataFetcher_Recalculate,
        AdminSetting,
        EVT_ADDON_INSTALLED,
        EVT_ADDON_INSTALL_FAIL,
        EVT_ADDON_UNINSTALLED,
        ERR_ADDON_UNINSTALL_FAIL,
        CalcBinary,
        Communication,
        FENROBEX010201,
        FileSaved,
        ConfigurationChangePQScanChangeConfiguration,
        /// <summary>
        /// CONFIGURATION_CHANGED is 42123, unrelated to the device code 138.
        /// </summary>
        CONFIGURATION_CHANGED,
        CantOpenSessionWithServerLogin,
        LicenseChangedTachyonServerID,
        LicenseDeactivateTachyonID,
        RemoteServerStatusError,
        SettingsReadyFromUserMachine,
        AddLiveComponent,
        ConfigurationManagemnt,
        ComponentManagement,
        RecalcHistoricalDataVirtual,
        UpdateRecalcTableWithNewData,
        CommunicationStatusChanged,
        PQSoftEvent,
        /// <summary>
        /// OpenSessionEvent is 42136, while the explicit open-session code is 25208.
        /// </summary>
        OpenSessionEvent,
        OpenSessionFailWithMessageEvent,
        CloseSessionEvent,
        ForceCloseSessionEvent,
        ComponentPermissionBulkChanged,
        TagRemovedFromUsersPermissions,
        ComponentPermissionBulkChangedUpdated,
        OpeationsPermissionChanged,
        OpeationsPermissionChangedUpdated,
        /// <summary>
        /// UserAdded is 42145, while the explicit code is 25302.
        /// </summary>
        UserAdded,
        ModifyUserName,
        UserPasswordChanged,
        ModifyGroupName,
        ChangeUserMail,
        ChangeUserPermissions,
        ChangeUserPriority,
        UserRemoved,
        GroupAdded,
        GroupNameChanged,
        GroupRemoved,
        FENROBEXMessageEvents,
        /// <summary>
        /// TASK_ADD is 42157, while the explicit task creation code is 25400.
        /// </summary>
        TASK_ADD,
        TASK_ADDING_FAILED,
        TASK_NOT_UPDATED,
        TASK_NOT_UPDATED_ADDON_WRONG,
        TASK_NOT_UPDATED_TRIGGER_WRONG,
        TASK_DELETED,
        BASE_BANNER,
        /// <summary>
        /// COMPLIANCE is 42164. Compare Compliance at 42038.
        /// </summary>
        COMPLIANCE,
        NOTIFICATION_FAILED_CONFIGURATION_NOT_FOUND,
        ParametersFetchingChanged,
        DELETE_DATA,
        UnsupportedProtocol,
        ServerUnsupportedProtocolComponent,
        ServerFailedParseRecord,
        ServerDeviationToLong,
        FileFetcher,
        PQZIP_FILE_COPY_FAILED,
        ConnectionStatusChanged,
        IncomingFilePaths,
        TOU_ADD_EVENT,
        Rapid_Voltage_Change,
        Undervoltage,
        Overvoltage,
        /// <summary>
        /// Interruption is 42180. Compare the explicit 30002 and the names Interruptions (42270)
        /// and Interrupt (42283).
        /// </summary>
        Interruption,
        Underdeviationfrointerruption,
        RapidVoltageChangesDeviationEvent,
        PowerUP,
        SNTPServerSwitchedToMain,
        PowerDown,
        TrendPointEvent,
        NotActivatedFileTransferEvent,
        ShutdownSystemErrorEvent,
        UserDefinedEvent,
        SystemEventError,
        PQZIP_Data_Record_May_Be_Faulty,
        Magnitude,
        Flagging,
        /// <summary>
        /// Unbalance is 42194, while EVENT_CLASSIFICATION_UNBALANCE is 30008.
        /// </summary>
        Unbalance,
        HarmonicsEvent,
        InterHarmonicsEvent,
        SignallingEvent,
        TddEvent,
        VoltageFlickerEvent,
        StatisticsEvent,
        FundamentalMaxEvent,
        FundamentalMinEvent,
        FundamentalAvgEvent,
        InstantaneousEvent,
        NwayEvent,
        MinEvent,
        MaxEvent,
        AvgEvent,
        PhaseAngleEvent,
        PhaseDisplacementAngleEvent,
        ToleranceAngleEvent,
        VoltageAngleEvent,
        CurrentAngleEvent,
        ModulationAngleEvent,
        /// <summary>
        /// Unknown is 42215, separate from the device code 109.
        /// </summary>
        Unknown,
        VoltageDip,
        VoltageSwell,
        /// <summary>
        /// Swell is 42218. Compare 30001 and Swells at 42273.
        /// </summary>
        Swell,
        /// <summary>
        /// Sag is 42219, and Sags is 42362.
        /// </summary>
        Sag,
        Swell_Interruption,
        Disconnection,
        Connection,
        DSPStatus,
        TimeSynchronization,
        ExternalInputChange,
        TimeDifferencesStatus,
        DeviceWasReplaced,
        OrCriterion,
        DatabaseManipulationNotification,
        IncompleteTwaCalculation,
        IncompleteDFRCalculation,
        WaitingForStorageUpload,
        IncompleteRMSCalculation,
        DisableRecordingByRequest,
        IncompleteClockSyncParameters,
        IncompleteDigitalInputCalculation,
        StartCompArchive,
        StartDefaultArchive,
        DataGapInParameter,
        DataGapInSummaryParameter,
        StartSummaryArchive,
        /// <summary>
        /// The names from here to Target_Voltage_Control_Has_Been_Activated follow much the same
        /// order as codes 960 to 990, but not one to one: 28 names for 31 codes. This one is 42242,
        /// while POWER_ON is 960, and nothing in this file links the two.
        /// </summary>
        Device_Operations_Power_On,
        Device_Operations_Modified_parameter_rewritten,
        Device_Operations_Event_history_cleared,
        Device_Operations_Energy_history_cleared,
        Environment_Over_Temperature_Error_Triggered,
        Environment_Over_Temperature_Error_Cleared,
        Capacitors_Set_Test_Results_Error_Found,
        Capacitors_Set_Test_Results_No_Error_Found,
        Event_CT_Operation_Event_CCT_Polarity_Was_Changed_Automatically,
        Event_Synchronization_Event_Synchronization_Error,
        Event_Synchronization_Event_Synchronization_Error_Disabled,
        Event_SYSTEM_OPERATIONS_Time_Setting_Was_Changed,
        Event_SYSTEM_OPERATIONS_Date_Setting_Was_Changed,
        SYSTEM_ERRORS_SYSTEM_FAILED_TO_RECOV_Event_SYSTEM_FACTORY_TEST_MODE_WAS_ENABLED,
        Event_Capacitor_Mode_Automatic_Operation_Mode_Has_Been_Set,
        Event_Capacitor_Mode_Manual_Operation_Mode_Has_Been_Set,
        Event_Capacitor_Control_Parallel_Resonance_Has_Been_Detected,
        /// <summary>
        /// Event_ALARM_signal_was_set_ON is 42259, while the explicit ALARM_SIGNAL_SET_ON is 978.
        /// </summary>
        Event_ALARM_signal_was_set_ON,
        Event_ALARM_signal_was_cleared,
        Power_Factor_Control_Has_Been_Activated,
        Power_Factor_Control_TargetSetPoint_Changed,
        Power_Factor_Control_kVArSetPoint_Changed,
        Deep_Voltage_Drop_Control_Function_ENABLED,
        Deep_Voltage_Drop_Control_Function_DISABLED,
        Deep_Voltage_Drop_Detected__all_capacitor_Connected,
        Deep_Voltage_Drop_Deactivated,
        Target_Voltage_Control_Set_Point_Was_Changed,
        Target_Voltage_Control_Has_Been_Activated,
        /// <summary>
        /// Interruptions is 42270 and Dips is 42271.
        /// </summary>
        Interruptions,
        Dips,
        DipsRMSVar,
        Swells,
        Fault,
        ManualTriggering,
        BufferError,
        FrequnceAgentStarted,
        AgingHarmonicCharacteristicChangeBegin,
        SlowPQEvent,
        FastPQEvent,
        AgingHarmonicCharacteristicChange,
        AgingHarmonicCharacteristicChangeEnd,
        Interrupt,
        /// <summary>
        /// Dip is 42284, while EVENT_CLASSIFICATION_DIP is 30000.
        /// </summary>
        Dip,
        RestrikeTransient,
        RestrikeTransientV,
        RestrikePeakV,
        RestrikeV,
        RestrikePeak,
        SwellFreq,
        SwellA12,
        DipSwellV,
        DipSwellA12,
        DipSwellSS,
        DipSwellPN,
        Freq,
        ImbalanceV,
        Meter,
        /// <summary>
        /// Inrush is 42299 and InrushCurrent is 42371. The explicit inrush code is 30012.
        /// </summary>
        Inrush,
        MisuseUnbalanced,
        Phasor,
        HarmonicsNew,
        InterHarmonics,
        Dump,
        RmsSurge,
        RmsSag,
        RmsInterruption,
        VoltageFluctuation,
        DVHI,
        QVVUHighVoltageDesinence,
        QVVUHighVoltageDurationInSeconds,
        HighVoltageChange,
        QVVOHighVoltageDesinence,
        PowerFrquencyChange,
        PowerFrequencyDesinence,
        FrequencyDecreaseGraded,
        FlagEvent,
        SignalingEventFrequencyChange,
        ChangeVoltage,
        ChangeCurrent,
        A_HarmonicVoltage,
        A_HarmonicCurrent,
        QVVU_Duration_In_Percentage_Of_Voltage,
        LoggerSetup,
        Delete,
        New,
        MobileVoltageSag,
        MobileMeasurableVoltageSwell,
        MobileVoltageInterruption,
        FaultInitiationEvent,
        MobileVoltageTransStart,
        RVC_Normal_RVC,
        RVC_Normal_HighVoltage,
        MobileUnknownPQEvent,
        MobileFrequencyEvent,
        HarmonicsIT_Component,
        Harmonics_THDU,
        Harmonics_THDI,
        Harmonics_Un,
        Harmonics_In,
        Harmonics_U_I_Harmonics,
        MobileFlickerEvent,
        RVC_Normal_Phase,
        RVC_Normal_Multiphase,
        MobileVoltageTransEnd,
        RVC_Start_RVC,
        RVC_Start_HighVoltage,
        RVC_Start_Unknown,
        PhEvent,
        NPEvent,
        PpEvent,
        NgEvent,
        PgFdEvent,
        NgFdEvent,
        NpFdEvent,
        PpFdEvent,
        NoInterruption,
        MomentryInteruption,
        CurrentUnbalance,
        HarmonicsHF,
        ShortDurationVariation,
        Sags,
        VoltageInterruption,
        VoltageTransient,
        FrequencyDeviation,
        VoltageUnbalance,
        /// <summary>
        /// Flicker is 42367. The explicit flickering code is 30005.
        /// </summary>
        Flicker,
        VoltageHarmonics,
        CurrentHarmonics,
        OverCurrent,
        InrushCurrent,
        CurrentTransient,
        WaveshapeFault,
        LowPowerFactor,
        ActivePowerLimit,
        ReactivePowerLimit,
        ApparentPowerLimit,
        DemandLimit,
        EnergyLimit,
        /// <summary>
        /// Custom is 42380. EVENT_CLASSIFICATION_CUSTOM is 40000 and EC_CUSTOM is 42410.
        /// </summary>
        Custom,
        DigitalInputChange,
        DigitalOutputChange,
        AnalogInputHigh,
        AnalogInputLow,
        RelayChange,
        PulseCounter,
        IOCommunicationLoss,
        SystemEvent,
        RMSVariation_Sag,
        RMSVariation_Interruption,
        RMSVariation_Swell,
        SubCycleVariationOccurances,
        FlickerLow,
        FlickerHigh,
        Waveshape,
        StretchedCycles,
        CompressedCycles,
        Dropout,
        OutputDisconnect,
        InsufficientPeakEnergy,
        SubThresholds,
        TransientRMS,
        TransientRMSEnd,
        MinMaxEvent,
        MinMaxEventEnd,
        CurrentSwell,
        CurrentDip,
        RMS,
        DCS,
        EC_CUSTOM,
        EC_WINDOW,
        EC_ALWAYS_IN_NORMAL,
        EC_STATISTICS,
        PQevent,
        /// <summary>
        /// UserCustomEvent is 42415, while AfterUserCustomEvent is 42011 at the start of the
        /// implicit run.
        /// </summary>
        UserCustomEvent,
        Oscillatory,
        AcquisitionStateChanged,
        /// <summary>
        /// Action is 42418, the highest value in the enum and well below the ushort limit of 65535.
        /// A name added after it becomes 42419.
        /// </summary>
        Action
    }
}
