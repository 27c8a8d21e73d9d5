/*
 * String constants for add-on settings: keys such as AddOnCode, Isolation, DisplayName and
 * TaskType, the platform strings Host, AnyCpu, X86, X64 and ARM for running in another process,
 * the task group names Export, Report and Control, and two report task codes.
 */
namespace FENROBEX.Data.AddOns
{
    public static class AddOnConsts
    {
        public const string ADDON_ADDON_CODE = "AddOnCode";
        public const string ADDON_ISOLATION_CODE = "Isolation";
        /// <summary>
        /// The value spells Licence with a c, unlike the constant's name; anything matching on the
        /// string depends on the value, not the name.
        /// </summary>
        public const string ADDON_IS_LICENSE_REQUIRED_CODE = "IsLicenceRequired";
        public const string ADDON_DISPLAY_NAME_CODE = "DisplayName";
        public const string ADDON_RUN_IN_ANOTHER_PROCESS_CODE = "RunInAnotherProcess";
        public const string ADDON_ANOTHER_PROCESS_PLATFORM_CODE = "AnotherProcessPlatform";
        /// <summary>
        /// These five are values for the key named by ADDON_ANOTHER_PROCESS_PLATFORM_CODE, not keys
        /// themselves.
        /// </summary>
        public const string ADDON_ANOTHER_PROCESS_PLATFORM_VALUE_HOST = "Host";
        public const string ADDON_ANOTHER_PROCESS_PLATFORM_VALUE_ANYCPU = "AnyCpu";
        public const string ADDON_ANOTHER_PROCESS_PLATFORM_VALUE_X86 = "X86";
        public const string ADDON_ANOTHER_PROCESS_PLATFORM_VALUE_X64 = "X64";
        public const string ADDON_ANOTHER_PROCESS_PLATFORM_VALUE_ARM = "ARM";
        public const string ADDON_PQZ_VERSION_CODE = "PQZVersion";
        public const string ADDON_TASK_GROUP_CODE = "TaskGroup";
        public const string ADDON_TASK_TYPE_CODE = "TaskType";
        public const string ADDON_DO_COPY_INTEL_DLL = "CopyIntelDLL";
        public const string ADDON_TASK_START_TASK_WHEN_SERVICE_START = "StartWhenServiceStart";
        public const string ADDON_IS_RUN_ON_LOCAL = "RunOnLocal";

        public const string GROUP_EXPORT = "Export";
        public const string GROUP_REPORT = "Report";
        public const string GROUP_CONTROL = "Control";
        
        public const string TASK_CODE_IEEE519 = "ReportIEEE519";
        public const string TASK_CODE_GENERIC = "ReportGeneric";
    }
}
