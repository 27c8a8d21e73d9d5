using System;
using System.Linq;
using System.Text;

using System.IO;
using System.Diagnostics;

namespace FENROBEX.PQDif.Writer
{
	/// <summary>
	/// Linking PQDIF files.
	/// </summary>
	/// <remarks>
	/// Used for joining PQDIF files.
	/// </remarks>
	public class PQDifLinker
	{
		/// <summary>
		/// Size of <see cref="System.Int32"/>
		/// </summary>
		const int SIZE_INT4 = 4;

		/// <summary>
		/// Size of <see cref="System.Guid"/>
		/// </summary>
		const int SIZE_GUID = 16;

		/// <summary>
		/// Size of PQDif header (initial record)
		/// </summary>
		const int HEADER_SIZE = 64;

		/// <summary>
		/// Offset from start of initial record (PQDif root)
		/// </summary>
		const int HEAD_SIZE_OFFSET = 32;

		/// <summary>
		/// Offset from start of initial record (PQDif root)
		/// </summary>
		const int DATA_SIZE_OFFSET = 36;

		/// <summary>
		/// Offset from start of initial record (PQDif root)
		/// </summary>
		const int NEXT_RECORD_OFFSET = 40;

		/// <summary>
		/// Offset from start of initial record (PQDif root)
		/// </summary>
		const int HEADER_REC_TYPE_OFFSET = 16;

		/// <summary>
		/// Specifies how reading from stream will be performed.
		/// </summary>
		[Flags]
		public enum HeaderReadOption
		{
			/// <summary>
			/// Inditcates that no specific read operation will be performed.
			/// </summary>
			None = 0,

			/// <summary>
			/// Inditcates that read operation will find offset of the last record in the stream.
			/// </summary>
			FindLastRecordOffset = 0x01,

			/// <summary>
			/// Inditcates that read operation will find offset of the first non-container record in the stream.
			/// </summary>
			FirstNonContainerRecordOffset = 0x02,

			/// <summary>
			/// Inditcates that read operation will read full record header.
			/// </summary>
			ReadRecord = 0x04
		}

		/// <summary>
		/// Record types
		/// </summary>
		public enum RecordType
		{
			/// <summary>
			/// Unknown record type
			/// </summary>
			Unknown,

			/// <summary>
			/// Container record
			/// </summary>
			Container,

			/// <summary>
			/// Datasource record
			/// </summary>
			RecDataSource,

			/// <summary>
			/// Monitor setting record
			/// </summary>
			RecMonitorSettings,

			/// <summary>
			/// Observation record
			/// </summary>
			RecObservation
		}

		/// <summary>
		/// PQDIF Container guid
		/// </summary>
		static readonly Guid TAG_CONTAINER = new Guid(0x89738606, 0xf1c3, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);

		/// <summary>
		/// PQDIF record data source guid
		/// </summary>
		static readonly Guid TAG_REC_DATASOURCE = new Guid(0x89738619, 0xf1c3, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);

		/// <summary>
		/// PQDIF record monitor settings guid
		/// </summary>
		static readonly Guid TAG_REC_MONITORSETTINGS = new Guid(0xb48d858c, 0xf5f5, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);

		/// <summary>
		/// PQDIF record observation guid
		/// </summary>
		static readonly Guid TAG_REC_OBSERVATION = new Guid(0x8973861a, 0xf1c3, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xc7, 0x2e, 0x70, 0xa3);

		public void AppendPQDifBinaryFile(string sMainFilePath, string sFileToAppendPath)
		{
			// A non-positive offset makes the overload below scan the main file's record chain for
			// its last record.
			int lastOffset = -1;
			// Every call through this overload rescans the main file. Use the ref overload to
			// carry the offset across repeated appends.
			AppendPQDifBinaryFile(sMainFilePath, sFileToAppendPath, ref lastOffset);
		}

