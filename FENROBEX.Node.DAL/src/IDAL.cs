using System;
using System.Collections.Generic;
using System.Data.Common;
using FENROBEX.DAL;
using FENROBEX.DBFramework;
using FENROBEX.Logger;
using FENROBEX.Node.Common.Configuration;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Node.Common.Data.ToStorage;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Node.PQZIP;
using TemperatureRecord = FENROBEX.Node.Common.Data.FromStorage.TemperatureRecord;

namespace FENROBEX.Node.DAL
{
    /// <summary>
    /// Entry point of the node's data layer; each data family is reached through its own property.
    /// </summary>
    public interface INodeDAL : IDAL, IDatabaseMaintenance, IDisposable
    {
        /// <summary>
        /// Gets the binary IDAL interface
        /// </summary>
        IBinaries Binaries { get; }

        /// <summary>
        /// Gets the Summaries IDAL interface
        /// </summary>
        ISummaries Summaries { get; }

        /// <summary>
        /// Gets the Compliance IDAL interface
        /// </summary>
        ICompliance Compliance { get; }

        /// <summary>
        /// Gets the Energy IDAL interface
        /// </summary>
        IEnergy Energy { get; }

        /// <summary>
        /// Gets the Flickering IDAL interface
        /// </summary>
        IFlickering Flickering { get; }

        /// <summary>
        /// Gets the Temperature IDAL interface
        /// </summary>
        ITemperature Temperature { get; }

        /// <summary>
        /// Gets the configuration IDAL interface
        /// </summary>
        INodeConfiguration Configuration { get; }

		/// <summary>
		/// Tracks the processing status of archive files.
		/// </summary>
		IPQZipFiles PQZipFiles { get; }

		/// <summary>
		/// Tracks the processing status of archive directories.
		/// </summary>
		IPQZipDirectories PQZipDirectories { get; }

        IExportEvents ExportEvents { get; }

        #region BinaryStatistics
        /// <summary>
        /// Cached statistics; the binary ones are dropped after each binary insert.
        /// </summary>
        BinaryStatistics BinaryStatistics { get; }

        SummaryStatistics Summary1Statistics { get; }
        SummaryStatistics Summary2Statistics { get; }
        SummaryStatistics Summary3Statistics { get; }


        #endregion

        /// <summary>
        /// Inserts a complete package with the specified arguments into the server database
        /// </summary>
        /// <param name="prmPackage">The PQ binary data</param>
        /// <param name="prmArgs">Data insertion arguemnts</param>
        /// <param name="prmErrors">Reference the parent errors collection</param>
        void InsertData(Package prmPackage, InsertDataArgs prmArgs, out DALErrors prmErrors);

        /// <summary>
        /// The three lists are matched by index: entry n of each belongs to the same record.
        /// </summary>
        void UpdateTenMinSyncForBinaryData(List<long> StartTime, List<long> EndTime, List<long> SyncTime);

        /// <summary>
        /// Gets the first available binary data that start time is between the given parameters
        /// </summary>
        /// <param name="StartTime">Start time</param>
        /// <param name="EndTime">End time</param>
        /// <returns>DateTime if data was found, null if no data exist</returns>
        DateTime? GetFirstAvailableBinaryDataStartTime(DateTime StartTime, DateTime EndTime);

        /// <summary>
        /// Gets the first available event based data that start time is between the given parameters
        /// </summary>
        /// <param name="StartTime">Start time</param>
        /// <param name="EndTime">End time</param>
        /// <returns>DateTime if data was found, null if no data exist</returns>
        DateTime? GetFirstAvailableEventBasedDataStartTime(DateTime StartTime, DateTime EndTime);

        /// <summary>
        /// Checks that there are no inconsistencies for a specific data group
        /// </summary>
        /// <param name="StartTime">Start time of data group</param>
        /// <param name="EndTime">End time of data group</param>
        double CheckDataConsistency(DateTime StartTime, DateTime EndTime, SummaryResolution Resolution);

        /// <summary>
        /// Checks the total recalculation time inside a requested time group
        /// </summary>
        /// <param name="StartTime">Data group start time</param>
        /// <param name="EndTime">Data group end time</param>
        long CheckRecalcDuraion(DateTime StartTime, DateTime EndTime);

        /// <summary>
        /// A null list leaves the choice of tables to the implementation.
        /// </summary>
        void DeleteNullRows(System.Collections.Generic.List<string> TableList = null);

        /// <summary>
        /// Gets the earliest available data
        /// </summary>
        DateTime? GetFirstAvailableEventStartTime(DateTime StartTime, DateTime EndTime);

        #region Statistics

        StatisticsSteps GetStatisticsSteps();

        #endregion


        #region Supported params interface

        List<SupportedParameter> GetSupportedParameters();
        /// <summary>
        /// The status is stored for every parameter in the named group.
        /// </summary>
        void UpdateSupportedParamsStatus(string ParamsGroupName, int Status);
        #endregion

        void InitCodeTranslator();
    }


    /// <summary>
    /// Typed access to the node's configuration values.
    /// </summary>
    public interface INodeConfiguration : IConfiguration
    {
        /// <summary>
        /// Gets the server's configuration parameter
        /// </summary>
        /// <typeparam name="T">Type of data to retrieve</typeparam>
        /// <param name="Param">Parameter</param>
        T GetConfiguration<T>(ConfigParams Param);

        /// <summary>
        /// Returns whether the value was stored.
        /// </summary>
        bool SetConfiguration<T>(ConfigParams Param, T Value);

        /// <summary>
        /// Returns whether the value was removed.
        /// </summary>
        bool DeleteConfiguration(ConfigParams Param);
    }


