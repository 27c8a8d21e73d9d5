/*
 * Keeps two sorted lists keyed by FileRecord, one for directory records and one for file records,
 * each ordered by a comparer chosen from a ScanOrder value. The list-building constructor fills
 * the directory list and diverts any record its comparer reports as already present into a
 * separate invalid-index list. InitializeSortedFileList builds or refills the file list, and it
 * must run before any member that reads the file list. The removal methods prune either list, and
 * the Newest and Oldest properties read the last or first entry in comparer order. Static helpers
 * fill in missing creation times from file names and compare records by name-encoded timestamp or
 * creation time.
 */
using FENROBEX.Data.File;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Globalization;

namespace FENROBEX.Server.Managers.FileFetcher
{
	/// <summary>FileRecordCollection
	/// 
	/// </summary>
	public class FileRecordCollection
	{
		#region private fields
		/// <summary>
		/// Directory records that the directory comparer judged equal to one already added; only
		/// the list-building constructor fills it.
		/// </summary>
		private List<FileRecord> _invalidIndexFileRecords = new List<FileRecord>();
		/// <summary>
		/// Stays null until InitializeSortedFileList runs; the key and value are the same record.
		/// </summary>
		private SortedList<FileRecord, FileRecord> _FileCollection;
		/// <summary>
		/// Stays null after the parameterless constructor, so the directory members need the
		/// list-building constructor.
		/// </summary>
		private SortedList<FileRecord, FileRecord> _DirectoryCollection;

		#endregion
		/// <summary>
		/// Used by Siemens style file name formats
		/// </summary>
		public static void ParseDateFromSiemensFilePath(List<FileRecord> fileRecList)
		{
			// Only records whose CreationTime is null or MinValue are changed; records that
			// already have a time keep it.
			foreach (FileRecord fileRec in fileRecList)
			{
				if ((fileRec.CreationTime == null) || (fileRec.CreationTime == PQZDateTime.MinValue))
				{
					try
					{
						int startIndex = 0;
						// The name must contain a space; with no space there is one part, the
						// record is left unchanged and no exception occurs.
						string[] splittedValues = fileRec.FullName.Split(new string[] {" "}, StringSplitOptions.None);
						if (splittedValues.Length > 1)
						{
							// Scans back from the end of the part before the space to the last
							// underscore; with no underscore, startIndex stays 0 and the whole
							// part is treated as the date.
							for (int index = splittedValues[0].Length - 1; index >= 0; index--)
							{
								if (splittedValues[0][index] == '_')
								{
									startIndex = index + 1;
									break;
								}
							}
							string strDate = splittedValues[0].Substring(startIndex);
							// Keeps only the text before the first '%', then turns underscores
							// into colons, so "HH_mm_ss%rest" becomes "HH:mm:ss".
							string strTime = splittedValues[1].Split(new char[] {'%'})[0];
							strTime = strTime.Replace("_", ":");
							var strDateTime = strDate + " " + strTime;
							DateTime dt;
							var parseResult = DateTime.TryParseExact(strDateTime, "yyyy-MM-dd HH:mm:ss",
								CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);

							if (!parseResult)
							{
								// The fallback parses with the current culture, so a date that
								// fails the exact invariant format can still be accepted in a
								// local layout.
								parseResult = DateTime.TryParse(strDateTime, out dt);
							}

							if (parseResult)
							{
								fileRec.CreationTime = new PQZDateTime(dt);
							}
						}
					}
					catch (Exception)
					{
						// Any exception while parsing sets the time to MinValue, which leaves the
						// record eligible on a later call.
						fileRec.CreationTime = PQZDateTime.MinValue;
					}
				}
			}
		}

