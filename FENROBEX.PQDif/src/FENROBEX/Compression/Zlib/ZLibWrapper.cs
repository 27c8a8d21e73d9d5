/*
 * Compresses or uncompresses byte arrays by pushing them through a ZOutputStream into a memory
 * stream, then copying out whatever that stream holds once finish has run.
 */
using System.IO;

namespace FENROBEX.Compression.Zlib
{
	public static class ZLibWrapper
	{
        public static byte[] Compress(byte[] Data)
		{
			 
			MemoryStream ms = new MemoryStream();
            ZOutputStream stream = new ZOutputStream(ms, 9); // Best compression
			stream.Write(Data, 0, Data.Length);
			
			stream.finish();
			// Position is read only after finish, so the length covers all output the stream has
			// written.
			long len = ms.Position;
			ms.Position = 0;
			byte[] ret = new byte[len];
            ms.Read(ret, 0, (int)len);
            ms.Flush();
           
			return ret;
		}

        /// <summary>
        /// Offset skips leading input bytes: Offset 2 on a 10-byte array feeds only the last 8
        /// bytes.
        /// </summary>
        public static byte[] Uncompress(byte[] Data, int Offset)
		{
			MemoryStream ms = new MemoryStream();
			ZOutputStream stream = new ZOutputStream(ms);
			stream.Write(Data, Offset, Data.Length - Offset);
			
			stream.finish();
			long len = ms.Position;
			ms.Position = 0;
			byte[] ret = new byte[len];
			ms.Read(ret, 0, (int)len);
			ms.Flush();
            
            
			return ret;
		}

		public static byte[] Uncompress(byte[] Data)
		{
            return Uncompress(Data, 0);
		}

	}
}
