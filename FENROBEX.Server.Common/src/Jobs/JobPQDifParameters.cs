/*
 * Job parameters that add a single PQDif flag, PQViewCompatibility, to the members inherited from
 * JobParametersBase.
 */
using System;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Jobs
{
    [Serializable]
    [DataContract]
    public class JobPQDifParameters : JobParametersBase
    {

        private bool _PQViewCompatibility;

        public JobPQDifParameters()
        {
            // New instances default to true, but data contract deserialization skips this
            // constructor, so a missing member leaves false.
            _PQViewCompatibility = true;
        }

        [DataMember]
        public bool PQViewCompatibility
        {
            get { return _PQViewCompatibility; }
            set { _PQViewCompatibility = value; }
        }
    }
}
