/*
 * Defines the response side of a parameter update: per-key values and per-key error strings share
 * one key type, plus the UTC time the object was built. The three dictionary KnownType entries let
 * the serializer resolve the concrete site, node and server maps held as objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace FENROBEX.Server.Common.RequestResponse.Common
{
    [DataContract]
    [KnownType(typeof(Node.NodeSetParametersResponse))]
    [KnownType(typeof(Site.SiteSetParametersResponse))]
    [KnownType(typeof(Server.ServerSetParametersResponse))]
    [KnownType(typeof(Dictionary<FENROBEX.Server.Common.Site.SiteParameter, object>))]
    [KnownType(typeof(Dictionary<FENROBEX.Server.Common.Node.NodeParameter, object>))]
    [KnownType(typeof(Dictionary<FENROBEX.Server.Common.Server.ServerParameter, object>))]
    public class SetParametersResponse<TStatusParameter>:IResponse
    {
        private Dictionary<TStatusParameter, object> _Parameters;
        private Dictionary<TStatusParameter, string> _Errors;
        private DateTime _ConstrcutionTime;
        public SetParametersResponse()
        {
            // Data-contract deserialization does not run this constructor, so on the receiving
            // side both maps and the time come from the message, not from here.
            _Parameters = new Dictionary<TStatusParameter, object>();
            _Errors = new Dictionary<TStatusParameter, string>();
            // A response built in code is stamped with its creation time; the public setter lets a
            // received message carry the sender's time instead.
            _ConstrcutionTime = DateTime.UtcNow;
        }

        [DataMember]
        public DateTime ConstrcutionTime
        {
            get
            {
                return _ConstrcutionTime;
            }
            set
            {
                _ConstrcutionTime = value;
            }
        }
        
        [DataMember]
        public Dictionary<TStatusParameter, object> Parameters
        {
            get
            {
                return _Parameters;
            }
            set
            {
                _Parameters = value;
            }
        }

        [DataMember]
        public Dictionary<TStatusParameter, string> Errors
        {
            get
            {
                return _Errors;
            }
            set
            {
                _Errors = value;
            }
        }

        public void SetParameter(TStatusParameter prmParameter, object Value)
        {
            _Parameters[prmParameter] = Value;
        }

        public void SetError(TStatusParameter prmParameter, string Value)
        {
            // Errors are keyed on their own, so a key may have a value, an error, both or neither;
            // a second error for the same key replaces the first.
            _Errors[prmParameter] = Value;
        }

        public bool TryGetParameter<T>(TStatusParameter Parameter, out T Value)
        {
            object pObject;
            if (_Parameters.TryGetValue(Parameter, out pObject))
            {
                // As in the request, the cast throws when the stored value's type does not match
                // T, rather than returning false.
                Value = (T)pObject;
                return true;
            }
            Value = default(T);
            return false;
        }

        public bool TryGetError(TStatusParameter Parameter, out string Value)
        {
            // Returns false and a null string when no error was recorded for the key.
            return _Errors.TryGetValue(Parameter, out Value);
        }
    }

    

}
