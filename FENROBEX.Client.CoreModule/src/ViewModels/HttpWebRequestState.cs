/*
 * Narrows the request and response held by WebRequestState to HttpWebRequest and HttpWebResponse
 * in typed fields; the setters cast, so assigning any other WebRequest or WebResponse type throws
 * InvalidCastException.
 */
using System.Net;

namespace FENROBEX.Client.CoreModule.ViewModels
{
    public class HttpWebRequestState : WebRequestState
    {
        private HttpWebRequest _request;
        private HttpWebResponse _response;

        public override WebRequest request
        {
            get { return _request; }
            set { _request = (HttpWebRequest)value; }
        }

        public override WebResponse response
        {
            get { return _response; }
            set { _response = (HttpWebResponse)value; }
        }

        public HttpWebRequestState(int buffSize) : base(buffSize) { }
    }
}
