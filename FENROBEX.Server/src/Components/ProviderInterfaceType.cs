namespace FENROBEX.Server.Components
{
    /// <summary>
    /// The kind of client that opens a session on a server, sent as the session's Uint8Value0
    /// (FENROBEXRemoteServer opens its sessions on remote servers as a local-host client).
    /// </summary>
    public enum ProviderInterfaceType : byte
    {
        LocalHostClient
    }
}
