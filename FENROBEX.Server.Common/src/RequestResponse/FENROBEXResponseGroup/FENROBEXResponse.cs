using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.ServiceModel;

using System.Xml;

namespace FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup
{
    [DataContract]
    #region Documentation
    /// <summary>
    /// 
    /// Response to a <see cref="FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup.FENROBEXRequest"/>.
    /// 
    /// XML Template:
    /// 
    /// <code>
    /// 
    ///<?xml version="1.0" encoding="utf-8" ?>
    ///<FENROBEXResponse RequestID="63ec2d66-9d88-477f-bde1-d358fd942dac" RequestTag="Tag for you to recognize answer..." Version="1.0.0.0">
    ///    <Header>
    ///        <ServerInfo Timestamp="2006-08-05T23:13:21.1475143+02:00" RealTimePerspective="False" ServerID="30031f9a-7780-4e56-88d7-b49802efe431"
    ///                    ServerName="51cf881b-0bc6-44bf-87e1-f04b7b6e0a69-UW20_CD" ServerSoftwareVersion="3.0.0.8" CanvasName="moja testna tabla" />
    ///    </Header>
    ///    <ResponseItems>
    ///        <ResponseItem StatusCode="200" StatusMessage="Ok" StatusDetail="Bla bla bla">
    ///            <Body>
    ///                <StatusResponse>
    ///                    <Status Name="CpuTemp">69</Status>
    ///                    <Status Name="DataPollingRate">120</Status>
    ///                 </StatusResponse>
    ///            </Body>
    ///        </ResponseItem>
    ///        <ResponseItem StatusCode="404" StatusMessage="Not found" StatusDetail="Ble ble ble">
    ///        </ResponseItem>
    ///    </ResponseItems>
    ///</FENROBEXResponse>
    ///
    /// </code>
    /// 
    /// </summary>
    #endregion
    public sealed class FENROBEXResponse
    {
        #region Private Fields

        private Guid _RequestID;
        private string _RequestTag;

        private List<ResponseItem> _ResponseItems;
        private ServerInfo _ServerInfo;

        #endregion

        #region Constructors
        
        public FENROBEXResponse()
        {
            _ServerInfo = new ServerInfo();
            _ResponseItems = new List<ResponseItem>();
        }

        #endregion

        #region Public Properties

        [DataMember]
        public Guid RequestID
        {
            get { return _RequestID; }
            set { _RequestID = value; }
        }

        [DataMember]
        public string RequestTag
        {
            get { return _RequestTag; }
            set { _RequestTag = value; }
        }

        [DataMember]
        public List<ResponseItem> ResponseItems
        {
            get { return _ResponseItems; }
            // The private setter lets DataContract deserialization assign the list.
            private set { _ResponseItems = value; }
        }

        [DataMember]
        public ServerInfo ServerInfo
        {
            get { return _ServerInfo; }
            private set { _ServerInfo = value; }
        }

        #endregion

        #region Public Methods

        public string ToXml()
        {
            StringBuilder sb = new StringBuilder();

            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.Encoding = System.Text.Encoding.UTF8;
            // Fragment mode writes no XML declaration, so output starts at the FENROBEXResponse
            // element. Encoding has no effect when the target is a StringBuilder.
            xmlSettings.ConformanceLevel = ConformanceLevel.Fragment;
            using (XmlWriter xmlWriter = XmlWriter.Create(sb, xmlSettings))
            {
                xmlWriter.WriteStartElement("FENROBEXResponse");

                // RequestID is always written. It is Guid.Empty when never set.
                xmlWriter.WriteAttributeString("RequestID", _RequestID.ToString());

                // RequestTag is omitted when null or empty.
                if (!string.IsNullOrEmpty(_RequestTag))
                    xmlWriter.WriteAttributeString("RequestTag", _RequestTag);

                xmlWriter.WriteAttributeString("Version", "1.0.0.0");

                //Write response header
                xmlWriter.WriteStartElement("Header");
                _ServerInfo.ToXml(xmlWriter);
                xmlWriter.WriteEndElement();

                // The ResponseItems element is omitted entirely when there are no items.
                if (_ResponseItems.Count > 0)
                {
                    xmlWriter.WriteStartElement("ResponseItems");
                    foreach (ResponseItem item in _ResponseItems)
                    {
                        item.ToXml(xmlWriter);
                    }
                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteEndElement();
                // Close flushes pending output into sb before it is read.
                xmlWriter.Close();
            }

            return sb.ToString();
        }

        #endregion
    }
}
