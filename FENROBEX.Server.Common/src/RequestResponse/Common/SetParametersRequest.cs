/*
 * Defines a generic request that carries a map from parameter keys to untyped values; subclasses
 * fix the key type for node, site or server parameters. The KnownType list lets the serializer
 * resolve those subclasses and Version values stored in the map.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace FENROBEX.Server.Common.RequestResponse.Common
{
    [DataContract]
    [KnownType(typeof(Node.NodeSetParametersRequest))]
    [KnownType(typeof(Site.SiteSetParametersRequest))]
    [KnownType(typeof(Server.ServerSetParametersRequest))]
    [KnownType(typeof(Version))]
    public class SetParametersRequest<TStatusParameter>: BaseRequest
    {
        protected Dictionary<TStatusParameter, object> _Parameters;

        public SetParametersRequest(Guid ID)
            : base(ID)
        {
            _Parameters = new Dictionary<TStatusParameter, object>();
        }

        public void SetParameter(TStatusParameter prmParameter, object Value)
        {
            // Indexer assignment replaces any earlier value for the same key, so setting a
            // parameter twice keeps only the last value.
            _Parameters[prmParameter] = Value;
        }

        public bool TryGetParameter<T>(TStatusParameter Parameter, out T Value)
        {
            object pObject;
            if (_Parameters.TryGetValue(Parameter, out pObject))
            {
                // This is a plain cast, so a stored value of another type throws instead of
                // returning false; for example, an int stored and read as long fails to unbox.
                Value = (T)pObject;
                return true;
            }
            Value = default(T);
            return false;
        }

        [DataMember]
        public Dictionary<TStatusParameter, object> Parameters
        {
            get { return _Parameters; }
            private set { _Parameters = value; }
        }
    }

}
