/*
 * Records the page and address indexes for the next event read, with a timestamp.
 */
namespace FENROBEX.Telbetec.Gateway.Models
{
    public class LastEventInfo
    {
        public uint IndexOfFirstEventPageToGet { get; set; }
        public uint IndexOfFirstEventAddressToGet { get; set; }
        public long TimeStamp { get; set; }
    }
}
