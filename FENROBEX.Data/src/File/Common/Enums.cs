using System;
using System.Linq;
namespace FENROBEX.Data.File.Common
{
	#region FileItemStatus

	public enum FileItemStatus
	{
		/// <summary>
		/// Zero means a download is still needed, so a new item defaults to requiring download.
		/// </summary>
		DownloadRequired = 0,
		Downloaded = 1,
		FileNotExist = 2,
		FileError = 3,
		Processed = 4,
		FailToParse = 5,
		DownloadError = 6,
		// Names the server and other parts use.
		Downloading = 7,
		NotScanned = 8,
		BadFile = 9,
		SELECTED = 10,
		CONVERTED = 11,
		IN_PROCESS = 12,
		PENDING = 13,
		DELETE = 14,
		Error = 15,
		Transferred = 16,
		Idle = 17
	}

	#endregion // FileItemStatus

	#region FolderItemStatus

	public enum FolderItemStatus
	{
		/// <summary>
		/// Zero is Scanned, so a default-initialized folder status reads as already scanned.
		/// </summary>
		Scanned = 0,
		NotInTimeRange = 1,
		FormatError = 2,
		// Names the server and other parts use.
		Pending = 3,
		ScanCompleted = 4
	}

	#endregion // FolderItemStatus

	#region KnownFilesExtensionsEnum

	public enum KnownFilesExtensionsEnum : byte
	{
		/// <summary>
		/// Members are extension names in upper case; PQZCFG is a separate member from CFG.
		/// </summary>
		PQZ = 0,
		PQZCFG = 1,
		CFG = 2,
		DAT = 3,
		PQZIP = 4,
		EPQZIP = 5,
		// Names the server and other parts use.
		PQZDAEV = 6,
		CEEI = 7,
		PCD = 8,
		PCDB = 9,
		MDR = 10,
		REC = 11
	}

	#endregion // KnownFilesExtensionsEnum

	#region ScanOrder

	public enum ScanOrder
	{
		/// <summary>
		/// Negligible sort (Alphabetic)
		/// </summary>
		Alphabetic = 0,

		/// <summary>
		/// Index sort is used for sorting indexed format PQZ
		/// </summary>
		Index = 1,

		/// <summary>
		/// Time sort is for sorting specific device folder with PQZ
		/// files by timestamp encoded in file's Name.
		/// </summary>
		Time = 2,
		/// <summary>
		/// PQZip and PQZ have no summary; the other orders each describe the sorting or folder
		/// layout they expect.
		/// </summary>
		PQZip = 3,
		PQZ = 4,

        /// <summary>
        /// To parse pure PQ zip files from Siemens PAC devices.
        /// Every folder is a different device
        /// </summary>
        SiemensPAC = 5,

        /// <summary>
        /// Bralevex v1, Bralevex v2
        /// </summary>
        BralevexPQ = 6,

        /// <summary>
        /// Orders used by the SFTP fetcher: with these, listed entries are kept without their
        /// time stamp.
        /// </summary>
        Descending = 7,
        Maxmid = 8,
        // Names the server and other parts use.
        NewestFist = 9,
        BottomtUp = 10,
        CsvOrderWithCFG = 11,
        WindowsOrdered = 12,
        OldestFilesFirst = 13,
        Taies = 14,
        DictionaryOrder = 15,
        NewestFilesFirst = 16,
        Siemens = 17,
        AscendingFromStartTime = 18,
        DescendingFromEndTime = 19,
        AscendingFromStartTimeByCreationTime = 20,
        DescendingFromEndTimeByCreationTime = 21,
        PeriodNAmount = 22,
        PQZipFileName = 23,
        PQZipFileTime = 24,
        SortByDictionary = 25,
        SortByIndex = 26,
        SortByTime = 27,
        SortByTimeReverse = 28,
        BralevexPQFileName = 29,
        TOP = 30
    }

	#endregion // ScanOrder
}
