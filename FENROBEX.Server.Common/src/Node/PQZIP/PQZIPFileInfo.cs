using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.PQZIP;

namespace FENROBEX.Server.Common.Node.PQZIP
{
	/// <summary>
	/// Represents a PQZIP file.
	/// </summary>
	[DataContract]
	public class PQZIPFileInfo
	{
		/// <summary>
		/// Instances received through the data contract are built without running a constructor, so
		/// the null-or-empty check on the file name does not apply to them.
		/// </summary>
		private string _FileName;

		private string _FileDirectory;

		private PQZIPFileStatus? _Status;

		private int? _FileSequence;

		private int? _SessionSequence;

		private DateTime? _CreationDate;

		private DateTime? _InsertDate;

		private DateTime? _DownloadDate;

		private PQZIPFileCloseReason? _CloseReason;

		private DateTime? _StartBinaryTime;

		private DateTime? _EndBinaryTime;

		private DateTime? _LastModifyDate;

		private string _Message;

		/// <summary>
		/// compares two PQZipFiles based on their creation dates.
		/// </summary>
		public class PQZipFileDateComparer : IComparer<PQZIPFileInfo>
		{
			/// <summary>
			/// Compare x and y.
			/// </summary>
			/// <param name="x">PQZIPFileInfo obj.</param>
			/// <param name="y">PQZIPFileInfo obj.</param>
			/// <returns>&gt;0 if x is greater, &lt;0 if y is greater, 0 if they are the same.</returns>
			public int Compare(PQZIPFileInfo x, PQZIPFileInfo y)
			{
				if (x == null && y == null)
				{
					return 0;
				}
				else if (x == null)
				{
					// Returning 1 for a null x places null entries at the end of a sorted list.
					return 1;
				}
				else if (y == null)
				{
					return -1;
				}
				else
				{
					// Both creation dates must be set; reading Value on a null one throws
					// InvalidOperationException. Null instances sort after all others.
					return DateTime.Compare(x._CreationDate.Value, y._CreationDate.Value);
				}
			}
		} // end class PQZipFileDateComparer

		/// <summary>
		/// Compares two PQZipFiles based on their file names.
		/// </summary>
		public class PQZipFileNameComparer : IComparer<PQZIPFileInfo>
		{			
			/// <summary>
			/// Compare x and y.
			/// </summary>
			/// <param name="x">PQZIPFileInfo obj.</param>
			/// <param name="y">PQZIPFileInfo obj.</param>
			/// <returns>&gt;0 if x is greater, &lt;0 if y is greater, 0 if they are the same.</returns>
			public int Compare(PQZIPFileInfo x, PQZIPFileInfo y)
			{
				if (x == null && y == null)
				{
					return 0;
				}
				else if (x == null)
				{
					return 1;
				}
				else if (y == null)
				{
					return -1;
				}
				else
				{
					// String.Compare uses the current culture, so the order of the same names can
					// differ between machines with different culture settings.
					return String.Compare(x._FileName, y._FileName);
				}
			}
		} // end class PQZipFileNameComparer

		/// <summary>
		/// Creates new instance of PQZIPFileInfo based on given file name.
		/// Tries to parse necessary information from file name unless otherwise stated.
		/// </summary>
		/// <param name="FileName">file name to create new instance for.</param>
		/// <exception cref="ArgumentNullException">file name must not be null or empty.</exception>
		public PQZIPFileInfo(string FileName)
		: this(FileName, true)
		{
		}

		/// <summary>
		/// Creates new instance of PQZIPFileInfo based on given file name.
		/// Optionally tries to parse necessary information from file name.
		/// </summary>
		/// <param name="FileName">file name to create new instance for.</param>
		/// <param name="ParseName">indicates, whether to try to parse necessary information from the file name.</param>
		/// <exception cref="ArgumentNullException">file name must not be null or empty.</exception>
		public PQZIPFileInfo(string FileName, bool ParseName)
		{
			// An empty name is rejected with ArgumentNullException as well, not ArgumentException.
			if (String.IsNullOrEmpty(FileName))
			{
				throw new ArgumentNullException("FileName");
			}

			this._FileName = FileName;

			// When parsing is skipped, CreationDate stays null until it is set, and the date
			// comparer cannot be used on this instance before then.
			if (ParseName)
			{
				DateTime creationDate;
				TimeSpan timeZone;
				int sessionSequence;
				// Only the creation date is kept; the parsed time zone and session sequence are
				// not stored in this instance.
				PQZipUtils.TryGetInfoFromFileName(this._FileName, out creationDate, out timeZone, out sessionSequence);
				// The out value is stored whatever the parse reports, so this is set even when the
				// name could not be parsed.
				this._CreationDate = creationDate;
			}
		} // end ctor

