/*
 * Holds the list of parameters a client asks the server for and fills it from XML. The generic
 * class keeps parameters of any type, and LoadFromXmlNode accepts text as strings or as enum
 * member names. The non-generic subclass fixes the type to string and adds FromXmlNode, which
 * creates a request with an empty ID and loads it. Each parameter loaded from XML appears once, in
 * the order first met.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml;

using FENROBEX.Server.Common.Xml;



namespace FENROBEX.Server.Common.RequestResponse.Common
{
    // The KnownType list lets the data-contract serializer accept these derived request, enum and
    // list types where a base or object type is declared.
    [KnownType(typeof(Node.NodeGetParametersRequest))]
    [KnownType(typeof(GetParametersRequest))]
    [KnownType(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadMode))]
    [KnownType(typeof(Server.ServerGetParametersRequest))]
    [KnownType(typeof(Manager.ManagerGetParametersRequest))]
    [KnownType(typeof(List<FENROBEX.Server.Common.Server.ServerOperation>))]
    [DataContract]
    [KnownType(typeof(RequestResponse.Site.SiteGetParametersRequest))]
    [KnownType(typeof(Server.ServerGetDefaultParametersRequest))]
    [KnownType(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadDirectionType))]
    [KnownType(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.FTPProtocolMode))]
    [KnownType(typeof(FENROBEX.Server.Common.Node.DataCoordinator.ParsingDirectionType))]
    [KnownType(typeof(List<FENROBEX.Server.Common.Reports.ReportInfo>))]
    #region Documentation
    /// <summary>
    /// 
    /// Set of parameters specified by the "Parameters" element. Parameters are then processed by the server and all processed data are returned in the <see cref="FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup.FENROBEXResponse"/> object.
    /// 
    /// XML template:
    /// 
    /// <code>
    /// 
    /// <?xml version="1.0" encoding="utf-8" ?>
    /// <FENROBEXRequest RequestID="63ec2d66-9d88-477f-bde1-d358fd942dac" RequestTag="Tag for you to recognize answer..." Version="1.0.0.0">
    ///     <RequestHeader>
    ///         <UserName>sss</UserName>
    ///         <Password>sss</Password>
    ///         <ClientInfo ClientName="PermanentSubscriber" ClientVersion="1.0.0.0" Culture="en-US" />
    ///     </RequestHeader>
    ///     <GetParametersRequest Version="1.0.0.0">
    ///         <Parameters>
    ///             <Parameter>TIME</Parameter>
    ///             <Parameter>Values of Un3</Parameter>
    ///         </Parameters>
    ///     </GetParametersRequest>
    /// </FENROBEXRequest>
    /// 
    /// </code>
    /// 
    /// </summary>
    #endregion
    public class GetParametersRequest<TStatusParameter> : BaseRequest
    {
        #region Private Fields

        private List<TStatusParameter> _Parameters;

        #endregion


        #region Constructors

        /// <summary>
        /// The list starts empty; AddParameter appends without checking for duplicates, unlike the
        /// XML loader.
        /// </summary>
        public GetParametersRequest(Guid ID)
            : base(ID)
        {
            _Parameters = new List<TStatusParameter>();
        }

        #endregion


        #region Public Properties

        [DataMember]
        public List<TStatusParameter> Parameters
        {
            get { return _Parameters; }
            private set { _Parameters = value; }
        }

        #endregion


        #region Public Methods

        public void AddParameter(TStatusParameter Parameter)
        {
            _Parameters.Add(Parameter);
        }

        #endregion


        #region Non-Public Methods

        protected void LoadFromXmlNode(XmlNode xmlNode)
        {
            #region Check the Version
            string version = xmlNode.GetAttribute("Version");
            if (string.IsNullOrEmpty(version))
                throw new InvalidXmlFormatException("Version attribute missing");

            // The unsupported-version exception is thrown inside this try, so the catch below
            // rewraps it; callers then see the syntax message, with the original as the inner
            // exception.
            try
            {
                Version v = new Version(version);

                // Version compares all four parts, so 1.0 without build and revision does not
                // equal 1.0.0.0.
                if (v != new Version(1, 0, 0, 0))
                    throw new InvalidXmlFormatException("Version not supported");
            }
            catch (Exception ex)
            {
                throw new InvalidXmlFormatException("Invalid syntax in Version attribute", ex);
            }
            #endregion

            XmlNode parametersNode = xmlNode.GetFirstNode("Parameters");

            if (parametersNode == null)
            {
                throw new InvalidXmlFormatException("No Parameters were defined in the request");
            }

            string s;
            TStatusParameter parameter;
            foreach (XmlNode parameterNode in parametersNode.GetNodes("Parameter"))
            {
                s = parameterNode.InnerText;

                if (string.IsNullOrEmpty(s))
                {
                    throw new InvalidXmlFormatException("Parameter is empty");
                }

                // For string parameters the text is kept as it is, and Contains makes a repeated
                // name, such as TIME listed twice, add only one entry.
                if (typeof(TStatusParameter) == typeof(string))
                {
                    if (!_Parameters.Contains((TStatusParameter)Convert.ChangeType(s, typeof(TStatusParameter))))
                    {
                        _Parameters.Add((TStatusParameter)Convert.ChangeType(s, typeof(TStatusParameter)));
                    }
                }
                else if (typeof(TStatusParameter).IsEnum && Enum.IsDefined(typeof(TStatusParameter), s))
                {
                    // Enum.IsDefined matches names case-sensitively, so the text must be a
                    // declared member name; an enum type with an undefined name falls to the
                    // NotSupportedException branch.
                    parameter = (TStatusParameter)Enum.Parse(typeof(TStatusParameter), s);

                    if (!_Parameters.Contains(parameter))
                    {
                        _Parameters.Add(parameter);
                    }
                }
                else
                {
                    throw new NotSupportedException();
                }
            }

            // Reached with an empty list when Parameters has no Parameter children, because the
            // loop above never runs.
            if (_Parameters.Count == 0)
            {
                throw new InvalidXmlFormatException("No Parameters were defined in the request");
            }
        }

        #endregion
    }

    [DataContract]
    public class GetParametersRequest : GetParametersRequest<string>
    {
        #region Constructors

        public GetParametersRequest(Guid ID)
            : base(ID)
        {
        }

        #endregion


        #region Static Methods

        /// <summary>
        /// Creates the request with Guid.Empty as its ID and fills it from the node; exceptions
        /// from LoadFromXmlNode pass through unchanged.
        /// </summary>
        public static GetParametersRequest FromXmlNode(XmlNode xmlNode)
        {
            GetParametersRequest request = new GetParametersRequest(Guid.Empty);

            request.LoadFromXmlNode(xmlNode);

            return request;
        }

        #endregion
    }
}
