/*
 * Collects the configuration parameters to request as a set, so each parameter appears at most
 * once, and compares two requests as sets. Parameters come in through the constructor or through
 * AddCnfiguration.
 */
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class GetInstantConfigurationRecord : FENROBEXRecordBase
    {
        

        #region Properties

        public HashSet<ConfigurationParameterBase> RequestedParameters { get; private set; }

        #endregion Properties

        #region Constructors

        public GetInstantConfigurationRecord(Guid? objectID, IEnumerable<ConfigurationParameterBase> requestedParameters) : base(objectID, RecordType.GetInstantConfiguration)
        {
            // Builds a set from the sequence, dropping duplicates as judged by the parameters' own
            // equality. A null sequence makes the HashSet constructor throw.
            RequestedParameters = new HashSet<ConfigurationParameterBase>(requestedParameters);
        }

        public GetInstantConfigurationRecord(Guid? objectID) : base(objectID, RecordType.GetInstantConfiguration)
        {
            RequestedParameters = new HashSet<ConfigurationParameterBase>();
        }
        #endregion Constructors

        #region Methods

        public void AddCnfiguration(ConfigurationParameterBase config)
        {
            // Adding a parameter that is already in the set leaves the set unchanged; the false
            // result from Add is discarded.
            this.RequestedParameters.Add(config);
        }

        public override bool Equals(object obj)
        {
            GetInstantConfigurationRecord other = obj as GetInstantConfigurationRecord;
            if (other == null)
                return false;

            // Both sets must hold the same parameters.
            if (this.RequestedParameters.Count != other.RequestedParameters.Count)
                return false;
            // With equal counts and sets that hold no duplicates, finding each of the other's
            // parameters here proves a match: {A,B} against {B,A} passes, while {A,B} against
            // {A,C} fails on C.
            foreach (ConfigurationParameterBase config in other.RequestedParameters)
            {
                if (!this.RequestedParameters.Contains(config))
                    return false;
            }

            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion //Methods
    }
}
