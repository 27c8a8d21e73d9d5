/*
 * Describes one entry of a PQZIP archive listing by its slash-separated path, size, file date and
 * folder flag. Creation date, end date, data duration and index are loaded on first read through
 * PQZipUtils. Folders use directory lookups for these values, and files parse them from the file
 * name. Each cache starts at a sentinel value that marks it as not yet loaded. CompareTo orders
 * records by creation date and then by index, so a sort puts them in time order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace FENROBEX.Server.Common.PQZIP
{
    public class PQZIPFileRecord : IComparable<PQZIPFileRecord>
    {
        private string _Name;
        private long _Size;
        /// <summary>
        /// The four cache fields start at int.MinValue, DateTime.MinValue, DateTime.MaxValue and
        /// TimeSpan.Zero, and the getters treat these values as "not loaded"; a lookup that yields
        /// the sentinel is repeated on the next read.
        /// </summary>
        private int _IndexCache;
        private DateTime _FileDate;
        private DateTime _CreationDateCache;
        private DateTime _EndDateCache;
        private TimeSpan _DataDurationCache;
        private bool _IsFolder;
        private List<string> _Parents;

        public PQZIPFileRecord(string Name, long Size, DateTime FileDate, bool IsFolder)
        {
            this._Name = Name;
            this._Size = Size;
            this._FileDate = FileDate;
            this._CreationDateCache = DateTime.MinValue;
            this._EndDateCache = DateTime.MaxValue;
            this._DataDurationCache = TimeSpan.Zero;
            this._IndexCache = int.MinValue;
            this._IsFolder = IsFolder;

            this._Parents = new List<string>();

            // Every segment is kept, including the last one (the entry's own name) and any empty
            // ones: "a/b/c.dat" gives [a, b, c.dat], and "a/b/" gives [a, b, ""].
            string[] tmp = Name.Split(new char[] { '/' });
            for (int i = 0; i < tmp.Length; i++)
            {
                this._Parents.Add(tmp[i]);
            }
        }

        #region Properties

        public long Size
        {
            get { return _Size; }
        }

        public string Name
        {
            get { return _Name; }
        }

        public List<string> Parents
        {
            get { return _Parents;}
            private set { _Parents = value; }
        }

        public DateTime FileDate
        {
            get { return _FileDate; }
        }

        public DateTime CreationDate
        {
            get
            {
                if (_CreationDateCache == DateTime.MinValue)
                {
                    #region Lazy Data Load
                    
                    if (_IsFolder)
                    {
                        _CreationDateCache = PQZipUtils.GetTSFromDirectory(_Name);
                    }
                    else
                    {
                        // For files a single RefreshFileInfo call fills creation date, duration
                        // and index together, so reading any one of them also caches the other
                        // two.
                        RefreshFileInfo();
                    }
                    #endregion Lazy Data Load
                }
                return _CreationDateCache;
            }
        }

        public DateTime EndDate
        {
            get
            {
                if (_EndDateCache == DateTime.MaxValue)
                {
                    #region Lazy Data Load

                    if (_IsFolder)
                    {
                        // For folders the end date comes straight from the directory lookup rather
                        // than from creation date plus duration.
                        PQZipUtils.GetDirectoryDuration(_Name, out _EndDateCache);
                    }
                    else
                    {
                        // This refresh runs even when the creation date is already cached, and the
                        // end date is then the parsed creation date plus the parsed duration.
                        RefreshFileInfo();
                        _EndDateCache = _CreationDateCache + _DataDurationCache;
                    }
                    #endregion Lazy Data Load
                }
                return _EndDateCache;
            }
        }

        public TimeSpan DataDuration
        {
            get
            {
                // For folders nothing is ever loaded into the duration cache, so this getter
                // returns TimeSpan.Zero for them.
                if ((_CreationDateCache == DateTime.MinValue) && !_IsFolder)
                {
                    #region Lazy Data Load

                    RefreshFileInfo();

                    #endregion Lazy Data Load
                }
                return _DataDurationCache;
            }
        }

        public int Index
        {
            get
            {
                if (_IndexCache == int.MinValue)
                {
                    #region Lazy Data Load

                    if (_IsFolder)
                    {
                        _IndexCache = PQZipUtils.GetIndexFromFile(_Name);
                    }
                    else
                    {
                        RefreshFileInfo();
                    }
                    #endregion Lazy Data Load
                }

                return _IndexCache;
            }
        }

        public bool IsFolder
        {
            get 
            {
                return _IsFolder;
            }
        }

        #endregion Properties

        #region Functions

        public string GetParent(int level)
        {
            // Level counts back from the end of the path: with [a, b, c.dat], level 0 gives index
            // 2 ("c.dat") and level 1 gives index 1 ("b").
            int lvl = Math.Abs(this._Parents.Count - 1 - level);
            return this._Parents[lvl];
        }

        public override string ToString()
        {
            return this._Name;
        }

        #endregion Functions

        #region IComparable<FileRecord> Members

        public int CompareTo(PQZIPFileRecord other)
        {
            // Reading CreationDate and Index here can trigger the lazy loads on both records.
            // Records with equal dates are ordered by index difference, for example index 3
            // against index 5 returns -2.
            if (this.CreationDate == other.CreationDate)
            {
                int ret = (this.Index - other.Index);
                return ret;
            }
            else if (this.CreationDate > other.CreationDate)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }

        #endregion IComparable<FileRecord> Members

        private void RefreshFileInfo()
        {
            #region Lazy Data Load
            // The out parameters write straight into the three cache fields, so whatever the
            // parser assigns replaces the sentinels in a single call.
            PQZipUtils.TryGetInfoFromFileName(this._Name, out this._CreationDateCache, out this._DataDurationCache, out this._IndexCache);
            #endregion Lazy Data Load
        }
    }
}
