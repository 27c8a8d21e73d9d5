using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum ConnectionType : byte
    {
        /// <summary>
        /// The description holds the URL scheme prefix itself, not a resource key.
        /// </summary>
        [LocalizedDescription("http://")] http,
        [LocalizedDescription("https://")] https
    }
}