		/// <summary>
		/// Gets or sets the file name.
		/// </summary>
		[DataMember]
		public string FileName
		{
			get
			{
				return this._FileName;
			}
			// The setter is private so that the data contract serializer can fill the name while
			// callers can only set it through the constructor.
			private set
			{
				this._FileName = value;
			}
		} // end prop FileName

		/// <summary>
		/// Gets or sets the directory the file is located in.
		/// </summary>
		[DataMember]
		public string FileDirectory
		{
			get
			{
				return this._FileDirectory;
			}
			set
			{
				this._FileDirectory = value;
			}
		} // end prop FileDirectory

		/// <summary>
		/// Gets or sets the upload status of the file.
		/// </summary>
		[DataMember]
		public PQZIPFileStatus? Status
		{
			get
			{
				return this._Status;
			}
			set
			{
				this._Status = value;
			}
		} // end prop Status

		/// <summary>
		/// Gets or sets the file sequence of the file (of two files with the same creation date, one has a greater file sequence).
		/// </summary>
		[DataMember]
		public int? FileSequence
		{
			get
			{
				return this._FileSequence;
			}
			set
			{
				this._FileSequence = value;
			}
		} // end prop FileSequence

		/// <summary>
		/// Gets or sets the session sequence of the file.
		/// </summary>
		[DataMember]
		public int? SessionSequence
		{
			get
			{
				return _SessionSequence;
			}
			set
			{
				this._SessionSequence = value;
			}
		} // end prop SessionSequence

		/// <summary>
		/// Gets or sets the creation date of the file.
		/// </summary>
		[DataMember]
		public DateTime? CreationDate
		{
			get
			{
				return this._CreationDate;
			}
			set
			{
				this._CreationDate = value;
			}
		} // end prop CreationDate

		/// <summary>
		/// Gets or sets the date the file has been inserted into the database.
		/// </summary>
		[DataMember]
		public DateTime? InsertDate
		{
			get
			{
				return this._InsertDate;
			}
			set
			{
				this._InsertDate = value;
			}
		} // end prop InsertDate

		/// <summary>
		/// Gets or sets the date the file has been downloaded.
		/// </summary>
		[DataMember]
		public DateTime? DownloadDate
		{
			get
			{
				return _DownloadDate;
			}
			set
			{
				this._DownloadDate = value;
			}
		} // end prop DownloadDate

		/// <summary>
		/// Gets or sets the indication of the closure of the file.
		/// </summary>
		[DataMember]
		public PQZIPFileCloseReason? CloseReason
		{
			get
			{
				return this._CloseReason;
			}
			set
			{
				this._CloseReason = value;
			}
		} // end prop CloseReason

		/// <summary>
		/// Gets or sets the start binary time of the session the file belongs to.
		/// </summary>
		[DataMember]
		public DateTime? StartBinaryTime
		{
			get
			{
				return this._StartBinaryTime;
			}

			set
			{
				this._StartBinaryTime = value;
			}
		} // end prop StartBinaryTime

		/// <summary>
		/// Gets or sets the end binary time of the session the file belongs to.
		/// </summary>
		[DataMember]
		public DateTime? EndBinaryTime
		{
			get
			{
				return this._EndBinaryTime;
			}

			set
			{
				this._EndBinaryTime = value;
			}
		} // end prop EndBinaryTime

		/// <summary>
		/// Gets or sets the last modify date of the file.
		/// </summary>
		[DataMember]
		public DateTime? LastModifyDate
		{
			get
			{
				return _LastModifyDate;
			}

			set
			{
				this._LastModifyDate = value;
			}
		} // end prop LastModifyDate

		/// <summary>
		/// Gets or sets a message to be appended to the file.
		/// </summary>
		[DataMember]
		public string Message
		{
			get
			{
				return _Message;
			}

			set
			{
				this._Message = value;
			}
		} // end prop Message
	} // end class PQZIPFileInfo
} // end namespace
