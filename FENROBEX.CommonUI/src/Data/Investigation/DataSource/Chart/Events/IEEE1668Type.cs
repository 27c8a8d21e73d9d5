/*
 * Event classification types for IEEE 1668 charts. Only the first three carry localized labels.
 * Values follow declaration order, so Type1 is 0 and IEEE1668_2012 is 3, and reordering members
 * changes their numbers.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events
{
    public enum IEEE1668Type
    {
        [LocalizedDescription("Investigation_IEEE1668Type_Type1", "Type 1")]
        Type1,
        [LocalizedDescription("Investigation_IEEE1668Type_Type2", "Type 2")]
        Type2,
        [LocalizedDescription("Investigation_IEEE1668Type_Type3", "Type 3")]
        Type3,
        // Names the server and other parts use.
        IEEE1668_2012,
        IEEE1668_2003,
        IEEE1668_2010,
        IEEE1668A,
        IEEE1668B,
        IEEE1668C,
        IsolatedOrRandomEvents,
        RecurringInsensitiveToSpecEvents,
        RecurringSensitiveToWVSpecEvents
    };
}
