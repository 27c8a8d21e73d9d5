/*
 * A serializable response that maps keys of type TStatusParameter to untyped values and records
 * its creation time in UTC. Callers fill it with SetParameter and read it with TryGetParameter,
 * which casts back to the caller's type. The KnownType attributes name the runtime value types the
 * data contract serializer may meet in the object-valued dictionary. IXmlResponse.ToXml writes a
 * separate hand-built XML form that recurses into values which themselves implement IXmlResponse.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using FENROBEX.Server.Common.RequestResponse.Utils;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using System.ServiceModel;
using FENROBEX.Server.Common.RequestResponse.Common;
using System.Xml;
using System.Runtime.Serialization;


namespace FENROBEX.Server.Common.RequestResponse.Common
{
	// Any value type stored in Parameters that is not listed here, and is not otherwise known to
	// the serializer, makes data contract serialization of the response fail.
	[DataContract]
	[KnownType(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.ConnectionResult))]
	[KnownType(typeof(FENROBEX.Server.Common.RequestResponse.Node.NodeGetParametersResponse))]
	[KnownType(typeof(FENROBEX.Server.Common.RequestResponse.Site.SiteGetParametersResponse))]
	[KnownType(typeof(FENROBEX.Server.Common.RequestResponse.Manager.ManagerGetParametersResponse))]
	[KnownType(typeof(List<FENROBEX.Server.Common.Data.Event.EventCode>))]
	[KnownType(typeof(List<FENROBEX.Server.Common.Jobs.JobStatus>))]
	[KnownType(typeof(List<FENROBEX.Server.Common.RequestResponse.Utils.RequestComponentInfo>))]
	[KnownType(typeof(FENROBEX.Server.Common.RequestResponse.Server.ServerGetDefaultParametersResponse))]
	[KnownType(typeof(FENROBEX.Server.Common.SolsaVel.SolsaVelStatus))]
	[KnownType(typeof(FENROBEX.Server.Common.SolsaVel.SolsaVelType))]
	[KnownType(typeof(FENROBEX.Server.Common.Threading.BackgroundServiceHandler.BackgroundServiceStatus))]
	[KnownType(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.FileFetcherStatus))]
	[KnownType(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadMode))]
	[KnownType(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadDirectionType))]
	[KnownType(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.FTPProtocolMode))]
	[KnownType(typeof(FENROBEX.Server.Common.Node.DataCoordinator.DataCoordinatorStatus))]
	[KnownType(typeof(FENROBEX.Server.Common.Node.DataCoordinator.ParsingDirectionType))]
    [KnownType(typeof(DateTime))]
	[KnownType(typeof(object))]
    [KnownType(typeof(FENROBEX.DBFramework.DatabaseStatus))]
    [KnownType(typeof(FENROBEX.Server.Common.RequestResponse.Server.ServerGetParametersResponse))]
    [KnownType(typeof(List<FENROBEX.Server.Common.Reports.ReportInfo>))]
    [KnownType(typeof(FENROBEX.Server.Common.Data.Enums.JobTypeEnum[]))]
    [KnownType(typeof(bool[]))]
    [KnownType(typeof(List<string>))]
    [KnownType(typeof(Dictionary<int, string>))]
    [KnownType(typeof(System.Version))]
    [KnownType(typeof(List<FENROBEX.Server.Common.Server.ServerOperation>))]
    [KnownType(typeof(Dictionary<string, List<FENROBEX.Server.Common.Server.ServerOperation>>))]
    [KnownType(typeof(Dictionary<string, string>))]
    [KnownType(typeof(Dictionary<string, FENROBEX.Server.Common.Manager.ComponentDatabaseStatus>))]
    [KnownType(typeof(List<FENROBEX.Server.Common.Reports.ReportParameter>))]
    [KnownType(typeof(List<FENROBEX.Server.Common.Security.UserData>))]
	public class GetParametersResponse<TStatusParameter> : IResponse, IXmlResponse
	{
        // Keys must be non-null, since Dictionary rejects null keys; values may be null.
        private Dictionary<TStatusParameter, object> _Parameters;
		// Set in UTC at construction; the public setter on the DataMember below lets
		// deserialization restore the sender's time.
		private DateTime _ConstrcutionTime;

		public GetParametersResponse()
		{
            _Parameters = new Dictionary<TStatusParameter, object>();
			_ConstrcutionTime = DateTime.UtcNow;
		}

		
		[DataMember]
		public DateTime ConstrcutionTime
		{
			get { return _ConstrcutionTime; }
			set { _ConstrcutionTime = value; }
		}

		[DataMember]
        public Dictionary<TStatusParameter, object> Parameters
		{
			get { return _Parameters; }
			private set { _Parameters = value; }
		}

		// Adds the key or overwrites its previous value, so a repeated key keeps only the last
		// value.
		public void SetParameter(TStatusParameter Parameter, object Value)
		{
			_Parameters[Parameter] = Value;
		}

        // A missing key yields false and default(T). A present value is cast directly, so an int
        // stored and read as long throws InvalidCastException, and a stored null read as a value
        // type throws NullReferenceException.
        public bool TryGetParameter<T>(TStatusParameter Parameter, out T Value)
        {
            Object ValueObj;
            if (_Parameters.TryGetValue(Parameter, out ValueObj))
            {
                Value = (T)ValueObj;
                return true;
            }
            Value = default(T);
            return false;
        }

        // Writes a GetParametersResponse element holding the creation time as a tick count and,
        // only when the dictionary is not empty, a Parameters element with one Parameter element
        // per entry, named by the key's ToString.
        void IXmlResponse.ToXml(System.Xml.XmlWriter Writer)
        {
            Writer.WriteStartElement("GetParametersResponse");

            Writer.WriteElementString("ConstrcutionTime", _ConstrcutionTime.Ticks.ToString());

            if(_Parameters.Count > 0)
            {
                Writer.WriteStartElement("Parameters");

                foreach(KeyValuePair<TStatusParameter, object> SingleEntry in _Parameters)
                {
                    Writer.WriteStartElement("Parameter");
                    Writer.WriteAttributeString("ParamName", SingleEntry.Key.ToString());
                    if(SingleEntry.Value == null)
                    {
                        // A null value is written as the literal text #NULL# inside the Parameter
                        // element.
                        Writer.WriteRaw("#NULL#");
                    }
                    else
                    {
                        Type SingleEntryType = SingleEntry.Value.GetType();
                        // Generic collections take this branch. Those with other than one type
                        // argument, such as Dictionary<string, string>, fall through and leave the
                        // Parameter element empty.
                        if(SingleEntryType.IsGenericType && SingleEntry.Value is ICollection)
                        {
                            String CollectionXmlTagName = null;
                            Type[] GenericArguments = SingleEntryType.GetGenericArguments();
                            if(GenericArguments.Length == 1)
                            {
                                // The tag name comes from a ToXmlCollectionTagName attribute on
                                // the element type, inherited ones included; List<string> has none
                                // and so produces #UnknownCollection#.
                                object[] ToXmlCollectionTagNameAttributes = GenericArguments[0].GetCustomAttributes(typeof(ToXmlCollectionTagName), true);
                                foreach(object SingleAttribute in ToXmlCollectionTagNameAttributes)
                                {
                                    if(SingleAttribute is ToXmlCollectionTagName)
                                    {
                                        CollectionXmlTagName = ((ToXmlCollectionTagName)SingleAttribute).TagName;
                                        break;
                                    }
                                }

                                if(CollectionXmlTagName != null)
                                {
                                    Writer.WriteStartElement(CollectionXmlTagName);

                                    // Items are written in collection order; at the first item
                                    // that does not implement IXmlResponse, #UnknownItem# is
                                    // written and the remaining items are skipped.
                                    foreach(Object SingleCollection in (ICollection)SingleEntry.Value)
                                    {
                                        if(SingleCollection is IXmlResponse)
                                        {
                                            ((IXmlResponse)SingleCollection).ToXml(Writer);
                                        }
                                        else
                                        {
                                            Writer.WriteRaw("#UnknownItem#");
                                            break;
                                        }
                                    }

                                    Writer.WriteEndElement();
                                }
                                else
                                {
                                    Writer.WriteRaw("#UnknownCollection#");
                                }
                            }
                        }
                        else
                        {
                            // Non-generic values, arrays included, land here; nested responses
                            // write their own XML.
                            if (SingleEntry.Value is IXmlResponse)
                            {
                                ((IXmlResponse)SingleEntry.Value).ToXml(Writer);
                            }
                            else
                            {
                                // Invariant culture keeps the text the same on every locale, so
                                // 1.5 is written as "1.5" rather than "1,5"; an array such as
                                // bool[] writes its type name.
                                Writer.WriteString(Convert.ToString(SingleEntry.Value, System.Globalization.CultureInfo.InvariantCulture));
                            }
                        }
                    }

                    // Closes the Parameter element, then the Parameters element, then the root
                    // element.
                    Writer.WriteEndElement();
                }

                Writer.WriteEndElement();
            }

            Writer.WriteEndElement();
        }
    }
}
