/*
 * Groups the values used for event detection in one mutable object whose properties have no logic
 * or defaults. The derived class adds two numeric identifiers to the same set.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Events;

using FENROBEX.Data.Common;

using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using TelroLor;

using FENROBEX.Server.Components;


namespace FENROBEX.Server.Managers.EventsDetection
{
    public class DataToFindForEventDetection
    {
        public FENROBEXLocalComponent Comp { get; set; }
        public Boolean IsNewInTimeCalcRecordExist { get; set; }
        public PQZDateTime StartTimeDate { get; set; }
        public PQZDateTime EndTimeDate { get; set; }
        public ExploreEventConfiguration EventConfiguration { get; set; }
        /// <summary>
        /// Reference-type properties such as this map and the event list start null, so a caller
        /// must assign them before reading or adding entries.
        /// </summary>
        public Dictionary<MeasurePoint, CalculationEventDetails> MsrPointToCalculationEventDetailsMap { get; set; }
        public List<EventBase> EventList { get; set; }
        public Boolean IsCanRemoveAllCalcRecordsOfEvents { get; set; }
        public PQZStatus SearchEventStatus { get; set; }
    }

    /// <summary>
    /// Inherits every base property. FeederID and NetworkID stay 0 until they are set.
    /// </summary>
    public class DataToFindInFeeder: DataToFindForEventDetection
    {
        public uint FeederID { get; set; }
        public uint NetworkID { get; set; }
    }
}
