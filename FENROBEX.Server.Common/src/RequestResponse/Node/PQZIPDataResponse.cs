/*
 * Returns PQZIP bytes to a client along with the requested start and end times and the actual
 * binary start and end times, all as data-contract members.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.Node
{
    [DataContract]
    public class PQZIPDataResponse : IResponse 
    {
        #region Variables
        [DataMember]
        public DateTime RequestedStartTime;
        [DataMember]
        public DateTime RequestedEndTime;
        [DataMember]
        public DateTime ActualBinaryStartTime;
        [DataMember]
        public DateTime ActualBinaryEndTime;
        [DataMember]
        public byte[] PQZIPData;
        #endregion
    }
}