		/// <summary>
		/// Appends PQDif file to the end of main file.
		/// </summary>
		/// <param name="sMainFilePath"></param>
		/// <param name="sFileToAppendPath"></param>
		/// <remarks>
		/// PQDif files should contains same tags!
		/// </remarks>
		public void AppendPQDifBinaryFile(string sMainFilePath, string sFileToAppendPath, ref int lastRecordOffset)
		{
			if (string.IsNullOrEmpty(sMainFilePath))
				throw new ArgumentNullException(sMainFilePath);
			else
			if (!File.Exists(sMainFilePath))
				throw new FileNotFoundException("AppendPQDifFiles: main file does NOT exist", sMainFilePath);

			// A missing or unnamed file to append is not an error. The main file is left
			// untouched.
			if (string.IsNullOrEmpty(sFileToAppendPath) || !File.Exists(sFileToAppendPath))
			{
				return; // RAW PQDif file could not be added - there are no records, stop here.
			}

			/// Get file information
			/// ---------------------------------------
			var fiMain = new FileInfo(sMainFilePath);
			// The old length of the main file becomes the offset of the first appended record. It
			// must fit in Int32, or Convert throws OverflowException.
			var fileSizeMain = Convert.ToInt32(fiMain.Length);

			var fiFileToAppend = new FileInfo(sFileToAppendPath);
			/// ---------------------------------------

			using (Stream streamMain = fiMain.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
			{
				/// Move to last record's read offset
				/// ---------------------------------------
				if (lastRecordOffset <= 0)
					lastRecordOffset = FindLastRecord(streamMain);

				/// Append file (move to end of stream)
				streamMain.Seek(0, SeekOrigin.End);

				// Becomes true only once a non-container record is written. The main file's chain
				// is relinked only in that case.
				bool bAtLeastOneRecordAppended = false;

				using (Stream streamRawFile = fiFileToAppend.OpenRead())
				{
					// Each ReadRecord call reads the record at the stream's current position. It
					// then sets nextRecordOffset to the byte after it, so records are taken in
					// file order rather than by following links.
					RecordType recType = RecordType.Unknown;
					bool bHasMoreRecords = false;
					int nextRecordOffset = 0;
					// Total bytes of container records read so far. They are not copied, so every
					// later link must be shifted back by this amount.
					int containerSize = 0;
					int newLinkToNextRecord = 0;
					// Start of the last non-container record written to the main file.
					int lastAppendedRecordStart = 0;

					// Ends when a record's next-link is zero or non-positive, or when a record has
					// an invalid size.
					do
					{
						byte[] bufRecord = ReadRecord(streamRawFile, ref nextRecordOffset, out recType, out bHasMoreRecords);
						// A null buffer means an invalid size or a short read. After an invalid
						// size bHasMoreRecords is false, so the loop ends.
						if (bufRecord == null)
							continue;

						if (recType == RecordType.Container)
						{
							// Container records are skipped, because the main file already has its
							// own container.
							containerSize += bufRecord.Length;
						}
						else
						{
							/// Link record
							int linkToNextRecord = BitConverter.ToInt32(bufRecord, NEXT_RECORD_OFFSET);
							// A zero link marks the last record of the appended file. It stays
							// zero, so the appended chain still ends there.
							if (linkToNextRecord > 0)
							{
								// This rebases the link into the main file. For example, with a
								// main file of 1000 bytes, one skipped container of 200 bytes and
								// a link of 400, the new link is 400 + 1000 - 200 = 1200.
								newLinkToNextRecord = linkToNextRecord + fileSizeMain - containerSize;

								byte[] newLink = BitConverter.GetBytes(newLinkToNextRecord);
								for (int i = 0; i < newLink.Length; i++)
									bufRecord[NEXT_RECORD_OFFSET + i] = newLink[i];
							}

							// The stream was moved to its end before the loop, so records are
							// appended back to back in read order.
							lastAppendedRecordStart = Convert.ToInt32(streamMain.Position);
							WriteRecord(streamMain, bufRecord);

							bAtLeastOneRecordAppended = true;
						}
					}
					while (bHasMoreRecords);

					if (bAtLeastOneRecordAppended)
					{
						// Overwrites the next-link field of the main file's old last record. It
						// now points to the old end of the file, where the first appended record
						// starts.
						streamMain.Seek(lastRecordOffset, SeekOrigin.Begin);
						streamMain.Write(BitConverter.GetBytes(fileSizeMain), 0, SIZE_INT4);

						// Returns the position of the last appended record's next-link field, so
						// the next call can skip FindLastRecord.
						if (lastAppendedRecordStart > 0)
							lastRecordOffset = lastAppendedRecordStart + NEXT_RECORD_OFFSET;
					}
				}
			}
		}

		/// <summary>
		/// Finds link to last record in PQDif file.
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		int FindLastRecord(Stream stream)
		{
			// Returns the position of the next-link field of the last record, not the record's
			// start.
			return FindInHeader(stream, HeaderReadOption.FindLastRecordOffset);
		}

		/// <summary>
		/// Finds offset of first record in stream which is not container.
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		int FindFirstNonContainerRecord(Stream stream)
		{
			return FindInHeader(stream, HeaderReadOption.FirstNonContainerRecordOffset);
		}

		int FindInHeader(Stream stream, HeaderReadOption searchOption)
		{
			int nextRecord = 0;
			int firstNonCont;
			bool hasMoreRecords;
			RecordType recType;
			ReadRecord(stream, searchOption, ref nextRecord, out firstNonCont, out recType, out hasMoreRecords);

			// Adding NEXT_RECORD_OFFSET points the result at the link field that an append
			// overwrites.
			if (searchOption == HeaderReadOption.FindLastRecordOffset)
				return nextRecord + NEXT_RECORD_OFFSET;

			return nextRecord;
		}

		/// <summary>
		/// Reads one full record starting at the stream's current position.
		/// </summary>
		byte[] ReadRecord(Stream stream, ref int position, out RecordType recordType, out bool hasMoreRecords)
		{
			int firstNonContainerRecordOffset;
			return ReadRecord(stream, HeaderReadOption.ReadRecord, ref position, out firstNonContainerRecordOffset, out recordType, out hasMoreRecords);
		}

		/// <summary>
		/// Reads PQDif record from stream.
		/// </summary>
		/// <param name="stream">Stream object.</param>
		/// <param name="nextRecordOffset">On input, offset of next record. On output position of record.</param>
		/// <param name="firstNonContainerRecordOffset">On return - offset of first record that is NOT container. If such record is not found - value is zero.</param>
		/// <param name="recordType">On return - type of record.</param>
		/// <returns></returns>
		byte[] ReadRecord(Stream stream, HeaderReadOption option, ref int nextRecordOffset, out int firstNonContainerRecordOffset, out RecordType recordType, out bool hasMoreRecords)
		{
			recordType = RecordType.Unknown;
			// Zero means no non-container record was found. Offset 0 is always the first record,
			// which is expected to be the container.
			firstNonContainerRecordOffset = 0;    // 0 = not found.
			hasMoreRecords = true;
			byte[] bufRecord = null;

			byte[] buf4 = new byte[SIZE_INT4];
			byte[] buf64 = new byte[SIZE_GUID];

			Guid recGuid;
			int next = 0;

			// The record bytes are taken from this position, not from nextRecordOffset, so the
			// caller must position the stream first.
			long readOffset = stream.Position;

			do
			{
				/// Read record type!
				/// -----------------------------------
				stream.Seek(nextRecordOffset + HEADER_REC_TYPE_OFFSET, SeekOrigin.Begin);
				// The record-type GUID lies 16 bytes into the record header, after the signature
				// GUID.
				stream.Read(buf64, 0, SIZE_GUID);
				recGuid = new Guid(buf64);


				/// Determine record type
				/// -----------------------------------
				if (recGuid == TAG_CONTAINER)
				{
					// Containers do not set firstNonContainerRecordOffset.
					recordType = RecordType.Container;
				}
				else
				{
					if (recGuid == TAG_REC_DATASOURCE)
						recordType = RecordType.RecDataSource;
					else
					if (recGuid == TAG_REC_MONITORSETTINGS)
						recordType = RecordType.RecMonitorSettings;
					else
					if (recGuid == TAG_REC_OBSERVATION)
						recordType = RecordType.RecObservation;

					// Records with an unrecognized GUID are still counted as non-containers, while
					// recordType stays Unknown.
					firstNonContainerRecordOffset = nextRecordOffset;

					// We already found it.
					if (option == HeaderReadOption.FirstNonContainerRecordOffset)
						break;
				}


				/// Move to read pointer that points to next record in file! 
				/// -----------------------------------
				stream.Seek(nextRecordOffset + NEXT_RECORD_OFFSET, SeekOrigin.Begin);
				stream.Read(buf4, 0, SIZE_INT4);
				next = BitConverter.ToInt32(buf4, 0);

				// Set offset of next record. If 0 - stream has no more records!
				if (next > 0)
				{
					// A non-positive link stops the walk. Only a strictly positive link is
					// followed.
					nextRecordOffset = next;
				}
				else
				{
					hasMoreRecords = false;
				}
			}
			while ((option & HeaderReadOption.FindLastRecordOffset) != 0 && next > 0);


			if ((option & HeaderReadOption.ReadRecord) != 0)
			{
				/// Move to read pointer to head size!
				/// -----------------------------------
				stream.Seek(readOffset + HEAD_SIZE_OFFSET, SeekOrigin.Begin);
				stream.Read(buf4, 0, SIZE_INT4);
				var headSize = BitConverter.ToInt32(buf4, 0);

				/// Move to read pointer to data size!
				/// -----------------------------------
				stream.Seek(readOffset + DATA_SIZE_OFFSET, SeekOrigin.Begin);
				stream.Read(buf4, 0, SIZE_INT4);
				var dataSize = BitConverter.ToInt32(buf4, 0);

				long recordSize = (long)headSize + dataSize;
				// The sum is computed in long so that two large Int32 sizes cannot overflow. A
				// record must be at least a 64-byte header and must fit in the remaining stream.
				if (headSize < 0 || dataSize < 0 || recordSize < HEADER_SIZE || recordSize > stream.Length - readOffset)
				{
					Trace.TraceError("PQDifLinker: Invalid record size, head: {0}, data: {1}, offset: {2}", headSize, dataSize, readOffset);
					// Clearing hasMoreRecords stops callers that loop on it, so nothing after a
					// malformed record is read.
					hasMoreRecords = false;
					return null;
				}

				// Read record in buffer!
				stream.Seek(readOffset, SeekOrigin.Begin);
				// The sizes were validated above, so this allocation is bounded by the stream
				// length.
				bufRecord = new byte[headSize + dataSize];

				int nRead = 0;
				if ((nRead = stream.Read(bufRecord, 0, bufRecord.Length)) != bufRecord.Length)
				{
					Trace.TraceError("PQDifLinker: Stream read error, expected: {0}, read: {1}", bufRecord.Length, nRead);
					return null;
				}

				// The stream's end position is handed back as the next record's start, so a later
				// call continues sequentially.
				nextRecordOffset = Convert.ToInt32(stream.Position);
			}

			return bufRecord;
		}

		void WriteRecord(Stream stream, byte[] bufRecord)
		{
			stream.Write(bufRecord, 0, bufRecord.Length);
		}
	}  // class PQDifLinker
}
