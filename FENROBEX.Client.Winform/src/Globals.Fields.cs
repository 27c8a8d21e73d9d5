// The fields of Globals that Globals.cs initializes and the client reads (their declarations are not in the
// sources): written from Globals' static constructor and its callers. The addresses are those of the server and
// of the manager on this machine (the manager's address is the server's with "Manager" appended).
using System;

using FENROBEX.Logger;

namespace FENROBEX.Client.Winform
{
    public static partial class Globals
    {
        /// <summary>The client's log.</summary>
        public static SolsaVelLog Log;

        /// <summary>The help file.</summary>
        public static string HelpNamespace;
        private const string DEFAULT_HELP_FILE_PATH = @"Help\English\PQSCADA_4.1_Help.chm";

        /// <summary>The branding file beside the exe (manufacturer, caption, skin).</summary>
        public const string FENROBEX_LABEL = "FENROBEXLabel.xml";

        public static Version ApplicationVersion;
        public static string UserGuid;

        public static bool IsDebugMode;
        public static bool IsUnofficialMode;
        public static bool IsCustomLanguage;

        // What the background updates of the main window may do.
        public static bool ActivateStatusUpdate;
        public static bool ActivateRepositoryUpdate;
        public static bool ActivateTimeUpdate;
        public static bool ActivateNotificationMonitoring;
        public static bool ActivateTreelistRefresh;
        public static bool ActivateComponentsRefresh;
        public static bool AllowManagerStatusRefresh;
        public static bool AllowServerStatusRefresh;
        public static bool AllowComponentsStatusRefresh;
        public static bool AllowServerRefresh;
        public static bool AllowComponentsRefresh;

        private const string LOCAL_SERVER_URL = "http://localhost/FENROBEX";
        private const string SERVER_NAMEDPIPE_URL = "net.pipe://localhost/FENROBEX";
        private const string LOCAL_MANAGER_URL = "http://localhost/FENROBEXManager";
        private const string MANAGER_HTTPS_URL = "https://localhost/FENROBEXManager";

        /// <summary>What GetData returns; nothing in the client sets or reads it.</summary>
        private static string DATA = string.Empty;
    }
}
