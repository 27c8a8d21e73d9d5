/*
 * Runs an HttpListener on a given port for any host name, answers each request with a fixed UTF-8
 * "OK!" body, and passes the URL and raw request body to BurstDelegate. Start registers both
 * prefixes, starts listening and queues Run on the thread pool. Run blocks on GetContext and hands
 * each context to SendRequest on another pool thread, so BurstDelegate may be called from several
 * threads at once. Requests whose URL contains KEEP_ALIVE_SIGNATURE get the same reply but are not
 * passed on. Stop ends listening, and Run's loop then exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;
using System.IO;

namespace FENROBEX.Server.EmbededGateway
{
    public class G5HttpServer
    {
        private HttpListener _listener;

        private const String REQUEST_PREFIX_PATTERN = "http://*:{0}/";
        private const String KEEP_ALIVE_PREFIX_PATTERN = "http://*:{0}/rpqz/kalive/";
        private const String KEEP_ALIVE_SIGNATURE = "rpqz/kalive";

        /// <summary>
        /// Set this before Start, because SendRequest invokes it for every request that is not
        /// keep-alive.
        /// </summary>
        public Action<String, Byte[]> BurstDelegate { get; set; }

        public G5HttpServer()
        {
            this._listener = new HttpListener();
        }

        public void Start(Int32 port)
        {
            this._listener.Prefixes.Add(String.Format(REQUEST_PREFIX_PATTERN, port));
            this._listener.Prefixes.Add(String.Format(KEEP_ALIVE_PREFIX_PATTERN, port));
            this._listener.Start();
            ThreadPool.QueueUserWorkItem(Run);
        }
        public void Stop()
        {
            this._listener.Prefixes.Clear();
            this._listener.Stop();
        }
        private void Run(object o)
        {
            while (this._listener.IsListening)
            {
                try
                {
                    // GetContext blocks until a request arrives and throws once the listener is
                    // stopped. The catches below return control to the loop, which then rechecks
                    // IsListening and ends.
                    var context = this._listener.GetContext();
                    ThreadPool.QueueUserWorkItem(SendRequest, context);
                }
                catch (HttpListenerException)
                {

                }
                catch (Exception)
                {

                }
            }
        }

        private void SendRequest(object obj)
        {
            var context = obj as HttpListenerContext;

            if (context != null)
            {
                var url = context.Request.Url.ToString();
                var bytes = ReadRequest(context);
                // The reply is written and closed before BurstDelegate runs, so the client does
                // not wait for the processing.
                SendApproval(context);
                if (!IsKeepAlive(url))
                {
                    this.BurstDelegate.Invoke(url, bytes);
                }
            }
        }

        private Boolean IsKeepAlive(String url)
        {
            return url.Contains(KEEP_ALIVE_SIGNATURE);
        }

        private static void SendApproval(HttpListenerContext context)
        {
            var outMess = "OK!";
            var bytes = Encoding.UTF8.GetBytes(outMess);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        private static Byte[] ReadRequest(HttpListenerContext context)
        {
            Byte[] packet;

            using (var ms = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(ms);
                packet = ms.ToArray();
            }

            return packet;
        }
        
    }
}
