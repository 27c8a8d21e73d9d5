/*
 * Holds the header fields of a file as plain public fields with no logic, such as sequence
 * numbers, clock values and the closing reason.
 */
namespace FENROBEX.PQZIP.Records
{
    public class FileHeaderRecord: Record
    {
        public ushort FileType;
        public byte Endian;
        public ushort FileFormatVersion;
        public int SessionSequence;
        public int FileSequence;
        public long RTCStart;
        public long RTCStartOffset;
        public byte ReasonForClosingFile;
        public long RTCEnd;
        public long RTCEndOffset;
        public string ClosingString;
    }
}
