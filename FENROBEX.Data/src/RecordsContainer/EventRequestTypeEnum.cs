/*
 * Event request kinds stored in a byte; the first seven are pinned to 1 through 7 and the rest
 * count on from there.
 */
namespace FENROBEX.Data.RecordsContainer
{
    public enum EventRequestTypeEnum:byte
    {
        /// <summary>
        /// Numbering starts at 1, so 0, the default of an unset field, names no member.
        /// </summary>
        BASIC_EVENT_STRUCTURE = 1,
        DETAILED_EVENT_STRUCTURE = 0x2,
        DEVICE_EVENT_STRUCTURE_OBSOLETE = 0x3,  //XML input
        DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION = 4,
        DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE = 5,
        AllEvents = 6,
        AllStart = 7,
        /// <summary>
        /// FilterByAllGroups takes 8, one past AllStart, and each later name adds one, ending at
        /// SupportedRetrivalWithEventCount as 33.
        /// </summary>
        FilterByAllGroups,
        // Names the server and other parts use.
        List,
        Visual,
        EntireEvents,
        Raw,
        SelectedOnlyEvents,
        GetLastEvents,
        TasksEvent,
        ALL,
        SingleRequestEvents,
        Query,
        ClientRequest,
        NotFromCache,
        Range,
        RequestByFilteredEventsCount,
        OnlyEvents,
        ClassesOnly,
        _NormalRequest,
        LastEventsXAmount,
        Sync_Only,
        ComponentsPush,
        PUSH,
        ScatterChartAllEvents,
        MeterEvents,
        BasicEvent,
        SupportedRetrivalWithEventCount
    }
}