    public interface ISummaries
    {
        /// <summary>
        /// Returns one summary record for each requested parameter code.
        /// </summary>
        Dictionary<ParameterCode, SummaryRecord> GetSummary(Request.SummaryRequest Request,
            out DALErrors Errors);

        #region 10/17/14 - issue #9806
        void EnableParameter(ParameterCode Param);
        void DisableParameter(ParameterCode Param);
        #endregion

        void ClearParameters(DateTime Start, DateTime End, SummaryResolution SummaryResolution, List<ParameterCode> Parameters);
        /// <summary>
        /// Tells apart an exact match, a partial overlap, and no stored record.
        /// </summary>
        TimeOverlapResult CheckTimeOverlap(DateTime Start, DateTime End, SummaryResolution SummaryResolution, CodesAggregationType Aggregation);
        /// <summary>
        /// DeletePartialRecords decides whether records only partly inside the range are also
        /// removed.
        /// </summary>
        int Delete(DateTime Start, DateTime End, SummaryResolution SummaryResolution, bool DeletePartialRecords);

        #region Recalcs

        /// <summary>
        /// Gets the next record in need of recalculation
        /// </summary>
        /// <param name="RecalcDirection">Direction of getting the next recalc</param>
        /// <param name="SummaryResolution">Refernce the summary resolution</param>
        /// <param name="StartTime">Reference the start time</param>
        /// <param name="EndTime">Reference the end time</param>
        /// <param name="Codes">Reference the list of codes in need of recalc</param>
        /// <returns>Returns true if a task is waiting, false otherwise</returns>
        bool GetNextRecalc(RecalcDirection RecalcDirection, out SummaryResolution SummaryResolution, out long StartTime, out long EndTime, out List<string> Codes);

        /// <summary>
        /// Get the next record in need of recalculation
        /// </summary>
        /// <param name="RecalcDirection">Direction of getting the next recalc</param>
        /// <param name="NumberOfRecordsToRetrieve">Restrict the number of records to retrieve</param>
        /// <param name="RecalcRecords">The next recalc records upto the NumberOfRecordsToRetrieve</param>
        /// <returns>Returns true if a task is waiting</returns>
        bool GetNextRecalc(RecalcDirection RecalcDirection, int NumberOfRecordsToRetrieve, out List<RecalcRecord> RecalcRecords);


        /// <summary>
        /// Removes a specific recalc
        /// </summary>
        /// <param name="SummaryResolution">Summary type</param>
        /// <param name="StartTime">Start Time</param>
        /// <param name="EndTime">End Time</param>
        void RemoveRecalc(SummaryResolution SummaryResolution, long StartTime, long EndTime);

        /// <summary>
        /// Inserts recalc records to all summary types based on existing data. This function can be used only in really extreme cases to ensure consistency.
        /// </summary>
        void InsertRecalcRecordsBasedOnExistingRecords(DateTime StartTime, DateTime EndTime, SummaryResolution Resolution);
        #endregion
    }

    /// <summary>
    /// Temperature records for a time range.
    /// </summary>
    public interface ITemperature
    {
        TemperatureRecord GetTemperature(DateTime StartTime, DateTime EndTime);
        TemperatureRecord GetTemperature(Request.TemperatureRequest Request);

        /// <summary>
        /// Returns the number of rows removed.
        /// </summary>
        int Delete(DateTime StartTime, DateTime EndTime);
    }

	/// <summary>
	/// Order in which pending recalcs are taken from the queue.
	/// </summary>
	public enum RecalcDirection
	{
		Ascending,
		Descending
	}

	public enum TimeOverlapResult
	{
		NoRecordExists,
		ExistsExactRecord,
		ExistsOverlapRecord
	}

	public interface IPQZipDirectories
	{
		void UpdateDirectoryInfo(PQZIPDirectoryInfo DirectoryInfo);
		void UpdateDirectoryInfo(string DirectoryName, PQZIPDirectoryStatus Status);
		PQZIPDirectoryInfo GetDirectoryInfo(string DirectoryName);
		/// <summary>
		/// Returns those of the given names whose processing has not finished.
		/// </summary>
		HashSet<string> GetUnfinishedDirectories(HashSet<string> DirNames);
		void RemoveAllDirectories();
	}
	public interface IPQZipFiles
	{
		void UpdateFileInfo(PQZIPFileInfo FileInfo);
		void UpdateFileInfo(string FileName, PQZIPFileStatus Status);
		PQZIPFileInfo GetFileInfo(string FileName);
		/// <summary>
		/// Returns all files that are in the given status.
		/// </summary>
		List<PQZIPFileInfo> GetFileInfo(PQZIPFileStatus Status);

		/// <summary>
		/// Gets file infos by procesing status and row limit
		/// </summary>
		/// <param name="InsertedSuccessfully">Includes files in PQZIPFileStatus.InsertedSuccessfully status</param>
		/// <param name="NotInsertedSuccessfully">Includes files in PQZIPFileStatus.NotInsertedSuccessfully status</param>
		/// <param name="TotalResults">Maximum number of results to retrieve</param>
		List<PQZIPFileInfo> GetFileInfo(bool InsertedSuccessfully, bool NotInsertedSuccessfully, int? TotalResults);

		/// <summary>
		/// Gets the file names that actually need to directly processed
		/// </summary>
		/// <param name="FileNames">File names to check against</param>
		/// <returns>File names that needed inseration</returns>
		HashSet<string> GetNeededFiles(HashSet<string> FileNames);

		/// <summary>
		/// Removes the tracking entry for the file.
		/// </summary>
		void RemoveFile(string FileName);

	}
}
