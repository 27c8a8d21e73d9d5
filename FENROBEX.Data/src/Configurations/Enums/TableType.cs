/*
 * Kinds of table, numbered implicitly from zero: Simple is 0 and Unknown is 4, and the later names
 * run from _24HR at 5 to Analysis at 19.
 */
namespace FENROBEX.Data.Configurations.Enums
{
    public enum TableType
    {
        Simple,
        MultiChannel,
        StatusItem,
        Binary,
        Unknown,
        // Names the server and other parts use.
        _24HR,
        _Status,
        Historical,
        Data,
        Status,
        ChannelMapping,
        Index,
        StandardMinMax,
        SpecialMinMax,
        Channel,
        Events,
        HistoricalAvg,
        Trigger,
        Regular,
        Analysis
    }
}
