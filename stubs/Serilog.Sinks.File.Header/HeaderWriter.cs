// Stand-in for Serilog.Sinks.File.Header's HeaderWriter (the package is not served by any registry): a
// file lifecycle hook of Serilog.Sinks.File that writes a header line at the top of each new log file
// (of every opened file when alwaysWriteHeader is true).
using System.IO;
using System.Text;

namespace Serilog.Sinks.File.Header
{
    public class HeaderWriter : FileLifecycleHooks
    {
        private readonly string _header;
        private readonly bool _alwaysWriteHeader;

        public HeaderWriter(string header, bool alwaysWriteHeader = false)
        {
            _header = header;
            _alwaysWriteHeader = alwaysWriteHeader;
        }

        public override Stream OnFileOpened(Stream underlyingStream, Encoding encoding)
        {
            if (_alwaysWriteHeader || underlyingStream.Length == 0)
            {
                StreamWriter writer = new StreamWriter(underlyingStream, encoding, 1024, true);
                writer.WriteLine(_header);
                writer.Flush();
            }
            return underlyingStream;
        }
    }
}
