using System.Collections.Generic;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.Node.PQZIP;

namespace FENROBEX.Server.Common.RequestResponse.Node
{
    /// <summary>
    /// Answer to a PQZIPGetFileRequest: the records of the zip files the node inserted.
    /// </summary>
    [DataContract]
    public class PQZIPGetFileResponse : IResponse
    {
        private List<PQZIPFileInfo> _PQZIPFilesInfo;

        public PQZIPGetFileResponse()
        {
            _PQZIPFilesInfo = new List<PQZIPFileInfo>();
        }

        [DataMember]
        public List<PQZIPFileInfo> PQZIPFilesInfo
        {
            get { return _PQZIPFilesInfo; }
            set { _PQZIPFilesInfo = value; }
        }
    }
}
