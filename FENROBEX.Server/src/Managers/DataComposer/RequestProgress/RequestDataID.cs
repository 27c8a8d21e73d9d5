/*
 * Identifies one record within one request; two instances are equal when both the request GUID and
 * the record number match.
 */
using System;

namespace FENROBEX.Server.Managers.DataComposer.RequestProgress
{
    public class RequestDataID
    {
        public Guid RequestID { get; private set; }
        public int RecordID { get; private set; }

        public RequestDataID(Guid reqID, int recID)
        {
            RequestID = reqID;
            RecordID = recID;
        }

        /// <summary>
        /// Any object that is not a RequestDataID, including null, compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var check = obj as RequestDataID;
            if (check != null && check.RequestID.Equals(RequestID))
                return check.RecordID.Equals(RecordID);
            return false;
        }

    }
}
