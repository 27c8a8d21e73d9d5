// Stand-in for WinSCP's .NET assembly (WinSCPnet), which no package registry serves: the members that
// FENROBEX.FTP's SFTPClient and FENROBEX.Server call, with SFTP done by SSH.NET (see Session.cs).
using System;

namespace WinSCP
{
    public enum Protocol
    {
        Sftp,
    }

    public enum TransferMode
    {
        Binary,
    }

    /// <summary>
    /// Where and how Session.Open connects. The server's host key is accepted when it matches one of
    /// the fingerprints in SshHostKeyFingerprint (";"-separated, each "type bits fingerprint" with
    /// the SHA-256 fingerprint in base64 or the MD5 one as hex pairs), or always when
    /// GiveUpSecurityAndAcceptAnySshHostKey is set.
    /// </summary>
    public sealed class SessionOptions
    {
        public Protocol Protocol { get; set; }
        public string HostName { get; set; }
        public int PortNumber { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(15);
        public bool GiveUpSecurityAndAcceptAnySshHostKey { get; set; }
        public string SshHostKeyFingerprint { get; set; }
    }

    public sealed class TransferOptions
    {
        public TransferMode TransferMode { get; set; }
    }
}
