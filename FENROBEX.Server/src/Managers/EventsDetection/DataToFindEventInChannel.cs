/*
 * Adds a channel ID to the data used to detect events.
 */
namespace FENROBEX.Server.Managers.EventsDetection
{
    using FENROBEX.Data.Events.Enums;

    public class DataToFindEventInChannel : DataToFindForEventDetection
    {
        public  uint ChannelID { set; get; }
    }
}
