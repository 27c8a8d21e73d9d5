/*
 * Carries one component's answer to a request item and writes it as a ResponseItem XML element.
 * MakeErrorResponseItem builds an item whose payload is an ErrorResponse and, when the originating
 * RequestItem is given, echoes its index and tag so the answer can be matched to its request.
 * ToXml emits each header field as an attribute only when it has a value, then lets the payload
 * write itself. The KnownType list covers the concrete responses the IResponse-typed ResponseData
 * may hold during data-contract serialization.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.RequestResponse.Common;

namespace FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup
{
    [DataContract]
    [KnownType(typeof(Node.NodeGetParametersResponse))]
    [KnownType(typeof(Site.SiteGetParametersResponse))]
    [KnownType(typeof(Server.ServerGetParametersResponse))]
    [KnownType(typeof(Node.NodeSetParametersResponse))]
    [KnownType(typeof(Site.SiteSetParametersResponse))]
    [KnownType(typeof(Server.ServerSetParametersResponse))]
    [KnownType(typeof(Node.NodeOperationResponse))]
    [KnownType(typeof(Node.PQZIPGetFileResponse))]
    [KnownType(typeof(Site.SiteOperationResponse))]
    [KnownType(typeof(Server.ServerOperationResponse))]
    [KnownType(typeof(Server.ServerGetNotificationResponse))]
    [KnownType(typeof(Server.ServerGetLogResponse))]
    [KnownType(typeof(Server.ServerNodeGetLogResponse))]
    [KnownType(typeof(Server.ServerSiteGetLogResponse))]
    [KnownType(typeof(Manager.ManagerOperationResponse))]
    [KnownType(typeof(Manager.ManagerGetParametersResponse))]
    public class ResponseItem
    {
        private string _Component;
        private Version _ComponentVersion;

        private string _RequestItemTag;
        /// <summary>
        /// Nullable so that a response with no known request item, as when MakeErrorResponseItem
        /// gets a null RequestItem, leaves out the RequestItemIndex attribute instead of writing 0.
        /// </summary>
        private int? _RequestItemIndex;

        private IResponse _ResponseData;

        public static ResponseItem MakeErrorResponseItem(string ErrorType, string ErrorMessage, string Component, FENROBEXRequestGroup.RequestItem RequestItem)
        {
            ResponseItem oResponse = new ResponseItem();
            oResponse.Component = Component;
            // The version stamped here is the shared FENROBEXGlobal.Version, whatever component is
            // named.
            oResponse.ComponentVersion = FENROBEXGlobal.Version;

            if (RequestItem != null)
            {
                oResponse.RequestItemIndex = RequestItem.RequestItemIndex;
                oResponse.RequestItemTag = RequestItem.RequestItemTag;
            }

            oResponse.ResponseData = new Common.ErrorResponse()
            {
                ErrorType = ErrorType,
                ErrorMessage = ErrorMessage
            };

            return oResponse;
        }

        [DataMember]
        public string Component
        {
            get
            {
                return _Component;
            }
            set
            {
                _Component = value;
            }

        }

        [DataMember]
        public Version ComponentVersion
        {
            get
            {
                return _ComponentVersion;
            }
            set
            {
                _ComponentVersion = value;
            }
        }


        [DataMember]
        public string RequestItemTag
        {
            get
            {
                return _RequestItemTag;
            }
            set
            {
                _RequestItemTag = value;
            }
        }


        [DataMember]
        public int? RequestItemIndex
        {
            get
            {
                return _RequestItemIndex;
            }
            set
            {
                _RequestItemIndex = value;
            }
        }


        [DataMember]
        public IResponse ResponseData
        {
            get
            {
                return _ResponseData;
            }
            set
            {
                _ResponseData = value;
            }
        }

        internal void ToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("ResponseItem");

            // Null and empty strings are both treated as absent, so an empty Component never
            // appears as an attribute.
            if (!string.IsNullOrEmpty(_Component))
            {
                Writer.WriteAttributeString("Component", _Component);
            }

            if (_ComponentVersion != null)
            {
                Writer.WriteAttributeString("ComponentVersion", _ComponentVersion.ToString());
            }

            if (!string.IsNullOrEmpty(_RequestItemTag))
            {
                Writer.WriteAttributeString("RequestItemTag", _RequestItemTag);
            }

            if (_RequestItemIndex.HasValue)
            {
                // Index 3, for example, is written as RequestItemIndex="3".
                Writer.WriteAttributeString("RequestItemIndex", _RequestItemIndex.Value.ToString());
            }

            // Payloads implementing IXmlResponse write their own elements; any other payload's
            // ToString text goes out through WriteRaw unescaped, so it must already be well-formed
            // XML. A null payload fails this test and its ToString call throws
            // NullReferenceException.
            if (_ResponseData is IXmlResponse)
            {
                ((IXmlResponse)_ResponseData).ToXml(Writer);
            }
            else
            {
                Writer.WriteRaw(_ResponseData.ToString());
            }

            // Closes only the ResponseItem element; the writer itself stays open for the caller.
            Writer.WriteEndElement();
        }
    }
}
