using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Common
{
    /// <summary>
    /// Underlying type is uint, so every value must fit 0 to 4294967295; casting a negative int
    /// into this enum wraps rather than failing. Values are not contiguous: ranges 0x00-0x32,
    /// 100-156, 0xA5-0xB9, 0xfd-0xfe, 0x100-0x114, 0x165-0x1cf, 0x1F5-0x1FA, 0x258-0x278,
    /// 0x282-0x290, 0x2b0-0x2b1, 0x320-0x321 and 4000000-4000007 group related codes, so a new code
    /// should go into the range of its group and must not reuse a number already taken.
    /// </summary>
    public enum PQZStatus :  uint
    {
        //	Status:
        //		PQ Data status.
        [LocalizedDescription("Common_PQZStatus_OK", "OK")] OK = 0x00,									//	No error.
        /// <summary>
        /// From here to ERROR_DB_CORRUPT the codes run without gaps from 0x01 to 0x15; every
        /// message key in this group starts with "Common_PQZStatus_".
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_UNKNOWN_RECORD_TYPE", "Unknown record type")] UNKNOWN_RECORD_TYPE = 0x01,						//	The PQFile component encounters a record with unknown type. It may happen when a record is corrupted or when an older version of PQLab is opening a newer version of PQV file.
        [LocalizedDescription("Common_PQZStatus_UKNOWN_OBJECT_ID", "Component not found")] UKNOWN_OBJECT_ID = 0x02,						//  The PQFile or PQChannel component doesn't contain a requested object id.
        [LocalizedDescription("Common_PQZStatus_UKNOWN_PRM", "This parameter is not supported")] UKNOWN_PRM = 0x03,		//	The PQFile, PQChannel, PQEvent or PQParameter component encounters a request with unknown parameter type. It may happen when an older version of PQLab is opening a newer version of PQV file.
        [LocalizedDescription("Common_PQZStatus_INVALID_SET_VALUE", "Invalid set value")] INVALID_SET_VALUE = 0x04,					//	The PQChannel, PQEvent or PQParameter component is being set with invalid values.
        [LocalizedDescription("Common_PQZStatus_INVALID_SET_CONFLICT", "Invalid set conflict")] INVALID_SET_CONFLICT = 0x05,				//	The PQChannel, PQEvent or PQParameter component is being set with values conflicting with already existing values.
        [LocalizedDescription("Common_PQZStatus_BASE_TIME_CONFLICT", "Base time conflict")] BASE_TIME_CONFLICT = 0x06,						//	A base time is being set while the PQFile component is already based on a different base time.
        [LocalizedDescription("Common_PQZStatus_PRM_ID_TYPE_NOT_SUPPORTED", "Parameter ID not supported")] PRM_ID_TYPE_NOT_SUPPORTED = 0x07,			//	The requested parameter type is not supported by the PQParameter component. For example, the Id of a parameter is being requested, but the parameter is a general one, and not a standard one.
        [LocalizedDescription("Common_PQZStatus_PERIOD_LIMITED", "Period is limited")] PERIOD_LIMITED = 0x08,							//	Value for specific time is being accessed although the PQParameter component is configured to have a limited period.
        [LocalizedDescription("Common_PQZStatus_DB_OUT_OF_RANGE", "DB out of range")] DB_OUT_OF_RANGE = 0x09,							//	The PQChannel or PQEvent component encounters a request for time which is out of the PQFile component range.
        [LocalizedDescription("Common_PQZStatus_TIME_ERROR", "Time error")] TIME_ERROR = 0x0a,										//	The PQChannel, PQEvent or PQParameter component is being accessed at specific time and cannot find a matching database item.
        [LocalizedDescription("Common_PQZStatus_UKNOWN_EVENT_REQUEST_TYPE", "Unknown request type")] UKNOWN_EVENT_REQUEST_TYPE = 0x0b,				//	The PQFile or PQChannel encounters a new type of event request that it cannot handle.
        [LocalizedDescription("Common_PQZStatus_REQUESTED_OPERATION_FAILED", "Requested operation failed")] REQUESTED_OPERATION_FAILED = 0x0c,			//	The server failed to handle the request type.
        [LocalizedDescription("Common_PQZStatus_UKNOWN_REQUESTED_OPERATION", "Unknown requested operation")] UKNOWN_REQUESTED_OPERATION = 0x0d,				//	The server's pqProtocol doesn't support the requested operation.
        [LocalizedDescription("Common_PQZStatus_UKNOWN_OBJECTS_TYPE", "Unknown object type")] UKNOWN_OBJECTS_TYPE = 0x0e,						//	The server's pqProtocol encounters a request for unknown object type.
        [LocalizedDescription("Common_PQZStatus_UNKNOWN_OBJECTS_FILTER_TYPE", "Unknown object filter type")] UNKNOWN_OBJECTS_FILTER_TYPE = 0x0f,				//  The server's pqProtocol encounters a request for unknown object filter type.
        [LocalizedDescription("Common_PQZStatus_ILLEGAL_PRM_FOR_REQUEST", "Invalid parameter for request")] ILLEGAL_PRM_FOR_REQUEST = 0x10,					//  Request has an Id for a parameter that is illegal for the current request.
        [LocalizedDescription("Common_PQZStatus_VALUE_DOES_NOT_EXIST", "Value doesn't exist")] VALUE_DOES_NOT_EXIST = 0x11,						//  PQ parameter Set/Get - the requested parameter doesn't exist.
        [LocalizedDescription("Common_PQZStatus_READ_ONLY", "Read only")] READ_ONLY = 0x12,													//  PQ parameter Set - failure in change parameter value
        [LocalizedDescription("Common_PQZStatus_DB_ERROR", "DB error")] DB_ERROR = 0x13,													//  Cannot load DB or se value
        [LocalizedDescription("Common_PQZStatus_DB_DOES_NOT_EXIST", "DB doesn't exist")] DB_DOES_NOT_EXIST = 0x14,										// 1format not support from DB
        [LocalizedDescription("Common_PQZ_STATUS_ERROR_DB_CORRUPT", "Unable to read values - Database is corrupted")] ERROR_DB_CORRUPT = 0x15,								// Unable to read values + Error database is corrupted 
            //---------- General ---------------------------------

            [LocalizedDescription("Common_UNIMPLEMENTED_RECORD_TYPE", "The record type is known but not implemented (E.g. Set Instant Data in the device)")] UNIMPLEMENTED_RECORD_TYPE = 0x16,											//	Note: the record type is known but not implemented (E.g. Set Instant Data in the device)- 
            //---------- record header  ---------------------------------

            [LocalizedDescription("Common_INVALID_HEADER", "The record header is invalid")] INVALID_HEADER = 0x17,
        /// <summary>
        /// Record header and footer checks keep the run going from 0x17 to 0x1C; 0x1D is not used,
        /// and the session group starts at 0x1E.
        /// </summary>
        [LocalizedDescription("Common_INVALID_FOOTER", "The record footer is invalid")] INVALID_FOOTER = 0x18,
        [LocalizedDescription("Common_INVALID_CSUM", "The record CSUM is invalid")] INVALID_CSUM = 0x19,
        [LocalizedDescription("Common_INVALID_HEADER_VERSION", "The record header version is invalid")] INVALID_HEADER_VERSION = 0x1A,
        [LocalizedDescription("Common_RECORD_TYPE_NOT_MATCHING", "The record type not matching the expected record type")] RECORD_TYPE_NOT_MATCHING = 0x1B,
        [LocalizedDescription("Common_INSUFFICIENT_BUFFER_SIZE", "Buffer size is insufficient")] INSUFFICIENT_BUFFER_SIZE = 0x1C,

        //---------- user and session ---------------------------------

        [LocalizedDescription("Common_INVALID_USERNAME_OR_PASSWORD", "Invalid user name or password")] INVALID_USERNAME_OR_PASSWORD = 0x1E,

        /// <summary>
        /// 0x1E and 0x1F form the user and session group; the codes go on without gaps up to 0x32.
        /// </summary>
        [LocalizedDescription("Common_NO_AVAILABLE_SESSION", "The user cannot login because there is no available session to open")] NO_AVAILABLE_SESSION = 0x1F,
        //---------- parameters ---------------------------------

        [LocalizedDescription("Common_INVALID_VALUE", "User has set an invalid value ")] INVALID_VALUE = 0x20,
        [LocalizedDescription("Common_PERMISSION_DENIED", "User cannot set the specific parameter due to permissions")] PERMISSION_DENIED = 0x21,
        //---------- TCP/IP protocol  ---------------------------------

        [LocalizedDescription("Common_INVALID_MESSAGE_TYPE", "The message's type is invalid")] INVALID_MESSAGE_TYPE = 0x22,
        [LocalizedDescription("Common_HEADER_NOT_FOUND", "Record header, wasn't found")] HEADER_NOT_FOUND = 0x23,
        /// <summary>
        /// From here to INCONSISTENT_DATA_LENGTH the members carry no LocalizedDescription, so no
        /// translatable message is available for them.
        /// </summary>
        RECORD_HAS_NO_DLI = 0x24,
        RECORD_HAS_NO_OBJECT_ID = 0x25,
        RECORD_HAS_NO_CSUM = 0x26,
        PRM_VALUE_TOO_LONG = 0x27,
        NO_HEADER = 0x28,
        NO_FOOTER = 0x29,
        INCONSISTENT_DATA_LENGTH = 0x2A,
        [LocalizedDescription("Common_PARAMETER_LENGTH_WRONG", "The length of the parameter in the record, doesn't match the length in the parameters table")] PARAMETER_LENGTH_WRONG = 0x2B,
        [LocalizedDescription("Common_PARAMETER_CANT_SET", "the parameters manager cant set the parameter")] PARAMETER_CANT_SET = 0x2C,
        /// <summary>
        /// No LocalizedDescription on this member, so it has no user message key.
        /// </summary>
        PQZ_READER_STATUS_ID_SESSION_INVALID = 0x2D,//  tcp transmit error - 


        /// <summary>
        /// The codes go on from 0x2E through 0x32 before the jump to 100 for cluster statuses.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_COMPONENT_UPGRADE_NEEDED", "The upgrade is needed ")] COMPONENT_UPGRADE_NEEDED = 0x2E,         //	after set command for component
        [LocalizedDescription("Common_PQZStatus_FAIL_TO_PARSE_REQUEST", "Fail to parse the request")] FAIL_TO_PARSE_REQUEST = 0x2F,             //parsing error

        [LocalizedDescription("Common_PQZStatus_INVALID_DOMAIN_USERNAME_OR_PASSWORD", "Invalid domain user-name or password")] INVALID_DOMAIN_USERNAME_OR_PASSWORD = 0x30,
        [LocalizedDescription("Common_PQZStatus_DEVICE_IS_NOT_SUPPORTED", "This device is not supported! please contact support for more information")] DEVICE_IN_BLACK_LIST = 0x31,   //component not supported, unable to read its data
        [LocalizedDescription("Common_PQZStatus_DEVICE_IP_NOT_DEFINED", "This device has no IP!")]DEVICE_IP_NOT_DEFINED = 0x32,   //this is the case when there is a difference between mac detection and parsing logic


        //cluster
        [LocalizedDescription("Common_PQZStatus_ADD_REMOTE_SERVER_FAIL_DUE_TO_CIRCULAR_CONNECTION", "Adding server failed due to circular connection")] ADD_REMOTE_SERVER_FAIL_DUE_TO_CIRCULAR_CONNECTION = 100,
        /// <summary>
        /// The cluster and server codes are numbered in decimal (100 to 140), unlike the
        /// hexadecimal numbers used elsewhere.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_REQUEST_SUPPORT_ONLY_ON_DIRECT_SERVER", "The request supported only for direct service")] REQUEST_SUPPORT_ONLY_ON_DIRECT_SERVER = 101,
        [LocalizedDescription("Common_PQZStatus_FAILED_ADD_REMOTE_SERVER_DOES_NOT_EXIST", "The remote server doesn't exist")] FAILED_ADD_REMOTE_SERVER_DOES_NOT_EXIST = 102,
        [LocalizedDescription("Common_PQZStatus_FAILED_ADD_SERVER_ALREADY_EXISTS", "The server  already exists")] FAILED_ADD_SERVER_ALREADY_EXISTS = 103,
        [LocalizedDescription("Common_PQZStatus_FAIL_DELETE_SERVER_CONTAINS_COMPONENTS", "Failed to delete the server .The server contains components.")] FAIL_DELETE_SERVER_CONTAINS_COMPONENTS = 104,
        [LocalizedDescription("Common_PQZStatus_REMOTE_SERVER_NOT_CONNECTED", "The remote server is not connected")] REMOTE_SERVER_NOT_CONNECTED = 105,
        [LocalizedDescription("Common_PQZStatus_PQZStatus_SERVER_LOGIN_REQUIRED", "Login required")] SERVER_LOGIN_REQUIRED = 106,
        [LocalizedDescription("Common_PQZStatus_LICENSE_NOT_SUPPORT_REQUEST", "License limitation")] LICENSE_NOT_SUPPORT_REQUEST = 107,
        /// <summary>
        /// The default English text here is the same as for LICENSE_NOT_SUPPORT_REQUEST, so users
        /// see the same message for both codes unless the translation differs.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_REMOTE_SERVER_MASTER_ADMIN_PASSWORD_NOT_VALID", "License limitation")] REMOTE_SERVER_MASTER_ADMIN_PASSWORD_NOT_VALID = 108,

        [LocalizedDescription("Common_PQZStatus_MISSING_OR_WRONG_CONFIGURATIONS", "The configuration is missing or invalid")] MISSING_OR_WRONG_CONFIGURATIONS = 109,

        [LocalizedDescription("Common_PQZStatus_USER_NAME_OR_PASSWORD_NOT_VALID", "User name or password is incorrect")] USER_NAME_OR_PASSWORD_NOT_VALID = 110,
        [LocalizedDescription("Common_PQZStatus_FAILED_TO_OPEN_SESSION", "Failed to open session")] FAILED_TO_OPEN_SESSION = 111,
        [LocalizedDescription("Common_PQZStatus_FAILED_TO_CLOSE_SESSION", "Failed to close session")] FAILED_TO_CLOSE_SESSION = 112,

        [LocalizedDescription("Common_PQZStatus_FAILED_TO_GET_TASK_CONFIGURATIONS", "Failed to get task configuration ")] FAILED_TO_GET_TASK_CONFIGURATIONS = 113,
        [LocalizedDescription("Common_PQZStatus_TASK_NOT_EXISTS", "The task doesn't exist")] TASK_NOT_EXISTS = 114,
        [LocalizedDescription("Common_PQZStatus_FAILED_TO_UPDATE_NOT_VALID_CONFIGURAION", "The configuration is not valid")] FAILED_TO_UPDATE_NOT_VALID_CONFIGURAION = 115,
        [LocalizedDescription("Common_PQZStatus_TASK_CONFIGURATION_VALIDATION_FAILED", "The validation failed")] TASK_CONFIGURATION_VALIDATION_FAILED = 116,

        [LocalizedDescription("Common_PQZStatus_FILE_NOT_EXISTS", "File doesn't exist")] FILE_NOT_EXISTS = 117,
        [LocalizedDescription("Common_PQZStatus_FAIL_DELETE_COMPONENT", "Fail to delete component")] FAIL_DELETE_COMPONENT = 118,


        //add-on installation
        [LocalizedDescription("Common_PQZStatus_FAILED_DELETE_ADDON_FROM_DISK", "Fail to delete addon from disk,try to close other instances of the application , running on the same machine")] FAILED_DELETE_ADDON_FROM_DISK = 119,
        [LocalizedDescription("Common_PQZStatus_ADDON_IS_NOT_VALID_FOR_UNINSTALL", "Addon is not valid for uninstall")] ADDON_IS_NOT_VALID_FOR_UNINSTALL = 120,
        [LocalizedDescription("Common_PQZStatus_ADDON_VERSION_IL_LOWER_THAN_INSTALLED_ADD_ON", "The version of addon is lower than installed")] ADDON_VERSION_IL_LOWER_THAN_INSTALLED_ADD_ON = 121,
        [LocalizedDescription("Common_PQZStatus_FAIL_DELETE_SERVER_HAS_COMPONENTS", "Failed to delete the server.The server has components")] FAIL_DELETE_SERVER_HAS_COMPONENTS = 122,
        [LocalizedDescription("Common_PQZStatus_FAILED_TO_UPDATE_CONFIGURAION", "Failed to update the configuration")] FAILED_TO_UPDATE_CONFIGURAION = 123,
        [LocalizedDescription("Common_PQZStatus_FAILED_TO_INSTALL_ADD_ON", "Failed to install add-on")] FAILED_TO_INSTALL_ADD_ON = 124,
        [LocalizedDescription("Common_FAILED_TO_UPGRADE_ADD_ON_FILES_LOCKED", "Failed to upgrade add-on , try to close other instances of the application , running on the same machine")] FAILED_TO_UPGRADE_ADD_ON_FILES_LOCKED = 125,

        [LocalizedDescription("Common_FAILED_TO_INSTALL_ADD_ON_ALREADY_EXIST", "Addon already exists , please first uninstall current version of addon")] FAILED_TO_INSTALL_ADD_ON_ALREADY_EXIST = 126,

        [LocalizedDescription("Common_FAILED_TO_SEND_SMS", "Fail to send SMS")] FAILED_TO_SEND_SMS = 127,
        [LocalizedDescription("Common_FAILED_TO_SEND_MAIL", "Fail to send MAIL")] FAILED_TO_SEND_MAIL = 128,
        [LocalizedDescription("Common_CERTIFICATE_ERROR", "There was a problem with the SSL certificate - please refer to FENROBEX log for more information")] CERTIFICATE_ERROR = 129,
        [LocalizedDescription("Common_DELETE_FILES_IN_DB_FAILURE", "Failed delete files, please make sure data acquisition is disabled and try again")] DELETE_FILES_IN_DB_FAILURE = 130,
        /// <summary>
        /// The member name is spelled PARTLY_SUCCEDED while the key says OPERAION; the key string
        /// must stay as it is for translations to resolve.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_OPERAION_PARTLY_SUCCEDED", "There were errors during execution the operation")] OPERATION_PARTLY_SUCCEDED = 131,

        [LocalizedDescription("Common_TASKS_DIDNT_LOAD", "Loading tasks")] TASKS_DIDNT_LOAD = 132,


        [LocalizedDescription("Common_PQZStatus_ADDON_ALREADY_EXISTS", "This add-on exists - please uninstall before installing new version")] ADDON_ALREADY_EXISTS = 133,

        [LocalizedDescription("Common_PQZStatus_G3_OPERATION_FAIL_REALTIME_IS_ACTIVE", "The operation fail because the real time operation is active - the device is occupied")] G3_OPERATION_FAIL_REALTIME_IS_ACTIVE = 134,

        [LocalizedDescription("Common_FAIL_TO_ADD_COMPONENT", "Fail to add component")] FAIL_TO_ADD_COMPONENT = 135,

        //admin server keys
        [LocalizedDescription("Common_PQZStatus_INVALID_UNIT_CERTIFICATE", "Invalid certificate")] INVALID_UNIT_CERTIFICATE = 136,
        [LocalizedDescription("Common_PQZStatus_INVALID_UNIT_CERTIFICATE_PASSWORD", "Invalid certificate password")] INVALID_UNIT_CERTIFICATE_PASSWORD = 137,
        /// <summary>
        /// This member and DECODING_ERROR use the same message key, so they show the same text to
        /// users.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_UNIT_CERTIFICATE_DECRYPTION_DECODING_ERROR", "Connection problem. Please try again.")] PQZ_STATUS_DECRYPTION_ERROR = 138,
        /// <summary>
        /// This value, 139, is the same number as USER_NOT_SUPPORT_REQUEST_TYPE below, so the two
        /// names are aliases of one value; converting 139 to a name or looking up its description
        /// may return either member, and a switch cannot have a case for both.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_UNIT_CERTIFICATE_DECRYPTION_DECODING_ERROR", "Connection problem. Please try again.")] DECODING_ERROR = 139,

        // Session
        [LocalizedDescription("Common_PQZStatus_USER_NOT_SUPPORT_REQUEST_TYPE", "User has no permission for this request")] USER_NOT_SUPPORT_REQUEST_TYPE = 139,
        [LocalizedDescription("Common_PQZStatus_SESSION_USE_ALREADY_OPEN_BY_THIS_USER", "Session is already open with this credentials")] SESSION_USE_ALREADY_OPEN_BY_THIS_USER = 140,


        /************************************** client\server ******************************/

        [LocalizedDescription("Common_PQZStatus_TIME_OUT", "Time out")]TIME_OUT = 150,
        [LocalizedDescription("Common_PQZStatus_FAILED_TO_CONNECT", "Failed to connect")] FAILED_TO_CONNECT = 151,
        [LocalizedDescription("Common_PQZStatus_INVALID_URL", "Invalid URL")] INVALID_URL = 152,
        [LocalizedDescription("Common_PQZStatus_PATH_NOT_EXISTS", "Path not exists")] PATH_NOT_EXISTS = 153,
        [LocalizedDescription("Common_PQZStatus_LIMIT_HAS_REACHED", "Exceeded max number of connections")]LIMIT_HAS_REACHED = 154,
        [LocalizedDescription("Common_PQZStatus_FOLDER_PATH_INVALID", "Invalid folder path")]FOLDER_PATH_INVALID = 155,
        /// <summary>
        /// No LocalizedDescription on this member, so it has no user message key.
        /// </summary>
        WRONG_PROTOCOL = 156,
        [LocalizedDescription("Common_PQZStatus_SSHFingerPrintNotVerified", "SSH host key fingerprint not verified")] SSHFingerPrintNotVerified = 157,
        [LocalizedDescription("Common_PQZStatus_FTPListingFail", "Failed to list the FTP folders")] FTPListingFail = 158,



        /*************************  License **************************/
        //LICENSE statuses
        [LocalizedDescription("Common_PQZStatus_FAILED_TO_GET_LICENSE_SECRET_CODE", "Failed to get license code")] FAILED_TO_GET_LICENSE_SECRET_CODE = 0xA5,
        /// <summary>
        /// License statuses run from 0xA5 (165) to 0xB9 (185), above the client and server codes
        /// that end at 156.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_FAILED_TO_CONNECT_TO_LICENSE_SERVER", "Failed to connect to the license server")] FAILED_TO_CONNECT_TO_LICENSE_SERVER = 0xA6,

        //	License validation
        [LocalizedDescription("Common_PQZStatus_LICENSE_INVALID", "The license is invalid")] LICENSE_INVALID = 0xA7,
        [LocalizedDescription("Common_PQZStatus_LICENSE_NOT_INSTALLED", "A license is not installed")] LICENSE_NOT_INSTALLED = 0xA8,
        [LocalizedDescription("Common_PQZStatus_LICENSE_EXPIRED", "The license is expired")] LICENSE_EXPIRED = 0xA9,
        [LocalizedDescription("Common_PQZStatus_INVALID_SECRET_CODE", "Invalid license code")] INVALID_SECRET_CODE = 0xAA,
        [LocalizedDescription("Common_PQZStatus_LICENSE_ACHIEVED_MAX_NUMBER_OF_ACTIVATIONS", "The license have achieved a maximum number of activations")] LICENSE_ACHIEVED_MAX_NUMBER_OF_ACTIVATIONS = 0xAB,
        [LocalizedDescription("Common_PQZStatus_LICENSE_ACHIEVED_MAX_NUMBER_OF_COMPONENTS", "Download/fetching data was disabled due to license limitations.")] LICENSE_ACHIEVED_MAX_NUMBER_OF_COMPONENTS = 0xAC,
        [LocalizedDescription("Common_PQZStatus_LICENSE_EXPRESS_EDITTION_NO_LICENSE_TO_ADD_COMPONENTS", "Express edition can not add components")] LICENSE_EXPRESS_EDITTION_NO_LICENSE_TO_ADD_COMPONENTS = 0xAD,
        [LocalizedDescription("Common_PQZStatus_LICENSE_MAXIMUM_NUMBER_OF_CONCURRENT_USERS_ACHIEVED", "The maximum number of currently connected users is achieved")] LICENSE_MAXIMUM_NUMBER_OF_CONCURRENT_USERS_ACHIEVED = 0xAE,
        [LocalizedDescription("Common_PQZStatus_LICENSE_THE_CUSTOMER_ALREADY_ACTIVATE_BEFORE", "The license is already activated on this machine")] LICENSE_THE_CUSTOMER_ALREADY_ACTIVATE_BEFORE = 0xAF,
        [LocalizedDescription("Common_PQZStatus_LICENSE_MUST_BE_ADMINISTRATOR_USER_TO_ACTIVATE_LICENSE", "User must be administrator on the machine in order to activate license")] LICENSE_MUST_BE_ADMINISTRATOR_USER_TO_ACTIVATE_LICENSE = 0xB0,
        [LocalizedDescription("Common_PQZStatus_LICENSE_INVALID_LICENSE_FILE", "Invalid license file")] LICENSE_INVALID_LICENSE_FILE = 0xB1,
        [LocalizedDescription("Common_PQZStatus_LICENSE_UPGRADE_NEEDED", "This version needs license upgrade")] LICENSE_UPGRADE_NEEDED = 0xB2,
        [LocalizedDescription("Common_PQZStatus_LICENSE_PRODUCT_TYPE_NOT_MATCH", "License key is invalid")] LICENSE_PRODUCT_TYPE_NOT_MATCH = 0xB3,
        [LocalizedDescription("Common_PQZStatus_LICENSE_UNIT_TYPE_NOT_SUPPORTED", "Unit type not supported")] LICENSE_UNIT_TYPE_NOT_SUPPORTED = 0xB4,
        [LocalizedDescription("Common_PQZStatus_LICENSE_ACHIEVED_MAX_NUMBER_OF_DEACTIVATIONS", "The license have achieved a maximum number of deactivations")] LICENSE_ACHIEVED_MAX_NUMBER_OF_DEACTIVATIONS = 0xB5,

        /// <summary>
        /// LICENSE_DEACTIVATED and LICENSE_ACTIVATION_DELETED carry no LocalizedDescription, unlike
        /// the other license statuses around them.
        /// </summary>
        LICENSE_DEACTIVATED = 0xB6,
        LICENSE_ACTIVATION_DELETED = 0xB7,
        [LocalizedDescription("Common_PQZStatus_LICENSE_INVALIED_EMAIL_ADDRESS", "Invalid Email address")] LICENSE_INVALIED_EMAIL_ADDRESS = 0xB8,
        [LocalizedDescription("Common_PQZStatus_LICENSE_NO_MAINTANENCE", "No maintenance for this version")] LICENSE_NO_MAINTANENCE = 0xB9,

        /// <summary>
        /// 0xfd (253) and GENERAL_ERROR at 0xfe (254) are the last codes below 0x100, where the
        /// file and import statuses begin.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_OPERAION_CANCELED", "Operation is canceled")]OPERAION_CANCELED = 0xfd,

        //--------------------------- NEW STATUS SR General error mechanism --------------------------------



        [LocalizedDescription("Common_PQZStatus_GENERAL_ERROR", "General error")]
        GENERAL_ERROR = 0xfe,




        /// <summary>
        /// The file and import group starts at 0x100 (256) and runs to 0x114 (276); it jumps to
        /// 0x165 for user and permission codes.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_FILE_FORMATE_NOT_SUPPORTED", "File format is not supported")] FILE_FORMATE_NOT_SUPPORTED = 0x100,
        [LocalizedDescription("Common_PQZStatus_MIXED_FILE_FORMATS", "The files you try to open have different formats. Please drag and drop files of the same format only.")] MIXED_FILE_FORMATS = 0x101,

        [LocalizedDescription("Common_PQZStatus_FOLDER_IS_EMPTY", "The folder is empty")] FOLDER_IS_EMPTY = 0x102,
        [LocalizedDescription("Common_PQZStatus_COMTRADE_FILES_NOT_CONSISTENT", "Comtrade files are not consistent")] COMTRADE_FILES_NOT_CONSISTENT = 0x103,

        [LocalizedDescription("Common_PQZStatus_WAITING_FOR_RESPONSE", "Waiting for response")] WAITING_FOR_RESPONSE = 0x104,

        [LocalizedDescription("Common_PQZStatus_COMPONENT_DOES_NOT_EXISTS", "The component doesn't exist")] COMPONENT_DOES_NOT_EXISTS = 0x105,
        [LocalizedDescription("Common_PQZStatus_COMPONENT_ALREADY_EXISTS", "The component already exist")] COMPONENT_ALREADY_EXISTS = 0x106,

        [LocalizedDescription("Common_PQZStatus_NO_COMPLIANCE_DEFINED_FOR_COMPONENT", "There is no compliance defined for the component")] NO_COMPLIANCE_DEFINED_FOR_COMPONENT = 0x107,
        [LocalizedDescription("Common_PQZStatus_SERVER_INITIALIZING", "Server is been initializing")] SERVER_INITIALIZING = 0x108,
        [LocalizedDescription("Common_PQZStatus_PQ_EVENT_TEMPLATE_NOT_FOUND", "An event template is not found")] PQ_EVENT_TEMPLATE_NOT_FOUND = 0x109,

        [LocalizedDescription("Common_IGNORE_RESPONSE", "Ignore response")] IGNORE_RESPONSE = 0x10a,
        [LocalizedDescription("Common_CURRENT_OPERATION_IS_NOT_SUPPOTED", "Current operation is not supported")] CURRENT_OPERATION_IS_NOT_SUPPOTED = 0x10b,

        [LocalizedDescription("Common_FAILED_TO_PARSE_TEMPLATE", "Failed to parse template file")] FAILED_TO_PARSE_TEMPLATE = 0x10c,
        [LocalizedDescription("Common_PATH_FORMAT_IS_NOT_SUPPORTED", "The given path's format is not supported")] PATH_FORMAT_IS_NOT_SUPPORTED = 0x10d,

        [LocalizedDescription("Export_FAILED_TO_EXPORT_DATA_FILE_IS_LOCKED", "Failed to export data, the file is in use")]FAILED_TO_EXPORT_DATA_FILE_IS_LOCKED = 0x10e,
        [LocalizedDescription("Export_FAILED_TO_WRITE_DATA_TO_FILE", "Failed to write data to file")]FAILED_TO_WRITE_DATA_TO_FILE = 0x10f,
        [LocalizedDescription("Export_FAILED_TO_OPEN_FILE_NO_APP_EXISTS", "You have no application to open this type of file")]FAILED_TO_OPEN_FILE_NO_APP_EXISTS = 0x110,
        [LocalizedDescription("Common_PQZStatus_ADDON_STILL_LOADING", "Still loading add-ons")]ADDON_STILL_LOADING = 0x111,

        [LocalizedDescription("Common_PQZStatus_FILE_LOCKED_BY_ANOTHER_USER", "Failed to upload data, the file is in use")]FILE_LOCKED_BY_ANOTHER_PROCESS = 0x112,
        /// <summary>
        /// The hex prefix is written with a capital X here; the value is the same as 0x113.
        /// </summary>
        [LocalizedDescription("Common_PQZStatusNO_EVENTS_SELECTED", "No events selected")]NO_EVENTS_SELECTED = 0X113,


        [LocalizedDescription("Common_PQZStatus_FILTERED_BY_DATA_AVAILABILITY", "Filtered by data availability")]FILTERED_BY_DATA_AVAILABILITY = 0x114,

        /// <summary>
        /// 0x166 is not used; this group runs 0x165 and then 0x167 to 0x16D.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_INSUFFICCIENT_PERMISSIONS", "Insufficient permissions")]INSUFFICCIENT_PERMISSIONS = 0x165,
        [LocalizedDescription("Common_PQZStatus_PERMISSIONS_NOT_AVAILABLE", "Permissions are not available")]PERMISSIONS_NOT_AVAILABLE = 0x167,
        [LocalizedDescription("Common_PQZStatus_MISSING_USER_NAME", "Missing user name")]MISSING_USER_NAME = 0x168,
        [LocalizedDescription("Common_PQZStatus_MISSING_PASSWORD", "Missing password")]MISSING_PASSWORD = 0x169,
        [LocalizedDescription("Common_PQZStatus_USER_WITH_SAME_NAME_ALREDY_EXISTS", "User with the same name already exists")]USER_WITH_SAME_NAME_ALREDY_EXISTS = 0x16A,
        [LocalizedDescription("Common_PQZStatus_GROUP_WITH_SAME_NAME_ALREDY_EXISTS", "Group with the same name already exists")]GROUP_WITH_SAME_NAME_ALREDY_EXISTS = 0x16B,
        [LocalizedDescription("Common_PQZStatus_QUERY_PERIOD_IS_LIMITED", "Query period limited by user")]QUERY_PERIOD_IS_LIMITED = 0x16C,
        [LocalizedDescription("Common_PQZStatus_OLD_PASSWORD_INVALID", "Invalid old password")]OLD_PASSWORD_INVALID = 0x16D,

        /// <summary>
        /// Server state codes run 0x1C8 to 0x1CC (456 to 460); the password rules follow at 0x1cd
        /// to 0x1cf.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_SERVER_NOT_EXISTS", "The server doesn't exist")] SERVER_NOT_EXISTS = 0x1C8,
        [LocalizedDescription("Common_PQZStatus_SERVER_NOT_RUNNING", "The server is not running")] SERVER_NOT_RUNNING = 0x1C9,
        [LocalizedDescription("Common_SERVER_ANOTHER_CLIENT_CONNECTED_TO_LOCAL_SERVICE", "Another client is connected to server")] SERVER_ANOTHER_CLIENT_CONNECTED_TO_LOCAL_SERVICE = 0x1CA,
        [LocalizedDescription("Common_SERVER_IS_BUSY", "Server is busy")] SERVER_IS_BUSY = 0x1CB,
        [LocalizedDescription("Common_SERVER_UPGRADE_NEEDED", "Server needs upgrade")] SERVER_UPGRADE_NEEDED = 0x1CC,

  /// <summary>
  /// PASSWORD_TOO_SHORT and PASSWORD_TOO_WEAK carry the same default text as SERVER_UPGRADE_NEEDED;
  /// the message key, not the default text, tells them apart.
  /// </summary>
  [LocalizedDescription("Common_PQZStatus_PASSORD_TOO_SHORT", "Server needs upgrade")] PASSWORD_TOO_SHORT = 0x1cd,
  [LocalizedDescription("Common_PQZStatus_PASSORD_IS_TOO_WEAK", "Server needs upgrade")] PASSWORD_TOO_WEAK = 0x1ce,
  [LocalizedDescription("Common_PQZStatus_PASSOWORD_CONTAINS_USER", "Password contains user name")] PASSOWORD_CONTAINS_USER = 0x1cf,

        /// <summary>
        /// Query and calculation codes run 0x1F5 to 0x1FA (501 to 506).
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_NUMBER_OF_POINTS_OVER_THE_LIMIT", "The number of points is over the limit")] NUMBER_OF_POINTS_OVER_THE_LIMIT = 0x1F5,
        [LocalizedDescription("Common_PQZStatus_NUMBER_OF_POINTS_DIFFRENT_THEN_TIMELIST", "The number of points is different then time list")] NUMBER_OF_POINTS_DIFFRENT_THEN_TIMELIST = 0x1F6,
        [LocalizedDescription("Common_PQZStatus_CALCULATION_OF_ENERGY_CHUNK_IS_DEVIIDED", "The data was divided")] CALCULATION_OF_ENERGY_CHUNK_IS_DEVIIDED = 0x1F7,
        [LocalizedDescription("Common_PQZStatus_UNKNOWN_PARAMETERS", "Unknown parameters")] UNKNOWN_PARAMETERS = 0x1F8,
        [LocalizedDescription("Common_PQZStatus_INVALID_START_AND_END_TIME_REQUEST", "End time cannot be smaller or equal to start time.")] INVALID_START_AND_END_TIME_REQUEST = 0x1F9,
        [LocalizedDescription("Common_PARAMETERS_ARE_NOT_SYNC", "Not all parameters are sync.")]PARAMETERS_ARE_NOT_SYNC = 0x1FA,



        /// <summary>
        /// Report and data codes start at 0x258 (600).
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_TIME_RANGE_TOO_LONG_FOR_REPORT", "The time range is too long")] TIME_RANGE_TOO_LONG_FOR_REPORT = 0x258,
        [LocalizedDescription("Common_PQZStatus_NO_DATA", "No data")] NO_DATA = 0x259,
        [LocalizedDescription("Common_PQZStatus_CALCULATION_TIME_IS_TOO_LONG_DUE_TO_LONG_BINARY_INVESTIGATION", "Compliance calculation time is too long")] CALCULATION_TIME_IS_TOO_LONG_DUE_TO_LONG_BINARY_INVESTIGATION = 0x25A,
        [LocalizedDescription("Common_PQZStatus_TOPOLOGY_NOT_MATCH", "Topology of measured points not match")] TOPOLOGY_NOT_MATCH = 0x25B,

        /// <summary>
        /// File parsing and COMTRADE codes run 0x26C (620) to 0x278 (632).
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_ERROR_PARSING_FILE", "Failed to parse file")] ERROR_PARSING_FILE = 0x26C,
        FREQ_NOT_EXIST = 0x26d,
        EVENT_ID_NOT_EXISTS = 0x26e,
        EVENT_COUNT_ABOVE_THREASHOLD = 0x26f,
        MANY_HOLES_DUE_TO_PROBLEM_WITH_FREQUENCY = 0x270,
        EVENT_ERROR_IN_DATA_ORDER = 0x271,
        [LocalizedDescription("Common_PQZStatus_EVENT_FAULT_NOT_FOUND", "Fault is not detected")] EVENT_FAULT_NOT_FOUND = 0x272,
        DIFFERENT_QUANTITY_WITH_DIFFERENT_AMOUNT_OF_VALUES = 0x273,
        [LocalizedDescription("Common_PQZStatus_COMTRADE_CONFIG_FILE_PARSED_PARTLY", "The configuration file is parsed partly")] COMTRADE_CONFIG_FILE_PARSED_PARTLY = 0x274,
        [LocalizedDescription("Common_PQZStatus_COMTRADE_FAIL_TO_PARSE_CONFIG_FILE", "Fail to parse configuration file")] COMTRADE_FAIL_TO_PARSE_CONFIG_FILE = 0x275,
        [LocalizedDescription("Common_PQZStatus_COMTRADE_FAIL_TO_PARSE_DATA_FILE", "Fail to parse data file")] COMTRADE_FAIL_TO_PARSE_DATA_FILE = 0x276,
        [LocalizedDescription("Common_PQZStatus_COMTRADE_FAIL_TO_FIND_FREQUENCY", "Fail to find frequency")] COMTRADE_FAIL_TO_FIND_FREQUENCY = 0x277,
        [LocalizedDescription("Common_PQZStatus_COMTRADE_NOT_ENOUGH_SAMPLES", "There are not enough samples")] COMTRADE_NOT_ENOUGH_SAMPLES = 0x278,


        /************************************** 07 data status ******************************/
        [LocalizedDescription("Common_PQZStatus_Illegal_Function", "Modbus exception 1 : Illegal function")]IllegalFunction = 0x282,
        [LocalizedDescription("Common_PQZStatus_Illegal_Data_Address", "Modbus exception 2 : Illegal data address")]IllegalDataAddress = 0x283,
        [LocalizedDescription("Common_PQZStatus_Illegal_Data_Value", "Modbus exception 3 : Illegal data value")]IllegalDataValue = 0x284,
        [LocalizedDescription("Common_PQZStatus_Slave_Device_Failure", "Modbus exception 4 : Slave device failure")]SlaveDeviceFailure = 0x285,
        [LocalizedDescription("Common_PQZStatus_Acknowledge", "Modbus exception 5 : Acknowledge")]Acknowledge = 0x286,
        [LocalizedDescription("Common_PQZStatus_Slave_Device_Busy", "Modbus exception 6 : Slave device busy")]SlaveDeviceBusy = 0x287,
        [LocalizedDescription("Common_PQZStatus_Negative_Acknowledge", "Modbus exception 7 : Negative acknowledge")]NegativeAcknowledge = 0x288,
        [LocalizedDescription("Common_PQZStatus_Memory_Parity_Error", "Modbus exception 8 : Memory parity error")]MemoryParityError = 0x289,
        [LocalizedDescription("Common_PQZStatus_Gateway_Path_Unavailable", "Modbus exception 10 : Gateway path unavailable")]GatewayPathUnavailable = 0x28a,
        [LocalizedDescription("Common_PQZStatus_Gateway_Target_Device_Failed_To_Response", "Modbus exception 11 : Gateway target device failed to response")]GatewayTargetDeviceFailedToResponse = 0x28b,
        /// <summary>
        /// From here the gateway and Modbus codes are not standard Modbus exceptions, so they do
        /// not follow the 0x281 plus number rule.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_Gateway_Connection_Error", "Gateway connection error")]GatewayConnectionError = 0x28c,
        [LocalizedDescription("Common_PQZStatus_Gateway_General_Error", "General error while parsing message in gateway")]GatewayGeneralError = 0x28d,
        MODBUS_INVALID_FILE = 0x28e,
        MODBUS_TOO_MANY_FAST_RECORDS = 0x28f,
        MODBUS_INVALID_REGISTER_NUMBER = 0x290,

        /************************************** PQZIP ******************************/
        FAILED_TO_GO_TO_PQZ_DATA_OFFSET = 0x2b0,
        DATA_OFFSET_IS_GREATER_THAN_FILE_SIZE = 0x2b1,

        /// <summary>
        /// 0x320 is 800 in decimal.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_PROCESS_STOPPED_BY_USER", "The process stopped by user")] PROCESS_STOPPED_BY_USER = 0x320,

        [LocalizedDescription("Common_PQZStatus_NETWORK_NOT_EXIST_FOR_FEEDER", "The is no network for this feeder")] NETWORK_NOT_EXIST_FOR_FEEDER = 0x321,

        /// <summary>
        /// 0x3d0900 equals 4000000 in decimal, so NONE sits directly below ADDON_NOT_EXIST
        /// (4000001) and the codes that follow; the empty default text means this status shows no
        /// message.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_NONE", "")]NONE = 0x3d0900,
        /// <summary>
        /// Several members, this one included, have no LocalizedDescription, so any code that reads
        /// the attribute to get a user message must handle its absence for these values.
        /// </summary>
        ADDON_NOT_EXIST = 4000001,
        [LocalizedDescription("Common_PQZStatus_FAILED_TOPARSE_RECORD", "Failed to parse method")]FAILED_TOPARSE_RECORD = 4000002,
        [LocalizedDescription("Common_PQZStatus_FAIL", "Failure")]FAIL = 4000003,
        [LocalizedDescription("Common_PUSH_NOT_SUPPORTED", "This server is not supporting push files ")]PUSH_NOT_SUPPORTED = 4000004,
        [LocalizedDescription("Common_NOT_PUSH_SERVER", "Can connect only to push servers")]NOT_PUSH_SERVER = 4000005,
        [LocalizedDescription("Common_NUMBER_OF_STATISTIC_WINDOWS_OVER_THELIMIT", "Number of point is over the limit for this parameter in percentile mode")]NUMBER_OF_STATISTIC_WINDOWS_OVER_THELIMIT = 4000006,
        [LocalizedDescription("Common_PARAMETER_BASE_IS_NOT_SUPPORTED_FOR_PERCENT", "The parameter with this base is not supported in percentile mode")]PARAMETER_BASE_IS_NOT_SUPPORTED_FOR_PERCENT = 4000007,
        /// <summary>
        /// Data statuses that still carry values: the last value repeated, and replacement data.
        /// </summary>
        OK_REPEAT_LAST = 4000008,
        REPLACEMENT_OK = 4000009,
        BusinessLogicError,
        EmptyData,
        EmptyResult,
        InvalidData,
        InvalidParameters,
        InvalidRequest,
        MissingConfiguration,
        NoRecordsInResponse,
        NullData,
        OperationInProgress,
        StatusApplicable,
        ValidationInvalidData,
        WrongData,
        /// <summary>
        /// Client-side states: an item waiting in a processing list, the connection to the upload
        /// database, an inactive configuration, and errors found before a request is sent.
        /// </summary>
        [LocalizedDescription("Common_PQZStatus_ConnectAtUploadDB", "Connecting to the upload database")]ConnectAtUploadDB,
        [LocalizedDescription("Common_PQZStatus_Pending", "Pending")]Pending,
        [LocalizedDescription("Common_PQZStatus_Inactive", "Inactive")]Inactive,
        [LocalizedDescription("Common_PQZStatus_PATH_NOT_SET", "The server path is not set")]PATH_NOT_SET,
        [LocalizedDescription("Common_PQZStatus_INVALID_SERVER_PATH", "Invalid server path")]INVALID_SERVER_PATH,
        [LocalizedDescription("Common_PQZStatus_INVALID_AUTHENTICATION_TYPE", "Invalid authentication type")]INVALID_AUTHENTICATION_TYPE,
        [LocalizedDescription("Common_PQZStatus_SERVER_SERVICES_DISABLED", "The server services are disabled")]SERVER_SERVICES_DISABLED,
        [LocalizedDescription("Common_PQZStatus_UnHandledAlgorithmType", "Unhandled response type")]UnHandledAlgorithmType,
        [LocalizedDescription("Common_PQZStatus_VALIDATION_FAILED", "Validation failed")]VALIDATION_FAILED,
        // Names the server and other parts use.
        NTWRK_SQL_ENGINE_NETWORK_TIMEOUT,
        NTWRK_SQL_DB_INVALID_CREDENTIALS,
        NTWRK_SQL_ENGINE_INVALID_URL,
        NTWRK_SQL_ENGINE_NO_HOST,
        ReadMessageError,
        UpdateServiceError,
        Valid,
        DeleteData,
        QG_SIGNAL,
        IEC61000_FAIL,
        CONFIGURATION_NOT_EXISTS,
        SSL_CERTIFICATE_VALIDATION_ERROR,
        AuthentificationFailed,
        ConnectionClosed,
        UnitIsNotResponding,
        HTTPS_CertificateTrustError,
        InvalidParameter,
        NoMatchingObjectDetected,
        Undefined,
        NoParamsFound,
        ParameterNotMapped,
        UnitConversionFailed,
        ErrorInInstantDataFault,
        Status_0022_USER_NOT_AUTHORIZED_FOR_THE_OPERATION,
        ErrorInInstantDataGatewayLost,
        Status_0106_TOKEN_IS_INVALID,
        FailedToGetData,
        GeneralError_AddOnDllLoadFailed,
        GeneralError_AddOnWrongProtocol,
        GeneralError_AddOnIsNotSupported,
        GeneralError_AddOnFailedToDelete,
        ConvertionError,
        AddOnIsNotSupported,
        GeneralError_AddOnProtocolLoadFailed,
        GeneralError_AddOnFailedToOverwrite,
        CMP_ComplianceNotExists,
        NoNominalVoltage,
        TooManyCompliance,
        CannotMixDelta3PhCompliances,
        HistoricalProcessDisabled,
        ADD_COMPONENT_FAILED_MUST_SET_UNIT_TYPE,
        LICENSE_NOT_SUPPORT_UNIT_TYPE_ERROR,
        ComponentNotFoundError,
        FailToAddComponentDueToLicenseLimitation,
        ReachedMaxLicensedCompNum,
        Exception,
        AlreadyExist,
        NotExist,
        ComponentDBIsCorrupted,
        OperationFailed,
        ServerNotExistsInTheDB,
        RemoteServerEqualsToCurrent,
        RemoteServerAlreadyRecognition,
        ServerLicenseInvalid,
        InvalidMasterAdminKey,
        ServerDBDoesNotExist,
        InvalidCertificate,
        CommunicationFailure,
        ProductNotCompatibleWithFENROBEXServer,
        GeneralFailure,
        RemoteServerNotExists,
        CanNotDeleteServerWithComponents,
        CouldNotFindComponent,
        RemoteServerConnectionFailed,
        DeleteComponentFailed,
        DBHostNameNotValid,
        FailTOConnectToDB,
        SSLPolicyErrors,
        DataBase_UnauthorizedAccess,
        DataBase_FailedCreateRepository,
        InvalidConfig,
        NULL_PARAMETER,
        ERROR_MULTI_INTEGRATION,
        NO_ERROR,
        ERROR_COMPONENT_NOT_FOUND,
        UNDABLE_TO_WRITE_TO_USE_READ_ONLY_MODE_2018,
        Good,
        Failed_FENROBEX_DB_Config,
        Failed_FENROBEX_DB_Data,
        DBValidationQueryFailed,
        DBGetAllQueryFailed,
        Normal,
        Bad_NotFound,
        COMPONENT_NOT_FOUND,
        DATA_SIZE_MISMATCH,
        BadData,
        Uninitialized,
        NonDetermine,
        DataNotAvailable,
        InvalidNumberOfParameters,
        InvalidSyncIntervalsInRequest,
        InvalidNumberOfPoints,
        MismatchBetweenSyncIntervalToReqestedTime,
        ObjNotFound,
        Function_Failed,
        NotApplicable,
        DataWasFlaggedByEventAndOutOfConnectionToDevice,
        DataExists,
        DataWithHoles,
        DataMissingInRangeWhereParameterExists,
        Unacceptable,
        NoTimeOverLappingWithOriginalData,
        NoInfo,
        NoCalculation,
        ServiceUnavailable,
        Root_ValuesInvalid,
        Pass,
        EventsNotExist,
        UnitNotConnected,
        NoDataRecordsReceivedFromServer,
        UnexpectedExceptionOccurred,
        TCP_Connection_Forcibly_Closed,
        FetchConfig_Device_NotSupported,
        Value_Error,
        MemberNotFound,
        BinDataNotFetched,
        DBStartAndResponseEndLesser,
        DBStartAndResponseStartGreater,
        RequestEndGreaterThanDBStart,
        InPQZipProcessing,
        BinProcessingDBAccess,
        InPQZipPostProcessing,
        BinProcessingNoFile,
        UnKnownError,
        NoDataFound,
        CompInterruptedByUser,
        Events_FrequenctNotExist,
        Err_PQEventDefinition_EventsMaxThreshold,
        Failed,
        Failed_SamplesNotSortedResult,
        Failed_ProtocolHandler,
        Failed_SamplesNotContinuous,
        ADDING_A_NEW_EVENT_SHOULD_END_WITH_EDITING_COMMAND_TO_COMPLETE_IT,
        EVENT_CONFIGURATION_ERROR,
        Historical_ProcessingDataFailed_ImportFunctionException,
        Historical_ProcessingDataFailed_EventDuplicationWasFailed,
        Historical_ProcessingDataFailed_DataNotReady,
        DuplicationFailedObjectReferenceSetToNull,
        Historical_ProcessingDataFailed_CreateEventFailed,
        Requested_range_smaller_than_defined_min_val_for_event_calculation,
        Requested_range_exceeds_defined_max_val_for_event_calculation,
        Historical_Fail_to_handle_cancel_event,
        CALC_FAILED_NOT_SEQUENCE_MEASUREMENT,
        CALC_SUMMARY_EMPTY,
        CALC_EVENT_COUNT_ABOVE_THREASHOLD,
        CALC_FAILED_ACTUAL_TIME_DIFFERS_TOO_MUCH,
        CALC_FAILED_EVENT_ERROR_IN_DATA_ORDER,
        CALC_FAILED_DIFFERENT_QUANTITY_WITH_DIFFERENT_AMOUNT_OF_VALUES,
        DataFetchTypeConfParamNotExist,
        MissingConfParam,
        RootFolderNotExist,
        FailedValidateConnection,
        NotSupportFetchingType,
        Default,
        PQZ_E_CONFIGURATION_NOT_VALID,
        PQZ_SUCCESS,
        ErrorFromReader,
        FILE_NOT_EXIST,
        FILE_CANT_OPEN,
        FailedInValidation,
        Local_RootFolderIsNotExisted,
        NokBRecord,
        Exists,
        err_BFR_too_long_total_higher_res_duration,
        Eng_HistoricalCalculateStop,
        COMPLIANCE_STOPED,
        ClientOffline,
        FENROBEXServer_InternalClientFetchingDataError,
        InvalidInformation,
        InvalidLicense,
        NotFoundPermissions,
        NoLicense,
        ValidationOK,
        AutoFetchNotAllowed,
        LimitationOfComponentsReached,
        InvalidConfigurationValue,
        ErrorSendingSms,
        SmptAuthenticationError,
        ErrorSendingMail,
        ERROR_INVALID_PARAMETER,
        RESPONSE_OK,
        ERROR_GENERAL,
        ERROR_OBJECT_ID_INVALID,
        ERROR_UPDATING_DATA_FROM_DATABASE,
        ServerException,
        ServerRemoteConnectionFailed,
        InvalidSessionForUserAction,
        S_OK,
        E_USERNameNotFound,
        F_GENERAL_EXCEPTION,
        E_LackOfPrivilagesForUserType,
        E_SERVER_DisabledByUser,
        E_GroupGuidNotFound,
        E_SERVER_ComponentIdNotExist,
        Unknown,
        ComponentDoesntExists,
        InvalidSetConfigurationValue,
        NoSuchFileDirectory,
        LoginRequired,
        DevicePropertyIsNotSet,
        DeviceIsNotReady,
        ConnectionNotEstablished,
        EXTERN_ERROR_USER_ACCOUNT_INSUFFICIENT_PERMISSION,
        COMMAND_EXECUTION_SUCCESSED,
        MANAGER_NOT_FOUND,
        COMMAND_EXECUTION_FAIL_OTHER_EXCEPTION,
        CHECK_FILE_SIZE_FAIL_NOT_EXSIT_ATTACHED_FILE,
        COMMAND_EXECUTION_FAIL_FILE_IO_FAIL,
        OBJECT_NOT_FOUND,
        FileNotFound,
        FormatEncyptionPasswordFileNotExist,
        ErrorUnknown,
        RecordNotExist,
        SSLModuleServerCertificateRejected,
        ErrorWhileRemovingFiles,
        FileExtensionNotSupported,
        CompFatalProcessing,
        FormatUnknownType,
        COMPLIANCE_EXTENDED_RANGE_IN_LOCAL_SERVER,
        FAILED_TO_GET_FILE_MD5,
        FAILED_TO_VALIDATE_FILE_MD5,
        NO_SERVER_FOUND_ERROR,
        SERVER_NOT_RUN,
        StatusOperationException,
        StatusNetworkIDIsInvalidForElectricalFlowEstimation,
        StatusCalculate2MinutesEvaluationDurationMoreThan2Hours,
        StatusOperationEventChangeWithNoAdminAccount,
        StatusOK,
        No_Retrieved_Used,
        NoAdminAccess,
        GenericError,
        CantFindValueInPeriod,
        InternalServerError,
        Invalid_Path,
        Fail_Write_On_Target_Location_Permission,
        No_Data_Available,
        MaxNumberOfDorratorAutoFetchingLicenseUtilized,
        NotEditable,
        PQZEXP_GeneralUnknownError,
        Done,
        PQZEXP_WrongServerGuid,
        PQZEXP_UnitNotConnected,
        PQZEXP_NoResponse,
        PQZEXP_PrivilegeViolation,
        PQZEXP_SameUnitGUID,
        PQZEXP_UnitAlreadyMonitored,
        PQZEXP_LicenseEnergyModuleViolation,
        PQZEXP_WrongPasswordFiles,
        Undefind,
        OpenConnectionException,
        GeneralException,
        OPERATION_SUCCESS,
        OPERATION_FAIL,
        SN_CMND_FIL_ADMIN_PRVLGS_NT_SFFCNT,
        SCCSS,
        FL_OPERATION,
        ADDON_NT_SPCFD,
        Failure,
        ElectricDiagramNotAllowed,
        AdminPrivilegeRequired,
        Removed,
        GatewayFailedToReadFromDevice,
        LocalServerIsNotRegisteredInGroup,
        ServiceIsNotRunning,
        ObjectIDNotExists,
        ErrorInRequestHandling,
        UnidentifiedError,
        MissingConfigurationParameter,
        FatalError,
        ServerIsNotUpdatedOnSchedule,
        NotPermitted,
        ServerIsInOperationMode,
        ClientConnectedToLocalServer,
        SessionExpiredOrUnauthorized,
        UserNotPermitted,
        ComponentNotResponding,
        NoChange,
        ServerGUIDNotExist,
        ComponentNotFound,
        ServerNotResponding,
        UnknownError,
        No_Such_Object,
        Query_Period_Error,
        Data_Base_Connection,
        Undefined_Command,
        ObjectNotFound,
        ObjectIsNotActive,
        ErrorInOpenConnectionToDB,
        AccessDenied,
        ObjectDoesNotExist,
        ComponentNameDoesNotExists,
        EntityNotFound,
        ACCESS_DENIED,
        INVALID_COMPONENT,
        FAILED,
        INVALID_CONFIGURATION_NAME,
        ServerDisconnected,
        ServerLicenseIsNotInstaled,
        ServerDataBaseIsNotExist,
        ServerIsNotConnected,
        ServerCommunicationFailed,
        ServerConnectionTimeout,
        BindingSecurityNegotiationFail,
        ServerSessionIDUnvalid,
        RequestTimeout,
        PQZERR_Commands_LicenseNotSupportControl,
        PQZERR_Permission_General,
        PQZ_OK,
        PQZERR_Parse_FailLoad_Configurations,
        PQZERR_General,
        PQZERR_Operation_InvalidParams,
        PQZERR_Commands_DevProtocolNotSupported,
        PQZERR_Operation_ComponentNotFound,
        PQZERR_Operation_InvalidTarget,
        PQZERR_Operation_NoConfigurationProvided,
        DBAllocationFail,
        UnexpctedExceptionAtRequestManagerLayer,
        GracePeriodStarted,
        ConnectToSessionManagementFail,
        EndOfProcess,
        Fail_ServerIsRecorderOrProxyCollector,
        Fail_OnlyAdminSessionResponsibleForSecuirtyOpereation,
        Fail_General_ReceivedExceptionFromServer,
        Fail_ServerExists,
        Fail_VirtualServer_DoesntExists,
        TaggingConflictWithNotRemovedTagTemplateName,
        Expired,
        DB_SettingsExistsInTheDB,
        OperationFail,
        ConfigurationIsNotEditable,
        FailedCalculate,
        ComponentNotAbleToSupport,
        ExceptionHappenedOnTheServer,
        OperationNotSupported,
        NoDataReceived,
        UnspecifiedError,
        Disabled,
        Unknow,
        UnknowComponentGuid,
        Sec_Denied,
        UnknownPrivateStatus,
        ObjectIsNotOfRequiredType,
        ServerIsNotStartedYet,
        OperationFailForUnknownReason,
        OperationFailBecauseNoPermission,
        AlreadyExistsLoggedUser,
        Stat_NoError,
        ErrorOccuredUnknow,
        Stat_ComponentNotFoundByGUID,
        ErrorOccuredInSatandardConfiguration,
        DeviceUnreachable,
        Info_Invalid,
        DOWNLOAD_IN_PROGRESS,
        Success_Expansion,
        UserPasswordWasEmpty,
        CantConnectAd,
        BadFormat,
        UserIsLocked,
        OperationIsNotAllowed,
        PermissionNotFound,
        ItemIsMissing,
        CantSaveduplicateKey,
        PasswordOrUserNameNotValid,
        PasswordIsStillTooWeak,
        PasswordIsTooWeak,
        WrongUserNameOrPassword,
        GroupAlreadyExists,
        ConcurrentUserMaximumExceeded,
        ExceptionOccurred,
        NotFoundInDatabase,
        K_COULD_NOT_COMPLETE_TASK_DUE_TO_MISSING_ADD_ON,
        K_XML_INVALID,
        K_FAILED_TO_ADD_TASK_IN_SERVER,
        K_TASK_MODULE_REFUSES_TASK_CONFIGURATION,
        K_TASK_NOT_FOUND,
        K_TASK_CODE_MUST_NOT_CHANGE,
        K_TASK_TRIGGER_MUST_NOT_CHANGE,
        K_INVALID_PARAMETERS,
        K_FILE_PATH_NOT_VALID,
        K_NO_ACCESS_TO_INSERTED_FOLDER,
        PhaseNotDetermined,
        DatabaseOperationError,
        ConfigurationRecordNotFound,
        ValidDefault,
        Bad_ValueOutOfRange_PartOfData,
        Bad_NumberOfDataValues_ExceedsTheLimit,
        ERR_NO_MATCHING_DATA,
        ERR_INTERN_SERVER,
        ComponentDoesNotExist,
        COMPONENT_NOT_REGISTERED,
        UNEXPECTED,
        PARAMETER_NOT_VALID,
        UNIT_NOT_EXIST,
        ServerNotFound,
        ServerDBNotAvailable,
        Communication_ExceptionWCF,
        Communication_Cancaled,
        Communication_ExceptionTCP,
        COMPLIANCE_MEASURE_POINT_WITHOUT_NETWORK,
        COMPLIANCE_TOO_LONG_CALCULATION_TIME_DUE_BINARY_INVESTIGATION,
        WARN_MAIN_SIGNAL_VIOLATION_WITH_RESULTS_BASED_ON_NOMINAL,
        ComputeComplianceTimeOverflow,
        NetworkDataNotFound,
        ComponentSpecFileNotMatcheComponentTopology,
        ModbusCommunicationError,
        ModbusException,
        CommunicationError,
        EmptyRequest,
        DeviceNoResponse,
        NoStatus,
        ConnectionFailure,
        ParsingError,
        E_REC_TYPE_NOT_FOUND,
        E_INCORRECT_DATA,
        E_FAIL_SDK,
        E_NO_ARCH_DATA_IN_TIME_PERIOD,
        E_CFG_TRANSACTION_PARAMETER_NOT_FOUND,
        E_PORT_TEST_FAILED,
        IncorrectUserOrPassword,
        ErrorOccoured,
        Uknown,
        ERR_FAILED_TO_EXECUTE_REQUECT,
        ERR_UNSUPPORTED_IN_THIS_DEVICE,
        UnexpectedError,
        FailedToMakeConnection,
        NotSupportedFunction,
        Bad_UserAccessDenied,
        Bad_NotConnected,
        Bad_NotConnected_Retry,
        Good_NoData,
        InternalError,
        Bad_CommFailure,
        ResponseError,
        ERROR_ON_DATA_UPLOAD_TIMEOUT,
        ERROR_COMMUNICATION_WITH_ADDON,
        FAILED_SET_CONFIGURATION_VALUES_CONNECTION_TO_THE_BOX_IS_LOST,
        FENROBEX_NO_ERROR,
        FAILED_GET_PARAMETERS_VALUES_READ_REQUEST_RETURNED_W_ERROR,
        FAILED_TO_GET_REQUESTED_EVENTS_FROM_DEVICE,
        FAILED_SET_CONFIGURATION_VALUES_WRONG_NUMBER_OF_CAPS,
        HostRespondingFailedDeviceConnection,
        GeneralHostHandlingError,
        TestFail,
        DeviceConnectionLost,
        ParameterCannotBeRead,
        CommunicationTimeout,
        MeterCTCheck,
        LCMFailed_MainNoEqualLoad_CapsIsNotZero_MainNotEqLoadAndCaps1,
        NO_MATCHING_CERTIFICATE_FOUND_ON_DEVICE,
        NEED_TO_CHECK_UNIT_WHETHER_EXIST,
        SESSION_ID_HAVE_NOT_OPEN,
        FailedUnknown,
        ProtocolError,
        PQZ_USER_NOT_VALIDATED,
        UnknownSession,
        TaskIsInaccessible,
        NetworkError,
        Server_NotLogging,
        Loading,
        RequestToBigDataBase,
        TaskResolveRequestToBusy,
        TaskTypeIsUnknown,
        AddOnNotConfigured,
        GatewayCommandsFailed,
        GatewayUnknownError,
        GatewayErrorHandlingWithChannelsAndPmu,
        OtherThreadIsOperationOnServer,
        InvalidPacket,
        OutOfMemory,
        InvalidRecordType,
        FileOrInternalParameterNotFound,
        AlgorithmOperationFailed,
        NotValidServerKey,
        OperationCanceled,
        ServerUnavailable,
        Server_Not_Available,
        Connecting_Waiting_For_Session_Connecting,
        InProcess,
        ServerError,
        Success_LicenseLimiationApplied,
        Licence_Exceed,
        ServerComponentStatus_Available,
        OperationSucceeded,
        InsufficientPermission,
        Insert,
        ComponentHasNoParameters,
        failedToCalculate,
        serverUrlIsNull,
        componentIdMissingInCache,
        Err_DataBase,
        Err_Cancelled,
        CannotFindServerServer,
        OldClient,
        NewClient,
        AlreadyInitialized,
        Client_Invalid_Configuration,
        Client_Invalid_Record,
        MediatorIsUnknownSession,
        MediatorRequestUnknown,
        ConfigurationParameterTypeMissmatched,
        ConfigurationResultError,
        MediatorRequestFormatIsIncorrect,
        Invalid_Argument,
        Partialy_Failed,
        Server_Not_Available_Server_Returned_Null,
        Not_Connected_To_Server,
        NoSuchSession,
        InvalidDataGiven,
        MCO_0_Success,
        NoSuchRecord,
        WriteSucceeded,
        UnexpectedResponse,
        ConfigurationNotFound,
        ClientNotSpecified,
        NotSupported,
        Cancelled,
        FailedAPIOperation,
        Server_Communication_WrongResponse,
        CantFindActiveDevice,
        Err_NoDataOrDeletedSinceLastLookup,
        NoSuchServer,
        RequestCanceled,
        UnAuthorized,
        SuccessDBNotDetached,
        TK_Component_Not_Exist,
        TK_UnknownError,
        TK_requires_admin_confirmation,
        TK_Non_Exist_Session_Error,
        DataRetrievingFailed,
        ServerNotFoundClientSide,
        FAIL_TO_CONNECT,
        RemoteSystem_Unsupported_Push,
        RemoteSystem_LowerThanRoot,
        ERROR_EXCEPTION,
        INVALID_RESPONSE,
        RemoteSystem_Push_Not_Supported,
        UnhandledException,
        ServerGeneratedException,
        InvalidInput,
        FailToConnect,
        ServerIsInitializing,
        ConnectTimeout,
        FailToReceiveMessage,
        InvalidSession,
        TooManySessions,
        WrongDatabase,
        ObjectNotExists,
        LICENSE_CORRUPTED,
        MaintenanceExpired,
        ServiceNumberExceedLicenseMax,
        SecurityStampCheckError,
        HOST_REFUSED,
        REQUEST_CANCELLED,
        SERVER_ALREADY_EXISTS,
        SERVER_OFFLINE,
        USER_AUTHENTICATION_FAILED_USER_LOCKED,
        PASSWORD_MUST_CHANGED,
        NO_READ_ONLY_USERS_ALLOWED,
        ENABLE_CONNECT_DIRECT_TO_PUSH_SERVER,
        USER_PASSWORD_DOES_NOT_MATCH,
        USER_AUTHENTICATION_FAILED,
        PASSWORD_EXPIRED,
        RecordNotFound,
        CancelationRequested,
        NoActionRequired_007,
        NoActionRequired_011,
        FENROBEX_Protocol_Invalid_Format,
        MethodCalledWithNullParams,
        DataTimeout,
        DataNotExist,
        NotRelevant,
        Error_10,
        Error_12,
        PQSOTHER_IGNORED_FILES,
        PQSERVICE_BAD_FILE_FORMAT_SOURCE,
        PQSERVICE_BAD_COMTRADE_FILE_SOURCE,
        PQSERVICE_BAD_FILE_FORMAT,
        Err_4012_OperationFailed,
        Err_1020_ConnectionTimeOut,
        Err_4061_ConnectionError,
        Err_4113_CancelOperation,
        Successful,
        TrialLicenseEmailExists,
        NotConnected,
        FailToCreateSecretCodeInfo,
        Common_Return_Success,
        Inf_AddServerDialog_Username_Empty,
        Inf_AddServerDialog_Password_Empty,
        InformationNotComplete,
        SystemCommon_Aborted,
        Server_KeyNotFound,
        Server_NotConnected,
        PQModule_GetPQData_ComponentNotConfigured,
        PQModule_GetPQData_Uninitialised,
        PQModule_GetPQData_Corrupted,
        PQModule_Investigation_NoCompliances,
        PQModule_Investigation_InvalidCompliance,
        NotConfigured,
        NotAvailable,
        E_COMPILATION_CANCELED,
        SeriousDataBaseError,
        DatabaseIncompatible,
        DatabaseEmpty,
        Terminated

    };
}
