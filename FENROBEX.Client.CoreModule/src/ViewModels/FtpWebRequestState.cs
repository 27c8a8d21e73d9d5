/*
 * Narrows the request and response held by WebRequestState to FtpWebRequest and FtpWebResponse in
 * typed fields; the setters cast, so assigning any other WebRequest or WebResponse type throws
 * InvalidCastException.
 */
using System.Net;

namespace FENROBEX.Client.CoreModule.ViewModels
{
    public class FtpWebRequestState : WebRequestState
    {
        private FtpWebRequest _request;
        private FtpWebResponse _response;

        public override WebRequest request
        {
            get { return _request; }
            set { _request = (FtpWebRequest)value; }
        }

        public override WebResponse response
        {
            get { return _response; }
            set { _response = (FtpWebResponse)value; }
        }

        public FtpWebRequestState(int buffSize) : base(buffSize) { }
    }
}
