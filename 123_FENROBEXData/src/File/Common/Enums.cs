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
		DownloadError = 6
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
		FormatError = 2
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
		EPQZIP = 5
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
        Maxmid = 8
    }

	#endregion // ScanOrder
}
