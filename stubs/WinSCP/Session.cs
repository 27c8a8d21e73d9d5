// Stand-in for WinSCP's .NET assembly (WinSCPnet), which no package registry serves. WinSCP's Session
// drives winscp.exe; this one opens the SFTP session with SSH.NET and does the listings and transfers
// itself. Only the members FENROBEX calls are here.
using System;
using System.IO;
using System.Linq;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace WinSCP
{
    public sealed class Session : IDisposable
    {
        private SftpClient _client;

        public void Open(SessionOptions sessionOptions)
        {
            if (sessionOptions.Protocol != Protocol.Sftp)
                throw new ArgumentException("Only SFTP sessions are supported");

            bool hostKeyRejected = false;
            var client = new SftpClient(CreateConnectionInfo(sessionOptions));
            client.HostKeyReceived += (sender, e) =>
            {
                e.CanTrust = sessionOptions.GiveUpSecurityAndAcceptAnySshHostKey || IsKnownHostKey(sessionOptions.SshHostKeyFingerprint, e);
                hostKeyRejected = !e.CanTrust;
            };

            try
            {
                client.Connect();
            }
            catch (Exception ex)
            {
                client.Dispose();
                if (hostKeyRejected)
                    throw new SessionRemoteException("Host key does not match configured key", ex);
                if (ex is SshAuthenticationException)
                    throw new SessionRemoteException("Access denied.\nAuthentication failed.", ex);
                throw new SessionRemoteException("Network error: " + ex.Message, ex);
            }
            _client = client;
        }

        public RemoteDirectoryInfo ListDirectory(string path)
        {
            var result = new RemoteDirectoryInfo();
            foreach (var file in Run(() => OpenedClient.ListDirectory(path)))
            {
                result.Files.Add(new RemoteFileInfo { FullName = file.FullName, LastWriteTime = file.LastWriteTime, IsDirectory = file.IsDirectory });
            }
            return result;
        }

        /// <summary>
        /// Downloads the remote file to the local file path (deleting the remote one when remove is set).
        /// </summary>
        public TransferOperationResult GetFiles(string remotePath, string localPath, bool remove = false, TransferOptions options = null)
        {
            var result = new TransferOperationResult();
            try
            {
                using (var file = File.Create(localPath))
                {
                    Run(() => OpenedClient.DownloadFile(remotePath, file));
                }
                if (remove)
                    Run(() => OpenedClient.DeleteFile(remotePath));
            }
            catch (SessionRemoteException ex)
            {
                if (File.Exists(localPath))
                    File.Delete(localPath);
                result.Failures.Add(ex);
            }
            return result;
        }

        /// <summary>
        /// Uploads the local file to the remote file path (deleting the local one when remove is set).
        /// </summary>
        public TransferOperationResult PutFiles(string localPath, string remotePath, bool remove = false, TransferOptions options = null)
        {
            var result = new TransferOperationResult();
            try
            {
                using (var file = File.OpenRead(localPath))
                {
                    Run(() => OpenedClient.UploadFile(file, remotePath, true));
                }
            }
            catch (SessionRemoteException ex)
            {
                result.Failures.Add(ex);
                return result;
            }
            if (remove)
                File.Delete(localPath);
            return result;
        }

        /// <summary>
        /// Connects as far as the key exchange and returns the server's host key fingerprint as
        /// "type bits fingerprint", with algorithm "SHA-256" (base64) or "MD5" (hex pairs).
        /// </summary>
        public string ScanFingerprint(SessionOptions sessionOptions, string algorithm)
        {
            string fingerprint = null;
            using (var client = new SftpClient(CreateConnectionInfo(sessionOptions)))
            {
                client.HostKeyReceived += (sender, e) =>
                {
                    fingerprint = FormatFingerprint(e, algorithm);
                    e.CanTrust = false;
                };
                try
                {
                    client.Connect();
                }
                catch (Exception ex)
                {
                    if (fingerprint == null)
                        throw new SessionRemoteException("Network error: " + ex.Message, ex);
                }
            }
            if (fingerprint == null)
                throw new SessionRemoteException("Host key not received");
            return fingerprint;
        }

        public void Dispose()
        {
            _client?.Dispose();
            _client = null;
        }

        private SftpClient OpenedClient => _client ?? throw new InvalidOperationException("Session is not opened");

        private static ConnectionInfo CreateConnectionInfo(SessionOptions sessionOptions)
        {
            var info = new PasswordConnectionInfo(sessionOptions.HostName, sessionOptions.PortNumber, sessionOptions.UserName ?? string.Empty, sessionOptions.Password ?? string.Empty);
            if (sessionOptions.Timeout > TimeSpan.Zero)
                info.Timeout = sessionOptions.Timeout;
            return info;
        }

        private static string FormatFingerprint(HostKeyEventArgs e, string algorithm)
        {
            string value = string.Equals(algorithm, "MD5", StringComparison.OrdinalIgnoreCase) ? e.FingerPrintMD5 : e.FingerPrintSHA256;
            return e.HostKeyName + " " + e.KeyLength + " " + value;
        }

        private static bool IsKnownHostKey(string fingerprints, HostKeyEventArgs e)
        {
            if (string.IsNullOrEmpty(fingerprints))
                return false;
            return fingerprints.Split(';')
                .Select(f => f.Trim().Split(' ').Last())
                .Any(f => f.TrimEnd('=') == e.FingerPrintSHA256.TrimEnd('=') || string.Equals(f, e.FingerPrintMD5, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Turns SSH.NET's errors into the server errors WinSCP reports.
        /// </summary>
        private static T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (SftpPathNotFoundException ex)
            {
                throw new SessionRemoteException("No such file or directory", ex);
            }
            catch (SftpPermissionDeniedException ex)
            {
                throw new SessionRemoteException("Permission denied", ex);
            }
            catch (SshException ex)
            {
                throw new SessionRemoteException(ex.Message, ex);
            }
        }

        private static void Run(Action action)
        {
            Run<object>(() => { action(); return null; });
        }
    }
}
