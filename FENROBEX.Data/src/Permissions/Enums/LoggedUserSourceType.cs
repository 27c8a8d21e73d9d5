/*
 * Byte codes for where a logged-in user comes from, numbered from Unknown at 0 to Terminal at 11.
 * The first nine carry a resource key and English display text in LocalizedDescriptionAttribute,
 * while MobileInternet, Internal and Terminal carry no such attribute.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Permissions.Enums
{
    public enum LoggedUserSourceType : byte
    {
        [LocalizedDescriptionAttribute("Common_LoggedUserSourceType_Unknown", "Unknown")]
        Unknown = 0,
        [LocalizedDescriptionAttribute("Common_LoggedUserSourceType_Scada", "Scada")]
        Scada,
        /// <summary>
        /// The display text "Client" is shorter than the member name, so the shown label and the
        /// code name differ.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_LoggedUserSourceType_ScadaClient", "Client")]
        ScadaClient,
        [LocalizedDescriptionAttribute("Common_LoggedUserSourceType_Addon", "Addon")]
        Addon,
        [LocalizedDescriptionAttribute("Common_LoggedUserSourceType_Mobile", "Mobile")]
        Mobile,
        /// <summary>
        /// RemoteServer is shown as "Secondary server", not by its name.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_LoggedUserSourceType_RemoteServer", "Secondary server")]
        RemoteServer,
        [LocalizedDescriptionAttribute("Common_LoggedUserSourceType_Web", "Web")]
        Web,
        [LocalizedDescriptionAttribute("Common_LoggedUserSourceType_Device", "Device")]
        Device,
        [LocalizedDescriptionAttribute("Common_LoggedUserSourceType_PQBI", "PQBI")]
        PQBI,
        // Names the server and other parts use.
        MobileInternet,
        Internal,
        Terminal,
    }
}
