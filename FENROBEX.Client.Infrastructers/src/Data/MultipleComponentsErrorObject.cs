/*
 * Collects error statuses for an operation over several components: one optional shared status
 * plus a status per component, keyed by component ID.
 */
using FENROBEX.Data.Common;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data
{
    public class MultipleComponentsErrorObject
    {
        public MultipleComponentsErrorObject()
        {
            ErrorMessagesMap = new Dictionary<Guid, PQZStatus>();
        }

        public MultipleComponentsErrorObject(PQZStatus commonError)
            : this()
        {
            this.CommonError = commonError;
        }

        /// <summary>
        /// Null means there is no common error, and only the single-argument constructor sets it.
        /// </summary>
        public PQZStatus? CommonError { get; set; }

        public Dictionary<Guid, PQZStatus> ErrorMessagesMap { get; private set; }
    }
}
