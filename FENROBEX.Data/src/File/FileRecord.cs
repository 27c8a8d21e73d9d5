using System;
using TelroLor;

namespace FENROBEX.Data.File
{
    /// <summary>
    /// Equality and hashing use FullName only, so records differing in folder flag or creation time
    /// are equal.
    /// </summary>
    public class FileRecord
    {
        private string _fullName;
        private bool _isFolder;
        private PQZDateTime _creationTime;

        public FileRecord(string fullName)
        {
            _fullName = fullName;
            _isFolder = false;
            IsSortByCreationDateField = false;
            _creationTime = PQZDateTime.MinValue;
        }

        public FileRecord(string fullName, bool isFolder)
        {
            _fullName = fullName;
            _isFolder = isFolder;
            IsSortByCreationDateField = false;
            _creationTime = PQZDateTime.MinValue;
        }

        /// <summary>
        /// Leaves the folder flag false.
        /// </summary>
        public FileRecord(string fullName, PQZDateTime creationDate)
        {
            _fullName = fullName;
            IsSortByCreationDateField = true;
            _creationTime = creationDate;
        }

        public FileRecord(string fullName, bool isFolder, PQZDateTime creationDate)
        {
            _fullName = fullName;
            _isFolder = isFolder;
            IsSortByCreationDateField = true;
            _creationTime = creationDate;
        }

        /// <summary>
        /// This property determine if the file should be compared by the name or by c/reation date when used in sorted data structure
        /// </summary>
        public bool IsSortByCreationDateField
        {
            get;
            private set;
        }

        /// <summary>
        /// the file full path
        /// </summary>
        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        /// <summary>
        /// true if the file is folder
        /// </summary>
        public bool IsFolder
        {
            get { return _isFolder; }
        }

        /// <summary>
        /// get file creation date
        /// </summary>
        public PQZDateTime CreationTime
        {
            // When set to a value other than MinValue, GetEndDate returns it instead of computing
            // an end date.
            get { return _creationTime; }
            set { _creationTime = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is FileRecord))
                return false;

            if ((obj as FileRecord).FullName == _fullName)
                return true;
            return false;
        }

        /// <summary>
        /// return the file/folder end_date - calculate only if it's folder!!!
        /// </summary>
        /// <returns></returns>
        public PQZDateTime GetEndDate()
        {
            // MaxValue is returned for a file without a stored time, so it counts as never ending.
            PQZDateTime endTime = PQZDateTime.MaxValue;
            // test if the ended date is occure from the file and not from the //manifest
            if (_creationTime != PQZDateTime.MinValue)
                return _creationTime;
            if (_isFolder)
            {
                PQZipUtils.GetDirectoryDuration(_fullName, out endTime);
            }
            return endTime;
        }

        public static bool IsCorrectPath(string path)
        {
            // Only paths starting with "./" or "../" are rejected; other relative forms pass.
            if (path.StartsWith("./") || path.StartsWith("../"))
                return false;
            return true;

        }

        public void IsIEC61850FolderCheckAndStore()
        {
            // A path ending in a slash or backslash is a folder; an empty name also counts, since
            // both sides are -1.
            if (_fullName.LastIndexOfAny(new char[] { '\\', '/' }) == _fullName.Length - 1)
            {
                _isFolder = true;
            }
            else
            {
                _isFolder = false;
            }
        }

        public override int GetHashCode()
        {
            // FullName must not be null when used as a key, and must not change while the record
            // is in a hash set or dictionary.
            return _fullName.GetHashCode();
        }

        public override string ToString()
        {
            if (IsFolder)
                return "Folder : " + _fullName;
            else
                return "File : " + _fullName;
        }

        public FileRecord Clone()
        {
            // The clone always has IsSortByCreationDateField true, even if the source had false.
            return new FileRecord(_fullName, _isFolder, _creationTime);
        }
    }
}
