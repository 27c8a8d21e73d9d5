/*
 * Implements IServerProxy over plain HTTP or HTTPS, using one HttpClient for the proxy's lifetime.
 * An identify request is a GET whose body is parsed as an XML identify message. Other requests are
 * serialized as XML or binary, depending on the workspace protocol type, and POSTed to the
 * matching endpoint. Both async methods catch exceptions and return them as a status in a
 * result/status pair, so callers check the status rather than catch. The synchronous methods block
 * on their async versions, and CloseConnection disposes the shared client.
 */
using FENROBEX.Client.Communication.Interfaces;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace FENROBEX.Client.Communication.FENROBEX.Proxy
{
    class RestClientProxy : IServerProxy
    {
        string _ip = string.Empty;

        /// <summary>
        /// A null timeout leaves the HttpClient default in place; a value applies to every request
        /// this proxy sends.
        /// </summary>
        public RestClientProxy(string ip, bool isHttps, TimeSpan? timeout)
        {
            _webClient = new HttpClient();
            _isHttps = isHttps;
            _ip = ip;
            _timeout = timeout;

            if (_timeout.HasValue)
                _webClient.Timeout = timeout.Value;
        }

        const string IDENTIFY_URL_PATTERN_HTTP = "http://{0}/rpqz/identify";
        const string REQUEST_BINARY_URL_PATTERN_HTTP = "http://{0}/rpqz/bin";
        const string REQUEST_XML_URL_PATTERN_HTTP = "http://{0}/rpqz/xml";

        const string IDENTIFY_URL_PATTERN_HTTPS = "https://{0}/rpqz/identify";
        const string REQUEST_BINARY_URL_PATTERN_HTTPS = "https://{0}/rpqz/bin";
        const string REQUEST_XML_URL_PATTERN_HTTPS = "https://{0}/rpqz/xml";

        #region Privates

        HttpClient _webClient;
        bool _isHttps;
        TimeSpan? _timeout;
        #endregion

        #region IPQSServerProxy Members

        /// <summary>
        /// Exceptions from Dispose are swallowed, and the HttpClient is not recreated, so this
        /// proxy cannot send again after this call.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                _webClient.Dispose();
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            CloseConnection();
        }

        public FENROBEXResultStatusPair<IdentifyResponse> IdentifyRequest(IdentifyRequest request)
        {
            // Blocks the caller until the async call finishes; failures are already turned into a
            // status inside, so this normally returns a pair rather than throwing.
            return IdentifyRequestAsync(request).Result;
        }

        public async Task<FENROBEXResultStatusPair<IdentifyResponse>> IdentifyRequestAsync(IdentifyRequest request)
        {
            PQZStatus status = PQZStatus.OK;
            IdentifyResponse response = null;

            try
            {

                string urlToSend;
                if (_isHttps)
                    urlToSend = string.Format(IDENTIFY_URL_PATTERN_HTTPS, _ip);
                else
                    urlToSend = string.Format(IDENTIFY_URL_PATTERN_HTTP, _ip);

                Uri uri = new Uri(urlToSend);

                var response1 = await _webClient.GetAsync(urlToSend);


                // A non-success HTTP status yields GeneralException with a null response, without
                // reading the body.
                if (response1 != null && response1.IsSuccessStatusCode)
                {
                    using (HttpContent content = response1.Content)
                    {
                        var resposeString = await content.ReadAsStringAsync();
                        // The "as" cast leaves response null, while status stays OK, if the reader
                        // returns some other message type.
                        response = PQZxmlReader.ReadIdentifyMessage(resposeString) as IdentifyResponse;
                    }
                }
                else
                {
                    status = PQZStatus.GeneralException;
                }

            }
            catch (TimeoutException ex)
            {
                UILoggerUtils.LogException(ex);
                status = PQZStatus.TIME_OUT;
            }
            catch (Exception ex)
            {
                status = PQZStatus.GeneralException;
                UILoggerUtils.LogException(ex);
            }

            return new FENROBEXResultStatusPair<IdentifyResponse>(response, status);
        }

        public FENROBEXResultStatusPair<FENROBEXResponse> Request(FENROBEXRequest request)
        {
            return RequestAsync(request).Result;
        }

        public async Task<FENROBEXResultStatusPair<FENROBEXResponse>> RequestAsync(FENROBEXRequest request)
        {
            FENROBEXResponse response = null;
            PQZStatus status = PQZStatus.OK;
            string uri = string.Empty;

            try
            {

                // The protocol is read from the global workspace on every call, so changing it
                // affects the next request without recreating the proxy.
                if (FENROBEXClientWorkspace.Instance.ProtocolType == ProtocolType.XML)
                {
                    var requestString = PQZxmlWriter.WriteMessage(request, true, null, false);
                    if (_isHttps)
                        uri = string.Format(REQUEST_XML_URL_PATTERN_HTTPS, _ip);
                    else
                        uri = string.Format(REQUEST_XML_URL_PATTERN_HTTP, _ip);

                    var responseString = await TaskRequestXMLAsync(requestString, uri);
                    // A failed POST throws inside TaskRequestXMLAsync, and a reply of another
                    // message type makes this cast throw; both reach the general catch and become
                    // GeneralException.
                    response = (FENROBEXResponse)PQZxmlReader.ReadMessage(responseString, null, false);
                }
                else
                {
                    var requestStream = PQZBinaryWriter.WriteMessage(request, null);
                    if (_isHttps)
                        uri = string.Format(REQUEST_BINARY_URL_PATTERN_HTTPS, _ip);
                    else
                        uri = string.Format(REQUEST_BINARY_URL_PATTERN_HTTP, _ip);
                    var responseStream = await TaskRequestBinaryAsync(requestStream, uri);
                    // Unlike the XML path, a failed POST does not throw here:
                    // TaskRequestBinaryAsync hands back null bytes, which are passed straight to
                    // the reader.
                    response = (FENROBEXResponse)PQZBinaryReader.ReadMessage(responseStream, null, false);
                }
            }
            catch (TimeoutException ex)
            {
                status = PQZStatus.TIME_OUT;
                UILoggerUtils.LogException(ex, true);
            }
            catch (Exception ex)
            {
                status = PQZStatus.GeneralException;
                UILoggerUtils.LogException(ex, true);
            }

            return new FENROBEXResultStatusPair<FENROBEXResponse>(response, status);
        }


        #endregion

        #region Privates

        /// <summary>
        /// Posts the raw bytes and returns the reply body, or null when the HTTP status is not a
        /// success.
        /// </summary>
        private async Task<byte[]> TaskRequestBinaryAsync(byte[] requestInBytes, string url)
        {
            byte[] byteArrayRes = null;

            var result = await _webClient.PostAsync(url, new ByteArrayContent(requestInBytes));

            if (result.IsSuccessStatusCode)
            {
                using (HttpContent content = result.Content)
                {
                    byteArrayRes = await content.ReadAsByteArrayAsync();
                }
            }
            return byteArrayRes;
        }

        /// <summary>
        /// Posts the XML text and returns the reply body; a non-success status throws instead of
        /// returning empty text.
        /// </summary>
        private async Task<string> TaskRequestXMLAsync(string requestString, string url)
        {
            string responseString = string.Empty;

            var result = await _webClient.PostAsync(url, new StringContent(requestString));

            if (result.IsSuccessStatusCode)
            {
                using (HttpContent content = result.Content)
                {
                    responseString = await content.ReadAsStringAsync();
                }
            }
            else
            {
                // The message is the status code name, for example "NotFound", and RequestAsync
                // logs it and reports GeneralException.
                throw new Exception(result.StatusCode.ToString());
            }
            return responseString;
        }
        #endregion
    }
}
