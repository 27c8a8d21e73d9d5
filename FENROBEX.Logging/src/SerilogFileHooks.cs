/*
 * Supplies the CSV header whose columns match what FileLogger and the code-built logger write.
 */
using Serilog.Sinks.File.Header;

namespace FENROBEX.Logging
{
    internal class SerilogFileHooks
    {
        public static HeaderWriter MyHeaderWriter => new HeaderWriter(
                     "Timestamp,Level,Message,Layer,ElapsedMilliseconds,AdditionalInfo,Exception",
                     false);
    }
}
