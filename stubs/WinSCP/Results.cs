// Stand-in for WinSCP's .NET assembly (WinSCPnet), which no package registry serves: listing and
// transfer results as SFTPClient reads them.
using System;
using System.Collections.Generic;

namespace WinSCP
{
    public class SessionException : Exception
    {
        public SessionException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    /// <summary>
    /// An error the server reported (access denied, no such file, host key mismatch, network error).
    /// </summary>
    public class SessionRemoteException : SessionException
    {
        public SessionRemoteException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public sealed class RemoteFileInfo
    {
        public string FullName { get; internal set; }
        public DateTime LastWriteTime { get; internal set; }
        public bool IsDirectory { get; internal set; }
    }

    public sealed class RemoteDirectoryInfo
    {
        public IList<RemoteFileInfo> Files { get; } = new List<RemoteFileInfo>();
    }

    /// <summary>
    /// GetFiles and PutFiles do not throw on a failed transfer; Check() throws its first failure.
    /// </summary>
    public sealed class TransferOperationResult
    {
        internal List<SessionRemoteException> Failures { get; } = new List<SessionRemoteException>();

        public bool IsSuccess => Failures.Count == 0;

        public void Check()
        {
            if (Failures.Count > 0)
                throw Failures[0];
        }
    }
}
