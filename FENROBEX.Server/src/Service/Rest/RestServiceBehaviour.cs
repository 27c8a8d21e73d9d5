/*
 * Replaces WCF's web formatters so that web-invoke operations exchange plain strings.
 * TextResponseBehavior picks a formatter for each operation when the dispatcher is built, and
 * TextResponseBehaviorExtension lets configuration attach that behavior. For the chosen
 * operations, TextFormatter turns each request body into the string placed in the first parameter.
 * It writes each reply as raw UTF-8 text with a text/plain type, an empty Server header and a
 * wildcard Access-Control-Allow-Origin header. Synchronous operations returning Stream keep the
 * default reply formatter, wrapped by CustomStreamMesageFomatter only to blank the Server header.
 * TextBodyWriter supplies the reply body where the Mono raw message type is absent.
 */
using System;
using System.IdentityModel.Policy;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Text;
using System.Xml;

namespace FENROBEX.Server.Service.Rest
{
    /// <summary>
    /// Class that helps to avoid server header response over REST service calls
    /// </summary>
    public class CustomStreamMesageFomatter : IDispatchMessageFormatter
    {
        /// <summary>
        /// Formatter produced by the base WebHttpBehavior; both directions delegate to it, and only
        /// the reply is altered afterwards.
        /// </summary>
        private IDispatchMessageFormatter _defaultFormatter;

        public CustomStreamMesageFomatter(IDispatchMessageFormatter defaultFormatter)
        {
            _defaultFormatter = defaultFormatter;
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            _defaultFormatter.DeserializeRequest(message, parameters);
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {

            // The default formatter builds the reply first, so its body and other properties stay
            // as they are; only the HTTP response property is touched below.
            Message toSend =  _defaultFormatter.SerializeReply(messageVersion, parameters, result);
            
            object httpHeader;
            // If the default formatter already attached an HTTP response property, its Server
            // header is overwritten in place; otherwise a new property carrying just the empty
            // Server header is added, so the reply gets one either way.
            if (toSend.Properties.TryGetValue(
                HttpResponseMessageProperty.Name, out httpHeader))
            {
                (httpHeader as HttpResponseMessageProperty)
                    .Headers[HttpResponseHeader.Server] = "";
            } else
            {
                HttpResponseMessageProperty httpResponseProperty = new HttpResponseMessageProperty();
                httpResponseProperty.Headers[HttpResponseHeader.Server] = "";
                toSend.Properties.Add(HttpResponseMessageProperty.Name, httpResponseProperty);
            }

            return toSend;
        }
    }

    public class TextBodyWriter : BodyWriter
    {
        private object _content;
        /// <summary>
        /// base(true) marks the body as buffered, so the writer can be asked for its contents more
        /// than once.
        /// </summary>
        public TextBodyWriter(object content)
            : base(true)
        {
            _content = content;
        }

        /// <summary>
        /// Writes the content's ToString text as UTF-8 bytes, base64-encoded inside a Binary
        /// element; for example the string "hi" becomes the bytes 68 69 and the element text aGk=.
        /// </summary>
        protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
        {
            var rawData = Encoding.UTF8.GetBytes(_content.ToString());
            writer.WriteStartElement("Binary");
            writer.WriteBase64(rawData, 0, rawData.Length);
            writer.WriteEndElement();

        }
    }

    public class TextFormatter : IDispatchMessageFormatter
    {
        private OperationDescription _operation;
        private ServiceEndpoint _endpoint;
        const string CUSTOM_HEADER = "Access-Control-Allow-Origin";
        /// <summary>
        /// Resolved once per process; the nested type is looked up in the assembly that holds
        /// WebHttpBehavior, and where it is not found this is null and SerializeReply falls back to
        /// TextBodyWriter.
        /// </summary>
        private static readonly Type MonoRawMessage = typeof(WebHttpBehavior).Assembly.GetType("System.ServiceModel.Dispatcher.WebMessageFormatter+RawMessage");
        public TextFormatter(OperationDescription operation, ServiceEndpoint endpoint)
        {
            _operation = operation;
            _endpoint = endpoint;
        }

