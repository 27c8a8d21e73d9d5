/*
 * Indexes in-flight requests by ID and, when one is present, by tag, with every operation under
 * one lock so the two dictionaries change together. AddRequest rejects a duplicate ID or a
 * duplicate non-empty tag before inserting anything. Removing by either key drops the entry from
 * both maps. GetRequest throws RequestDoesNotExistException on a miss, while Contains lets callers
 * check first.
 */
using System.Collections.Generic;

namespace FENROBEX.Server.Common.RequestManager
{
    using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
    using System;

    public class RequestsContainer
    {
        /// <summary>
        /// One lock guards both dictionaries; reads also take it because Dictionary does not
        /// support a read running concurrently with a write.
        /// </summary>
        private object _Lock = new object();

        private Dictionary<string, FENROBEXRequest> _RequestsByTag;
        private Dictionary<Guid, FENROBEXRequest> _RequestsByID;

        public RequestsContainer()
        {
            _RequestsByID = new Dictionary<Guid, FENROBEXRequest>();
            _RequestsByTag = new Dictionary<string, FENROBEXRequest>();
        }

        public void AddRequest(FENROBEXRequest NewRequest)
        {
            if (NewRequest == null)
            {
                throw new ArgumentNullException("NewRequest");
            }
            
            lock (_Lock)
            {
                // Both duplicate checks run before either Add, so a thrown exception leaves
                // neither dictionary partly updated.
                if (_RequestsByID.ContainsKey(NewRequest.ID))
                {
                    throw new RequestAlreadyExistException();
                }
                // Null or empty tags are not indexed, so several untagged requests can be
                // registered at once.
                if (string.IsNullOrEmpty(NewRequest.RequestTag) == false)
                {
                    if (_RequestsByTag.ContainsKey(NewRequest.RequestTag))
                    {
                        throw new RequestAlreadyExistException();
                    }
                }

                _RequestsByID.Add(NewRequest.ID, NewRequest);
                
                if (string.IsNullOrEmpty(NewRequest.RequestTag) == false)
                {
                    _RequestsByTag.Add(NewRequest.RequestTag, NewRequest);
                }
            }
        }

        public void RemoveRequest(Guid RequestID)
        {
            lock (_Lock)
            {
                if (_RequestsByID.ContainsKey(RequestID))
                {
                    FENROBEXRequest Request = _RequestsByID[RequestID];
                    // An empty tag was never indexed, so removing it finds nothing and leaves the
                    // tag map unchanged.
                    if (Request.RequestTag != null)
                    {
                        _RequestsByTag.Remove(Request.RequestTag);
                    }
                    _RequestsByID.Remove(RequestID);
                }
            }
        }

        public void RemoveRequest(string RequestTag)
        {
            lock (_Lock)
            {
                if (_RequestsByTag.ContainsKey(RequestTag))
                {
                    FENROBEXRequest Request = _RequestsByTag[RequestTag];
                    // Removing from both maps keeps the ID index and the tag index consistent.
                    _RequestsByID.Remove(Request.ID);
                    _RequestsByTag.Remove(RequestTag);
                }
            }
        }

        public FENROBEXRequest GetRequest(Guid RequestID)
        {
            lock (_Lock)
            {
                if (_RequestsByID.ContainsKey(RequestID) == false)
                {
                    throw new RequestDoesNotExistException();
                }
                else
                {
                    return _RequestsByID[RequestID];
                }
            }
        }

        public FENROBEXRequest GetRequest(string RequestTag)
        {
            lock (_Lock)
            {
                if (_RequestsByTag.ContainsKey(RequestTag) == false)
                {
                    throw new RequestDoesNotExistException();
                }
                else
                {
                    return _RequestsByTag[RequestTag];
                }
            }
        }

        public bool Contains(Guid RequestID)
        {
            lock (_Lock)
            {
                return _RequestsByID.ContainsKey(RequestID);
            }
        }

        /// <summary>
        /// A null tag makes Dictionary.ContainsKey throw ArgumentNullException.
        /// </summary>
        public bool Contains(string RequestTag)
        {
            lock (_Lock)
            {
                return _RequestsByTag.ContainsKey(RequestTag);
            }
        }
    }
}
