/*
 * Defines a request that carries two boolean flags and an optional result count, all set through
 * its only constructor and serialized with the base request's ID and credentials.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime;

namespace FENROBEX.Server.Common.RequestResponse.Node
{
    [DataContract]
    [KnownType(typeof(PQZIPGetFileRequest))]
    public class PQZIPGetFileRequest: BaseRequest
    {
        private bool _SuccessfullyInsertedFiles;     
        private bool _UnsuccessfullyInsertedFiles;   

        /// <summary>
        /// Nullable, so an unset count travels as null and stays distinct from an explicit 0.
        /// </summary>
        private int? _TotalResults;

        [DataMember]
        public bool SuccessfullyInsertedFiles
        {
            get { return _SuccessfullyInsertedFiles; }
            set { _SuccessfullyInsertedFiles = value; }
        }

         [DataMember]
        public bool UnsuccessfullyInsertedFiles
        {
            get { return _UnsuccessfullyInsertedFiles; }
            set { _UnsuccessfullyInsertedFiles = value; }
        }

         [DataMember]
         public int? TotalResults
         {
             get { return _TotalResults; }
             set { _TotalResults = value; }
         }
        

        /// <summary>
        /// There is no parameterless constructor; data-contract deserialization does not need one
        /// because it does not call constructors.
        /// </summary>
        public PQZIPGetFileRequest(Guid ID, bool SuccessfullyInsertedFiles,
            bool UnsuccessfullyInsertedFiles, int? TotalResults)
            : base(ID)
        {
            _SuccessfullyInsertedFiles = SuccessfullyInsertedFiles;
            _UnsuccessfullyInsertedFiles = UnsuccessfullyInsertedFiles;
            _TotalResults = TotalResults;
        }
    }
}