		/// <summary>
		/// COMPRESSED SPECIFIC METHOD!!! WE ARE RELYING ON THE FILE CREATION TIMES!!! 
		/// This Method will resolve Whx/untracked sessions
		/// yer:month:day:index.CHx files
		/// </summary>
		public static int CompareFileRecordPQZ(FileRecord File1, FileRecord File2)
		{
			// Records that are Equal compare as 0 before any name parsing.
			if (File1.Equals(File2))
			{
				return 0;
			}

			bool IsPQZFormat1 = PQZipUtils.IsPQZIPFileName(File1.FullName);
			bool IsPQZFormat2 = PQZipUtils.IsPQZIPFileName(File2.FullName);
			// Names in PQZIP format sort after names that are not.
			if (IsPQZFormat1 != IsPQZFormat2)
			{
				if (IsPQZFormat1)
					return 1;
				return -1;
			}

			string filepath1;
			PQZDateTime ts21;
			PQZTimeSpan duration1;
			int fileindex1;

			bool result1 = PQZipUtils.TryGetInfoFromFileName(File1.FullName, out ts21, out duration1, out fileindex1, out filepath1);

			string filepath2;
			PQZDateTime ts22;
			PQZTimeSpan duration2;
			int fileindex2;

			bool result2 = PQZipUtils.TryGetInfoFromFileName(File2.FullName, out ts22, out duration2, out fileindex2, out filepath2);

			// A name that fails to parse sorts after one that parses; if both fail, they compare
			// as 0.
			if (!result1 || !result2)
			{
				if (!result1 && result2)
					return 1;
				if (result1 && !result2)
					return -1;

				return 0;
			}

			if (ts21 == ts22)
			{
				// Same timestamp falls back to file index: indexes 3 and 5 give -2, so the first
				// record comes first.
				int diff2 = fileindex1 - fileindex2;
				if (diff2 == 0)
					return 0;
				return diff2;
			}
			if (ts21 > ts22)
			{
				return 1;
			}
			return -1;
		}

		public static int CompareFileRecordSylaniaPQ(FileRecord File1, FileRecord File2)
		{
			if (File1.Equals(File2))
			{
				return 0;
			}

			PQZDateTime ts21;
			BralevexPQFileUtils.GetCreationDate(File1, out ts21);

			PQZDateTime ts22;
			BralevexPQFileUtils.GetCreationDate(File2, out ts22);

			// Equal creation dates return 1, the opposite tie order from
			// BralevexPQFileNameComparer, so the two methods may order same-date records
			// differently.
			if (ts21 == ts22)
				return 1;
			// Returns the result of comparing the two creation dates.
			return ts21.CompareTo(ts22);

		}

		public static int CompareFileRecordTime(FileRecord File1, FileRecord File2)
		{
			// CaseInsensitiveComparer passes non-string values to the default comparer, so this is
			// a plain chronological compare with no name tie-break.
			return new CaseInsensitiveComparer().Compare(File1.CreationTime.DateTime, File2.CreationTime.DateTime);
		}
		#region Constructors

		/// <summary>
		/// Used for sorting directory name lists by name
		/// </summary>
		public FileRecordCollection(List<FileRecord> fileList,
			FENROBEX.Data.File.Common.ScanOrder scanOrder, bool isHigherIndex, FileRecord highestIndexFile)
		{
			IsHigherIndexExist = isHigherIndex;
			HighestIndexFile = highestIndexFile;
			// Both PQZip orders use the directory-name comparer, SortByTimeReverse uses the same
			// dictionary comparer as SortByDictionary, and any other value leaves the list null.
			switch (scanOrder)
			{
				case FENROBEX.Data.File.Common.ScanOrder.PQZipFileName:
					this._DirectoryCollection = new SortedList<FileRecord, FileRecord>(fileList.Count,
						new PQZipDirectoryNameComparer());
					break;
				case FENROBEX.Data.File.Common.ScanOrder.PQZipFileTime:
					this._DirectoryCollection = new SortedList<FileRecord, FileRecord>(fileList.Count,
						new PQZipDirectoryNameComparer());
					break;
				case FENROBEX.Data.File.Common.ScanOrder.SortByDictionary:
					this._DirectoryCollection = new SortedList<FileRecord, FileRecord>(fileList.Count,
						new DictionaryOrderComparer());
					break;
				case FENROBEX.Data.File.Common.ScanOrder.SortByIndex:
					this._DirectoryCollection = new SortedList<FileRecord, FileRecord>(fileList.Count, new IndexOrderComparer());
					break;
				case FENROBEX.Data.File.Common.ScanOrder.SortByTime:
					this._DirectoryCollection = new SortedList<FileRecord, FileRecord>(fileList.Count, new TimeOrderComparer());
					break;
				case FENROBEX.Data.File.Common.ScanOrder.SortByTimeReverse:
					this._DirectoryCollection = new SortedList<FileRecord, FileRecord>(fileList.Count,
						new DictionaryOrderComparer());
					break;
				case FENROBEX.Data.File.Common.ScanOrder.BralevexPQFileName:
					this._DirectoryCollection = new SortedList<FileRecord, FileRecord>(fileList.Count,
						new BralevexPQFileNameComparer());
					break;
			}
			if (fileList.Count != 0)
			{
				for (int i = 0; i < fileList.Count; i++)
				{
					FileRecord File = fileList[i];
					try
					{
						// ContainsKey searches with the comparer, not Equals, so two different
						// records that compare as 0 count as duplicates and the later one goes to
						// the invalid list.
						if (!this._DirectoryCollection.ContainsKey(File))
						{
							this._DirectoryCollection.Add(File, File);
						}
						else
						{
							// Only the first record in input order is kept; later equal-comparing
							// ones are kept here for callers through InvalidIndexFileRecords.
							_invalidIndexFileRecords.Add(File);
						}
					}
					catch
					{
					}
				}
				// Shrinks capacity to the final count, because duplicates and dropped records
				// leave the list smaller than the fileList.Count it was sized for.
				this._DirectoryCollection.TrimExcess();
			}
		}

