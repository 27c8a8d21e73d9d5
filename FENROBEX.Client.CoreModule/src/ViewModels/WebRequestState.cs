using System;
using System.IO;
using System.Net;

namespace FENROBEX.Client.CoreModule.ViewModels
{
    /// <summary>
    /// State handed through the asynchronous download calls of DownloadNewVersionViewModel: the
    /// request and its response (typed by the HTTP and FTP subclasses), the read buffer, the byte
    /// counts and the callbacks.
    /// </summary>
    public abstract class WebRequestState
    {
        public int bytesRead;
        public long totalBytes;
        public byte[] bufferRead;
        public Uri fileURI;
        public string FTPMethod;
        public DateTime transferStart;
        public Stream streamResponse;
        public DownloadNewVersionViewModel.ProgressDelegate progCB;
        public DownloadNewVersionViewModel.DoneDelegate doneCB;
        public DownloadNewVersionViewModel.ResponseInfoDelegate respInfoCB;

        public abstract WebRequest request { get; set; }

        public abstract WebResponse response { get; set; }

        protected WebRequestState(int buffSize)
        {
            bytesRead = 0;
            bufferRead = new byte[buffSize];
            streamResponse = null;
        }
    }
}
