/*
 * Computes MD5 digests of a file or a byte array, returned as BitConverter.ToString text
 * (uppercase hex pairs joined by hyphens, 47 characters for the 16-byte digest), and reads a
 * length-clamped byte range from an open FileStream.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace FENROBEX.Data.File
{
	/// <summary>
	/// FileUtil Class - Diger tum file util leri 
	/// buraya implement et
	/// </summary>
	public static class FileUtil
	{
		/// <summary>
		/// Dosyanin hash degerini string olarak verir
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static string GetFileMD5Hash(string filePath)
		{
			// A missing file is reported as an IOException naming the path before any stream is
			// opened.
			if (System.IO.File.Exists(filePath))
			{
				using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
				{
					byte[] computedHash;
					using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open,
					System.IO.FileAccess.Read, System.IO.FileShare.Read, 4096))
					{
						computedHash = md5.ComputeHash(fs);
					}
					return BitConverter.ToString(computedHash);
				}
			}
			else
			{
				throw new IOException(string.Format("The file {0} does not exist", filePath));
			}
		}
		public static string GetFileMD5Hash(byte[] data)
		{
			// An empty array yields an empty string rather than the digest of zero bytes.
			if (data.Length > 0)
			{
				using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
				{
					return BitConverter.ToString(md5.ComputeHash(data));
				}
			}
			else
			{
				return string.Empty;
			}
		}

		public static byte[] ReadData(System.IO.FileStream fileReader, long offset, long numberOfBytesToRead)
		{
			byte[] txtbuffer = null;
			try
			{
				// Clamps the request to the bytes left after offset, so length 100, offset 90 and
				// request 50 give 10 bytes. An offset past the end makes oFileSize negative and
				// the read size 0.
				long oFileSize = fileReader.Length - offset;
				if (oFileSize < numberOfBytesToRead) numberOfBytesToRead = oFileSize;
				if (oFileSize < 0) numberOfBytesToRead = 0;
				fileReader.Seek(offset, System.IO.SeekOrigin.Begin);
				txtbuffer = new byte[numberOfBytesToRead];
				int remainedToRead = (int)numberOfBytesToRead;
				int readTotalCount = 0;
				// Read may return fewer bytes than asked, so this loops. A zero return stops early
				// and leaves the rest of the buffer as zeros.
				while (remainedToRead > 0)
				{
					int iReadCount = fileReader.Read(txtbuffer, readTotalCount, remainedToRead);
					if (iReadCount == 0) break;
					readTotalCount += iReadCount;
					remainedToRead -= iReadCount;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Failed to read the file", ex);
			}
			return txtbuffer;
		}
	}
}
