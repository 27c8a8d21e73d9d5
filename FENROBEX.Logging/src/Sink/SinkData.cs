/*
 * Holds one Serilog sink's name and path as parsed from JSON.
 */
namespace FENROBEX.Logging.Sink
{
    internal class SinkData
    {
        public string SinkName { get; set; }
        public string SinkPath { get; set; }
    }
}
