/*
 * Carries an error type and message, serializable both as a WCF data contract and, through
 * IXmlResponse, as an EventResponse element with ErrorType and ErrorMessage children.
 */
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Xml;

namespace FENROBEX.Server.Common.RequestResponse.Common
{
    [DataContract]
    public class ErrorResponse : IResponse, IXmlResponse
    {
        [DataMember] public string ErrorType;
        [DataMember] public string ErrorMessage;

        #region IXmlResponse Members

        void IXmlResponse.ToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("EventResponse");
            Writer.WriteElementString("ErrorType", ErrorType);
            Writer.WriteElementString("ErrorMessage", ErrorMessage);
            Writer.WriteEndElement();
        }

        #endregion
    }
}
