// Stand-in for Enterprise Library's flat file listeners (not served by any registry): each entry is
// appended to the file as header, formatted entry, footer. The rolling listener rolls on size only
// (rollSizeKB), moving the full file aside under a time stamp.
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    public class FlatFileTraceListener : CustomTraceListener
    {
        private readonly string _header;
        private readonly string _footer;

        public FlatFileTraceListener(string fileName, string header, string footer, ILogFormatter formatter)
        {
            FileName = fileName;
            _header = header;
            _footer = footer;
            Formatter = formatter;
        }

        public string FileName { get; private set; }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            LogEntry entry = data as LogEntry;
            string text = entry != null && Formatter != null ? Formatter.Format(entry) : Convert.ToString(data);
            if (!string.IsNullOrEmpty(_header))
            {
                WriteLine(_header);
            }
            WriteLine(text);
            if (!string.IsNullOrEmpty(_footer))
            {
                WriteLine(_footer);
            }
        }

        public override void Write(string message)
        {
            string folder = Path.GetDirectoryName(FileName);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            BeforeWrite();
            File.AppendAllText(FileName, message);
        }

        public override void WriteLine(string message)
        {
            Write(message + Environment.NewLine);
        }

        protected virtual void BeforeWrite()
        {
        }
    }

    public class RollingFlatFileTraceListener : FlatFileTraceListener
    {
        private readonly int _rollSizeKB;
        private readonly string _timeStampPattern;

        public RollingFlatFileTraceListener(string fileName, string header, string footer, ILogFormatter formatter, int rollSizeKB, string timeStampPattern)
            : base(fileName, header, footer, formatter)
        {
            _rollSizeKB = rollSizeKB;
            _timeStampPattern = string.IsNullOrEmpty(timeStampPattern) ? "yyyy-MM-dd HH-mm-ss" : timeStampPattern;
        }

        protected override void BeforeWrite()
        {
            FileInfo file = new FileInfo(FileName);
            if (_rollSizeKB <= 0 || !file.Exists || file.Length < _rollSizeKB * 1024L)
            {
                return;
            }
            string archive = Path.Combine(file.DirectoryName, Path.GetFileNameWithoutExtension(FileName) + "." +
                DateTime.Now.ToString(_timeStampPattern) + file.Extension);
            for (int i = 1; File.Exists(archive); i++)
            {
                archive = Path.Combine(file.DirectoryName, Path.GetFileNameWithoutExtension(FileName) + "." +
                    DateTime.Now.ToString(_timeStampPattern) + "." + i + file.Extension);
            }
            File.Move(FileName, archive);
        }
    }
}
