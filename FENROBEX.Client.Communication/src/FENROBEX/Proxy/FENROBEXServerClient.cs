/*
 * Turns typed requests into server calls and turns every outcome into a response paired with a
 * PQZStatus. For the main request, the workspace's protocol setting decides whether the message is
 * written as XML text or as a binary stream; the reply is then read back and parsed into a
 * response. The identify request always travels as XML. Exceptions inside the call are logged and
 * mapped to TIME_OUT or ServerNotFound, and for identify calls the server's reported running
 * status can downgrade an OK result. The second part of the partial class holds plain pass-through
 * methods to the WCF channel.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZxml;
using System;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.PQZBinary;
using System.IO;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common;
using FENROBEX.Client.Communication.Interfaces;
using System.Threading.Tasks;

namespace FENROBEX.Client.Communication.FENROBEX.Proxy
{
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class FENROBEXServerClient : global::System.ServiceModel.ClientBase<IPQSServer>, IPQSServer, IServerProxy
    {
        /// <summary>
        /// Blocking identify call. Example: a reply whose Status is DatabaseDisconnected comes back
        /// with ServerDBNotAvailable, while a timeout comes back as a null response with TIME_OUT.
        /// </summary>
        public FENROBEXResultStatusPair<IdentifyResponse> IdentifyRequest(IdentifyRequest request)
        {
            IdentifyResponse response = null;
            PQZStatus status = PQZStatus.OK;
            // Records whether a catch ran. The running-status mapping below may read response only
            // when the call and the parse succeeded, because response stays null otherwise.
            bool isException = false;
            try
            {
                var rQ =PQZxmlWriter.WriteMessageIdentify(request, true);
                // The identify operation takes no arguments. The reply XML is parsed and cast with
                // as, so a message of another type yields null.
                response = PQZxmlReader.ReadIdentifyMessage(this.IdentifyRequestXML()) as IdentifyResponse;
            }
            catch (TimeoutException ex)
            {
                // Only a timeout gets its own status; every other failure below is reported as
                // ServerNotFound.
                status = PQZStatus.TIME_OUT;
                UILoggerUtils.LogException(ex, false);
                isException = true;
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, false);
                isException = true;
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, false);
                isException = true;
            }
            catch (Exception ex)
            {
                // The catch-all keeps any other error, such as a parse failure, from reaching the
                // caller.
                status = PQZStatus.ServerNotFound;
                isException = true;
                UILoggerUtils.LogException(ex, false);
            }
            if (!isException)
            {
                // Only two kinds of server state change the outcome. Any other Status leaves OK in
                // place, and the reply is returned either way.
                switch (response.Status)
                {
                    case RunningStatus.DatabaseDisconnected:
                        status = PQZStatus.ServerDBNotAvailable;
                        break;

                    // Authority and account problems are reported the same way as an unreachable
                    // server.
                    case RunningStatus.InsufficientAuthority:
                    case RunningStatus.InvalidAccountInfo:
                        status = PQZStatus.ServerNotFound;
                        break;
                }
            }

            return new FENROBEXResultStatusPair<IdentifyResponse>(response, status);
        }

        /// <summary>
        /// Async form of IdentifyRequest with the same status mapping. It also maps
        /// SecurityNegotiationException, and it logs with true instead of false.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IdentifyResponse>> IdentifyRequestAsync(IdentifyRequest request)
        {
            IdentifyResponse response = null;
            PQZStatus status = PQZStatus.OK;
            // Starts true and is cleared only after the reply is parsed, so any exception leaves
            // it set without each catch having to set it.
            bool isException = true;
            try
            {
                // Awaiting the channel task is what makes WCF faults surface here, inside the try.
                var xmlString = await this.IdentifyRequestXMLAsync();
                response = PQZxmlReader.ReadIdentifyMessage(xmlString) as IdentifyResponse;
                isException = false;
            }
            catch (TimeoutException ex)
            {
                status = PQZStatus.TIME_OUT;
                UILoggerUtils.LogException(ex, true);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, true);
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, true);
            }
            catch (System.ServiceModel.Security.SecurityNegotiationException ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, true);
            }
            catch (Exception ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, true);
            }
            if (!isException)
            {
                switch (response.Status)
                {
                    case RunningStatus.DatabaseDisconnected:
                        status = PQZStatus.ServerDBNotAvailable;
                        break;

                    case RunningStatus.InsufficientAuthority:
                    case RunningStatus.InvalidAccountInfo:
                        status = PQZStatus.ServerNotFound;
                        break;
                }
            }

            return new FENROBEXResultStatusPair<IdentifyResponse>(response, status);
        }

        /// <summary>
        /// Blocking request. Every exception is thrown before response is assigned, so any status
        /// other than OK comes with a null response.
        /// </summary>
        public FENROBEXResultStatusPair<FENROBEXResponse> Request(FENROBEXRequest request)
        {
            FENROBEXResponse response = null;
            PQZStatus status = PQZStatus.OK;
            try
            {
                // The protocol is read from the shared workspace on every call, so changing it
                // affects the very next request.
                if(FENROBEXClientWorkspace.Instance.ProtocolType == ProtocolType.XML)
                {
                    var requestXml =PQZxmlWriter.WriteMessage(request, true);
                    // Serializes the request to XML and waits for the reply on the calling thread
                    // before parsing it.
                    response = (FENROBEXResponse)PQZxmlReader.ReadMessage(this.RequestXMLAsync(requestXml).Result);
                }
                else
                {
                    // Binary path: the encoded request is wrapped in a MemoryStream because the
                    // channel operation takes a stream.
                    var bufferArray = PQZBinaryWriter.WriteMessage(request);
                    Stream stream = null;
                    using (var ms = new MemoryStream(bufferArray))
                    {
                        //响应的结果信息
                        stream = this.RequestBinaryAsync(ms).Result;
                    }
                    // The reply stream is copied into memory so the binary reader gets the whole
                    // message as one array. The using disposes the reply stream afterwards.
                    byte[] binaryArray = null;
                    using (stream)
                    {
                        using (var ms = new MemoryStream())
                        {
                            stream.CopyTo(ms);
                            binaryArray = ms.ToArray();
                        }
                    }
                    response = (FENROBEXResponse)PQZBinaryReader.ReadMessage(binaryArray);
                }
                
            }
            catch (TimeoutException ex)
            {
                status = PQZStatus.TIME_OUT;
                UILoggerUtils.LogException(ex, false);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, false);
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, false);
            }
            catch (Exception ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, false);
            }

            return new FENROBEXResultStatusPair<FENROBEXResponse>(response, status);
        }

        /// <summary>
        /// Awaiting form of Request that calls the Task-prefixed operations rather than the ones
        /// Request uses. Statuses map the same way, plus SecurityNegotiationException.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<FENROBEXResponse>> RequestAsync(FENROBEXRequest request)
        {
            FENROBEXResponse response = null;
            PQZStatus status = PQZStatus.OK;
            try
            {
                if (FENROBEXClientWorkspace.Instance.ProtocolType == ProtocolType.XML)
                {
                    var requestXml = PQZxmlWriter.WriteMessage(request, true);

                    // Awaited, so channel exceptions are raised inside the try and mapped by the
                    // catches below.
                    var responseXml = await this.TaskRequestXMLAsync(requestXml);
                    response = (FENROBEXResponse)PQZxmlReader.ReadMessage(responseXml);
                }
                else
                {
                    //首先转换，存入到流中
                    var bufferArray = PQZBinaryWriter.WriteMessage(request);
                    Stream targetStream = null;
                    byte[] binaryArray = null;
                    // The request stream is disposed once the awaited call has returned.
                    using (var ms = new MemoryStream(bufferArray))
                    {
                        //响应的结果信息
                        targetStream = await this.TaskRequestBinaryAsync(ms);
                    }
                    // Buffers the whole reply before parsing, so the reply must fit in memory.
                    using (var ms = new MemoryStream())
                    {
                        targetStream.CopyTo(ms);
                        binaryArray = ms.ToArray();
                    }
                    response = (FENROBEXResponse)PQZBinaryReader.ReadMessage(binaryArray);
                }
                
            }
            catch (TimeoutException ex)
            {
                status = PQZStatus.TIME_OUT;
                UILoggerUtils.LogException(ex, true);
            }
            catch (System.ServiceModel.EndpointNotFoundException ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, true);
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, true);
            }
            catch (System.ServiceModel.Security.SecurityNegotiationException ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, true);
            }
            catch (Exception ex)
            {
                status = PQZStatus.ServerNotFound;
                UILoggerUtils.LogException(ex, true);
            }

            return new FENROBEXResultStatusPair<FENROBEXResponse>(response, status);
        }

        /// <summary>
        /// 关闭客户端
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                // Faulted channels are aborted because Close on a faulted WCF channel throws. A
                // channel that is already Closed is left alone, and any other state is closed
                // gracefully.
                if (this.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    this.Abort();
                }
                else if (this.State != System.ServiceModel.CommunicationState.Closed)
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Failures while closing, such as a timeout, are only logged, so callers can call
                // this unconditionally.
                UILoggerUtils.LogException(ex, false);
            }
        }
    }
    #region Do not care about these Methods

    /// <remarks/>
    public partial class FENROBEXServerClient : global::System.ServiceModel.ClientBase<IPQSServer>, IPQSServer
    {
        /// <remarks/>
        public FENROBEXServerClient()
        {
        }

        /// <remarks/>
        public FENROBEXServerClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {
        }

        /// <remarks/>
        public FENROBEXServerClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <remarks/>
        public FENROBEXServerClient(string endpointConfigurationName, global::System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <remarks/>
        public FENROBEXServerClient(global::System.ServiceModel.Channels.Binding binding, global::System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        /// <remarks/>
        public string IdentifyRequestXML()
        {
            // This and the other pass-throughs here forward to the channel with no error handling,
            // so WCF exceptions reach whoever calls them directly.
            return base.Channel.IdentifyRequestXML();
        }

        /// <remarks/>
        public global::System.Threading.Tasks.Task<string> IdentifyRequestXMLAsync()
        {
            return base.Channel.IdentifyRequestXMLAsync();
        }

        /// <remarks/>
        public string RequestXML(string request)
        {
            return base.Channel.RequestXML(request);
        }

        /// <remarks/>
        public global::System.Threading.Tasks.Task<string> RequestXMLAsync(string request)
        {
            return base.Channel.RequestXMLAsync(request);
        }

        /// <remarks/>
        public System.IO.Stream RequestBinary(System.IO.Stream request)
        {
            return base.Channel.RequestBinary(request);
        }

        /// <remarks/>
        public global::System.Threading.Tasks.Task<System.IO.Stream> RequestBinaryAsync(System.IO.Stream request)
        {
            return base.Channel.RequestBinaryAsync(request);
        }


        /// <remarks/>
        public string TaskRequestXML(string request)
        {
            // Separate service operation from RequestXML; RequestAsync uses its async form.
            return base.Channel.TaskRequestXML(request);
        }

        /// <remarks/>
        public global::System.Threading.Tasks.Task<string> TaskRequestXMLAsync(string request)
        {
            return base.Channel.TaskRequestXMLAsync(request);
        }

        /// <remarks/>
        public System.IO.Stream TaskRequestBinary(System.IO.Stream request)
        {
            return base.Channel.TaskRequestBinary(request);
        }

        /// <remarks/>
        public global::System.Threading.Tasks.Task<System.IO.Stream> TaskRequestBinaryAsync(System.IO.Stream request)
        {
            return base.Channel.TaskRequestBinaryAsync(request);
        }
    }
    #endregion
}
