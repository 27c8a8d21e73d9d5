/*
 * Implements the node's database access layer as an abstract DbNodeDAL that subclasses complete by
 * supplying the table helpers, with every read, write and delete going through stored procedures
 * or SQL text on DataAgent connections. RequestData sends each request in a package to the helper
 * for its runtime type, InsertData writes a mixed package in one transaction, and the truncate and
 * delete paths remove data in windows of up to a day before rebuilding the Summary2 and Summary3
 * summaries. Statistics for binaries and three summary levels are cached with an expiry under
 * separate locks, and every write or delete invalidates them. The DataException alias pins the
 * exception base class used below.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using FENROBEX.DAL;
using FENROBEX.DAL.Database;
using FENROBEX.DAL.Request;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.Node.Common;
using FENROBEX.Node.Common.Configuration;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Node.Common.Data.ToStorage;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Node.DAL.Shared;
using FENROBEX.PQZIP;
using FENROBEX.PQZIP.Records;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Server.Common.Data.Event;
using DataException = FENROBEX.DAL.Database.DataException;

namespace FENROBEX.Node.DAL.Database
{
	/// <summary>
	/// Abstract base for node storage: derived classes pick the concrete table helpers through the
	/// abstract InitInnerDataObjects overload, and the rest builds on DbDAL's agent factory,
	/// configuration and cached-info invalidation.
	/// </summary>
	public abstract class DbNodeDAL : DbDAL, INodeDAL
	{
		#region Constants
		/// <summary>
		/// Code put into a RecalcRecord's Codes list when InsertData queues recalculation of every
		/// summary parameter over a binary's span.
		/// </summary>
		private const string RECALC_ALL_PARAMETERS = "[ALL_PARAMETERS]";
		/// <summary>
		/// Threshold used by CheckDataConsistency: any result strictly above it is returned as
		/// exactly 1.
		/// </summary>
		private const Double DATA_CONSISTENCY_THRSHOLD = 0.9999999;
		#endregion

		#region Private Members

		/// <summary>
		/// Binary table helper, set once by the derived InitInnerDataObjects; it serves statistics,
		/// binary requests, inserts, status updates and the search for existing binary data in
		/// DeleteSignalData.
		/// </summary>
		private Binaries						_Binaries;							
		/// <summary>
		/// Summary helper for all levels, used for reads, inserts, recalc records, calculation
		/// procedures and the rebuild of Summary2 and Summary3 after a delete.
		/// </summary>
		private Summaries						_Summaries;							
		private Compliance						_Compliance;			
		private Energy							_Energy;
        private Flickering                      _Flickering;
        private Temperature                     _Temperature;
        /// <summary>
        /// The PQZIP and export helpers are exposed only through the properties below; no method in
        /// this class calls them directly.
        /// </summary>
        private PQZipFiles						_PQZipFiles;					
		private PQZipDirectories				_PQZipDirectories;
		private ExportEvents					_ExportEvents;

		/// <summary>
		/// Translates parameter codes to database field names; null until InitCodeTranslator runs,
		/// so DeleteSummaryDataByParameters and the CodeTranslator property depend on that call.
		/// </summary>
		private CodeTranslator					_CodeTranslator;

		/// <summary>
		/// Binary statistics cache, created on the first read of BinaryStatistics; until then it is
		/// null, which every invalidation checks for.
		/// </summary>
		private VolatileData<BinaryStatistics>	_BinaryStatistics;
		/// <summary>
		/// Caches for SummaryResolution.Summary1, Summary2 and Summary3 in that order, each created
		/// on first read of its property and also passed by reference to
		/// Summaries.InsertSummaryRecord during inserts.
		/// </summary>
		private VolatileData<SummaryStatistics>	_Summary1Statistics;
		private VolatileData<SummaryStatistics>	_Summary2Statistics;
		private VolatileData<SummaryStatistics>	_Summary3Statistics;

		#endregion

		
		#region Lock Members

		/// <summary>
		/// A separate lock per cache lets one cache refresh without blocking readers of another;
		/// InvalidateStatistics takes them one at a time, never two together.
		/// </summary>
		object _BinaryStatisticsLock = new object();
		object _Summary1StatisticsLock = new object();
		object _Summary2StatisticsLock = new object();
		object _Summary3StatisticsLock = new object();
		/// <summary>
		/// Serializes InsertData on this instance so two packages are never written through it in
		/// overlapping transactions.
		/// </summary>
		object _InsertDataLock = new object();
	
		#endregion

		#region Constants

        /// <summary>
        /// Command timeout for InsertData's agent, reused by GetSupportedParameters.
        /// </summary>
        private readonly TimeSpan TIMEOUT_FOR_INSERT = TimeSpan.FromMinutes(5);
		/// <summary>
		/// Timeout for each Sig_TruncateData_ByTime call in DeleteSignalData, where one call may
		/// span up to a day across all selected tables.
		/// </summary>
		private readonly TimeSpan TIMEOUT_FOR_TRUNCATE_DATA = TimeSpan.FromMinutes(30);
		private readonly TimeSpan TIMEOUT_FOR_UPDATE_BINARY_DATA = TimeSpan.FromMinutes(5);

        /// <summary>
        /// When info on database changes, this is the amount of time untill we
        /// query server again to get info. This is to get better performance when
        /// the server is request such information.
        /// </summary>
        private readonly TimeSpan RECALCULATE_STATISTICS = TimeSpan.FromMinutes(15);

		#endregion

		#region CTOR

		/// <summary>
		/// InitInnerDataObjects is abstract and called from this constructor, so the derived
		/// override runs before the derived class's constructor body and cannot depend on anything
		/// that body sets.
		/// </summary>
		protected  DbNodeDAL(DataSourceType prmDataSourceType, string ConnectionString) :
			base(prmDataSourceType, ConnectionString)
		{
			InitInnerDataObjects(out _Binaries, out _Summaries, out _Compliance, out _Energy, out _Flickering,out _Temperature, out _PQZipFiles, out _PQZipDirectories, out _ExportEvents);
		}

		/// <summary>
		/// Each concrete DAL creates the nine helpers here; being out parameters they must all be
		/// assigned, and no other code in this class reassigns the fields afterwards.
		/// </summary>
		protected abstract void InitInnerDataObjects(out Binaries prmBinaries, out Summaries prmSummaries, out Compliance prmCompliance, out Energy prmEnergy, out Flickering prmFlickering, out Temperature prmTemperature, out PQZipFiles prmPQZipFiles, out PQZipDirectories prmPQZipDirectories, out ExportEvents prmExportEvents);

		/// <summary>
		/// Gives the base class a NodeConfiguration bound to this DAL, which is what the
		/// Configuration property then casts to INodeConfiguration.
		/// </summary>
		protected override void InitInnerDataObjects(out IConfiguration prmConfiguration)
		{
			prmConfiguration = new NodeConfiguration(this);
		}
		#endregion

		#region Public Properties
		public IBinaries							Binaries			{ get { return _Binaries; }}						
		public ISummaries							Summaries			{ get { return _Summaries;}}						
		public ICompliance							Compliance			{ get { return _Compliance; }}
		public IEnergy								Energy				{ get { return _Energy; }}
        public IFlickering                          Flickering          { get { return _Flickering; } }
        public ITemperature                         Temperature         { get { return _Temperature; } }
		/// <summary>
		/// Returns null rather than throwing when the base configuration is not an
		/// INodeConfiguration.
		/// </summary>
		public INodeConfiguration					Configuration		{ get { return base.Configuration as INodeConfiguration; } }

		public IPQZipFiles							PQZipFiles			{ get { return _PQZipFiles; }}					
		public IPQZipDirectories					PQZipDirectories	{ get { return _PQZipDirectories; }}
		public IExportEvents						ExportEvents		{ get { return _ExportEvents; } }

		/// <summary>
		/// Internal access to the translator; null before InitCodeTranslator.
		/// </summary>
		internal CodeTranslator CodeTranslator
		{
			get { return _CodeTranslator; }
		}

		#endregion

		#region Statistics

        /// <summary>
        /// Serves binary statistics from the cache, asking _Binaries on first use and whenever the
        /// cache is no longer valid; both steps run under the cache lock, so simultaneous readers
        /// wait for one query rather than each running their own.
        /// </summary>
        public BinaryStatistics BinaryStatistics
        {
            get
            {
                lock (_BinaryStatisticsLock)
                {
                    if (_BinaryStatistics == null)
                    {
                        // The first read builds the cache from a fresh value and the
                        // RECALCULATE_STATISTICS span, so the check below normally passes
                        // immediately.
                        _BinaryStatistics = new VolatileData<BinaryStatistics>(_Binaries.GetStatistics(), RECALCULATE_STATISTICS); 
                    }

                    // Handles expiry and explicit Invalidate calls alike, keeping the same cache
                    // object and replacing only its Value.
                    if (_BinaryStatistics.IsValid == false)
                    {
                        _BinaryStatistics.Value = _Binaries.GetStatistics();
                    }

                    // The wrapper is returned where a BinaryStatistics is declared, relying on
                    // VolatileData being usable as its value type.
                    return _BinaryStatistics;
                }
            }
        }

        /// <summary>
        /// Marks the binary statistics stale for the next read; no effect before the first read.
        /// </summary>
        internal void InvalidateBinaryStatistics()
        {
            if (_BinaryStatistics != null)
            {
                _BinaryStatistics.Invalidate();
            }
        }

        /// <summary>
        /// Same lock-guarded lazy cache, for SummaryResolution.Summary1.
        /// </summary>
        public SummaryStatistics Summary1Statistics
        {
            get
            {
                lock (_Summary1StatisticsLock)
                {
                    if (_Summary1Statistics == null)
                    {
                        _Summary1Statistics = new VolatileData<SummaryStatistics>(_Summaries.GetStatistics(SummaryResolution.Summary1), RECALCULATE_STATISTICS);
                    }

                    if (_Summary1Statistics.IsValid == false)
                    {
                        _Summary1Statistics.Value = _Summaries.GetStatistics(SummaryResolution.Summary1);
                    }

                    return _Summary1Statistics;
                }
            }
        }

        /// <summary>
        /// Used at the end of DeleteSignalData; harmless when the cache was never created.
        /// </summary>
        internal void InvalidateSummary1Statistics()
        {
            if (_Summary1Statistics != null)
            {
                _Summary1Statistics.Invalidate();
            }
        }

        /// <summary>
        /// Lock-guarded lazy cache for SummaryResolution.Summary2, refreshed after expiry or
        /// invalidation.
        /// </summary>
        public SummaryStatistics Summary2Statistics
        {
            get
            {
                lock (_Summary2StatisticsLock)
                {
                    if (_Summary2Statistics == null)
                    {
                        _Summary2Statistics = new VolatileData<SummaryStatistics>(_Summaries.GetStatistics(SummaryResolution.Summary2), RECALCULATE_STATISTICS);
                    }

                    if (_Summary2Statistics.IsValid == false)
                    {
                        _Summary2Statistics.Value = _Summaries.GetStatistics(SummaryResolution.Summary2);
                    }

                    return _Summary2Statistics;
                }
            }
        }

        /// <summary>
        /// Marks the Summary2 statistics stale; no effect before first use.
        /// </summary>
        internal void InvalidateSummary2Statistics()
        {
            if (_Summary2Statistics != null)
            {
                _Summary2Statistics.Invalidate();
            }
        }

        /// <summary>
        /// Lock-guarded lazy cache for SummaryResolution.Summary3, under the same refresh rule.
        /// </summary>
        public SummaryStatistics Summary3Statistics
        {
            get
            {
                lock (_Summary3StatisticsLock)
                {
                    if (_Summary3Statistics == null)
                    {
                        _Summary3Statistics = new VolatileData<SummaryStatistics>(_Summaries.GetStatistics(SummaryResolution.Summary3), RECALCULATE_STATISTICS);
                    }

                    if (_Summary3Statistics.IsValid == false)
                    {
                        _Summary3Statistics.Value = _Summaries.GetStatistics(SummaryResolution.Summary3);
                    }

                    return _Summary3Statistics;
                }
            }
        }

        /// <summary>
        /// Marks the Summary3 statistics stale; no effect before first use.
        /// </summary>
        internal void InvalidateSummary3Statistics()
        {
            if (_Summary3Statistics != null)
            {
                _Summary3Statistics.Invalidate();
            }
        }

		#endregion

		/// <summary>
		/// Hides the base factory with an internal method so other types in this assembly can
		/// create agents; behaviour is unchanged.
		/// </summary>
		internal new DataAgent NewDataAgent()
		{
			return base.NewDataAgent();
		}

		/// <summary>
		/// Timeout variant, used by InsertData and GetSupportedParameters with TIMEOUT_FOR_INSERT.
		/// </summary>
		internal new DataAgent NewDataAgent(TimeSpan Timeout)
		{
			return base.NewDataAgent(Timeout);
		}

        /// <summary>
        /// Makes all four statistics caches re-query on their next read while leaving the base
        /// class's cached info alone.
        /// </summary>
        public void Refresh()
        {
            InvalidateStatistics();
        }

		#region Invalidate Info
		/// <summary>
		/// Takes each cache's lock in turn and invalidates that cache if it exists.
		/// </summary>
		void InvalidateStatistics()
		{
			lock (_BinaryStatisticsLock)
			{
				if (_BinaryStatistics != null)
				{
					_BinaryStatistics.Invalidate();
				}
			}

			lock (_Summary1StatisticsLock)
			{
				if (_Summary1Statistics != null)
				{
					_Summary1Statistics.Invalidate();
				}
			}

			lock (_Summary2StatisticsLock)
			{
				if (_Summary2Statistics != null)
				{
					_Summary2Statistics.Invalidate();
				}
			}

			lock (_Summary3StatisticsLock)
			{
				if (_Summary3Statistics != null)
				{
					_Summary3Statistics.Invalidate();
				}
			}

		}

		/// <summary>
		/// Adds the node statistics to the base invalidation so inserts, truncation and deletion
		/// drop them too; the base part runs first.
		/// </summary>
		protected override void InvalidateDALCachedInfo()
		{
			base.InvalidateDALCachedInfo();

			InvalidateStatistics();
		}
		#endregion

		#region Database Info
		/// <summary>
		/// The agent argument is unused: the answer comes from the cached BinaryStatistics, so it
		/// can be up to one refresh interval old, and reading it may start a statistics query.
		/// </summary>
		protected override TimeSpan? GetDataTimeInDatabase_Internal(DataAgent DataAgent)
		{
			return BinaryStatistics.TotalAvailableTime;
		}
		#endregion

		#region RequestData
		/// <summary>
		/// Serves a package of requests over a single connection that the finally block closes even
		/// if a helper throws. Requests are matched by runtime type in a fixed order and the first
		/// match wins, so a type derived from an earlier-tested request type goes to that earlier
		/// branch. Results are appended in request order, and an unmatched request adds nothing.
		/// </summary>
		public override Server.Common.Data.Package RequestData(DALRequestPackage RequestPackage, out DALErrors Errors)
		{
			// Only the package is checked for null, not the requests inside it.
			if (RequestPackage == null)
			{
				throw new ArgumentNullException("RequestPackage");
			}

			Guid id = Guid.NewGuid();

			// Collects DALErrors from the binary, tolerance, summary, aggregation and existence
			// helpers; the other branches report problems only by throwing.
			Errors = new DALErrors();
			Server.Common.Data.Package Ret = new FENROBEX.Server.Common.Data.Package();

			using (DataAgent Agent = NewDataAgent())
			{
				Agent.OpenConnection();

				try
				{
					foreach (DALRequest Request in RequestPackage)
					{
						// Holds this request's results until they are added to Ret in one step.
						List<object> CurrResults = new List<object>();

						if (Request is BinaryRequest)
						{
							List<PQBinaryRecord> CurrBinaries;
							DALErrors CurrErrors;
							CurrBinaries = _Binaries.GetBinary(Request as BinaryRequest, out CurrErrors, Agent);

							// No binaries means no items at all for this request, not an empty
							// placeholder.
							if (CurrBinaries.Count > 0)
							{
								// The identity delegate only widens each record to object for the
								// untyped item list.
								CurrResults.AddRange(CurrBinaries.ConvertAll<object>(delegate(PQBinaryRecord R) { return R; }));
							}

							Errors += CurrErrors;
						}
						else if (Request is ToleranceRequest)
						{
							DALErrors CurrErrors;
							// Tolerance, summary, aggregation and existence requests each
							// contribute exactly one result object.
							CurrResults.Add(_Binaries.GetTolerance(Request as ToleranceRequest, out CurrErrors, Agent));
							Errors += CurrErrors;
						}
						else if (Request is BinaryIORequest)
						{
							List<PQBinaryRecord> CurrBinaries;
							DALErrors CurrErrors;
							CurrBinaries = _Binaries.GetBinary(Request as BinaryIORequest, out CurrErrors, Agent);

							if (CurrBinaries.Count > 0)
							{
								CurrResults.AddRange(CurrBinaries.ConvertAll<object>(delegate(PQBinaryRecord R) { return R; }));
							}

							Errors += CurrErrors;
						}
						else if (Request is SummaryRequest)
						{
							DALErrors CurrErrors;
							CurrResults.Add(_Summaries.GetSummary(Request as SummaryRequest, out CurrErrors, Agent));
							Errors += CurrErrors;
						}
						else if (Request is AggregationRequest)
						{
							DALErrors CurrErrors;
							CurrResults.Add(_Summaries.GetAggregationSummary(Request as AggregationRequest, out CurrErrors, Agent));
							Errors += CurrErrors;
						}
						else if (Request is DataExistenceReques)
						{
							DALErrors CurrErrors;
							CurrResults.Add(_Summaries.GetDataExistenceVector(Request as DataExistenceReques, out CurrErrors, Agent));
							Errors += CurrErrors;
						}
						else if (Request is ComplianceRequest)
						{
							CurrResults.Add(_Compliance.GetCompliance(Request as ComplianceRequest, Agent));
						}
						else if (Request is EnergyRequest)
						{
							CurrResults.Add(_Energy.GetEnergy(Request as EnergyRequest, Agent));
						}
                        else if (Request is FlickeringRequest)
                        {
                            CurrResults.Add(_Flickering.GetFlickering(Request as FlickeringRequest, Agent));
                        }
                        else if (Request is TemperatureRequest)
                        {
                            CurrResults.Add(_Temperature.GetTemperature(Request as TemperatureRequest, Agent));
                        }
						else if (Request is EventRequest)
						{
							// Events is inherited from the base; the explicit cast needs the
							// runtime object to be the concrete Events helper.
							CurrResults.Add(((Events)Events).GetEvents(Request as EventRequest, Agent));
						}
						else if (Request is NominalRequest)
						{
							// These three lookups are members of this class and get the same
							// agent; each also opens and closes that agent's connection itself.
							CurrResults.Add(GetNominalValues(Request as NominalRequest,Agent));
						}
						else if (Request is TopologyRequest)
						{
							CurrResults.Add(GetNetworkTopology(Request as TopologyRequest,Agent));
						}
						else if (Request is LastDataInfoRequest)
						{
							CurrResults.Add(GetLastDataInfoInfo(Agent));
						}

						Ret.Items.AddRange(CurrResults);
					}
				}
				finally
				{
					Agent.CloseConnection();
				}
			}

			return Ret;
		}
		#endregion

		#region InsertData
		/// <summary>
		/// Stores a whole package in one transaction: first each item is inserted through its
		/// helper according to its runtime type, then each binary's status is set to Ok, then the
		/// transaction commits and cached info is invalidated. Any exception, including an
		/// InsertDataException raised by the policy below, rolls everything back and is rethrown. A
		/// null Args falls back to default InsertDataArgs.
		/// </summary>
		public virtual void InsertData(FENROBEX.Server.Common.Data.Package PQBinaries, InsertDataArgs Args, out DALErrors Errors)
		{
			// Connection setup, inserts, commit and rollback all run under _InsertDataLock.
			lock (_InsertDataLock)
			{
				if (Args == null)
				{
					Args = new InsertDataArgs();
				}

				// Gets only warnings for tolerated overlaps or existing records and errors handed
				// back by the summary helper; fatal problems are thrown.
				Errors = new DALErrors();

				// Create DataAgent

				using (DataAgent Agent = NewDataAgent(TIMEOUT_FOR_INSERT))
				{
					try
					{
						// Create transaction

						Agent.OpenConnection();
						// All writes below, including recalc records and status updates, go
						// through this agent and so share this one transaction.
						Agent.BeginTransaction();


						#region Insert data to DB
						try
						{
							// Loop over all Items in the Package
							foreach (object Current in (List<object>)PQBinaries.Items)
							{
								#region Binaries
								// Binary, compliance, energy, flickering, temperature and event
								// records form one else-if chain; the summary dictionary,
								// SummaryCalcRecord and RecalcRecord tests below are separate ifs
								// that every item also passes through. Items of any other type are
								// ignored without error.
								if (Current is PQBinaryRecord)
								{
									PQBinaryRecord CurrBinaryRec = (PQBinaryRecord)Current;

									try
									{
										// Insert this record into the database
										_Binaries.InsertDataRecord(CurrBinaryRec, false, Agent);

										// If need to calcualte summaries, create records to be calculated
										if (Args.AddRecalcSummary1RecordsForBinaries)
										{
											// Queues a Summary1 recalculation of all parameters
											// over this binary's exact ticks, inside the
											// transaction so it stands or falls with the binary.
											RecalcRecord RecalcRec = new RecalcRecord();
											RecalcRec.StartTime = CurrBinaryRec.StartTimeTicks;
											RecalcRec.EndTime = CurrBinaryRec.EndTimeTicks;
											RecalcRec.Resolution = SummaryResolution.Summary1;
											RecalcRec.Codes.Add(RECALC_ALL_PARAMETERS);

											 _Summaries.InsertRecalcRecord(RecalcRec,Agent);
										}
									}
									catch (Binaries.InsertBinaryTimeOverlapException E)
									{
										// For each record kind an overlap is downgraded to a
										// warning when the matching Ignore flag is set and aborts
										// the package otherwise; an existing record aborts unless
										// IgnoreExistsingRecords is set, and becomes a warning
										// only when AddExistingRecordsToErrorsList is also set,
										// otherwise it is skipped quietly.
										String ErrorMessage = String.Format("Could not insert binary record because time overlap ({0} to {1})", CurrBinaryRec.StartTime, CurrBinaryRec.EndTime);

										if (Args.IgnoreOverlappedBinaries)
										{
											Errors.Add(ErrorMessage, E, Severity.Warn);
										}
										else
										{
											throw new InsertDataException(ErrorMessage, E);
										}
									}
									catch (Binaries.InsertBinaryRecordExistsException E)
									{
										String ErrorMessage = String.Format("Could not insert binary info because record exists ({0} to {1})",
									CurrBinaryRec.StartTime,
									CurrBinaryRec.EndTime);

										// Tested before the reporting flag, so a disallowed
										// duplicate throws even with
										// AddExistingRecordsToErrorsList set.
										if (Args.IgnoreExistsingRecords == false)
										{
											throw new InsertDataException(ErrorMessage, E);
										}

										if (Args.AddExistingRecordsToErrorsList)
										{
											Errors.Add(ErrorMessage, E, Severity.Warn);
										}
									}
									catch (Binaries.InsertBinaryRecordException E)
									{
										// Any other binary insert failure of this type aborts the
										// package.
										throw new InsertDataException("Counld not insert record.", E);
									}
								} 
								#endregion
								#region Compliance
								else if (Current is ComplianceEventRecord)
								{
									ComplianceEventRecord CurrComplianceEventRecord = Current as ComplianceEventRecord;

									try
									{
										// Compliance records share the binary policy, with their
										// overlaps also controlled by IgnoreOverlappedBinaries.
										_Compliance.InsertComplianceRecord(CurrComplianceEventRecord, false, Agent);
									}
									catch (Compliance.InsertComplianceTimeOverlapException E)
									{
										// Compliance messages identify the record by end time and
										// duration in seconds.
										String ErrorMessage = String.Format("Could not insert compliance info because time overlap (Endtime: {0}, Duration: {1})",
									CurrComplianceEventRecord.EndTime,
									CurrComplianceEventRecord.DurationInSeconds);

										if (Args.IgnoreOverlappedBinaries)
										{
											Errors.Add(ErrorMessage, E, Severity.Warn);
										}
										else
										{
											throw new InsertDataException(ErrorMessage, E);
										}
									}
									catch (Compliance.InsertComplianceRecordExistsException E)
									{
										String ErrorMessage = String.Format("Could not insert compliance info because record exists (Endtime: {0}, Duration: {1})",
									CurrComplianceEventRecord.EndTime,
									CurrComplianceEventRecord.DurationInSeconds);

										if (Args.IgnoreExistsingRecords == false)
										{
											throw new InsertDataException(ErrorMessage, E);
										}

										if (Args.AddExistingRecordsToErrorsList)
										{
											Errors.Add(ErrorMessage, E, Severity.Warn);
										}
									}
									catch (Compliance.InsertComplianceRecordException E)
									{
										throw new InsertDataException("Could not insert compliance info", E);
									}
								}
								#endregion
								#region Energy
								else if (Current is EnergyEventRecord)
								{
									EnergyEventRecord CurrEnergyEventRecord = Current as EnergyEventRecord;

									try
									{
										// Energy inserts apply the same policy, overlaps again
										// keyed on IgnoreOverlappedBinaries.
										_Energy.InsertEnergyRecord(CurrEnergyEventRecord, false, Agent);
									}
									catch (Energy.InsertEnergyTimeOverlapException E)
									{
										String ErrorMessage = String.Format("Could not insert energy info because time overlap ({0} to {1})",
									CurrEnergyEventRecord.StartTime,
									CurrEnergyEventRecord.EndTime);

										if (Args.IgnoreOverlappedBinaries)
										{
											Errors.Add(ErrorMessage, E, Severity.Warn);
										}
										else
										{
											throw new InsertDataException(ErrorMessage, E);
										}
									}
									catch (Energy.InsertEnergyRecordExistsException E)
									{
										String ErrorMessage = String.Format("Could not insert energy info because record exists ({0} to {1})",
									CurrEnergyEventRecord.StartTime,
									CurrEnergyEventRecord.EndTime);

										if (Args.IgnoreExistsingRecords == false)
										{
											throw new InsertDataException(ErrorMessage, E);
										}

										if (Args.AddExistingRecordsToErrorsList)
										{
											Errors.Add(ErrorMessage, E, Severity.Warn);
										}
									}
									catch (Energy.InsertEnergyRecordException E)
									{
										throw new InsertDataException("Could not insert energy info", E);
									}
								}
	                            #endregion
	                            #region Flickering
	                            else if (Current is FlickeringEventRecord)
	                            {
	                                FlickeringEventRecord CurrFlickeringEventRecord = Current as FlickeringEventRecord;

	                                try
	                                {
	                                    // Flickering inserts apply the same policy, overlaps keyed
	                                    // on IgnoreOverlappedBinaries.
	                                    _Flickering.InsertFlickeringRecord(CurrFlickeringEventRecord, false, Agent);
	                                }
	                                catch (Flickering.InsertFlickeringTimeOverlapException E)
	                                {
	                                    String ErrorMessage = String.Format("Could not insert flickering info because time overlap ({0} to {1})",
	                                CurrFlickeringEventRecord.StartTime,
	                                CurrFlickeringEventRecord.EndTime);

	                                    if (Args.IgnoreOverlappedBinaries)
	                                    {
	                                        Errors.Add(ErrorMessage, E, Severity.Warn);
	                                    }
	                                    else
	                                    {
	                                        throw new InsertDataException(ErrorMessage, E);
	                                    }
	                                }
	                                catch (Flickering.InsertFlickeringRecordExistsException E)
	                                {
	                                    String ErrorMessage = String.Format("Could not insert flickering info because record exists ({0} to {1})",
	                                CurrFlickeringEventRecord.StartTime,
	                                CurrFlickeringEventRecord.EndTime);

	                                    if (Args.IgnoreExistsingRecords == false)
	                                    {
	                                        throw new InsertDataException(ErrorMessage, E);
	                                    }

	                                    if (Args.AddExistingRecordsToErrorsList)
	                                    {
	                                        Errors.Add(ErrorMessage, E, Severity.Warn);
	                                    }
	                                }
	                                catch (Flickering.InsertFlickeringRecordException E)
	                                {
	                                    throw new InsertDataException("Could not insert flickering info", E);
	                                }
	                            }
	                            #endregion
	                            #region Temperature
	                            else if (Current is TemperatureEventRecord)
	                            {
	                                TemperatureEventRecord CurrTemperatureEventRecord = Current as TemperatureEventRecord;

	                                try
	                                {
	                                    // Temperature has no overlap case here, only an existing
	                                    // record or a general failure, with the usual duplicate
	                                    // policy.
	                                    _Temperature.InsertTemperatureRecord(CurrTemperatureEventRecord, false, Agent);
	                                }
	                                catch (Temperature.InsertTemperatureRecordExistsException E)
	                                {
	                                    String ErrorMessage = String.Format("Could not insert Temperature info because record exists ({0})",
	                                                                        CurrTemperatureEventRecord.EndTime);

	                                    if (Args.IgnoreExistsingRecords == false)
	                                    {
	                                        throw new InsertDataException(ErrorMessage, E);
	                                    }

	                                    if (Args.AddExistingRecordsToErrorsList)
	                                    {
	                                        Errors.Add(ErrorMessage, E, Severity.Warn);
	                                    }
	                                }
	                                catch (Temperature.InsertTemperatureRecordException E)
	                                {
	                                    throw new InsertDataException("Could not insert Temperature info", E);
	                                }
	                            }
	                            #endregion
	                            #region Events
	                            else if (Current is EventRecord)
								{
									// Only PQEventRecord and SystemEventRecord convert to an
									// EventBase; another EventRecord subtype throws
									// NotSupportedException and the package is rolled back.
									EventBase CurrRecord = null;

									if (Current is PQEventRecord)
									{
										CurrRecord = (Current as PQEventRecord).GetEvent();
									}
									else if (Current is SystemEventRecord)
									{
										CurrRecord = (Current as SystemEventRecord).GetEvent();
									}
									else
									{
										throw new NotSupportedException();
									}

									try
									{
										((Events)Events).InsertEventRecord(CurrRecord, Agent);
									}
									catch (Events.InsertEventExistsException E)
									{
										// Duplicates are described with the converted event's own
										// start and end times.
										String ErrorMessage = String.Format("Could not insert event because same event already exists ({0} to {1})",
									CurrRecord.StartTime,
									CurrRecord.EndTime);

										if (Args.IgnoreExistsingRecords == false)
										{
											throw new InsertDataException(ErrorMessage, E);
										}

										if (Args.AddExistingRecordsToErrorsList)
										{
											Errors.Add(ErrorMessage, E, Severity.Warn);
										}
									}
									catch (Events.InsertEventException E)
									{
										throw new InsertDataException("Could not insert event", E);
									}
								}

								#endregion

								#region Summaries
								// A summary item is a dictionary keyed by parameter code; the
								// resolution of its records picks the statistics cache passed by
								// reference to InsertSummaryRecord.
								if (Current is Dictionary<ParameterCode, SummaryRecord>)
								{
									Dictionary<ParameterCode, SummaryRecord> CurrSummary = Current as Dictionary<ParameterCode, SummaryRecord>;

									// BUG 4216
									try
									{

										// Passed unchanged when the dictionary is empty: a new
										// three-minute cache tied to none of the properties.
										VolatileData<SummaryStatistics> Summary = new VolatileData<SummaryStatistics>(TimeSpan.FromMinutes(3));

										if (CurrSummary.Count > 0)
										{
											// Every record replaces the choice, so the last record
											// enumerated decides; records at Summary1 then
											// Summary3, for example, select _Summary3Statistics.
											// Any other resolution throws
											// ArgumentOutOfRangeException, which none of the
											// summary catches handle, so the package aborts.
											foreach (SummaryRecord Item in CurrSummary.Values)
											{
												switch (Item.SummaryResolution)
												{
													case SummaryResolution.Summary1:
														Summary = _Summary1Statistics;
														break;
													case SummaryResolution.Summary2:
														Summary = _Summary2Statistics;
														break;
													case SummaryResolution.Summary3:
														Summary = _Summary3Statistics;
														break;
													default:
														throw new ArgumentOutOfRangeException();
												}
											}
										}

										DALErrors CurrErrors;
										_Summaries.InsertSummaryRecord(CurrSummary, Agent, out CurrErrors, false, ref Summary);
										// Summary helper errors are merged, not thrown.
										Errors += CurrErrors;

									}
									catch (Summaries.InsertSummaryTimeOverlapException E)
									{
										String ErrorMessage = String.Format("Could not insert summary {2} info because time overlap ({0} to {1})",
									999,
									999,
									999);

										// Summary overlaps use their own flag,
										// IgnoreOverlappedSummaries.
										if (Args.IgnoreOverlappedSummaries)
										{
											Errors.Add(ErrorMessage, E, Severity.Warn);
										}
										else
										{
											throw new InsertDataException(ErrorMessage, E);
										}
									}
									catch (Summaries.InsertSummaryRecordExistsException E)
									{
										String ErrorMessage = String.Format("Could not insert summary {2} info because record exists ({0} to {1})",
									999,
									9999,
									999);

										if (Args.IgnoreExistsingRecords == false)
										{
											throw new InsertDataException(ErrorMessage, E);
										}

										if (Args.AddExistingRecordsToErrorsList)
										{
											Errors.Add(ErrorMessage, E, Severity.Warn);
										}
									}
									catch (Summaries.InsertSummaryRecordException E)
									{
										throw new InsertDataException("Could not insert summary record", E);
									}
								}
								#endregion

								#region SummaryCalcRecord
								// Runs the summary calculation procedures inside the transaction
								// for the record's tick range and resolution: all parameters or
								// just the simple codes, the multi-channel pass when harmonics are
								// requested, and always the IO parameter pass.
								if (Current is SummaryCalcRecord)
								{

									SummaryCalcRecord CurrRecord = Current as SummaryCalcRecord;

									try
									{
										// If calculate all params is requested, send param 
										// to the SP

										if (CurrRecord.DoCalculateAllParameters)
										{
											_Summaries.CalculateAllParams(
											CurrRecord.StartTimeTicks,
											CurrRecord.EndTimeTicks,
											CurrRecord.SummaryResolution,
											Agent);
										}
										else
										{
											_Summaries.CalculateParams(
											CurrRecord.GetSimpleCodes(),
											CurrRecord.StartTimeTicks,
											CurrRecord.EndTimeTicks,
											CurrRecord.SummaryResolution,
											Agent);
										}

										if (CurrRecord.DoCalculateHarmonics)
										{
											_Summaries.CalculateMultiChannelParams(
											CurrRecord.StartTimeTicks,
											CurrRecord.EndTimeTicks,
											CurrRecord.SummaryResolution,
											Agent);
										}

										_Summaries.CalculateIOParams(
									CurrRecord.StartTimeTicks,
									CurrRecord.EndTimeTicks,
									CurrRecord.SummaryResolution,
									Agent);
									}
									catch (DataAgent.CouldNotRunStoredProcedureException E)
									{
										// Only stored-procedure failures are wrapped; any other
										// exception reaches the outer handler as it is and still
										// rolls back.
										throw new InsertDataException("Could not insert SummaryCalcRecord", E);
									}
								}
								#endregion

								#region RecalcRecord
								// Explicit recalc records are queued unchanged within the
								// transaction.
								if (Current is RecalcRecord)
								{
									try
									{
										_Summaries.InsertRecalcRecord(Current as RecalcRecord, Agent);
									}
									catch (DataAgent.CouldNotRunStoredProcedureException E)
									{
										throw new InsertDataException("Could not insert RecalcRecord", E);
									}

								}
								#endregion
							}

							// Now when all calcuations has been inserted into the database, there
							// is no need to recalc the status for each calculation anymore, therefore,
							// use the SetStatus to set the Binary status to OK
							// This should be in the same transaction for data integrity

							foreach (object Current in (List<object>)PQBinaries.Items)
							{
								#region Binaries
								// Binaries skipped above as overlapping or existing still get
								// SetStatusByRecord here, since this pass walks the package again
								// instead of remembering which inserts went through.
								if (Current is PQBinaryRecord)
								{
									PQBinaryRecord CurrBinaryRec = Current as PQBinaryRecord;

									try
									{
										_Binaries.SetStatusByRecord(
								CurrBinaryRec.StartTime,
								CurrBinaryRec.EndTime,
								FENROBEX.Node.DAL.Database.Binaries.BinaryStatus.Ok,
								Agent);
									}
									catch (Binaries.SetStatusException E)
									{
										throw new InsertDataException(
								String.Format("Could not set status of Binary record to 'OK'. TimeSpan = {0} to {1}",
									CurrBinaryRec.StartTime, CurrBinaryRec.EndTime),
								E);
									}
								}
								#endregion
							}


							// With the introduction of ManualRecalc, all the inserts are inserted using "Recalc" tables instead of
							// inserting data directly. As a result, no need to recalc the proirity.

							// Commit the transaction if all went well

							Agent.CommitTransaction();

							// Since we cannot guarantee that nothing will cause the
							// sever side to change the DB values, the cached
							// info (date range, etc') should be committed every time
							// new values are inserted to the DB (on the same insertation
							// object though!)

							InvalidateDALCachedInfo();
						}
						catch (Exception)
						{
							// The rollback precedes the connection close in the outer finally, and
							// the bare throw preserves the original exception.
							Agent.RollbackTransaction();
							throw;
						}
						#endregion
					}
					finally
					{
						Agent.CloseConnection();
					}
				}
			}
		}

		/// <summary>
		/// Raised for any item failure that aborts InsertData, with the helper's error as inner
		/// exception.
		/// </summary>
		public class InsertDataException : DataException
		{
			public InsertDataException(string Message, Exception InnerException) :
				base(Message, InnerException)
			{ }
		}
		#endregion

		#region UpdateTenMinSyncForBinaryData
		/// <summary>
		/// Updates binary sync times from three parallel lists whose entries at the same index
		/// describe one record; for example index 0 takes StartTime[0], EndTime[0] and SyncTime[0].
		/// Each index is a separate procedure call outside any transaction begun here, and the
		/// first failure stops the loop and is reported with that record's ticks.
		/// </summary>
		public virtual void UpdateTenMinSyncForBinaryData(List<long> StartTime, List<long> EndTime, List<long> SyncTime)
		{
			if (StartTime == null || EndTime == null || SyncTime == null)
				throw new ArgumentException("Vectors must be initiate");
			// Empty lists pass the checks and cause no database call.
			if (StartTime.Count != EndTime.Count || StartTime.Count != SyncTime.Count || EndTime.Count != SyncTime.Count)
				throw new ArgumentException("Vectors size must be the same");

			using (DataAgent dataAgent = NewDataAgent())
			 {
				 StoredProcedure SP;
				 for (int i = 0; i < StartTime.Count; i++)
				 {
					 SP = new StoredProcedure("Sig_Binary_UpdateSyncTime");
					 SP.Parameters.AddInputParam("StartTime", StartTime[i]);
					 SP.Parameters.AddInputParam("EndTime", EndTime[i]);
					 SP.Parameters.AddInputParam("SyncTime", SyncTime[i]);

					 try
					 {
						 dataAgent.ExecuteNonQuery(SP);
					 }
					 catch (DataAgent.CouldNotRunStoredProcedureException e)
					 {
						 throw new UpodateBinarySyncTimeException(StartTime[i], EndTime[i], e);
					 }
				 }
			 }
			
		}

		/// <summary>
		/// Ticks are formatted with the invariant culture so the message is the same under every
		/// locale.
		/// </summary>
		public class UpodateBinarySyncTimeException : DataException
		{
			public UpodateBinarySyncTimeException(long StartTime, long EndTime, Exception InnerException) :
				base("Fail to update sync time in binary that start at " + StartTime.ToString(CultureInfo.InvariantCulture) + " and ends at " + EndTime.ToString(CultureInfo.InvariantCulture), InnerException)
			{ }
		}
		#endregion

		#region CheckTimeOverlapping
		/// <summary>
		/// Keeps the span and resolution in Exception.Data as well as in the message, so handlers
		/// need not parse text.
		/// </summary>
		public class CheckTimeOverlapException : DataException
		{
			internal CheckTimeOverlapException(DateTime Start, DateTime End, Int32 Resolution, Exception InnerException) :
				base(String.Format("Could not check time overlap for time span {0} to {1} (Resolution = {2})",
				Start.ToString(CultureInfo.InvariantCulture),
				End.ToString(CultureInfo.InvariantCulture),
				Resolution),
				InnerException)
			{
				Data.Add("StartTime", Start);
				Data.Add("EndTime", End);
				Data.Add("Resolution", Resolution);
			}
		}
		#endregion

		#region Truncate Data
		#region Internal
		/// <summary>
		/// Removes a fraction of the stored data: the procedure turns Percent, such as 0.25, into a
		/// start and end tick pair, and DeleteSignalData deletes that range with the given flags.
		/// No row from the procedure means nothing is deleted.
		/// </summary>
		protected virtual void TruncateSignalData(
			Double											Percent,
			TruncateSignalDataArgs							Args,
			DataAgent										DataAgent)
		{
			// Zero, negative values and values above 1 are rejected; 1 itself is accepted.
			if ((Percent <= 0) || (Percent > 1))
			{
				throw new ArgumentException("The percent must be between 0 and 1", "prmPercent");
			}

			if (DataAgent == null)
			{
				throw new ArgumentNullException("DataAgent");
			}


			#region SP
			StoredProcedure SP = new StoredProcedure("Sig_TruncateData_GetTimeSegmentByPercent");
			SP.Parameters.AddInputParam("Percent", Percent);

			// Opened only for the lookup and closed in finally before DeleteSignalData uses the
			// same agent.
			DataAgent.OpenConnection();
			Int64 StartTicks;
			Int64 EndTicks;
			try
			{
				// Use reader since OUTPUT parameters are automatically
				// initialized.

				using (DbDataReader Reader = DataAgent.ExecuteReader(SP))
				{
					if (Reader.Read() == false)
					{
						// With no segment to delete the method returns, and the finally block
						// still closes the connection.
						return;
					}

					// Column 0 is the start tick and column 1 the end tick of the segment.
					StartTicks = DataAgent.GetDataReaderValue<Int64>(Reader, 0);
					EndTicks = DataAgent.GetDataReaderValue<Int64>(Reader, 1);
				}
			}
			catch (FENROBEX.DBFramework.DataAgent.CouldNotRunStoredProcedureException E)
			{
				// Reported with the requested percent rather than a time span.
				throw new TruncateSignalDataException(Percent, Args, E);
			}
			finally
			{
				DataAgent.CloseConnection();
			}
			#endregion

			DeleteSignalData(
			StartTicks,
			EndTicks,
			Args,
			DataAgent);
		}

		// Till truncate when there is more than 3 minuts of Data
        // In a case when the service starts to trunscate data and then
        // does some insertation/deletation, the data amount remains more
        // than 3 minutes.
        // In a case when data amount is too big the WD tries to delete 
        // data under a tranction but he transaction is to big to be handled,
        // so data is deleted in chunks
		protected virtual void TruncateSignalData(
			TimeSpan TimeToTruncate,
			TruncateSignalDataArgs Args,
			DataAgent DataAgent)
		{
			// Calls the procedure repeatedly while more than three minutes remain, each call
			// asking for at most one day and reporting how much it removed, which is then
			// subtracted. For example 1 day 2 hours asks for 1440 minutes and then, if a full day
			// went, 120 minutes, and stops once three minutes or less remain. A null reported
			// amount ends the method early; zero or negative spans are rejected.
			if (TimeToTruncate.TotalMinutes <= 0)
			{
                throw new ArgumentException("The number of minutes must be bigger than 0", "prmTimeToTruncate");
			}

			if (DataAgent == null)
			{
				throw new ArgumentNullException("prmDataAgent");
			}


			//little enhancement, delete data will not be for a sepcipic hour - but for list of hours (for actual delete parctice)
			TimeSpan DeleteByTimeTimespan = TimeSpan.FromDays(1); //each delete action will be given "1 day" of data at least

			while (TimeToTruncate > TimeSpan.FromMinutes(3))
			{

				// The chunk can only shrink: below one day of remainder it equals the remainder
				// and never grows again.
				if (TimeToTruncate < DeleteByTimeTimespan) //compare optional timespan against current timespan
				{
					DeleteByTimeTimespan = TimeToTruncate;
				}

				#region SP
				StoredProcedure SP = new StoredProcedure("Sig_TruncateData_ByMinutes");
				SPParameters PM = SP.Parameters;

				// Passed as a double, so fractional minutes such as 4.5 are sent as they are.
				PM.AddInputParam("TimeToTruncate_minutes", DeleteByTimeTimespan.TotalMinutes);
				// A flag is sent only when set; unset flags are left out of the parameter list
				// rather than passed as false.
				if (Args.Binary == true)
				{
					PM.AddInputParam("Binary", true);
				}
				if (Args.Summary1 == true)
				{
					PM.AddInputParam("Summary1", true);
				}
				if (Args.Summary2 == true)
				{
					PM.AddInputParam("Summary2", true);
				}
				if (Args.Summary3 == true)
				{
					PM.AddInputParam("Summary3", true);
				}
				if (Args.Summary4 == true)
				{
					PM.AddInputParam("Summary4", true);
				}
				if (Args.PQEvents == true)
				{
					PM.AddInputParam("PQEvents", true);
				}
				if (Args.SystemEvents == true)
				{
					PM.AddInputParam("SystemEvents", true);
				}
				if (Args.Energy == true)
				{
					PM.AddInputParam("Energy", true);
				}
                if (Args.Flickering == true)
                {
                    PM.AddInputParam("Flickering", true);
                }
                if (Args.Temperature == true)
                {
                    PM.AddInputParam("Temperature", true);
                }
                if (Args.Compliance == true)
				{
					PM.AddInputParam("Compliance", true);
				}

				// Output where the procedure reports the ticks removed by this call.
				PM.AddOutputParam("TotalTruncatedTime_ticks", DBDataType.Long);

				DataAgent.ExecuteArgs ExecArgs;
				try
				{
					ExecArgs = new DataAgent.ExecuteArgs();
					// A fixed five-minute timeout applies here, not TIMEOUT_FOR_TRUNCATE_DATA.
					ExecArgs.Timeout = TimeSpan.FromMinutes(5);
					DataAgent.ExecuteNonQuery(SP, ExecArgs);
				}
				catch (DataAgent.CouldNotRunStoredProcedureException E)
				{
					// Cached info is dropped before rethrowing since earlier passes may already
					// have removed data.
					InvalidateDALCachedInfo();
					throw new TruncateSignalDataException(TimeToTruncate, Args, E);
				}

				// A null output ends the method without the invalidation that follows a reported
				// amount.
				if (PM["TotalTruncatedTime_ticks"].Value == null)
				{
					return;
				}

				// The unboxing cast needs the output to be a boxed Int64.
				TimeSpan TotalTimeTruncated = TimeSpan.FromTicks((Int64)PM["TotalTruncatedTime_ticks"].Value);

				TimeToTruncate = TimeToTruncate.Subtract(TotalTimeTruncated);

				// Invalidated after each reported chunk, not once at the end.
				InvalidateDALCachedInfo();

				#endregion
			}

		}

		/// <summary>
		/// Deletes the selected tables between two tick values. It first narrows the range to where
		/// binary data exists, then walks it in windows of at most a day, skipping gaps by asking
		/// _Binaries where data next begins, with one Sig_TruncateData_ByTime call per window. A
		/// last call covers the caller's full range with the same flags, after which Summary2 and
		/// Summary3 are deleted for that range, recalc records are queued to rebuild them, and the
		/// summary caches are invalidated.
		/// </summary>
		protected virtual void DeleteSignalData(
			Int64 StartTime,
			Int64 EndTime,
			TruncateSignalDataArgs Args,
			DataAgent DataAgent)
		{
			// Start equal to end is accepted: no window is processed, but the full-range call
			// still runs.
			if (StartTime > EndTime)
			{
				throw new ArgumentException("The start time cannot be bigger than the end time");
			}

			if (DataAgent == null)
			{
				throw new ArgumentNullException("prmDataAgent");
			}

			// A day in ticks, 864,000,000,000, the most a single window covers.
			Int64 CurrMaxDuration = TimeSpan.FromDays(1).Ticks;

			Guid lockId = Guid.NewGuid();
			
			// Delete the data from all sinal datas and enevts
			Int64 CurrStartTime;
			Int64 CurrEndTime;

			// xxSP reduce the time interval with the existing dat in the binary table

			Int64 xxStartTime = StartTime;
			Int64 xxEndTime = EndTime;

			Nullable<Int64> BinaryStartExists;
			Nullable<Int64> BinaryEndExists;
			
			// Bounds only move inward: a reported start replaces StartTime only if later, a
			// reported end replaces EndTime only if earlier, and missing values change nothing.
			// Asking for day 0 to day 10 with binaries from day 3 to day 6 gives a working range
			// of day 3 to day 6.
			_Binaries.GetExistingTimeSpan(StartTime, EndTime, out BinaryStartExists, out BinaryEndExists, DataAgent);

			if (BinaryStartExists.HasValue && (BinaryStartExists.Value > xxStartTime))
			{
				xxStartTime = BinaryStartExists.Value;
			}
			if (BinaryEndExists.HasValue && (BinaryEndExists.Value < xxEndTime))
			{
				xxEndTime = BinaryEndExists.Value;
			}

			// First window: from the narrowed start, one day long, clipped to the narrowed end.
			CurrStartTime = xxStartTime;
			CurrEndTime = CurrStartTime + CurrMaxDuration;
			if (CurrEndTime > xxEndTime)
			{
				CurrEndTime = xxEndTime;
			}
			#region <sig_truncate>

			while (CurrStartTime < CurrEndTime)
			{
				Nullable<Int64> CurrBinaryStartExists;
				Nullable<Int64> CurrBinaryEndExists;

				// Each pass asks again where binary data starts between the current position and
				// the narrowed end; if none is left the loop ends.
				_Binaries.GetExistingTimeSpan(CurrStartTime, xxEndTime, out CurrBinaryStartExists, out CurrBinaryEndExists, DataAgent);

				if (CurrBinaryStartExists.HasValue == false)
				{
					break;
				}
				
				// Skips over a gap in the binary data rather than deleting empty windows.
				if(CurrBinaryStartExists.Value > CurrStartTime)
				{
					CurrStartTime = CurrBinaryStartExists.Value;
				}

				// When the skip passes the current window, a fresh one-day window is built from
				// the new start and clipped; a zero-length window ends the loop.
				if (CurrStartTime > CurrEndTime)
				{
					CurrEndTime = CurrStartTime + CurrMaxDuration;
					if (CurrEndTime > xxEndTime)
					{
						CurrEndTime = xxEndTime;
					}

					if (CurrStartTime >= CurrEndTime)
					{
						break;
					}
				}
				
				// @Sig_TruncateData_ByTime
				#region SP
				StoredProcedure SP = new StoredProcedure("Sig_TruncateData_ByTime");
				SPParameters PM = SP.Parameters;
			
				PM.AddInputParam("StartTime", CurrStartTime);
				PM.AddInputParam("EndTime", CurrEndTime);
				if (Args.Binary == true)
				{
					PM.AddInputParam("Binary", true);
				}
				if (Args.Summary1 == true)
				{
					PM.AddInputParam("Summary1", true);
				}
				if (Args.Summary2 == true)
				{
					PM.AddInputParam("Summary2", true);
				}
				if (Args.Summary3 == true)
				{
					PM.AddInputParam("Summary3", true);
				}
				if (Args.Summary4 == true)
				{
					PM.AddInputParam("Summary4", true);
				}
				if (Args.PQEvents == true)
				{
					PM.AddInputParam("PQEvents", true);
				}
				if (Args.SystemEvents == true)
				{
					PM.AddInputParam("SystemEvents", true);
				}
				if (Args.Energy == true)
				{
					PM.AddInputParam("Energy", true);
				}
                if (Args.Flickering == true)
                {
                    PM.AddInputParam("Flickering", true);
                }
                if (Args.Temperature == true)
                {
                    PM.AddInputParam("Temperature", true);
                }
                if (Args.Compliance == true)
				{
					PM.AddInputParam("Compliance", true);
				}
				DataAgent.ExecuteArgs ExecArgs;

                try
                {
                    ExecArgs = new DataAgent.ExecuteArgs();
                    // Each window gets the long truncate timeout.
                    ExecArgs.Timeout = TIMEOUT_FOR_TRUNCATE_DATA;
                    DataAgent.ExecuteNonQuery(SP, ExecArgs);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException E)
                {
                    throw new TruncateSignalDataException(CurrStartTime, CurrEndTime, Args, E);
                }

                // Dropped per window so cached statistics stop showing removed data even if a
                // later window fails.
                InvalidateDALCachedInfo();

                // Moves on by whole windows: a working range of day 3.0 to day 4.25 gives windows
                // 3.0 to 4.0 and 4.0 to 4.25, then start equals end and the loop ends.
                CurrStartTime = CurrEndTime;
				CurrEndTime = CurrStartTime + CurrMaxDuration;
                if (CurrEndTime > xxEndTime)
                {
                    CurrEndTime = xxEndTime;
                }
				#endregion
			}
			#endregion
			#region </sig_truncate>

			// Runs the delete once more over the caller's original StartTime to EndTime, not the
			// narrowed range, so data outside the binary span or in skipped gaps is also covered
			// by the same flags.
			StoredProcedure SP1 = new StoredProcedure("Sig_TruncateData_ByTime");
			SPParameters PM1 = SP1.Parameters;

			PM1.AddInputParam("StartTime", StartTime);
			PM1.AddInputParam("EndTime", EndTime);
			if (Args.Binary == true)
			{
				PM1.AddInputParam("Binary", true);
			}
			if (Args.Summary1 == true)
			{
				PM1.AddInputParam("Summary1", true);
			}
			if (Args.Summary2 == true)
			{
				PM1.AddInputParam("Summary2", true);
			}
			if (Args.Summary3 == true)
			{
				PM1.AddInputParam("Summary3", true);
			}
			if (Args.Summary4 == true)
			{
				PM1.AddInputParam("Summary4", true);
			}
			if (Args.PQEvents == true)
			{
				PM1.AddInputParam("PQEvents", true);
			}
			if (Args.SystemEvents == true)
			{
				PM1.AddInputParam("SystemEvents", true);
			}
			if (Args.Energy == true)
			{
				PM1.AddInputParam("Energy", true);
			}
            if (Args.Flickering == true)
            {
                PM1.AddInputParam("Flickering", true);
            }
            if (Args.Temperature == true)
            {
                PM1.AddInputParam("Temperature", true);
            }
            if (Args.Compliance == true)
			{
                PM1.AddInputParam("Compliance", true);
			}
            DataAgent.ExecuteArgs ExecArgs1;

            try
            {
                ExecArgs1 = new DataAgent.ExecuteArgs();
                ExecArgs1.Timeout = TIMEOUT_FOR_TRUNCATE_DATA;
                DataAgent.ExecuteNonQuery(SP1, ExecArgs1);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException E)
            {
                throw new TruncateSignalDataException(CurrStartTime, CurrEndTime, Args, E);
            }
			#endregion

			InvalidateDALCachedInfo();

            // After the above Truncate the data SP deleted the Summary1. Now we will delete the Summary2,3 and insert recalc records for build again

			// the DateTime we need for the following SPs are the original start and end time

			DateTime tStartTime = new DateTime(StartTime);
			// Ticks become DateTime values for the summary helper's Delete and recalc calls, which
			// use the original range, not the narrowed one.
			DateTime tEndTime = new DateTime(EndTime);

			// Delete all records in the Summary resoluton equal to TwoMinute
            try
            {
                // Summary2 and Summary3 are both deleted for the original range regardless of the
                // Summary2 and Summary3 flags in Args.
                _Summaries.Delete(tStartTime, tEndTime, SummaryResolution.Summary2, true);

                // Delete all records in the Summary resoluton equal to Hour
                _Summaries.Delete(tStartTime, tEndTime, SummaryResolution.Summary3, true);
            }
            catch (Summaries.DeleteException E)
            {
                throw new TruncateSignalDataException(StartTime, EndTime, Args, E);
            }

            // Recalc records use a padded window, 30 minutes either side for Summary2 and 24 hours
            // either side for Summary3; deleting 10:00 to 11:00, for example, queues Summary2
            // recalcs from 09:30 to 11:30 and Summary3 recalcs from 10:00 the day before to 11:00
            // the day after.
            try
            {
                // Insert recalc records based on existing records with the same resolution - TwoMinute
                // Extedning the interval of time - ca't take performance in mind
                _Summaries.InsertRecalcRecordsBasedOnExistingRecords(tStartTime.AddMinutes(-30), tEndTime.AddMinutes(30), SummaryResolution.Summary2);

                // Insert recalc records based on existing records with the same resolution - Hour
                _Summaries.InsertRecalcRecordsBasedOnExistingRecords(tStartTime.AddHours(-24), tEndTime.AddHours(24), SummaryResolution.Summary3);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException E)
            {
                throw new TruncateSignalDataException(CurrStartTime, CurrEndTime, Args, E);
            }

            // Only the summary caches are invalidated here; the binary cache was already dropped
            // by InvalidateDALCachedInfo above.
            InvalidateSummary1Statistics();
            InvalidateSummary2Statistics();
            InvalidateSummary3Statistics();

		}
		#endregion

		#region External
		/// <summary>
		/// All external truncate and delete entry points select every table except Summary4.
		/// </summary>
		protected override void TruncateData(Double Percent, DataAgent DataAgent)
		{
			TruncateSignalDataArgs Args = new TruncateSignalDataArgs();
			Args.Binary = true;
			Args.Summary1 = true;
			Args.Summary2 = true;
			Args.Summary3 = true;
			Args.Summary4 = false;
			Args.PQEvents = true;
			Args.SystemEvents = true;
			Args.Energy = true;
            Args.Flickering = true;
            Args.Temperature = true;
            Args.Compliance = true;
			
			TruncateSignalData(Percent, Args, DataAgent);
		}

		/// <summary>
		/// Same selection, truncating by an amount of time.
		/// </summary>
		protected override void TruncateData(TimeSpan TimeToTruncate, DataAgent DataAgent)
		{
			TruncateSignalDataArgs Args = new TruncateSignalDataArgs();
			Args.Binary = true;
			Args.Summary1 = true;
			Args.Summary2 = true;
			Args.Summary3 = true;
			Args.Summary4 = false;
			Args.PQEvents = true;
			Args.SystemEvents = true;
			Args.Energy = true;
            Args.Flickering = true;
            Args.Temperature = true;
            Args.Compliance = true;
			
			TruncateSignalData(TimeToTruncate, Args, DataAgent);
		}

		/// <summary>
		/// Same selection, deleting an explicit tick range through DeleteSignalData.
		/// </summary>
		protected override void DeleteData(Int64 StartTime, Int64 EndTime, DataAgent DataAgent)
		{
			TruncateSignalDataArgs Args = new TruncateSignalDataArgs();
			Args.Binary = true;
			Args.Summary1 = true;
			Args.Summary2 = true;
			Args.Summary3 = true;
			Args.Summary4 = false;
			Args.PQEvents = true;
			Args.SystemEvents = true;
			Args.Energy = true;
            Args.Flickering = true;
            Args.Temperature = true;
            Args.Compliance = true;
			
			DeleteSignalData(StartTime, EndTime, Args, DataAgent);
		}
		#endregion

		/// <summary>
		/// Each constructor puts its context into Exception.Data: the tick range, the percent, or
		/// the span as TotalHours under HoursToRemain.
		/// </summary>
		public class TruncateSignalDataException : DataException
		{
			internal TruncateSignalDataException(Int64 Start, Int64 End, TruncateSignalDataArgs Args, Exception InnerException) :
				base(String.Format("Could not truncate data for time span {0} to {1}",
				Start.ToString(CultureInfo.InvariantCulture),
				End.ToString(CultureInfo.InvariantCulture)),
				InnerException)
			{
				Data.Add("StartTime", Start);
				Data.Add("EndTime", End);
			}

			internal TruncateSignalDataException(Double Percent, TruncateSignalDataArgs Args, Exception InnerException) :
				base(String.Format("Could not truncate data ({0:P})", Percent), InnerException)
			{
				Data.Add("Percent", Percent);
			}

			internal TruncateSignalDataException(TimeSpan Time, TruncateSignalDataArgs Args, Exception InnerException) :
				base(String.Format("Could not truncate data to remain {0} minutes", Time.TotalMinutes), InnerException)
			{
				Data.Add("HoursToRemain", Time.TotalHours);
			}
		}
		#endregion

		#region CheckDataConsistency
		/// <summary>
		/// Returns the fraction Sig_CheckDataConsistency reports for the tick range and resolution,
		/// which is sent as its integer enum value. Procedure failures are wrapped in
		/// CheckDataConsistencyException, and a null output throws that exception with no inner
		/// exception.
		/// </summary>
		public Double CheckDataConsistency(
			DateTime								StartTime,
			DateTime								EndTime,
			SummaryResolution						Resolution)
		{
			if (StartTime > EndTime)
			{
				throw new ArgumentException("The start time cannot be bigger than the end time");
			}

			using (DataAgent Agent = NewDataAgent())
			{
				StoredProcedure SP = new StoredProcedure("Sig_CheckDataConsistency");
				SP.Parameters.AddInputParam("RequestedStartTime", StartTime.Ticks);
				SP.Parameters.AddInputParam("RequestedEndTime", EndTime.Ticks);
				SP.Parameters.AddInputParam("Resolution", (Int32)Resolution);
				SP.Parameters.AddOutputParam("Percent", DBDataType.Double);

				try
				{
					Agent.ExecuteNonQuery(SP);
				}
				catch (DataAgent.CouldNotRunStoredProcedureException E)
				{
					throw new CheckDataConsistencyException(StartTime.Ticks, EndTime.Ticks, E);
				}

				if (SP.Parameters["Percent"].Value != null)
				{
					// For example 0.99999992 is above the 0.9999999 threshold and becomes 1, while
					// 0.99995 is returned as it is.
					Double ret = (Double)SP.Parameters["Percent"].Value;
					
                    // The SP returns in some cases a value like 0.99999999, which isn't 1
                    // but it's not 0.99999 too. This value should be 1.
                    if (ret > DATA_CONSISTENCY_THRSHOLD)
                    {
                        ret = 1;
                    }
                    
                    return ret;
				}
				else
				{
					// A null output counts as a failed check.
					throw new CheckDataConsistencyException(StartTime.Ticks, EndTime.Ticks, null);
				}
				
			}
		}

		public class CheckDataConsistencyException : DataException
		{
			internal CheckDataConsistencyException(Int64 Start, Int64 End, Exception InnerException) :
				base(String.Format("Could not check data consistency for time span {0} to {1}",
				Start.ToString(CultureInfo.InvariantCulture),
				End.ToString(CultureInfo.InvariantCulture)),
				InnerException)
			{
				Data.Add("StartTime", Start);
				Data.Add("EndTime", End);
			}
		}
		#endregion

		#region CheckRecalcDuraion
		/// <summary>
		/// Returns the Duration output of Sig_GetRecalcDuration for the tick range as a raw Int64
		/// in whatever unit the procedure uses. Procedure failures are rethrown as a plain
		/// Exception with only the original message, and a null output throws too.
		/// </summary>
		public Int64 CheckRecalcDuraion(
			DateTime								StartTime,
			DateTime								EndTime)
		{
			if (StartTime > EndTime)
			{
				throw new ArgumentException("The start time cannot be bigger than the end time");
			}

			using (DataAgent Agent = NewDataAgent())
			{
				StoredProcedure SP = new StoredProcedure("Sig_GetRecalcDuration");
				SP.Parameters.AddInputParam("RequestedStartTime", StartTime.Ticks);
				SP.Parameters.AddInputParam("RequestedEndTime", EndTime.Ticks);
				SP.Parameters.AddOutputParam("Duration", DBDataType.Long);

				try
				{
					Agent.ExecuteNonQuery(SP);
				}
				catch (DataAgent.CouldNotRunStoredProcedureException E)
				{
					throw new Exception("can't run procedure Sig_GetRecalcDuration : " + E.Message) ;
				}

				if (SP.Parameters["Duration"].Value != null)
				{
					Int64 ret = (Int64)SP.Parameters["Duration"].Value;
					
                   
					return ret;
				}
				else
				{
                    throw new Exception("can't run procedure Sig_GetRecalcDuration");
				}
				
			}
		}


		#endregion

		#region DeleteSummaryDataByParameters
		/// <summary>
		/// Translates each ParameterCode into its field name and deletes those fields' summary
		/// values in the time range, sending the names as one comma-separated string;
		/// InitCodeTranslator must have run first. Codes mapping to P and Q build "P,Q," and the
		/// Substring trims it to "P,Q".
		/// </summary>
		public void DeleteSummaryDataByParameters(List<ParameterCode> ParametersList, 
												  DateTime StartTime, DateTime EndTime)
		{
			// Requiring at least one code also guarantees the trailing-comma trim never runs on an
			// empty string.
			if (ParametersList == null || ParametersList.Count == 0)
				throw new ArgumentException("Parameter List Must Have Parameters");

			String CheckedParameters = string.Empty;
			Summaries.DBParameterMapping Result;
			foreach (ParameterCode pc in ParametersList)
			{
				Result = null;
				Result = _CodeTranslator.GetParameter(pc);
				CheckedParameters+=Result.FieldName.ToString() + ",";
			}
			CheckedParameters = CheckedParameters.Substring(0, CheckedParameters.Length - 1);
			using (DataAgent dataAgent = NewDataAgent())
			{

				StoredProcedure sp;
				sp = new StoredProcedure("Sig_Summary_DeleteByParameters");
				sp.Parameters.AddInputParam("ParametersList", CheckedParameters);
				sp.Parameters.AddInputParam("StartTime", StartTime.Ticks);
				sp.Parameters.AddInputParam("EndTime", EndTime.Ticks);

				try
				{
					dataAgent.ExecuteNonQuery(sp);
				}
				catch (DataAgent.CouldNotRunStoredProcedureException e)
				{
					throw new Exception("Faild to run S.P Sig_Summary_DeleteByParameters", e);
				}
			}

		}
		#endregion
		#region DeleteNullRows
		/// <summary>
		/// Without a list, or with an empty one, no TableList parameter is sent; otherwise names
		/// are comma-joined, so T1 and T2 become "T1,T2".
		/// </summary>
		public void DeleteNullRows(List<String> TableList = null)
		{
			using (DataAgent dataAgent = NewDataAgent())
			{
				StoredProcedure sp = new StoredProcedure("Sig_Summary_DeleteNullRowsFromTable");
				if (TableList != null && TableList.Count > 0)
				{
					String Tables = TableList[0];
					for (int i = 1; i < TableList.Count; i++)
					{
						Tables += "," + TableList[i];
					}
					sp.Parameters.AddInputParam("TableList", Tables);
				}
				try
				{
					dataAgent.ExecuteNonQuery(sp);
				}
				catch (DataAgent.CouldNotRunStoredProcedureException e)
				{
					throw new Exception("Faild to run S.P Sig_Summary_DeleteNullRowsFromTable", e);
				}
			}
		}
		#endregion
		#region GetFirstAvailableStartTime
		/// <summary>
		/// Returns the AvailableStartTime output as a DateTime from ticks, or null when the output
		/// is null; the next two methods repeat this with their own procedures.
		/// </summary>
		public Nullable<DateTime> GetFirstAvailableBinaryDataStartTime(DateTime StartTime, DateTime EndTime)
		{
			if (StartTime > EndTime)
			{
				throw new ArgumentException("The start time cannot be bigger than the end time");
			}

			using (DataAgent Agent = NewDataAgent())
			{
				StoredProcedure SP = new StoredProcedure("Sig_Binary_GetFirstAvailableBinaryDataStartTime");
				SP.Parameters.AddInputParam("StartTime", StartTime.Ticks);
				SP.Parameters.AddInputParam("EndTime", EndTime.Ticks);
				SP.Parameters.AddOutputParam("AvailableStartTime", DBDataType.Long);

				try
				{
					Agent.ExecuteNonQuery(SP);
				}
				catch (DataAgent.CouldNotRunStoredProcedureException E)
				{
					// Failures are reported as CheckDataConsistencyException with the requested
					// range.
					throw new CheckDataConsistencyException(StartTime.Ticks, EndTime.Ticks, E);
				}

				if (SP.Parameters["AvailableStartTime"].Value != null)
				{
					return new DateTime((Int64)SP.Parameters["AvailableStartTime"].Value);
				}
				else
				{
					return null;
				}

			}
		}

		/// <summary>
		/// Same pattern, for event-based data.
		/// </summary>
		public Nullable<DateTime> GetFirstAvailableEventBasedDataStartTime(DateTime StartTime, DateTime EndTime)
		{
			if (StartTime > EndTime)
			{
				throw new ArgumentException("The start time cannot be bigger than the end time");
			}

			using (DataAgent Agent = NewDataAgent())
			{
				StoredProcedure SP = new StoredProcedure("Sig_Binary_GetFirstAvailableEventBasedDataStartTime");
				SP.Parameters.AddInputParam("StartTime", StartTime.Ticks);
				SP.Parameters.AddInputParam("EndTime", EndTime.Ticks);
				SP.Parameters.AddOutputParam("AvailableStartTime", DBDataType.Long);

				try
				{
					Agent.ExecuteNonQuery(SP);
				}
				catch (DataAgent.CouldNotRunStoredProcedureException E)
				{
					throw new CheckDataConsistencyException(StartTime.Ticks, EndTime.Ticks, E);
				}

				if (SP.Parameters["AvailableStartTime"].Value != null)
				{
					return new DateTime((Int64)SP.Parameters["AvailableStartTime"].Value);
				}
				else
				{
					return null;
				}

			}
		}

		/// <summary>
		/// Same pattern, for event start times.
		/// </summary>
		public Nullable<DateTime> GetFirstAvailableEventStartTime(DateTime StartTime, DateTime EndTime)
		{
			if (StartTime > EndTime)
			{
				throw new ArgumentException("The start time cannot be bigger than the end time");
			}

			using (DataAgent Agent = NewDataAgent())
			{
				StoredProcedure SP = new StoredProcedure("Sig_Binary_GetFirstAvailableEventStartTime");
				SP.Parameters.AddInputParam("StartTime", StartTime.Ticks);
				SP.Parameters.AddInputParam("EndTime", EndTime.Ticks);
				SP.Parameters.AddOutputParam("AvailableStartTime", DBDataType.Long);

				try
				{
					Agent.ExecuteNonQuery(SP);
				}
				catch (DataAgent.CouldNotRunStoredProcedureException E)
				{
					throw new CheckDataConsistencyException(StartTime.Ticks, EndTime.Ticks, E);
				}

				if (SP.Parameters["AvailableStartTime"].Value != null)
				{
					return new DateTime((Int64)SP.Parameters["AvailableStartTime"].Value);
				}
				else
				{
					return null;
				}

			}
		}

		#endregion

		#region GetNominalValues
		/// <summary>
		/// Fills a NominalRecord from the device info and nominal-value rows joined to the binary
		/// with the latest StartTime at or before Request.Time. Only the first row counts; null
		/// columns become float.NaN, or NetworkTopologyUnknown for the topology. Exceptions while
		/// querying or reading are discarded and the record is returned as filled so far, with the
		/// connection closed in finally regardless.
		/// </summary>
		public NominalRecord GetNominalValues(NominalRequest Request, DataAgent DataAgent)
		{
			// Only all-nominals requests are handled.
			if (Request.AllNominals == false)
			{
				throw new NotSupportedException("Must return all nominals");
			}

			NominalRecord Ret = new NominalRecord();

			// Request.Time goes into the SQL text in its string form and must format as something
			// the database compares with StartTime.
			String SQL = "SELECT DISTINCT Sig_Binary_NormalValues.* , Dat_DeviceInfo.NetworkNominal , Dat_DeviceInfo.NetworkTopology FROM Dat_DeviceInfo INNER JOIN Sig_Binary ON Dat_DeviceInfo.di_id = Sig_Binary.di_id INNER JOIN Sig_Binary_NormalValues ON Sig_Binary.nv_id = Sig_Binary_NormalValues.nv_id WHERE StartTime = (Select Max(StartTime) FROM Sig_Binary WHERE Sig_Binary.StartTime <= " + Request.Time + ")";
			
			SelectQuery Query = new SelectQuery(SQL);
			
			DataAgent.OpenConnection();
			try
			{
				try
				{
					using (DbDataReader Reader = DataAgent.ExecuteReader(Query))
					{
						// Column ordinals are looked up once, before reading.
						Int32 TopologyOrdinal = Reader.GetOrdinal("NetworkTopology");
						Int32 NominalOrdinal = Reader.GetOrdinal("NetworkNominal");

						Int32 NomI1Ordinal = Reader.GetOrdinal("nv_i1");
						Int32 NomI2Ordinal = Reader.GetOrdinal("nv_i2");
						Int32 NomI3Ordinal = Reader.GetOrdinal("nv_i3");
						Int32 NomI5Ordinal = Reader.GetOrdinal("nv_i5");
						Int32 NomINOrdinal = Reader.GetOrdinal("nv_in");
						Int32 NomV1Ordinal = Reader.GetOrdinal("nv_v1");
						Int32 NomV2Ordinal = Reader.GetOrdinal("nv_v2");
						Int32 NomV3Ordinal = Reader.GetOrdinal("nv_v3");
						Int32 NomVNOrdinal = Reader.GetOrdinal("nv_vn");
						if (Reader.Read())
						{
							
							// The frequency is unboxed as Int32 and the nominal values as Single,
							// so the stored column types must match exactly for these casts to
							// work.
							if (Reader[NominalOrdinal] != DBNull.Value)
								Ret.NominalFrequency = (Int32)Reader[NominalOrdinal];
							else
								Ret.NominalFrequency = float.NaN;

							if (Reader[TopologyOrdinal] != DBNull.Value)
								Ret.Topology = (NetworkTopology)Reader[TopologyOrdinal];
							else
								Ret.Topology = NetworkTopology.NetworkTopologyUnknown;
							if (Reader[NomI1Ordinal] != DBNull.Value)
								Ret.NominalI1 = (Single)Reader[NomI1Ordinal];
							else
								Ret.NominalI1 = float.NaN;

							if(Reader[NomI2Ordinal] != DBNull.Value)
								Ret.NominalI2 = (Single)Reader[NomI2Ordinal];
							else
								Ret.NominalI2 = float.NaN;
							if(Reader[NomI3Ordinal] != DBNull.Value)
								Ret.NominalI3 = (Single)Reader[NomI3Ordinal];
							else
								Ret.NominalI3 = float.NaN;
							if(Reader[NomI5Ordinal] != DBNull.Value)
								Ret.NominalI5 = (Single)Reader[NomI5Ordinal];
							else
								Ret.NominalI5 = float.NaN;
							if(Reader[NomINOrdinal] != DBNull.Value)
								Ret.NominalIN = (Single)Reader[NomINOrdinal];
							else
								Ret.NominalIN = float.NaN;
							if(Reader[NomV1Ordinal] != DBNull.Value)
								Ret.NominalV1 = (Single)Reader[NomV1Ordinal];
							else
								Ret.NominalV1 = float.NaN;
							if(Reader[NomV2Ordinal] != DBNull.Value)
								Ret.NominalV2 = (Single)Reader[NomV2Ordinal];
							else
								Ret.NominalV2 = float.NaN;
							if(Reader[NomV3Ordinal] != DBNull.Value)
								Ret.NominalV3 = (Single)Reader[NomV3Ordinal];
							else
								Ret.NominalV3 = float.NaN;
							if(Reader[NomVNOrdinal] != DBNull.Value)
								Ret.NominalVN = (Single)Reader[NomVNOrdinal];
							else
								Ret.NominalVN = float.NaN;

						}

					}
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				DataAgent.CloseConnection();
			}

			return Ret;
		}
		#endregion

		#region GetNetworkTopology
		/// <summary>
		/// Returns the topology of the device joined to the binary with the latest StartTime at or
		/// before Request.Time, from the first row only; with no row or any exception it stays
		/// NetworkTopologyUnknown.
		/// </summary>
		public NetworkTopology GetNetworkTopology(TopologyRequest Request, DataAgent DataAgent)
		{
			NetworkTopology Ret = NetworkTopology.NetworkTopologyUnknown;

	        String SQL = "SELECT DISTINCT Dat_DeviceInfo.NetworkTopology FROM Dat_DeviceInfo INNER JOIN Sig_Binary ON Sig_Binary.di_id = Dat_DeviceInfo.di_id WHERE StartTime = (Select Max(StartTime) FROM Sig_Binary WHERE Sig_Binary.StartTime <= " + Request.Time + ")" ;

			SelectQuery Query = new SelectQuery(SQL);
			
			DataAgent.OpenConnection();
			try
			{
				try
				{
					using (DbDataReader Reader = DataAgent.ExecuteReader(Query))
					{
						Int32 TopologyOrdinal = Reader.GetOrdinal("NetworkTopology");

						if (Reader.Read())
						{
							// Unboxed as Int32 then cast to the enum; a DBNull throws here and the
							// discarded exception leaves the default.
							Int32 i = (Int32)Reader[TopologyOrdinal];
							Ret = (NetworkTopology)i;
						}
						
					}
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				DataAgent.CloseConnection();
			}

			return Ret;
		}
		#endregion

		#region GetLastDataInfo
		/// <summary>
		/// Reads the single row of Sig_Binary_GetLastInfo into a BinaryInfoRecord with device and
		/// site identity, channel counts, nominal values and multipliers. No row, or a nominal
		/// frequency other than 50 or 60, throws a plain Exception; only procedure failures are
		/// wrapped, anything else propagates unchanged, and the connection is always closed.
		/// </summary>
		public BinaryInfoRecord GetLastDataInfoInfo( DataAgent DataAgent)
		{
			BinaryInfoRecord Ret = new BinaryInfoRecord();

            StoredProcedure SP = new StoredProcedure("Sig_Binary_GetLastInfo");

			DataAgent.OpenConnection();
			try
			{
				try
				{
					using (DbDataReader Reader = DataAgent.ExecuteReader(SP))
					{
                        if (Reader.Read() == false)
                        {
                            throw new Exception("Failed to get data from d.b");
                        }

                        // Ordinals are looked up after Read succeeds; GetOrdinal throws for a
                        // column name the result does not contain.
                        Int32 TechnologyOrdinal = Reader.GetOrdinal("Technology");
                        Int32 TopologyOrdinal = Reader.GetOrdinal("NetworkTopology");
                        Int32 NominalOrdinal = Reader.GetOrdinal("NetworkNominal");
                        Int32 SiteNameOrdinal = Reader.GetOrdinal("SiteName");
                        Int32 ConnectionPointOrdinal = Reader.GetOrdinal("ConnectionPoint");
                        Int32 ProductNameOrdinal = Reader.GetOrdinal("AnalyzerProductName");
                        Int32 VersionOrdinal = Reader.GetOrdinal("AnalyzerHardwareVersion");
                        Int32 AnalyzerSoftwareVersionOrdinal = Reader.GetOrdinal("AnalyzerSoftwareVersion");
                        Int32 AnalyzerDeviceSerialNumberOrdinal = Reader.GetOrdinal("AnalyzerDeviceSerialNumber");
                        Int32 UserNameOrdinal = Reader.GetOrdinal("UserName");
                        Int32 CompanyNameOrdinal = Reader.GetOrdinal("CompanyName");
                        Int32 DigitalInputChannelsOrdinal = Reader.GetOrdinal("DigitalInputChannels");
                        Int32 DigitalOutputChannelsOrdinal = Reader.GetOrdinal("DigitalOutputChannels");
                        Int32 AnalogInputChannelsOrdinal = Reader.GetOrdinal("AnalogInputChannels");
                        Int32 AnalogOutputChannelsOrdinal = Reader.GetOrdinal("AnalogOutputChannels");
                        Int32 RelayChannelsOrdinal = Reader.GetOrdinal("RelayChannels");

                        Int32 NomI1Ordinal = Reader.GetOrdinal("nv_i1");
                        Int32 NomI2Ordinal = Reader.GetOrdinal("nv_i2");
                        Int32 NomI3Ordinal = Reader.GetOrdinal("nv_i3");
                        Int32 NomI5Ordinal = Reader.GetOrdinal("nv_i5");
                        Int32 NomINOrdinal = Reader.GetOrdinal("nv_in");
                        Int32 NomV1Ordinal = Reader.GetOrdinal("nv_v1");
                        Int32 NomV2Ordinal = Reader.GetOrdinal("nv_v2");
                        Int32 NomV3Ordinal = Reader.GetOrdinal("nv_v3");
                        Int32 NomVNOrdinal = Reader.GetOrdinal("nv_vn");

                        Int32 MulI1Ordinal = Reader.GetOrdinal("mv_i1");
                        Int32 MulI2Ordinal = Reader.GetOrdinal("mv_i2");
                        Int32 MulI3Ordinal = Reader.GetOrdinal("mv_i3");
                        Int32 MulI5Ordinal = Reader.GetOrdinal("mv_i5");
                        Int32 MulINOrdinal = Reader.GetOrdinal("mv_in");
                        Int32 MulV1Ordinal = Reader.GetOrdinal("mv_v1");
                        Int32 MulV2Ordinal = Reader.GetOrdinal("mv_v2");
                        Int32 MulV3Ordinal = Reader.GetOrdinal("mv_v3");
                        Int32 MulVNOrdinal = Reader.GetOrdinal("mv_vn");

                        
                        Ret.Technology = (Technology)DataAgent.GetDataReaderValue<Int32>(Reader, TechnologyOrdinal);
                        Ret.Topology = (NetworkTopology)DataAgent.GetDataReaderValue<Int32>(Reader, TopologyOrdinal);

                        // Only 50 maps to Freq50Hz and 60 to Freq60Hz; any other value, such as 0,
                        // throws with the value in the message.
                        Int32 nom = DataAgent.GetDataReaderValue<Int32>(Reader, NominalOrdinal);
                        if (nom == 50)
                            Ret.FrequencyNominal = BaseFrequency.Freq50Hz;
                        else if (nom == 60)
                            Ret.FrequencyNominal = BaseFrequency.Freq60Hz;
                        else
                            throw new Exception("Network Nominal Must Be 60 or 50 and not " + nom);

                        Ret.SiteName =DataAgent.GetDataReaderValue<String>(Reader, SiteNameOrdinal);
                        Ret.ConnectionPoint = DataAgent.GetDataReaderValue<String>(Reader, ConnectionPointOrdinal);
                        Ret.ConnectionPoint = DataAgent.GetDataReaderValue<String>(Reader, ConnectionPointOrdinal);
                        Ret.AnalyzerProductName = DataAgent.GetDataReaderValue<String>(Reader, ProductNameOrdinal);
                        Ret.AnalyzerHardwareVersion = DataAgent.GetDataReaderValue<String>(Reader, VersionOrdinal);
                        Ret.AnalyzerSoftwareVersion = DataAgent.GetDataReaderValue<String>(Reader, AnalyzerSoftwareVersionOrdinal);
                        Ret.AnalyzerDeviceSerialNumber = DataAgent.GetDataReaderValue<String>(Reader, AnalyzerDeviceSerialNumberOrdinal);
                        Ret.UserName = DataAgent.GetDataReaderValue<String>(Reader, UserNameOrdinal);
                        Ret.CompanyName = DataAgent.GetDataReaderValue<String>(Reader, CompanyNameOrdinal);
                        // Channel counts come back as uint, and nominal values and multipliers
                        // below as float, through GetDataReaderValue.
                        Ret.DigitalInputChannels = DataAgent.GetDataReaderValue<uint>(Reader, DigitalInputChannelsOrdinal);
                        Ret.DigitalOutputChannels = DataAgent.GetDataReaderValue<uint>(Reader, DigitalOutputChannelsOrdinal);
                        Ret.AnalogInputChannels = DataAgent.GetDataReaderValue<uint>(Reader, AnalogInputChannelsOrdinal);
                        Ret.AnalogOutputChannels = DataAgent.GetDataReaderValue<uint>(Reader, AnalogOutputChannelsOrdinal);
                        Ret.RelayChannels = DataAgent.GetDataReaderValue<uint>(Reader, RelayChannelsOrdinal);


                        Ret.NominalI1 = DataAgent.GetDataReaderValue<float>(Reader, NomI1Ordinal);

                        Ret.NominalI2 = DataAgent.GetDataReaderValue<float>(Reader, NomI2Ordinal);
                        Ret.NominalI3 =  DataAgent.GetDataReaderValue<float>(Reader, NomI3Ordinal);

                        Ret.NominalIN = DataAgent.GetDataReaderValue<float>(Reader, NomINOrdinal);
                        Ret.NominalI5 = DataAgent.GetDataReaderValue<float>(Reader, NomI5Ordinal);
                        Ret.NominalV1 = DataAgent.GetDataReaderValue<float>(Reader, NomV1Ordinal);
                        Ret.NominalV2 = DataAgent.GetDataReaderValue<float>(Reader, NomV2Ordinal);
                        Ret.NominalV3 = DataAgent.GetDataReaderValue<float>(Reader, NomV3Ordinal);
                        Ret.NominalVN = DataAgent.GetDataReaderValue<float>(Reader, NomVNOrdinal);

                        Ret.MultiplierI1 = DataAgent.GetDataReaderValue<float>(Reader, MulI1Ordinal);
                        Ret.MultiplierI2 = DataAgent.GetDataReaderValue<float>(Reader, MulI2Ordinal);
                        Ret.MultiplierI3 = DataAgent.GetDataReaderValue<float>(Reader, MulI3Ordinal);
                        Ret.MultiplierIN = DataAgent.GetDataReaderValue<float>(Reader, MulINOrdinal);
                        Ret.MultiplierI5 = DataAgent.GetDataReaderValue<float>(Reader, MulI5Ordinal);
                        Ret.MultiplierV1 = DataAgent.GetDataReaderValue<float>(Reader, MulV1Ordinal);
                        Ret.MultiplierV2 = DataAgent.GetDataReaderValue<float>(Reader, MulV2Ordinal);
                        Ret.MultiplierV3 = DataAgent.GetDataReaderValue<float>(Reader, MulV3Ordinal);
                        Ret.MultiplierVN = DataAgent.GetDataReaderValue<float>(Reader, MulVNOrdinal);   
					}
				}
				catch (FENROBEX.DBFramework.DataAgent.CouldNotRunStoredProcedureException E)
				{
					throw new Exception("Failed to get data from d.b", E);
				}
			}
			finally
			{
				DataAgent.CloseConnection();
			}

			return Ret;
		}
		#endregion

		#region GetStatisticsSteps
		/// <summary>
		/// Reads the frequency, RMS, THD, active, reactive and apparent power and power factor step
		/// strings from configuration in that order and passes them positionally to
		/// StatisticsSteps; any failure returns a default StatisticsSteps and hides the error from
		/// the caller.
		/// </summary>
		public StatisticsSteps GetStatisticsSteps()
		{
			String Step1;
			String Step2;
			String Step3;
			String Step4;
			String Step5;
			String Step6;
			String Step7;

			try
			{
                Step1 = Configuration.GetConfiguration<String>(ConfigParams.STATISTICS_FREQUENCY_STEP);
                Step2 = Configuration.GetConfiguration<String>(ConfigParams.STATISTICS_RMS_STEP);
                Step3 = Configuration.GetConfiguration<String>(ConfigParams.STATISTICS_THD_STEP);
                Step4 = Configuration.GetConfiguration<String>(ConfigParams.STATISTICS_ACTIVEPOWER_STEP);
                Step5 = Configuration.GetConfiguration<String>(ConfigParams.STATISTICS_REACTIVEPOWER_STEP);
                Step6 = Configuration.GetConfiguration<String>(ConfigParams.STATISTICS_APPARENTPOWER_STEP);
                Step7 = Configuration.GetConfiguration<String>(ConfigParams.STATISTICS_POWERFACTOR_STEP);
				
                StatisticsSteps Steps = new StatisticsSteps(Step1, Step2, Step3, Step4, Step5, Step6, Step7);
				return Steps;
			}
			catch
			{
				StatisticsSteps Steps = new StatisticsSteps();
				return Steps;
			}
		}
		#endregion

		#region Supported Parameters

		/// <summary>
		/// Returns enabled rows of Sig_SupportedParameters as name and group pairs, the group going
		/// into ParameterTable. It uses TIMEOUT_FOR_INSERT and discards any exception while
		/// reading, so the caller receives the rows read until then, possibly none.
		/// </summary>
		public List<SupportedParameter> GetSupportedParameters()
		{
			List<SupportedParameter> SupportedParameterList = new List<SupportedParameter>();
			using (DataAgent dataAgent = NewDataAgent(TIMEOUT_FOR_INSERT))
			{

				string query = "SELECT [ParameterName] , [Group] FROM Sig_SupportedParameters WHERE Enabled = 'True'";
				
				SelectQuery Query = new SelectQuery(query);

				dataAgent.OpenConnection();
				try
				{
					using (DbDataReader Reader = dataAgent.ExecuteReader(Query))
					{
						#region while ()
						while (Reader.Read())
						{
							SupportedParameter SupportedParameter = new SupportedParameter();
							
							SupportedParameter.ParameterName = DataAgent.GetDataReaderValue<String>(Reader, "ParameterName");
							SupportedParameter.ParameterTable = DataAgent.GetDataReaderValue<String>(Reader, "Group");
							
							SupportedParameterList.Add(SupportedParameter);
					}
						#endregion
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					dataAgent.CloseConnection();
				}
			}
			return SupportedParameterList;
		}

		/// <summary>
		/// Sets one parameter group's status through a stored procedure; a failure becomes a plain
		/// Exception wrapping the original.
		/// </summary>
		public void UpdateSupportedParamsStatus(String ParamsGroupName, Int32 Status)
		{
			using (DataAgent dataAgent = NewDataAgent())
			{
				StoredProcedure sp = new StoredProcedure("Sig_Summary_Update_SupportedParams_Status");
				sp.Parameters.AddInputParam("ParamGroup", ParamsGroupName);
				sp.Parameters.AddInputParam("Status", Status);
				try
				{
					dataAgent.ExecuteNonQuery(sp);
				}
				catch (DataAgent.CouldNotRunStoredProcedureException e)
				{
					throw new Exception("Faild to run S.P Sig_Summary_Update_SupportedParams_Status", e);
				}
			}
		}


		#endregion

		#region Code Translator
		/// <summary>
		/// Builds and initializes the parameter-code translator on its own agent from
		/// InternalNewDataAgent with the default timeout; DeleteSummaryDataByParameters needs this
		/// first, and a second call replaces the translator.
		/// </summary>
		public virtual void InitCodeTranslator()
		{
			// If the current server node does not support a table,
			// the parameter for this table should not be inserted
			// recalc records until the corrent database is updated.

			DataAgent Agent = InternalNewDataAgent(this.ConnectionString, true, DEFAULT_TIMEOUT);
			_CodeTranslator = new CodeTranslator();
			_CodeTranslator.Init(Agent);
		}
		#endregion
	}
}
