using System.Runtime.InteropServices;

namespace FENROBEX.Server.Common.Network.FTP
{
    /// <summary>
    /// The field order and sizes must match the native find-data structure exactly. Reordering or
    /// retyping any field breaks marshalling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public class FileData
    {
        // Fields
        public int fileAttributes;
        /// <summary>
        /// Each timestamp is split into low and high 32-bit halves.
        /// </summary>
        public int creationTime_lowDateTime;
        public int creationTime_highDateTime;
        public int lastAccessTime_lowDateTime;
        public int lastAccessTime_highDateTime;
        public int lastWriteTime_lowDateTime;
        public int lastWriteTime_highDateTime;
        /// <summary>
        /// The file size is also split into high and low halves; the full size is (high &lt;&lt;
        /// 32) | low, using the low half as unsigned.
        /// </summary>
        public int nFileSizeHigh;
        public int nFileSizeLow;
        public int dwReserved0;
        public int dwReserved1;
        /// <summary>
        /// This is a fixed inline buffer of 260 characters, so longer names are truncated.
        /// CharSet.Auto decides whether those characters are ANSI or Unicode.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string fileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
        public string alternateFileName;
    
    
    }
}