		public FileRecordCollection()
		{
			// With this constructor both sorted lists stay null until filled elsewhere.
			HighestIndexFile = null;
			IsHigherIndexExist = false;
		}

		#endregion


		/// <summary>
		/// Initializes the sorted list of files for the given scan order; folders are not allowed
		/// </summary>
		/// <param name="fileList"></param>
		/// <param name="scanOrder"></param>
		/// <returns>true if the list holds any files</returns>
		public bool InitializeSortedFileList(List<FileRecord> fileList, FENROBEX.Data.File.Common.ScanOrder scanOrder)
		{
			if (_FileCollection == null)
			{
				// The comparer is picked only on the first call; later calls clear and reuse the
				// existing list, so a different scanOrder on a later call does not change the
				// ordering.
				switch (scanOrder)
				{
					case FENROBEX.Data.File.Common.ScanOrder.PQZipFileName:
						this._FileCollection = new SortedList<FileRecord, FileRecord>(fileList.Count, new PQZipFileNameComparer());
						break;
					case FENROBEX.Data.File.Common.ScanOrder.PQZipFileTime:
						this._FileCollection = new SortedList<FileRecord, FileRecord>(fileList.Count, new PQZipFileNameComparer());
						break;
					case FENROBEX.Data.File.Common.ScanOrder.SortByDictionary:
						this._FileCollection = new SortedList<FileRecord, FileRecord>(fileList.Count, new DictionaryOrderComparer());
						break;
					case FENROBEX.Data.File.Common.ScanOrder.SortByIndex:
						this._FileCollection = new SortedList<FileRecord, FileRecord>(fileList.Count, new IndexOrderComparer());
						break;
					case FENROBEX.Data.File.Common.ScanOrder.SortByTime:
						this._FileCollection = new SortedList<FileRecord, FileRecord>(fileList.Count, new TimeOrderComparer());
						break;
					case FENROBEX.Data.File.Common.ScanOrder.SortByTimeReverse:
						this._FileCollection = new SortedList<FileRecord, FileRecord>(fileList.Count,
							new DictionaryOrderComparer());
						break;
					case FENROBEX.Data.File.Common.ScanOrder.BralevexPQFileName:
						this._FileCollection = new SortedList<FileRecord, FileRecord>(fileList.Count,
							new BralevexPQFileNameComparer());
						break;
				}
			}
			else
			{
				this._FileCollection.Clear();
			}

			if (fileList.Count != 0)
			{
				for (int i = 0; i < fileList.Count; i++)
				{
					FileRecord File = fileList[i];
					// Throwing here leaves the records added so far in the list, so the collection
					// is partly filled after the exception.
					if (File.IsFolder)
					{
						throw new Exception("There are folders in the files list");
					}
					// Add throws on a key the comparer reports as already present; the PQZIP and
					// Bralevex comparers never report 0 for two different records, so those cases
					// do not throw here.
					this._FileCollection.Add(File, File);
				}
				this._FileCollection.TrimExcess();
			}

			if (this._FileCollection.Count > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// PQZip orders keep only entries whose names pass ValidateIndex; SortByTimeReverse and any
		/// unlisted order return an empty list.
		/// </summary>
		public List<FileRecord> GetAllValidFiles(FENROBEX.Data.File.Common.ScanOrder scanOrder)
		{
			List<FileRecord> results = new List<FileRecord>();
			switch (scanOrder)
			{
				case FENROBEX.Data.File.Common.ScanOrder.PQZipFileName:
				case FENROBEX.Data.File.Common.ScanOrder.PQZipFileTime:
					//filter
					foreach (KeyValuePair<FileRecord, FileRecord> pair in _FileCollection)
					{
						if (PQZipUtils.ValidateIndex(pair.Value.FullName))
						{
							results.Add(pair.Value);
						}
					}
					break;
				case FENROBEX.Data.File.Common.ScanOrder.SortByDictionary:
				case FENROBEX.Data.File.Common.ScanOrder.SortByIndex:
				case FENROBEX.Data.File.Common.ScanOrder.SortByTime:
				case FENROBEX.Data.File.Common.ScanOrder.BralevexPQFileName:
					// Copies all values in comparer order without filtering.
					results = _FileCollection.Values.ToList();
					break;
			}
			return results;
		}

		public bool IsFileCollectionEmpty()
		{
			if (this._FileCollection.Count > 0)
			{
				return false;
			}
			return true;
		}

		public void RemoveFile(List<StatusItem> RecordsToRemove)
		{
			int document = this._FileCollection.Count;
			foreach (StatusItem RecordsToRemove1 in RecordsToRemove)
			{
				// A new record is built from the item name and looked up with the comparer, so
				// removal succeeds only when the comparer reports 0 between it and the stored
				// record.
				this._FileCollection.Remove(new FileRecord(RecordsToRemove1.ItemName));
			}
			// Capacity is trimmed only when at least one entry was actually removed.
			if (document != this._FileCollection.Count)
			{
				this._FileCollection.TrimExcess();
			}
		}

		public void RemoveDirectory(FileRecord RecordToRemove)
		{
			int document = this._DirectoryCollection.Count;
			// Lookup uses the directory comparer, not reference or Equals.
			this._DirectoryCollection.Remove(RecordToRemove);
			if (document != this._DirectoryCollection.Count)
			{
				this._DirectoryCollection.TrimExcess();
				return;
			}
		}

		public void RemoveDirectories(List<FileRecord> recordsToRemove)
		{
			int document = this._DirectoryCollection.Count;

			foreach (FileRecord RecordsToRemove1 in recordsToRemove)
			{
				this._DirectoryCollection.Remove(RecordsToRemove1);
			}
			if (document != this._DirectoryCollection.Count)
			{
				this._DirectoryCollection.TrimExcess();
				return;
			}
		}


		/// <summary>
		/// A null argument throws; an empty list clears every file.
		/// </summary>
		public void RemoveAllFilesExcept(List<FileRecord> recordsToKeep)
		{
			if (recordsToKeep == null)
			{
				throw new ArgumentNullException("RecordsToKeep");
			}
			if (recordsToKeep.Count == 0)
			{
				this._FileCollection.Clear();
				return;
			}

			List<FileRecord> toRemove = new List<FileRecord>();

			//get the ones to remove

			foreach (var pair in _FileCollection)
			{
				// Membership uses List.Contains and therefore FileRecord.Equals, while the removal
				// below uses the comparer.
				if (!recordsToKeep.Contains(pair.Value))
				{
					toRemove.Add(pair.Key);
				}
			}

			int document = this._FileCollection.Count;
			// Keys are gathered first and removed afterwards, because removing from a SortedList
			// while enumerating it throws.
			toRemove.ForEach((Key) => { _FileCollection.Remove(Key); });

			if (document != this._FileCollection.Count)
			{
				this._FileCollection.TrimExcess();
			}
		}





		public void RemoveAllDirectoriesExcept(List<FileRecord> RecordsToKeep)
		{
			if (RecordsToKeep == null)
			{
				throw new ArgumentNullException("RecordsToKeep");
			}
			if (RecordsToKeep.Count == 0)
			{
				this._DirectoryCollection.Clear();

				// Only this empty-list path clears DirectoryWithHighestIndex; the pruning path
				// below leaves it unchanged.
				this.DirectoryWithHighestIndex = null;
				return;
			}

			List<FileRecord> toRemove = new List<FileRecord>();

			//get the ones to remove

			foreach (var pair in _DirectoryCollection)
			{
				if (!RecordsToKeep.Contains(pair.Value))
				{
					toRemove.Add(pair.Key);
				}
			}

			int document = this._DirectoryCollection.Count;
			toRemove.ForEach((Key) => { _DirectoryCollection.Remove(Key); });

			if (document != this._DirectoryCollection.Count)
			{
				this._DirectoryCollection.TrimExcess();
			}
		}

		public void SetHighestIndexFile()
		{
			IsHigherIndexExist = true;
			// Takes the last directory in comparer order; if the directory list is empty this
			// stores null while the flag is still set to true.
			HighestIndexFile = NewestDirectory;
		}

		public void ResetHighestIndexFile()
		{
			// Undoes SetHighestIndexFile, matching the state the parameterless constructor sets.
			IsHigherIndexExist = false;
			HighestIndexFile = null;
		}

		#region Properties
		public IEnumerable<FileRecord> InvalidIndexFileRecords
		{
			get { return _invalidIndexFileRecords; }
		}

		public bool HasInvalidIndexFiles
		{
			// True once the list-building constructor met at least one duplicate key.
			get { return _invalidIndexFileRecords.Count > 0; }
		}

		public FileRecord HighestIndexFile { get; private set; }

		public int DirectoryCount
		{
			get { return this._DirectoryCollection.Count; }
		}

		public int FileCount
		{
			get { return this._FileCollection.Count; }
		}
	

        public FileRecord DirectoryWithHighestIndex { get; private set; }

    
    /// <summary>
    /// This value is true if there is a directory with a higher index than all the files in this file collection
    /// </summary>
    public bool IsHigherIndexExist 
        {
            get; private set;
        }

		#region Newest Items

		public FileRecord NewestFile
		{
			get
			{
				if (_FileCollection.Count == 0)
					return null;

				// Last in comparer order; this is the newest only for orders that sort ascending
				// by time.
				return this._FileCollection.Values.Last();
			}
		}

		public FileRecord OldestFile
		{
			get
			{
				if (_FileCollection.Count == 0)
					return null;

				// First in comparer order, with the same caveat as NewestFile.
				return this._FileCollection.Values.First();
			}
		}

		public FileRecord NewestDirectory
		{
			get
			{
				if (_DirectoryCollection.Count == 0)
					return null;

				// Last entry under the directory comparer, which for PQZip orders is the highest
				// directory index.
				return this._DirectoryCollection.Values.Last();
			}
		}

		public FileRecord OldestDirectory
		{
			get
			{
				if (_DirectoryCollection.Count == 0)
					return null;

				return this._DirectoryCollection.Values.First();
			}
		}
		#endregion

		#endregion
	

		#region Sorting Comparers


		public class DictionaryOrderComparer : IComparer<FileRecord>
		{
			int IComparer<FileRecord>.Compare(FileRecord x, FileRecord y)
			{
				// The parameterless CaseInsensitiveComparer uses the current culture, so name
				// order can vary with the thread's culture.
				return new CaseInsensitiveComparer().Compare(x.FullName, y.FullName);
			}
		}

		public class IndexOrderComparer : IComparer<FileRecord>
		{
			int IComparer<FileRecord>.Compare(FileRecord x, FileRecord y)
			{
				// Compares names exactly as DictionaryOrderComparer does, so SortByIndex gives
				// plain case-insensitive name order.
				return new CaseInsensitiveComparer().Compare(x.FullName, y.FullName);


			}
		}

		public class TimeOrderComparer : IComparer<FileRecord>
		{
			int IComparer<FileRecord>.Compare(FileRecord x, FileRecord y)
			{
				// Chronological compare, with the name used only to break ties; records equal in
				// both time and name compare as 0.
				int result = new CaseInsensitiveComparer().Compare(x.CreationTime.DateTime, y.CreationTime.DateTime);
				if (result == 0)
				{
					//for case where creation time is equal
					return new CaseInsensitiveComparer().Compare(x.FullName, y.FullName);
				}
				return result;
			}
		}

		private class PQZipFileNameComparer : IComparer<FileRecord>
		{
			int IComparer<FileRecord>.Compare(FileRecord File1, FileRecord File2)
			{
				// Only records that are Equal compare as 0; any other pair gets a non-zero result.
				if (File1.Equals(File2))
				{
					return 0;
				}

				bool IsPQZFormat1 = PQZipUtils.IsPQZIPFileName(File1.FullName);
				bool IsPQZFormat2 = PQZipUtils.IsPQZIPFileName(File2.FullName);
				if (IsPQZFormat1 != IsPQZFormat2)
				{
					if (IsPQZFormat1)
						return 1;
					return -1;
				}

				string filepath1;
				PQZDateTime ts21;
				PQZTimeSpan duration1;
				int fileindex1;

				bool result1 = PQZipUtils.TryGetInfoFromFileName(File1.FullName, out ts21, out duration1,
					out fileindex1, out filepath1);

				string filepath2;
				PQZDateTime ts22;
				PQZTimeSpan duration2;
				int fileindex2;

				bool result2 = PQZipUtils.TryGetInfoFromFileName(File2.FullName, out ts22, out duration2,
					out fileindex2, out filepath2);

				// Returns -1 when either name fails to parse, whichever side it is on.
				if (!result1 || !result2)
				{
					return -1;
				}

				if (ts21 == ts22)
				{
					int diff2 = fileindex1 - fileindex2;
					// Equal timestamp and equal index give 1, so two distinct records never
					// compare equal.
					if (diff2 == 0)
						return 1;
					return diff2;
				}
				if (ts21 > ts22)
				{
					return 1;
				}
				return -1;
			}
		}

		private class PQZipDirectoryNameComparer : IComparer<FileRecord>
		{
			int IComparer<FileRecord>.Compare(FileRecord File1, FileRecord File2)
			{
				string File1Name = File1.FullName;
				string File2Name = File2.FullName;

				// A single leading slash is removed so that "/F..." and "F..." are handled alike.
				if (File1.FullName.StartsWith("/"))
				{
					File1Name = File1.FullName.Substring(1);
				}
				if (File2.FullName.StartsWith("/"))
				{
					File2Name = File2.FullName.Substring(1);
				}

				// Names not starting with "F" are ordered by the index taken from the directory
				// name.
				if (File1Name.StartsWith("F") == false &&
					File2Name.StartsWith("F") == false)
				{
					int index1 = PQZipUtils.GetIndexFromDirectory(File1Name);
					int index2 = PQZipUtils.GetIndexFromDirectory(File2Name);

					if (index1 == -1 && index2 == -1)
					{
						// When neither name has an index and both records are flagged, they sort
						// newest first: ticks 100 against 200 give sign(100) = 1, so the older
						// first record is placed after.
						if (File1.IsSortByCreationDateField == true && File2.IsSortByCreationDateField == true)
						{
							if (File1.CreationTime == null || File2.CreationTime == null)
							{
								System.Diagnostics.Debug.Assert(false);

							}
							return Math.Sign(File2.CreationTime.TicksTelroLor - File1.CreationTime.TicksTelroLor);
						}
						// When neither name has an index and the records are not both flagged, the
						// first argument is always placed before.
						return -1;
					}

					// Equal indexes fall back to the timestamp in the directory name; the validity
					// flag from parsing is not checked.
					if (index1 == index2)
					{

						//it should never happen two directories have the same index.
						bool isValid;
						PQZDateTime ts3 = PQZipUtils.GetTSFromDirectory(File1Name, out isValid);

						PQZDateTime ts4 = PQZipUtils.GetTSFromDirectory(File2Name, out isValid);

						if (ts3 > ts4)
						{
							return 1;
						}
						else if (ts3 < ts4)
						{
							return -1;
						}
						else
						{
							return 0;
						}
					}
					// Index difference: 3 against 7 gives -4, and an unindexed name (-1) sorts
					// before any indexed one.
					return index1 - index2;
				}
				if (File1Name.StartsWith("F") && File2Name.StartsWith("F"))
					{
						// Both names start with "F": these indexes come from the unstripped
						// FullName, and the result is their difference.
						int index1 = PQZipUtils.GetIndexFromDirectory(File1.FullName);
						int index2 = PQZipUtils.GetIndexFromDirectory(File2.FullName);
						return index1 - index2;
					}

					// When only one name starts with "F", that one sorts first.
					if (File1Name.StartsWith("F"))
					{
						return -1;
					}
					
					if (File2Name.StartsWith("F"))
					{
						return 1;
					}

				
				return -1;

			}
		}

		public class BralevexPQFileNameComparer : IComparer<FileRecord>
		{
			int IComparer<FileRecord>.Compare(FileRecord File1, FileRecord File2)
			{
				// Only records that are Equal compare as 0.
				if (File1.Equals(File2))
				{
					return 0;
				}

				PQZDateTime ts21;
				BralevexPQFileUtils.GetCreationDate(File1, out ts21);

				PQZDateTime ts22;
				BralevexPQFileUtils.GetCreationDate(File2, out ts22);

				// On equal creation dates the first argument is placed before, so ties never
				// compare as 0 and Add never rejects them.
				if (ts21 == ts22)
					return -1;

				return ts21.CompareTo(ts22);
			}
		}
		#endregion
	}
}
