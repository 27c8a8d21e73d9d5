using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace FENROBEX.Server.Common.PQZIP
{
    /// <summary>
    /// Keeps files and folders in two lists that are sorted by the time and index parsed from their
    /// names. A folder pulled out by ExtractDirectoryWithLargestIndex is held apart in
    /// _DirectoryWithHighestIndex. The name hash sets are built lazily and are set back to null
    /// whenever a removal could make them stale.
    /// </summary>
    public class PQZIPFileRecordCollection : ICloneable
    {
        private PQZIPFileRecord _DirectoryWithHighestIndex;
        private SortedList<string, PQZIPFileRecord> _FileCollection;
        private SortedList<string, PQZIPFileRecord> _DirectoryCollection;
        private HashSet<string> _FileNameHashSetCache;
        private HashSet<string> _DirectoryHashSetCache;

        // Represents the max duration, as a time span, that a PQZIP record can be specified for
        private readonly TimeSpan MAX_DURATION_FOR_RECORD = new TimeSpan(3, 0, 0);

        /// <summary>
        /// The default constructor that is the only constructors, except for IClonable, that this classes implements.
        /// 
        /// Assumes the the passed list provides records that will be kept in collection or set
        /// appropriate instance variables.
        /// 
        /// When sending to the server, or when clients/servers use a constructor or property where its parameters 
        /// are of this type, then it expects that the elements in the list are sorted by creation date/index.
        /// 
        /// When PQZIPFileAccess is using this class, there will be special constructors that do additional filtering.
        /// As stated, this class does not create these constructors, it can not properly construct an instance of
        /// itself when it does not know certain information, like timeframe or max file/directory infomation.
        /// </summary>
        /// <param name="List"></param>
        public PQZIPFileRecordCollection(List<PQZIPFileRecord> List)
        {
            // By default, set up the size of the collection to be that of the list we are setting to
            // SortedList class does not have a constructor that takes a list
            _DirectoryCollection = new SortedList<string, PQZIPFileRecord>(List.Count, new PQZipDirectoryNameComparer());
            // Capacity is List.Count for both lists, so each one starts oversized until TrimExcess
            // runs. The comparer decides the order, so the order of the input list does not matter
            // for sorting.
            _FileCollection = new SortedList<string, PQZIPFileRecord>(List.Count, new PQZipFileNameComparer());

            if (List.Count != 0)
            {
                for (int i = 0; i < List.Count; i++)
                {
                    PQZIPFileRecord record = List[i];
                    if (record.IsFolder)
                    {
                        // SortedList.Add throws on a duplicate key, and for this list a duplicate
                        // is a name that the comparer ranks equal to another, not only the same
                        // string. So two records with the same name make construction fail.
                        _DirectoryCollection.Add(record.Name, record);
                    }
                    else
                    {
                        _FileCollection.Add(record.Name, record);
                    }
                }

                // This only releases the spare capacity left over from sizing both lists to the
                // whole input.
                _FileCollection.TrimExcess();
                _DirectoryCollection.TrimExcess();
            }
            
            // This is false on creation, if there is an instance where we don't use a constructor
            // or properties that assume directories are sorted by time where no extra processing is needed.
            ChangedSinceCreation = false;
            _DirectoryWithHighestIndex = null;
        }

        /// <summary>
        /// Contains the directory with the largest "index", or "D####.index", directory in the collection.
        /// This is stored at a seperate property, when asked for with DirectoryRecords, it is re-added
        /// to the list of directories, which won't effect the internal list.
        /// </summary>
        public PQZIPFileRecord DirectoryWithHighestIndex
        {
            get
            {
                return _DirectoryWithHighestIndex;
            }
        }

        /// <summary>
        /// Returns the newest file in the collection, based on timestamp. Null if none exist
        /// </summary>
        public PQZIPFileRecord NewestFile
        {
            get
            {
                if (this._FileCollection.Count == 0)
                {
                    return null;
                }
                else
                {
                    // The last value is the newest because the comparer sorts by creation time and
                    // then index. Names that are not in PQZIP format sort after those that are, so
                    // this can return one of them instead.
                    return this._FileCollection.Values.Last<PQZIPFileRecord>();
                }
            }
        }

        /// <summary>
        /// Returns the oldest file in the collection, based on timestamp. Null if none exist
        /// </summary>
        public PQZIPFileRecord OldestFile
        {
            get
            {
                if (this._FileCollection.Count == 0)
                {
                    return null;
                }
                else
                {
                    return this._FileCollection.Values.First<PQZIPFileRecord>();
                }
            }
        }

        /// <summary>
        /// Returns the newest directory in the collection, based on timestamp. Null if none exist
        /// </summary>
        public PQZIPFileRecord NewestDirectory
        {
            get
            {
                if (this._DirectoryCollection.Count == 0)
                {
                    return null;
                }
                else
                {
                    return this._DirectoryCollection.Values.Last<PQZIPFileRecord>();
                }
            }
        }

        /// <summary>
        /// Returns the oldest directory in the collection, based on timestamp. Null if none exist
        /// </summary>
        public PQZIPFileRecord OldestDirectory
        {
            get
            {
                if (this._DirectoryCollection.Count == 0)
                {
                    return null;
                }
                else
                {
                    return this._DirectoryCollection.Values.First<PQZIPFileRecord>();
                }
            }
        }

        /// <summary>
        /// Returns a hashset of all the file names in the collection
        /// </summary>
        public HashSet<string> FileNameHashSet
        {
            get
            {
                if (this._FileNameHashSetCache == null)
                {
                    // The set is built once from the current keys. The removal methods either
                    // update it or set it to null so the next read rebuilds it.
                    _FileNameHashSetCache = new HashSet<string>(this._FileCollection.Keys);
                }

                return this._FileNameHashSetCache;
            }
        }

        /// <summary>
        /// Returns a hashset of all the directory names in the collection
        /// </summary>
        public HashSet<string> DirectoryHashSetCache
        {
            get
            {
                if (this._DirectoryHashSetCache == null)
                {
                    _DirectoryHashSetCache = new HashSet<string>(this._DirectoryCollection.Keys);
                    
                    // The extracted folder is no longer in _DirectoryCollection, but it is added
                    // here so that name lookups still find it.
                    if(_DirectoryWithHighestIndex != null)
                        _DirectoryHashSetCache.Add(_DirectoryWithHighestIndex.Name);
                }

                return this._DirectoryHashSetCache;
            }
        }

        /// <summary>
        /// Returns all the file entries in the collection.
        /// </summary>
        public ICollection<PQZIPFileRecord> FileRecords
        {
            // This returns the live Values view. Changes made through it bypass
            // ChangedSinceCreation and the hash set caches.
            get { return _FileCollection.Values; }
        }

        /// <summary>
        /// Returns all the directory entries in the collection.
        /// </summary>
        public ICollection<PQZIPFileRecord> Directories
        {
            get 
            {
                return _DirectoryCollection.Values;
            }
        }

        /// <summary>
        /// Finds record in collection based on passed name
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public PQZIPFileRecord this[string Name]
        {
            get 
            {
                PQZIPFileRecord ret_val = null;
                // Files are checked first, so if a name is in both lists the file record wins. The
                // extracted highest-index folder is never found here.
                if (this._FileCollection.TryGetValue(Name, out ret_val))
                    return ret_val;    
                if(this._DirectoryCollection.TryGetValue(Name, out ret_val))
                    return ret_val;
                return null;
            }
        }

        /// <summary>
        /// The number of files in the collection
        /// </summary>
        public int FileCount
        {
            get { return _FileCollection.Count; }
        }

        /// <summary>
        /// The number of directories in the collection
        /// </summary>
        public int DirectoryCount
        {
            get { return _DirectoryCollection.Count; }
        }

        /// <summary>
        /// Extracts the directory with the largest index and stores it into a seperate member variable
        /// It is assumed the index is unique and this should be run after the date range has been processed.
        /// If the directory is empty, there is no records left.
        /// If already excluded, this function does not excluded.
        /// </summary>
        public void ExtractDirectoryWithLargestIndex()
        {
            // The method does nothing once a folder has been extracted. To pick again,
            // _DirectoryWithHighestIndex must first be cleared.
            if (this._DirectoryWithHighestIndex == null)
            {
                int max_index = 0;
                string directory_key = string.Empty;
                if (this._DirectoryCollection.Count == 0)
                    return; // No directories to exclude then

                foreach (string key in _DirectoryCollection.Keys)
                {
                    int index = PQZipUtils.GetIndexFromDirectory(key);
                    // Using >= means a later key wins a tie. Since max_index starts at 0, any
                    // folder whose index is 0 or more is picked.
                    if (index >= max_index)
                    {
                        max_index = index;
                        directory_key = key;
                    }
                }

                if (!string.IsNullOrEmpty(directory_key))
                {
                    this._DirectoryWithHighestIndex = this._DirectoryCollection[directory_key];
                    // The last remaining folder stays in the list as well as in the separate
                    // field, so the list is never emptied by this method.
                    if (this._DirectoryCollection.Count > 1)
                        _DirectoryCollection.Remove(directory_key);
                }
                else
                {
                    this._DirectoryWithHighestIndex = null;
                }
            }
            
        }

        #region IClonable Support
        /// <summary>
        /// Clones this instance with its own record lists.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies the cache references and _DirectoryWithHighestIndex. The two
            // lists are rebuilt below so the clone can be changed on its own, but the records
            // themselves are shared between both copies.
            PQZIPFileRecordCollection recordCollection = (PQZIPFileRecordCollection)this.MemberwiseClone();

            recordCollection._FileCollection = new SortedList<string, PQZIPFileRecord>(this._FileCollection.Count, new PQZipFileNameComparer());
            recordCollection._DirectoryCollection = new SortedList<string, PQZIPFileRecord>(this._DirectoryCollection.Count, new PQZipDirectoryNameComparer());

            // These lines null the caches on this instance, not on the clone. The clone therefore
            // keeps the cache references it copied from the original.
            this._FileNameHashSetCache = null;
            this._DirectoryHashSetCache = null;

            foreach (KeyValuePair<string, PQZIPFileRecord> pair in this._FileCollection)
            {
                recordCollection._FileCollection.Add(pair.Key, pair.Value);
            }
            recordCollection._FileCollection.TrimExcess();

            foreach (KeyValuePair<string, PQZIPFileRecord> pair in this._DirectoryCollection)
            {
                recordCollection._DirectoryCollection.Add(pair.Key, pair.Value);
            }

            recordCollection._DirectoryCollection.TrimExcess();

            return recordCollection;
        }
        #endregion

        #region Rule Applications
        /// <summary>
        /// Removes the speicifed records from the class list
        /// </summary>
        /// <param name="RecordToRemove"></param>
        /// <returns></returns>
        public void RemoveFile(string RecordToRemove)
        {
            int count = _FileCollection.Count;
            _FileCollection.Remove(RecordToRemove);

            // The single-name removal keeps the cache in step by removing the name from it,
            // instead of discarding the whole cache as the batch removals do.
            if (_FileNameHashSetCache != null)
                _FileNameHashSetCache.Remove(RecordToRemove);

            if (_FileCollection.Count != count)
                ChangedSinceCreation = true;
        }

        /// <summary>
        /// Removes the speicifed records from the class list
        /// </summary>
        /// <param name="RecordToRemove"></param>
        /// <returns></returns>
        public void RemoveDirectory(string RecordToRemove)
        {
            int count = _DirectoryCollection.Count;
            _DirectoryCollection.Remove(RecordToRemove);

            if (_DirectoryHashSetCache != null)
                _DirectoryHashSetCache.Remove(RecordToRemove);
            if (_DirectoryCollection.Count != count)
                ChangedSinceCreation = true;
        }

         /// <summary>
        /// Removes all specified files from the the directory, will only commit changes after reading all passed in names
        /// </summary>
        /// <param name="RecordsToRemove"></param>
        /// <returns></returns>
        public void RemoveFile(HashSet<string> RecordsToRemove)
        {
            int old_count = _FileCollection.Count;
            foreach (string file in RecordsToRemove)
            {
                _FileCollection.Remove(file);
            }

            // Comparing the counts before and after means ChangedSinceCreation is only set when at
            // least one name actually matched.
            if (old_count != _FileCollection.Count)
            {
                _FileCollection.TrimExcess();
                _FileNameHashSetCache = null;
                ChangedSinceCreation = true;
            }
        }

        /// <summary>
        /// Removes all specified directories from the the directory, will only commit changes after reading all passed in names
        /// </summary>
        /// <param name="RecordsToRemove"></param>
        /// <returns></returns>
        public void RemoveDirectory(HashSet<string> RecordsToRemove)
        {
            int old_count = _DirectoryCollection.Count;
            foreach (string file in RecordsToRemove)
            {
                _DirectoryCollection.Remove(file);
            }

            if (old_count != _DirectoryCollection.Count)
            {
                // This trims the file list, not the directory list.
                _FileCollection.TrimExcess();
                _DirectoryHashSetCache = null;
                ChangedSinceCreation = true;
            }
        }

        /// <summary>
        /// Removes all Files here except the list passed in
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Occurs if RecordsToKeep is null</exception>
        public void RemoveAllFilesExcept(HashSet<string> RecordsToKeep)
        {
            if (RecordsToKeep == null)
                throw new ArgumentNullException("RecordsToKeep");

            // An empty keep set removes every file and returns early.
            if (RecordsToKeep.Count == 0)
            {
                if (this._FileCollection.Count != 0)
                    ChangedSinceCreation = true;
                this._FileCollection.Clear();
                _FileNameHashSetCache = null;
                return;
            }

            // Keys to remove are collected first because removing from a SortedList while
            // enumerating its Keys would throw.
            List<string> to_remove = new List<string>();
            foreach (string key in _FileCollection.Keys)
            {
                if (!RecordsToKeep.Contains(key))
                {                     
                   to_remove.Add(key);
                }                
            }

            int old_count = _FileCollection.Count;
            to_remove.ForEach(Key => { _FileCollection.Remove(Key); });

            if (old_count != _FileCollection.Count)
            {
                _FileCollection.TrimExcess();
                _DirectoryCollection.TrimExcess();
                _FileNameHashSetCache = null;
                ChangedSinceCreation = true;
            }
        }

        /// <summary>
        /// Removes all directories here except the list passed in
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Occurs if RecordsToKeep is null</exception>
        public void RemoveAllDirectoriesExcept(HashSet<string> RecordsToKeep)
        {
            if (RecordsToKeep == null)
                throw new ArgumentNullException("RecordsToKeep");

            if (RecordsToKeep.Count == 0)
            {
                if (this._DirectoryCollection.Count != 0)
                    ChangedSinceCreation = true;
                this._DirectoryCollection.Clear();
                _DirectoryHashSetCache = null;
                // Clearing with an empty keep set also drops the extracted folder. The removal
                // loop below never touches that field.
                _DirectoryWithHighestIndex = null;
                return;
            }

            List<string> to_remove = new List<string>();
            foreach (string key in _DirectoryCollection.Keys)
            {
                if (!RecordsToKeep.Contains(key))
                {
                    to_remove.Add(key);
                }
            }

            int old_count = _DirectoryCollection.Count;
            to_remove.ForEach(Key => { _DirectoryCollection.Remove(Key); });

            if (old_count != _DirectoryCollection.Count)
            {
                _DirectoryCollection.TrimExcess();
                _DirectoryHashSetCache = null;
                ChangedSinceCreation = true;
            }
        }


        /// <summary>
        /// Removes all files that does not fall within specified start and end times.
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        public void RemoveFileByDate(DateTime StartTime, DateTime EndTime)
        {
            // A range of MinValue to MaxValue is treated as no filter at all.
            if (StartTime == DateTime.MinValue 
                && EndTime == DateTime.MaxValue)
                return;

            SortedList<string, PQZIPFileRecord> dirs =
                new SortedList<string, PQZIPFileRecord>(new PQZipFileNameComparer());
            foreach (PQZIPFileRecord info in this._FileCollection.Values)
            {
                // Assumes that the raw data info is before end time
                // Assumes that raq data falls within the range
                if (info.CreationDate <= EndTime && info.CreationDate > DateTime.MinValue)
                {
                    if (info.CreationDate >= StartTime)
                    {
                        dirs.Add(info.Name, info);
                    }
                    else if (info.CreationDate + info.DataDuration >= StartTime)
                    {
                        dirs.Add(info.Name, info);
                    }
                }
            }

            // The filtered list replaces the old one only when its count differs, because a
            // smaller count means something was filtered out.
            if (dirs.Count != this._FileCollection.Count)
            {
                this._FileCollection = dirs;
                this._FileNameHashSetCache = null;
                ChangedSinceCreation = true;
            }
        }

        /// <summary>
        /// Removes all directories that does not fall within specified start and end times.
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        public void RemoveDirectoryByDate(DateTime StartTime, DateTime EndTime)
        {
            if (StartTime == DateTime.MinValue
                && EndTime == DateTime.MaxValue)
                return;

            SortedList<string, PQZIPFileRecord> dirs =
                new SortedList<string, PQZIPFileRecord>(new PQZipDirectoryNameComparer());

            foreach (PQZIPFileRecord info in this._DirectoryCollection.Values)
            {
                // Names whose second character is 'F' are tested by their start time alone. All
                // other folders are kept when the time they span overlaps the range by more than
                // zero.
                if (info.Name.Substring(1).StartsWith("F"))
                {
                    if (info.CreationDate <= EndTime && info.CreationDate > DateTime.MinValue
                    && info.CreationDate >= StartTime)
                    {
                        dirs.Add(info.Name, info);
                    }
                }
                else
                {
                    TimeSpan result = PQZipUtils.GetIntersection(info.CreationDate, info.EndDate, StartTime, EndTime);
                    if (result > TimeSpan.Zero)
                    {
                        dirs.Add(info.Name, info);
                    }
                }
            }

            // The extracted folder is kept if it started before EndTime. Otherwise it is dropped,
            // and a replacement is pulled out of the filtered list.
            if (_DirectoryWithHighestIndex != null)
            {
                // We have to assume this directory is inside of the timeframes as it can't of been included 
                if (this._DirectoryWithHighestIndex.CreationDate < EndTime && this._DirectoryWithHighestIndex.CreationDate >= DateTime.MinValue)
                {
                    // The extracted folder is put back into the list itself. After this, it sits
                    // both in the list and in _DirectoryWithHighestIndex.
                    if (!dirs.ContainsKey(_DirectoryWithHighestIndex.Name))
                        dirs.Add(_DirectoryWithHighestIndex.Name, _DirectoryWithHighestIndex);
                }
                else
                {
                    _DirectoryWithHighestIndex = null;
                    ExtractDirectoryWithLargestIndex(dirs);
                }
            }

            if (dirs.Count != this._DirectoryCollection.Count)
            {
                this._DirectoryCollection = dirs;
                this._DirectoryHashSetCache = null;
                ChangedSinceCreation = true;
            }
        }


        /// <summary>
        /// Removes all records that exist on disk.
        /// </summary>
        public void RemoveByExistingFiles(string FolderFullPath)
        {
            HashSet<string> files_to_exclude = new HashSet<string>();
            foreach (PQZIPFileRecord file in this._FileCollection.Values)
            {
                if (File.Exists(Path.Combine(FolderFullPath, file.Name)))
                    files_to_exclude.Add(file.Name);
            }

            this.RemoveFile(files_to_exclude);
        }

        /// <summary>
        /// Removes all records that exist on disk.
        /// </summary>
        public void RemoveByExistingDirectories(string FolderFullParh)
        {
            HashSet<string> files_to_exclude = new HashSet<string>();
            foreach (PQZIPFileRecord file in this._DirectoryCollection.Values)
            {
                if (Directory.Exists(Path.Combine(FolderFullParh, file.Name.TrimStart('/'))))
                    files_to_exclude.Add(file.Name);
            }

            this.RemoveDirectory(files_to_exclude);
        }

        /// <summary>
        /// Returns if the file is in the collection
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public bool ContainsFile(string Name)
        {
            return this._FileCollection.ContainsKey(Name);
        }

        /// <summary>
        /// Returns if the directory is in the collection
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public bool ContainsDirectory(string Name)
        {
            return this._DirectoryCollection.ContainsKey(Name);
        }

        /// <summary>
        /// Indicates if the collection was changed since creation of this instance. Does not account for manual changes
        /// by directly using the underlying collections, ie. adding, removing or clearning directories via the
        /// FileRecords and Directories properties.
        /// </summary>
        public bool ChangedSinceCreation { get; private set; }

        /// <summary>
        /// Before finds the item based on the record given.
        /// As all PQ records are unqiue (besides the name), it can be determined when compring those.
        /// As such, the interface assumes it will always be able to find the interface.
        /// </summary>
        /// <returns></returns>
        public PQZIPFileRecord Before(PQZIPFileRecord Item)
        {
            if (Item.IsFolder)
            {
                // IndexOfKey uses the comparer, so it finds an entry that the comparer ranks
                // equal, not only an exact name. An index of -1 (not found) and 0 (first entry)
                // both return null.
                int index = _DirectoryCollection.IndexOfKey(Item.Name);
                if (index <= 0)
                {
                    return null;
                }
                else
                {
                    KeyValuePair<string, PQZIPFileRecord> val = this._DirectoryCollection.ElementAt(index - 1);
                    return val.Value;
                }
            }
            else
            {
                int index = _FileCollection.IndexOfKey(Item.Name);
                if (index <= 0)
                {
                    return null;
                }
                else
                {
                    KeyValuePair<string, PQZIPFileRecord> val = this._FileCollection.ElementAt(index - 1);
                    return val.Value;
                }
            }
        }

        /// <summary>
        /// After finds the item based on the record given.
        /// As all PQ records are unqiue (besides the name), it can be determined when compring those.
        /// As such, the interface assumes it will always be able to find the interface.
        /// </summary>
        /// <returns></returns>
        public PQZIPFileRecord After(PQZIPFileRecord Item)
        {
            if (Item.IsFolder)
            {
                int index = _DirectoryCollection.IndexOfKey(Item.Name);
                // This returns null when the item is not found or is the last entry.
                if (index == -1 || index == _DirectoryCollection.Count - 1)
                {
                    return null;
                }
                else
                {
                    KeyValuePair<string, PQZIPFileRecord> val = this._DirectoryCollection.ElementAt(index + 1);
                    return val.Value;
                }
            }
            else
            {
                int index = _FileCollection.IndexOfKey(Item.Name);
                if (index == -1 || index == _FileCollection.Count - 1)
                {
                    return null;
                }
                else
                {
                    KeyValuePair<string, PQZIPFileRecord> val = this._FileCollection.ElementAt(index + 1);
                    return val.Value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Inner compare strategy for PQZIPFileRecord, which assumes that the names of the PQZIP File passed in are PQZIP formated names
        /// Compares based on the following:
        /// DateTime of Creation of PQZIP File
        /// Index of PQZIP File
        /// </summary>
        private class PQZipFileNameComparer : IComparer<string>
        {
            /// <summary>
            /// Names in PQZIP format sort after all other names. Names in PQZIP format order by
            /// parsed creation date, then by file index.
            /// </summary>
            int IComparer<string>.Compare(string File1, string File2)
            {
                if (File1.Equals(File2))
                    return 0;

                bool x_isPQFile = PQZipUtils.IsPQZIPFileName(File1);
                bool y_isPQFile = PQZipUtils.IsPQZIPFileName(File2);

                if (x_isPQFile != y_isPQFile)
                {
                    // Priotize PQZIP files
                    if (x_isPQFile)
                        return 1;
                    else
                        return -1;
                }

                DateTime xCreationDate;
                TimeSpan xDuration;
                int x_index;
                bool x_success = PQZipUtils.TryGetInfoFromFileName(File1, out xCreationDate, out xDuration, out x_index);

                DateTime yCreationDate;
                TimeSpan yDuration;
                int y_index;
                bool y_success = PQZipUtils.TryGetInfoFromFileName(File2, out yCreationDate, out yDuration, out y_index);

                // If a name can't be parsed as a PQZIP file, it sorts before one that can
                if (!x_success || !y_success)
                {
                    // Names that both fail to parse are ordered by ordinal comparison, so the
                    // order does not depend on which argument comes first.
                    if (x_success != y_success)
                        return x_success ? 1 : -1;
                    return string.CompareOrdinal(File1, File2);
                }

                if (xCreationDate == yCreationDate)
                {
                    int x_indexNumber = PQZipUtils.GetIndexFromFile(File1);
                    int y_indexNumber = PQZipUtils.GetIndexFromFile(File2);
                    int val = x_indexNumber - y_indexNumber;

                    // Catch the case where they are having troubles
                    if (val == 0)
                    {
                        // Equal dates and equal indexes for different strings return 1, never 0.
                        // So two such names never count as the same key, but IndexOfKey and
                        // ContainsKey cannot find them either.
                        return 1;
                    }
                    else
                    {
                        return val;
                    }
                }

                // If they aren't the same hour, compare the hours and if the x 
                // is greater return greater than 0, otherwise return an int < 0
                if (xCreationDate > yCreationDate)
                {
                    return 1;
                }

                return -1;
            }
        }

        /// <summary>
        /// Inner compare strategy for GZIPFileRecord, which assumes that the names of the passed in directories are strictly
        /// directories names.
        /// </summary>
        private class PQZipDirectoryNameComparer : IComparer<string>
        {
            /// <summary>
            /// A leading '/' is removed before the 'F' check. Folders starting with 'F' sort before
            /// all others, and within each group the order is timestamp, then index.
            /// </summary>
            int IComparer<string>.Compare(string File1, string File2)
            {
                DateTime x_ts = PQZipUtils.GetTSFromDirectory(File1);

                DateTime y_ts = PQZipUtils.GetTSFromDirectory(File2);

                string x_compare = File1;
                string y_compare = File2;
                if (File1.StartsWith("/")) x_compare = File1.Substring(1);
                if (File2.StartsWith("/")) y_compare = File2.Substring(1);

                if(!x_compare.StartsWith("F") && !y_compare.StartsWith("F"))
                {
                    if (x_ts == y_ts)
                    {
                        int x_index = PQZipUtils.GetIndexFromDirectory(x_compare);
                        int y_index = PQZipUtils.GetIndexFromDirectory(y_compare);

                        return x_index - y_index;

                    }

                        // If they aren't the same hour, compare the hours and if the x 
                        // is greater return greater than 0, otherwise return an int < 0
                        if (x_ts > y_ts)
                            return 1;
                        return -1;
                 }
                 // If both are flow directories
                 else if(x_compare.StartsWith("F") && y_compare.StartsWith("F"))
                 {
                        if (x_ts == y_ts)
                        {
                            // For 'F' folders, the index is read from the original names,
                            // including any leading '/'.
                            int x_index = PQZipUtils.GetIndexFromDirectory(File1);
                            int y_index = PQZipUtils.GetIndexFromDirectory(File2);

                            return x_index - y_index;

                        }

                        // If they aren't the same hour, compare the hours and if the x 
                        // is greater return greater than 0, otherwise return an int < 0
                        if (x_ts > y_ts)
                            return 1;
                        return -1;
                }
                 else
                 {
                     if (x_compare.StartsWith("F"))
                         return -1;
                     else if (y_compare.StartsWith("F"))
                         return 1;
                     // When neither name starts with 'F', this branch cannot be reached, because
                     // those pairs are handled above.
                     return -1;

                 }
                 
            }
        }


        #region Helper Methods

        /// <summary>
        /// Extracts the directory with the largest index and stores it into a seperate member variable
        /// It is assumed the index is unique and this should be run after the date range has been processed.
        /// If the directory is empty, there is no records left.
        /// If already excluded, this function does not excluded.
        /// </summary>
        public void ExtractDirectoryWithLargestIndex(SortedList<string, PQZIPFileRecord> dirs)
        {
            // This overload works on a list the caller passes in, not on _DirectoryCollection, and
            // uses the file-style index from GetIndexFromFile.
            if (dirs == null || dirs.Count == 0)
                return; // No directories to exclude then

            int max_index = 0;
            string directory_key = string.Empty;
            foreach (string key in dirs.Keys)
            {
                int index = PQZipUtils.GetIndexFromFile(key);
                if (index >= max_index)
                {
                    max_index = index;
                    directory_key = key;
                }
            }

            if (!string.IsNullOrEmpty(directory_key))
            {
                this._DirectoryWithHighestIndex = dirs[directory_key];
                // The chosen folder is removed from dirs unless it is the only entry, the same
                // rule as in the overload without parameters.
                if (dirs.Count > 1)
                    dirs.Remove(directory_key);
            }
            else
            {
                this._DirectoryWithHighestIndex = null;
            }
        }

        #endregion
    }
}
