using System;

namespace FENROBEX.Node.Common.Data.ToStorage {
    /// <summary>
    /// Represents a header of one event, a single file.
    /// </summary>
    public class FileHeaderRecord : Server.Common.Data.DataRecord {
        /// <summary>
        /// Plain field container with no validation. Strings may be null.
        /// </summary>
        public ushort FileType;
        public byte Endian;
        //Format version.
        public ushort FileFormatVersion;
        //The session number the file belongs to.
        public int SessionSequence;
        //The sequence of the file.
        public int FileSequence;
        /// <summary>
        /// Each RTC time is stored with a separate offset field. Readers need both values.
        /// </summary>
        public long RTCStart;
        public long RTCStartOffset;
        //The reason that file was closed
        public byte ReasonForClosingFile;
        public long RTCEnd;
        public long RTCEndOffset;
        //String representing the reason that the file has decided to close.
        public string ClosingString;
    }
}
