/*
 * Describes one event operand of an aggregation rule: a configuration ID plus either a tag
 * collection or a channel list, and a voltage/current type. All four values are fixed at
 * construction and read by the matching logic in ExploreAggregationConfiguration.
 */
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.EventDetectionModule.EventAggregationData
{
    internal class EventIdentifier
    {
        public uint ConfID
        {
            get;
            private set;
        }
        public IEnumerable<FENROBEX.Data.Configurations.Enums.TagConfigEnum> TagCollection
        {
            get;
            private set;
        }
        /// <summary>
        /// When not null, matching checks channels only and TagCollection holds just NONE; when
        /// null, tags or the voltage/current type decide.
        /// </summary>
        public List<int> ChList
        {
            get;
            private set;
        }
        public VoltageCurrentEnum VoltageCurrentType
        {
            get;
            private set;
        }

        #region Construction
        public EventIdentifier(uint confID ,IEnumerable<FENROBEX.Data.Configurations.Enums.TagConfigEnum> tagCollection,List<int> chList,VoltageCurrentEnum voltageCurrentEnum)
        {
            this.ConfID = confID;
            this.TagCollection = tagCollection;
            this.ChList = chList;
            this.VoltageCurrentType = voltageCurrentEnum;
        }
        #endregion

        #region Methods

        public override int GetHashCode()
        {
            return this.ConfID.GetHashCode();
        }
        #endregion
    }
}
