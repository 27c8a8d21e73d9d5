/*
 * Defines the data-contract payloads for service faults. FENROBEXFault carries a code, a message
 * and an optional detail object. Each FENROBEXFaultDetail subclass adds a code or argument
 * information for its category on top of the message held by the base class. Only members marked
 * DataMember are part of the contract when these types are serialized.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace FENROBEX.Server.Common.Exceptions
{
    [DataContract]
    public class FENROBEXFaultDetail
    {
        /// <summary>
        /// The message is serialized from this private field, and the Message property has no
        /// setter, so the constructor fixes the value.
        /// </summary>
        [DataMember]
        private string _Message;

        public FENROBEXFaultDetail(string Message)
        {
            this._Message = Message;
        }

        public string Message
        {
            get { return _Message; }
        }
    }

    [DataContract]
    public class FENROBEXFault
    {
        [DataMember]
        public FENROBEXFaultCode Code;

        [DataMember]
        public string Message;

        [DataMember]
        public FENROBEXFaultDetail Details;

        /// <summary>
        /// Details is not set here and stays null until a caller assigns it.
        /// </summary>
        public FENROBEXFault(string Message, FENROBEXFaultCode Code)
        {
            this.Message = Message;
            this.Code = Code;
        }
    }

    [DataContract]
    public class FENROBEXFaultArgumentDetails : FENROBEXFaultDetail
    {
        [DataMember]
        public FENROBEXFaultArgumentCode Code;

        [DataMember]
        public string Argument;

        [DataMember]
        public double HighRange;
        [DataMember]
        public double LowRange;

        public FENROBEXFaultArgumentDetails(string Argument, FENROBEXFaultArgumentCode Code) : this(Argument, Code, "Argumrnt Exception concerning argument " + Argument) { }
        /// <summary>
        /// HighRange and LowRange start as NaN, meaning no range until a caller sets them; the base
        /// class stores the message passed in.
        /// </summary>
        public FENROBEXFaultArgumentDetails(string Argument, FENROBEXFaultArgumentCode Code, string Message) : base(Message)
        {
            this.Argument = Argument;
            this.Code = Code;
            Message = string.Empty;
            this.HighRange = double.NaN;
            this.LowRange = double.NaN;
        }
    }

    [DataContract]
    public class FENROBEXFaultStatusDetails : FENROBEXFaultDetail
    {
        /// <summary>
        /// This field has no DataMember attribute, so it is left out of the serialized contract and
        /// only the inherited message is sent.
        /// </summary>
        public FENROBEXFaultStatusCode CurrentStatus;

        public FENROBEXFaultStatusDetails(FENROBEXFaultStatusCode CurrentStatus, string Message) : base(Message)
        {
            this.CurrentStatus = CurrentStatus;
        }
    }

    [DataContract]
    public class FENROBEXFaultDatabaseDetails : FENROBEXFaultDetail
    {
        public FENROBEXFaultDatabaseCode CurrentStatus;

        public FENROBEXFaultDatabaseDetails(FENROBEXFaultDatabaseCode CurrentStatus, string Message)
            : base(Message)
        {
            this.CurrentStatus = CurrentStatus;
        }
    }

    [DataContract]
    public class FENROBEXFaultAuthenticatorDetails : FENROBEXFaultDetail
    {
        public FENROBEXFaultAuthenticatorCode CurrentStatus;

        public FENROBEXFaultAuthenticatorDetails(FENROBEXFaultAuthenticatorCode CurrentStatus, string Message) : base(Message)
        {
            this.CurrentStatus = CurrentStatus;
        }
    }
}
