/*
 * Defines the uint-backed list of configuration keys by which settings are named: component
 * identity and time zone, database, fetching, events, compliance, tasks, licensing, users and
 * channel calibration. Members carry no behaviour. Some add metadata through LocalizedDescription,
 * which holds a key string and an English label, and through Type, which holds a kind string such
 * as "STRING", "BOOL" or "PQZTIME". Members up to STD_PRODUCT_SERIAL have explicit values from 0
 * to 920, and a few later ones are pinned at 924, 952, 980 and 981 to 988. Every member after
 * STD_CALIB_PT100_VALUES takes the previous value plus one, so its place in the list is its
 * number.
 */
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// The enumeration of the configuration enum
    /// this should not be changed
    /// </summary>
    public enum StandardConfigurationEnum : uint
    {
        /// <summary>
        /// STD_GUID is the member with value 0. That means default(StandardConfigurationEnum),
        /// every slot of a new array of this type and any field left unassigned all read as
        /// STD_GUID rather than as "no key". NOT_SET and UNDEFINED, much further down, are numbered
        /// by position and are not 0. So neither name can serve as the value an uninitialised
        /// variable holds.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_GUID", "ID")]
        [Type("STRING")]
        STD_GUID = 0,
        /// <summary>
        /// Both attributes are compile-time metadata: they leave the value 1 unchanged and have an
        /// effect only where something reads them back by reflection. Their arguments are plain
        /// string constants, so a misspelt key, label or kind still builds. Nothing in this enum
        /// checks either string against anything.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_VIRTUAL_NAME", "Virtual name")]
        [Type("STRING")]
        STD_VIRTUAL_NAME = 1,
        /// <summary>
        /// STD_UNIT_TYPES has a label but no Type attribute, like many members below. Asking
        /// reflection for an attribute a member does not have returns null rather than throwing.
        /// Any reader of Type must therefore treat a missing attribute as a normal case; for value
        /// 2 the kind is simply not recorded.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_UNIT_TYPES", "Unit types")]
        STD_UNIT_TYPES = 2,
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_URI", "Server URI")]
        STD_SERVER_URI = 3,
        /// <summary>
        /// Values 4 to 7 keep the component time-zone settings in one adjacent run: a
        /// use-server-zone flag, the zone, a zone string and a UTC offset. Each value is written
        /// out, so adding or removing members anywhere else never moves these four.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_COMPONENT_USE_SERVER_TIME_ZONE", "Use server time zone")]
        STD_IS_COMPONENT_USE_SERVER_TIME_ZONE = 4,
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_STD_COMPONENT_TIME_ZONE", "Time zone")]
        STD_COMPONENT_TIME_ZONE = 5,
        /// <summary>
        /// STD_COMPONENT_SELECTED_TIME_ZONE_STRING has a Type but no LocalizedDescription, the
        /// reverse of the member above it. Among values 4 to 7 it is the one with no English label.
        /// Attributes are chosen member by member, and nothing makes a member carry both.
        /// </summary>
        [Type("STRING")]
        STD_COMPONENT_SELECTED_TIME_ZONE_STRING = 6,
        /// <summary>
        /// The Type argument is free text: "INT8" here, "STRING" and "UINT1" elsewhere. The
        /// compiler does not check it against any list of kinds. A new member tagged with a
        /// misspelt kind builds cleanly and differs from the others only where the string is
        /// compared.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_UTC_OFFSET", "UTC offset")]
        [Type("INT8")]
        STD_UTC_OFFSET = 7,
        /// <summary>
        /// Values 8 to 13 carry no attributes at all. They are still named numbers, and their
        /// explicit initialisers keep them fixed if members nearby are later added, removed or
        /// given attributes.
        /// </summary>
        STD_CHECK_TIME = 8,
        STD_TIME_SETTINGS_MAIN_SNTP = 9,
        STD_TIME_SETTINGS_ALTERNATE_SNTP = 10,
        STD_PARAM_TIME = 11,
        STD_IS_USE_SUMMARY_IF_BINARY_EXISTS = 12,
        STD_IS_START_HISTORICAL_CALCULATION_WHEN_PROCCESSING_FILES = 13,
        /// <summary>
        /// The key string and the member name are separate texts. Here they match, but elsewhere
        /// they drift apart: STD_COMPONENT_FEEDERS_NAMES_AND_NETWORKS uses a key ending in
        /// FEEDERS_NAMES. Renaming a member leaves its key as it was, and editing a key changes
        /// neither the member name nor its value.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENTS_GUIDS", "Component ID's")]
        STD_COMPONENTS_GUIDS = 14,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_UNIT_TYPE", "Component unit type")]
        [Type("STRING")]
        STD_COMPONENT_UNIT_TYPE = 15,
        /// <summary>
        /// STD_COMPONENT_TYPE (16) and STD_COMPONENT_UNIT_TYPE (15) are neighbouring keys with
        /// different kind strings, "UINT1" here and "STRING" above. Both belong to the same enum,
        /// so passing one where the other was meant compiles without complaint.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_TYPE", "Component  type")]
        [Type("UINT1")]
        STD_COMPONENT_TYPE = 16,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_TREE_ICON", "Tree icon")]
        [Type("STRING")]
        STD_COMPONENT_TREE_ICON = 17,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_MAP_ICON", "Map icon")]
        STD_COMPONENT_MAP_ICON = 18,
        /// <summary>
        /// STD_COMPONENTS_SUPPORTED_PARAMETERS is 19 and tagged "STRING".
        /// STD_SUPPORTED_PARAMETERS_STANDARD (774), STD_SUPPORTED_PARAMETERS_CUSTOM (775) and the
        /// positional SupportedParameters near the end are separate members with their own values,
        /// not aliases of this one.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENTS_SUPPORTED_PARAMETERS", "Components parameters")]
        [Type("STRING")]
        STD_COMPONENTS_SUPPORTED_PARAMETERS = 19,
        /// <summary>
        /// STD_COMPONENT_SYSTEM_ELECTRICAL_MAP (20) and its _BY_TIME partner (21) sit side by side,
        /// and only the first has a Type. Many later members also contain ELECTRICAL_MAP or
        /// ElectricalMap in their names, each with its own value, so a search by name fragment
        /// finds several keys.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_SYSTEM_ELECTRICAL_MAP", "Electrical map")]
        [Type("STRING")]
        STD_COMPONENT_SYSTEM_ELECTRICAL_MAP = 20,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_SYSTEM_ELECTRICAL_MAP_BY_TIME", "Electrical map ordered by time")]
        STD_COMPONENT_SYSTEM_ELECTRICAL_MAP_BY_TIME = 21,
        /// <summary>
        /// Values 22 and 23 are the two first-time flags of a component, configured and then
        /// finished. Their labels are the only place in this enum that words what each one covers.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_IS_CONFIGURED_FIRST_TIME", "Is the component configured first time")]
        STD_COMPONENT_IS_CONFIGURED_FIRST_TIME = 22,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_IS_FINISHED_CALCULATE_FIRST_TIME", "Is the component finished to parse first file")]
        STD_COMPONENT_IS_FINISHED_CALCULATE_FIRST_TIME = 23,
        /// <summary>
        /// STD_COMPONENT_DELETE_DB is fixed at 24. DeleteDBWithComponent and IsDeleteComponentDB
        /// further down are different members whose values come from their position, so the three
        /// are not interchangeable.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_DELETE_DB", "Delete DB")]
        STD_COMPONENT_DELETE_DB = 24,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENTS_INFO", "Component info")]
        STD_COMPONENTS_INFO = 25,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_VERSION", "Component version")]
        STD_COMPONENT_VERSION = 26,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_FEEDERS_NAMES", "Component feeders names")]
        STD_COMPONENT_FEEDERS_NAMES_AND_NETWORKS = 27,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_IGNORE_LIST_OF_REALTIME_PARAMETERS", "List of real time parameters")]
        STD_COMPONENT_LIST_OF_REALTIME_PARAMETERS = 28,
        /// <summary>
        /// STD_TOPOLOGY_TYPE (29) is tagged "UINT1" with no label. STD_LIST_OF_SUPPORTED_TOPOLOGIES
        /// at 75 is tagged "VINT1". The two kind strings differ only by a leading V, and because
        /// they are plain text that letter is the whole difference the attribute records.
        /// </summary>
        [Type("UINT1")]
        STD_TOPOLOGY_TYPE = 29,
        STD_SERVER_INFO = 30,
        STD_COMPONENT_IS_SPECTRUM_REAL_TIME = 31,
        /// <summary>
        /// The backup keys 32 to 34 begin Common_STD_ rather than
        /// Common_StandardConfiguration_STD_. A key therefore cannot be rebuilt from the member
        /// name by adding one fixed prefix; the attribute text is the only source of a member's
        /// key.
        /// </summary>
        [LocalizedDescription("Common_STD_COMPONENT_BACKUP_FILES", "Save files to backup folder")]
        STD_COMPONENT_BACKUP_FILES = 32,
        [LocalizedDescription("Common_STD_COMPONENT_BACKUP_FILES_DIRECTORY", "Backup files directory path")]
        STD_COMPONENT_BACKUP_FILES_DIRECTORY = 33,
        [LocalizedDescription("Common_STD_COMPONENT_BACKUP_FILES_DIRECTORY_MAX_SIZE_IN_MB", "Backup directory max size in MB")]
        STD_COMPONENT_BACKUP_FILES_DIRECTORY_MAX_SIZE_IN_MB = 34,
        STD_COMPONENT_IS_UPGRADE_FROM_PQSCADA_4 = 35,
        STD_COMPONENT_IS_SUPPORT_WEBSITE = 36,
        [LocalizedDescription("Common_STD_COMPONENT_DOWNLOAD_MODEB", "Download mode")]
        STD_COMPONENT_DOWNLOAD_MODE = 37,
        STD_ALWAYS_USE_WAVEFORM_AND_DIGITAL_FROM_DB = 38,
        STD_BL_COMPONENT = 39,
        STD_IS_PQZ_EXPORT_COMPONENT = 40,
        [LocalizedDescription("Common_STD_FETCH_PARAMETERS_DEFEENITIONS_FROM_GATEWAY", "Fetch parameter definitions from the gateway")]
        STD_FETCH_PARAMETERS_FROM_GATEWAY_BUFFER = 41,
        /// <summary>
        /// STD_CUSTOMER_SERVED (42) to STD_DO_DOWNLOAD_CONFIGURATION_FROM_DEVICE (44) each carry a
        /// label and no Type. The label of 44 reads "Save configuration files", so the display text
        /// and the member name describe the same key in different words.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_CUSTOMER_SERVERD", "Customer Served")]
        STD_CUSTOMER_SERVED = 42,
        [LocalizedDescription("Common_StandardConfiguration_STD_SUPPORT_RT_PARAMETERS", "Support RT Parameters")]
        STD_SUPPORT_RT_PARAMETERS = 43,
        [LocalizedDescription("Common_StandardConfiguration_STD_DO_DOWNLOAD_CONFIGURATION_FROM_DEVICE", "Save configuration files")]
        STD_DO_DOWNLOAD_CONFIGURATION_FROM_DEVICE = 44,
        /// <summary>
        /// Values 45 to 51 are a run of seven firmware-upgrade keys: connection type, IP, port,
        /// path, user name, password and file name. The configuration-update run below repeats the
        /// same seven suffixes in the same order.
        /// </summary>
        [LocalizedDescription("Common_STD_COMPONENT_UPGRADE_CONNECTION_TYPE", "Firmware upgrade connection type")]
        STD_COMPONENT_UPGRADE_CONNECTION_TYPE = 45,
        [LocalizedDescription("Common_STD_COMPONENT_UPGRADE_IP", "Firmware upgrade IP")]
        STD_COMPONENT_UPGRADE_IP = 46,
        [LocalizedDescription("Common_STD_COMPONENT_UPGRADE_PORT", "Firmware upgrade port")]
        STD_COMPONENT_UPGRADE_PORT = 47,
        [LocalizedDescription("Common_STD_COMPONENT_UPGRADE_PATH", "Firmware upgrade path")]
        STD_COMPONENT_UPGRADE_PATH = 48,
        [LocalizedDescription("Common_STD_COMPONENT_UPGRADE_USER_NAME", "Firmware upgrade user name")]
        STD_COMPONENT_UPGRADE_USER_NAME = 49,
        [LocalizedDescription("Common_STD_COMPONENT_UPGRADE_PASSWORD", "Firmware upgrade password")]
        STD_COMPONENT_UPGRADE_PASSWORD = 50,
        [LocalizedDescription("Common_STD_COMPONENT_UPGRADE_FILE_NAME", "Firmware upgrade file name")]
        STD_COMPONENT_UPGRADE_FILE_NAME = 51,
        /// <summary>
        /// Each member of this configuration-update run equals its firmware-upgrade counterpart
        /// plus 7: CONNECTION_TYPE 52 against 45, IP 53 against 46, through FILE_NAME 58 against
        /// 51. Mapping one run onto the other by adding 7 holds only while both keep this order.
        /// </summary>
        [LocalizedDescription("Common_STD_COMPONENT_UPGRADE_CONNECTION_TYPE", "Configuration update connection type")]
        [Type("STRING")]
        STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE = 52,
        [LocalizedDescription("Common_STD_COMPONENT_CONFIGURATION_UPDATE_IP", "Configuration update IP")]
        STD_COMPONENT_CONFIGURATION_UPDATE_IP = 53,
        [LocalizedDescription("Common_STD_COMPONENT_CONFIGURATION_UPDATE_PORT", "Configuration update port")]
        STD_COMPONENT_CONFIGURATION_UPDATE_PORT = 54,
        [LocalizedDescription("Common_STD_COMPONENT_CONFIGURATION_UPDATE_PATH", "Configuration update path")]
        STD_COMPONENT_CONFIGURATION_UPDATE_PATH = 55,
        [LocalizedDescription("Common_STD_COMPONENT_CONFIGURATION_UPDATE_USER_NAME", "Configuration update user name")]
        STD_COMPONENT_CONFIGURATION_UPDATE_USER_NAME = 56,
        [LocalizedDescription("Common_STD_COMPONENT_CONFIGURATION_UPDATE_PASSWORD", "Configuration update password")]
        STD_COMPONENT_CONFIGURATION_UPDATE_PASSWORD = 57,
        [LocalizedDescription("Common_STD_COMPONENT_CONFIGURATION_UPDATE_FILE_NAME", "Configuration update file name")]
        STD_COMPONENT_CONFIGURATION_UPDATE_FILE_NAME = 58,
        /// <summary>
        /// STD_COMPONENT_UPGRADE_DATA (59) and STD_COMPONENT_CONFIGURATION_UPDATE_DATA (60) close
        /// the two runs in the same upgrade-then-update order. They do not follow the plus-7
        /// pattern: 59 is 8 above 51, and 60 is 2 above 58.
        /// </summary>
        STD_COMPONENT_UPGRADE_DATA = 59,
        STD_COMPONENT_CONFIGURATION_UPDATE_DATA = 60,
        /// <summary>
        /// Values 61 to 63 concern the configuration file. The selected chapters key has a label;
        /// the upload status and upload progress keys after it have none.
        /// </summary>
        [LocalizedDescription("Common_STD_CONF_FILE_SELECTED_CHAPTERS", "Configuration file selected chapters")]
        STD_CONF_FILE_SELECTED_CHAPTERS = 61,
        STD_CONF_FILE_UPLOAD_STATUS = 62,
        STD_CONF_FILE_UPLOAD_PROGRESS_VALUE = 63,
        /// <summary>
        /// Values 64 to 66 are the incoming and temporary directory paths and the incoming size
        /// limit. The MB unit appears only in the name and label; with no Type, the kind of number
        /// stored is not recorded here.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_INCOMING_DIRECTORY_PATH", "Incomming directory path")]
        STD_INCOMING_DIRECTORY_PATH = 64,
        [LocalizedDescription("Common_StandardConfiguration_STD_TEMP_DIRECTORY_PATH", "Temporary directory path")]
        STD_TEMP_DIRECTORY_PATH = 65,
        [LocalizedDescription("Common_StandardConfiguration_STD_INCOMING_DIRECTORY_SIZE_LIMIT_IN_MB", "Incoming directory size limit (in MB)")]
        STD_INCOMING_DIRECTORY_SIZE_LIMIT_IN_MB = 66,
        /// <summary>
        /// Values 67 to 69, the device address, user name and password, are each tagged "STRING".
        /// STD_DEVICE_USER_NAME's key is Common_StandardConfiguration_USERNAME, without the STD_
        /// part.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_DEVICE_IP", "Device IP/Address")]
        [Type("STRING")]
        STD_DEVICE_IP = 67,
        [LocalizedDescription("Common_StandardConfiguration_USERNAME", "User name")]
        [Type("STRING")]
        STD_DEVICE_USER_NAME = 68,
        [LocalizedDescription("Common_StandardConfiguration_STD_DEVICE_PASSWORD", "Password")]
        [Type("STRING")]
        STD_DEVICE_PASSWORD = 69,
        [LocalizedDescription("Common_StandardConfiguration_STD_LIST_OF_PHYSICAL_DEVICES", "Physical devices")]
        STD_LIST_OF_PHYSICAL_DEVICES = 70,
        /// <summary>
        /// STD_PRODUCT_VERSION (71) carries the label "Firmware version". STD_HW_VERSION (909),
        /// STD_FPGA_VERSION (968) and the positional CurrentFirmwareVersion and FIRMWARE_VERSION
        /// are all separate members with separate values.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_PRODUCT_VERSION", "Firmware version")]
        [Type("STRING")]
        STD_PRODUCT_VERSION = 71,
        [LocalizedDescription("Common_StandardConfiguration_STD_DEVICE_CONNECTION_STATUS", "Device connection status")]
        STD_DEVICE_CONNECTION_STATUS = 72,
        /// <summary>
        /// STD_PQZ_A2D_NORM_FACTOR (73) is tagged "UINT4", while ChannelA2DFactor further down is
        /// tagged "UINT1". Two similarly named keys therefore record different kind strings and
        /// cannot be handled by one shared rule.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_PQZ_A2D_NORM_FACTORS", "A2D factor")]
        [Type("UINT4")]
        STD_PQZ_A2D_NORM_FACTOR = 73,
        [LocalizedDescription("Common_StandardConfiguration_STD_LIST_OF_PHYSICAL_DEVICES", "G3 devices")]
        STD_LIST_OF_TELBETEC_PHYSICAL_DEVICES = 74,
        [Type("VINT1")]
        STD_LIST_OF_SUPPORTED_TOPOLOGIES = 75,
        /// <summary>
        /// Values 76 to 78 hold the website password, user name and port. The user-name label is
        /// the plain "User name" also used at 68, so the English text alone does not say which key
        /// a screen is showing.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_DEVICE_WEBSITE_PASSWORD", "Website password")]
        STD_DEVICE_WEBSITE_PASSWORD = 76,
        [LocalizedDescription("Common_StandardConfiguration_STD_DEVICE_WEBSITE_USERNAME", "User name")]
        STD_DEVICE_WEBSITE_USERNAME = 77,
        [LocalizedDescription("Common_StandardConfiguration_STD_DEVICE_WEBSITE_PORT", "Website port")]
        STD_DEVICE_WEBSITE_PORT = 78,
        /// <summary>
        /// Values 79 to 98 carry no attributes except 88. Some of the network keys come in plain
        /// and SET_ forms. STD_DEVICE_SUBNET 85 pairs with STD_DEVICE_SET_SUBNET 92, and
        /// STD_DEVICE_LAN_GATEWAY 86 with STD_DEVICE_SET_LAN_GATEWAY 93, each 7 apart.
        /// STD_DEVICE_CONFIG_IP 87 and STD_DEVICE_SET_IP 91 are only 4 apart, so no single offset
        /// links the pairs.
        /// </summary>
        STD_DEVICE_SET_MANUAL_TIME_UTC = 79,
        STD_DEVICE_GET_MANUAL_TIME_UTC = 80,
        STD_TIME_SYNC_MODE = 81,
        STD_DEVICE_SIGNAL_STATUS = 82,
        STD_PQZ_ENABLED = 83,
        STD_DEVICE_IS_DHCP_AUTO = 84,
        STD_DEVICE_SUBNET = 85,
        STD_DEVICE_LAN_GATEWAY = 86,
        STD_DEVICE_CONFIG_IP = 87,
        /// <summary>
        /// STD_DEVICE_ENABLE_SECURE_COMMUNICATION (88) is the only member between 79 and 98 with an
        /// attribute. A loop that collects labels across that range would find exactly one.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_DEVICE_ENABLE_SECURE_COMMUNICATION", "Enable secure communication")]
        STD_DEVICE_ENABLE_SECURE_COMMUNICATION = 88,
        STD_ENERGY_ON_TIME = 89,
        STD_ENERGY_DSP_ON_TIME = 90,
        STD_DEVICE_SET_IP = 91,
        STD_DEVICE_SET_SUBNET = 92,
        STD_DEVICE_SET_LAN_GATEWAY = 93,
        STD_DEVICE_ENABLE_3_SEC_CALC = 94,
        STD_ADD_ALL_RECORDS = 95,
        /// <summary>
        /// SMTP keys are split across the list: STD_SMTP_SERVER is 96, while STD_SMTP_USERNAME sits
        /// at 951, after STD_LAN2_GATEWAY. The email keys STD_EMAIL_SMTP_GATEWAY and
        /// STD_EMAIL_SMTP_PORT are 822 and 823. Grouping by name does not follow grouping by
        /// number.
        /// </summary>
        STD_SMTP_SERVER = 96,
        STD_DEVICE_TIME_ZONE_OFFSET_IN_MIN = 97,
        STD_DEVICE_TIME_DST_OFFSET = 98,
        STD_PQZ_CUSTOM_PATH = 99,
        /// <summary>
        /// STD_61850_IEDNAME, STD_61850_APN and STD_61850_UPLOAD_CID take 100 to 102. A C# name
        /// cannot start with a digit, so a name built around a number needs a letter or underscore
        /// first, as in _269_Phase much further down.
        /// </summary>
        STD_61850_IEDNAME = 100,
        STD_61850_APN = 101,
        STD_61850_UPLOAD_CID = 102,
        STD_NUM_VIRTUAL_DIGITALS = 103,
        STD_EXTERNAL_PARAMETER_FILE_PROCEDURE = 104,
        STD_EXTERNAL_PARAMETER_APPLY_FILE_MESSAGE = 105,
        STD_MASKED_GENERAL_ERRORS = 106,
        STD_MASKED_GENERAL_WARNINGS = 107,
        STD_PQZ_STATUS = 108,
        /// <summary>
        /// STD_G5_CARDS_TYPES is 109 and STD_DOWNLOAD_CONF_FAMILY 110, so the five slot keys run
        /// 111 to 115 and each slot number is the value minus 110; STD_GET_SLOT_3_CARD_TYPE is 113.
        /// The next value, 116, is already STD_G5_PARRWORDS_CODES. A sixth slot key would have to
        /// be placed elsewhere, or it would duplicate 116.
        /// </summary>
        STD_G5_CARDS_TYPES = 109,
        STD_DOWNLOAD_CONF_FAMILY = 110,
        STD_GET_SLOT_1_CARD_TYPE = 111,
        STD_GET_SLOT_2_CARD_TYPE = 112,
        STD_GET_SLOT_3_CARD_TYPE = 113,
        STD_GET_SLOT_4_CARD_TYPE = 114,
        STD_GET_SLOT_5_CARD_TYPE = 115,
        STD_G5_PARRWORDS_CODES = 116,
        STD_G5_PASSWORDS = 117,
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_STATUS", "Server status")]
        [Type("UINT1")]
        STD_SERVER_STATUS = 118,
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_GUID", "Server status")]
        [Type("STRING")]
        STD_SERVER_GUID = 119,
        /// <summary>
        /// Values 120 to 123 are the master admin password, user name, salt and mail, and only the
        /// first two carry labels. MasterAdminPassword, MasterAdminUserName, MasterAdminSalt and
        /// MasterAdminMail near the end are separate positional members. Only their names link them
        /// to these four; their values do not.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_MASTER_ADMIN_PASSWORD", "Server master admin password")]
        STD_SERVER_MASTER_ADMIN_PASSWORD = 120,
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_MASTER_ADMIN_PASSWORD", "Server master admin user name")]
        STD_SERVER_MASTER_ADMIN_USER_NAME = 121,
        STD_SERVER_MASTER_ADMIN_SALT = 122,
        STD_SERVER_MASTER_ADMIN_USER_MAIL = 123,
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_PASSWORD_IS_MASTER_ADMIN", "Is master admin password")]
        STD_SERVER_PASSWORD_IS_MASTER_ADMIN = 124,
        /// <summary>
        /// The Active Directory user name and password are 125 and 126, and the users and groups
        /// base DNs are 135 and 136, with nothing in between linking the two pairs.
        /// ActiveDirectoryUserName, ActiveDirectoryPassword, UsersBaseDN and GroupsBaseDN further
        /// down are separate tagged members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_ACTIVE_DIRECTORY_USER_NAME", "Active directory user name")]
        STD_SERVER_ACTIVE_DIRECTORY_USER_NAME = 125,
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_ACTIVE_DIRECTORY_PASSWORD", "Active directory password")]
        STD_SERVER_ACTIVE_DIRECTORY_PASSWORD = 126,
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_VERSION", "Server version")]
        [Type("STRING")]
        STD_SERVER_VERSION = 127,
        /// <summary>
        /// STD_SERVER_CERTIFICATE (128) and STD_SERVER_CERTIFICATES (129) differ by one trailing
        /// letter and have adjacent values. STD_REMOTE_SERVER_CERTIFICATES follows at 130. Choosing
        /// the wrong one by autocomplete compiles and just yields the neighbouring number.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_CERTIFICATES", "Certificate")]
        STD_SERVER_CERTIFICATE = 128,
        STD_SERVER_CERTIFICATES = 129,
        STD_REMOTE_SERVER_CERTIFICATES = 130,
        /// <summary>
        /// Values 131 to 134 are the server's web settings: an HTTPS switch tagged "BOOL", HTTP and
        /// HTTPS ports tagged "INT4", and a local-server flag tagged "BOOL". HTTPS_ENABLE,
        /// HTTP_PORT, HTTPS_PORT and HTTPPort further down are other members with positional
        /// values; HTTPPort is tagged "STRING".
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_IS_ENABLE_HTTPS", "Is enable https")]
        [Type("BOOL")]
        STD_SERVER_IS_ENABLE_HTTPS = 131,
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_HTTP_PORT", "Http port")]
        [Type("INT4")]
        STD_SERVER_HTTP_PORT = 132,
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_HTTPS_PORT", "Https port")]
        [Type("INT4")]
        STD_SERVER_HTTPS_PORT = 133,
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_LOCAL_SERVER", "Is local server")]
        [Type("BOOL")]
        STD_IS_LOCAL_SERVER = 134,
        /// <summary>
        /// The two base DN keys take 135 and 136 and have no attributes, unlike the labelled
        /// directory user name and password at 125 and 126.
        /// </summary>
        STD_SERVER_ACTIVE_DIRECTORY_USERS_BASE_DN = 135,
        STD_SERVER_ACTIVE_DIRECTORY_GROUPS_BASE_DN = 136,
        /// <summary>
        /// STD_REALEASE_NOTES is 137, STD_RELEASE_NOTES_URI is 716, and a positional RELEASE_NOTES
        /// appears near the end. Each name stands as written, and each has its own value.
        /// </summary>
        STD_REALEASE_NOTES = 137,
        /// <summary>
        /// STD_TOU_ID, STD_TOU_NAME and STD_TOU_LIST take 138 to 140. STD_TOU_CONFIGURATION is far
        /// away at 954, numbered implicitly between the anchors 952 and 980. TOUConfigurationId and
        /// TOU_CONFIGURATIONS are positional members near the end.
        /// </summary>
        STD_TOU_ID = 138,
        STD_TOU_NAME = 139,
        STD_TOU_LIST = 140,
        /// <summary>
        /// Values 141 to 143 cover the certificate white list and two login-session switches. Only
        /// the multi-login switch at 142 has a label.
        /// </summary>
        STD_CERTIFICATE_WHITE_LIST = 141,
        [LocalizedDescription("Common_STD_ENABLE_MULTI_LOG_IN_WITH_SAME_USER", "Enable multi log in with same cradentials")]
        STD_ENABLE_MULTI_LOG_IN_WITH_SAME_USER = 142,
        STD_LOG_OUT_USER_IF_LOGED_IN = 143,
        /// <summary>
        /// Values 144 to 148 describe a remote server: URI, database-exists flag, user name and
        /// password tagged "STRING", and a license-exists flag. Only the credentials carry kind
        /// strings.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_REMOTE_SERVER_URI", "Remote server URL")]
        STD_REMOTE_SERVER_URI = 144,
        [LocalizedDescription("Common_StandardConfiguration_STD_REMOTE_SERVER_DATABASE_EXIST", "Remote server DB exists")]
        STD_REMOTE_SERVER_DATABASE_EXIST = 145,
        [LocalizedDescription("Common_StandardConfiguration_STD_REMOTE_SERVER_USER_NAME", "Remote server username")]
        [Type("STRING")]
        STD_REMOTE_SERVER_USER_NAME = 146,
        [LocalizedDescription("Common_StandardConfiguration_STD_REMOTE_SERVER_PASSWORD", "Remote server password")]
        [Type("STRING")]
        STD_REMOTE_SERVER_PASSWORD = 147,
        [LocalizedDescription("Common_StandardConfiguration_STD_REMOTE_SERVER_IS_LICENSE_EXIST", "Remote server license exists")]
        STD_REMOTE_SERVER_IS_LICENSE_EXIST = 148,
        /// <summary>
        /// Values 149 to 152 are the database type, URL, user name and password. Their labels say
        /// "DB", and the password label is the bare "Password" also used at 69. A label by itself
        /// therefore does not identify one key.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_TYPE", "DB type")]
        STD_DB_TYPE = 149,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_URL", "DB URL")]
        STD_DB_URL = 150,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_USER_NAME", "DB user name")]
        STD_DB_USER_NAME = 151,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_PASSWORD", "Password")]
        STD_DB_PASSWORD = 152,
        /// <summary>
        /// The database time bounds come in start/end pairs, binary at 153 and 154 and historical
        /// at 157 and 158, with the start always first. None of them has a Type, unlike the
        /// "PQZTIME" tags on the task and compliance time keys further down.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_BINARY_DATA_START_TIME", "Binary data start time")]
        STD_DB_BINARY_DATA_START_TIME = 153,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_BINARY_DATA_END_TIME", "Binary data end time")]
        STD_DB_BINARY_DATA_END_TIME = 154,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_SUPPORTED_SERVICES", "Supported services")]
        STD_DB_SUPPORTED_SERVICES = 155,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_VERSION", "DB version")]
        [Type("STRING")]
        STD_DB_VERSION = 156,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_HISTORICAL_DATA_START_TIME", "DB start time")]
        STD_DB_HISTORICAL_DATA_START_TIME = 157,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_HISTORICAL_DATA_END_TIME", "DB end time")]
        STD_DB_HISTORICAL_DATA_END_TIME = 158,
        /// <summary>
        /// Size keys 159 to 163 sit close together. STD_DB_LIMIT_DATA_BY_SIZE_IN_MB (161) and
        /// STD_DB_LIMIT_SIZE_IN_MB (163) differ only by DATA_BY_, are two apart, and carry
        /// different labels. Picking by name needs the full spelling.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_SIZE_IN_USE_IN_MB", "DB size in use (Mb)")]
        STD_DB_SIZE_IN_USE_IN_MB = 159,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_LIMIT_DATA_BY_SIZE_ENABLE", "Is DB limit enabled")]
        STD_DB_LIMIT_DATA_BY_SIZE_ENABLE = 160,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_LIMIT_DATA_BY_SIZE_IN_MB", "DB limit size (Mb)")]
        STD_DB_LIMIT_DATA_BY_SIZE_IN_MB = 161,
        STD_DB_NAMES = 162,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_LIMIT_SIZE_IN_MB", "Limit DB size (Mb)")]
        STD_DB_LIMIT_SIZE_IN_MB = 163,
        /// <summary>
        /// STD_LICENSE_DATA_DURATION_LIMIT_IM_MONTHS (164) is labelled in months. The positional
        /// LICENSE_DATA_DURATION_LIMIT_MONTHS, DB_LICENSE_DURATION_MONTHS (tagged "INT4") and
        /// LicenseDataDurationLimit are separate members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_LICENSE_DATA_DURATION_LIMIT_IM_MONTHS", "License DB limit duration (month)")]
        STD_LICENSE_DATA_DURATION_LIMIT_IM_MONTHS = 164,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_DIRECTORY_PATH", "DB directory path")]
        STD_DB_DIRECTORY_PATH = 165,
        /// <summary>
        /// STD_DB_PERCENTAGE_FOR_DAT_AVAILABILITY (166) is the one database key here tagged
        /// "REAL8". The later AVAILABLE_DATA_PERCENTAGE and DATA_AVALABILITY are also "REAL8",
        /// while STD_TASK_AVAILABLE_DATA_IN_PERCENTS is "REAL4". Percentage keys do not share a
        /// single kind string.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_PERCENTAGE_FOR_DAT_AVAILABILITY", "Data availability")]
        [Type("REAL8")]
        STD_DB_PERCENTAGE_FOR_DAT_AVAILABILITY = 166,
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_USE_SUMMARY_FOR_DATA_AVAILABILITY", "Data availability type")]
        STD_IS_USE_SUMMARY_FOR_DATA_AVAILABILITY = 167,
        /// <summary>
        /// STD_DB_SIZE_LIMIT_DAYS (168) limits by days, while 161 and 163 limit by MB. The unit is
        /// carried only by the name and label text.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_SIZE_LIMIT_DAYS", "DB limit data duration (days):")]
        STD_DB_SIZE_LIMIT_DAYS = 168,
        /// <summary>
        /// STD_DB_CUSTOM_DIRECTORY_PATH (169) has no label and is a separate key from
        /// STD_DB_DIRECTORY_PATH at 165.
        /// </summary>
        STD_DB_CUSTOM_DIRECTORY_PATH = 169,
        [LocalizedDescription("Common_StandardConfiguration_STD_DB_UseWindowsAuth", "Use windows authentication")]
        STD_USE_WINDOWS_AUTH = 170,
        /// <summary>
        /// STD_ENABLE_DATA_ACQUISITION (171) is tagged "BOOL". The positional
        /// DataAcquisitionAndProcessingEnable and DataAcquisitionEnabledDisabled near the end are
        /// untagged separate members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_ENABLE_DATA_ACQUISITION", "Enable data acquisition")]
        [Type("BOOL")]
        STD_ENABLE_DATA_ACQUISITION = 171,
        /// <summary>
        /// Values 172 to 174 are scan order and the two fetch-method keys. The member names say
        /// DATA and FILE, and the labels say "Real time fetch type" and "Data fetch type"; only the
        /// member names fix the values.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_SCAN_ORDER", "File scan order")]
        STD_FILE_SCAN_ORDER = 172,
        [LocalizedDescription("Common_StandardConfiguration_STD_DATA_FETCH_TYPE", "Real time fetch type")]
        STD_FETCH_DATA_METHOD_TYPE = 173,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_FETCH_TYPE", "Data fetch type")]
        STD_FETCH_FILE_METHOD_TYPE = 174,
        /// <summary>
        /// STD_TIME_BETWEEN_SCANS_IN_MINUTES (175) carries its minute unit in the name and in the
        /// label "(min)". No Type records the numeric kind.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_TIME_BETWEEN_SCANS_IN_MINUTES", "Scan files every (min)")]
        STD_TIME_BETWEEN_SCANS_IN_MINUTES = 175,
        /// <summary>
        /// Values 176 to 179 set file download: an enable flag, a range start and end, and a flag
        /// limiting downloads to that range. Start and end are adjacent, start first, as in the
        /// database pairs above.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_DOWNLOAD_ENABLE", "Enable file download")]
        STD_FILE_DOWNLOAD_ENABLE = 176,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_DOWNLOAD_TIME_RANGE_START", "Download start time")]
        STD_FILE_DOWNLOAD_TIME_RANGE_START = 177,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_DOWNLOAD_TIME_RANGE_END", "Download end time")]
        STD_FILE_DOWNLOAD_TIME_RANGE_END = 178,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_DOWNLOAD_IS_LIMIT_TIME_RANGE", "Time range limit")]
        STD_FILE_DOWNLOAD_IS_LIMIT_TIME_RANGE = 179,
        /// <summary>
        /// Values 180 to 184 cover file extension, download rate, download progress, fetcher status
        /// and FTP error, each with a label and no kind string.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_EXTENSION", "File extension")]
        STD_FILE_EXTENSION = 180,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_DOWNLOAD_AVERAGE_DOWNLOAD_BYTES_PER_SECOND", "Download rate (bytes/sec)")]
        STD_FILE_DOWNLOAD_AVERAGE_DOWNLOAD_BYTES_PER_SECOND = 181,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_DOWNLOAD_PROGRESS", "File download progress")]
        STD_FILE_DOWNLOAD_PROGRESS = 182,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_DOWNLOAD_PROGRESS", "File download progress")]
        STD_FILE_FETCHER_STATUS = 183,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_FETCHER_FTP_ERROR", "File fetcher error")]
        STD_FILE_FETCHER_FTP_ERROR = 184,
        /// <summary>
        /// Values 185 to 191 continue file fetching. There is a wait time in minutes and a download
        /// directory, then FTP user name, password and port at 187 to 189, then a maximum file
        /// count and a maximum duration with no labels.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_TIME_TO_WAIT_FOR_DOWNLOAD_IN_MINUTES", "Time between downloads (in min)")]
        STD_TIME_TO_WAIT_FOR_DOWNLOAD_IN_MINUTES = 185,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_DOWNLOAD_DIRECTORY_PATH", "File source download directory path")]
        STD_FILE_DOWNLOAD_DIRECTORY_PATH = 186,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_FETCHER_FTP_USER_NAME", "FTP User name")]
        STD_FILE_FETCHER_FTP_USER_NAME = 187,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_FETCHER_FTP_PASSWORD", "FTP Password")]
        STD_FILE_FETCHER_FTP_PASSWORD = 188,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_FETCHER_FTP_PORT", "FTP Port")]
        STD_FILE_FETCHER_FTP_PORT = 189,
        STD_FILE_FETCHER_MAX_NUMBER_OF_FILES_TO_DOWNLOAD = 190,
        STD_FILE_FETCHER_MAX_DOWNLOADING_DURATION_IN_MINUTES = 191,
        /// <summary>
        /// STD_LIMIT_DOWNLOAD_SCHEDULE_ENABLE (192) and STD_LIMIT_DOWNLOAD_SCHEDULE (193) put the
        /// flag before the value. ENABLE_DOWNLOAD_SCHEDULE (tagged "BOOL") and DOWNLOAD_SCHEDULE
        /// and DownloadSchedule (both "STRING") further down are separate members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_LIMIT_DOWNLOAD_SCHEDULE_ENABLE", "Enable download schedule")]
        STD_LIMIT_DOWNLOAD_SCHEDULE_ENABLE = 192,
        [LocalizedDescription("Common_StandardConfiguration_STD_LIMIT_DOWNLOAD_SCHEDULE", "Download schedule")]
        STD_LIMIT_DOWNLOAD_SCHEDULE = 193,
        /// <summary>
        /// Values 194 to 199 carry no attributes. STD_APPEND_DONLOADED_FILE_PATH keeps its spelling
        /// as written, and a member's name is what ToString returns.
        /// </summary>
        STD_APPEND_DONLOADED_FILE_PATH = 194,
        STD_FILE_PATH = 195,
        STD_FTP_ADD_SLASH_AT_END_OF_PATH = 196,
        STD_USE_FILE_FETCHER_FOR_VALIDATE_CONNECTION = 197,
        [LocalizedDescription("Common_StandardConfiguration_STD_LAST_DOWNLOADED_FILENAME", "Last downloaded file name")]
        STD_LAST_DOWNLOADED_FILENAME = 198,
        STD_MAX_NUMBER_OF_FILES = 199,
        /// <summary>
        /// Fetching settings come in enable/interval pairs. Configuration is 200 and 201, PQZ base
        /// data 203 and 204, historical 205 and 206, and events 209 and 210, with the enable key
        /// first and the interval key one above it. STD_LAST_CONFIGURATION_UPDATE_TIME at 202
        /// interrupts the run.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_ENABLE_FETCHING_CONFIGURATION", "Enable fetching configuration")]
        STD_ENABLE_FETCHING_CONFIGURATION = 200,
        [LocalizedDescription("Common_StandardConfiguration_STD_TIME_BETWEEN_FETCH_CONFIGURATION_IN_MINUTES", "Fetch unit configuration every (min)")]
        STD_TIME_BETWEEN_FETCH_CONFIGURATION_IN_MINUTES = 201,
        [LocalizedDescription("Common_StandardConfiguration_STD_LAST_CONFIGURATION_UPDATE_TIME", "Last configuration time update")]
        STD_LAST_CONFIGURATION_UPDATE_TIME = 202,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENABLE_FETCHING_PQZ_BASE_DATA", "Enable fetching PQZ data")]
        STD_ENABLE_FETCHING_PQZ_BASE_DATA = 203,
        [LocalizedDescription("Common_StandardConfiguration_STD_TIME_BETWEEN_FETCH_PQZ_BASE_DATA_IN_MINUTES", "A time between base data fetching (in min)")]
        STD_TIME_BETWEEN_FETCH_PQZ_BASE_DATA_IN_MINUTES = 204,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENABLE_FETCHING_HISTORICAL_DATA", "Enable historical data fetching")]
        [Type("BOOL")]
        STD_ENABLE_FETCHING_HISTORICAL_DATA = 205,
        [LocalizedDescription("Common_StandardConfiguration_STD_TIME_BETWEEN_FETCH_HISTORICAL_DATA_IN_MINUTES", "Fetch historical data every (min)")]
        [Type("REAL8")]
        STD_TIME_BETWEEN_FETCH_HISTORICAL_DATA_IN_MINUTES = 206,
        /// <summary>
        /// For instant data the interval key (207) comes before its enable key (208), the reverse
        /// of the other pairs. Finding an interval by adding 1 to its enable key works for
        /// configuration, PQZ, historical and events, but not here.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_TIME_BETWEEN_FETCH_INSTANT_DATA_SAMPLES_IN_SECONDS", "Fetch data every (sec)")]
        STD_TIME_BETWEEN_FETCH_INSTANT_DATA_IN_SECONDS = 207,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENABLE_FETCHING_INSTANCE_DATA", "Enable fetching instance data")]
        [Type("BOOL")]
        STD_ENABLE_FETCHING_INSTANT_DATA = 208,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENABLE_FETCHING_EVENTS", "Enable fetching events")]
        STD_ENABLE_FETCHING_EVENTS = 209,
        [LocalizedDescription("Common_StandardConfiguration_STD_TIME_BETWEEN_FETCH_EVENTS_IN_MINUTES", "Fetch events every (min)")]
        STD_TIME_BETWEEN_FETCH_EVENTS_IN_MINUTES = 210,
        [LocalizedDescription("Common_StandardConfiguration_STD_FETCHING_DATA_IS_SUPPORT_MULTIPLE_FTP_CONNECTIONS", "Allow files download while scanning with multiple FTP connections")]
        STD_FETCHING_DATA_IS_SUPPORT_MULTIPLE_FTP_CONNECTIONS = 211,
        /// <summary>
        /// Values 212 to 217 cover sync intervals. STD_SUPPORTED_SYNC_INTERVALS (213) is tagged
        /// "VSTRING", and the others carry no kind string.
        /// </summary>
        STD_SYNC_INTERVAL = 212,
        [Type("VSTRING")]
        STD_SUPPORTED_SYNC_INTERVALS = 213,
        /// <summary>
        /// STD_PRM_CODE_PQZ_STATUS (214) and STD_PRM_CODE_PQZ_ENABLED (215) are separate members
        /// from STD_PQZ_STATUS (108) and STD_PQZ_ENABLED (83). The PRM_CODE_ prefix is part of the
        /// name, and the values are unrelated.
        /// </summary>
        STD_PRM_CODE_PQZ_STATUS = 214,
        STD_PRM_CODE_PQZ_ENABLED = 215,
        STD_GET_ALL_PARAMETERS_NOT_CALCULATE_BY_SERVER = 216,
        STD_DEFAULT_SYNC_FOR_FECH_DATA_IN_MINUTE = 217,
        /// <summary>
        /// Values 218 to 222 mix labelled settings, local timestamps, reattempt count and
        /// certificate-authority validation, with unlabelled flags. None carries a kind string.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_COMP_SAVE_DATA_IN_LOCAL_TIME", "Use local timestamp")]
        STD_IS_COMP_SAVE_DATA_IN_LOCAL_TIME = 218,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENABLE_FETCHING_NUMBER_OF_REATTEMPTS", "Number of connection reattempts")]
        STD_ENABLE_FETCHING_NUMBER_OF_REATTEMPTS = 219,
        STD_IS_ENERGY_VALUES_FECH_DATA_WITHOUT_COUNTERS = 220,
        [LocalizedDescription("Common_StandardConfiguration_STD_VALIDATE_CERTIFICATE_AUTHORITY", "Validate certificate authority")]
        STD_VALIDATE_CERTIFICATE_AUTHORITY = 221,
        STD_FETCH_EVENTS_WITH_FILE_GATEWAY = 222,
        /// <summary>
        /// Values 223 to 229 describe file processing: the enable switch, an overlap rule, protocol
        /// name, number of files, ratio, current file name and current file progress, each with a
        /// label.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_PROCESS_ENABLE", "Enable file process")]
        STD_FILE_PROCESS_ENABLE = 223,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_PROCESS_BINARY_OVERLAP_USE_NEWEST", "Override existing database records with the newest data")]
        STD_FILE_PROCESS_BINARY_OVERLAP_USE_NEWEST = 224,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_PROCESS_PQZ_PROTOCOL_NAME", "Data files protocol name")]
        STD_FILE_PROCESS_PQZ_PROTOCOL_NAME = 225,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_PROCESS_NUMBER_OF_FILE_TO_PROCESS", "Number of files in process")]
        STD_FILE_PROCESS_NUMBER_OF_FILE_TO_PROCESS = 226,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_PROCESS_PROCESSING_RATIO", "Processing ratio")]
        STD_FILE_PROCESS_PROCESSING_RATIO = 227,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_PROCESS_CURRENT_PROCESS_FILENAME", "Currently processed file name")]
        STD_FILE_PROCESS_CURRENT_PROCESS_FILENAME = 228,
        [LocalizedDescription("Common_StandardConfiguration_STD_FILE_PROCESS_FILE_CURRENT_PROCESS_FILE_PROGRESS", "Process file progress")]
        STD_FILE_PROCESS_FILE_CURRENT_PROCESS_FILE_PROGRESS = 229,
        /// <summary>
        /// Values 230 to 234 carry no attributes. STD_FILE_PROCESS_FILE_LAST_POSITION (231) and
        /// STD_FILE_PROCESS_FILE_NAME_TO_LAST_POSITION (232) are adjacent, position first.
        /// </summary>
        STD_USE_GATEWAY_TO_FETCH_WITH_FTP = 230,
        STD_FILE_PROCESS_FILE_LAST_POSITION = 231,
        STD_FILE_PROCESS_FILE_NAME_TO_LAST_POSITION = 232,
        STD_SKIP_STAGE_1_CALCULATION = 233,
        STD_CALCULATE_ENERGY_FROM_ENERGY_COUNTERS = 234,
        /// <summary>
        /// Historical processing runs from 235 to 240: the enable switch, progress, a calculating
        /// flag, estimated time left in seconds, state and a finished flag. All are labelled and
        /// none is typed.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_HISTORICAL_DATA_ENABLE_PROCESSING", "Enable historical processing")]
        STD_HISTORICAL_DATA_ENABLE_PROCESSING = 235,
        [LocalizedDescription("Common_StandardConfiguration_STD_HISTORICAL_DATA_CALCULATION_PROGRESS", "Calculation progress")]
        STD_HISTORICAL_DATA_CALCULATION_PROGRESS = 236,
        [LocalizedDescription("Common_STD_HISTORICAL_DATA_IS_HISTORICAL_DATA_CALCULATING", "Is historical data calculated")]
        STD_HISTORICAL_DATA_IS_HISTORICAL_DATA_CALCULATING = 237,
        [LocalizedDescription("Common_STD_HISTORICAL_DATA_ESTIMATED_CALCULATION_TIME_LEFT_IN_SECONDS", "An estimated calculation time (in sec)")]
        STD_HISTORICAL_DATA_ESTIMATED_CALCULATION_TIME_LEFT_IN_SECONDS = 238,
        [LocalizedDescription("Common_StandardConfiguration_STD_HISTORICAL_DATA_ESTIMATED_CALCULATION_TIME_LEFT_IN_SECONDS", "Historicat data calculate state")]
        STD_HISTORICAL_DATA_CALCULATION_STATE = 239,
        [LocalizedDescription("Common_StandardConfiguration_STD_HISTORICAL_DATA_IS_COMPONENT_FINSIHED_CALCULATE", "Is calculation finished")]
        STD_HISTORICAL_DATA_IS_COMPONENT_FINSIHED_CALCULATE = 240,
        /// <summary>
        /// The start and end time lists, 241 and 242, are both tagged "VINT8". The positional
        /// StartTimeList and EndTimeList far below are tagged "VINT8" too but are separate members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_HISTORICAL_DATA_START_TIME_LIST", "List of start times to calculate historical data.")]
        [Type("VINT8")]
        STD_HISTORICAL_DATA_START_TIME_LIST = 241,
        [LocalizedDescription("Common_StandardConfiguration_STD_HISTORICAL_DATA_START_TIME_LIST", "List of end times to calculate historical data.")]
        [Type("VINT8")]
        STD_HISTORICAL_DATA_END_TIME_LIST = 242,
        /// <summary>
        /// Values 243 and 244 are two unlabelled historical switches, ending the historical block
        /// before compliance begins at 245.
        /// </summary>
        STD_BUILD_1_MINUTE_SYNC_FROM_HISTORICAL_DATA = 243,
        STD_RECALC_EVENTS_COMPLIANCE_WHEN_HISTORICAL_DATA_INSERT = 244,
        /// <summary>
        /// Compliance keys run from 245 to 270. Here the Type attribute is written before
        /// LocalizedDescription. Attribute order on a member changes nothing about its value, and
        /// reading one attribute by type does not depend on where it sits.
        /// </summary>
        [Type("VSTRING")]
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_FULL_SUMMARY", "Compliance full summary")]
        STD_COMPLIANCE_FULL_SUMMARY = 245,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_ONLY_CHAPTERS_SUMMARY", "Only chapter summary")]
        STD_COMPLIANCE_ONLY_CHAPTERS_SUMMARY = 246,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_SUPPORTED", "Compliance supported")]
        STD_COMPLIANCE_SUPPORTED = 247,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_RUNNING", "Running compliance")]
        STD_COMPLIANCE_RUNNING = 248,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_EVALUATION_PERIOD", "Compliance evaluation period")]
        STD_COMPLIANCE_EVALUATION_PERIOD = 249,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_DELAY_IN_MIN", "Compliance delay (in min)")]
        STD_COMPLIANCE_DELAY_IN_MIN = 250,
        /// <summary>
        /// STD_COMPLIANCE_START_TIME (251) and STD_COMPLIANCE_END_TIME (252) are tagged "PQZTIME",
        /// start first. The same kind string appears on many later time keys, such as
        /// STD_TASK_START_TIME and STD_TASK_END_TIME.
        /// </summary>
        [Type("PQZTIME")]
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_START_TIME", "Compliance start time")]
        STD_COMPLIANCE_START_TIME = 251,
        [Type("PQZTIME")]
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_END_TIME", "Compliance end time")]
        STD_COMPLIANCE_END_TIME = 252,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_CODE", "Compliance code")]
        STD_COMPLIANCE_CODE = 253,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_DEFINITION", "Compliance definition")]
        STD_COMPLIANCE_DEFINITION = 254,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_IS_ONLY_FOR_CHAPTER_SUMMARY", "Only chapter summary")]
        STD_COMPLIANCE_IS_ONLY_FOR_CHAPTER_SUMMARY = 255,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_LAST_COMPLIANCES_CHAPTER_SUMMARY", "Last compliance chapter summary")]
        STD_COMPLIANCE_LAST_COMPLIANCES_CHAPTER_SUMMARY = 256,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_PRM_SELECTION", "PRM selection")]
        STD_COMPLIANCE_PRM_SELECTION = 257,
        /// <summary>
        /// STD_COMPLIANCES_AND_CHAPTERS_CODES (258) has no attributes; the labelled compliance keys
        /// resume at 259.
        /// </summary>
        STD_COMPLIANCES_AND_CHAPTERS_CODES = 258,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_CALCULATION_TYPE", "Calculation type")]
        STD_COMPLIANCE_CALCULATION_TYPE = 259,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_CONFIGURATION_PARAMETERS", "Configuration parameters")]
        STD_COMPLIANCE_CONFIGURATION_PARAMETERS = 260,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_MEASUREMENT_PARAMETERS", "Measurments parameters")]
        STD_COMPLIANCE_MEASUREMENT_PARAMETERS = 261,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_EVENT_LIST", "Compliance events")]
        STD_COMPLIANCE_EVENT_LIST = 262,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPLIANCE_IS_COMP_OF_GENERATION_TYPE", "Generation equipment")]
        STD_COMPLIANCE_IS_COMP_OF_GENERATION_TYPE = 263,
        /// <summary>
        /// Values 264 to 270 are unlabelled compliance and event-class keys.
        /// STD_IS_CALC_COMPLIANCE_TAIL closes the compliance block at 270, before the recalc flags
        /// begin.
        /// </summary>
        STD_COMPLIANCE_PRM_DESC_MAP = 264,
        STD_COMPLIANCE_IS_SYNC_NEEDED = 265,
        STD_COMPLIANCE_IS_BUILD_REPORT_FOR_EACH_EVALUATION = 266,
        STD_COMPLIANCE_CONF_ID = 267,
        STD_COMPLIANCE_ADDITIONAL_INFO = 268,
        STD_EVENT_CLASS_TO_CONF_ID = 269,
        STD_IS_CALC_COMPLIANCE_TAIL = 270,
        /// <summary>
        /// The recalc flags at 271 to 273 are labelled only "Resolution 1", "Events" and
        /// "Compliance". The member names carry the context the short labels leave out.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_RECALC_RESOLUTION1", "Resolution 1")]
        STD_IS_RECALC_RESOLUTION1 = 271,
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_RECALC_EVENTS", "Events")]
        STD_IS_RECALC_EVENTS = 272,
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_RECALC_COMPLIANCE", "Compliance")]
        STD_IS_RECALC_COMPLIANCE = 273,
        /// <summary>
        /// Values 274 to 278 are recalc and refetch lists: parameters to recalc, to refetch and to
        /// clear and delete, then compliances and events to recalc. DATA_FETCHER_RECALCULATE_ and
        /// HistoricalEventRecalc members far below are separate positional keys.
        /// </summary>
        STD_PRMS_FOR_RECALC = 274,
        STD_PRMS_FOR_REFETCH = 275,
        STD_PRMS_FOR_NON_AND_DELETE = 276,
        STD_COMPLIANCE_FOR_RECALC = 277,
        STD_EVENTS_FOR_RECALC = 278,
        /// <summary>
        /// Values 279 to 282 are tagged "BOOL", except STD_IS_IN_DELETE_DATA_STATUS at 280, which
        /// has no attribute.
        /// </summary>
        [Type("BOOL")]
        STD_IS_DELETE_SYSTEM_EVENTS = 279,
        STD_IS_IN_DELETE_DATA_STATUS = 280,
        [Type("BOOL")]
        STD_IS_SUMMARY_EXISTS = 281,
        [Type("BOOL")]
        STD_IS_GENERATED_BY_SERVER = 282,
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_ACTIVE_RECALC_IN_VIRTUAL_COMP", "Active recalc in virtual component")]
        STD_IS_ACTIVE_RECALC_IN_VIRTUAL_COMP = 283,
        /// <summary>
        /// Channel keys start at 284 with STD_ENABLED tagged "BOOL". STD_ENABLED and STD_SOURCE
        /// (285) share the key string Common_StandardConfiguration_STD_SOURCE but have different
        /// labels.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_SOURCE", "Is channel enable")]
        [Type("BOOL")]
        STD_ENABLED = 284,
        [LocalizedDescription("Common_StandardConfiguration_STD_SOURCE", "Source")]
        STD_SOURCE = 285,
        /// <summary>
        /// STD_NETWORK (286) and STD_FEEDER (287) are tagged "UINT4". So are the positional
        /// FeederNumber, NetworkNumber, FEEDER_ID, FeederId, NETWORK_ID and INT32_FEEDER_ID further
        /// down. Where feeder and network keys carry a kind, it is this one.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_NETWORK", "Network")]
        [Type("UINT4")]
        STD_NETWORK = 286,
        [LocalizedDescription("Common_StandardConfiguration_STD_FEEDER", "Feeder")]
        [Type("UINT4")]
        STD_FEEDER = 287,
        /// <summary>
        /// STD_TAG (288) and STD_TYPE (289) are tagged "INT1". The positional ChannelTag,
        /// ELECTRICAL_CHANNEL_TAG, TAGS and CHANNEL_TYPE are tagged "UINT1", so tag-like keys do
        /// not share one kind string.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_TAG", "Tag")]
        [Type("INT1")]
        STD_TAG = 288,
        [LocalizedDescription("Common_StandardConfiguration_STD_TYPE", "Type")]
        [Type("INT1")]
        STD_TYPE = 289,
        [LocalizedDescription("Common_StandardConfiguration_STD_NOMINAL", "Nominal")]
        [Type("REAL8")]
        STD_NOMINAL = 290,
        /// <summary>
        /// Values 291 to 294 cover wave peak, two DC offsets and channel count, each labelled and
        /// untyped. STD_NOMINAL above is the only "REAL8" key in this group.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_NOMINAL_WAVE_PEAK", "Nominal wawe peak")]
        STD_NOMINAL_WAVE_PEAK = 291,
        [LocalizedDescription("Common_StandardConfiguration_STD_PQZ_DC_OFFSET", "DC offset")]
        STD_PQZ_DC_OFFSET = 292,
        /// <summary>
        /// STD_CALIBRATION_DC_OFFSET (293) differs from STD_PQZ_DC_OFFSET (292) and
        /// STD_MANUAL_DC_OFFSET (339), and the last two share the label "DC offset". DCOffset,
        /// ChannelDCOffset and DCOffsetAdjustment further down are separate positional members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_CALIBRATION_DC_OFFSET_CH_", "Calibration DC offset")]
        STD_CALIBRATION_DC_OFFSET = 293,
        [LocalizedDescription("Common_StandardConfiguration_STD_NUMCH", "Number of channel")]
        STD_NUMCH = 294,
        [LocalizedDescription("Common_StandardConfiguration_STD_FEEDER_TOPOLOGY", "Feeder topology")]
        [Type("INT1")]
        STD_FEEDER_TOPOLOGY = 295,
        [LocalizedDescription("Common_StandardConfiguration_STD_PQZIP_TYPE", "PQZIP type")]
        [Type("INT1")]
        STD_PQZIP_TYPE = 296,
        [LocalizedDescription("Common_StandardConfiguration_STD_PQZ_MULT_FACTOR", "Multifactor")]
        [Type("REAL4")]
        STD_PQZ_MULT_FACTOR = 297,
        [LocalizedDescription("Common_StandardConfiguration_STD_PQZ_V_I_MULT_FACTOR", "V/I Multifactor")]
        STD_PQZ_V_I_MULT_FACTOR = 298,
        [LocalizedDescription("Common_StandardConfiguration_STD_CALIBRATION_MULT_FACTOR", "Calibrtaion mult factor")]
        STD_CALIBRATION_MULT_FACTOR = 299,
        /// <summary>
        /// STD_NOMINAL_FREQUENCY (300) is tagged "REAL8". Later frequency keys that carry a Type
        /// use "REAL8" as well, among them C_PREF_INCOMING_SIGNAL_FREQUENCY, Frequency, FREQUENCY
        /// and NetworkNominalFrequency.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_NOMINAL_FREQUENCY", "Nominal frequency (Hz)")]
        [Type("REAL8")]
        STD_NOMINAL_FREQUENCY = 300,
        /// <summary>
        /// STD_PHY_ID (301) is tagged "UINT2", while PHYSICAL_CHANNEL_ID is "UINT4". The
        /// physical-ID keys do not share a kind string.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_PHY_ID", "Physical ID")]
        [Type("UINT2")]
        STD_PHY_ID = 301,
        /// <summary>
        /// The virtual-channel keys come in three runs of four, A to D: coefficients 302 to 305,
        /// IDs 306 to 309 and component guids 310 to 313. Each run starts 4 above the last, so
        /// letter index n in run r has value 302 + 4r + n; STD_VIR_ID_C is 302 + 4 + 2 = 308.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_COEF_A", "Virtual coefficient A")]
        [Type("REAL4")]
        STD_VIR_COEF_A = 302,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_COEF_B", "Virtual coefficient B")]
        [Type("REAL4")]
        STD_VIR_COEF_B = 303,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_COEF_C", "Virtual coefficient C")]
        STD_VIR_COEF_C = 304,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_COEF_D", "Virtual coefficient D")]
        STD_VIR_COEF_D = 305,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_ID_A", "Virtual ID A")]
        [Type("UINT4")]
        STD_VIR_ID_A = 306,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_ID_B", "Virtual ID B")]
        [Type("UINT4")]
        STD_VIR_ID_B = 307,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_ID_C", "Virtual ID C")]
        STD_VIR_ID_C = 308,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_ID_D", "Virtual ID D")]
        STD_VIR_ID_D = 309,
        /// <summary>
        /// STD_VIR_COMP_A to STD_VIR_COMP_D (310 to 313) are labelled as component guids.
        /// STD_VIR_COMP at 1021 is a separate, implicitly numbered member whose name lacks the
        /// letter.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_COMP_A", "Component guid A")]
        STD_VIR_COMP_A = 310,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_COMP_B", "Component guid B")]
        STD_VIR_COMP_B = 311,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_COMP_C", "Component guid C")]
        STD_VIR_COMP_C = 312,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_COMP_D", "Component guid D")]
        STD_VIR_COMP_D = 313,
        /// <summary>
        /// Values 314 to 318 are virtual-feeder and feeder-network lookups.
        /// STD_GET_NETWORK_ID_MOST_UPDATED (316) and STD_GET_NETWORK_ID_BY_TIME (317) are adjacent,
        /// so the most-updated form is the lower value.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_FEEDER_ACTUAL_FEEDER", "Actual feeder of virtual feeder")]
        STD_VIR_FEEDER_ACTUAL_FEEDER = 314,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIR_FEEDER_COMP", "Component guid of virtual feeder")]
        STD_VIR_FEEDER_COMP = 315,
        [LocalizedDescription("Common_StandardConfiguration_STD_GET_NETWORK_ID_MOST_UPDATED", "Get most updated network id of feeder ")]
        STD_GET_NETWORK_ID_MOST_UPDATED = 316,
        [LocalizedDescription("Common_StandardConfiguration_STD_GET_NETWORK_ID_BY_TIME", "Get most list network id of feeder by time")]
        STD_GET_NETWORK_ID_BY_TIME = 317,
        [LocalizedDescription("Common_StandardConfiguration_STD_GET_FEEDER_TO_NETWORK", "Get the network to each feeder")]
        STD_GET_FEEDER_TO_NETWORK = 318,
        /// <summary>
        /// STD_MAIN_RATIO_PRI and STD_MAIN_RATIO_SEC (319, 320) are tagged "REAL4", while
        /// STD_AUX_RATIO_PRI and STD_AUX_RATIO_SEC (321, 322) carry no kind. In both pairs the
        /// primary key is one below the secondary.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_MAIN_RATIO_PRI", "Main ratio PRI")]
        [Type("REAL4")]
        STD_MAIN_RATIO_PRI = 319,
        [LocalizedDescription("Common_StandardConfiguration_STD_MAIN_RATIO_SEC", "Main ratio SEC")]
        [Type("REAL4")]
        STD_MAIN_RATIO_SEC = 320,
        [LocalizedDescription("Common_StandardConfiguration_STD_AUX_RATIO_PRI", "Aux ratio PRI")]
        STD_AUX_RATIO_PRI = 321,
        [LocalizedDescription("Common_StandardConfiguration_STD_AUX_RATIO_SEC", "Aux ratio SEC")]
        STD_AUX_RATIO_SEC = 322,
        /// <summary>
        /// Values 323 to 327 are labelled as "All" channel selections: analog IO, voltage physical,
        /// current physical, all physical and all virtual. They are plain keys, not flag bits; the
        /// enum has no [Flags] attribute, so they cannot be combined with |.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_ANALOG_ALL", "All analog IO channels")]
        STD_ANALOG_ALL = 323,
        [LocalizedDescription("Common_StandardConfiguration_STD_PHYSICAL_VOLTAGE_ALL", "All voltage physical channels")]
        STD_PHYSICAL_VOLTAGE_ALL = 324,
        [LocalizedDescription("Common_StandardConfiguration_STD_PHYSICAL_CURRENT_ALL", "All current physical channels")]
        STD_PHYSICAL_CURRENT_ALL = 325,
        [LocalizedDescription("Common_StandardConfiguration_STD_PHYSICAL_ALL", "All physical channels")]
        STD_PHYSICAL_ALL = 326,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIRTUAL_ALL", "All virtuals channels")]
        STD_VIRTUAL_ALL = 327,
        /// <summary>
        /// Analog conversion runs from 328 to 335. The unit name is "STRING", and the input min and
        /// max (329, 330) and converted min and max (331, 332) are all "REAL4". Further down,
        /// ANALOG_ORIGINAL_RANGE_VALUE_LOW/HIGH and ANALOG_TARGET_RANGE_VALUE_LOW/HIGH are also
        /// "REAL4".
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_AN_CONV_UNITS_NAME", "Channel units")]
        [Type("STRING")]
        STD_AN_CONV_UNITS_NAME = 328,
        [LocalizedDescription("Common_StandardConfiguration_STD_AN_MIN", "Minimum value range for initial values before conversion of analog channel")]
        [Type("REAL4")]
        STD_AN_MIN = 329,
        [LocalizedDescription("Common_StandardConfiguration_STD_AN_MAX", "Maximum value range for initial values before conversion of analog channel")]
        [Type("REAL4")]
        STD_AN_MAX = 330,
        [LocalizedDescription("Common_StandardConfiguration_STD_AN_CONV_UNITS_MIN", "Minimum value for converted range of analog channel")]
        [Type("REAL4")]
        STD_AN_CONV_UNITS_MIN = 331,
        [LocalizedDescription("Common_StandardConfiguration_STD_AN_CONV_UNITS_MAX", "Maximum value for converted range of analog channel")]
        [Type("REAL4")]
        STD_AN_CONV_UNITS_MAX = 332,
        /// <summary>
        /// Values 333 to 335 are clamp type, resolution and round type. ANALOG_ROUND_TYPE and
        /// ROUND_TYPE further down are tagged "UINT1" and are separate members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_AUX_TYPE", "Clamp type")]
        STD_AUX_TYPE = 333,
        [LocalizedDescription("Common_StandardConfiguration_STD_AN_RESOLUTION ", "The analog resolution")]
        STD_AN_RESOLUTION = 334,
        [LocalizedDescription("Common_StandardConfiguration_STD_AN_ROUND_TYPE ", "How to round the converted data")]
        STD_AN_ROUND_TYPE = 335,
        /// <summary>
        /// Values 336 to 339 are phase factor, harmonic count, phase shift and manual DC offset.
        /// Only the last two carry labels.
        /// </summary>
        STD_PHASE_FACTOR = 336,
        STD_NUMBER_OF_HARMONICS = 337,
        [LocalizedDescription("Common_StandardConfiguration_STD_PHASE_SHIFT", "Phase shift")]
        STD_PHASE_SHIFT = 338,
        [LocalizedDescription("Common_StandardConfiguration_STD_MANUAL_DC_OFFSET", "DC offset")]
        STD_MANUAL_DC_OFFSET = 339,


        /// <summary>
        /// Two spellings coexist with different values. STD_CALIBRATION_TEMP_FACTORS is 340 and
        /// STD_CALIB_TEMP_FACTORS is 349, and STD_CALIBRATION_NON_LIN_FACTORS is 341 and
        /// STD_CALIB_NON_LIN_FACTORS is 350. The CALIB_ and CALIBRATION_ prefixes therefore select
        /// different keys, nine apart here.
        /// </summary>
        STD_CALIBRATION_TEMP_FACTORS = 340,
        STD_CALIBRATION_NON_LIN_FACTORS = 341,
        STD_PARENT_NETWORK = 342,
        STD_VIRTUAL_DIGITAL_ENABLED = 343,
        /// <summary>
        /// Values 343 to 348 carry no attributes. STD_CALIB_MULTFACTOR (345) and STD_CALIB_DC (346)
        /// differ from STD_CALIBRATION_MULT_FACTOR (299) and from STD_V_I_CALIBRATION_MULTFACTOR
        /// and STD_V_I_CALIBRATION_DC (966, 965).
        /// </summary>
        STD_SENSOR_AUX_MF = 344,
        STD_CALIB_MULTFACTOR = 345,
        STD_CALIB_DC = 346,
        STD_AUX_DC = 347,
        STD_NOMINAL_FLICKER = 348,

        STD_CALIB_TEMP_FACTORS = 349,
        STD_CALIB_NON_LIN_FACTORS = 350,

        /// <summary>
        /// The harmonic factor keys 351 to 358 nest three choices: CALIB before AUX, AMP before PH,
        /// and FREQ_0 before FREQ_1. The value is 351 + 4·(AUX?1:0) + 2·(PH?1:0) + frequency index;
        /// STD_AUX_H_FACTORS_PH_FREQ_1 is 351 + 4 + 2 + 1 = 358.
        /// </summary>
        STD_CALIB_H_FACTORS_AMP_FREQ_0 = 351,
        STD_CALIB_H_FACTORS_AMP_FREQ_1 = 352,
        STD_CALIB_H_FACTORS_PH_FREQ_0 = 353,
        STD_CALIB_H_FACTORS_PH_FREQ_1 = 354,
        STD_AUX_H_FACTORS_AMP_FREQ_0 = 355,
        STD_AUX_H_FACTORS_AMP_FREQ_1 = 356,
        STD_AUX_H_FACTORS_PH_FREQ_0 = 357,
        STD_AUX_H_FACTORS_PH_FREQ_1 = 358,

        /// <summary>
        /// STD_CALIB_TEMP_DCS to STD_CALIB_STORED_INFO_STR (359 to 363) each have a
        /// STD_CALIBRATION_ counterpart at 974 to 978, exactly 615 higher. For example,
        /// STD_CALIB_FREQ_VALUES is 360 and STD_CALIBRATION_FREQ_VALUES is 975. The higher ones are
        /// implicitly numbered, so their offset holds only while the run between 952 and 980 keeps
        /// its length.
        /// </summary>
        STD_CALIB_TEMP_DCS = 359,
        STD_CALIB_FREQ_VALUES = 360,
        STD_CALIB_TEMP_VALUES = 361,
        STD_CALIB_NON_LIN_VALUES = 362,
        STD_CALIB_STORED_INFO_STR = 363,
        /// <summary>
        /// Event keys begin at 364. STD_EVENT, the optional custom name, configurations and a
        /// name-exists flag come first, all without attributes.
        /// </summary>
        STD_EVENT = 364,
        STD_OPTIONAL_CUSTOM_EVENT_NAME = 365,
        STD_EVENT_CONFIGURATIONS = 366,
        STD_EVENT_IS_FILE_NAME_ALREADY_EXIST = 367,
        /// <summary>
        /// STD_SUPPORTED_EVENTS_ID_AND_NAME (368) is tagged "VSTRING", while
        /// STD_SUPPORTED_EVENTS_STRUCT (369) beside it has no kind string.
        /// </summary>
        [Type("VSTRING")]
        STD_SUPPORTED_EVENTS_ID_AND_NAME = 368,
        STD_SUPPORTED_EVENTS_STRUCT = 369,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_RUNNING_EVENTS", "Detecting events")]
        STD_COMPONENT_RUNNING_EVENTS = 370,
        STD_EVENT_CONFIGURATIONS_FOR_REPORT = 371,
        STD_UNIT_SUPPORT_EVENTS = 372,
        STD_LAST_EVENT_ID = 373,
        STD_EV_IS_CAN_BE_START_TYPE = 374,
        STD_EV_IS_NEED_TO_BUILD_AGG = 375,
        STD_COMPONENT_SUPPORTED_SIMPLE_AND_AGG_EVENTS = 376,
        STD_EV_USERTAG = 377,
        /// <summary>
        /// STD_NAME (378) is tagged "STRING" with the label "Name". STD_EV_USERTAG before it and
        /// STD_EV_ISAGG after it carry no attributes.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_NAME", "Name")]
        [Type("STRING")]
        STD_NAME = 378,
        STD_EV_ISAGG = 379,
        STD_EV_EVENT_COUNT_PER_MINUTE_THRESHOLD = 380,
        STD_IS_ZERO_TOLERANCE = 381,
        STD_IS_FAST_NOTIFY = 382,
        /// <summary>
        /// Start, cancel and edit conditions each use six suffixes in the same order: PARAMETER_1,
        /// PARAMETER_2, PARAMETER_3, OPERATOR, VALUE_2 and VALUE_3. They occupy 383 to 388, 389 to
        /// 394 and 395 to 400, so position p in group g has value 383 + 6g + p;
        /// STD_EDIT_COND_OPERATOR is 383 + 12 + 3 = 398.
        /// </summary>
        STD_START_COND_PARAMETER_1 = 383,
        STD_START_COND_PARAMETER_2 = 384,
        STD_START_COND_PARAMETER_3 = 385,
        STD_START_COND_OPERATOR = 386,
        STD_START_COND_VALUE_2 = 387,
        STD_START_COND_VALUE_3 = 388,
        STD_CANCEL_COND_PARAMETER_1 = 389,
        STD_CANCEL_COND_PARAMETER_2 = 390,
        STD_CANCEL_COND_PARAMETER_3 = 391,
        STD_CANCEL_COND_OPERATOR = 392,
        STD_CANCEL_COND_VALUE_2 = 393,
        STD_CANCEL_COND_VALUE_3 = 394,
        STD_EDIT_COND_PARAMETER_1 = 395,
        STD_EDIT_COND_PARAMETER_2 = 396,
        STD_EDIT_COND_PARAMETER_3 = 397,
        STD_EDIT_COND_OPERATOR = 398,
        STD_EDIT_COND_VALUE_2 = 399,
        STD_EDIT_COND_VALUE_3 = 400,
        /// <summary>
        /// STD_INTERVAL_MINIMUM_MS (401) and STD_INTERVAL_MAXIMUM_MS (402) keep minimum before
        /// maximum. The millisecond unit is stated only in the names.
        /// </summary>
        STD_INTERVAL_MINIMUM_MS = 401,
        STD_INTERVAL_MAXIMUM_MS = 402,
        STD_USER_INPUT = 403,
        /// <summary>
        /// STD_EV_CLASS (404) is tagged "UINT2", as are STD_LOCAL_EVENT_CLASS and
        /// EventAggregation_EventClassType further down. EventClass and TaskRunEventClass are
        /// tagged "INT4", so event-class keys do not share one kind string.
        /// </summary>
        [Type("UINT2")]
        STD_EV_CLASS = 404,
        STD_EVENT_SYSTEM_INDEX = 405,
        STD_EVENT_SOURCE = 406,
        STD_EV_STATUS = 407,
        STD_EVENT_ATTACHMENTS = 408,
        [Type("STRING")]
        STD_EVENT_ADDITIONAL_DATA = 409,
        STD_EVENT_GENERATED_BY = 410,
        STD_EVENT_NOTE = 411,
        /// <summary>
        /// STD_EV_CONFIGURATION_ID (412) is tagged "UINT4". The positional configuration-id keys,
        /// such as EventsAggregation_ConfigurationID, STD_LOCAL_GROUP_EVENT_CONFIG_ID and
        /// EV_AGG_CONFIGURATION_ID, carry "UINT4" as well.
        /// </summary>
        [Type("UINT4")]
        STD_EV_CONFIGURATION_ID = 412,
        STD_EV_DESCRIPTION = 413,
        STD_EV_CLASS_DYN_FLAG = 414,
        STD_EV_RT_NOTIFY_START = 415,
        STD_EV_RT_NOTIFY_END = 416,
        STD_EV_TIME_FORMAT = 417,
        STD_IS_SHARED_EVENT = 418,
        STD_EVENT_EVENT_SOURCE = 419,
        /// <summary>
        /// Values 420 to 431 are six start/end pairs: PQZ capture, PQZ record, DB record, GOOSE,
        /// SMS and email. Every START is even and its END is START + 1; STD_EV_SEND_SMS_START is
        /// 428, so STD_EV_SEND_SMS_END is 429.
        /// </summary>
        STD_EV_PQZ_0_CAPTURE_START = 420,
        STD_EV_PQZ_0_CAPTURE_END = 421,
        STD_EV_GEN_PQZ_REC_START = 422,
        STD_EV_GEN_PQZ_REC_END = 423,
        STD_EV_GEN_DB_REC_START = 424,
        STD_EV_GEN_DB_REC_END = 425,
        STD_EV_SEND_GOOSE_START = 426,
        STD_EV_SEND_GOOSE_END = 427,
        STD_EV_SEND_SMS_START = 428,
        STD_EV_SEND_SMS_END = 429,
        STD_EV_SEND_EMAIL_START = 430,
        STD_EV_SEND_EMAIL_END = 431,
        /// <summary>
        /// Values 432 to 444 cover sub-engine type, time limits, record modes, duplicate-range keys
        /// and conditioned-range keys. Each range keeps its START key just before its END key.
        /// </summary>
        STD_EV_SUB_ENG_TYPE = 432,
        STD_IS_SEARCH_FOR_EVENTS = 433,
        STD_EV_MIN_TIME_N = 434,
        STD_EV_MAX_TIME_N = 435,
        STD_EV_MAG_REC_MODE = 436,
        STD_EV_DEV_REC_MODE = 437,
        /// <summary>
        /// The duplicate range keys are 438 to 440: a flag, then start, then end. The conditioned
        /// range keys at 441 to 444 follow the same shape with a code key between the flag and the
        /// range.
        /// </summary>
        STD_EV_DUPLICATE_X_FLAG = 438,
        STD_EV_DUPLICATE_X_RANGE_START = 439,
        STD_EV_DUPLICATE_X_RANGE_END = 440,
        STD_EV_CONDITIONED_ENABLE_FLAG = 441,
        STD_EV_CONDITIONED_CODE = 442,
        STD_EV_CONDITIONED_VAL_RANGE_START = 443,
        STD_EV_CONDITIONED_VAL_RANGE_END = 444,
        /// <summary>
        /// Activate, cancel, deactivate and predetect keys each use the same twelve suffixes in the
        /// same order: X_CODE, V_TYPE, V_CODE, V_VALUE, V_N_AVG, D_MODE, DA, DB, D_OPA, D_OPB,
        /// D_OP_LOGIC, D_TIME_N. Block b starts at 445 + 12b, so a key is 445 + 12b + suffix index.
        /// </summary>
        STD_EV_ACTIVATE_X_CODE = 445,
        STD_EV_ACTIVATE_V_TYPE = 446,
        STD_EV_ACTIVATE_V_CODE = 447,
        STD_EV_ACTIVATE_V_VALUE = 448,
        STD_EV_ACTIVATE_V_N_AVG = 449,
        STD_EV_ACTIVATE_D_MODE = 450,
        STD_EV_ACTIVATE_DA = 451,
        STD_EV_ACTIVATE_DB = 452,
        STD_EV_ACTIVATE_D_OPA = 453,
        STD_EV_ACTIVATE_D_OPB = 454,
        STD_EV_ACTIVATE_D_OP_LOGIC = 455,
        STD_EV_ACTIVATE_D_TIME_N = 456,
        /// <summary>
        /// The cancel block is block 1 and starts at 457. STD_EV_CANCEL_DB, suffix index 7, is 457
        /// + 7 = 464.
        /// </summary>
        STD_EV_CANCEL_X_CODE = 457,
        STD_EV_CANCEL_V_TYPE = 458,
        STD_EV_CANCEL_V_CODE = 459,
        STD_EV_CANCEL_V_VALUE = 460,
        STD_EV_CANCEL_V_N_AVG = 461,
        STD_EV_CANCEL_D_MODE = 462,
        STD_EV_CANCEL_DA = 463,
        STD_EV_CANCEL_DB = 464,
        STD_EV_CANCEL_D_OPA = 465,
        STD_EV_CANCEL_D_OPB = 466,
        STD_EV_CANCEL_D_OP_LOGIC = 467,
        STD_EV_CANCEL_D_TIME_N = 468,
        /// <summary>
        /// The deactivate block is block 2 and starts at 469. STD_EV_DEACTIVATE_D_TIME_N, suffix
        /// index 11, ends it at 480. These blocks run activate, cancel, deactivate, predetect,
        /// which differs from the start, end, cancel, pre-start order of the STD_LOCAL_EV_ keys
        /// much further down.
        /// </summary>
        STD_EV_DEACTIVATE_X_CODE = 469,
        STD_EV_DEACTIVATE_V_TYPE = 470,
        STD_EV_DEACTIVATE_V_CODE = 471,
        STD_EV_DEACTIVATE_V_VALUE = 472,
        STD_EV_DEACTIVATE_V_N_AVG = 473,
        STD_EV_DEACTIVATE_D_MODE = 474,
        STD_EV_DEACTIVATE_DA = 475,
        STD_EV_DEACTIVATE_DB = 476,
        STD_EV_DEACTIVATE_D_OPA = 477,
        STD_EV_DEACTIVATE_D_OPB = 478,
        STD_EV_DEACTIVATE_D_OP_LOGIC = 479,
        STD_EV_DEACTIVATE_D_TIME_N = 480,
        /// <summary>
        /// The predetect block is block 3, running 481 to 492. STD_EV_INDEX_TO_OUTPUT_PATH follows
        /// at 493, so a thirteenth suffix could not be added to one block without renumbering by
        /// hand.
        /// </summary>
        STD_EV_PREDETECT_X_CODE = 481,
        STD_EV_PREDETECT_V_TYPE = 482,
        STD_EV_PREDETECT_V_CODE = 483,
        STD_EV_PREDETECT_V_VALUE = 484,
        STD_EV_PREDETECT_V_N_AVG = 485,
        STD_EV_PREDETECT_D_MODE = 486,
        STD_EV_PREDETECT_DA = 487,
        STD_EV_PREDETECT_DB = 488,
        STD_EV_PREDETECT_D_OPA = 489,
        STD_EV_PREDETECT_D_OPB = 490,
        STD_EV_PREDETECT_D_OP_LOGIC = 491,
        STD_EV_PREDETECT_D_TIME_N = 492,
        /// <summary>
        /// The digital-output control keys run 494 to 500: channel, event id, user mode, signal on,
        /// signal type, trigger type and duration. The positional STD_TASK_DATA_DIGITAL_CONTROLLER_
        /// keys at 1025 to 1028 are separate members.
        /// </summary>
        STD_EV_INDEX_TO_OUTPUT_PATH = 493,
        STD_EV_DO_CONTROL_DIGITAL_CHANNEL = 494,
        STD_EV_DO_CONTROL_EVENT_ID = 495,
        STD_EV_DO_CONTROL_USER_MODE = 496,
        STD_EV_DO_CONTROL_SIGNAL_ON = 497,
        STD_EV_DO_CONTROL_SIGNAL_TYPE = 498,
        STD_EV_DO_CONTROL_TRIGGER_TYPE = 499,
        STD_EV_DO_CONTROL_DURATION = 500,
        /// <summary>
        /// Aggregation keys A to D come in runs of four: event 501 to 504 and tag 505 to 508. Logic
        /// is 509 and NOT flags are 510 to 513, then deviation mode 514, phase type 515 and
        /// voltage/current type A to D at 516 to 519. Within each run, letter A is the lowest
        /// value.
        /// </summary>
        STD_EV_AGG_EVA = 501,
        STD_EV_AGG_EVB = 502,
        STD_EV_AGG_EVC = 503,
        STD_EV_AGG_EVD = 504,
        STD_EV_TAG_EVA = 505,
        STD_EV_TAG_EVB = 506,
        STD_EV_TAG_EVC = 507,
        STD_EV_TAG_EVD = 508,
        /// <summary>
        /// STD_EV_AGG_LOGIC (509) sits between the tag run and the NOT run, so the NOT flags start
        /// one later than a pure four-by-four layout would give.
        /// </summary>
        STD_EV_AGG_LOGIC = 509,
        STD_EV_AGG_NOTA = 510,
        STD_EV_AGG_NOTB = 511,
        STD_EV_AGG_NOTC = 512,
        STD_EV_AGG_NOTD = 513,
        STD_EV_AGG_DEV_MODE = 514,
        STD_EV_AGG_PHASE_TYPE = 515,
        /// <summary>
        /// The four voltage/current type keys (516 to 519) are the last A-to-D run. The positional
        /// EventsAggregation_EventATagsVoltageCurrentType to EventD... further down are separate
        /// members tagged "UINT1".
        /// </summary>
        STD_EV_AGG_VOLT_CURR_TYPE_EVA = 516,
        STD_EV_AGG_VOLT_CURR_TYPE_EVB = 517,
        STD_EV_AGG_VOLT_CURR_TYPE_EVC = 518,
        STD_EV_AGG_VOLT_CURR_TYPE_EVD = 519,
        /// <summary>
        /// STD_EV_CROSS_TRIGGER (520) and the labelled STD_EVENT_CONFIGURATIONS_SOURCE_TYPE (521)
        /// close the event definition keys, before the IEEE519 block at 522.
        /// </summary>
        STD_EV_CROSS_TRIGGER = 520,
        [LocalizedDescription("Common_StandardConfiguration_STD_EVENT_CONFIGURATIONS_SOURCE_TYPE", "Event Source")]
        STD_EVENT_CONFIGURATIONS_SOURCE_TYPE = 521,

        /// <summary>
        /// The IEEE519 distribution keys run 522 to 526. STD_LOCAL_IEE5519_RANGE_THRESHOLDS,
        /// NOMINAL_THRESHOLDS and DURATION_THRESHOLDS further down are spelled as written, tagged
        /// "VREAL4", and numbered by position.
        /// </summary>
        STD_EV_IEEE519_DIST_M_DEVS = 522,
        STD_EV_IEEE519_DIST_N_TIMES = 523,
        STD_EV_IEEE519_DIST_ISCIL_VEC = 524,
        STD_EV_IEEE519_DIST_NUM_VEC = 525,
        STD_EV_IEEE519_DIST_DIST_TBL = 526,
        /// <summary>
        /// Values 527 to 532 are short-circuit current, pulses at PCC, even-harmonic factor, low
        /// category limit, short-period factor and load-current interval. The
        /// USER_EVENTS_IEEE519_IND_OPT_ members further down carry similar names with kind strings:
        /// "REAL4" for ISC, "INT4" for pulses, "UINT1" for the interval.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_I_SHORT_CIRCUIT", "Current short circuit")]
        STD_I_SHORT_CIRCUIT = 527,
        [LocalizedDescription("Common_StandardConfiguration_STD_NUM_PULSES_IN_PCC", "Number of pulses in pcc")]
        STD_NUM_PULSES_IN_PCC = 528,
        [LocalizedDescription("Common_StandardConfiguration_STD_EVEN_HARMONIC_MULT_FACTOR", "Even harmonic multifactor")]
        STD_EVEN_HARMONIC_MULT_FACTOR = 529,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOW_CATEGORY_LIMIT", "Low Category Limit")]
        STD_LOW_CATEGORY_LIMIT = 530,
        [LocalizedDescription("Common_StandardConfiguration_STD_SHORT_PERIOD_THRESHOLD_FACTOR", "Short period threshold factor")]
        STD_SHORT_PERIOD_THRESHOLD_FACTOR = 531,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOAD_CURRENT_INTERVAL", "Load current interval")]
        STD_LOAD_CURRENT_INTERVAL = 532,
        /// <summary>
        /// Values 533 to 537 are event-subscriber settings. EventsSubscriberKey, OnlyNewEvents,
        /// WithWaveForms, EventClass, IsPQEventsParameter and IsSystemEventsParameter further down
        /// are separate, tagged positional members.
        /// </summary>
        STD_EVENTS_SUBSCRIBER_REQUESTED_SERVER_GUID = 533,
        STD_EVENTS_SUBSCRIBER_REQUESTED_COMPONENT = 534,
        STD_EVENTS_SUBSCRIBER_IS_SYSTEM_EVENTS = 535,
        STD_EVENTS_SUBSCRIBER_IS_PQ_EVENTS = 536,
        STD_EVENTS_SUBSCRIBER_EVENT_CLASS = 537,
        /// <summary>
        /// The severity keys 538 to 542 use "UINT8" for base, T max and D max, and "REAL4" for TF
        /// and DF. They are among the few members here tagged "UINT8".
        /// </summary>
        [Type("UINT8")]
        STD_EV_SEV_BASE = 538,
        [Type("UINT8")]
        STD_EV_SEV_T_MAX = 539,
        [Type("UINT8")]
        STD_EV_SEV_D_MAX = 540,
        [Type("REAL4")]
        STD_EV_SEV_TF = 541,
        [Type("REAL4")]
        STD_EV_SEV_DF = 542,
        /// <summary>
        /// STD_EVENTS_DETAILS_PARAMETERS (543) is tagged "VSTRING". EventsDetailsContainer further
        /// down is a separate "STRING" member.
        /// </summary>
        [Type("VSTRING")]
        STD_EVENTS_DETAILS_PARAMETERS = 543,
        /// <summary>
        /// STD_FAULT_LOCATION_DISTANCE_IN_KILO_METERS (544) and STD_FAULT_RESULTS (545) are
        /// labelled fault keys. EventDetection_FaultDistance ("REAL8"), FaultDistance and
        /// FaultLocationDistance further down are separate members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_FAULT_LOCATION_DISTANCE_IN_METERS", "Fault distance")]
        STD_FAULT_LOCATION_DISTANCE_IN_KILO_METERS = 544,
        [LocalizedDescription("Common_StandardConfiguration_STD_FAULT_RESULTS", "Fault RESULTS")]
        STD_FAULT_RESULTS = 545,
        /// <summary>
        /// Add-on keys run 546 to 554. Type is "UINT1" (549), name "VSTRING" (550), version
        /// "STRING" (551) and compliance path "STRING" (552). AddOnFileName and the other AddOn
        /// members further down are positional.
        /// </summary>
        STD_CUSTOM_PHASES = 546,
        STD_ADD_ON_DATA_COMPRESS = 547,
        STD_ADD_ON_INSTALLED_ADD_ONS_DETAILS = 548,
        [Type("UINT1")]
        STD_ADD_ON_TYPE = 549,
        [Type("VSTRING")]
        STD_ADD_ON_NAME = 550,
        [Type("STRING")]
        STD_ADD_ON_VERSION = 551,
        [Type("STRING")]
        STD_ADD_ON_COMPLIANCE_PATH = 552,
        STD_PQZ_PROTOCOL_PATH = 553,
        STD_SAVE_ONLY_BINARY_CONFIGURATIONS = 554,
        /// <summary>
        /// Gateway keys run 555 to 562. The Modbus port is "UINT4", the serial port "STRING", the
        /// baud rate "INT4", the slave ID "INT4" and the connection type "UINT1". GATEWAY_COM_PORT
        /// further down is also "UINT4".
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_MODBUS_GATEWAY_PORT", "Modbus port")]
        [Type("UINT4")]
        STD_MODBUS_GATEWAY_PORT = 555,
        [LocalizedDescription("Common_StandardConfiguration_STD_PQZ_GATEWAY_PORT", "PQZ port")]
        STD_PQZ_GATEWAY_PORT = 556,
        [LocalizedDescription("Common_StandardConfiguration_STD_GATEWAY_SERIAL_PORT", "Serial port")]
        [Type("STRING")]
        STD_GATEWAY_SERIAL_PORT = 557,
        [LocalizedDescription("Common_StandardConfiguration_STD_GATEWAY_SERIAL_PORT_BOUDRATE", "Serial port boud rate")]
        [Type("INT4")]
        STD_GATEWAY_SERIAL_PORT_BOUDRATE = 558,
        [LocalizedDescription("Common_StandardConfiguration_STD_GATEWAY_SERIAL_PORT_BOX_CODE", "Serial port box code")]
        STD_GATEWAY_SERIAL_PORT_BOX_CODE = 559,
        [LocalizedDescription("Common_StandardConfiguration_STD_GATEWAY_PQZ_MAPPING_NAME", "Mapping name")]
        STD_GATEWAY_PQZ_MAPPING_NAME = 560,
        [LocalizedDescription("Common_StandardConfiguration_STD_GATEWAY_SLAVE_ID", "Slave ID")]
        [Type("INT4")]
        STD_GATEWAY_SLAVE_ID = 561,
        [LocalizedDescription("Common_StandardConfiguration_STD_GATEWAY_CONNECTION_TYPE", "Gateway connection type")]
        [Type("UINT1")]
        STD_GATEWAY_CONNECTION_TYPE = 562,
        /// <summary>
        /// Values 563 to 572 cover report flags and gateway behaviour. STD_REPORT_PRMS_STATUS (564)
        /// and STD_REPORT_PRMS_CODES (565) share one key string with different labels.
        /// STD_MAX_NUM_REGISTERS_UNION_IN_REQUEST (572) is "INT4".
        /// </summary>
        STD_GATEWAY_REPORT_ENABLE_FLAG = 563,
        [LocalizedDescription("Common_StandardConfiguration_STD_REPORT_PRMS_CODES", "Report status")]
        STD_REPORT_PRMS_STATUS = 564,
        [LocalizedDescription("Common_StandardConfiguration_STD_REPORT_PRMS_CODES", "Report parameters")]
        STD_REPORT_PRMS_CODES = 565,
        /// <summary>
        /// Values 566 to 571 carry no attributes. STD_GATEWAY_SUPPORT_PHASORAMPANG_TYPE (569) and
        /// STD_GATEWAY_IS_SUPPORT_PHASORAMPANG (570) are adjacent, with the TYPE form first.
        /// </summary>
        STD_FILE_ENTRY_COLLECTION_XML = 566,
        STD_GATEWAY_STOP_REAL_TIME_DATA = 567,
        STD_GATEWAY_STOP_READ_EVENTS = 568,
        STD_GATEWAY_SUPPORT_PHASORAMPANG_TYPE = 569,
        STD_GATEWAY_IS_SUPPORT_PHASORAMPANG = 570,
        STD_GATEWAY_IS_REAL_TIME_PARAMETERS = 571,
        [LocalizedDescription("Common_StandardConfiguration_STD_MAX_NUM_REGISTERS_UNION_IN_REQUEST", "Max registers in request")]
        [Type("INT4")]
        STD_MAX_NUM_REGISTERS_UNION_IN_REQUEST = 572,
        /// <summary>
        /// Energy and power-factor keys run 573 to 577. The multiplier flag is "BOOL", the factor
        /// at 574 has no kind, and STD_POWER_FACTOR_DISPLAY_MODE is "INT4".
        /// ExportBasedOnTemplate_PowerFactorMode, also "INT4", and CONF_POWER_FACTOR_DISPLAY_MODE
        /// further down are separate members.
        /// </summary>
        [Type("BOOL")]
        STD_IS_NEED_MULT_FACTOR_FOR_ENERGY = 573,
        STD_ENERGY_MULT_FACTOR = 574,
        [Type("STRING")]
        STD_MODBUS_GATEWAY_TIME_PARSE = 575,
        [Type("BOOL")]
        STD_IS_DEVICE_PF_VALUES_RANGE_2_MINOS_2 = 576,
        [Type("INT4")]
        STD_POWER_FACTOR_DISPLAY_MODE = 577,
        STD_GATEWAY_REAL_TIME_REQUEST_DELAY_IN_MS = 578,
        STD_GATEWAY_OPEN_CONNECTION_ON_INITIALAZATION = 579,
        STD_GATEWAY_GET_UNIT_PARAMETERS_FROM_GATEWAY = 580,
        STD_GATEWAY_WRITE_PQDIF_INFO_TO_CONFIGURATIONS = 581,
        STD_GATEWAY_OPEN_FILE_GATEWAY_CONNECTION_ON_INITIALAZATION = 582,
        STD_CSV_MAP_NAME = 583,
        STD_FILE_NAME_TO_CSV_MAP = 584,
        STD_CSV_MAP_CONTENTS = 585,
        STD_DO_NOT_CHANGE_NETWORK_FEEDER_PARAM_TO_CHANNEL = 586,
        /// <summary>
        /// Task keys begin at 587 with task groups and group. From STD_TASK_ID (589) on, most carry
        /// kind strings: identifiers, names and XML-like settings as "STRING", trigger type as
        /// "UINT1".
        /// </summary>
        STD_TASK_GROUPS = 587,
        STD_TASK_GROUP = 588,
        [Type("STRING")]
        STD_TASK_ID = 589,
        [Type("STRING")]
        STD_TASK_NAME = 590,
        [Type("STRING")]
        STD_TASK_LANGUAGE = 591,
        [Type("UINT1")]
        STD_TASK_TRIGGER_TYPE = 592,
        [Type("STRING")]
        STD_TASK_TYPE = 593,
        [Type("STRING")]
        STD_TASK_TRIGGER_CONFIGURATIONS = 594,
        [Type("STRING")]
        STD_TASK_CONFIGURATIONS = 595,
        [Type("STRING")]
        STD_TASK_CODE = 596,
        [Type("STRING")]
        STD_TASK_VERSION = 597,
        /// <summary>
        /// STD_TASK_START_TIME (598) and STD_TASK_END_TIME (599) are "PQZTIME", start first.
        /// TASK_NEXT_EXECUTIION_TIME and TASK_TIME_TO_CANCEL further down use the same kind string.
        /// </summary>
        [Type("PQZTIME")]
        STD_TASK_START_TIME = 598,
        [Type("PQZTIME")]
        STD_TASK_END_TIME = 599,
        STD_TASK_NOTIFICATIONS_CONFIGURATION = 600,
        /// <summary>
        /// STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS (601) is tagged "REAL8", so fractional hours can be
        /// represented. WaitForDataInHours, ExportDataWaitForDataInHours and WaitTimeInHours
        /// further down have no kind string.
        /// </summary>
        [Type("REAL8")]
        STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS = 601,
        [Type("STRING")]
        STD_TASK_COMPONENTS_AND_TAGS = 602,
        STD_TASKS_LOG_DATA = 603,
        /// <summary>
        /// The schedule shift and data duration (604, 605) are "REAL8", and the duration type (606)
        /// is "UINT1". The duration value and its type are separate keys.
        /// </summary>
        [Type("REAL8")]
        STD_TASK_SCHEDULE_SHIFT_FROM_EXECUTION = 604,
        [Type("REAL8")]
        STD_TASK_SCHEDULE_DATA_DURATION_ACCORDING_TO_TYPE = 605,
        [Type("UINT1")]
        STD_TASK_SCHEDULE_DATA_DURATION_TYPE = 606,
        [Type("PQZTIME")]
        STD_TASK_FIRE_TIME = 607,
        [Type("STRING")]
        STD_TASK_SELECTED_EVENTS = 608,
        [Type("STRING")]
        STD_TASK_SELECTED_EVENTS_TO_EVENT_LOG = 609,
        /// <summary>
        /// The event pre and post margins (610, 611) are "INT8" and named as tick counts.
        /// TaskPreMargin, TaskPostMargin, PreMargin, PostMargin and the XMLTask...Margin members
        /// further down are also "INT8".
        /// </summary>
        [Type("INT8")]
        STD_TASK_EVENT_PRE_MARGIN_TIME_SPAN_TICKS = 610,
        [Type("INT8")]
        STD_TASK_EVENT_POST_MARGIN_TIME_SPAN_TICKS = 611,
        [Type("PQZTIME")]
        STD_TASK_NEXT_EXECUTION_TIME = 612,
        STD_TASK_GET_EVENT_BASE = 613,
        [Type("BOOL")]
        STD_TASK_IS_TASKS_SAVE_WITH_DAY_LIGHT_SAVING = 614,
        [Type("BOOL")]
        STD_TASK_IS_SELECTED_TIME_VALID = 615,
        [Type("PQZTIME")]
        STD_TASK_TIME_TO_CHANGE_TO_GET_VALID = 616,
        STD_TASK_OUTPUT_DIRECTORY = 617,
        /// <summary>
        /// STD_TASK_RESULT_ID (618) is "INT8". STD_RESULT_ID_INT8 further down is a different,
        /// untagged member, even though its name ends in the kind.
        /// </summary>
        [Type("INT8")]
        STD_TASK_RESULT_ID = 618,
        STD_TASK_RESULT_STATUS = 619,
        STD_TASK_IS_INNER_TASK = 620,
        STD_TASK_IS_COPY_EDIT_TASK = 621,
        /// <summary>
        /// STD_TASK_DELETE_DATA (622) is "BOOL" and STD_TASK_EXPORT_CSV_SEPARATOR (623) is
        /// "STRING". CSV_SEPARATOR_CHAR further down is an untagged separate member.
        /// </summary>
        [Type("BOOL")]
        STD_TASK_DELETE_DATA = 622,
        [Type("STRING")]
        STD_TASK_EXPORT_CSV_SEPARATOR = 623,
        STD_TASK_EXPORT_PQZ_DO_CREATE_ONLY_RAW_DATA = 624,
        STD_TASK_UI_DATA_COMPRESSED = 625,
        /// <summary>
        /// STD_TASK_AVAILABLE_DATA_IN_PERCENTS (626) is tagged "REAL4", while
        /// AVAILABLE_DATA_PERCENTAGE is "REAL8". Values 627 to 630 after it carry no attributes.
        /// </summary>
        [Type("REAL4")]
        STD_TASK_AVAILABLE_DATA_IN_PERCENTS = 626,
        STD_TASK_NUMBER_OF_WEEKS = 627,
        STD_TASK_LOWER_LIMIT_DV = 628,
        STD_TASK_UPPER_LIMIT_DV = 629,
        STD_TASK_NUMBER_CYCLE_DP = 630,
        /// <summary>
        /// Task output and FTP keys run 631 to 635. Path, user name and password are "STRING", and
        /// the passive flag is "BOOL". The output-path key string reads STD_SERVER_PATH while the
        /// member is STD_TASK_OUTPUT_PATH.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_SERVER_PATH", "Outputh path")]
        [Type("STRING")]
        STD_TASK_OUTPUT_PATH = 631,
        [LocalizedDescription("Common_StandardConfiguration_STD_TASK_FTP_PATH", "FTP path")]
        [Type("STRING")]
        STD_TASK_FTP_PATH = 632,
        [LocalizedDescription("Common_StandardConfiguration_STD_TASK_FTP_USERNAME", "FTP username")]
        [Type("STRING")]
        STD_TASK_FTP_USERNAME = 633,
        [LocalizedDescription("Common_StandardConfiguration_STD_TASK_FTP_PASSWORD", "FTP password")]
        [Type("STRING")]
        STD_TASK_FTP_PASSWORD = 634,
        [LocalizedDescription("Common_StandardConfiguration_STD_TASK_FTP_IS_PASSIVE", "FTP is passive")]
        [Type("BOOL")]
        STD_TASK_FTP_IS_PASSIVE = 635,
        STD_TASK_SUPPORTED_TRIGGER_TYPES = 636,
        /// <summary>
        /// The include switches at 637 to 639 are "BOOL". PQZREOPT_INCLUDEHISTORICAL,
        /// PQZREOPT_INCLUDEBINARIES and PQZREOPT_INCLUDEHISTORICALHARMONICS further down are
        /// untagged positional members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_TASK_INCLUDE_HISTORICAL_DATA", "Include historical data")]
        [Type("BOOL")]
        STD_TASK_INCLUDE_HISTORICAL_DATA = 637,
        [LocalizedDescription("Common_StandardConfiguration_STD_TASK_INCLUDE_BINARY_DATA", "Include binary data")]
        [Type("BOOL")]
        STD_TASK_INCLUDE_BINARY_DATA = 638,
        [LocalizedDescription("Common_StandardConfiguration_STD_TASK_INCLUDE_HISTORICAL_HARMONICS_DATA", "Include harmonics data")]
        [Type("BOOL")]
        STD_TASK_INCLUDE_HISTORICAL_HARMONICS_DATA = 639,
        /// <summary>
        /// Values 640 to 647 cover notifications and id lists, plus data-availability check
        /// duration, threshold and delay. The duration and delay name seconds in their names, and
        /// only 640 has a kind string.
        /// </summary>
        [Type("STRING")]
        STD_TASK_RQUIRED_NOTIFICATIONS = 640,
        STD_TASK_ID_LIST = 641,
        STD_TASK_EVENT_SOURCE_DETECTION_ID = 642,
        STD_TASK_ID_AND_COMPLIANCE_LIST = 643,
        STD_TASK_TRRIGER_SYSTEM_EVENTS_ID_LIST = 644,
        STD_TASK_DATA_AVIALABILITY_DURATION_TO_CHECK_IN_SEC = 645,
        STD_TASK_DATA_AVIALABILITY_THRESHOLD = 646,
        STD_TASK_DATA_AVIALABILITY_DELAY_IN_SEC = 647,
        /// <summary>
        /// Values 648 to 650 are "BOOL" switches for combining outputs, formatting values and
        /// sending multiple emails. Only the last two carry labels.
        /// </summary>
        [Type("BOOL")]
        STD_TASK_IS_COMBINE_OUTPUTS = 648,
        [LocalizedDescription("Common_StandardConfiguration_STD_TASK_IS_FORMAT_VALUES", "Format the values")]
        [Type("BOOL")]
        STD_TASK_IS_FORMAT_VALUES = 649,
        [LocalizedDescription("Common_StandardConfiguration_STD_TASK_SEND_MULTIPLE_EMAILS", "Send multiple emails")]
        [Type("BOOL")]
        STD_TASK_SEND_MULTIPLE_EMAILS = 650,
        /// <summary>
        /// Values 651 and 652 are the notification mail address and phone number.
        /// NotificationEmailAddress and PhoneNumber further down are tagged "STRING" separate
        /// members.
        /// </summary>
        STD_NOTIFICATION_MAIL_ADDRESS = 651,
        STD_NOTIFICATIONPHONE_NUMBER = 652,
        /// <summary>
        /// Localization keys run 653 to 662. Culture has no kind. Format mode, offset type,
        /// day-month order, time format and week start are "UINT1". Zone ID and both separators are
        /// "STRING", and the manual offset is "REAL4". The positional Business_, Client and
        /// OUTPUT_FILE_GLOBALIZATION_ members further down carry none of these kinds.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_LOCALIZATIONSETTINGS_CULTURE", "Culture")]
        STD_LOCALIZATIONSETTINGS_CULTURE = 653,
        [Type("UINT1")]
        STD_LOCALIZATIONSETTINGS_DATE_TIME_FORMAT_MODE = 654,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOCALIZATIONSETTINGS_UTC_OFFSET_TYPE", "UTC offset type")]
        [Type("UINT1")]
        STD_LOCALIZATIONSETTINGS_UTC_OFFSET_TYPE = 655,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOCALIZATIONSETTINGS_SELECTED_TIME_ZONE_ID", "Time zone ID")]
        [Type("STRING")]
        STD_LOCALIZATIONSETTINGS_SELECTED_TIME_ZONE_ID = 656,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOCALIZATIONSETTINGS_MANUAL_UTC_OFFSET_VALUE", "Manual UTC offset")]
        [Type("REAL4")]
        STD_LOCALIZATIONSETTINGS_MANUAL_UTC_OFFSET_VALUE = 657,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOCALIZATIONSETTINGS_DATE_TIME_DAY_MONTH_ORDER", "Day month order")]
        [Type("UINT1")]
        STD_LOCALIZATIONSETTINGS_DATE_TIME_DAY_MONTH_ORDER = 658,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOCALIZATIONSETTINGS_TIME_FORMAT", "Time format")]
        [Type("UINT1")]
        STD_LOCALIZATIONSETTINGS_TIME_FORMAT = 659,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOCALIZATIONSETTINGS_DATE_SEPERATOR", "Date separator")]
        [Type("STRING")]
        STD_LOCALIZATIONSETTINGS_DATE_SEPERATOR = 660,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOCALIZATIONSETTINGS_TIME_SEPERATOR", "Time separator")]
        [Type("STRING")]
        STD_LOCALIZATIONSETTINGS_TIME_SEPERATOR = 661,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOCALIZATIONSETTINGS_WEEK_STARTS_AT", "Week starts at")]
        [Type("UINT1")]
        STD_LOCALIZATIONSETTINGS_WEEK_STARTS_AT = 662,
        /// <summary>
        /// Tag keys run 663 to 668. The map is "STRING" and display-tags is "BOOL", with the
        /// parameter and value keys between them untagged.
        /// </summary>
        [Type("STRING")]
        STD_TAGS_MAP = 663,
        STD_TAGS_GET_ALL_TAG_PARAMETERS = 664,
        STD_TAG_PARAMETERS = 665,
        STD_TAG_COMPONENTS_VALUES = 666,
        STD_TAGS_AND_VALUES_WITH_WRITE_PERMISSIONS = 667,
        [Type("BOOL")]
        STD_TAGS_DISPLAY_TAGS = 668,
        /// <summary>
        /// License keys run from 669 to 714 and carry few attributes. STD_LICENSE_TYPE (696) and
        /// STD_LICENSE_TYPE_OLD (699) are three apart, and NewLicenseType and OldLicenseType
        /// further down are separate "UINT1" members.
        /// </summary>
        STD_FILTER_CONFIGURATIONS = 669,
        STD_LICENSE_SERVER_LICENSE_FILE = 670,
        STD_LICENSE_SERVER_LICENSE = 671,
        STD_LICENSE_CONCURRENT_CONNECTIONS_COUNT = 672,
        STD_LICENSE_FORCE_SINGLE_WORK = 673,
        STD_LICENSE_MAX_NUMBER_OF_COMPONENTS_TO_QUERY = 674,
        STD_LICENSE_PQZIP_PQZ_COMPONENTS_COUNT = 675,
        STD_LICENSE_NONE_PQZIP_PQZ_COMPONENTS_COUNT = 676,
        STD_LICENSE_MANUAL_FILES_UPLOADING_COUNT = 677,
        /// <summary>
        /// The module switches for maps, electrical, compliance and energy are consecutive at 678
        /// to 681, in that order.
        /// </summary>
        STD_LICENSE_ENABLE_MAPS_MODULE = 678,
        STD_LICENSE_ENABLE_ELECTRICAL_MODULE = 679,
        STD_LICENSE_ENABLE_COMPLINCE_MODULE = 680,
        STD_LICENSE_ENABLE_ENERGY_MODULE = 681,
        STD_LICENSE_ADD_ONS = 682,
        /// <summary>
        /// Customer fields run 683 to 688: id, name, info, email, phone and country. FullName,
        /// Phone and Country near the end are separate positional members.
        /// </summary>
        STD_LICENSE_CUSTOMER_ID = 683,
        STD_LICENSE_CUSTOMER_NAME = 684,
        STD_LICENSE_CUSTOMER_INFO = 685,
        STD_LICENSE_CUSTOMER_EMAIL = 686,
        STD_LICENSE_CUSTOMER_PHONE = 687,
        STD_LICENSE_CUSTOMER_COUNTRY = 688,
        /// <summary>
        /// Values 689 to 695 cover the license file, code, request and response strings, secret
        /// code, all-customers info and an installed flag. None has attributes, so nothing here
        /// records their kinds.
        /// </summary>
        STD_LICENSE_FILE = 689,
        STD_LICENSE_CODE = 690,
        STD_LICENSE_REQUEST_STRING = 691,
        STD_LICENSE_RESPONSE_STRING = 692,
        STD_LICENSE_SECRET_CODE = 693,
        STD_LICENSE_ALL_CUSTOMERS_AND_SERVERS_INFO = 694,
        STD_IS_LICENSE_INSTALLED = 695,
        /// <summary>
        /// The labelled license keys are type 696, ID 697, expiration 701 and 702 (which share the
        /// label "Expiration date"), status 704, maintenance expiration 705 and issued-to 707. The
        /// unlabelled keys between them keep their places by explicit values.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_LICENSE_TYPE", "License type")]
        STD_LICENSE_TYPE = 696,
        [LocalizedDescription("Common_StandardConfiguration_STD_LICENSE_ID", "License ID")]
        STD_LICENSE_ID = 697,
        STD_LICENSE_MAX_NUMBER_OF_ACTIVATIONS = 698,
        STD_LICENSE_TYPE_OLD = 699,
        STD_LICENSE_LICENSE_SUMMARIES = 700,
        /// <summary>
        /// STD_LICENSE_EXPIRED_DATE (701) and STD_LICENSE_MAINTENANCE_EXPIRED_DATE (705) are
        /// separate dates, and STD_LICENSE_MAINTENANCE_FILE_EXPIRED_DATE (706) is a third.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_LICENSE_EXPIRED_DATE", "Expiration date")]
        STD_LICENSE_EXPIRED_DATE = 701,
        [LocalizedDescription("Common_StandardConfiguration_STD_LICENSE_EXPIRED_DATE_NOTE", "Expiration date")]
        STD_LICENSE_EXPIRED_DATE_NOTE = 702,
        STD_LICENSE_PRODUCT_TYPE = 703,
        [LocalizedDescription("Common_StandardConfigurationSTD_LICENSE_STATUS", "License status")]
        STD_LICENSE_STATUS = 704,
        [LocalizedDescription("Common_StandardConfiguration_STD_LICENSE_MAINTENANCE_EXPIRED_DATE", "Maintenance expiration date")]
        STD_LICENSE_MAINTENANCE_EXPIRED_DATE = 705,
        STD_LICENSE_MAINTENANCE_FILE_EXPIRED_DATE = 706,
        [LocalizedDescription("Common_StandardConfiguration_STD_LICENSE_ISSUED_TO", "Issued to")]
        STD_LICENSE_ISSUED_TO = 707,
        STD_LICENSE_SERVER_LICENSE_FILE_AND_SECRET_CODE = 708,
        STD_LICENSE_SERVER_LICENSE_DO_DEACTIVATE_LICENSE = 709,
        STD_LICENSE_IS_UPDATE_LICENSE_NEEDED = 710,
        STD_LICESE_IS_SERVER_CAN_WRITE_LICENSE = 711,
        STD_LICENSE_CERTIFICATE_REPORT_DATA = 712,
        STD_LICENSE_SEND_CERTIFICATE_REPORT = 713,
        STD_LICENSE_IS_SEVER_WAS_UPDATE = 714,

        /// <summary>
        /// Values 715 to 724 cover release date and notes URI, license version, an enterprise link
        /// flag, and six permission checks for components, tags, tag values and three task kinds.
        /// </summary>
        STD_PRODUCT_RELEASE_DATE = 715,
        STD_RELEASE_NOTES_URI = 716,
        STD_LICENSE_VERSION = 717,
        STD_LICENSE_IS_CONNECTED_TO_ENTERPRISE = 718,
        STD_IS_ADD_REMOVE_COMPONENT_ALLOWED = 719,
        STD_IS_ADD_TAG_ALLOWED = 720,
        STD_IS_ADD_TAG_VALUE_ALLOWED = 721,
        STD_IS_CREATE_SCHEDULE_TASK_ALLOWED = 722,
        STD_IS_CREATE_EVENT_TASK_ALLOWED = 723,
        STD_IS_CREATE_INSTANT_TASK_ALLOWED = 724,
        /// <summary>
        /// User and group keys run 725 to 741. The lists of ids, domain, machine and directory
        /// users and groups, permissions and admin flags have no attributes. STD_USER_GROUPS_IDs
        /// and STD_GROUP_USERS_IDs keep a lower-case s as written.
        /// </summary>
        STD_USER_GROUPS_IDs = 725,
        STD_GROUP_USERS_IDs = 726,
        STD_DOMAIN_NAME = 727,
        STD_LOCAL_MACHINE_NAME = 728,
        STD_ACTIVE_DIRECTORY_GROUPS = 729,
        STD_USER_EXTERNAL_PQSCADA_GROUPS = 730,
        STD_GROUP_EXTERNAL_PQSCADA_USERS = 731,
        STD_ACTIVE_DIRECTORY_USERS = 732,
        STD_LOCAL_MACHINE_USERS = 733,
        STD_LOCAL_MACHINE_GROUPS = 734,
        STD_PERMISSIONS = 735,
        STD_USERS_GUIDS = 736,
        STD_IS_USER_ADMIN = 737,
        STD_IS_USER_DEVICE = 738,
        STD_IS_USER_MASTER_ADMIN = 739,
        STD_IS_GROUP_ADMIN = 740,
        STD_GROUPS_GUIDS = 741,
        /// <summary>
        /// STD_SESSION_ID (742) is "STRING" and STD_PERMISSION_LEVEL (743) is "UINT1".
        /// PERMISSION_LEVEL_TO_GET further down is also "UINT1" but is a separate member.
        /// </summary>
        [Type("STRING")]
        STD_SESSION_ID = 742,
        [Type("UINT1")]
        STD_PERMISSION_LEVEL = 743,
        STD_IS_ADD_USERS_ALLOWED = 744,
        STD_VALIDATE_WRITE_PATH = 745,
        STD_IS_ENHANCED_SECURITY = 746,
        [LocalizedDescription("Common_StandardConfiguration_STD_USER_MAIL", "Mail")]
        STD_USER_MAIL = 747,
        /// <summary>
        /// The label of STD_MAX_SESSION_TIME_IN_HOURS (748) says 0 means no limit. That meaning is
        /// carried only in the label text, not by the enum. MaxSessionOpenHours further down is a
        /// separate "INT4" member.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_MAX_SESSION_TIME_IN_HOURS", "Session timeout in hours (0 - no limit)")]
        STD_MAX_SESSION_TIME_IN_HOURS = 748,
        [LocalizedDescription("Common_StandardConfiguration_STD_USER_PRIORITY", "Priority")]
        STD_USER_PRIORITY = 749,
        [LocalizedDescription("Common_StandardConfiguration_STD_USE_LDAP_ENCRYPTED_CHANNEL", "Use LDAP encrypt channel")]
        STD_USE_LDAP_ENCRYPTED_CHANNEL = 750,
        /// <summary>
        /// STD_UNIT_GROUP (751) is "STRING" and STD_UNIT_GROUPS (752) is "VSTRING". The singular
        /// and plural names pair with the single and V-prefixed kind strings.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_UNIT_GROUP", "Unit group")]
        [Type("STRING")]
        STD_UNIT_GROUP = 751,
        [LocalizedDescription("Common_StandardConfiguration_STD_UNIT_GROUPS", "Unit groups")]
        [Type("VSTRING")]
        STD_UNIT_GROUPS = 752,
        [LocalizedDescription("Common_StandardConfiguration_STD_VOLTAGE_LEVEL", "Voltage level")]
        STD_VOLTAGE_LEVEL = 753,
        /// <summary>
        /// STD_CURRENT_NOMINAL (754) is "REAL8". CurrentNominalScale,
        /// VALUE_COMPONENT_CURRENT_NOMINAL_271 and the Current...Nominal... keys further down are
        /// untagged positional members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_CURRENT_NOMINAL", "Current nominal")]
        [Type("REAL8")]
        STD_CURRENT_NOMINAL = 754,
        [LocalizedDescription("Common_StandardConfiguration_STD_SYNC_COMPONENT_CONFIGURATIONS_WITH_UNITN", "Sync configurations with unit")]
        STD_SYNC_COMPONENT_CONFIGURATIONS_WITH_UNIT = 755,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPONENT_TIMESYNCHRONIZATION", "Time synchronization")]
        STD_COMPONENT_TIMESYNCHRONIZATION = 756,
        [LocalizedDescription("Common_StandardConfiguration_STD_UNIT_MAINTENANCE_CA_ADD_ENTRY", "CA add entry")]
        STD_UNIT_MAINTENANCE_CA_ADD_ENTRY = 757,
        [LocalizedDescription("Common_StandardConfiguration_STD_UNIT_MAINTENANCE_CERTIFICATE_DATA", "Certificate")]
        STD_UNIT_MAINTENANCE_CERTIFICATE_DATA = 758,
        STD_UNIT_MAINTENANCE_CERTIFICATE_PASSWORD = 759,
        STD_UNIT_GROUP_HEADERS = 760,
        STD_UNIT_HEADER = 761,
        STD_COMPONENT_UNIT_TYPE_EXTENSIONS = 762,
        STD_ZERO_DC = 763,
        STD_POST_TRIGGER_EV = 764,
        STD_COMPONENT_DEFAULT_VALUES_CONFIGURATIONS = 765,
        /// <summary>
        /// STD_GEOGRAPHIC_COORDINATE (766) has no kind string. GPSCoordinates and Location further
        /// down are tagged "VREAL8", and Coordinates and GeoPoint are untagged, each with its own
        /// value.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_GEOGRAPHIC_COORDINATE", "Geographic coordinates")]
        STD_GEOGRAPHIC_COORDINATE = 766,
        /// <summary>
        /// Map provider keys run 767 to 771, and only the provider license carries "STRING".
        /// MAP_CODE, MAP_ENABLED, MAP_KEY_LICENSE and MapCode further down are separate positional
        /// members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_MAP_ALL_PROVIDERS", "All map providers")]
        STD_MAP_ALL_PROVIDERS = 767,
        [LocalizedDescription("Common_StandardConfiguration_STD_MAP_ENABLED_PROVIDERS", "Enabled providers")]
        STD_MAP_ENABLED_PROVIDERS = 768,
        [LocalizedDescription("Common_StandardConfiguration_STD_MAP_PROVIDER_CODE", "Map provder code")]
        STD_MAP_PROVIDER_CODE = 769,
        [LocalizedDescription("Common_StandardConfiguration_STD_MAP_PROVIDER_IS_ENABLE", "Is provider enabled")]
        STD_MAP_PROVIDER_IS_ENABLE = 770,
        [LocalizedDescription("Common_StandardConfiguration_STD_MAP_PROVIDER_LICENSE", "Provider license")]
        [Type("STRING")]
        STD_MAP_PROVIDER_LICENSE = 771,
        /// <summary>
        /// Parameter keys run 772 to 779 without attributes. Blank lines between members here, as
        /// elsewhere, do not affect numbering, and the values stay fixed by their initialisers.
        /// </summary>
        STD_IS_SUPPORTED_PARAMETER = 772,
        STD_PARAMETERS = 773,
        STD_SUPPORTED_PARAMETERS_STANDARD = 774,
        STD_SUPPORTED_PARAMETERS_CUSTOM = 775,
        STD_COMPONENTS_NETWORK_FEEDER_MAPPING = 776,
        STD_IS_NEED_TO_UPDATE_STANDARD_PARAMETERS = 777,

        STD_COMPONENT_ALL_PARAMETERS = 778,
        STD_PARAMETERS_OF_UNIT = 779,

        /// <summary>
        /// The primary/secondary ratio keys pair primary first: PT 780/781, CT 782/783, neutral CT
        /// 784/785 and neutral PT 786/787. Only the four non-neutral keys are tagged "REAL8". In
        /// the neutral pairs CT comes before PT, the reverse of the phase pairs.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_RES_PT_PRI", "Primary PT")]
        [Type("REAL8")]
        STD_RES_PT_PRI = 780,
        [LocalizedDescription("Common_StandardConfiguration_STD_RES_PT_SEC", "Secondary PT")]
        [Type("REAL8")]
        STD_RES_PT_SEC = 781,
        [LocalizedDescription("Common_StandardConfiguration_STD_RES_CT_PRI", "Primary CT")]
        [Type("REAL8")]
        STD_RES_CT_PRI = 782,
        [LocalizedDescription("Common_StandardConfiguration_STD_RES_CT_SEC", "Secondary CT")]
        [Type("REAL8")]
        STD_RES_CT_SEC = 783,
        [LocalizedDescription("Common_StandardConfiguration_STD_RES_N_CT_PRI", "Primary CT for neutral channel")]
        STD_RES_CT_N_PRI = 784,
        [LocalizedDescription("Common_StandardConfiguration_STD_RES_N_CT_SEC", "Secondary CT for neutral channel")]
        STD_RES_CT_N_SEC = 785,
        [LocalizedDescription("Common_StandardConfiguration_STD_RES_N_PT_PRI", "Primary PT for neutral channel")]
        STD_RES_PT_N_PRI = 786,
        [LocalizedDescription("Common_StandardConfiguration_STD_RES_N_PT_SEC", "Secondary PT for neutral channel")]
        STD_RES_PT_N_SEC = 787,
        /// <summary>
        /// The V-to-I ratio keys are voltage 788 and current 789, then neutral current 790 and
        /// neutral voltage 791. The neutral pair reverses the order, so the neutral form is not a
        /// fixed offset from the phase form.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_RES_RATIO_V", " The voltage part of V TO I ratio")]
        STD_RES_RATIO_V = 788,
        [LocalizedDescription("Common_StandardConfiguration_STD_RES_RATIO_I", " The current part of V TO I ratio")]
        STD_RES_RATIO_I = 789,
        [LocalizedDescription("Common_StandardConfiguration_STD_RES_RATIO_N_I", " The current part of V TO I ratio for neutral channel")]
        STD_RES_RATIO_N_I = 790,
        [LocalizedDescription("Common_StandardConfiguration_STD_RES_RATIO_N_V", " The voltage part of V TO I ratio for neutral channel")]
        STD_RES_RATIO_N_V = 791,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENERGY_BILLING_SUB_INTERVAL", "Energy billing sub interval")]
        STD_ENERGY_BILLING_INTERVAL = 792,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENERGY_BILLING_INTERVAL", "Energy billing interval")]
        STD_ENERGY_BILLING_SUB_INTERVAL = 793,
        /// <summary>
        /// STD_IL_CALC_TYPE (794) is "UINT1" and STD_IL_MANUAL_VALUE (795) is "REAL4".
        /// MG_IL_CALC_TYPE and MG_FIXED_CURRENT_VALUE further down carry the same two kinds.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_IL_CALC_TYPE", "Maximum demand load current calculation type")]
        [Type("UINT1")]
        STD_IL_CALC_TYPE = 794,
        [LocalizedDescription("Common_StandardConfiguration_STD_IL_MANUAL_VALUE", "Demand load current value")]
        [Type("REAL4")]
        STD_IL_MANUAL_VALUE = 795,
        [LocalizedDescription("Common_StandardConfiguration_STD_SHOW_SEQ_AS_WAVE", "Show sequence parameters as waveform peak")]
        STD_SHOW_SEQ_AS_WAVE = 796,
        [LocalizedDescription("Common_StandardConfiguration_STD_SET_FLAG_DATA_FROM_FLAG_PARAMETER", "Set flag data from flag parameter")]
        STD_SET_FLAG_DATA_FROM_FLAG_PARAMETER = 797,
        STD_IS_CALCULATE_PERCENTAGE_FROM_HARMONIC_WHILE_FETCHING_DATA = 798,


        /// <summary>
        /// STD_FETCHING_DATA_STATUS (799) and STD_DATA_BASE_STATUS (801) are "UINT1", with the
        /// unlabelled fail-to-connect message between them.
        /// </summary>
        [Type("UINT1")]
        STD_FETCHING_DATA_STATUS = 799,

        STD_FAIL_TO_CONNECT_MESSAGE = 800,
        [Type("UINT1")]
        STD_DATA_BASE_STATUS = 801,

        STD_IS_FULL_DIRECTORY_RESCAN_REQUIRED = 802,
        /// <summary>
        /// STD_OPERATION_START_TIME (803) and STD_OPERATION_END_TIME (804) are "PQZTIME", start
        /// first, followed by an untagged progress key at 805.
        /// </summary>
        [Type("PQZTIME")]
        STD_OPERATION_START_TIME = 803,
        [Type("PQZTIME")]
        STD_OPERATION_END_TIME = 804,
        STD_OPERATION_PROGRESS = 805,
        /// <summary>
        /// File keys run 806 to 813. STD_FILE_NAME is "STRING", while STD_FILES_NAME and
        /// STD_FILE_OFFSET have no kind. Singular and plural names again map to different values.
        /// </summary>
        STD_FILE_DATA = 806,
        [Type("STRING")]
        STD_FILE_NAME = 807,
        STD_FILES_NAME = 808,
        STD_FILE_OFFSET = 809,
        /// <summary>
        /// STD_FILE_SIZE_INT8 (810) is tagged "INT8" and STD_FILE_SIZE_INT4 (811) "INT4". Here the
        /// suffix in each name matches its Type string, so the name alone tells which size key to
        /// use.
        /// </summary>
        [Type("INT8")]
        STD_FILE_SIZE_INT8 = 810,
        [Type("INT4")]
        STD_FILE_SIZE_INT4 = 811,
        STD_FILE_MD5 = 812,
        [Type("STRING")]
        STD_FILE_PROGRESS = 813,
        STD_DO_COMPRESS_DATA = 814,
        STD_PQZ_SEARCH_PATH = 815,
        STD_PQZ_FILES_LIST = 816,
        STD_PQZ_DOWNLODE_FILES_LIST = 817,
        STD_IS_FOLDER_FULLY_SCANNED = 818,
        STD_MAX_RECEIVED_INDEX = 819,
        STD_LIST_OF_FILES = 820,
        STD_MAP_FILE = 821,
        /// <summary>
        /// Email keys run 822 to 828. Gateway, from, username and password are "STRING", port is
        /// "INT4", and SSL and attachments are "BOOL". The positional SMTPServerName,
        /// SMTPServerPort, EnableSSLForMail, SenderEmailUsername, SenderEmailPassword and
        /// SendAttachmentsInMail carry the same kinds.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_EMAIL_SMTP_GATEWAY", "SMTP gateway")]
        [Type("STRING")]
        STD_EMAIL_SMTP_GATEWAY = 822,
        [LocalizedDescription("Common_StandardConfiguration_STD_EMAIL_SMTP_PORT", "SMTP port")]
        [Type("INT4")]
        STD_EMAIL_SMTP_PORT = 823,
        [LocalizedDescription("Common_StandardConfiguration_STD_EMAIL_ENABLE_SSL", "Enable SSL")]
        [Type("BOOL")]
        STD_EMAIL_ENABLE_SSL = 824,
        [LocalizedDescription("Common_StandardConfiguration_STD_EMAIL_FROM", "From")]
        [Type("STRING")]
        STD_EMAIL_FROM = 825,
        [LocalizedDescription("Common_StandardConfiguration_STD_EMAIL_USERNAME", "Email username")]
        [Type("STRING")]
        STD_EMAIL_USERNAME = 826,
        [LocalizedDescription("Common_StandardConfiguration_STD_EMAIL_PASSWORD", "Email password")]
        [Type("STRING")]
        STD_EMAIL_PASSWORD = 827,
        [LocalizedDescription("Common_StandardConfiguration_STD_EMAIL_ALLOW_ATTACHMENTS", "Allow attachments")]
        [Type("BOOL")]
        STD_EMAIL_ALLOW_ATTACHMENTS = 828,
        /// <summary>
        /// SMS modem keys run 829 to 835 and are untagged. The positional FlowControl ("UINT1"),
        /// Parity ("INT4"), DataBits ("INT4") and StopBits ("REAL8") differ from
        /// STD_SERIAL_DATA_BITS ("UINT1") and STD_SERIAL_STOP_BITS ("INT4"). Serial-setting keys do
        /// not share kinds.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_SMS_FLOW_CONTROL", "Flow control")]
        STD_SMS_FLOW_CONTROL = 829,
        [LocalizedDescription("Common_StandardConfiguration_STD_SMS_PARITY", "Parity")]
        STD_SMS_PARITY = 830,
        [LocalizedDescription("Common_StandardConfiguration_STD_SMS_COM_PORT", "Modem port")]
        STD_SMS_COM_PORT = 831,
        [LocalizedDescription("Common_StandardConfiguration_STD_SMS_BAUDRATE", "Baud rate")]
        STD_SMS_BAUDRATE = 832,
        [LocalizedDescription("Common_StandardConfiguration_STD_SMS_DATABITS", "Data bits")]
        STD_SMS_DATABITS = 833,
        [LocalizedDescription("Common_StandardConfiguration_STD_SMS_STOP_BITS", "Stop bits")]
        STD_SMS_STOP_BITS = 834,
        [LocalizedDescription("Common_StandardConfiguration_STD_SMS_SEND_REATTEMPTS", "Send reattempts")]
        STD_SMS_SEND_REATTEMPTS = 835,
        /// <summary>
        /// Resolution parameter keys are event high 836, event waveform 837, period high 838,
        /// period waveform 839 and low 840. The last three are tagged "STRING", and the sample-rate
        /// keys at 841 and 842 are "INT4".
        /// </summary>
        STD_EVENT_BASED_HIGH_RESOLUTION_PARAMETERS = 836,
        STD_EVENT_BASED_WAVEFORM_RESOLUTION_PARAMETERS = 837,
        [Type("STRING")]
        STD_PERIOD_BASED_HIGH_RESOLUTION_PARAMETERS = 838,
        [Type("STRING")]
        STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS = 839,
        [Type("STRING")]
        STD_LOW_RESOLUTION_PARAMETERS = 840,
        [Type("INT4")]
        STD_PERIOD_BASED_SAMPLE_RATE_COMTRADE = 841,
        [Type("INT4")]
        STD_EVENT_BASED_SAMPLE_RATE_COMTRADE = 842,
        /// <summary>
        /// Four SELECTED keys sit exactly 7 above their PARAMETERS keys: event high 843 for 836,
        /// event waveform 844 for 837, period high 845 for 838 and period waveform 846 for 839.
        /// Period energy reverses the order, with SELECTED at 847 before PARAMETERS at 848. Low is
        /// 849 for 840, 9 apart.
        /// </summary>
        STD_EVENT_BASED_HIGH_RESOLUTION_SELECTED = 843,
        STD_EVENT_BASED_WAVEFORM_RESOLUTION_SELECTED = 844,
        STD_PERIOD_BASED_HIGH_RESOLUTION_SELECTED = 845,
        [Type("UINT1")]
        STD_PERIOD_BASED_WAVEFORM_RESOLUTION_SELECTED = 846,
        [Type("UINT1")]
        STD_PERIOD_BASED_ENERGY_RESOLUTION_SELECTED = 847,
        [Type("STRING")]
        STD_PERIOD_BASED_ENERGY_RESOLUTION_PARAMETERS = 848,
        STD_LOW_RESOLUTION_SELECTED = 849,
        STD_COMPONENT_PARAMETERS_SELECTION = 850,
        [Type("STRING")]
        STD_PQDIF_RECORDS_INFO = 851,
        STD_EVENTS_TO_RECORDS_DATA_OUTPUT = 852,
        STD_EVENTS_TO_RECORDS_DATA_POST_MARGIN = 853,
        STD_EVENTS_TO_RECORDS_DATA_PRE_MARGIN = 854,
        /// <summary>
        /// STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE (855) is "UINT1". ExportDataTaskOutputType and
        /// XMLTaskExportDataOutputFileDataRecordsType further down are also "UINT1" but separate.
        /// </summary>
        [Type("UINT1")]
        STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE = 855,
        /// <summary>
        /// STD_IS_EXTERNAL_DB (856) is "BOOL". The external database keys at 857 to 866 are
        /// labelled and untagged, and 867 to 870 have no attributes. The positional
        /// ExternalDatabase... members near the end are separate keys.
        /// </summary>
        [Type("BOOL")]
        STD_IS_EXTERNAL_DB = 856,
        [LocalizedDescription("Common_StandardConfiguration_STD_EXTERNAL_DB_DEVICE_ID", "External DB device ID")]
        STD_EXTERNAL_DB_DEVICE_ID = 857,
        [LocalizedDescription("Common_StandardConfiguration_STD_EXTERNAL_DB_DEVICE_NAME", "External DB device name")]
        STD_EXTERNAL_DB_DEVICE_NAME = 858,
        [LocalizedDescription("Common_StandardConfiguration_STD_EXTERNAL_DB_FEEDER_ID", "External DB feeder id")]
        STD_EXTERNAL_DB_FEEDER_ID = 859,
        [LocalizedDescription("Common_StandardConfiguration_STD_EXTERNAL_DB_FEEDER_NAME", "External DB feeder name")]
        STD_EXTERNAL_DB_FEEDER_NAME = 860,
        [LocalizedDescription("Common_StandardConfiguration_STD_EXTERNAL_DB_DEVICE_MAP", "External DB device feeder map")]
        STD_EXTERNAL_DB_DEVICE_MAP = 861,
        [LocalizedDescription("Common_StandardConfiguration_STD_EXTERNAL_DB_URL", "External DB URL")]
        STD_EXTERNAL_DB_URL = 862,
        [LocalizedDescription("Common_StandardConfiguration_STD_EXTERNAL_DB_NAME", "External DB name")]
        STD_EXTERNAL_DB_NAME = 863,
        [LocalizedDescription("Common_StandardConfiguration_STD_EXTERNAL_DB_USER_NAME", "External DB user name")]
        STD_EXTERNAL_DB_USER_NAME = 864,
        [LocalizedDescription("Common_StandardConfiguration_STD_EXTERNAL_DB_PASSWORD", "External DB password")]
        STD_EXTERNAL_DB_PASSWORD = 865,
        [LocalizedDescription("Common_StandardConfiguration_STD_EXTERNAL_DB_TYPE", "External DB type")]
        STD_EXTERNAL_DB_TYPE = 866,
        STD_EXTERNAL_DB_RAW_DATA_PERCENT = 867,
        STD_EXTERNAL_DB_HISTORICAL_DATA_PERCENT = 868,
        STD_EXTERNAL_DB_MSR_PRM_SYNC_MAP = 869,
        STD_EXTERNAL_DB_MSR_PRM_SYNC_BASE_MAP = 870,
        STD_TIME_RANGE_GROUPS = 871,
        STD_ISN_MAX_INTERVAL_IN_TICKS = 872,
        /// <summary>
        /// PMU keys run 873 to 896. The ID code carries the label "PDC ID code". The protocol and
        /// port keys alternate protocol-then-port for config (877, 878) and data (879, 880).
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_PMU_ID_CODE", "PDC ID code")]
        STD_PMU_ID_CODE = 873,
        [LocalizedDescription("Common_StandardConfiguration_STD_PMU_STATION_NAME", "PMU station name")]
        STD_PMU_STATION_NAME = 874,
        STD_PMU_ID_LABEL = 875,
        STD_PMU_COMMAND_PROTOCOL = 876,
        [LocalizedDescription("Common_StandardConfiguration_STD_PMU_CONFIG_PROTOCOL", "Config Protocol")]
        STD_PMU_CONFIG_PROTOCOL = 877,
        [LocalizedDescription("Common_StandardConfiguration_STD_PMU_CONFIG_PORT", "Config Port")]
        STD_PMU_CONFIG_PORT = 878,
        [LocalizedDescription("Common_StandardConfiguration_STD_PMU_DATA_PROTOCOL", "Data Protocol")]
        STD_PMU_DATA_PROTOCOL = 879,
        [LocalizedDescription("Common_StandardConfiguration_STD_PMU_DATA_PORT", "Data Port")]
        STD_PMU_DATA_PORT = 880,
        [LocalizedDescription("Common_StandardConfiguration_STD_PMU_PHASOR_PROTOCOL", "Synchrophasor protocol")]
        STD_PMU_PHASOR_PROTOCOL = 881,
        STD_PMU_CLASS = 882,
        [LocalizedDescription("Common_StandardConfiguration_STD_PMU_FRAME_RATE", "Frame rate")]
        STD_PMU_FRAME_RATE = 883,
        STD_PMU_PHASORS = 884,
        STD_PMU_ANALOGS = 885,
        STD_PMU_DIGITALS = 886,
        STD_PMU_CUSTOM_MAPPINGS = 887,
        STD_PMU_CLASS_P_COMPUTATION_RATE = 888,
        STD_PMU_CLASS_M_COMPUTATION_RATE = 889,
        /// <summary>
        /// The two stream keys come in pairs: enable 890/891, data rate 892/893 and class 894/895.
        /// Stream 2 is always stream 1 plus 1, and each property starts 2 above the previous.
        /// </summary>
        STD_PMU_ENABLE_STREAM_1 = 890,
        STD_PMU_ENABLE_STREAM_2 = 891,
        STD_PMU_DATA_RATE_STREAM_1 = 892,
        STD_PMU_DATA_RATE_STREAM_2 = 893,
        STD_PMU_CLASS_STREAM_1 = 894,
        STD_PMU_CLASS_STREAM_2 = 895,
        STD_PMU_MAP_NAME = 896,
        /// <summary>
        /// Line diagram keys run 897 to 901 and electric diagram keys 902 to 905. Only the electric
        /// diagram name and type are tagged "STRING". PQ_ELECTRIC_DIAGRAM_ and ELECTRIC_DIAGRAM_
        /// members further down are positional.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_LINE_DIAGRAM_NAME", "Line diagram name")]
        STD_LINE_DIAGRAM_NAME = 897,
        [LocalizedDescription("Common_StandardConfiguration_STD_LINE_DIAGRAM_TYPE", "Line diagram type")]
        STD_LINE_DIAGRAM_TYPE = 898,
        [LocalizedDescription("Common_StandardConfiguration_STD_LINE_DIAGRAM_ID", "Line diagram ID")]
        STD_LINE_DIAGRAM_ID = 899,
        [LocalizedDescription("Common_StandardConfiguration_STD_LINE_DIAGRAMS_LIST", "Line diagrams List")]
        STD_LINE_DIAGRAMS_LIST = 900,
        [LocalizedDescription("Common_StandardConfiguration_STD_LINE_DIAGRAM_COMPONENT_LOCATION", "Line diagram component location")]
        STD_LINE_DIAGRAM_COMPONENT_LOCATION = 901,
        /// <summary>
        /// STD_ELECTRIC_DIAGRAM_NAME and STD_ELECTRIC_DIAGRAM_TYPE (902, 903) are "STRING".
        /// STD_LINE_DIAGRAM_NAME and STD_LINE_DIAGRAM_TYPE (897, 898) carry no kind, so the two
        /// diagram families are not tagged alike.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_ELECTRIC_DIAGRAM_NAME", "Electric diagram name")]
        [Type("STRING")]
        STD_ELECTRIC_DIAGRAM_NAME = 902,
        [LocalizedDescription("Common_StandardConfiguration_STD_ELECTRIC_DIAGRAM_TYPE", "Electric diagram type")]
        [Type("STRING")]
        STD_ELECTRIC_DIAGRAM_TYPE = 903,
        [LocalizedDescription("Common_StandardConfiguration_STD_ELECTRIC_DIAGRAM_ID", "Electric diagram ID")]
        STD_ELECTRIC_DIAGRAM_ID = 904,
        [LocalizedDescription("Common_StandardConfiguration_STD_ELECTRIC_DIAGRAMS_LIST", "Electric diagrams List")]
        STD_ELECTRIC_DIAGRAMS_LIST = 905,
        /// <summary>
        /// Values 906 to 908 are a bool response, a master-component key and a reload flag. Only
        /// the master component is labelled, and MasterComponent further down is a separate
        /// "STRING" member.
        /// </summary>
        STD_BOOL_RESPONSE = 906,
        [LocalizedDescription("Common_StandardConfiguration_STD_VIRTUAL_COMPONENT_MASTER_COMP", "Master component")]
        STD_VIRTUAL_COMPONENT_MASTER_COMP = 907,
        STD_IS_CONF_FILE_RELOAD_NEEDED = 908,
        [LocalizedDescription("Common_StandardConfiguration_STD_HW_VERSION", "HW version")]
        STD_HW_VERSION = 909,
        [LocalizedDescription("Common_StandardConfiguration_STD_SITE_NAME", "Site name")]
        [Type("STRING")]
        STD_SITE_NAME = 910,
        /// <summary>
        /// Site and user identity keys run 910 to 918: site name, operator, site description,
        /// company, user name, provider type, password, group name and group priority. Only site
        /// name, user name, password and group name are tagged "STRING".
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_OPERATOR_NAME", "Operator name")]
        STD_OPERATOR_NAME = 911,
        [LocalizedDescription("Common_StandardConfiguration_STD_SITE_DESCRIPTION", "Site description")]
        STD_SITE_DESCRIPTION = 912,
        [LocalizedDescription("Common_StandardConfiguration_STD_COMPANY_NAME", "Company name")]
        STD_COMPANY_NAME = 913,
        [LocalizedDescription("Common_StandardConfiguration_STD_USER_NAME", "User name")]
        [Type("STRING")]
        STD_USER_NAME = 914,
        [LocalizedDescription("Common_StandardConfiguration_STD_AUTHENTICATION_PROVIDER_TYPE", "Authentication provider")]
        STD_AUTHENTICATION_PROVIDER_TYPE = 915,
        [LocalizedDescription("Common_StandardConfiguration_STD_PASSWORD", "Password")]
        [Type("STRING")]
        STD_PASSWORD = 916,
        [LocalizedDescription("Common_StandardConfiguration_STD_GROUP_NAME", "Group name")]
        [Type("STRING")]
        STD_GROUP_NAME = 917,
        [LocalizedDescription("Common_StandardConfiguration_STD_GROUP_PRIORITY", "Group priority")]
        STD_GROUP_PRIORITY = 918,

        /// <summary>
        /// STD_IS_DATA_ENCRYPTED (919) has no attributes. IsEncrypted, IsDataEncrypted-like names
        /// and NoEncryptDB further down are separate members.
        /// </summary>
        STD_IS_DATA_ENCRYPTED = 919,
        /// <summary>
        /// STD_PRODUCT_SERIAL closes the fully explicit run at 920. From the next line on, some
        /// members take their value from the one before rather than from an initialiser.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_PRODUCT_SERIAL", "Product serial")]
        STD_PRODUCT_SERIAL = 920,
        /// <summary>
        /// STD_PRODUCT_CHECKSUM has no initialiser, so the compiler gives it 921, then 922 and 923
        /// to the next two. That lands just below the explicit 924 on STD_PRODUCT_TYPE. One more
        /// member in these three lines would make STD_ADD_ON_NOTIFY_UNINSTALL 924 as well, and C#
        /// accepts two members with the same value without a warning.
        /// </summary>
        STD_PRODUCT_CHECKSUM,
        [Type("BOOL")]
        STD_IS_SIMPLE_POP_UP_NEEDED,
        STD_ADD_ON_NOTIFY_UNINSTALL,
        /// <summary>
        /// STD_PRODUCT_TYPE is pinned at 924 and is labelled "Product name". The implicit members
        /// below continue from it: STD_PHASE_COLORS is 925, through STD_MASKED_EVENT_FLAG at 949,
        /// which lines up with the explicit 950 on STD_LAN2_GATEWAY.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_PRODUCT_NAME", "Product name")]
        STD_PRODUCT_TYPE = 924,
        [LocalizedDescription("Common_StandardConfiguration_STD_PHASE_COLORS", "Phase colors")]
        STD_PHASE_COLORS = 925,
        [LocalizedDescription("Common_StandardConfiguration_STD_GET_LCD_DATA", "G3 LCD screen data")]
        STD_GET_LCD_DATA = 926,
        [LocalizedDescription("Common_StandardConfiguration_STD_SET_G3_REMOTE_KEYBORD", "Active G3 keybord")]
        STD_SET_G3_REMOTE_KEYBORD = 927,
        [LocalizedDescription("Common_StandardConfiguration_STD_G3_PRODUCT_TYPE", "Product name")]
        STD_G3_PRODUCT_TYPE = 928,
        [LocalizedDescription("Common_StandardConfiguration_STD_UI_PERCENTAGE_PRESICION", "The precision of percentage numbers")]
        STD_UI_PERCENTAGE_PRESICION = 929,
        [LocalizedDescription("Common_StandardConfiguration_STD_UI_NUMERIC_PRESICION", "The precision of numbers")]
        STD_UI_NUMERIC_PRESICION = 930,
        [LocalizedDescription("Common_StandardConfiguration_STD_UI_NUMERIC_CULTURE", "Numeric culture")]
        STD_UI_NUMERIC_CULTURE = 931,
        [LocalizedDescription("Common_StandardConfiguration_STD_LIST_OF_LOGGED_USERS", "Logged users")]
        STD_LIST_OF_LOGGED_USERS = 932,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOGGED_USER_URL", "Logged user URL")]
        STD_LOGGED_USER_URL = 933,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOGGED_USER_URL", "Logged user machine")]
        STD_LOGGED_USER_MACHINE = 934,
        [LocalizedDescription("Common_StandardConfiguration_STD_LOGGED_USER_SOURCE_TYPE", "Source type")]
        STD_LOGGED_USER_SOURCE_TYPE = 935,
        STD_LOGGED_USER_START_TIME = 936,
        STD_ANGLE_AND_AMP_TO_PHASOR_ORIGINAL_PARAMETERS = 937,
        STD_CONVERTED_TO_ORIGINALS_PARAMETERS = 938,
        STD_ENABLE_OPEN_CONNECTION_PQZ = 939,
        [Type("BOOL")]
        STD_IS_AVG_ANGLE_SUPPORTED = 940,
        [Type("BOOL")]
        STD_IS_DEVICE_ANGLE_UNITS_DEGREES = 941,
        STD_PRM_DEBUG_CALC_BASE = 942,
        STD_PRM_DEBUG_TYPE = 943,
        STD_PRM_DEBUG_RESPONSE = 944,
        STD_PRM_DEBUG_RESPONSE_INFO = 945,
        STD_COMTRADE_CONF_FILE_PATH = 946,
        STD_COMTRADE_DATA_FILE_PATH = 947,
        STD_MASKED_EVENT_LIST = 948,
        STD_MASKED_EVENT_FLAG = 949,
        STD_LAN2_GATEWAY = 950,
        /// <summary>
        /// STD_SMTP_USERNAME takes 951 from STD_LAN2_GATEWAY = 950, one below the explicit 952 on
        /// STD_UPDATE_NUMBER. Inserting a member here makes it 952 and duplicates STD_UPDATE_NUMBER
        /// silently.
        /// </summary>
        STD_SMTP_USERNAME,
        [LocalizedDescription("Common_StandardConfiguration_STD_UPDATE_NUMBER", "Update")]
        STD_UPDATE_NUMBER = 952,
        /// <summary>
        /// STD_UPDATE_NUMBER_EXTENDED is 953 and shares both the key and the label "Update" with
        /// STD_UPDATE_NUMBER. From here to STD_OLD_PASSWORD the compiler counts 953 to 979, one
        /// below the explicit 980. One extra member in this run makes STD_OLD_PASSWORD 980 too, and
        /// one removed leaves 979 unused.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_UPDATE_NUMBER", "Update")]
        STD_UPDATE_NUMBER_EXTENDED,
        STD_TOU_CONFIGURATION,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENERGY_INACT_RT_LOW_LIMIT", "Active energy in low limit")]
        STD_ENERGY_INACT_RT_LOW_LIMIT,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENERGY_INACT_RT_HIGH_LIMIT", "Active energy in high limit")]
        STD_ENERGY_INACT_RT_HIGH_LIMIT,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENERGY_INACT_RT_HIGH_LIMIT", "Active energy out low limit")]
        STD_ENERGY_OUTACT_RT_LOW_LIMIT,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENERGY_OUTACT_RT_HIGH_LIMIT", "Active energy out high limit")]
        STD_ENERGY_OUTACT_RT_HIGH_LIMIT,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENERGY_INREACT_RT_LOW_LIMIT", "Reactive energy in low limit")]
        STD_ENERGY_INREACT_RT_LOW_LIMIT,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENERGY_INREACT_RT_HIGH_LIMIT", "Reactive energy in high limit")]
        STD_ENERGY_INREACT_RT_HIGH_LIMIT,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENERGY_OUTREACT_RT_LOW_LIMIT", "Reactive energy out low limit")]
        STD_ENERGY_OUTREACT_RT_LOW_LIMIT,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENERGY_OUTREACT_RT_HIGH_LIMIT", "Reactive energy out high limit")]
        STD_ENERGY_OUTREACT_RT_HIGH_LIMIT,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENERGY_APP_RT_LOW_LIMIT", "Apparent energy  low limit")]
        STD_ENERGY_APP_RT_LOW_LIMIT,
        [LocalizedDescription("Common_StandardConfiguration_STD_ENERGY_APP_RT_HIGH_LIMIT", "Apparent energy  high limit")]
        STD_ENERGY_APP_RT_HIGH_LIMIT,
        /// <summary>
        /// STD_V_I_CALIBRATION_DC is 965 and STD_V_I_CALIBRATION_MULTFACTOR 966. They follow the
        /// ten energy limits at 955 to 964, which run in-active, out-active, in-reactive,
        /// out-reactive and apparent, low before high.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_V_I_CALIB_DC", "Calibration DC")]
        STD_V_I_CALIBRATION_DC,
        [LocalizedDescription("Common_StandardConfiguration_STD_V_I_CALIB_MULTFACTOR", "Calibration multifactor")]
        STD_V_I_CALIBRATION_MULTFACTOR,
        STD_REBOOT,
        STD_FPGA_VERSION,
        STD_FPGA_BUILD_NUMBER,
        /// <summary>
        /// STD_UNIT_TYPE is 970 and tagged "STRING". It is distinct from STD_UNIT_TYPES (2) and
        /// STD_COMPONENT_UNIT_TYPE (15). STD_PRODUCT_NAME at 971 is not the member labelled
        /// "Product name", which is STD_PRODUCT_TYPE at 924.
        /// </summary>
        [Type("STRING")]
        STD_UNIT_TYPE,
        STD_PRODUCT_NAME,
        STD_LAN1_MAC_ADDRESS,
        STD_LAN2_MAC_ADDRESS,
        /// <summary>
        /// STD_CALIBRATION_TEMP_DCS to STD_CALIBRATION_STORED_INFO_STR are 974 to 978, each 615
        /// above its STD_CALIB_ partner at 359 to 363. Only the last of them carries a label,
        /// "Calibration date".
        /// </summary>
        STD_CALIBRATION_TEMP_DCS,
        STD_CALIBRATION_FREQ_VALUES,
        STD_CALIBRATION_TEMP_VALUES,
        STD_CALIBRATION_NON_LIN_VALUES,
        [LocalizedDescription("Common_StandardConfiguration_STD_CALIBRATION_STORED_INFO_STR", "Calibration date")]
        STD_CALIBRATION_STORED_INFO_STR,
        STD_OLD_PASSWORD,
        /// <summary>
        /// STD_TASK_START_EVENT_TRIGGER_TYPE is pinned at 980 and tagged "UINT1".
        /// CONF_START_EVENT_TRIGGER_TYPE and EventTriggerType further down are separate positional
        /// members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_TASK_START_EVENT_TRIGGER_TYPE", "Event type to start task on")]
        [Type("UINT1")]
        STD_TASK_START_EVENT_TRIGGER_TYPE = 980,
        /// <summary>
        /// Values 981 to 988 are all written out: device recording and license status, two
        /// compliance-summary task switches, a reset-password flag and the PT100 calibration
        /// values.
        /// </summary>
        STD_DEVICE_CONTINUES_RECORDING_STATUS = 981,
        STD_DEVICE_RECORDING_TIME = 982,
        STD_DEVICE_LICENSE_EXPIRY = 983,
        STD_DEVICE_LICENSE_ERROR_STATUS = 984,
        [LocalizedDescription("Common_StandardConfiguration_STD_TASK_COMPLIANCE_SUMMARY_FILE_PER_COMPONENT_TYPE", "Create compliance summary file per component")]
        STD_TASK_COMPLIANCE_SUMMARY_FILE_PER_COMPONENT = 985,
        [LocalizedDescription("Common_StandardConfiguration_STD_TASK_CREATE_COMPLIANCE_SUMMARY", "Create compliance summary")]
        STD_TASK_CREATE_COMPLIANCE_SUMMARY = 986,
        STD_IS_RESET_PASSWORD_ALLOWED = 987,
        /// <summary>
        /// STD_CALIB_PT100_VALUES = 988 is the last written value. Every member after it is
        /// numbered by position: STD_SEQ_NAME is 989, STD_SEQ_TAG 990, and so on to the end.
        /// Inserting, removing or reordering any later member changes the value of every member
        /// after that point.
        /// </summary>
        STD_CALIB_PT100_VALUES = 988,
        /// <summary>
        /// The four sequence keys take 989 to 992: name, tag, signal type and index.
        /// STD_AN_SENSOR_DATA follows at 993 and STD_PMU_COMMAND_TYPE at 994.
        /// </summary>
        STD_SEQ_NAME,
        STD_SEQ_TAG,
        STD_SEQ_SIGNAL_TYPE,
        STD_SEQ_INDEX,
        STD_AN_SENSOR_DATA,
        /// <summary>
        /// STD_PMU_COMMAND_TYPE is 994 with the label "Send device command". STD_PMU_COMMAND_STATUS
        /// (997) and STD_PMU_COMMAND_PROTOCOL (876) are its neighbours by name only.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_PMU_COMMAND_TYPE", "Send device command")]
        STD_PMU_COMMAND_TYPE,
        /// <summary>
        /// STD_SSH_FINGERPRINTS is 995 and tagged "STRING". SSH_FINGERPRINT, SftpFingerprint,
        /// FingerPrints and ClientCertificateFingerPrints further down are separate members.
        /// </summary>
        [Type("STRING")]
        STD_SSH_FINGERPRINTS,
        STD_PMU_PARAMETER_MAPPING_NAME,
        STD_PMU_COMMAND_STATUS,
        /// <summary>
        /// Serial and Modbus keys take 998 to 1001. Connection type is "INT4", data bits "UINT1",
        /// and parity and stop bits "INT4". Their labels give the meanings; the kind strings are
        /// the only typing recorded.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_MODBUS_CONNECTION_TYPE", "Modbus connection type")]
        [Type("INT4")]
        STD_MODBUS_CONNECTION_TYPE,
        [LocalizedDescription("Common_StandardConfiguration_STD_SERIAL_DATA_BITS", "Serial port data bits")]
        [Type("UINT1")]
        STD_SERIAL_DATA_BITS,
        [LocalizedDescription("Common_StandardConfiguration_STD_SERIAL_PARITY", "Serial port parity bit")]
        [Type("INT4")]
        STD_SERIAL_PARITY,
        [LocalizedDescription("Common_StandardConfiguration_STD_SERIAL_STOP_BITS", "Serial port stop bits")]
        [Type("INT4")]
        STD_SERIAL_STOP_BITS,
        /// <summary>
        /// STD_AVAILABLE_COM_PORTS is 1002. ListAvailableComPorts and GC_SerialPort near the end
        /// are separate positional members.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_AVAILABLE_COM_PORTS", "Available COM ports")]
        STD_AVAILABLE_COM_PORTS,
        /// <summary>
        /// STD_UPDATE_NUMBER_STRING is 1003. Together with STD_UPDATE_NUMBER (952),
        /// STD_UPDATE_NUMBER_EXTENDED (953) and the positional SERVER_UPDATE_NUMBER ("INT4"),
        /// SERVER_UPDATE_NUMBER_VERSION ("STRING") and SERVER_UPDATE_NUMBER_INCLUDING_MINOR_VERSION
        /// ("REAL8"), there are six update-number keys with different kinds.
        /// </summary>
        [LocalizedDescription("Common_StandardConfiguration_STD_UPDATE_NUMBER_STRING", "Update version")]
        STD_UPDATE_NUMBER_STRING,
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_ANALYTICS_ENABLED", "Enable analytics")]
        STD_IS_ANALYTICS_ENABLED,
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_SQL_COMMUNICATION_ENCRYPTED", "Encrypt traffic")]
        STD_IS_SQL_COMMUNICATION_ENCRYPTED,
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_TRUST_EVERY_SQL_CERTIFICATES", "Always trust certificate")]
        STD_IS_TRUST_EVERY_SQL_CERTIFICATES,
        /// <summary>
        /// Push/transfer keys take 1007 to 1011: transfer target, days to store files, fetch mode,
        /// transfer status and push-server flag. Only the first has no label.
        /// </summary>
        STD_TRANSFER_FILES_TO,
        [LocalizedDescription("Common_StandardConfiguration_STD_NUMBER_OF_DAYS_STROTING_FILES", "Number of days to store files")]
        STD_NUMBER_OF_DAYS_STROTING_FILES,
        [LocalizedDescription("Common_StandardConfiguration_STD_FETCHDATA_MODE", "Fetch data mode (push/pull)")]
        STD_FETCHDATA_MODE,
        [LocalizedDescription("Common_StandardConfiguration_STD_TRANSFER_FILES_STATUS", "Transfer files status")]
        STD_TRANSFER_FILES_STATUS,
        [LocalizedDescription("Common_StandardConfiguration_STD_IS_PUSH_SERVER", "Is push server")]
        STD_IS_PUSH_SERVER,
        /// <summary>
        /// The parameter summary resolution keys take 1012 to 1016: the resolution, the list,
        /// parameters in the list, the index in the list and the points.
        /// </summary>
        STD_PARAMETER_SUMMARY_RESOLUTION,
        STD_PARAMETER_SUMMARY_RESOLUTION_LIST,
        STD_PARAMETER_SUMMARY_RESOLUTION_PRMS_IN_LIST,
        STD_PARAMETER_SUMMARY_RESOLUTION_INDEX_IN_LIST,
        STD_PARAMETER_SUMMARY_RESOLUTION_POINTS,
        STD_DEVICE_IS_CONTINUES_RECORDINGS,
        STD_DEVICE_LICENSE_NUMBER_OF_EVENTS,
        STD_DEVICE_LICENSE_EVENTS_RECORDING_POINTS,
        STD_DEVICE_SD_INFO,
        /// <summary>
        /// STD_VIR_COMP, STD_VIR_MAP and STD_VIR_TYPE take 1021 to 1023. They have no letter suffix
        /// and are unrelated by value to STD_VIR_COMP_A to D at 310 to 313.
        /// </summary>
        STD_VIR_COMP,
        STD_VIR_MAP,
        STD_VIR_TYPE,
        STD_QUARTZ_IS_OLD_VERSION,
        /// <summary>
        /// The digital controller task keys take 1025 to 1028: channel number, signal on, duration
        /// in ms and duration type. STD_TASK_DATA_COMPONENT_AND_EVENTS follows at 1029.
        /// </summary>
        STD_TASK_DATA_DIGITAL_CONTROLLER_CHANNEL_NUM,
        STD_TASK_DATA_DIGITAL_CONTROLLER_IS_SIGNAL_ON,
        STD_TASK_DATA_DIGITAL_CONTROLLER_SIGNAL_DURATION_MS,
        STD_TASK_DATA_DIGITAL_CONTROLLER_SIGNAL_DURATION_TYPE,
        STD_TASK_DATA_COMPONENT_AND_EVENTS,
        STD_DEVICE_CONF_FILE_INFO,
        STD_IS_OVERVIEW_SELECT_EDIT_ALLOWED,
        STD_IS_SELECT_COMPONENT_TREE_ALLOWED,
        STD_IS_SELECT_EVENT_LOG_TO_CONFIGURE_ALLOWED,
        /// <summary>
        /// STD_CHANNEL_IS_LINE_TO_LINE (1034) is "INT1", STD_CHANNEL_STANDARD_FUNDAMENTAL (1035)
        /// "UINT4" and its _NOMINAL form (1036) "REAL4". Three adjacent channel keys thus carry
        /// three different kinds.
        /// </summary>
        [Type("INT1")]
        STD_CHANNEL_IS_LINE_TO_LINE,
        [Type("UINT4")]
        STD_CHANNEL_STANDARD_FUNDAMENTAL,
        [Type("REAL4")]
        STD_CHANNEL_STANDARD_FUNDAMENTAL_NOMINAL,
        [Type("BOOL")]
        STD_IS_CALCULATED,
        [Type("STRING")]
        STD_JOIN_CHUNK_MEASUREMENTS_PARAM_LIST,
        [Type("REAL4")]
        STD_CHANNEL_ADDITION,
        /// <summary>
        /// COMTRADE keys run 1040 to 1051. DC offset is "REAL4", creation method "STRING",
        /// delimiter "INT1", start and end "PQZTIME", multiplied flag "BOOL", file count "INT1" and
        /// channel total "UINT2". The device id and station name at 1047 and 1048 have no kind.
        /// </summary>
        [Type("REAL4")]
        STD_COMTRADE_DC_OFFSET,
        [Type("STRING")]
        STD_COMTRADE_DATA_FILE_CREATION_METHOD,
        [Type("INT1")]
        STD_COMTRADE_DELIMITER,
        [Type("PQZTIME")]
        STD_COMTRADE_EVENT_START_TIME,
        [Type("PQZTIME")]
        STD_COMTRADE_EVENT_END_TIME,
        [Type("BOOL")]
        STD_COMTRADE_IS_TIME_STAMPS_MULTIPLIED,
        [Type("INT1")]
        STD_COMTRADE_NUMBER_OF_DATA_FILES,
        STD_COMTRADE_RECORDING_DEVICE_ID,
        STD_COMTRADE_STATION_NAME,
        [Type("INT1")]
        STD_COMTRADE_TIME_STAMP_MULTIPLICATION_FACTOR,
        [Type("UINT2")]
        STD_COMTRADE_TOTAL_NUMBER_OF_CHANNELS,
        [Type("INT1")]
        STD_COMTRADE_A_CONVERSION_FACTOR_MULTIPLIER,
        [Type("BOOL")]
        STD_CHANNEL_VECTORS,
        [Type("INT1")]
        STD_CHANNEL_DATA_DIGITAL_TYPE,
        /// <summary>
        /// STD_DEVICE_CLOCK_RESOLUTION (1054) has no kind, while STD_FILE_TIME_STAMP (1055) is
        /// "INT8". The phase, RMS and tag-list keys at 1056 to 1059 each carry their own.
        /// </summary>
        STD_DEVICE_CLOCK_RESOLUTION,
        [Type("INT8")]
        STD_FILE_TIME_STAMP,
        [Type("UINT2")]
        STD_PHASE_DEGREES,
        [Type("INT1")]
        STD_RMS_AGGREGATION_TYPE,
        [Type("INT1")]
        STD_RMS_PHASE_ANGLE,
        [Type("STRING")]
        STD_TAGS_LIST,
        STD_TRIGGER_TIME,
        STD_XML_INI,
        /// <summary>
        /// CSV_EVENT_INDEXES_473 has the value 1062. The digits at the end of its name do not set
        /// its value; only its position after STD_XML_INI (1061) does. From this member to
        /// VoltageAdjustment the names are in ordinal alphabetical order, so a new name inserted at
        /// its sorted place renumbers every member after it.
        /// </summary>
        [Type("STRING")]
        CSV_EVENT_INDEXES_473,
        /// <summary>
        /// ChannelName is 1063 and starts the mixed-case names. Name style has no effect on values.
        /// ToString and parsing use the exact spelling, so ChannelName and a CHANNEL_NAME would be
        /// different keys.
        /// </summary>
        [Type("STRING")]
        ChannelName,
        [Type("UINT1")]
        ChannelSetValue,
        [Type("VUINT4")]
        EVENT_EXCLUDE_COMTRADE_RANGES,
        /// <summary>
        /// The export-data keys take 1066 to 1074. ExportDataTaskCustomExport... (1067 to 1070) and
        /// ExportDataTaskEventsCustomExport... (1071 to 1074) use the same four suffixes in the
        /// same order, so each events key is its non-events partner plus 4.
        /// </summary>
        ExportDataFileFormat,
        ExportDataTaskCustomExportDataDivision,
        ExportDataTaskCustomExportDataDivisionCustomParam,
        ExportDataTaskCustomExportFileName,
        ExportDataTaskCustomExportHaveFileName,
        ExportDataTaskEventsCustomExportDataDivision,
        ExportDataTaskEventsCustomExportDataDivisionCustomParam,
        ExportDataTaskEventsCustomExportFileName,
        ExportDataTaskEventsCustomExportHaveFileName,
        [Type("UINT1")]
        ExportDataTaskOutputType,
        /// <summary>
        /// GMTOffsetInSec is 1076 and tagged "INT8". TimeZoneOffsetNoDST and TIMEZONEGMT are also
        /// "INT8", while TimeZoneCorrectionFromUTC and DaylightSavingTimeOffset are "INT4".
        /// </summary>
        [Type("INT8")]
        GMTOffsetInSec,
        [Type("STRING")]
        HardwareComponentName,
        /// <summary>
        /// NUMERAL_FORMAT_CUSTOM_CULTURE_NAME_885, NUMERAL_FORMAT_NUMERIC_DECIMAL_PLACES_884 and
        /// NUMERAL_FORMAT_PERCENTAGE_DECIMAL_PLACES_883 are 1078, 1079 and 1080. Their trailing
        /// digits fall while their values rise, which shows the digits are part of the names only.
        /// </summary>
        [Type("STRING")]
        NUMERAL_FORMAT_CUSTOM_CULTURE_NAME_885,
        [Type("UINT4")]
        NUMERAL_FORMAT_NUMERIC_DECIMAL_PLACES_884,
        [Type("UINT4")]
        NUMERAL_FORMAT_PERCENTAGE_DECIMAL_PLACES_883,
        OutputSelectedDataResolution,
        [Type("REAL4")]
        SecRating,
        [Type("UINT4")]
        SensorRatio,
        [Type("STRING")]
        SystemElectricalMappingMessage,
        [Type("STRING")]
        SystemElectricalMappingXML,
        /// <summary>
        /// TASK_CUSTOM_PATH_600 is 1086 and TASK_TEMP_FOLDER_590 is 1087. As with the
        /// NUMERAL_FORMAT_ names, the digits in the names do not relate to the values.
        /// </summary>
        [Type("STRING")]
        TASK_CUSTOM_PATH_600,
        [Type("STRING")]
        TASK_TEMP_FOLDER_590,
        /// <summary>
        /// TaskComponentsAndChannelsList, TaskDataSource and TaskEventsIncludedFilter have no Type,
        /// while TaskEventsXML, TaskPostMargin and TaskPreMargin do. The alphabetical order places
        /// TaskPostMargin before TaskPreMargin.
        /// </summary>
        TaskComponentsAndChannelsList,
        TaskDataSource,
        TaskEventsIncludedFilter,
        [Type("STRING")]
        TaskEventsXML,
        [Type("INT8")]
        TaskPostMargin,
        [Type("INT8")]
        TaskPreMargin,
        [Type("STRING")]
        TaskTriggerXML,
        [Type("STRING")]
        TriggerDateTimeFormat,
        [Type("REAL8")]
        TripLevelLimit,
        [Type("UINT1")]
        VoltageAdjustment,
        /// <summary>
        /// Names the G4 device map (FENROBEX.G4.Json, G4JsonMap) uses.
        /// </summary>
        AlarmOnOffTime,
        /// <summary>
        /// The G4 map names from AlarmOnOffTime to VTDeviceRatio are also in ordinal alphabetical
        /// order, upper-case letters sorting before lower-case ones, so CT_Polarity precedes
        /// Channel_Description. Keeping that order when adding a name means inserting mid-run and
        /// shifting every later value by one.
        /// </summary>
        CT_DEV_RATIO,
        CT_Polarity,
        Channel_Description,
        /// <summary>
        /// A member named DateTime is legal. Outside this enum it is always written
        /// StandardConfigurationEnum.DateTime, so it never clashes with System.DateTime. The same
        /// holds for Path, Data, ID and other members named like common types.
        /// </summary>
        DateTime,
        EN_EMISSION,
        EPRI_EMI16_MAPALTERNATIVE,
        KFactor,
        LDEV_VTHD_THR,
        NomPrimarySecondary,
        NominalVRMSph,
        PT_DEV_RATIO,
        PT_PRI_VRMS,
        PT_SEC_VRMS,
        PhaSel,
        PhaseDeviationThreshold,
        Trigger,
        VT1_RATIO_NUM,
        VT2_RATIO_NUM,
        VTDeviceRatio,
        /// <summary>
        /// TimeZoneOffsetNoDST is tagged "INT8". RecorderFirstMeasurementTimeInPqzFile and
        /// RecorderLastMeasurementTimeInPqzFile after it are "PQZTIME", first before last.
        /// </summary>
        [Type("INT8")]
        TimeZoneOffsetNoDST,
        [Type("PQZTIME")]
        RecorderFirstMeasurementTimeInPqzFile,
        [Type("PQZTIME")]
        RecorderLastMeasurementTimeInPqzFile,
        /// <summary>
        /// PQZ file configuration: the PQZ module version, the instant configuration XML and the
        /// archive gap in seconds.
        /// </summary>
        [Type("STRING")]
        PQZMODULEVERSION,
        /// <summary>
        /// CONFIGURATION_XML is "STRING" and PQZCONFIG_GAP "INT8", following PQZMODULEVERSION.
        /// These three keep the order the summary above them gives, which is not alphabetical.
        /// </summary>
        [Type("STRING")]
        CONFIGURATION_XML,
        [Type("INT8")]
        PQZCONFIG_GAP,
        [Type("STRING")]
        CATSelectedEvents,
        [Type("VSTRING")]
        ConfigCustomVavent,
        [Type("VUINT4")]
        FENROBEXEventsList,
        [Type("STRING")]
        FeedersNamesStringList,
        [Type("STRING")]
        FormatOfTheDate,
        [Type("BOOL")]
        IsFromEdit,
        [Type("INT8")]
        ItemCreationUTCTime,
        [Type("STRING")]
        ModificationTime,
        [Type("STRING")]
        OperationParameters,
        [Type("STRING")]
        PathToCustomExportMeasurementParameters,
        [Type("STRING")]
        ReportGenerationFilterAndSettingsPQZ,
        [Type("VSTRING")]
        SCADA_CommonAlarms,
        [Type("STRING")]
        SCADA_ElectricMapping,
        /// <summary>
        /// From CATSelectedEvents to XMLTaskWavePeriodResType the names are sorted by ordinal
        /// comparison. That is why ScopeEnd gets a lower value than ScopeStart, and
        /// XMLMeasurementAndRecordsSearchEndTime a lower value than its StartTime partner. The two
        /// time keys of each pair are not start-then-end by value.
        /// </summary>
        [Type("PQZTIME")]
        ScopeEnd,
        [Type("PQZTIME")]
        ScopeStart,
        [Type("STRING")]
        TaskElectricalMapping,
        [Type("STRING")]
        TaskElectricalNetworkParameters,
        [Type("STRING")]
        TaskGuid,
        [Type("STRING")]
        TaskSelectedTagsOrder,
        [Type("VINT1")]
        TaskTriggerTypeOptions,
        [Type("UINT1")]
        TimePattern,
        [Type("STRING")]
        WorkstationCultureDateTimeFormat,
        [Type("PQZTIME")]
        XMLMeasurementAndRecordsSearchEndTime,
        [Type("PQZTIME")]
        XMLMeasurementAndRecordsSearchStartTime,
        [Type("STRING")]
        XMLTaskAttrContainerStr,
        [Type("STRING")]
        XMLTaskEnergyRes,
        [Type("UINT1")]
        XMLTaskEnergyResType,
        [Type("STRING")]
        XMLTaskEventLogParameters,
        [Type("INT8")]
        XMLTaskEventLogPostEventMargin,
        [Type("INT8")]
        XMLTaskEventLogPreEventMargin,
        [Type("INT8")]
        XMLTaskEventRecordPrePostMarginPostEvent,
        [Type("INT8")]
        XMLTaskEventRecordPrePostMarginPreEvent,
        [Type("STRING")]
        XMLTaskEventToRecordsParameters,
        [Type("UINT1")]
        XMLTaskExportDataOutputFileDataRecordsType,
        [Type("UINT1")]
        XMLTaskHighEventsResType,
        [Type("UINT1")]
        XMLTaskHighPeriodResType,
        [Type("STRING")]
        XMLTaskHighRes,
        [Type("STRING")]
        XMLTaskHighResForEvents,
        [Type("STRING")]
        XMLTaskIDString,
        [Type("BOOL")]
        XMLTaskIsScaleUnits,
        [Type("STRING")]
        XMLTaskLowRes,
        [Type("UINT1")]
        XMLTaskLowResType,
        [Type("STRING")]
        XMLTaskSelectedComponentsElectricalMap,
        [Type("UINT1")]
        XMLTaskWaveEventsResType,
        [Type("STRING")]
        XMLTaskWaveForEvents,
        [Type("STRING")]
        XMLTaskWaveForm,
        [Type("UINT1")]
        XMLTaskWavePeriodResType,
        /// <summary>
        /// Configuration names the client infrastructure (FENROBEX.Client.Infrastructers) uses.
        /// </summary>
        [Type("BOOL")]
        IsRealtimeParametersSupport,
        /// <summary>
        /// InstrumentType and RemoteComponentID are "STRING", IsWebServerSupport is "BOOL".
        /// InstrumnetState further down keeps its spelling as written and is tagged "UINT1".
        /// </summary>
        [Type("STRING")]
        InstrumentType,
        [Type("STRING")]
        RemoteComponentID,
        [Type("BOOL")]
        IsWebServerSupport,
        /// <summary>
        /// GPSCoordinates is tagged "VREAL8", as is Location further down. GPSLatitude and
        /// GPSLongitude near the end are separate untagged members.
        /// </summary>
        [Type("VREAL8")]
        GPSCoordinates,
        LineDiagramsPosition,
        [Type("UINT1")]
        InstrumnetState,
        [Type("STRING")]
        ChannelsToName,
        [Type("STRING")]
        FENROBEXVersion,
        [Type("BOOL")]
        IgnoreTransportTimeAtSync,
        /// <summary>
        /// The compliance and detection keys here mix kinds.
        /// CompliancesDefinition_MeasurementParameterCodes_Compliance and
        /// OverAllDevice_EventComplianceCodeList are "VSTRING",
        /// EventDetection_ValueProviders_Compliance "STRING" and Registration_SupportedEvents
        /// "VUINT4", while the others have none.
        /// </summary>
        EventDetection_ChannelsOfRunningDetectors_Compliance,
        [Type("VSTRING")]
        CompliancesDefinition_MeasurementParameterCodes_Compliance,
        [Type("STRING")]
        EventDetection_ValueProviders_Compliance,
        [Type("VUINT4")]
        Registration_SupportedEvents,
        [Type("VSTRING")]
        OverAllDevice_EventComplianceCodeList,
        OverAllDevice_Name,
        EventDetection_EnabledTransientTypes,
        Components_Secondary,
        Components_Primary,
        OverAllDevice_DeviceType,
        [Type("STRING")]
        DataBaseType,
        [Type("BOOL")]
        IsAdmin,
        [Type("VSTRING")]
        RecalcData,
        [Type("STRING")]
        NetworkFeederMapping,
        [Type("VSTRING")]
        MeasurmentsParameters,
        [Type("STRING")]
        CustomParametersPath,
        [Type("BOOL")]
        IsCurrentUserHasAdminPermissions,
        [Type("BOOL")]
        IsCurrentUserIsMasterAdmin,
        /// <summary>
        /// SerialNo through PMUCommandDataMethod carry no attributes, including several password
        /// and FTP keys. Nothing in this enum marks a key as sensitive; any such handling rests on
        /// the names alone.
        /// </summary>
        SerialNo,
        CurrentVersion,
        CurrentBootLoaderVersion,
        CurrentProtocolVersion,
        EncryptedDeviceName,
        FtpUrl,
        FtpLogin,
        FtpPassword,
        FTPTimeout,
        ModbusTimeout,
        SmtpUserPassword,
        SmtpPassword,
        AlertTimePendingOnCommFailIn,
        AlertTime__UnAcknowledgedSagSwellPendingIn,
        Alert_Email_Send_Enable_Disable,
        Alert_Email_Server_Enable,
        SMTPAuthenticationUsesSecureLogin,
        UseExplicitSSLMode,
        Alert_Email_Server_Send_Type,
        Alert_Email_Server_Enabled_On_Error,
        Alert_Email_Server_Enabled_On,
        Alert_Email_UseSSL,
        Alert_Byte_Received_In_Minutes,
        Alert_Email_Server_Port,
        Alert_Event_Rate_Exceeds_Enabled_On,
        Coordinates,
        FactoryEventsCategory,
        DI0_State,
        Serial_No__Hardware_Version,
        Communication_Restrictions,
        InformationForPQZIPAddInPhaseSourcesTable,
        ComponentTimeSinchonization,
        GatewayGSM_PIN,
        AlertPageSenderPassword,
        AlertPortPassword,
        AlertFTPPassword,
        FTP_Backup_Folder,
        PM_SQLite_Database_Path,
        Enable_Disable_Database_Limit_Alert_In_Days,
        PMUCommandDataMethod,
        [Type("BOOL")]
        IsEncrypted,
        [Type("STRING")]
        DatabaseServerUserName,
        [Type("STRING")]
        DatabaseServerPassword,
        /// <summary>
        /// The C_PREF_ keys are tagged "STRING", "REAL8", "STRING" and "BOOL", with
        /// PQ_PREF_MULTIPLIER_RATIO_FOR_CHANNEL ("UINT1") between them. Its prefix differs, but it
        /// sits inside the same run by position.
        /// </summary>
        [Type("STRING")]
        C_PREF_ELECTRICAL_CONFIGURATION,
        [Type("REAL8")]
        C_PREF_INCOMING_SIGNAL_FREQUENCY,
        [Type("STRING")]
        C_PREF_NETWORK_NAME,
        [Type("UINT1")]
        PQ_PREF_MULTIPLIER_RATIO_FOR_CHANNEL,
        [Type("BOOL")]
        C_PREF_IS_SYNCHRONIZED_WITH_UNIT,
        [Type("STRING")]
        NetworkName,
        [Type("REAL8")]
        Frequency,
        [Type("REAL4")]
        PhysicalPrimaryKBase,
        [Type("REAL4")]
        PhysicalSecondaryKBase,
        [Type("REAL4")]
        PhysicalPhaseShift,
        [Type("REAL4")]
        DCOffsetAdjustment,
        /// <summary>
        /// PrimaryCTRatio to IRatioNeutral are all "REAL8", matching STD_RES_PT_PRI to
        /// STD_RES_CT_SEC. The plain run goes CT, PT, then V and I, while the explicit STD_RES_ run
        /// starts with PT.
        /// </summary>
        [Type("REAL8")]
        PrimaryCTRatio,
        [Type("REAL8")]
        SecondaryCTRatio,
        [Type("REAL8")]
        PrimaryPTRatio,
        [Type("REAL8")]
        SecondaryPTRatio,
        [Type("REAL8")]
        VRatio,
        [Type("REAL8")]
        IRatio,
        [Type("REAL8")]
        PrimaryCTRatioNeutral,
        [Type("REAL8")]
        SecondaryCTRatioNeutral,
        [Type("REAL8")]
        VRatioNeutral,
        [Type("REAL8")]
        IRatioNeutral,
        [Type("UINT1")]
        ChannelTagSelection,
        [Type("UINT1")]
        ChannelTagConfig,
        ChannelTagAssignment,
        [Type("BOOL")]
        ChannelPartOfPUW,
        [Type("BOOL")]
        SettingsChanged,
        /// <summary>
        /// DeviceName is "STRING", ChannelNumberAndPQZConnectionValues "VINT1", DeviceDescription
        /// "VSTRING" and DisplayName "STRING". Description keys here are vectors while the name
        /// keys are single strings.
        /// </summary>
        [Type("STRING")]
        DeviceName,
        [Type("VINT1")]
        ChannelNumberAndPQZConnectionValues,
        [Type("VSTRING")]
        DeviceDescription,
        [Type("STRING")]
        DisplayName,
        [Type("UINT1")]
        ComponentDBStatus,
        [Type("STRING")]
        DEVICE_NODE_NAME,
        /// <summary>
        /// The SERVER_UPDATE_NUMBER_ keys are "STRING", "REAL8" and "INT4" in that order, and
        /// ServerName, ServerRootName and ServerDescription after them are "STRING".
        /// </summary>
        [Type("STRING")]
        SERVER_UPDATE_NUMBER_VERSION,
        [Type("REAL8")]
        SERVER_UPDATE_NUMBER_INCLUDING_MINOR_VERSION,
        [Type("INT4")]
        SERVER_UPDATE_NUMBER,
        [Type("STRING")]
        ServerName,
        [Type("STRING")]
        ServerRootName,
        [Type("STRING")]
        ServerDescription,
        /// <summary>
        /// TreeItemX and TreeItemY are adjacent "REAL8" keys with X first. PQTStartDT to
        /// ValidateCert after them have no kind.
        /// </summary>
        [Type("REAL8")]
        TreeItemX,
        [Type("REAL8")]
        TreeItemY,
        PQTStartDT,
        PQTEndDT,
        EnableTimeRange,
        ValidateCert,
        [Type("BOOL")]
        HasPUSynchLabel,
        [Type("BOOL")]
        PhysicalUnitPresetZeroDCEnabled,
        /// <summary>
        /// ChannelPrimary, ChannelSecondary, ChannelPhaseShift and ChannelDCOffset are each
        /// "REAL4". The later ChannelStandardConfigs... and Channel... members near the end are
        /// untagged.
        /// </summary>
        [Type("REAL4")]
        ChannelPrimary,
        [Type("REAL4")]
        ChannelSecondary,
        [Type("REAL4")]
        ChannelPhaseShift,
        [Type("REAL4")]
        ChannelDCOffset,
        [Type("STRING")]
        ItemName,
        [Type("STRING")]
        MACAddress,
        /// <summary>
        /// SNTPAlternate comes before SNTPMain here, while STD_TIME_SETTINGS_MAIN_SNTP (9) comes
        /// before STD_TIME_SETTINGS_ALTERNATE_SNTP (10). MainSNTPAddr and AlternateSNTPAddr near
        /// the end keep main first again.
        /// </summary>
        [Type("STRING")]
        SNTPAlternate,
        [Type("STRING")]
        SNTPMain,
        [Type("UINT1")]
        SelectedSyncSourceMode,
        [Type("PQZTIME")]
        DeviceSecondDateTime,
        [Type("UINT1")]
        SelectedClockSignalStrength,
        /// <summary>
        /// TimeZoneCorrectionFromUTC and DaylightSavingTimeOffset are "INT4", unlike the "INT8" on
        /// GMTOffsetInSec. DeviceDateTime and DeviceSecondDateTime are "PQZTIME".
        /// </summary>
        [Type("INT4")]
        TimeZoneCorrectionFromUTC,
        [Type("INT4")]
        DaylightSavingTimeOffset,
        [Type("PQZTIME")]
        DeviceDateTime,
        UseServerTimeZone,
        CanShowModbusCommandSectionInAddOn,
        ModbusTransmitConfiguration,
        ModbusMasterReceiveConfiguration,
        Altitude,
        App_FolderForBackupFileFullPath,
        FWUP_FolderToBackupFirmwareInServerComputer,
        PmuRawCommand,
        [Type("STRING")]
        PmuCommandResponseFrame,
        /// <summary>
        /// The CONF_ ratio keys have no kind except CONF_USE_WAVEFORM_FOR_SEQUENCES ("BOOL") and
        /// CONF_VCNS_RATIO and CONF_ICNS_RATIO ("REAL8"). CONF_CONFIGURATION_MODE sits between CT
        /// primary and CT secondary.
        /// </summary>
        CONF_PT_RATIO_PRI,
        CONF_PT_RATIO_SEC,
        CONF_CT_RATIO_PRI,
        CONF_CONFIGURATION_MODE,
        CONF_CT_RATIO_SEC,
        CONF_VPH_RATIO,
        CONF_IPH_RATIO,
        [Type("BOOL")]
        CONF_USE_WAVEFORM_FOR_SEQUENCES,
        CONF_RESID_CT_N_PRI,
        CONF_RESID_PT_N_PRI,
        CONF_RESID_PT_N_SEC,
        CONF_RESID_CT_N_SEC,
        [Type("REAL8")]
        CONF_VCNS_RATIO,
        [Type("REAL8")]
        CONF_ICNS_RATIO,
        DBStorageDays,
        DBDataStorageBehavior,
        SourceType,
        ItemID,
        [Type("STRING")]
        UnitID,
        /// <summary>
        /// The ModbusMaster... keys come in two families, plain and ...Communication..., each with
        /// baud rate, data bit, stop bit and parity in the same order. They sit three apart by
        /// position, for example ModbusMasterCommunicationBaudRate after ModbusMasterCommunication.
        /// </summary>
        ModbusMasterTransmitConfiguration,
        ModbusBaudRate,
        ModbusDatabit,
        ModbusStopBit,
        ModbusParity,
        ModbusPowerCalculationType,
        ModbusMasterUnitType,
        ModbusMasterCommunication,
        ModbusMasterCommunicationBaudRate,
        ModbusMasterCommunicationDatabit,
        ModbusMasterCommunicationStopBit,
        ModbusMasterCommunicationParity,
        ModbusMasterCommunicationUnitType,
        /// <summary>
        /// The DataService_ keys are a run of untagged names, several of them ports. Each takes one
        /// more than the last, so DataService_Port is one above DataService_Oracle12Port.
        /// </summary>
        LocalServer_DatabaseType,
        System_SQL_Server_Name,
        DataService_WorkDatabase,
        DataService_AJSDatabase,
        DataService_AppendPortNumber,
        DataService_AzureSQLPort,
        DataService_ServerSSL,
        DataService_CertificateFilePath,
        DataService_ApiKey,
        DataService_PIPortNumber,
        DataService_SQL2014Port,
        DataService_Oracle12Port,
        DataService_Port,
        DataService_TeradataPort,
        DataService_AWSTeradataPort,
        DataService_PIServerPort,
        [Type("VSTRING")]
        COMMENT_SOURCE_COMPONENT,
        /// <summary>
        /// The upper-case fetching keys from ENABLE_DOWNLOAD to FETCH_METHOD carry kinds only on
        /// FTP_USERNAME, ENABLE_TIME_RANGE, ENABLE_DOWNLOAD_SCHEDULE and DOWNLOAD_SCHEDULE.
        /// </summary>
        ENABLE_DOWNLOAD,
        DATA_FETCHER,
        COLLAPSE_TRANSPARENCY_ON_CLICK,
        FILE_SOURCE,
        FTP_PORT,
        /// <summary>
        /// FTP_USERNAME is tagged "STRING" while FTP_PASSWORD right after it is untagged, so a loop
        /// over kinds would skip the password.
        /// </summary>
        [Type("STRING")]
        FTP_USERNAME,
        FTP_PASSWORD,
        [Type("BOOL")]
        ENABLE_TIME_RANGE,
        DOWNLOAD_START_TIME,
        DOWNLOAD_END_TIME,
        [Type("BOOL")]
        ENABLE_DOWNLOAD_SCHEDULE,
        [Type("STRING")]
        DOWNLOAD_SCHEDULE,
        ENABLE_DATA_PROCESSING,
        ENABLE_DATA_ANALYSIS,
        TABLE_VIEW,
        FETCH_METHOD,
        /// <summary>
        /// BackupFolder and BackupFolderMaxSize are untagged. BackupPath and
        /// MAX_BACK_UP_FOLDER_SIZE_IN_MB ("UINT8") further down are separate members.
        /// </summary>
        BackupFolder,
        BackupFolderMaxSize,
        [Type("STRING")]
        FirmwareFTPOrSFTPType,
        G5PureFirmwareFTPOrSFTPType,
        FirmwareFTPSAddress,
        FirmwareFileSource,
        FirmwareFileName,
        FirmwareUsername,
        FirmwarePassword,
        G5PLMCOMM,
        G5PS2COMM,
        PreAcquisition,
        PostAcquisition,
        PLMType,
        VerbosityLogFilePathReadings,
        VerbosityLogEnableReadings,
        LogMailsFilePathReadings,
        LogMailsEnableReadings,
        VerbosityLogFilePathDiagnostics,
        VerbosityLogEnableDiagnostics,
        LogMailsFilePathDiagnostics,
        LogMailsEnableDiagnostics,
        DataLifetimeLogs,
        DataLifetimeEnableLogs,
        StatusFeedbackEnabled,
        StatusFeedbackQueueSizeLimit,
        G5VirtualMemoryParameter1,
        G5VirtualMemoryParameter2,
        G5VirtualMemoryParameter3,
        BackuEnable,
        EnableProfilingData,
        ENABLE_DOWNLOAD_TIME_RANGE_SET,
        DOWNLOAD_TIME_RANGE_START_TIME,
        DOWNLOAD_TIME_RANGE_END_TIME,
        ExcludeStart,
        [Type("VSTRING")]
        ACQ_LIST_OF_DEVICES,
        [Type("STRING")]
        DownloadSchedule,
        PhysicalDevicePortName,
        PhysicalDevicePortBaudRate,
        PhysicalDevicePortHDLCAddress,
        GateWaySerialNumber,
        Compliance_AllAvailableCompliances,
        [Type("VSTRING")]
        Compliance_EnabledCompliances,
        [Type("VUINT4")]
        EnabledEvents,
        Communication_GSM_OverrideCoundter,
        Communication_GSM_InputRatio,
        UserBox_Feeder_Name,
        [Type("STRING")]
        Domain_Comp_Configuration_ParamList,
        [Type("VUINT4")]
        Compliance_EventID,
        [Type("VSTRING")]
        Compliance_MeasurmentParamsRequired,
        [Type("VUINT4")]
        CurrentlyEnabledEvents,
        [Type("STRING")]
        StandStationRandomSelectionConf,
        [Type("STRING")]
        DataFetcherType,
        [Type("STRING")]
        DataFetcherMode,
        [Type("STRING")]
        RemotePath,
        [Type("STRING")]
        HTTPRemoteDirectory,
        [Type("STRING")]
        RetryTimeout,
        [Type("STRING")]
        MaxConnection,
        IEC61000_4_30NagativeComponent,
        SamplingSettings,
        CurveRMSAggregationTime,
        PQParametersAggregationTime,
        LRICalculation,
        LRIKFactor,
        [Type("STRING")]
        PEER_TO_PEER_CERTIFICATE,
        [Type("REAL8")]
        EventDetection_FaultDistance,
        [Type("UINT1")]
        NetworkFeederTopology,
        [Type("REAL8")]
        NetworkFeederRelEnergyLossCA,
        [Type("STRING")]
        NetworkFeederName,
        [Type("BOOL")]
        NetworkFeederEnabled,
        [Type("UINT4")]
        NetworkFeederNetTreeID,
        [Type("STRING")]
        c167_Field_ItemName,
        [Type("REAL8")]
        c2A_Field_HarmRatioBase,
        [Type("UINT1")]
        c109_Field_IsConfigured,
        [Type("REAL4")]
        IDC2HREZM2CCUChPrimaryNominalAmplitude,
        [Type("UINT1")]
        IDC2HREZM2ChTypesUsed,
        [Type("REAL4")]
        IDC2HREZM2CCUChSecondaryNominalAmplitude,
        [Type("REAL4")]
        IDC2HREZM2ChPhasePosition,
        [Type("REAL4")]
        IDC2HREZM2ChOffset,
        [Type("UINT1")]
        CHANNEL_TYPE,
        [Type("UINT1")]
        ANALOG_ROUND_TYPE,
        [Type("REAL4")]
        ANALOG_ORIGINAL_RANGE_VALUE_LOW,
        [Type("REAL4")]
        ANALOG_ORIGINAL_RANGE_VALUE_HIGH,
        [Type("REAL4")]
        ANALOG_TARGET_RANGE_VALUE_LOW,
        [Type("REAL4")]
        ANALOG_TARGET_RANGE_VALUE_HIGH,
        [Type("STRING")]
        ANALOG_UNIT,
        [Type("REAL4")]
        ANALOG_LSD_WEGHT,
        [Type("REAL8")]
        FREQUENCY,
        [Type("STRING")]
        DIGITAL_INPUT_NAME,
        [Type("UINT1")]
        DIGITAL_INPUT_TYPE,
        [Type("UINT1")]
        TAGS,
        [Type("UINT4")]
        VIRTUAL_PHYSICAL_CHANNEL_ID_1,
        [Type("REAL4")]
        VIRTUAL_FACTOR_1,
        [Type("UINT4")]
        VIRTUAL_PHYSICAL_CHANNEL_ID_2,
        [Type("REAL4")]
        VIRTUAL_FACTOR_2,
        [Type("UINT4")]
        VIRTUAL_PHYSICAL_CHANNEL_ID_3,
        [Type("REAL4")]
        VIRTUAL_FACTOR_3,
        [Type("UINT4")]
        VIRTUAL_PHYSICAL_CHANNEL_ID_4,
        [Type("REAL4")]
        VIRTUAL_FACTOR_4,
        [Type("REAL8")]
        REF_VALUE,
        [Type("UINT4")]
        NETWORK_ID,
        [Type("UINT1")]
        TOPOLOGY,
        [Type("REAL4")]
        CT_RELATION_PRIMARY,
        [Type("REAL4")]
        CT_RELATION_SECUNDARY,
        [Type("REAL4")]
        ANALOG_LOWEST_VALUE,
        [Type("REAL4")]
        ANALOG_HIGHEST_VALUE,
        [Type("UINT4")]
        PHYSICAL_CHANNEL_ID,
        [Type("VUINT4")]
        VIRTUAL_CHANNELS_ID,
        [Type("VUINT4")]
        RN_PHYSICAL_CHANNELS_ID,
        [Type("VUINT4")]
        EPS_PHYSICAL_CHANNELS_ID,
        [Type("STRING")]
        UNITS,
        [Type("UINT1")]
        SAMPLERS,
        [Type("BOOL")]
        IS_APPLICATION,
        [Type("REAL4")]
        LOWEST_VALUE,
        [Type("REAL4")]
        HIGHEST_VALUE,
        [Type("REAL4")]
        ALRAM_CLOSE_VALUE,
        [Type("REAL4")]
        ALARM_OPEN_VALUE,
        [Type("UINT4")]
        NUMBER_DECIMALS_DISPLAY,
        [Type("UINT1")]
        ROUND_TYPE,
        [Type("UINT1")]
        VIRTUAL_CHANNEL_TYPE_CONFIG,
        [Type("UINT1")]
        VIRTUAL_CHANNEL_TAG_CONFIG,
        [Type("REAL8")]
        VIRTUAL_CHANNEL_NOMINAL_CONFIG,
        [Type("UINT1")]
        VIRTUAL_CHANNEL_TOPOLOGY,
        [Type("STRING")]
        VIRTUAL_CHANNEL_NAME_CONFIG,
        [Type("REAL4")]
        VIRTUAL_CHANNEL_FACTOR_1_CONFIG,
        VIRTUAL_CHANNEL_PHYSICAL_CHANNEL_1_CONFIG,
        [Type("REAL4")]
        VIRTUAL_CHANNEL_FACTOR_2_CONFIG,
        VIRTUAL_CHANNEL_PHYSICAL_CHANNEL_2_CONFIG,
        [Type("REAL4")]
        VIRTUAL_CHANNEL_FACTOR_3_CONFIG,
        VIRTUAL_CHANNEL_PHYSICAL_CHANNEL_3_CONFIG,
        [Type("REAL4")]
        VIRTUAL_CHANNEL_FACTOR_4_CONFIG,
        VIRTUAL_CHANNEL_PHYSICAL_CHANNEL_4_CONFIG,
        /// <summary>
        /// Configuration names the client infrastructure (FENROBEX.Client.Infrastructers) uses.
        /// </summary>
        Callback_DeliveredPercent,
        Callback_ReportAlarmHV,
        Callback_ReportAlarmLV,
        Callback_ReportAlarmMV,
        Callback_ReportAll,
        Callback_ReportCaptureHV,
        Callback_ReportCaptureLV,
        Callback_ReportCaptureMV,
        Callback_ReportDisturbanceHV,
        Callback_ReportDisturbanceLV,
        Callback_ReportDisturbanceMV,
        Callback_ReportPeriodic,
        DB_ConnectionString,
        ExternalDb_ConnectionString,
        G4_PQZIP_Translator_ChannelConfiguration,
        G4Component_ListeningPort,
        Activ_timeout_in_sec_Add,
        Activ_timeout_in_sec_Monitor,
        Activ_timeout_in_sec_Parallel,
        Activ_timeout_in_sec_Serial,
        Alarm_Notification_NotificationFilter,
        EnergyCell_integral_period,
        Energy_integration_interval_1,
        Energy_integration_interval_2_3Phase,
        Energy_integration_time_1,
        Energy_integration_time_1_1Phase,
        Energy_integration_time_2_1Phase,
        Energy_integration_time_2_3Phase,
        Energy_integration_time_3_1Phase,
        Energy_integration_time_3_3Phase,
        G4_PQZIP_Translator_MeasurementUnit,
        Number_of_days_included_in_the_DB,
        Retransmission_NumberOfConnectionAttempts,
        Retransmission_PQMeasurementMask,
        Retransmission_SourcePort,
        Retransmission_DestinationPort,
        Retransmission_IPAddress,
        Retransmission_Interval,
        G3_SelectedDevices,
        G4Component_ModbusParity,
        G4Station_CommunicationBaudRate,
        G4Station_CommunicationDataBits,
        G4Station_CommunicationEnterpriseProtocolType,
        G4Station_CommunicationFlowProtocol,
        G4Station_CommunicationParity,
        G4Station_CommunicationPortName,
        G4Station_CommunicationProtocol,
        G4Station_CommunicationStopBits,
        G4Station_ModbusConnectionType,
        G4Station_ModbusServerAddress,
        G4Station_Port,
        PQZIP_Port,
        TimeshiftThresholdMs,
        // Names the server and other parts use.
        ChannelConfiguration_ChannelIOType,
        ChannelConfiguration_ChannelIOTypeLetter,
        ChannelConfiguration_ChannelStateString,
        ChannelConfiguration_ChannelBinaryString,
        ChannelConfiguration_ChannelStateTypeString,
        ChannelConfiguration_ChannelIONameString,
        ChannelConfiguration_ChannelIODescriptionString,
        ChannelConfiguration_ChannelOrderedByFeederIDList,
        ChannelConfiguration_ChannelType,
        ChannelConfiguration_ChannelValueInPhysicalUnits,
        ChannelConfiguration_NameOfChannel,
        ChannelConfiguration_ChannelTreeID,
        ChannelConfiguration_FeederIDForGivenElectricalID,
        ChannelConfiguration_IsChannelEnabled,
        FeederActivation,
        FeederID,
        My_ChannelNum,
        StateReferenceChannel,
        [Type("BOOL")]
        IsRemoveDCOffset,
        [Type("BOOL")]
        IsAntiAliasingFilter,
        MAP_CHANNEL_F_MIN,
        MAP_CHANNEL_F_MAX,
        [Type("UINT1")]
        TagConfig,
        VscaleFactor,
        CscaleFactor,
        [Type("REAL8")]
        VoltageNominal,
        MultFactor,
        MultFactorVI,
        RangeMultFactorV,
        RangeMultFactorI,
        RangeMultFactorV_2,
        RangeMultFactorV_3,
        DCOffset,
        VoltageNominalScale,
        CurrentNominalScale,
        [Type("STRING")]
        Organization,
        [Type("STRING")]
        AddOnDestFolder,
        [Type("STRING")]
        AddOnSourceZip,
        ENCRYPTED_FTP_PASSWORD,
        ENCRYPTED_SMTP_PASSWORD,
        SNMP_VERISON_3_AUTHENTCATION_PASSWORD,
        SNMP_VERISON_3_PRIVACY_PASSWORD,
        [Type("STRING")]
        TASK_RESOLUTION_DATA_PARAMS,
        [Type("STRING")]
        TASK_RESOLUTION_SUMMARY_PARAMS,
        [Type("STRING")]
        CsvSignalParameters,
        [Type("UINT1")]
        EventResolution,
        [Type("STRING")]
        CometradeSignalParameters,
        [Type("UINT1")]
        ComtradeResolution,
        [Type("UINT1")]
        PQDIFResolution,
        [Type("STRING")]
        ExcelSignalParameters,
        [Type("UINT1")]
        ExcelResolution,
        [Type("STRING")]
        EventSignalParameters,
        [Type("STRING")]
        GATEWAY_CONNECTION_ID,
        [Type("STRING")]
        GATEWAY_TCP_PORT,
        [Type("STRING")]
        FTP_SERVER_PROTOCOL,
        [Type("VSTRING")]
        MEASUREMENT_PARAM_LIST,
        [Type("STRING")]
        SYSTEM_TO_ELECTRIC_NTW_MAP_PATH,
        [Type("STRING")]
        UNDEFINED,
        [Type("STRING")]
        PROTOCOL_MAPPING_PATH,
        [Type("BOOL")]
        GATEWAY_DATA_ENCRYPTION,
        [Type("STRING")]
        GATEWAY_USER_NAME,
        [Type("STRING")]
        GATEWAY_PASSWORD,
        [Type("STRING")]
        WEB_SOCKET_SESSION_ID,
        [Type("UINT4")]
        IS_IP_ACQUISITION_ENABLE,
        [Type("STRING")]
        IP_ADDRESS,
        [Type("STRING")]
        PQZProtocolVersion,
        SelectRealTimeParameters,
        [Type("VSTRING")]
        SupportedParametersForRealTime,
        [Type("BOOL")]
        RealTimeRequestShouldLogout,
        [Type("STRING")]
        ErrorDescription,
        [Type("VSTRING")]
        Addons_AddonsToBeDeleted,
        [Type("STRING")]
        ProtocolMappingFolderPath,
        [Type("STRING")]
        PQZParserGetComplianceRelatedConfigurationReport,
        [Type("VUINT4")]
        PQZParserGetComplianceRequiredEventIDs,
        [Type("VSTRING")]
        PQZParserGetComplianceRequiredMonitoredParameters,
        [Type("UINT1")]
        OnlineFlag,
        [Type("VSTRING")]
        PQZParserCompliance,
        [Type("VSTRING")]
        CompliancesToCalculate,
        [Type("INT4")]
        ComplianceCalcDelayInMinutes,
        [Type("UINT1")]
        CompTypeAsByte,
        [Type("STRING")]
        CompUnitTye,
        [Type("STRING")]
        G4Loc,
        [Type("STRING")]
        G4TransportType,
        [Type("STRING")]
        G4Url,
        G4Password,
        G4CloudPortalEncrPassword,
        [Type("STRING")]
        CompSourceName,
        [Type("BOOL")]
        IniIsOnPremise,
        [Type("STRING")]
        CompDBUserName,
        [Type("STRING")]
        CompDBPassWord,
        [Type("BOOL")]
        DBAuthenticationWindows,
        [Type("BOOL")]
        DBSqlServerSnapShotIsolation,
        [Type("BOOL")]
        DBSqlServerSnapShotCommittedOn,
        [Type("STRING")]
        CompPath,
        [Type("INT8")]
        CompServerUTCOffset,
        [Type("BOOL")]
        IsComplianceAutoLimitValues,
        [Type("VSTRING")]
        CompCompliances,
        [Type("STRING")]
        CompUID,
        [Type("STRING")]
        CompDBVersion,
        [Type("STRING")]
        CompDBInstVersion,
        [Type("BOOL")]
        IDNIsRegistered,
        [Type("BOOL")]
        IsMarkAsResetted,
        [Type("VUINT4")]
        CompEventIDToDo,
        [Type("VUINT4")]
        CompEventIDToIgnore,
        [Type("BOOL")]
        G4Active,
        [Type("STRING")]
        IniParameterDetails,
        [Type("STRING")]
        DataBaseServerAddress,
        [Type("BOOL")]
        IsEncryptionEnabled,
        [Type("STRING")]
        UserCredentialName,
        [Type("STRING")]
        UserPasswordCredential,
        [Type("BOOL")]
        Encrypt,
        [Type("BOOL")]
        TrustServerCertificate,
        [Type("BOOL")]
        MultiSubnetFailover,
        [Type("STRING")]
        DataBaseFilePath,
        [Type("STRING")]
        ComponentFilePath,
        [Type("STRING")]
        DataBaseVersion,
        [Type("BOOL")]
        IsWriteWaveform,
        [Type("BOOL")]
        IsEnableCommunication,
        [Type("VSTRING")]
        ListChildNodesInVirtualComp,
        [Type("VSTRING")]
        ListGuidsOfVirtualComponents,
        [Type("STRING")]
        SQLServerUserName,
        [Type("STRING")]
        SQLServerUserPassword,
        [Type("STRING")]
        SQLServerPassword,
        [Type("BOOL")]
        SQLServerSecure,
        [Type("BOOL")]
        IsCloud,
        [Type("BOOL")]
        IsHybrid,
        [Type("STRING")]
        ServerFirmwareVersion,
        [Type("INT4")]
        RemoteServers,
        [Type("STRING")]
        SecurityAllowedProtocols,
        [Type("BOOL")]
        IsDaylightSavingTime,
        [Type("VUINT2")]
        LocalPorts,
        [Type("VSTRING")]
        Certificates,
        [Type("STRING")]
        ServerDBVersion,
        [Type("VSTRING")]
        ComponentGuidsFilter,
        [Type("VREAL8")]
        Location,
        [Type("STRING")]
        ComponentFriendlyName,
        [Type("STRING")]
        Seral,
        [Type("STRING")]
        BackupPath,
        ComponentActivateDate,
        [Type("STRING")]
        DataBaseOwner,
        [Type("STRING")]
        DataBaseHost,
        [Type("STRING")]
        DataBaseUserName,
        [Type("STRING")]
        DataBasePassword,
        [Type("BOOL")]
        DataBaseIsWindowsSecurity,
        [Type("BOOL")]
        DataBaseRemoveNetServices,
        [Type("BOOL")]
        DataBaseVerifyServerCertificate,
        [Type("STRING")]
        SQLiteRootFolder,
        [Type("STRING")]
        Version,
        [Type("BOOL")]
        EncryptionInDataBase,
        [Type("STRING")]
        DataBase_DataBaseType,
        [Type("STRING")]
        DataBase_Host,
        [Type("STRING")]
        DataBase_UserName,
        [Type("STRING")]
        DataBase_UserPassword,
        [Type("BOOL")]
        DataBase_IntegratedSecurity,
        [Type("BOOL")]
        DataBase_EncryptSQLConnection,
        [Type("BOOL")]
        DataBase_TrustServerCertificate,
        [Type("STRING")]
        UNIT_NAME_KEY,
        [Type("BOOL")]
        UntrustedUnit,
        [Type("REAL8")]
        FloorOverVoltage,
        [Type("BOOL")]
        EnableFloorOverVoltage,
        [Type("STRING")]
        CertificateTumbprint,
        [Type("BOOL")]
        OnlyBinaryFiles,
        [Type("INT8")]
        LAST_SYSTEM_ID,
        [Type("UINT8")]
        MAX_BACK_UP_FOLDER_SIZE_IN_MB,
        [Type("BOOL")]
        IS_BLACK_LIST,
        [Type("REAL8")]
        SAMPLE_RATE,
        [Type("BOOL")]
        ENABLE_SAMPLE_RATE_CONFIGURATION_BY_USER,
        DEVICE_COMPONENT_TIMEZONEOFFSET,
        [Type("STRING")]
        CompGuid,
        [Type("STRING")]
        DataBaseServer,
        [Type("STRING")]
        DataBaseUsername,
        [Type("BOOL")]
        IntegratedSecurity,
        [Type("BOOL")]
        IsMasterCredentialsDB,
        [Type("BOOL")]
        NoEncryptDB,
        [Type("STRING")]
        DataBaseFileName,
        [Type("INT8")]
        PQZStartTimeTicks,
        [Type("VSTRING")]
        ComponentsList,
        [Type("STRING")]
        ComponentDBVersion,
        [Type("STRING")]
        PQZVersion,
        [Type("STRING")]
        BRAND,
        [Type("VSTRING")]
        UNIT_MEMBERS_ID_LIST,
        [Type("STRING")]
        DATA_BASE_VERSION,
        [Type("VSTRING")]
        WEB_CERT_WHITE_LIST,
        [Type("STRING")]
        COMPONENT_GUID,
        DEVICE_ROTARY_SWITCH_VALUE,
        [Type("VSTRING")]
        NETWORK_DEVICE_LIST,
        SQL_ON_DATA_BASE_VIEWER,
        SQL_ON_EVENT_VIEWER,
        SQL_ON_REAL_TIME_VIEWER,
        [Type("BOOL")]
        FENROBEX_WATCH_CONFIGURATIONS_FILE_LOAD,
        THUMBPRINT,
        HTTPS_ENABLE,
        HTTP_PORT,
        HTTPS_PORT,
        [Type("STRING")]
        DATA_BASE_PASSWORD,
        [Type("STRING")]
        SSH_FINGERPRINT,
        FENROBEX_OLD_ANALYSIS_ENABLE,
        CONNECT,
        STATE,
        PROTOCOL_SPEC_CONF,
        BINARY_VALUES,
        BINARY_VALUES_LENGTH,
        NOT_IMPORTANT_BINARY_VALUES,
        NOT_IMPORTANT_BINARY_VALUES_LENGTH,
        AUTO_FETCH_DATA,
        ENABLE_MEASUREMENTS,
        ENABLE_EVENTS,
        PQZIP_SERIAL_NUMBER,
        LATEST_RECORD_TIME_STAMP,
        IS_SNAP_SHOT_SUPPORTED,
        PQZIP_CONFIG_FILE,
        [Type("BOOL")]
        IsValidComponent,
        [Type("BOOL")]
        RecalcHistoricalEventsAndCompliance,
        [Type("STRING")]
        StationName,
        [Type("BOOL")]
        BlackList,
        [Type("REAL8")]
        BaseDataRequestInterval,
        [Type("BOOL")]
        IsCollectBaseData,
        [Type("STRING")]
        StationNumber_Meta_ID,
        [Type("UINT1")]
        ChannelA2DFactor,
        [Type("BOOL")]
        IsEnabled,
        [Type("INT4")]
        DigitalMask,
        [Type("BOOL")]
        IsChannelAffectedByDigitalMask,
        [Type("UINT1")]
        BinaryUsedBit,
        VoltageMeasurementConnection,
        SyncUnitToTime,
        IsDivider2Mode,
        [Type("BOOL")]
        DoStage1Calculations,
        [Type("BOOL")]
        IsMonitorNoMOCTaskComponentsType,
        [Type("BOOL")]
        AggregateBaseDataTo1Min,
        [Type("BOOL")]
        InsertAllBaseDataParameters,
        [Type("BOOL")]
        CalculateEnergyFromCounters,
        [Type("INT4")]
        PruningDataDuration,
        [Type("VSTRING")]
        CompDeleteDataLimit,
        [Type("PQZTIME")]
        HistoricalDataLowestTime,
        [Type("VSTRING")]
        DatabaseInstanceName,
        [Type("STRING")]
        ComponentName,
        DatabaseVersion,
        COMPONENT_NAME,
        [Type("STRING")]
        SamplingRate,
        [Type("BOOL")]
        IS_DB_DATA_PREFERRED,
        [Type("BOOL")]
        IS_SUMMARY_MAPPING_USED,
        CHANNEL_TAG,
        [Type("BOOL")]
        IS_PEAK_VALUES_IN_AMPLITUDE,
        [Type("UINT1")]
        ActivePower_Energy_Interval_ForDemand_Calc_IN,
        [Type("UINT1")]
        ActivePower_Energy_Interval_ForDemand_Calc_OUT,
        ASSOCIATED_FEEDER_NO,
        ASSOCIATED_FEEDER_PHASE,
        [Type("UINT1")]
        MG_IL_CALC_TYPE,
        [Type("REAL4")]
        MG_FIXED_CURRENT_VALUE,
        [Type("UINT1")]
        MG_ENERGY_INTERVAL,
        [Type("PQZTIME")]
        HIST_START_TIME,
        [Type("PQZTIME")]
        HIST_END_TIME,
        [Type("PQZTIME")]
        Demand_Average_Window,
        [Type("PQZTIME")]
        SERVER_START_TIME_OF_MEASUREMENTS,
        [Type("INT8")]
        GlobalSynchronizeTime,
        CT_PT_VT_Type,
        [Type("REAL8")]
        Device_General_General_Nominal_Frequency,
        [Type("INT8")]
        Device_General_General_TimeZone_Offset,
        [Type("VUINT4")]
        TRAND_TO_EVENT_CLASS_MAPPING,
        METER_NOMINAL_FREQUENCY,
        [Type("REAL8")]
        ServerCalculationPercent,
        ClassA_FlickerMethod,
        _269_Phase,
        [Type("UINT4")]
        EventsAggregation_ConfigurationID,
        [Type("UINT4")]
        EventsAggregation_EventAConfigurationID,
        [Type("UINT4")]
        EventsAggregation_EventBConfigurationID,
        [Type("UINT4")]
        EventsAggregation_EventCConfigurationID,
        [Type("UINT4")]
        EventsAggregation_EventDConfigurationID,
        [Type("STRING")]
        EventsAggregation_EventATags,
        [Type("STRING")]
        EventsAggregation_EventBTags,
        [Type("STRING")]
        EventsAggregation_EventCTags,
        [Type("STRING")]
        EventsAggregation_EventDTags,
        [Type("UINT1")]
        EventsAggregation_EventATagsVoltageCurrentType,
        [Type("UINT1")]
        EventsAggregation_EventBTagsVoltageCurrentType,
        [Type("UINT1")]
        EventsAggregation_EventCTagsVoltageCurrentType,
        [Type("UINT1")]
        EventsAggregation_EventDTagsVoltageCurrentType,
        [Type("UINT1")]
        EventsAggregation_EventAIsNotOperator,
        [Type("UINT1")]
        EventsAggregation_EventBIsNotOperator,
        [Type("UINT1")]
        EventsAggregation_EventCIsNotOperator,
        [Type("UINT1")]
        EventsAggregation_EventDIsNotOperator,
        [Type("UINT1")]
        EventsAggregation_EventAggregationLogicalOperator,
        [Type("UINT1")]
        EventsAggregation_EventAggDeviationMode,
        [Type("UINT2")]
        EventAggregation_EventClassType,
        [Type("UINT1")]
        EventsAggregation_EventAggregationPhase,
        [Type("STRING")]
        EventsAggregation_EventDescription,
        [Type("BOOL")]
        FetchEventAttributesAndStatusChanged,
        [Type("BOOL")]
        ConfigurationsValidAndUpdated,
        [Type("BOOL")]
        FetchHistoricalDataEnabled,
        [Type("BOOL")]
        FetchInstantDataEnabled,
        [Type("BOOL")]
        FetchEventEnabled,
        [Type("UINT1")]
        ConnectionsInformation,
        [Type("BOOL")]
        UseDataDateTimeLimitation,
        [Type("PQZTIME")]
        StartDateTimeLimitation,
        [Type("PQZTIME")]
        EndDateTimeLimitation,
        [Type("BOOL")]
        FetchWaveformEnabled,
        [Type("REAL8")]
        BinaryDataFetchingIntervalInMinutes,
        [Type("REAL8")]
        HistoricalDataFetchingIntervalInMinutes,
        [Type("BOOL")]
        FilesTransferEnabled,
        [Type("REAL8")]
        ConfigurationsFetchingIntervalInMinutes,
        [Type("REAL8")]
        EventsFetchingIntervalInMinutes,
        [Type("BOOL")]
        IsEnabledDataAcquisitionFromRecorder,
        [Type("UINT1")]
        FetchDataFromDevice_Attempts,
        [Type("BOOL")]
        ComponentHandlerEnable,
        [Type("UINT4")]
        STD_LOCAL_GROUP_EVENT_CONFIG_ID,
        [Type("UINT1")]
        STD_LOCAL_EVENT_CREATE_TYPE,
        [Type("UINT1")]
        STD_LOCAL_EVENT_IS_AGGREGATED,
        [Type("UINT1")]
        STD_LOCAL_USER_TAG_CLASSIFICATION,
        [Type("STRING")]
        STD_LOCAL_EVENT_DESCRIPTION,
        [Type("UINT1")]
        STD_LOCAL_EVENT_TIME_FORMAT,
        [Type("BOOL")]
        STD_LOCAL_IS_SHARED_EVENT,
        [Type("UINT1")]
        STD_LOCAL_EVENT_CLASS_TYPE_BY_RULE_RANGE_AND_DURATION,
        [Type("UINT2")]
        STD_LOCAL_EVENT_CLASS,
        [Type("BOOL")]
        STD_LOCAL_EVENT_IS_CAN_BES_TART_EVENT,
        [Type("INT4")]
        STD_LOCAL_NOTI_EVENT_COUNT_PER_MINUTE_THRESHOLD,
        [Type("UINT1")]
        STD_LOCAL_NOTI_START_EVENT_NOTIFY,
        [Type("UINT1")]
        STD_LOCAL_NOTI_END_EVENT_NOTIFY,
        [Type("UINT1")]
        STD_LOCAL_WAV_TAKE_WAVEFORM_FRAGMENT_ON_START,
        [Type("UINT1")]
        STD_LOCAL_WAV_TAKE_WAVEFORM_FRAGMENT_ON_END,
        [Type("UINT1")]
        STD_LOCAL_EVENT_ON_START_EVENT,
        [Type("UINT1")]
        STD_LOCAL_EVENT_ON_END_EVENT,
        [Type("UINT1")]
        STD_LOCAL_EVENTS_SUBENGINE_TYPE_EDIT_ONLY,
        [Type("INT8")]
        STD_LOCAL_EVENT_MINIMUM_EVENT_DURATION,
        [Type("INT8")]
        STD_LOCAL_EVENT_MAXIMUM_EVENT_DURATION,
        [Type("UINT1")]
        STD_LOCAL_EVENT_MAGNITUDE_IS_PEAK_OR_AVERAGE,
        [Type("UINT1")]
        STD_LOCAL_EVENT_DEVIATION_IS_PERCENT_OR_MAGNITUDE,
        [Type("UINT1")]
        STD_LOCAL_EVENT_DUPLICATION_EVENT_TYPE_FLAG,
        [Type("UINT4")]
        STD_LOCAL_DUPLICATION_TIME_EVENT_TYPE_FLAG_RANGE_START,
        [Type("UINT4")]
        STD_LOCAL_DUPLICATION_TIME_EVENT_TYPE_FLAG_RANGE_END,
        [Type("UINT1")]
        STD_LOCAL_EV_CONDITIONED_IS_ENABLED,
        [Type("STRING")]
        STD_LOCAL_EV_CONDITIONED_REF_CODE,
        [Type("REAL4")]
        STD_LOCAL_EV_CONDITIONED_VAL_RANGE_START,
        [Type("REAL4")]
        STD_LOCAL_EV_CONDITIONED_VAL_RANGE_END,
        [Type("STRING")]
        STD_LOCAL_EV_START_XCODE,
        [Type("UINT1")]
        STD_LOCAL_EV_START_REF_TYPE,
        [Type("STRING")]
        STD_LOCAL_EV_START_REF_CODE,
        [Type("REAL4")]
        STD_LOCAL_EV_START_VAL,
        [Type("UINT4")]
        STD_LOCAL_EV_START_PERSISTENCE_DURATION,
        [Type("UINT1")]
        STD_LOCAL_EV_START_USE_REF,
        [Type("REAL4")]
        STD_LOCAL_EV_START_MAX_TRESH,
        [Type("REAL4")]
        STD_LOCAL_EV_START_MIN_TRESH,
        [Type("UINT1")]
        STD_LOCAL_EV_START_MIN_EQUALITY,
        [Type("UINT1")]
        STD_LOCAL_EV_START_MAX_EQUALITY,
        [Type("UINT1")]
        STD_LOCAL_EV_START_LOGIC_TYPE,
        [Type("INT8")]
        STD_LOCAL_EV_START_MINIMUM_DURATION,
        [Type("STRING")]
        STD_LOCAL_EV_END_XCODE,
        [Type("UINT1")]
        STD_LOCAL_EV_END_REF_TYPE,
        [Type("STRING")]
        STD_LOCAL_EV_END_REF_CODE,
        [Type("REAL4")]
        STD_LOCAL_EV_END_VAL,
        [Type("UINT4")]
        STD_LOCAL_EV_END_PERSISTENCE_DURATION,
        [Type("UINT1")]
        STD_LOCAL_EV_END_USE_REF,
        [Type("REAL4")]
        STD_LOCAL_EV_END_MAX_TRESH,
        [Type("REAL4")]
        STD_LOCAL_EV_END_MIN_TRESH,
        [Type("UINT1")]
        STD_LOCAL_EV_END_MIN_EQUALITY,
        [Type("UINT1")]
        STD_LOCAL_EV_END_MAX_EQUALITY,
        [Type("UINT1")]
        STD_LOCAL_EV_END_LOGIC_TYPE,
        [Type("INT8")]
        STD_LOCAL_EV_END_MINIMUM_DURATION,
        [Type("STRING")]
        STD_LOCAL_EV_CANCEL_XCODE,
        [Type("UINT1")]
        STD_LOCAL_EV_CANCEL_REF_TYPE,
        [Type("STRING")]
        STD_LOCAL_EV_CANCEL_REF_CODE,
        [Type("REAL4")]
        STD_LOCAL_EV_CANCEL_VAL,
        [Type("UINT4")]
        STD_LOCAL_EV_CANCEL_PERSISTENCE_DURATION,
        [Type("UINT1")]
        STD_LOCAL_EV_CANCEL_USE_REF,
        [Type("REAL4")]
        STD_LOCAL_EV_CANCEL_MAX_TRESH,
        [Type("REAL4")]
        STD_LOCAL_EV_CANCEL_MIN_TRESH,
        [Type("UINT1")]
        STD_LOCAL_EV_CANCEL_MIN_EQUALITY,
        [Type("UINT1")]
        STD_LOCAL_EV_CANCEL_MAX_EQUALITY,
        [Type("UINT1")]
        STD_LOCAL_EV_CANCEL_LOGIC_TYPE,
        [Type("INT8")]
        STD_LOCAL_EV_CANCEL_MINIMUM_DURATION,
        [Type("STRING")]
        STD_LOCAL_EV_PRE_START_XCODE,
        [Type("UINT1")]
        STD_LOCAL_EV_PRE_START_REF_TYPE,
        [Type("STRING")]
        STD_LOCAL_EV_PRE_START_REF_CODE,
        [Type("REAL4")]
        STD_LOCAL_EV_PRE_START_VAL,
        [Type("UINT4")]
        STD_LOCAL_EV_PRE_START_PERSISTENCE_DURATION,
        [Type("UINT1")]
        STD_LOCAL_EV_PRE_START_USE_REF,
        [Type("REAL4")]
        STD_LOCAL_EV_PRE_START_MAX_TRESH,
        [Type("REAL4")]
        STD_LOCAL_EV_PRE_START_MIN_TRESH,
        [Type("UINT1")]
        STD_LOCAL_EV_PRE_START_MIN_EQUALITY,
        [Type("UINT1")]
        STD_LOCAL_EV_PRE_START_MAX_EQUALITY,
        [Type("UINT1")]
        STD_LOCAL_EV_PRE_START_LOGIC_TYPE,
        [Type("INT8")]
        STD_LOCAL_EV_PRE_START_MINIMUM_DURATION,
        [Type("VREAL4")]
        STD_LOCAL_IEE5519_RANGE_THRESHOLDS,
        [Type("VREAL4")]
        STD_LOCAL_IEE5519_NOMINAL_THRESHOLDS,
        [Type("VREAL4")]
        STD_LOCAL_IEE5519_DURATION_THRESHOLDS,
        FeederTopologyType,
        [Type("PQZTIME")]
        TimeMsSource,
        [Type("BOOL")]
        FetchFilesOnDemandOnly,
        EnableEvaluation,
        CtPrimaryCurrent,
        CtSecondaryCurrent,
        VtPrimaryVoltage,
        VtSecondaryVoltage,
        VtConnection,
        PhaseAngleUnbalance,
        VoltageUnbalance,
        NominalVoltage,
        HarmonicsSubGroups,
        GetMeasuremtnsInFormatITI,
        GetHistogramInFormatITI,
        UserDescription,
        GetWavesOnTrigger,
        TriggerTypeForWavesByTimer,
        ClientDescriptionSN,
        ClientDescriptionHW,
        ClientDescriptionSW,
        ClientDescriptionFW,
        ClientDescriptionBOOT,
        ProbeDescriptionWB,
        ProbeDescriptionMCT,
        ProbeDescriptionSC,
        ProbeDescriptionLF,
        ProbeDescriptionHF,
        ProbeDescriptionSF,
        Resolution,
        AvgTime,
        NominalFreqOver60,
        NominalFreqUnder50,
        StepValueTriggering,
        EventHysteresis,
        EventDeadTime,
        Enable,
        FeederNumberTrendAndDisturbance,
        ChannelTopology,
        ChannelFeederID,
        ChannelState,
        GlobalFeederType,
        ChannelFeederType,
        [Type("BOOL")]
        BinaryRealTime,
        [Type("PQZTIME")]
        CoverageStartTime,
        [Type("PQZTIME")]
        CoverageEndTime,
        [Type("BOOL")]
        Configure_AngleABAugmentsModeAlign,
        [Type("BOOL")]
        SupportPTAndCT,
        [Type("REAL8")]
        FetchingInstantDataIntervalLength,
        [Type("BOOL")]
        IsRemoteEventReceivingAvailable,
        [Type("UINT1")]
        USER_EVENTS_IEEE519_IND_OPT_LOAD_CUR_INTERVAL,
        [Type("REAL4")]
        USER_EVENTS_IEEE519_IND_OPT_ISC,
        [Type("REAL8")]
        USER_EVENTS_IEEE519_IND_OPT_VOLTAGE_LEVEL,
        [Type("INT4")]
        USER_EVENTS_IEEE519_IND_OPT_NUM_OF_PULSES_PCC,
        [Type("REAL4")]
        USER_EVENTS_IEEE519_IND_OPT_EVEN_HARM_MULT_FACTOR,
        [Type("PQZTIME")]
        CALC_CURRENT_DATA_SAMPLE_TIME_TICKS,
        [Type("VSTRING")]
        PARAMS_TO_HANDLE_IN_BASE_DATA,
        StandardNominalVoltageValueIdentification_720,
        NominalFrequency_281,
        [Type("STRING")]
        PATH_TO_FILE,
        [Type("STRING")]
        Transient_Additional,
        Phase,
        [Type("UINT4")]
        FeederNumber,
        [Type("UINT4")]
        NetworkNumber,
        [Type("BOOL")]
        EV_AGG_EVENT_CREATED,
        [Type("STRING")]
        EV_DESC,
        [Type("STRING")]
        EV_BASE_FILE_PATH,
        [Type("STRING")]
        EV_S_FILE_PATH,
        [Type("VUINT4")]
        CLCT_ACTIVE_EV_CONFIG_IDS,
        [Type("STRING")]
        EV_FILE_PATH,
        [Type("STRING")]
        EV_Z_FILE_PATH,
        [Type("UINT1")]
        EV_AGG_EVENT_CLASS,
        [Type("UINT4")]
        EV_AGG_CONFIGURATION_ID,
        [Type("UINT1")]
        EV_AGG_RECORDING_EVENT,
        [Type("UINT1")]
        EV_AGG_IS_SYSTEM_EVENT,
        [Type("VUINT4")]
        SELECTED_EVENT_CONF_TO_CALCULATE,
        [Type("VSTRING")]
        DESCRIPTION,
        AGGREGATION_TIME_WINDOW,
        [Type("VUINT4")]
        EVENT_CONFIGURATION_DETECTED_ON_FENROBEX_SERVER,
        [Type("STRING")]
        DataFetchTypeCR411x5x,
        [Type("STRING")]
        DataFetchTypeCR45xx6x,
        [Type("BOOL")]
        IsCR45XX6XSelected,
        [Type("STRING")]
        Address,
        [Type("BOOL")]
        UseFTP_KeepAliveProperty,
        [Type("STRING")]
        CompType,
        [Type("STRING")]
        RootFolder,
        [Type("STRING")]
        PortNo,
        [Type("STRING")]
        FTPPassword,
        [Type("BOOL")]
        PasiveModeFTP,
        [Type("STRING")]
        UA_CONFIGURATION_FTPHost,
        [Type("STRING")]
        UA_CONFIGURATION_FtpHost_PBParam,
        [Type("STRING")]
        UA_CONFIGURATION_FTPPort,
        [Type("STRING")]
        UA_CONFIGURATION_FtpPort_PBParam,
        [Type("STRING")]
        UA_CONFIGURATION_FTPDirectory,
        [Type("STRING")]
        UA_CONFIGURATION_FTPUsername,
        [Type("STRING")]
        UA_CONFIGURATION_FTPUsername_PBParam,
        [Type("STRING")]
        UA_CONFIGURATION_FTPPassword,
        [Type("STRING")]
        UA_CONFIGURATION_FtpPassword_PBParam,
        [Type("STRING")]
        UA_CONFIGURATION_FetcherConnection_Ftp_Password,
        [Type("STRING")]
        UA_CONFIGURATION_FetcherConnection_Ftp_Username,
        [Type("STRING")]
        UA_CONFIGURATION_UNIT_NAME,
        [Type("STRING")]
        UA_CONFIGURATION_UNIT_TYPE,
        [Type("BOOL")]
        UA_CONFIGURATION_INVERT_FETCH_PASSIVE,
        [Type("BOOL")]
        UA_CONFIGURATION_ENABLE_SFTP_UNCOMPRESSED,
        [Type("STRING")]
        UA_CONFIGURATION_FILE_AND_FOLDER_DATA_PBParam,
        [Type("BOOL")]
        UA_CONFIGURATION_ALL_DIR_LIST_SENT_PBParam,
        [Type("STRING")]
        DeviceFileStorageLocation,
        [Type("VSTRING")]
        DeviceFileListAccept,
        [Type("STRING")]
        UnitFileFetcher_ListOfFiles,
        [Type("STRING")]
        UDO_ListOfFiles_Path,
        [Type("UINT4")]
        RequestForBinaryFiles_LoadingOffset,
        [Type("BOOL")]
        UnitFileFetcher_UseGSMCore,
        [Type("PQZTIME")]
        UnitFileFetcher_AccessStartUTCTime,
        [Type("PQZTIME")]
        UnitFileFetcher_AccessStopUTCTime,
        [Type("STRING")]
        UnitFileFetcher_Password,
        [Type("STRING")]
        NetworkAddress_IP,
        [Type("STRING")]
        NetworkAddress_IPPort,
        [Type("STRING")]
        DeviceFileFetcher_FileStorageLocation,
        [Type("BOOL")]
        DeviceFileFetcher_IncludeSubDirectories,
        [Type("PQZTIME")]
        DeviceFileFetcher_FileAcceptanceWindowStart,
        [Type("PQZTIME")]
        DeviceFileFetcher_FileAcceptanceWindowEnd,
        [Type("STRING")]
        UDO_LoginCredentials_Username,
        [Type("STRING")]
        UDO_LoginCredentials_Password,
        [Type("STRING")]
        DeviceIPAddress,
        [Type("STRING")]
        DeviceServicePort,
        [Type("STRING")]
        CommunicationFtpUser,
        [Type("STRING")]
        CommunicationFtpPass,
        [Type("VSTRING")]
        LisDeviceCompatibleExtensions,
        [Type("BOOL")]
        EnablePQZStructure,
        [Type("BOOL")]
        NotificationFileFetching,
        [Type("UINT1")]
        RecordFileFormat,
        [Type("BOOL")]
        UseGatewayFileFetching,
        [Type("BOOL")]
        IsFolderScanned,
        [Type("STRING")]
        DeviceDirectoryPath,
        [Type("BOOL")]
        ScanFilesOnly,
        [Type("BOOL")]
        EnableTimeFilter,
        [Type("PQZTIME")]
        TimeFilterStartTime,
        [Type("PQZTIME")]
        TimeFilterEndTime,
        [Type("STRING")]
        TimeZoneId,
        [Type("STRING")]
        FilesCollection,
        [Type("UINT4")]
        PageIndex,
        [Type("STRING")]
        DeviceSerialNumber,
        [Type("STRING")]
        DeviceMacAddress,
        [Type("BOOL")]
        EnableFetching,
        [Type("BOOL")]
        UseKeepAliveWithServer,
        [Type("STRING")]
        IntervalTypeOrder,
        [Type("BOOL")]
        DELETE_OLD_FILES_FROM_START_IN_DOWNLOADING_REQUIRED,
        [Type("BOOL")]
        FILE_FETCH_TURN_DISABLE_ON_LIMIT,
        [Type("BOOL")]
        USING_TIME_LIMIT_FETCHING,
        [Type("INT4")]
        MAX_NUMBER_OF_FILES_TO_DOWNLOAD_CONFIG,
        [Type("REAL8")]
        MAX_DOWNLOADING_DURATION_CONFIG,
        [Type("STRING")]
        Host,
        [Type("STRING")]
        Port,
        [Type("STRING")]
        RemoteFilesPath,
        [Type("BOOL")]
        DELETE_ORIGINAL_FILE,
        [Type("BOOL")]
        X_OW_LEVEL_REMOTE_FILE_IMPROVE,
        [Type("BOOL")]
        FILE_FETCHER_ENABLED,
        [Type("STRING")]
        FTP_MACRO_HEADER,
        [Type("STRING")]
        GIVEN_FILE_NAME,
        [Type("STRING")]
        USERNAME_CONFIG,
        [Type("STRING")]
        PASSWORD_CONFIG,
        [Type("STRING")]
        TARGET_FILE_NAME,
        [Type("INT4")]
        NUMBER_OF_BYTES_IN_MACRO,
        [Type("PQZTIME")]
        START_TIME_LIMIT_FETCHING,
        [Type("PQZTIME")]
        END_TIME_LIMIT_FETCHING,
        [Type("STRING")]
        STD_RESULT_EXPORT_DEFAULT_DIR_PATH,
        [Type("STRING")]
        STD_PQZ_FILE_FULL_PATH_LIST,
        [Type("BOOL")]
        STD_GET_ALL_RECORDS,
        [Type("STRING")]
        STD_PQZ_FILE_FULL_PATH,
        [Type("INT8")]
        STD_PQZ_FILE_DOWNLOAD_OFFSET,
        [Type("INT8")]
        STD_PQZ_FILE_LENGTH,
        [Type("VINT1")]
        STD_RESPONSE_BYTE_LIST_CONTAINER,
        [Type("STRING")]
        STD_PQZ_FILE_LAST_MODIFIED_TIME,
        [Type("STRING")]
        IP_UNIT,
        [Type("STRING")]
        DefaultFetchingMethod,
        [Type("STRING")]
        FetchingMethod,
        [Type("BOOL")]
        UsePassive,
        [Type("BOOL")]
        Default_ValidateFetchingMethod,
        [Type("STRING")]
        UnitGuid,
        [Type("BOOL")]
        ValidateCertificate,
        [Type("VUINT4")]
        DetectedEvents,
        [Type("VUINT4")]
        CalculatedEvents,
        [Type("STRING")]
        FileProcessPushFileName,
        [Type("INT8")]
        FileProcessPushFileOffset,
        [Type("INT8")]
        FileProcessPushFileLength,
        [Type("STRING")]
        FileProcessPushFileHash,
        [Type("UINT1")]
        FileProcessPushFileDeleteOnTheFly,
        [Type("VINT1")]
        FileProcessPushFileContent,
        [Type("VSTRING")]
        EventsParameters,
        [Type("BOOL")]
        SaveFileInComponentExist,
        [Type("BOOL")]
        FilenameToPositionEnabled,
        [Type("STRING")]
        PQZProtocolFileTemp,
        [Type("STRING")]
        TempFolder,
        [Type("STRING")]
        ComponentGuid,
        [Type("STRING")]
        TimeZoneStr,
        [Type("BOOL")]
        UseFullFileNameInQuestureTable,
        [Type("BOOL")]
        DstDataExist,
        [Type("BOOL")]
        IsCustomFormat,
        [Type("STRING")]
        ComtradeTimeQualityCapture,
        [Type("INT8")]
        FileProcessFileSizeOffset,
        [Type("UINT1")]
        IL_TYPE,
        [Type("BOOL")]
        EventsCalcEnabled,
        [Type("UINT1")]
        ComplianceMonitoringEnabled,
        [Type("BOOL")]
        RecalcHistoricalDataMonitorEvent,
        [Type("BOOL")]
        EventDetectionEnable,
        [Type("UINT1")]
        ContractTypeEnable,
        [Type("REAL4")]
        MAXIMUM_DEMAND_LOAD_FOR_HARMONIC_CALC_UA,
        [Type("REAL4")]
        CATEGORY_IEEE519_IL_ALL,
        [Type("INT4")]
        ILISC_RATIO_WITH_THREE_PHASES,
        [Type("BOOL")]
        USER_INPUT_FOR_OVERRIDE_ISC,
        [Type("UINT1")]
        IL_CALC_TYPE_FOR_ISC,
        [Type("REAL4")]
        ILOAD_USED_FOR_ISC_OF_HARMONIC_CALC_UA,
        [Type("VUINT4")]
        SERVER_STAT_ENMX_INCLUDE_SOURCES,
        [Type("VUINT4")]
        SERVER_STAT_NO_ENET_EVENTS_INCLUDE_SOURCES,
        [Type("BOOL")]
        AutoFetchEnabledForComponent,
        [Type("UINT1")]
        FlowControl,
        [Type("INT4")]
        Parity,
        [Type("STRING")]
        PortName,
        [Type("INT4")]
        BaudRate,
        [Type("INT4")]
        DataBits,
        [Type("REAL8")]
        StopBits,
        [Type("INT4")]
        MemoryLocation,
        [Type("STRING")]
        PhoneNumber,
        [Type("BOOL")]
        SendAttachmentsInMail,
        [Type("STRING")]
        NotificationEmailAddress,
        [Type("STRING")]
        SMTPServerName,
        [Type("INT4")]
        SMTPServerPort,
        [Type("BOOL")]
        EnableSSLForMail,
        [Type("STRING")]
        SenderEmailUsername,
        [Type("STRING")]
        SenderEmailPassword,
        [Type("STRING")]
        recipientOfEmail,
        [Type("VUINT4")]
        MeasurementsTopology140kV_USP_MeasurementOutCommaSeparated,
        [Type("VUINT4")]
        MeasurementWtg_HV_MeasurementOutCommaSeparated,
        [Type("INT8")]
        EVENT_ID,
        [Type("UINT1")]
        EVENT_STATUS,
        [Type("STRING")]
        EVENT_ATTACHMENT,
        [Type("STRING")]
        EVENT_DESCRIPTION,
        [Type("STRING")]
        EVENT_CLASSIFICATION,
        [Type("VSTRING")]
        DETECTED_EVENTS_TABLE_EVENT_CONFIG_ID_AND_NAME,
        [Type("VINT8")]
        DETECTED_EVENTS_TABLE_EVENT_CONFIG_ID,
        [Type("BOOL")]
        EVENT_MASK,
        [Type("STRING")]
        EVENT_XML,
        [Type("STRING")]
        EventsSubscriberKey,
        [Type("BOOL")]
        OnlyNewEvents,
        [Type("BOOL")]
        WithWaveForms,
        [Type("INT4")]
        EventClass,
        [Type("STRING")]
        MapProviderName,
        [Type("BOOL")]
        VirtualServerMapProvider,
        [Type("STRING")]
        RequestID,
        [Type("VSTRING")]
        UsersGuidsToRemove,
        [Type("VSTRING")]
        UsernamesOfFaildToremove,
        [Type("VSTRING")]
        GroupsGuidsToRemove,
        [Type("VSTRING")]
        GroupsGuidsOfFaildToRemove,
        [Type("PQZTIME")]
        GetSupportedParametersStartDateTime,
        [Type("PQZTIME")]
        GetSupportedParametersEndDateTime,
        [Type("INT8")]
        ExternalDevicesOffset,
        [Type("VSTRING")]
        SupergroupParametersNames,
        [Type("STRING")]
        GetAllSupportedParametersXmlResponseKey,
        [Type("STRING")]
        GetAllSupportedEventsParametersXmlResponseKey,
        [Type("STRING")]
        GetCustomParametersXmlResponseKey,
        [Type("VSTRING")]
        FENROBEXArrangementOfMeasurementParameter,
        [Type("STRING")]
        StreamConvertToString,
        [Type("STRING")]
        MeasurementParametersOfUnit,
        [Type("BOOL")]
        IsReportEnable,
        [Type("VINT1")]
        ListOfFileCompressedTypePriority,
        [Type("UINT1")]
        CommunicationProtocol,
        [Type("BOOL")]
        IsHotLineVoltageExist,
        [Type("STRING")]
        ModelCode,
        [Type("PQZTIME")]
        FeaturesList,
        [Type("PQZTIME")]
        RecordsList,
        [Type("VUINT4")]
        ChannelsIDs,
        [Type("INT8")]
        FILE_SOURCE_OFFSET,
        [Type("INT8")]
        FILE_FRAGMENT_SIZE,
        [Type("STRING")]
        FILE_CHECKSUM,
        [Type("VINT1")]
        FILE_FRAGMENT,
        [Type("VSTRING")]
        FILE_SOURCE_LIST,
        [Type("BOOL")]
        FENROBEX_CONFIG_IS_BLACK_LIST,
        [Type("BOOL")]
        FENROBEX_CONFIG_FETCHING_HISTORICAL_DATA_ENABLED,
        [Type("BOOL")]
        FENROBEX_CONFIG_BINARY_DATA_FETCH_ENABLED,
        [Type("BOOL")]
        FENROBEX_CONFIG_USE_COMPONENT_FILES_PROCESSING_ING,
        [Type("REAL8")]
        STD_RES_VALUE,
        [Type("UINT8")]
        FENROBEX_CONFIG_COMPONENT_BACKUP_FOLDER_QUOTA_MB,
        [Type("REAL4")]
        ELECTRICAL_CHANNEL_VMIN,
        ELECTRICAL_CHANNEL_VMAX,
        ELECTRICAL_CHANNEL_IMIN,
        ELECTRICAL_CHANNEL_IMAX,
        ELECTRICAL_CHANNEL_ANALOG_TENTH_STEP_COUNT,
        [Type("UINT1")]
        ELECTRICAL_CHANNEL_TYPE,
        [Type("REAL4")]
        ELECTRICAL_CHANNEL_CLIB_MUL,
        [Type("REAL4")]
        ELECTRICAL_CHANNEL_CLIB_PLUS,
        [Type("REAL4")]
        CHANNEL_SECOND_CLIB_MUL,
        [Type("REAL4")]
        CHANNEL_SECOND_CLIB_PLUS,
        [Type("INT8")]
        MISC_HISTORY_OR_HOUR_SHIFT_FROM_TIME_TAG,
        ELECTRICAL_NOMINAL_FREQUENCY,
        [Type("BOOL")]
        FENROBEX_CONFIG_FETCH_ON_RECALC,
        [Type("BOOL")]
        FENROBEX_CONFIG_IS_RECALC_EVENT,
        [Type("BOOL")]
        CLIENT_DATA_CHECK_DATA_FLAG_ON_FETCH,
        [Type("VSTRING")]
        FENROBEX_CONFIG_PARAMETER_GROUP_TO_RECALCULATE,
        [Type("VSTRING")]
        CLIENT_DATA_REFETCH_PARAMETERS,
        [Type("VSTRING")]
        FENROBEX_CONFIG_PARAMTERS_TO_NONE_AND_DELETE,
        [Type("VUINT4")]
        FENROBEX_CONFIG_EVENTS_TO_RECALCULATE,
        [Type("VSTRING")]
        FENROBEX_CONFIG_COMPLIANCE_TO_RECALCULATE,
        [Type("BOOL")]
        GENERAL_USE_LOCAL_OS_TIME_ZONE,
        [Type("STRING")]
        GENERAL_COMPONENT_TIMEZONE_STRING,
        [Type("STRING")]
        CHANNEL_MODULE_DEVICE_SERIAL,
        [Type("UINT1")]
        GENERAL_COMPONENT_TYPE,
        [Type("REAL8")]
        FENROBEX_CONFIG_DB_SIZE_IN_USE_INMB,
        [Type("REAL8")]
        FENROBEX_CONFIG_LIMIT_DB_SIZE_INMB,
        [Type("INT4")]
        DB_LICENSE_DURATION_MONTHS,
        [Type("UINT1")]
        ELECTRICAL_CHANNEL_TAG,
        MISC_VOLTAGE_FULL_WAVE,
        [Type("STRING")]
        IncomingFilePathList,
        [Type("INT8")]
        OffsetLocation,
        [Type("INT4")]
        NumberOfBytesToRead,
        [Type("UINT4")]
        EventID,
        [Type("VINT1")]
        SelectedData,
        [Type("STRING")]
        FileMD5Hash,
        [Type("STRING")]
        HttpsServerCertificate,
        [Type("STRING")]
        SFTPServerCertificate,
        [Type("VINT1")]
        IncomingFile,
        [Type("INT8")]
        InvestigationTimePan,
        [Type("STRING")]
        UnitName,
        [Type("STRING")]
        UserSessionID,
        [Type("PQZTIME")]
        BinaryDataStartTime,
        [Type("PQZTIME")]
        BinaryDataEndTime,
        [Type("VSTRING")]
        HasLoad,
        [Type("STRING")]
        SupportedEventTypes,
        [Type("STRING")]
        VSupported,
        [Type("STRING")]
        ServerURL,
        [Type("STRING")]
        HTTPPort,
        [Type("STRING")]
        DataTransferMethod,
        [Type("VSTRING")]
        DevicePathList,
        [Type("BOOL")]
        DataFetcherEnable,
        RemoteNetwokFeederNominal,
        [Type("UINT1")]
        ChannelTag,
        [Type("INT8")]
        TimeShift,
        [Type("PQZTIME")]
        Start_Time,
        [Type("PQZTIME")]
        End_Time,
        [Type("STRING")]
        Compliance_Task_Name,
        [Type("UINT4")]
        Measure_Point_ID,
        [Type("REAL8")]
        Compliance_ParameterForFull_VoltageRange,
        [Type("UINT1")]
        Compliance_ParameterForFull_MinimalVoltage,
        [Type("BOOL")]
        Extend_Search,
        Compliance_Task_Text_Data,
        [Type("VSTRING")]
        Compliance_Return_Standard_Summary,
        [Type("STRING")]
        Compliance_Client_PER_Info,
        [Type("STRING")]
        Compliance_Client_Version_Info,
        [Type("VUINT4")]
        Compliance_Return_Standard_Event_Class_Mapping,
        [Type("BOOL")]
        Compliance_Decode_Investigation,
        [Type("VSTRING")]
        Compliance_Return_Transient_Summary,
        [Type("VINT8")]
        Compliance_Invalid_Start_Time,
        [Type("VINT8")]
        Compliance_Invalid_End_Time,
        [Type("BOOL")]
        Is_Byte_Stream_Task,
        [Type("STRING")]
        Compliance_Return_Standard_Client_Name_Version,
        [Type("STRING")]
        Compliance_Return_Standard_Client_Type,
        [Type("STRING")]
        Compliance_Source_ID,
        [Type("STRING")]
        Compliance_Task,
        [Type("PQZTIME")]
        Compliance_Valid_Start_Time,
        [Type("PQZTIME")]
        Compliance_Valid_End_Time,
        [Type("UINT4")]
        Compliance_Source_Measure_Point_ID,
        [Type("PQZTIME")]
        HISTORY_START_TIME,
        [Type("PQZTIME")]
        HISTORY_END_TIME,
        [Type("REAL8")]
        AVAILABLE_DATA_PERCENTAGE,
        [Type("UINT1")]
        CHANNEL_TOPOLOGY,
        [Type("REAL8")]
        NOMINAL_VOLTAGE,
        IS_CHANNEL_ON,
        [Type("STRING")]
        COMPLIANCE_METHODNAME,
        [Type("STRING")]
        COMPLIANCE_DEFINITIONDETAIL,
        [Type("STRING")]
        COMPLIANCE_DEFINITIONPRM_DESC_MAP,
        [Type("INT8")]
        COMPLIANCE_TIME_RANGE,
        [Type("PQZTIME")]
        STARTING_PERIOD,
        [Type("PQZTIME")]
        ENDING_PERIOD,
        [Type("UINT4")]
        FEEDER_ID,
        [Type("STRING")]
        COMPLIANCE_CHAPTERS_AND_CODES,
        [Type("STRING")]
        COMPLIANCE_EVENT_DEFINITION,
        [Type("UINT4")]
        COMPLIANCE_NEW_EVENT_ID,
        [Type("BOOL")]
        IsDataFetchingEnable,
        [Type("BOOL")]
        IsFileFetchingEnable,
        IaskPormanctlyCurrentData,
        IsEnableCalculation,
        CExternalDataFetchingMethod,
        NCalibration,
        IsRegisteredTimeEnable,
        IsApplierTransformerEnable,
        StandartSource,
        IaskCurrentInstantData,
        ICProtoclDisplayName,
        IUnitType,
        IsLastCalibrationEnable,
        [Type("VSTRING")]
        NExternalDataComplianceMethods,
        [Type("STRING")]
        NCalcDataTimeout,
        KfactorsEachHarmonicOrder,
        [Type("REAL8")]
        ICableLoss,
        CPasswordAccessToSetting,
        CPasswordAccessRemote,
        CDataUploadPassWord,
        [Type("STRING")]
        CHostPort,
        CPasswordServicePQBox,
        ProxyPassword,
        PasswordPQBoxTransferFileToUpdateMBOX,
        CPasswordServicePQView,
        [Type("STRING")]
        SCommandGetSettingsHostPort,
        SenderPassword,
        CTransferFilesProxyPassword,
        CSftpPQWebBoxProxyPassword,
        CGatewayDataFetch,
        MQTTPassword,
        [Type("STRING")]
        CHostAddress,
        [Type("BOOL")]
        BGetSettingSelfData,
        [Type("STRING")]
        SCommandGetSettingsHostAddress,
        [Type("STRING")]
        CRemoteComponentIdAndServerID,
        [Type("STRING")]
        AddEventConfigurationFileName,
        [Type("STRING")]
        AddEventConfigurationCategoryNameOfMessagePopUp,
        [Type("PQZTIME")]
        StartTime,
        [Type("PQZTIME")]
        EndTime,
        [Type("UINT4")]
        FeederId,
        [Type("REAL8")]
        NetworkNominal,
        [Type("BOOL")]
        ScanFilesIsFinished,
        [Type("PQZTIME")]
        DATA_FETCHER_RECALCULATE_START_TIME,
        [Type("PQZTIME")]
        DATA_FETCHER_RECALCULATE_END_TIME,
        [Type("BOOL")]
        DATA_FETCHER_RECALCULATE_IS_RESOLUTION_1,
        [Type("BOOL")]
        DATA_FETCHER_RECALCULATE_IS_EVENTS,
        [Type("BOOL")]
        DATA_FETCHER_RECALCULATE_IS_COMPLIANCE,
        [Type("BOOL")]
        IS_RECALCULATING,
        [Type("BOOL")]
        SERIAL_NUMBER_IS_LICENSED,
        [Type("UINT1")]
        PERMISSION_LEVEL_TO_GET,
        [Type("STRING")]
        TAG_MAP,
        [Type("STRING")]
        FETCH_PQ_CONFIG_FOLDER_PATH,
        [Type("STRING")]
        SYNC_PARAMETERS_RESOLUTIONS,
        [Type("BOOL")]
        IS_SYNC_CALCULATE_FROM_HOUR_RESOLUTION,
        [Type("STRING")]
        DATABASE_TYPE_NAME,
        [Type("STRING")]
        SERIAL_NUMBER_DATABASEIP,
        [Type("BOOL")]
        SERIAL_NUMBER_DB_ISENCRYPTED,
        [Type("STRING")]
        SERIAL_NUMBER_DB_ADMIN_OPERATOR_USERNAME,
        [Type("STRING")]
        SERIAL_NUMBER_DB_ADMIN_OPERATOR_PASSWORD,
        [Type("BOOL")]
        IN_CREATE_DB_TEST_SCRIPT_TASK_SCHEDULER_IS_ADMIN,
        [Type("BOOL")]
        FORCE_CREATE_FAIL_OBJECTS,
        [Type("BOOL")]
        FORCE_CREATE_UPGRADE_SCRIPTS_OBJECTS,
        [Type("STRING")]
        OPERATION_UPGRADE_DB_COMPONENT_GUID,
        [Type("BOOL")]
        IS_DATA_FETECH_ENABLED,
        [Type("BOOL")]
        IS_SEND_PARAMETERS_TO_CS_ENABLED,
        SECURITY_VPN_CONNECTION_PASSWORD,
        SECURITY_VPN_CONNECTION_ACCOUNT_PASSWORD,
        SECURITY_FTP_CONNECTION_PASSWORD,
        SECURITY_FTP_CONNECTION_ACCOUNT_PASSWORD,
        COM_IS_VOLTAGE_LEVEL_NEEDED,
        [Type("STRING")]
        COM_DESTINATION_CONFIGURATION_MODULES,
        [Type("STRING")]
        DEVICE_SERIAL_NUMBER,
        COM_INPUT_CHANNELS_NOMINAL_VALUES,
        REPORT_PRM_STATUS_TYPE,
        REPORT_DISABLED_PRMS_LIST,
        COM_IS_BACKUP_FILE,
        SYSTEM_INTERVAL_RECONNECT_ON_FAIL,
        [Type("STRING")]
        ParameterOfUnit,
        [Type("STRING")]
        DeviceModel,
        [Type("STRING")]
        DeviceCurrentMode,
        [Type("UINT1")]
        DataAndConfigurationReset,
        [Type("STRING")]
        SheetName,
        [Type("STRING")]
        TOUProfileName,
        [Type("PQZTIME")]
        START_TIME,
        [Type("PQZTIME")]
        END_TIME,
        [Type("BOOL")]
        IS_HISTORICAL,
        [Type("REAL8")]
        DATA_AVALABILITY,
        [Type("PQZTIME")]
        End_Time_Historical_Data,
        [Type("PQZTIME")]
        End_Time_Binary_Data,
        [Type("INT8")]
        AVAILABLE_TIME_IN_Second,
        [Type("INT8")]
        TIME,
        TRANSFER_DATA_STATUS,
        AVERAGE_DOWNLOAD_PER_SECOND,
        DOWNLOAD_FILE_PROGRESS,
        FILE_PROCESS_PERFORMANCE_RATIO,
        FTP_ERROR,
        MINUTES_SINCE_LAST_DOWNLOAD,
        DB_SIZE_IN_USE_MB,
        DB_LIMIT_SIZE_MB,
        DB_DEFINED_SIZE_LIMIT_MB,
        [Type("BOOL")]
        IS_DB_USER_PASSWORD_ENCRYPTED,
        LICENSE_DATA_DURATION_LIMIT_MONTHS,
        BINARY_DATA_START_TIME,
        [Type("INT8")]
        IS_FILE_TIME_UTC_MANUAL_MINUTES,
        BINARY_DATA_END_TIME,
        HISTORICAL_START_TIME,
        HISTORICAL_END_TIME,
        INCOMING_FOLDER_PATH,
        TEMP_FOLDER_PATH,
        ENABLED_EVENTS_WITH_AGG_EVENTS,
        LAST_COMPLIANCES_CHAPTER_SUMMARY,
        ELECTRICAL_MAPPING,
        FEEDERS_NAMES_AND_NETWORKS,
        NETWORK_OF_FEEDER,
        NETWORK_OF_FEEDER_BY_TIME,
        PROCESSING_FILE_NAME,
        ALL_FILES_PROCESS_PROGRESS,
        IS_HISTORICAL_DATA_CALCULATING,
        HISTORICAL_DATA_ESTIMATED_TIME_LEFT_SEC,
        NUMBER_OF_FILES_IN_QUEUE,
        IS_COMPONENT_FINISHED_CALCULATE,
        IS_COMPONENT_FINISHED_CALCULATE_FIRST_TIME,
        ALL_COMPONENT_PARAMETERS,
        [Type("VSTRING")]
        PARAMETERS_NOT_CALCULATED_BY_SERVER,
        CALIBRATION_INFO,
        ALL_PHYSICAL_CHANNELS,
        IO_CHANNELS,
        VOLTAGE_CHANNELS,
        CURRENT_CHANNELS,
        ENABLED_VIRTUAL_CHANNELS,
        [Type("UINT1")]
        REPORT_PARAMETERS_STATUS_TYPE,
        REPORT_DISABLED_PARAMETERS_LIST,
        SFTP_USER_NAME,
        SFTP_PASSWORD,
        IS_SUPPORT_INSTANT_PARAMS,
        [Type("STRING")]
        AddOnFileName,
        [Type("INT8")]
        AddOnFileLocationPosition,
        [Type("INT8")]
        AddOnFileLength,
        [Type("STRING")]
        AddOnFileUploadJobID,
        [Type("VINT1")]
        AddOnByteArray,
        [Type("VSTRING")]
        AddOnJobIDs,
        [Type("STRING")]
        PhysicalDeviceType,
        DeviceFeederMap_Serial_Numbers,
        DeviceFeederMapPageNo,
        DeviceFeederMapMaxNoOfRecords,
        DeviceFeederMapReportType,
        [Type("STRING")]
        PQ_ELECTRIC_DIAGRAM_UNIQUE_ID,
        [Type("STRING")]
        PQ_ELECTRIC_DIAGRAM_NAME,
        [Type("STRING")]
        PQ_ELECTRIC_DIAGRAM_TYPE,
        [Type("INT8")]
        LENGTH,
        [Type("INT8")]
        OFFSET,
        [Type("VINT1")]
        ELECTRIC_DIAGRAM_DATA,
        [Type("VSTRING")]
        PQ_ELECTRIC_DIAGRAM_LIST,
        [Type("STRING")]
        ELECTRIC_DIAGRAM_UNIQUE_ID,
        [Type("VSTRING")]
        ELECTRIC_DIAGRAM_LIST,
        [Type("VSTRING")]
        ParameterList,
        [Type("STRING")]
        Session,
        [Type("BOOL")]
        StopGetRealTimeData,
        [Type("BOOL")]
        FREQUENCY_EXISTS,
        [Type("STRING")]
        DEBUG_OPERATION_TYPE,
        [Type("VSTRING")]
        BOOLEAN_RESULTS,
        [Type("VSTRING")]
        STRING_RESULTS,
        [Type("STRING")]
        GatwaySupportPhasorAngle,
        UserType,
        [Type("VSTRING")]
        OriginalParameterList,
        [Type("BOOL")]
        IsMeasurementRealTime,
        [Type("STRING")]
        InstanceName,
        [Type("BOOL")]
        IsFillHistoricalDataTimeGap,
        [Type("INT8")]
        MaxDistanceBetweenSingleValuesDataInSec,
        [Type("STRING")]
        OUTPUT_GETINTERVALLISTFORPARAMLIST,
        [Type("VSTRING")]
        INPUT_GETPARAMLISTFORINTERVAL,
        [Type("STRING")]
        OUTPUT_GETPARAMLISTFORINTERVAL,
        [Type("UINT1")]
        ComponentStatus,
        [Type("STRING")]
        SoftwareVersion,
        [Type("STRING")]
        SerialNumber,
        LocationDescription,
        [Type("INT4")]
        CpuUsage,
        [Type("REAL8")]
        MemoryUsage,
        [Type("UINT1")]
        DevicesType,
        [Type("BOOL")]
        DoBackupFiles,
        [Type("BOOL")]
        DoesDeviceSupportFileListing,
        [Type("STRING")]
        LastVersionUpdatedFrom,
        [Type("BOOL")]
        ConnectDeviceOnStartup,
        [Type("BOOL")]
        ConnectFileFetchingDeviceOnStartup,
        [Type("STRING")]
        UnitTypeName,
        [Type("BOOL")]
        IsFileProcessEnable,
        [Type("VSTRING")]
        Convert2PQDIFLastLoadedFile,
        [Type("BOOL")]
        SyncConfigurationsToUnit,
        [Type("VSTRING")]
        EventEventResources,
        [Type("BOOL")]
        FileLock,
        [Type("BOOL")]
        IsInBlackList,
        [Type("STRING")]
        MasterAdminPassword,
        [Type("STRING")]
        StringParameter0,
        [Type("BOOL")]
        DeleteDBWithComponent,
        [Type("UINT1")]
        Uint8Value0,
        [Type("INT8")]
        Int64Value0,
        [Type("UINT1")]
        Uint8Value1,
        [Type("STRING")]
        SmallStringValue0,
        [Type("STRING")]
        MediumStringValue0,
        [Type("STRING")]
        StringParameter1,
        [Type("STRING")]
        StringParameter2,
        [Type("BOOL")]
        IsPQEventsParameter,
        [Type("BOOL")]
        IsSystemEventsParameter,
        [Type("INT4")]
        Int32Value0,
        [Type("BOOL")]
        KeepAlive,
        [Type("STRING")]
        EventsSystemWizardPassword,
        [Type("STRING")]
        LoginPassword,
        [Type("STRING")]
        ProviderInterfaceMachineInternetAddress,
        [Type("STRING")]
        ProviderInterfaceMachineName,
        [Type("STRING")]
        ServerSessionIDResult,
        [Type("BOOL")]
        DataBaseExist,
        [Type("STRING")]
        AdminUserName,
        [Type("STRING")]
        AdminPassword,
        [Type("STRING")]
        TOU_FILE_SERVER_PATH,
        [Type("STRING")]
        COMPTROLLER,
        [Type("STRING")]
        TOU_FILE_NAME,
        [Type("STRING")]
        COMTRADE_CFG_BUF,
        [Type("STRING")]
        COMTRADE_DAT_BUF,
        [Type("STRING")]
        PROTOCOL,
        [Type("STRING")]
        GATEWAY_USERNAME,
        [Type("BOOL")]
        AES_ENCRYPTED,
        [Type("STRING")]
        FIRMWARE_VERSION,
        [Type("STRING")]
        FETCH_TYPE,
        [Type("STRING")]
        IP,
        MASK,
        GATEWAY,
        COMMUNICATION_PORT,
        [Type("VSTRING")]
        TASK_GUIDS_COMPLIANCE,
        [Type("VINT1")]
        UNIT_TYPE_MAP_ICON_BLOB,
        [Type("STRING")]
        LicenseEditUserName,
        [Type("STRING")]
        LicenseEditPassword,
        [Type("BOOL")]
        IsLicenseMasterAdminPasswordCorrect,
        [Type("STRING")]
        CS,
        [Type("STRING")]
        FileLicensePath,
        [Type("UINT1")]
        NewLicenseType,
        [Type("UINT1")]
        OldLicenseType,
        [Type("STRING")]
        DeactivateOldLicense,
        [Type("BOOL")]
        IsDeleteLicense,
        [Type("BOOL")]
        LicenseChangedToGreater,
        [Type("BOOL")]
        CanEditLicense,
        [Type("STRING")]
        RemoteServerIPAddress,
        [Type("STRING")]
        VirtualServerGuid,
        [Type("STRING")]
        WARNINGMessage,
        [Type("STRING")]
        VirtualServerName,
        [Type("VSTRING")]
        CertificatesThumbprint,
        [Type("BOOL")]
        Backloader,
        [Type("STRING")]
        Information,
        [Type("STRING")]
        Certificate,
        [Type("STRING")]
        GetExistingCompNotCon_Result,
        [Type("STRING")]
        GetExistingServers_Result,
        [Type("STRING")]
        DBConnections_Host_Address,
        [Type("INT8")]
        DBConnections_Port,
        [Type("INT8")]
        DBConnections_TimeoutSeconds,
        [Type("STRING")]
        DBConnections_Name,
        [Type("VINT1")]
        DBConnections_EncryptedPassword,
        [Type("STRING")]
        Security_CryptoID,
        ParametersOfUnits,
        HistoricalDataCalc,
        LicenseDataDurationLimit,
        HistoricalStartTime,
        HistoricalEndTime,
        ParallelCalculations,
        LastComplaincesChapterSummary,
        ElectricalSystemConfigurations,
        ElectricalSystemMapping,
        CustomElectricalMapping,
        FeederNetworkID,
        NetworkICaps,
        HistoricalProgress,
        IsHistoricalCalculation,
        HistoricalReadLeft,
        DBActiveStatus,
        IsComponentFinisedCalculation,
        IsComponentFinisedCalculationFirstTime,
        AllComponentParametersStr,
        SyncIntervals,
        [Type("STRING")]
        MasterComponent,
        HistoricalDataCalcEnable,
        DataFetchMethodAllParametersList,
        [Type("PQZTIME")]
        HistoricalEventRecalcStartTime,
        [Type("PQZTIME")]
        HistoricalEventRecalcEndTime,
        [Type("BOOL")]
        HistoricalEventRecalcResolution1,
        [Type("BOOL")]
        HistoricalEventRecalcEventRecalc,
        [Type("BOOL")]
        HistoricalEventRecalcCompliance,
        ChannelIndexCoeffA,
        ChannelIndexPhysChannelA,
        ChannelIndexComponentA,
        [Type("BOOL")]
        DataExists_,
        ChannelIndexCoeffB,
        ChannelIndexPhysChannelB,
        ChannelIndexComponentB,
        ChannelIndexCoeffC,
        ChannelIndexPhysChannelC,
        ChannelIndexComponentC,
        ChannelIndexCoeffD,
        ChannelIndexPhysChannelD,
        ChannelIndexComponentD,
        [Type("VINT8")]
        StartTimeList,
        [Type("VINT8")]
        EndTimeList,
        [Type("BOOL")]
        HistoricalRecalcAlsoParam,
        [Type("BOOL")]
        HistoricalRecalcAlsoApp,
        [Type("STRING")]
        ADD_ON_GUID,
        [Type("INT4")]
        CHUNK_SIZE,
        [Type("VINT1")]
        TASK_UI,
        [Type("INT8")]
        DATA_FILE_LENGTH,
        [Type("PQZTIME")]
        ASSIGNED_SESSION_LOG_TIME_START,
        [Type("PQZTIME")]
        ASSIGNED_SESSION_LOG_TIME_END,
        [Type("STRING")]
        CSA_TASKS_LIST,
        [Type("PQZTIME")]
        TASK_NEXT_EXECUTIION_TIME,
        [Type("PQZTIME")]
        TASK_TIME_TO_CANCEL,
        [Type("BOOL")]
        TASK_IS_CONTINUOUS,
        [Type("STRING")]
        ModuleGuid,
        [Type("UINT1")]
        FetchStatus,
        [Type("UINT1")]
        Flags,
        [Type("BOOL")]
        IsFailedStatus,
        [Type("STRING")]
        CommunicationStatus,
        [Type("VSTRING")]
        FilePathList,
        [Type("STRING")]
        DefaultConfigurationHeader,
        [Type("STRING")]
        DeviceTypeList,
        [Type("STRING")]
        ConfigurationHeader,
        [Type("STRING")]
        AddOrEditTagCommand,
        [Type("VSTRING")]
        UnitWizardConfigurationValues,
        [Type("STRING")]
        UnitConfigurationValues,
        MeasurementSource,
        [Type("UINT1")]
        MeterType,
        [Type("UINT1")]
        InstrumentTransformerTag,
        [Type("UINT4")]
        FeederForChannel,
        [Type("UINT4")]
        NetworkForChannel,
        IsDevice,
        IsMasterAdmin,
        Groups,
        ADDGroups,
        EMail,
        Priority,
        GroupIsAdmin,
        Users,
        ADDUsers,
        [Type("STRING")]
        TaskPQZScript,
        [Type("INT8")]
        DataChunkStartTimeOffset,
        [Type("VSTRING")]
        PqscadaUserExternalGroups,
        [Type("STRING")]
        PqscadaExternalGoupName,
        [Type("VSTRING")]
        PqscadaGroupExternalUsers,
        [Type("STRING")]
        ActiveDirectoryUserName,
        [Type("STRING")]
        ActiveDirectoryPassword,
        [Type("UINT1")]
        UserAuthenticationSource,
        [Type("BOOL")]
        OpenSessionWhenAlreadyOpened,
        [Type("BOOL")]
        IsPasswordEncrypted,
        [Type("BOOL")]
        AllowSimultaneousUserSession,
        [Type("INT8")]
        ThreadID,
        [Type("BOOL")]
        STD_DELETE_FROM_CONFIG,
        [Type("STRING")]
        STD_APPLIED_DEVICE_IP,
        [Type("STRING")]
        WV_STD_GROUPNAME,
        [Type("VSTRING")]
        WV_STD_GROUP_TASKS,
        [Type("VSTRING")]
        NotDownloadedFiles,
        [Type("STRING")]
        UnitIndicator,
        HeaderConfigurationsByUnitIndicator,
        [Type("VSTRING")]
        UnitHeaderConfigurationsNames,
        [Type("STRING")]
        UnitHeaderConfigurationName,
        [Type("VINT1")]
        Icon,
        FrequencyNominal,
        [Type("REAL8")]
        NetworkNominalFrequency,
        [Type("STRING")]
        MasterAdminUserName,
        [Type("STRING")]
        MasterAdminSalt,
        [Type("BOOL")]
        UseADAuthenticationSsl,
        [Type("STRING")]
        AdUserNameHashed,
        [Type("STRING")]
        AdPasswordHashed,
        [Type("STRING")]
        UsersBaseDN,
        [Type("STRING")]
        GroupsBaseDN,
        [Type("VSTRING")]
        ComponentID,
        [Type("BOOL")]
        OPEATIONaCTION_UsersLicenseAllowed,
        OPEATIONaCTION_CloseOtherUsersAllowed,
        OPEATIONaCTION_EventsDBSchemaAndDataEditingAllowed,
        OPEATIONaCTION_DataBaseSchemaAndDataEditingAllowed,
        OPEATIONaCTION_ApplyFullDownSamplingAllowed,
        OPEATIONaCTION_ClearAllTablesInDataBase,
        OPEATIONaCTION_ComponentsUserUpdateExceptionAllowed,
        OPEATIONaCTION_ConfigurationChangesAllowed,
        [Type("STRING")]
        CurrentActiveDirectoryDomainName,
        [Type("STRING")]
        NewUserName,
        [Type("STRING")]
        NewUserPassword,
        [Type("VSTRING")]
        NewUserGroupsIDs,
        [Type("STRING")]
        NewUserPermission,
        [Type("STRING")]
        NewUserMail,
        [Type("INT4")]
        NewUserPriority,
        [Type("STRING")]
        UserID,
        [Type("STRING")]
        UserOldPassword,
        [Type("STRING")]
        MasterAdminMail,
        [Type("STRING")]
        NewGroupName,
        [Type("VSTRING")]
        NewGroupUsersIDs,
        [Type("INT4")]
        NewGroupPriority,
        [Type("INT4")]
        MaxSessionOpenHours,
        [Type("STRING")]
        CertificateValue,
        [Type("STRING")]
        SftpFingerprint,
        [Type("STRING")]
        CompGUID,
        [Type("VSTRING")]
        CompGUIDList,
        [Type("BOOL")]
        IsServerSupportHarmonicWithGroup,
        [Type("REAL4")]
        INSTANT_INTERVAL_TIME,
        [Type("BOOL")]
        SEND_INSTANT_HARMONIC_ENERGY,
        [Type("STRING")]
        FeederName,
        [Type("STRING")]
        SystemGuid,
        [Type("STRING")]
        GuiLastSavedSystemEventConfig,
        IsBackupRequired,
        BackupDirectorySizeLimited,
        [Type("UINT1")]
        RmsConfiguration,
        [Type("STRING")]
        LastConfigurationGUID,
        [Type("STRING")]
        DeviceGUID,
        RemoveDataMaxDBFileSizeEnable,
        [Type("REAL8")]
        RemoveDataMaxAllocatedDBFileSizeMegabyte,
        [Type("STRING")]
        PQDeeviceID,
        [Type("BOOL")]
        LimitSizeDB,
        [Type("REAL8")]
        LimitSize,
        NETWORK_TAG,
        IsOn,
        [Type("UINT1")]
        TAG_CONFIG,
        [Type("REAL8")]
        NOMINAL_GAP_281,
        VALUE_COMPONENT_CURRENT_NOMINAL_271,
        TriNominal,
        CHNominalThreshold,
        PQSTAG_CHANNELDELETED,
        CHType,
        CHName,
        RmsNominalConfiguration,
        IDConfiguration,
        SetNetworkIdChannel,
        SetFeederIdChannel,
        VirtualDigitalChannelChannel1,
        VirtualDigitalChannelChannel2,
        VirtualDigitalChannelChannel3,
        VirtualDigitalChannelChannel4,
        VirtualDigitalFactorChannel1,
        VirtualDigitalFactorChannel2,
        VirtualDigitalFactorChannel3,
        VirtualDigitalFactorChannel4,
        ParentVirtualChannel1,
        ParentVirtualChannel2,
        ParentVirtualChannel3,
        ParentVirtualChannel4,
        // The component of the event that triggered an event-based task (with EVENT_ID, its system index).
        [Type("STRING")]
        EVENT_COMPONENT_ID,
        [Type("STRING")]
        DEVICE_NAME_FOR_SERIAL_NUMBER_ASSOCIATION,
        [Type("BOOL")]
        CalculateHistoricalsWhileSupportingFilesAreExists,
        [Type("PQZTIME")]
        LastEndTimeSummaryFile,
        [Type("PQZTIME")]
        LastEndTimeBinaryDataFile,
        [Type("STRING")]
        TasksToWaitForCompletionByTaskID,
        [Type("STRING")]
        TaskStateToWaitForByTaskID,
        [Type("STRING")]
        TaskActionToDoByTaskID,
        [Type("STRING")]
        TaskStateForFirstRun,
        [Type("BOOL")]
        TaskDoNotInsertToHistory,
        [Type("BOOL")]
        TaskDoNotRunNow,
        [Type("STRING")]
        TaskLongName,
        [Type("INT4")]
        TaskRunEventClass,
        [Type("VUINT4")]
        DETECTION_CUSTOM_EVENTS_FILTER,
        [Type("BOOL")]
        IsLowResolutionMode,
        [Type("REAL8")]
        MinNumOfCyclesPerSecond,
        [Type("STRING")]
        CompCode,
        [Type("STRING")]
        COMPLIANCE_PARM_DESC_LOCATION_CONFIG,
        [Type("STRING")]
        COMPLIANCE_PARM_DESC_LOCATION_RESULT_CONFIG,
        [Type("INT8")]
        INTERNAL_LONG_EVENT_SYSTEM_ID,
        [Type("STRING")]
        INTERNAL_STR_EXPORTS_EVENT_INFORMATION,
        [Type("BOOL")]
        BOOL_LOCATION_NOT_SET,
        [Type("STRING")]
        STR_DEFINITIONS_CONTAINER_XML,
        [Type("STRING")]
        STR_PARAMETER_COLOR_USER_DEFINE_SETTINGS,
        [Type("STRING")]
        STD_CUSTOM_CULTURE_NAME,
        [Type("UINT4")]
        CALCULATED_DATA_DECIMAL_ROUND_NUMBERS,
        [Type("UINT4")]
        STD_PRECENTAGE_DECIMAL_ROUND_NUMBERS,
        [Type("STRING")]
        STR_EXPORT_REPORT_SELECTED_DATA_LOG,
        [Type("UINT4")]
        STD_OUTPUT_LOCATION,
        [Type("BOOL")]
        LANDSCAPE,
        [Type("STRING")]
        STR_EXPORT_REPORT_SELECTED_COMPONENT,
        [Type("STRING")]
        INT_CLEANED_COMPLIANCE_PARAMETERS,
        [Type("BOOL")]
        BOOL_MERGEFILESCHANNELS,
        [Type("UINT1")]
        FILE_PER_COMPONENT_SETTING,
        [Type("UINT4")]
        INT32_FEEDER_ID,
        [Type("BOOL")]
        BOOL_FTP_ENABLED,
        [Type("BOOL")]
        BOOL_POPUP_DIALOG_ON_COMPLETE,
        [Type("PQZTIME")]
        COMPLIANCE_REQUEST_TIME_STAMP_CRITERIA,
        [Type("BOOL")]
        COMPLIANCE_USE_FLAG_EVENTS_FROM_FILTERS,
        COMPLIANCE_FROM_TIME,
        COMPLIANCE_TO_TIME,
        [Type("STRING")]
        COMPLIANCE_TYPE,
        COMPLIANCE_CALCULATION_SELECTED_SLIP_WINDOW_NUMBER,
        [Type("BOOL")]
        COMPLIANCE_IS_EXPORTING_FILES,
        COMPLIANCE_CALCULATION_INFORMATION,
        [Type("VSTRING")]
        COMPLIANCE_SUMMARY_EXPORTER,
        [Type("VUINT4")]
        COMPLIANCE_FLAGGED_EVENTS_LIST,
        CLIENT_COPY_SETTINGS_DATE_TIME_FORMAT_MODE,
        CLIENT_COPY_SETTINGS_TIME_FORMAT_PROVIDER,
        CLIENT_COPY_SETTINGS_DATE_ORDER,
        CLIENT_COPY_SETTINGS_TIME_FORMAT,
        CLIENT_COPY_SETTINGS_DATE_SEPERATOR,
        CLIENT_COPY_SETTINGS_TIME_SEPERATOR,
        [Type("UINT1")]
        TaskInDataRecordsType,
        [Type("STRING")]
        TaskInExportDataConfigurationsXmlRequest,
        [Type("STRING")]
        Events,
        [Type("INT8")]
        PreMargin,
        [Type("INT8")]
        PostMargin,
        [Type("VSTRING")]
        TaskOutComplianceResult,
        [Type("STRING")]
        TaskOutHeirarchyGuiProperties,
        [Type("VUINT4")]
        TaskInFlaggedEvents,
        [Type("STRING")]
        TaskInAdditionalInfo,
        [Type("STRING")]
        TASK_DEFAULT_AUTO_REPORT_PATH,
        [Type("PQZTIME")]
        EVALUATIONPERIOD_STARTTERM,
        [Type("PQZTIME")]
        EVALUATIONPERIOD_ENDTERM,
        [Type("BOOL")]
        INCLUDE_ALL_COMPONENTS_CONCLUSIONS,
        COMPLIANCE_FLAGGED_EVENTS_IDS,
        [Type("STRING")]
        CustomReportGenerationFullPath,
        [Type("STRING")]
        LastConfigurationChangeTime,
        LocationAndNetRelatedFeederIDWithProtocolRevesion,
        [Type("STRING")]
        LocationMeterName,
        [Type("PQZTIME")]
        MsrPrmRequestTimeRange,
        [Type("STRING")]
        CustomReportFilePath,
        ChannelStandardConfigsUnits,
        ChannelStandardConfigsPolarity,
        ChannelStandardConfigsAFactor,
        ChannelStandardConfigsBFactor,
        ChannelStandardConfigsCFactor,
        ChannelStandardConfigsDFactor,
        SystemSamplingRate,
        DataParametersTimeMode,
        STD_RESULT_ID_INT8,
        STD_FILE_PATH_NAME,
        STD_FILE_OFFSET_INT8,
        STD_VALUE_BLOB,
        IsCreatedByServer,
        PeriodicServerFilesWriteTime,
        PeriodicServerFilesPeriod,
        TimeBasedProcessStartTime,
        TimeBasedProcessEndTime,
        HistFlagPer1StartLimitExceeded,
        HistFlagPer1EndLimitExceeded,
        HistFlagPer2StartLimitExceeded,
        HistFlagPer2EndLimitExceeded,
        BinaryFlagStartLimitExceeded,
        BinaryFlagEndLimitExceeded,
        BinaryDataLastReceivedTime,
        BinaryDataFirstReceivedTime,
        PeriodicServerFilesStartTimeIndex,
        DataReceivingMode,
        GPSSyncStateModulationValue,
        GPSLatitude,
        GPSLongitude,
        GPSStatusValue,
        LastDataSyncTime,
        LastConnectionTime,
        HasCustomData,
        CriticalPeriodicServerFilesWriteTime,
        MarkedAsDeletedOn,
        RequestForBinaryFiles_FileName,
        RequestForBinaryFiles_PersistFiles,
        IsGeneration,
        SHORT_CIRCUIT_CURRENTS,
        UNIT_CURRENT_RATING,
        AdditionalData,
        [Type("STRING")]
        STD_PARAMETERS_COLOR_CONFIGURATION,
        [Type("STRING")]
        STD_NUMERIC_CUSTOM_CULTURE,
        [Type("UINT4")]
        STD_NUMERIC_DECIMAL_POINTS,
        [Type("UINT4")]
        STD_PRECENTAGE_DECIMAL_POINTS,
        [Type("STRING")]
        STD_LANGUAGE_ACRONYM,
        [Type("BOOL")]
        TAKE_TEMPLATE_LOGO_AS_IMAGE,
        [Type("PQZTIME")]
        STD_TIME_RANGE_START,
        [Type("PQZTIME")]
        STD_TIME_RANGE_END,
        [Type("PQZTIME")]
        CALCULATION_TIME_RANGE_START,
        [Type("PQZTIME")]
        CALCULATION_TIME_RANGE_END,
        [Type("STRING")]
        STD_COMPLIANCE_TYPES,
        [Type("UINT4")]
        STD_COMPONENT_PROD_FEEDER_NUMBER,
        [Type("UINT4")]
        STD_COMPONENT_STD_FEEDER_NUMBER,
        EXPORT_TO_REMOTE,
        [Type("STRING")]
        STD_COMPLIANCE_REPORT_ADITIONAL_INFO,
        [Type("VSTRING")]
        STD_COMPLIANCE_STATE_SUMMARY_RESULT,
        [Type("STRING")]
        STD_SCADA_PROD_UNIT_TYPE,
        RECORDING_CONNECTION_POINT,
        CHANNEL_ORIGIN_VOLTAGE_ENABLED,
        ChannelBinaryRecorded,
        ChannelBinarySignal,
        ChannelUnitsRecorded,
        ChannelMinimumData,
        ChannelMaximumData,
        ChannelMinimumRecording,
        ChannelMaximumRecording,
        ChannelRecorded,
        ChannelLogDataFrequentEvents,
        ChannelVirtualChannel,
        ChannelMeasurementType,
        ChannelSensitivity,
        ChannelDataSummationFactor,
        ChannelSensorConnectionType,
        ChannelNominalVln,
        ChannelNominalVdc,
        ChannelNominalVl1,
        ChannelNominalVl2,
        ChannelNominalVl3,
        ChannelNominalVl1R,
        ChannelNominalVl2R,
        ChannelNominalVl3R,
        ChannelNumberOfLevelsNO,
        ChannelTypeNULL,
        ChannelTagName,
        ChannelNumberIO,
        MeasureType,
        ChannelTypeIDNO,
        NominalValue,
        TopoLocation,
        SAMPLING_MODE,
        USER_SIGNAL_LABEL,
        SIGNAL_TYPE,
        OPTION_FLAGS,
        LOGIC_CHANNEL,
        CHANNEL_FUNCTION,
        NOMINAL_VALUE,
        CHANNEL_PHYSICAL_PATH_PQ_SIBS,
        CURRENT_CHANNEL_PHYSICAL_PATH_PQ_SIBS_AUX,
        MATRIX_COLUMN,
        MATRIX_ROW,
        MATRIX_COLUMN_AUX,
        MATRIX_COLUMN_2,
        MATRIX_COLUMN_2_AUX,
        MATRIX_ROW_AUX,
        MATRIX_ROW_2,
        MATRIX_ROW_2_AUX,
        Warning_Incomplete_Record,
        MDD_UNIT_FACTOR,
        TIME_STAMP,
        OVERRIDE_DMTF_STATUSES,
        OVERRIDE_StatusDMTF,
        [Type("BOOL")]
        IsDeviceTimeGMT,
        TimeZoneName,
        ListOfMeasurements,
        IsRealTimeData,
        ListOfMeasurementsResult,
        RealTimeIntervalBetweenRequests,
        KeepRealTiemAdjustToDevice,
        STD_NOTIFICATION_PARAMS,
        STD_NOTIFICATION_RESTYPE,
        STD_EVENTS_STREAM_CONFIG,
        STD_NOTIFICATION_POST_MARGIN,
        STD_NOTIFICATION_PRE_MARGIN,
        STD_EVENTS_DATA_CONFIG,
        STD_EVENTS_STREAM_PRE_MARGIN,
        STD_EVENTS_STREAM_POST_MARGIN,
        STD_NOTIFICATION_TIMEOUT,
        KT,
        DateTimeChannel,
        JalrinoIP,
        ComError,
        ErrorText,
        [Type("UINT4")]
        GATEWAY_COM_PORT,
        [Type("STRING")]
        NETWORK_SERVER_URI,
        [Type("BOOL")]
        IGNORE_CERTIFICATE_CHECKS,
        [Type("BOOL")]
        IS_SECURE_CONNECTION,
        [Type("INT4")]
        GATEWAY_TRANSACTION_ID,
        COMMUNICATION_LOG_USE_PROXY,
        [Type("STRING")]
        COMMUNICATION_LOG_USERNAME,
        COMMUNICATION_LOG_PASSWORD,
        [Type("BOOL")]
        COMMUNICATION_LOG_ENABLED,
        [Type("BOOL")]
        REPORT_TIMESTAMPS_OFFSET_FORMAT,
        [Type("VSTRING")]
        MEASUREMENT_PARAMETER_LIST,
        [Type("BOOL")]
        SELECT_AUTO_CALC_BASE,
        MEASUREMENT_PARAMETER_LIST_VALIDATION,
        GATEWAY_ID,
        [Type("STRING")]
        RESPONSE_TIMESTAMP_TIMEZONE_FORMAT_IDENTIFIER,
        contractData,
        descriptionOfLocation,
        systemName,
        [Type("STRING")]
        PasswordClear,
        [Type("STRING")]
        DeviceType,
        [Type("REAL8")]
        TimeBetweenReports,
        [Type("BOOL")]
        IsDownloadIntervalSingle,
        [Type("STRING")]
        TimeZone,
        [Type("STRING")]
        DeviceFullUrl,
        [Type("PQZTIME")]
        DownloadTimeRange_Start,
        [Type("PQZTIME")]
        DownloadTimeRange_End,
        [Type("VSTRING")]
        DeviceFilenamesPattern,
        FilesArray,
        [Type("STRING")]
        DeviceFilePath,
        [Type("STRING")]
        FileLocalTempPath,
        [Type("STRING")]
        SystemElectricalMapping,
        PhaseToNominal,
        LNConnectionType,
        DataFetchingStatus,
        ReportMessage,
        IsFetchDataEnabled,
        IsActive,
        [Type("BOOL")]
        USE_HOST_TIMESTAMP,
        USE_ARRIVAL_TIMESTAMP,
        TIME_FORMAT,
        [Type("VSTRING")]
        MODBUS_REQUESTED_MEASUREMENT_PARAMETERS,
        MODBUS_NEED_TO_FIND_BEST_SYNC_AND_CALC_BASE,
        MODBUS_PARAMETERS_THAT_EXIST_IN_MAPPING,
        MODBUS_TIME_BETWEEN_REQUEST,
        [Type("BOOL")]
        COMMAND_MODE,
        [Type("BOOL")]
        MODBUS_GET_DATA_FROM_FENROBEX,
        [Type("REAL8")]
        TIME_BETWEEN_FETCH_DATA_IN_MS,
        [Type("VSTRING")]
        REQUESTED_MEASUREMENT_PARAMETERS,
        [Type("STRING")]
        REQUESTED_CUSTOM_MEASUREMENT_PARAMETERS,
        [Type("STRING")]
        J_PORT,
        [Type("VSTRING")]
        JSON_PARAMETERS_LIST,
        [Type("BOOL")]
        IS_TO_GET_CONTINUOUS_COMMAND,
        [Type("VSTRING")]
        JSON_PARAMETERS_LIST_WITH_BOOLEAN_AND_CALC_RESULT,
        JSON_RT_MEASURMENT_TYPE,
        SYSTEM_NOT_IN_SERVICE_STATUS,
        [Type("REAL4")]
        STD_DA_THRESHOLD,
        [Type("INT4")]
        STD_DA_DELAY_BETWEEN_CHECKS_IN_SEC,
        [Type("BOOL")]
        COMP_USE_SUMMARY_FLAG,
        STD_SER_BYTES_TO_READ,
        STD_MAX_EVENT_FILE_DURATION,
        KeyOfTelbetecUnit,
        [Type("REAL8")]
        ConfigPECustomFrequencyMeasured,
        UTCTime,
        G3_FREQ,
        G3_LCD_GRAPHIC,
        G3_PRODUCT,
        G3_SERIAL_NUM,
        G3_HARDWARE_VERSION,
        PortBaudrate,
        ParametersListAvailability,
        [Type("UINT1")]
        KeybordCommand,
        DeviceGraphicData,
        ParametersFromLCDListBuilder,
        DeviceGroupID,
        StopSendingOperators,
        StopRealDataEvents,
        ScanG3DevicesInfo,
        UpgradeFilePath,
        [Type("STRING")]
        ConfigurationFilePath,
        FingerPrints,
        PurePortNumber,
        PureIPAddress,
        PortNumber,
        SecureCommunication,
        PureEnablement,
        UpgradeVersion,
        ConfigurationVersion,
        CAData,
        CertificateData,
        CertificatePassword,
        ClientCertificateFingerPrints,
        [Type("STRING")]
        BaseDirectoryForOutputFiles,
        OutputCustomPath,
        FtpDestinationsArr,
        UnitMaintenanceResult,
        FormatType,
        ComponentsSelected,
        ComponentsSorted,
        [Type("STRING")]
        PQVersion,
        [Type("BOOL")]
        KeepSessionAlive,
        AddNextIdToTaskName,
        AddTaskIsLocal,
        VoltageCurrentPhaseColorPalette,
        SynchronizeServerCollectTime,
        WeekStartsAt,
        Business_DateTimeFormatMode,
        Business_CurrentCulture,
        Business_CurrentDateTimeFormatOverrideDateOrder,
        Business_CurrentDateTimeFormatOverrideTimeFormat,
        Business_CurrentDateTimeFormatOverrideDateSeparator,
        Business_CurrentDateTimeFormatOverrideTimeSeparator,
        Business_UtcOffsetType,
        Business_UtcOffsetManual,
        Business_TimeZoneID,
        LanguageSetting,
        NumbersDecimalPlaces,
        PrecentageDecimalPlaces,
        LanguageSettingCulture,
        SELECTED_COMPONENTS_TREE,
        SCHEDULE_TAGS_TYPES,
        SCHEDULE_TAGS_TYPES_STRING,
        SCHEDULE_DISPLAY_TAGS,
        IS_LOCAL,
        SCHEDULE_COMPONENTS_TREE,
        SCHEDULE_START,
        SCHEDULE_END,
        SELECTED_TIME_OFFSET,
        ExportTaskUID,
        TaskUICode,
        TaskUIVersion,
        TaskConfiguration,
        OperationTasksIDs,
        OperationTaskCompliance,
        HistoryUTCStartTime,
        HistoryUTCEndTime,
        Data,
        DeleteMode,
        DataOffset,
        DataLength,
        EncodingMap,
        TotalDataSize,
        ClientTaskProtocolGroups,
        ClientTaskProtocolGroup,
        [Type("UINT2")]
        DeviceId,
        [Type("UINT2")]
        FramesPerSecond,
        SupportsTCP,
        SupportsUDP,
        SupportsSerial,
        [Type("STRING")]
        ProtocolType,
        [Type("UINT2")]
        ServerPort,
        [Type("UINT1")]
        CommandProtocol,
        [Type("UINT1")]
        DataProtocol,
        BaseFrequency,
        PhasorDefinitions,
        AnalogDefinitions,
        DigitalDefinitions,
        GatewayConnectState,
        SetupInformation,
        [Type("STRING")]
        DeviceAddresses,
        [Type("UINT1")]
        DevicePMUDataFormat,
        [Type("UINT1")]
        DevicePMUCoordinateFormat,
        [Type("UINT2")]
        DevicePMUDataRateForPublishedOutputData,
        DevicePartnerUnitID,
        DevicePartnerUnitLabel,
        DevicePartnerUnitIDCode,
        CustomParameterList,
        ClientCustomMappings,
        UnitParameterList,
        [Type("BOOL")]
        DeviceAutoPublishData,
        GatewaySetAdvancedParameters,
        RealTimeParameters,
        RealTimeParameterList,
        NumberOfHistoricalMeasurements,
        [Type("UINT1")]
        CommandToSend,
        DeviceCpuCapacity,
        ServerCustomMappings,
        GatewayDataFetchingStatus,
        GatewayFileFetcherStatus,
        GatewayDataFetchingStatusMessage,
        StoredUnitParameterList,
        DevicePMUId,
        DevicePMUConfigurationRevision,
        DevicePMUDataRevision,
        CurrentUser,
        CurrentUserDomain,
        RemoteUsersAndGroupsUpdateEnabled,
        RemoteUsersAndGroupsUpdateHour,
        RemoteUsersAndGroupsUpdateMinute,
        GroupNames,
        ServerAccount,
        ServerDomain,
        Signature,
        CurrentUserGroup,
        GroupPermissions,
        GroupSignature,
        RemoteAdUserName,
        RemoteADUsers,
        ADLookupDirectoryUser,
        ADLookupDirectoryUsers,
        CurrentPassword,
        RemoteADUserGroups,
        ADLookupDirectoryGroups,
        USI,
        Domain,
        Group,
        RealSignalID,
        IsSynchronised,
        ComponentConnectionString,
        DatabaseUrl,
        UseWindowsAuthentication,
        DataBasePort,
        DataBaseName,
        DataBaseUseWindowsAuthentication,
        DataBaseUseSSL,
        DataBaseSaveAsDefault,
        DyIpTARGETDBDATA,
        UnitTypeExtensions,
        GatewayElicIP,
        RunningStandard,
        PushTo,
        DatabaseUsername,
        DatabasePassword,
        DatabaseURL,
        MeasurmentsDisabled,
        FirebirdUser,
        FirebirdUserPassword,
        ServerDbName,
        COMPONENT_UNIT,
        COMPONENT_REQUESTED_PARAMETERS,
        COMPONENT_RUNNING_COMPILANCES,
        COMPONENT_COMPILANCES,
        DB_URI_PATH,
        DB_AUTHENTICATION,
        Databases,
        ElectricDeviceNominalVoltageLevelInKV,
        DataAcquisitionAndProcessingEnable,
        FetchFilePathPureG5,
        RTFetchMethodPureG5,
        MonitoringFrequency,
        FetchDataMethodPureG5,
        DataBaseConnectionUserName,
        DataBaseConnectionPassword,
        DataBaseConnectionUseWindowsAuthentication,
        DataBaseConnectionURL,
        SqlLiteDataBaseConnectionUrl,
        DataBaseTypeDam,
        DataBaseConnectionString,
        ExternalDatabaseType,
        ExternalDatabaseDeviceFeederMap,
        ExternalDatabaseServerUrl,
        ExternalDatabaseUserName,
        ExternalDatabasePassword,
        ExternalDatabaseName,
        ExternalDatabaseDeviceID,
        ExternalDatabaseFeederID,
        GroupID,
        ActiveDirectorySetting_Authentication_provider_name,
        ActiveDirectorySetting_Authentication_provider_groups,
        KerberosSetting_Authentication_provider_name,
        KerberosSetting_Authentication_provider_groups,
        DefaultActiveDirectoryAuthenticationProviderName,
        DefaultActiveDirectoryAuthenticationProviderUsers,
        ActiveDirectoryLDPAuthenticationProviderName,
        ActiveDirectoryLDPAuthenticationProviderUser,
        AuthenticationProvider,
        LdapConfigPQSCADAUsers,
        LdapGroupUsers,
        PermissionTypeHandler,
        ServerReadingUserName,
        ServerUsersBaseDN,
        ServerGroupsBaseDN,
        ServerLDAPUseEncriptionChannel,
        ServerUserPassword,
        ConfigMasterAdmin,
        AuthenticationType,
        UserGroups,
        UserGroupPermissionsXML,
        VirtualNameConfigurationName,
        AdminUser,
        DeviceUser,
        ConfigureUserAndGroup,
        IsReadOnly,
        GroupMembers,
        ExportBasedScheduleTask_EventsToBeRecorded,
        EventsToBeRecorded_Events,
        ExportBasedScheduleTask_EventsPreMargin,
        ExportBasedScheduleTask_EventsPostMargin,
        EventsPublisher_EventsPublisherEvents,
        [Type("INT4")]
        ExportBasedOnTemplate_PowerFactorMode,
        CommonOutput_FormatDateTimeFileCustomCultureName,
        Common_SystemElectricalConfigs,
        Common_ReportIsGeneratedByScada,
        CfgTypeID,
        ProjectName,
        MasterScale,
        RemoteEMLLinkSupport,
        DesignatedServer,
        ServerCapabilities,
        License,
        LockedTools,
        DemoServerType,
        DemoTimeLimitation,
        UserLoginName,
        UserGroupIDs,
        GroupUserIDs,
        ID,
        OperationName,
        ObjectName,
        ParamSetName,
        ParameterValue,
        ObjectType_Op,
        InspReportAuthorized,
        ThirdPartyNames_V02_PartyDateTimeFormat1,
        PADevice_ProductType,
        PADevice_MeasurementSettings,
        PQDevice_EnableHistorical_V01_EnableHistolarical,
        ElectricalDiagramsList,
        ImageMapsList,
        GetImageByID,
        GetElectricalDiagramByID,
        FileChunk,
        FileSize,
        DBGuid,
        DBServer,
        EncryptedCredentials,
        DBServicesList,
        MASK_EVENTS,
        MASK_UNMASK_EVENTS,
        SLD_URL,
        TOU_CONFIGURATIONS,
        TAGGABLE_PARAMETERS_LIST,
        MAP_CODE,
        MAP_ENABLED,
        MAP_KEY_LICENSE,
        PQZxmlParametersToRemove,
        EnableRunSession,
        PQZxmlWithAdditionalParameters,
        OpDBType,
        OpServerURL,
        OpDBUserName,
        OpDBPassword,
        RdtUnitType,
        ServerDbNameList,
        OpDBName,
        CustomSiteId,
        Prefix,
        PgdTimeout,
        MonitorName,
        ConverterCode,
        OffsetValue,
        ChannelPath,
        ParametersUnits,
        PermittedFileExtensions,
        GroupCode,
        ConfigurationName,
        NameOfServer,
        CertificateThumbprint,
        CertificateThumbprints,
        ENERGY_FEEDER_CONFIGURATIONS,
        NETWORK_FEEDER_ADD_SUB_ACTIVE_POWER,
        NETWORK_FEEDER_ADD_SUB_ACTIVE_ENERGY,
        NETWORK_FEEDER_ADD_SUB_REACTIVE_ENERGY,
        Event_Configuration,
        COMPLIANCE_STANDARD_CATEGORY,
        MEASUREMENT__SUPPORTED_PARAMETERS,
        PQ_Server_CONFIGURATION,
        Compliance_Configurations,
        EVENTS_RUNNING_ON_UNIT_FOR_PQ,
        Code_SWS_UPDATES_PROFILE,
        ElectricalMap,
        FeederType,
        AnalogChannelAEName,
        AnalogChannelFEName,
        AnalogChannelAEType,
        AnalogChannelFEType,
        AnalogChannelAEBotemValue,
        AnalogChannelPhysicalID,
        AnalogChannelNominalVoltage,
        AnalogChannelNominalFrequency,
        AnalogChannelsIDs,
        AnalogChannelNetWorkID,
        AnalogChannelFeederID,
        SystemAlarmMask,
        ChannelSwitch1RemoteNumber,
        ChannelSwitch2RemoteNumber,
        ChannelSwitch2Response,
        ComponentTimeFormat,
        ElectricalMapType,
        ChannelSwitch1Response,
        AnalogChannelRemoteNumber,
        AnalogChannelAENominalValue,
        AnalogChannelFENominalValue,
        AnalogChannelAENotActivValue,
        AnalogChannelFENotActivValue,
        AnalogChannelAEMinimumAlarmValue,
        AnalogChannelAEMaximumAlarmValue,
        AnalogChannelFEMinimumAlarmValue,
        AnalogChannelFEMaximumAlarmValue,
        AnalogChannelType,
        AnalogChannelModuleID,
        MeasurementType,
        InputNominalVoltage,
        PhysicalChannelMapping,
        SensorLabel,
        OutputEventCodes,
        OutputEventSupport,
        GetWritableConfigurationGroups,
        ConfigurationGroup,
        Target,
        DeviceUserLabel,
        PhysicalChannelSetting,
        GraphPhysicalChannelSetting,
        AutomaticRecordingMode,
        PrinterIP,
        PrintNumber,
        SetReport,
        PrinterModel,
        CityOfUnit,
        LineDiagramParameter,
        GeoPoint,
        BaseComponentTypeGuid,
        ObjectID,
        GC_SerialPort,
        ListAvailableComPorts,
        File_Total_Length,
        SpecificFIleChecksum,
        Contents,
        Path,
        DBFileNames,
        DBFilePath,
        TrendLimitXMLFile,
        TrendLimitXMLFileName,
        ConverterNameAndVersion,
        InputFileExtension,
        GatewayCode,
        G3InfoString,
        ServerDBURL,
        UserNameAndPasswordEncrypted,
        CertificateValueMessage,
        DelivererCertificateValueMessage,
        G3ImageCreationString,
        G3ButtonIndex,
        LoggedUsers,
        DataType,
        PQZonLogFileTimeFormat,
        PQZRemoteLogLevel,
        BestBytesPerTimeSpan,
        FirstVidoeScriptTimeout,
        VideoScriptRunTimeOut,
        VideoScriptDistance,
        AudioerrorScriptTimeout,
        AddVNSTAlert,
        AllEventsAlerts,
        BestLogicAlert,
        ConsiderConnectivityAlert,
        GetAverageValueAlert,
        UsingInstantAlert,
        AlphaAlert,
        statisticalAlarmLowMonitorAlert,
        AbsoluteLowMonitorAlert,
        StatisticalAlarmHighMonitorAlert,
        AbsoluteHighMonitorAlert,
        AlphaMonitorAlert,
        BestLogicMonitorAlert,
        ConsiderConnectivity,
        PQZonLogFolder,
        PQZonLogFileMaxSize,
        PQZonLogFilesMaxCount,
        PQZonLogCompression,
        PQZonLogRetentionDays,
        FloydControlMap,
        PQZ_CONFIG_UNIT_TYPE,
        PQZ_RECALCULATE_INST_PARAMS,
        PQZ_RECALCULATE_START_DATE,
        PQZ_RECALCULATE_END_DATE,
        PQZ_RECALCULATE_PARAM_RECALCULATE_ALL,
        PQZ_RECALCULATE_COMPLIANCE_RECALCULATE_ALL,
        PQZ_RECALCULATE_COMPLIANCE_RECALCULATE_SPECIFIC,
        PQZ_RECALCULATE_EVENT_RECALCULATE_ALL,
        PQZ_RECALCULATE_EVENT_RECALCULATE_SPECIFIC,
        PQZ_RECALCULATE_PARAM_RECALCULATE_FETCH_FROM_DEVICE,
        PQZ_RECALCULATE_PARAM_RECALCULATE_SPECIFIC,
        PQZ_RECALCULATE_PARAM_ARENT_RECALCULATE_SPECIFIC,
        UnitGeoImage,
        UnitImage,
        SoftAuthenticationTempPassword,
        MConnectServerUserName,
        MConnectServerPassword,
        [Type("STRING")]
        FENROBEXClientURL,
        [Type("STRING")]
        FENROBEXClientName,
        [Type("UINT1")]
        ObjectType,
        ServerID,
        IsUpdateAvailable,
        IsRootSupported,
        NOT_SET,
        PQZ_CORE_CONFIGURATION_VERSION,
        ItemsID,
        IsDeleteComponentDB,
        UserIDs,
        GroupIDs,
        IsAdminUser,
        DataBaseURL,
        DataBaseUser,
        SERVER_LOG_LEVEL,
        SOFTWARE_EXPIRED_DATE,
        LICENSE_INFO,
        LICENSE_ISSUE_TO,
        SERVER_TAGMAP,
        OPERATION_GET_TAGMAP_INFO_TYPE,
        SystemTopologyMap,
        SupportedComponentTypes,
        STD_EVENT_IND,
        ReloadLicenseRequired,
        LicenseFileVersion,
        RestartRequired,
        LicenseIsUpToDate,
        ProductSecretCode,
        LicenseNull,
        RangeEnd,
        FullName,
        Phone,
        Country,
        AvailableMapProviders,
        EnabledMapProviders,
        MapCode,
        OVERVIEW_RT_LISTS,
        STATUS,
        INVID_DEVICE_STATUS_FTS,
        GEN_OBJECT_ID_LIST,
        COMPLIANCE_SUMMARY_LIST,
        COMPLIANCE_ACTIVE_STANDARDS,
        INVID_LAST_FTP_STATUS,
        INVID_SYNC_TYPE,
        P_CONFIG_TRANSACTIONS_CAN_ADD_COMPONENT,
        P_CONFIG_TRANSACTIONS_CAN_ADD_TAG,
        P_TASKS_CAN_ADD_TASK_CALC_COUNTS,
        P_TASKS_CAN_ADD_TASK_CALC_RECORDS,
        P_TASKS_CAN_ADD_TASK_MEAS_METHOD,
        P_USER_ADMIN,
        P_USER_MANAGEMENT_CAN_ADD_DELETE_USERS,
        PROCESS_PROGRESS,
        PROCESS_RUNNING,
        PROCESS_IS_NEEDED,
        PROCESS_WAS_CANCELED,
        PROCESS_HISTORICAL_DATA_END_TIME,
        UPLOAD_FILES_PROCESSING_INFO,
        UPLOAD_FILE_NAME,
        UPLOAD_FILE_OFFSET,
        UPLOAD_FILE_SIZE,
        UPLOAD_FILE_MD5_SUM,
        CHUNK_BUFFER,
        INPUT_BUFFER,
        IPAddressSetting,
        UpdateSupported,
        RecalcSupported,
        ClientFlowControlSupport,
        Lan1Gateway,
        Subnet,
        DHCPSetting,
        CurrentSubnet,
        CurrentLan1Gateway,
        SERVER_SUBSCRIPTION_ENDDATE,
        APPLICATION_VERSION,
        LATEST_VERSION_RELEASE_DATE,
        RELEASE_NOTES,
        P_USER_MANAGEMENT_VIEW_SETTINGS,
        ACTUAL_VALUE,
        REPORT_NAMES,
        IS_REPORT,
        OUTPUT_TYPES,
        COMPONENT_MEASUREMENT_POINTS,
        TRIGGER_MEASUREMENT_POINTS,
        RUN_SINGLE_TASK_FOR_EACH_WINDOW,
        COMPLIANCE_SUMMARY_CODE,
        UTC_OFFSET_TICKS,
        GLOBALIZATION_METHOD,
        REPORT_DATA_GROUP_COLORS,
        IS_PQM_SYNCED,
        SLIDING_WINDOW_COMPLIANCE_HEADER_DETAILS_ORIENTATION,
        SLIDING_WINDOW_COMPLIANCE_CHAPTER_BREAK,
        OUTPUT_FILE_GLOBALIZATION_DATE_SEPERATOR,
        OUTPUT_FILE_GLOBALIZATION_TIME_SEPERATOR,
        OUTPUT_FILE_GLOBALIZATION_DATE_ORDER,
        OUTPUT_FILE_GLOBALIZATION_TIME_FORMAT,
        OUTPUT_FILE_GLOBALIZATION_UTC_OFFSET_TYPE,
        OUTPUT_FILE_GLOBALIZATION_UTC_OFFSET,
        OUTPUT_FILE_GLOBALIZATION_TIMEZONE_ID,
        NUMBER_DECIMAL_PLACES,
        PERCENT_DECIMAL_PLACES,
        NUMBER_FORMATTING_CULTURE,
        TASK_PROGRESS,
        TASK_FORCE_DELETE,
        CONFIGURED_CONST_EVENTS_CLASSIFICATIONS,
        OBJECT_SUPPORTED_COLUMNS,
        COMPLIANCE_SUMMARY_CODES,
        SYSTEM_ELECTRICAL_MAP,
        CHANGE_OF_STATE_TIME,
        SLIDING_WINDOW_START_TIME,
        SLIDING_WINDOW_END_TIME,
        SLIDING_WINDOW_PQE_SUMMARY_IN_DETAILS,
        EVENT_CONFIG_IDS,
        EXPECTED_VALUE,
        COMPONENT_MEASUREMENT_POINT_DATA_START_TIME,
        COMPONENT_MEASUREMENT_POINT_DATA_END_TIME,
        COMPONENT_PASSIVE_EVENTS_START_TIME,
        COMPONENT_PASSIVE_EVENTS_END_TIME,
        MonitoringPointFeederNetworkMap,
        [Type("UINT2")]
        ConnectionPort,
        DATA_SOURCES_GROUPS,
        DATA_SOURCES_GROUP_NAME,
        CONFIGURATION_GROUP_NAME,
        ClockSource,
        MainSNTPAddr,
        AlternateSNTPAddr,
        CH_NOMINAL_PRIMARY,
        CH_NOMINAL_SECONDARY,
        CH_NOMINAL,
        POLARITY,
        CONF_POLARITY_A,
        CONF_POLARITY_B,
        CONF_POLARITY_C,
        SNTopologia,
        SNFrequencia,
        SNORi1,
        SNORi2,
        SNORi3,
        SNORi4,
        SNTensaoDeReferencia,
        SNPrimarioTransPotencial,
        SNSecundarioTransPotencial,
        SNPrimarioDoAdaptador,
        SNSecundarioDoAdaptador,
        PRDUCT_SERIAL,
        PHSR_PH_TO_NOM,
        MANUFACTURING_NAME,
        DELAY_LOGIN,
        SET_USERNAME,
        SET_PASSWORD,
        SETTINGS_RIGHTS,
        PANEL_NAME,
        ID_NUMBER,
        IS_LOGIN_CREDENTIAL,
        IS_ADMIN_CREDENTIAL,
        CHANNEL,
        CHANNEL_CONNECTION_CONFIGURATION,
        CONNECTION,
        APP_NOMINAL_FREQ,
        FLICKER_METHOD_V,
        FLICKER_LAMP_TYPE,
        V_NOMINAL_SCALED,
        OUTPUT_V,
        NOMINAL_FREQ,
        SYNC_PERIOD,
        SYNC_TIME,
        TIME_SYNC_SOURCE,
        RatedPrimaryVoltageLN,
        NetFeederChannelMapping,
        NetFeederOrderValue,
        PhaseOrder,
        Background,
        EFFECTIVE_18X_TOL,
        CProtectionEnable,
        NomVoltage,
        EthernetDHCPEnable,
        EthernetSubnetMask,
        EthernetDefGateway,
        EthernetDNSAddr,
        EthernetSubnetMaskDown,
        EthernetDefGatewayDown,
        EthernetDNSAddrDown,
        GenUseCustomPath,
        GenCurrentFolderName,
        GenCurrentInterruptionOutputFile,
        StorageMedia,
        CurrentUTC,
        CurrentTime,
        ManualTimeRequest,
        ManualTimeRequestMinutes,
        SNTPServerIP,
        CurrentConnectionName,
        VoltageNominalPrimary,
        VoltageNominalSecondary,
        CurrentNominalPrimary,
        CurrentNominalSecondary,
        VNeutralNominalPrimary,
        VNeutralNominalSecondary,
        CNeutralNominalPrimary,
        CNeutralNominalSecondary,
        VNeutralRatio,
        INeutralRatio,
        PQZFetchType,
        FeederTypeConf,
        Phase2Topology,
        Phase3Topology,
        Phase4Topology,
        PrimaryNominalVoltage,
        SecondaryNominalVoltage,
        Polarity,
        OperationCode,
        Takeover,
        UserAccessName,
        ChannelEnable,
        HarmonicDrawingClassTag,
        SystemVersion,
        GRP_ComponentConfigurations,
        ComponentState,
        AnalogOut_TransducerType,
        DigitalIn_NormalState,
        Mā_visio_prms_list,
        Mā_channel_mapping,
        Mā_geographic_position,
        Mā_phases_from_feeder_mapping,
        Mā_electrical_mapping,
        SYSTEM_ELECTRICAL_MAP_SERIALIZED,
        MPQFeederID,
        MPQSplitPointID,
        PhaseAngleUnit,
        SIZE_IN_BYTES_UINT64,
        IDS_PATH_NAME_STRING,
        IDS_WAVE_ID_UINT32,
        ATTACH_FILE_BINARY_DATA_SET,
        IDS_BYTE_NUM_TO_START,
        IDS_BYTE_NUM_TO_LOAD,
        MessageContent,
        MobileSessionID,
        DeviceUnitType,
        CommandResetSystem,
        UnitCanRecordPqzipBinFile,
        UnitEnable3SecCalculation,
        CurrentFirmwareVersion,
        MeterSerialNumber,
        PlatformFetchingType,
        PrimaryVTransformerValue,
        SecondaryVTransformerValue,
        PrimaryITransformerValue,
        SecondaryITransformerValue,
        VoltageMultFactor,
        CurrentMultFactor,
        FeederTopologySelection,
        OptionalPrimaryVTransformerValue,
        OptionalSecondaryVTransformerValue,
        OptionalPrimaryITransformerValue,
        OptionalSecondaryITransformerValue,
        OptionalVoltageMultFactor,
        OptionalCurrentMultFactor,
        ClientIsServiceConnection,
        IsAdminCredentials,
        // What the mobile app tells the server when it opens a session.
        [Type("BOOL")]
        MobilePushNotificationsSupport,
        [Type("STRING")]
        MobileLocalURL,
        [Type("UINT1")]
        MobileClientType,
        SERVICE_HTTP_PORT,
        Service_Http_API,
        WebUsername,
        WebPassword,
        G4_Web_Loco_Password,
        PQZXMLRegistryData2,
        SESSION_USR_LOGIN,
        PROCESS_DIAGRAM_COMPONENTS_COORDINATES,
        COMPONENT_LOCATION_ON_LINE_DIAGRAM_COLLECTION,
        ParametersListToExcludeFromLimited,
        ElectricalMapName,
        Live_Instant_Available_Parameters,
        NetworksMappingFileContent,
        GeoFENROBEX_LocationOld,
        LineDiagramGeoCoordinatesLocationOld,
        ElectricalDiagramID,
        DiagramType,
        StingOffset,
        StingSize,
        StringValue,
        COMPONENT_GEOGRAPHIC_COORDINATES,
        COMPONENT_LINEDIAGRAM_LOCATIONS,
        ELECTRICAL_MAPPING_SETTINGS,
        CHN_Nominal,
        CHN_Unit_String,
        PhysicalChannelNumber,
        PhysicalChannelType,
        PhysicalChannelAssociatedDAChNumber,
        FolrmFactors_Multiplier,
        FolrmFactors_Offset,
        ChannelInUse,
        PhysicalChannelTag,
        PhysicalChannelName,
        ChannelNominalValue,
        GainValueAppliedToChannelData,
        GainUnitsAppliedToChannelData,
        QuantityMeasured,
        PhysicalChannelNumberAssociatedWithChannel,
        ScalingFactorForIdealRangeToNominalRange,
        QuantityUnits,
        FrequencyReferenceChannel,
        CaptureConfiguration,
        CaptureFeederID,
        CaptureTopology,
        [Type("PQZTIME")]
        STARTING_TIME,
        [Type("INT8")]
        TIMEZONEGMT,
        [Type("PQZTIME")]
        ENDING_TIME,
        [Type("REAL8")]
        VOLTAGE_NOM_FREQ,
        RECORD_NAME_FORMAT,
        PQDIFInfoKey,
        IsFromPqdif,
        CommonID,
        HierarcyLevel,
        CreationReason,
        UrlSuffix,
        Measurement_Window_Start_Time,
        Measurement_Window_End_Time,
        InstantSummaryConfigurationsIsReceived,
        BD_Trip_From,
        BD_Trip_To,
        Selected_Measurment_Parameters,
        ComponentElectricalMapping,
        CONFIG_PARAM_IS_RECORD_PARSING_IN_DONE,
        CONFIG_PARAM_IS_RECORD_PROCESSING_IN_DONE,
        CONFIG_PARAM_CURRENT_START_TIME_IN_RECORDS,
        CONFIG_PARAM_CURRENT_END_TIME_IN_RECORDS,
        CONFIG_PARAM_PQ_DIF_REACORDS_XML,
        CONFIG_PARAM_CURRENT_MAP_CONFIGURATION,
        CONFIG_PARM_INTERNAL_REQUEST_START_TIME,
        CONFIG_PARM_INTERNAL_REQUEST_END_TIME,
        CONFIG_PARAM_CUSTOM_MEASURMENTS_MAP_DEFITINITION,
        CONFIG_PARM_FTP_SERVER,
        CONFIG_PARM_FTP_USER,
        CONFIG_PARM_FTP_PASSWORD,
        CONFIG_PARAM_FETCH_TYPE,
        CONFIG_PARAM_IS_CLEAN_PROCESSED_DATA,
        CONFIG_PARM_CHANNEL_TYPE,
        CONFIG_PARM_INPUT_CHANNEL_NETWORK_ID,
        CONFIG_PARM_INPUT_CHANNEL_FEEDER_ID,
        CONFIG_PARAM_PHASE_TAG,
        PQDifZipFileContent,
        DDSParametersCode,
        InvestigationModuleStartA,
        InvestigationModuleEndA,
        InvestigationModuleStartB,
        InvestigationModuleEndB,
        AllowShortSummary,
        UploadServerUploadFolder,
        UploadServer,
        UploadServerPort,
        UploadingMethodType,
        ShowPresetConfigurationAfterUpload,
        IsServerComponent,
        DisturbanceStartTimeFirstDevice,
        DisturbanceEndTimeFirstDevice,
        FirstDataTimeStampInRecorderGetConfiguratios,
        LastDataTimeStampInRecorderGetConfiguratios,
        MeasurementsParameterBasesList,
        IsForSpectrum,
        RealTimeSessionID,
        ComponentDataAvailability,
        IEEE_1159TableVersion,
        ComponentDataAvailabilityParamSettingName,
        AcqTimeRngStart,
        AcqTimeRngEnd,
        CalculationType1,
        EffectiveCalculationType,
        RecordStatusOperationResult,
        Operation_Result_Demand_Response,
        DGConfigurationEvents,
        ComponentConfiguration,
        ElectricalSchematic,
        GDSV5_IS_REMOTE_OBJECT_2018,
        FENROBEX_USER_TIME_ZONE,
        GDSV5_USER_TIME_ZONE,
        PQZ_DATA_RECORD_ISXFER_FILE_DATA,
        FENROBEX_TIMEZONE_OFFSET_TICKS,
        PQZ_DATA_RECORD_CPQ_GDS_ALL_INSTANT_CONFIG_REC,
        PQZ_DATA_RECORD_CPQ_GDS_ALL_INSTANT_CONFIG_REC_START_TIME,
        PQZ_DATA_RECORD_UTC_OFFSET_MODELING_FILES,
        PQZ_DATA_RECORD_RELAY_CONFIGURATION_MODELING_FILES,
        NominalVoltageInKV,
        COMP_ICON_KEY,
        COMP_SUPPORTED_MEASURES_DATA_LEVEL,
        GET_COMP_SUPPORTED_PARAM_AND_VALUES_START_TIME,
        GET_COMP_SUPPORTED_PARAM_AND_VALUES_END_TIME,
        GET_COMP_SUPPORTED_PARAM_AND_VALUES_MEAUSURES_DATA_LEVELS,
        COMP_FIRST_RECORD_TIME,
        COMP_LAST_RECORD_TIME,
        COMP_FIRST_BINARY_RECORD_TIME,
        COMP_LAST_BINARY_RECORD_TIME,
        FTPProtocol,
        FTPDevicePrivateIP,
        FTPDevicePublicIP,
        FTPPassowrd,
        FTPHost,
        FTPDataSourceDirectory,
        FileFetchTableTypeForRecords,
        DeviceListConfiguration,
        [Type("INT8")]
        RecordsProfiler_RecordStartTime,
        [Type("STRING")]
        RecordsProfiler_SystemIndex,
        [Type("STRING")]
        Task_ResolutionsParametersXMLEvent,
        [Type("STRING")]
        Task_WaveFormParametersXMLEvent,
        FTPConfigurationData,
        [Type("STRING")]
        FTPAddress,
        [Type("STRING")]
        XMLRecordTimeSecifier,
        [Type("STRING")]
        RecordTitle,
        [Type("STRING")]
        EventsDetailsContainer,
        [Type("STRING")]
        EventsListFromMachine,
        [Type("INT8")]
        EventsMarginEnd,
        [Type("INT8")]
        EventsMarginStart,
        [Type("UINT1")]
        ResolutionOfWaveforms,
        TOUConfigurationId,
        DefaultActiveEnergyIn_ImportLimit,
        DefaultActiveEnergyIn_ExportLimit,
        DefaultActiveEnergyOut_ImportLimit,
        DefaultActiveEnergyOut_ExportLimit,
        DefaultReactiveEnergyIn_ImportLimit,
        DefaultReactiveEnergyIn_ExportLimit,
        DefaultReactiveEnergyOut_ImportLimit,
        DefaultReactiveEnergyOut_ExportLimit,
        DefaultApparentPowerImportLimit,
        DefaultApparentPowerExportLimit,
        RangeTimeToEnergyParameterSupported,
        EndTimeEnergyParameterSupported,
        SupportedParametersByFeeder,
        Advanced_EnergyInterval,
        [Type("BOOL")]
        IgnorePQDIFFooter,
        EvtFullDescription,
        FaultDistance,
        Notification,
        TASK_REPORT_BODY_SETTINGS,
        TASK_EXPORTED_DISTURBANCES_START_EVENT,
        TASK_CREATE_COMPLIANCE_SUMMARY_PER_COMPONENT,
        TASK_SELECTED_COMPONENTS,
        TASK_EXPORT_DATA_OUTPUT_TYPE,
        TASK_EXPORT_DATA_XML_SELECTED_EVENTS,
        TASK_SELECTED_COMPONENTS_ELECTRICAL_MAPPING,
        TASK_SELECTED_EVENTS_PRE_MARGIN,
        TASK_SELECTED_EVENTS_POST_MARGIN,
        TASK_SELECTED_EVENTS_EVENT_CLASSES,
        COMPLIANCE_TYPE_CODE,
        AVAILABLE_COMPLIANCES_AND_CHAPTERS,
        PQNETzTaskConfigurationComplianceCode,
        ReportGenericComplianceCode,
        IsCombineOutputFile,
        IsScaleUnits,
        PQZDocConfiguration,
        PQZREOPT_INCLUDEHISTORICAL,
        PQZREOPT_INCLUDEBINARIES,
        PQZREOPT_INCLUDEHISTORICALHARMONICS,
        FENROBEXManagementService,
        DurationToCheckOfDataInSeconds,
        ThresholdOfBinaryInDB,
        DurationToCheckBinaryWritingTimeInSeconds,
        WaitForDataInHours,
        ExportComponentElectricalInfoConfigurations,
        ExportDataTaskConfigs,
        CSV_SEPARATOR_CHAR,
        ALL_CONFIGURATIONS_VALUE_CONTAINER,
        IsPassive,
        ServerPath,
        FTPPath,
        ConfigurationParameters,
        DisplayTags,
        ConfigurationFile,
        UpgradeFile,
        UpdateConfigIP,
        Color,
        ExportEventsConfiguration,
        EventsAndCustomEvents,
        EventSourceGuid,
        [Type("UINT1")]
        ExportDataTypes,
        FaultLocationDetected,
        TrendingPointName,
        FaultLocationDistance,
        ElectricalSystemsMap,
        ClientDateTimeFormatMode,
        ClientCustomCulture,
        ClientDateFormatManual,
        ClientTimeFormatManual,
        ClientDateSeperatorManual,
        ClientTimeSeperatorManual,
        TaskConfigurationAndValueContainer,
        ExportDataTypeOfRecords,
        ExportDataWaitForDataInHours,
        GenerationLanguage,
        ReportParametersAndValues,
        EventTriggerType,
        PreEventMarginMicroSeconds,
        PostEventMarginMicroSeconds,
        SelectedEvents,
        ExportDataOutputType,
        EventsRecordsParams,
        WaitTimeInHours,
        StudiedComponentsElectricalMapping,
        CONF_TaskConfXML,
        CONF_POWER_FACTOR_DISPLAY_MODE,
        CONF_START_EVENT_TRIGGER_TYPE,
        MeasuredSystemMapping,
        SupportedParameters,
        ExpectedParameters,
        ParamsContainer,
        SelectedComponentsMapping,
        EventsSampleRate,
        [Type("STRING")]
        EventsParamsList,
        PeriodicSampleRate,
        PeriodicParamsList,
        EventsToRecordsCodes,
        SelectedEventsToRecord,
        ExportToPQXMarginEvents,
        ExportToPQXPostMarginEvents,
        DataAcquisitionEnabledDisabled,
        HistoricalCalculationEnabledDisabled,
        FileProcessingEnabledDisabled,
        EventTypeIDPack,
        UserPropertyName,
        UserPropertySource,
        UserPropertyURLAddres,
        UserPropertyURLLoggedFrom,
        STATUS_KEY,
        ERROR_MESSAGE,
        DRIVER_DELETING_DATA,
        DATA_ACQUSITION_SERVICE_NAME,
        DATA_DOWNLAOD_SPEED,
        DB_SIZE_IN_MBYTES,
        FILE_PRECENTAGE,
        HD_PROCESS_RUNNING,
        HISTORICAL_DATA_CALC_PROGRESS,
        HISTORICAL_DATA_PROCESS_RUNNING,
        IS_FILE_SYSTEM_ON,
        IS_FILE_FETCHER_ON,
        DRIVER_DATA_FETCHING_STATUS,
        CURRENTLY_PROCCESSING_FILE,
        NUM_FILES_TO_BE_PROCESSED,
        BINARY_START_TIME,
        BINARY_END_TIME,
        CALCULATION_STATE,
        DATABASE_LIMIT_SIZE,
        DATABASE_DURATION_LIMIT_SIZE,
        EVT_RAW_EVENT_HEADER_TYPE_ID,
        EVT_EVENT_TYPE,
        EVT_ID,
        EVT_COMB_EVENTS_USE_CHANNELS_FLAG,
        EVT_TYPE_USER_TAG,
        EVT_FIX_TOT_LENGTH,
        EVT_FIX_MAX_TOT_LENGTH,
        EVT_FIX_MAX_CANCEL_VALUE,
        EVT_FIX_TH_MAX_ABS_VALUE,
        EVT_FIX_V_VALUE_TH_VALUE,
        EVT_THRESHOLD_FLD,
        EVT_GENERIC_REFERENCE_TYPE,
        EVT_GENERIC_LOGIC_OPERATOR,
        EVT_FIX_V_VALUE_DEVIATION,
        EVT_IS_PERCENTAGE_V_DEVIATION,
        EVT_GENERIC_USE_V_SAMPLING,
        EVT_GENERIC_NUM_OF_SAMPLES,
        EVT_FIX_MIN_CYCLES_OSCILLATION,
        EVT_HYSTERESIS_FLD,
        EVT_FIX_MIN_LENGTH,
        EVT_FIX_T_ACT_LENGTH,
        EVT_FIX_CANCEL_RECOVERY_LENGTH,
        EVT_LOGIC,
        EVT_GENERIC_CANCEL_VALUE,
        EVT_FIX_TH_MAX_RELATIVE_VALUE,
        EVT_FIX_CANCEL_DEVIATION,
        DUPLICATE_FLAG,
        OpGetInstantCurrentChunkOffset,
        OpGetInstantCurrentChunkLength,
        Addon_FileHashString,
        OpGetReadData,
        UninstallAddonList,
        IsRequestFromFENROBEXRemote,
        BINARY_MONITOR_IS_RUNNING,
        HISTORICAL_IS_RUNNING,
        FILE_FETCHER_DOWNLOADING_RATE,
        DB_SIZE,
        DB_DURATION,
        FILE_FETCHER_DOWNLOAD_STATE,
        HISTORICAL_CALCULATION_STATUS,
        BINARY_MONITOR_CURRENTLY_PROCESS_FILE_NAME,
        BINARY_MONITOR_FILES_QUEUE_COUNT,
        HISTORICAL_CALCULATION_ESTIMATED_TIME,
        BINARY_MONITOR_CALCULATION_START_TIME,
        BINARY_MONITOR_CALCULATION_END_TIME,
        HISTORICAL_CALCULATION_START_TIME,
        HISTORICAL_CALCULATION_END_TIME,
        EVENT_NAME,
        EVENT_CONFIG_MATCH_GROUPS,
        Activate_SIGNAL_TP_N,
        Predetect_SIGNAL_TP_N,
        SETUP_EVENT_STANDART_PERCENT_REFERENCE_VALUE,
        Predetect_RV_Threshold_A_Percent,
        Predetect_RV_Threshold_B_Percent,
        Activate_RV_Threshlod_A,
        Activate_RV_Threshlod_A_Percent,
        Activate_RV_Threlod_B_Percent,
        Deactivate_and_Cancel_SIGNAL_TP_N,
        Deactivate_RVThreshold_A_Percent,
        Deactivate_RVThreshold_A,
        Deactivate_RVThreshold_B_Percent,
        Cancel_SIGNAL_TP_N,
        Cancel_RVThreshold_A,
        Cancel_RVThreshold_A_Percent,
        Cancel_RVThreshold_B_Percent,
        Create_Event_PHASE_MEASUREMENT,
        EVENTCLASS_SHORT_NAME,
        EVENTCLASS_USER_TAG,
        EVENTCLASS_MASTER_CLASS,
        DISCARD_TRANSIENTS,
        RMS_THRESHOLD_G,
        RMS_THRESHOLD_S,
        RMS_THRESHOLD_FN,
        IEC_DEVICE_ENABLED,
        IEC_FUNC_D64_ENABLED,
        IEC_AMPL_THRESHOLD,
        IEC_FRQY_TOLERANCE,
        IEC_AMPL_TOLERANCE,
        EVENT_RECORDING_COUNT_LIMIT,
        EVENT_NUMBER_OF_DIPS,
        EVENT_MIN_CIRCUIT,
        EVENT_MAX_CIRCUIT,
        CHANNELS_MASTER_CHANNEL,
        EVENT_RECORD_POST_EVENT_DATA,
        WINDOW_TIME_N,
        AMPLITUDE_START_THRESHOLD_N,
        AMPLITUDE_END_THRESHOLD_N,
        HYSTERESIS,
        ABOVE_PERCENTAGE,
        BELOW_PERCENTAGE,
        PERSIST_THRESHOLD_PERCENTAGE,
        TaskTag,
        EventName,
        Threshold,
        UDefinition,
        D_a_Value,
        ThresholdReferenceChoiceFlag,
        Threshold_X_Code,
        DeactivateReference,
        DeactivateReferenceValue,
        DeactivateReferenceValue_2,
        DeactivateVThreshold,
        EventClassID,
        ThresholdApplyRef,
        XCode_Event_Activate_V,
        UserAlarmLevel,
        AggregationInterval,
        Event_ReportPreDetectCriteriaFlag,
        Event_OperationalDetectionPhase,
        Event_PreDetectID,
        Report_PreDetected_CriteriaFlag,
        SubEngTypeBitmap_ID,
        StartThresholdMethodFlag,
        StartMaximumFlag,
        DuplicationFlag,
        MinDuplicateInterval_T,
        MaxDuplicateInterval_T,
        DuplicateAction,
        PredetectionReferenceMetricXCode,
        OperationalDetectionPhaseFlag,
        DynamicPredetectionType,
        PredetectionVThreshold,
        PredetectionDThreshold,
        PredetectionDLogic,
        isActiveUDeviationVisibleFlag,
        ActivateDBValue,
        ActivateDLogicA,
        ActivateDLogicB,
        ActivateDLogic,
        ActivateDTime_N,
        XCode_Event_Deactivate_V,
        DAValue,
        isDeactivateUDeviationVisibleFlag,
        DeactivateDBValue,
        DeactivateDLogicB,
        DeactivateDLogic,
        DeactivateDTime_N,
        XCode_Event_Cancel_Swell,
        Cancel_Swell_Reference,
        Cancel_Swell_Sub_Eng,
        Cancel_Swell_Value,
        Cancel_Swell_Interval_T,
        Cancel_Swell_OperationalDetectionPhasesFlag,
        DeactivateDBValue_2,
        DeactivateDLogicA,
        DeactivateDLogicC,
        DeactivateDTime_N_2,
        EMAIL_TEST_TO,
        LIMIT_P99_V1,
        LIMIT_P99_DAILY_V1,
        LIMIT_P99_WEEKLY_V1,
        LIMIT_P99_MONTHLY_V1,
        LIMIT_P99_YEARLY_V1,
        LIMIT_E_V1,
        LIMIT_E_DAILY_V1,
        LIMIT_E_WEEKLY_V1,
        LIMIT_E_MONTHLY_V1,
        LIMIT_E_YEARLY_V1,
        GD_REMOTE_SERVER_AND_COMPONENT_SELECTION,
        IsComponentSynchronized,
        ANSI_INPUTS_FETCH_TYPE,
        ALARM_INPUTS_FETCH_TYPE,
        DISPLAY_TRANSMISSION_PARAMETERS,
        REMOTE_CONNECTION_WHITELIST_CERTIFICATES,
        REMOTE_CONNECTION_SSL,
        REMOTE_CONNECTION_PORT,
        REMOTE_CONNECTION_SSL_PORT,
        RECENTLY_SELECTED_CERTIFICATE,
        AVAILABLE_CERTIFICATES,
        SMS_R_PhoneNumber,
        LINE_DIAGROM_EXTENSION,
        FILE_LENGTH,
        ELECTRICAL_DIAGRAM_NAME,
        ELECTRICAL_DIAGRAM_EXTENSION,
        Common_UserValidation_UserName,
        Common_UserValidation_Password,
        Common_UserValidation_OldPassword,
        DBSize,
        DataAvailability,
        DataAcquisitionEnableDataAvailability,
        FileFetcherProgress,
        AvailableDBServers,
        ServerAsDictValues,
        SetEvent,
        EventsList,
        StartTimeCalcParameters,
        EndTimeCalcParameters,
        IsDistanceFaultAnalysisEvent,
        SystemUnitsViewGroupConfigurations,
        Reserved,
        SystemUnitsModelGroup,
        SystemUnitsMAC,
        SystemUnitsWicID,
        SystemUnitsPort,
        SystemUnitsIp4Address,
        SystemUnitsPGCPort,
        SystemUnitsContactsEnabled,
        SystemUnitsIp6Address,
        SystemUnitsFileProcessMode,
        SystemUnitsFileProcessPriority,
        SystemUnitsFPMaxExistingPeriod,
        SystemUnitsHistoricalDataCalculationEnabled,
        SystemUnitsHistoryDepth,
        SystemUnitsModel,
        SystemUnitsDABReport,
        IsCommunicationsEnabled,
        SysName,
        DownloadEnabled,
        IsProcessingEnabled,
        HistoricalAllowed,
        DataRetrivalStatusID,
        DataDeletionRequested,
        SERIAL_STRUCT_CUTOM_NAME,
        FileProcessEnableDataAvailability,
        DataManagementIsDeleting,
        FileProcessProgress,
        HistoricalEnableDataAvailability,
        HistoricalSetCopyDataToHist,
        ConfigurationFiles,
        SupportPowerAnalysisAPIConnection,
        OscWindowDuration,
        AddMinDurationAndMaxDurationToCommonAggEvent,
        OscCancelConditionMinDuration,
        EventCalculationMethod,
        EventAlgorithmID,
        OscHysteresis,
        SeekDuration,
        OscCancelConditionHysteresis,
        Elements_In_Service_SP_Enum,
        NumberOfTransformers,
        NumberOfUtilityCustomers,
        DemandResponseParam,
        EffectiveCarrierCapabilityPA,
        EffectiveCarrierCapabilityPB,
        EffectiveCarrierCapabilityPC,
        IncrementalAndSummer,
        IncrementalAndWinter,
        IncrementalCarrierCapabilityPA,
        IncrementalCarrierCapabilityPB,
        IncrementalCarrierCapabilityPC,
        IncrementalOnlyIncremental,
        LTCDropKilowatts,
        SwitchedCapSummerKvarrated,
        SwitchedCapSummerPF,
        SwitchedCapSummerPFCorrectingDrop,
        SwitchedCapWinterKvarrated,
        SwitchedCapWinterPF,
        SwitchedCapWinterPFCorrectingDrop,
        Vmag_Nominal_SP_kV,
        Vmag_Nominal_SP_L_N_P1
    }
}