        /// <summary>
        /// Only parameters[0] is ever filled, so operations using this formatter take the request
        /// text as their first parameter and any further parameters stay as passed in.
        /// </summary>
        public void DeserializeRequest(Message message, object[] parameters)
        {
            // Any failure, such as a body that is not valid base64, is caught, leaving
            // parameters[0] unset rather than failing the call.
            try
            {
                // IdentifyRequestXML gets nothing from the body, and RequestJsonLicense receives
                // the whole message's ToString text instead of a decoded body.
                if (_operation.Name == "IdentifyRequestXML")
                {
                    return;
                }
                if (_operation.Name == "RequestJsonLicense")
                {
                    parameters[0] = message.ToString();
                    return;
                }
                // A raw body arrives wrapped in a Binary element; stepping into that wrapper, or a
                // root wrapper, leaves the reader on the text whose Value is decoded below.
                XmlDictionaryReader reader = message.GetReaderAtBodyContents();
                if (reader.Name == "Binary")
                {
                    reader.ReadStartElement("Binary");
                }
                else if (reader.Name == "root")
                {
                    reader.ReadStartElement("root");
                }

                string rawData;
                // The wrapper's text is base64-decoded, and StreamReader reads the bytes back as a
                // string using UTF-8 unless they begin with another encoding's byte order mark; a
                // body of aGk= yields "hi".
                using (var streamReader = new StreamReader(new MemoryStream(Convert.FromBase64String(reader.Value))))
                {
                    rawData = streamReader.ReadToEnd();
                }

                parameters[0] = rawData;
            }
            catch (Exception)
            {
                
            }
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            // Messages[1] is the reply message description, and its action names the outgoing
            // message.
            // Mono's web encoder writes a Raw body only from its own stream message (it casts to
            // WebMessageFormatter.RawMessage, which .NET doesn't have): the same UTF-8 bytes go in that one there.
            Message toSend = MonoRawMessage != null
                ? (Message)Activator.CreateInstance(MonoRawMessage, new MemoryStream(Encoding.UTF8.GetBytes(result.ToString())))
                : Message.CreateMessage(messageVersion, _operation.Messages[1].Action, new TextBodyWriter(result));

            // Tells the web encoder to write the body raw instead of as XML or JSON, so the client
            // receives only the UTF-8 text.
            toSend.Properties.Add("WebBodyFormatMessageProperty", new WebBodyFormatMessageProperty(WebContentFormat.Raw));

            // The indexer sets Content-Type and an empty Server header, while Add appends the
            // wildcard origin header that lets browser pages from any origin read the reply.
            HttpResponseMessageProperty prop = new HttpResponseMessageProperty();
            prop.Headers[HttpResponseHeader.ContentType] = "text/plain";
            prop.Headers[HttpResponseHeader.Server] = "";
            prop.Headers.Add(CUSTOM_HEADER, "*");
            toSend.Properties.Add(HttpResponseMessageProperty.Name, prop);

            return toSend;
        }
    }

    /// <summary>
    /// Swaps in TextFormatter only for operations carrying a WebInvokeAttribute, so operations
    /// without one keep the base formatters.
    /// </summary>
    public class TextResponseBehavior : WebHttpBehavior
    {
        // Mono's WCF has no OperationDescription.TaskMethod (its getter throws NotImplementedException
        // and it describes a Task-returning operation by its SyncMethod): read it as null there.
        private static System.Reflection.MethodInfo TaskMethodOf(OperationDescription operationDescription)
        {
            try
            {
                return operationDescription.TaskMethod;
            }
            catch (NotImplementedException)
            {
                return null;
            }
        }


        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            // FirstOrDefault returns null when the operation has no WebInvokeAttribute, which
            // sends it straight to the base formatter.
            var behavior = operationDescription.Behaviors.FirstOrDefault(b => b is WebInvokeAttribute);

            // The synchronous method is tested first; an operation with only a Task-based method
            // has no SyncMethod and is judged by its TaskMethod, read through TaskMethodOf so that
            // Mono yields null instead of throwing.
            if (behavior!=null && operationDescription.SyncMethod!=null && operationDescription.SyncMethod.ReturnParameter.ParameterType != typeof(Stream))
            {
                return new TextFormatter(operationDescription, endpoint);
            } else if (behavior !=null && TaskMethodOf(operationDescription)!=null && TaskMethodOf(operationDescription).ReturnParameter.ParameterType != typeof(Stream))
            {
                return new TextFormatter(operationDescription, endpoint);
            }
            // Operations returning Stream, and any without the attribute, use the standard request
            // formatter and keep WCF's own parameter binding.
            return base.GetRequestDispatchFormatter(operationDescription, endpoint);
        }

        protected override IDispatchMessageFormatter GetReplyDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {

            var behavior = operationDescription.Behaviors.FirstOrDefault(b => b is WebInvokeAttribute);

            // Void operations skip this branch because there is no result to write as text; of the
            // rest, Stream results keep the base formatter, wrapped only to blank the Server
            // header.
            if (behavior != null && operationDescription.SyncMethod != null && operationDescription.SyncMethod.ReturnParameter.ParameterType != typeof(void))
            {
                if (operationDescription.SyncMethod.ReturnParameter.ParameterType != typeof(Stream))
                    {
                    return new TextFormatter(operationDescription, endpoint);
                }
                else {
                    // Trying to remove inspectorMessage over Stream replies.
                    return new CustomStreamMesageFomatter(base.GetReplyDispatchFormatter(operationDescription, endpoint));

                }
            }
            else if(behavior != null && TaskMethodOf(operationDescription) !=null && TaskMethodOf(operationDescription).ReturnParameter.ParameterType !=typeof(void)  && TaskMethodOf(operationDescription).ReturnParameter.ParameterType!=typeof(Stream))
            {
                // Task-based operations are written as text when their return type is neither void
                // nor Stream; this branch has no Stream wrapper, so the other Task-based cases
                // reach the base formatter below unchanged.
                return new TextFormatter(operationDescription, endpoint);
            }
            return base.GetReplyDispatchFormatter(operationDescription, endpoint);
        }
    }

    public class TextResponseBehaviorExtension : BehaviorExtensionElement
    {
        /// <summary>
        /// Lets configuration register the behavior through a behavior extension; WCF calls
        /// CreateBehavior to obtain the TextResponseBehavior instance.
        /// </summary>
        public override Type BehaviorType
        {
            get { return typeof(TextResponseBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new TextResponseBehavior();
        }
    }
}
