/*
 * Presents one compliance parameter, either event-based or statistic-based, for charts and grids.
 * It keeps two caches keyed by time range: the parameter summary, and a set of datasources keyed
 * by chart summary ID. The constructor seeds both caches for the initial range. When the current
 * range changes, TryGetDataSource builds any missing datasources on first access, and
 * SetComplianceSummary can store a summary for another range. Event charts get their points while
 * the datasources are built, from the summary's event rules. Statistic charts are filled
 * afterwards: GetParametersToRequest names the parameters to fetch for a chart, and
 * SetMeasurementParameters turns a returned record into grid statistics or stepped min/max series.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.Client.PQModule.Enums;
using FENROBEX.Client.PQModule.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;

using System.Linq;

#pragma warning disable 1591 
namespace FENROBEX.Client.PQModule.ViewModels
{
	public class ComplianceParameterSummaryViewModel : BaseComplianceViewModel
	{
		/// <summary>
		/// Prefix joined with the parameter code to form the translation key, so code "X" is looked
		/// up as "PQ_ComplianceParameter_X".
		/// </summary>
		string COMPLIANCE_PARAMETER_CODE_PATTERN = "PQ_ComplianceParameter_";
		#region Private Members

		private ServerCompositeKey _serverKey;
		private Guid _componentKey;
		bool _isSelected;
		PQZDateTimeRange _timeRange;
		/// <summary>
		/// Keyed by PQZDateTimeRange, so lookups here and in HasComplianceData depend on that
		/// type's equality as a dictionary key.
		/// </summary>
		Dictionary<PQZDateTimeRange, ComplianceBaseParamSummary> _summariesByTimeRange;
		/// <summary>
		/// For each range, maps a chart summary ID to its datasource. Having an entry for a range
		/// means its datasources were already built; TryGetDataSource and SetComplianceSummary both
		/// test this before building.
		/// </summary>
		Dictionary<PQZDateTimeRange, Dictionary<string, ComplianceParameterDatasource>> _chartParametersByTimeRange;
		string _pCode;
		/// <summary>
		/// The range passed to the constructor, which SetDefaultDateTimeRange restores as the
		/// current range.
		/// </summary>
		private PQZDateTimeRange _defaultTimeRange;
		SlidingWindowViewModule _selectedWindow;
		#endregion

		#region Ctor
		
		/// <summary>
		/// The constructor's summary. TryGetDataSource builds datasources for any later range from
		/// this object, not from the summary stored for that range.
		/// </summary>
		private ComplianceBaseParamSummary _parameterSummary;
        private ComplianceSummary _summary;

		public ComplianceParameterSummaryViewModel(ComplianceBaseParamSummary parameterSummary, IEnumerable<SlidingWindowViewModule> slidingWindows,
			ServerCompositeKey serverKey, Guid componentKey, PQZDateTime start, PQZDateTime end, ComplianceSummary summary)
			: base(parameterSummary.ParamCode)
		{
            _summary = summary;
			string translatbleName = COMPLIANCE_PARAMETER_CODE_PATTERN + parameterSummary.ParamCode;
			// If no translation exists for the key, the summary's own display name is used.
			DisplayName = TranslationManager.Instance.TranslateOrSetDefault(translatbleName, parameterSummary.ParamDisplayName);

			_timeRange = new PQZDateTimeRange(start, end);
			_defaultTimeRange = _timeRange;
			_summariesByTimeRange = new Dictionary<PQZDateTimeRange, ComplianceBaseParamSummary>();
			_chartParametersByTimeRange = new Dictionary<PQZDateTimeRange, Dictionary<string, ComplianceParameterDatasource>>();
			// The initial range becomes the first cache entry, so ComplianceParameter returns this
			// summary until the current range changes.
			_summariesByTimeRange[_timeRange] = parameterSummary;
			_pCode = parameterSummary.ParamCode;
			ChangeCurrentTimeRangeToDefault = true;
			ComplianceStatus = parameterSummary.ComplianceResultType;
			SlidingWindows = new List<SlidingWindowViewModule>(slidingWindows);
			_chartParametersByTimeRange[_timeRange] = new Dictionary<string, ComplianceParameterDatasource>();
			_parameterSummary = parameterSummary;
			_serverKey = serverKey;
			_componentKey = componentKey;
			// This call must come after the fields above are set. SetDatasources reads _serverKey
			// and _componentKey. For event parameters, SetEvents finds datasources through
			// TryGetDataSource under CurrentTimeRange, which equals _timeRange here. First() is
			// the single entry added on the line that sets it up.
			SetDatasources(parameterSummary, start, end, _chartParametersByTimeRange.First().Value);
			
		}

		/// <summary>
		/// Fills parametersByChart with one datasource per chart of a type this parameter supports,
		/// and sets SupportChartPresentation. Event datasources are also loaded with points at
		/// once; statistic ones stay empty until SetMeasurementParameters runs.
		/// </summary>
		private void SetDatasources(ComplianceBaseParamSummary parameterSummary, PQZDateTime start, PQZDateTime end, Dictionary<string, ComplianceParameterDatasource> parametersByChart)
		{
			if (parameterSummary is ComplianceEventParamSummary)
			{
				SetEventComplianceDatasources(start, end, parameterSummary, parametersByChart, _summary, _serverKey.RootURL, _componentKey);
				ComplianceEventParamSummary element = parameterSummary as ComplianceEventParamSummary;
				// Reset to false, then set true as soon as one entry in the chart list is an event
				// chart type.
				SupportChartPresentation = false;
				if (element.ChartSummaryList != null)
				{
					foreach (UIElementSummaryInfo summInfo in element.ChartSummaryList)
					{
						if (ParameterQueryUtils.IsEventChartType(summInfo))
						{
							SupportChartPresentation = true;
							break;
						}
					}

					// This second pass runs after SetEventComplianceDatasources has created every
					// event datasource, so each SetEvents call can find its own chart's
					// datasource.
					foreach (UIElementSummaryInfo summInfo in element.ChartSummaryList)
					{
						if (ParameterQueryUtils.IsEventChartType(summInfo))
						{
							SetEvents(element, summInfo);
						}
					}
				}

			}
			else if (parameterSummary is ComplianceStatisticParamSummary)
			{
				SetStatisticsComplianceDatasources(start, end, parameterSummary, parametersByChart, _serverKey.RootURL, _componentKey);
				ComplianceStatisticParamSummary element = parameterSummary as ComplianceStatisticParamSummary;
				// Any entry in InfoForChartList is enough to enable chart presentation for a
				// statistic parameter.
				if (element.InfoForChartList != null && element.InfoForChartList.Count > 0)
					SupportChartPresentation = true;
			}
		}
		#endregion

		#region Public Properties
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				RaisePropertyChanged("IsSelected");
			}
		}

		public SlidingWindowViewModule SelectedWindow
		{
			get
			{
				return _selectedWindow;
			}
			set
			{
				_selectedWindow = value;
				RaisePropertyChanged("SelectedWindow");
			}
		}

		public ComplianceBaseParamSummary ComplianceParameter
		{
			get
			{
				ComplianceBaseParamSummary retVal = null;
				// Yields null when no summary is stored for the current range, for example after
				// SetNewTimeRange moves to a range that was never passed to SetComplianceSummary.
				_summariesByTimeRange.TryGetValue(CurrentTimeRange, out retVal);
				return retVal;
			}
		}

		/// <summary>
		/// Returns false when the current range has no datasource for chartCode. If the range has
		/// no datasource set yet, one is built from the constructor's summary before the lookup.
		/// </summary>
		public bool TryGetDataSource(string chartCode, out ComplianceParameterDatasource dataSource)
		{
			dataSource = null;
			Dictionary<string, ComplianceParameterDatasource> item;
			if (_chartParametersByTimeRange.TryGetValue(CurrentTimeRange, out item))
			{
				if (item.TryGetValue(chartCode, out dataSource))
					return true;
				else
					return false;
			}
			else
			{
				item = new Dictionary<string, ComplianceParameterDatasource>();
				// The empty dictionary is stored before SetDatasources runs. Event loading calls
				// SetEvents, which calls back into this method; the nested call then finds this
				// entry instead of building it again.
				_chartParametersByTimeRange[CurrentTimeRange] = item;
				SetDatasources(_parameterSummary, CurrentTimeRange.Start, CurrentTimeRange.End, item);

				if (item.TryGetValue(chartCode, out dataSource))
					return true;
				else
					return false;
			}
		}

		public ServerCompositeKey ServerKey
		{
			get { return _serverKey; }
		}

		public Guid CompositeID
		{
			get { return _componentKey; }
		}

		public bool SupportChartPresentation { get; set; }


		/// <summary>
		/// The setter raises no PropertyChanged; SetNewTimeRange is the variant that notifies.
		/// </summary>
		public PQZDateTimeRange CurrentTimeRange
		{
			get { return _timeRange; }
			set { _timeRange = value; }
		}


		public bool HasComplianceData(PQZDateTime start, PQZDateTime end)
		{
			// True only for a range whose start and end match a stored range exactly.
			return _summariesByTimeRange.ContainsKey(new PQZDateTimeRange(start, end));
		}

		public void SetNewTimeRange(PQZDateTime start, PQZDateTime end)
		{
			CurrentTimeRange = new PQZDateTimeRange(start, end);
			RaisePropertyChanged("CurrentTimeRange");
		}
		public IEnumerable<SlidingWindowViewModule> SlidingWindows { get; set; }

		#region IDataRecieverPresentation

		/// <summary>
		/// Routes the record by chart type. A StatisticsGrid chart gets parsed statistics. A
		/// harmonic parameter gets one stepped line per phase across harmonic numbers. Any other
		/// chart gets a stepped min/max area per requested parameter. Nothing is added when the
		/// chart has no datasource for the current range.
		/// </summary>
		public void SetMeasurementParameters(FENROBEXRecordBase record, ChartSummaryInfo chartCode)
		{
			ComplianceStatisticParamSummary paramSummary = ComplianceParameter as ComplianceStatisticParamSummary;
			ComplianceParameterDatasource dataSource;
			if (!TryGetDataSource(chartCode.ChartSummaryID, out dataSource))
				return;
			if (chartCode.ChartType == ChartTypeEnum.StatisticsGrid)
			{
				var statisticsParameters = InvestigationUtils.ParseStatisticsRecordResponse(record);

				if (statisticsParameters.ResponseStatus == PQZStatus.OK)
				{
					// Each parsed parameter becomes a datasource carrying its ranges, statistics
					// and values; nothing is added unless the parse status is OK.
					foreach (var parameter in statisticsParameters.Response)
					{
						MeasurementParameterDataSource measDataSource = new MeasurementParameterDataSource(_serverKey.RootURL, _componentKey, parameter.Parameter, QuantityType.Avg, null);
						var regularStatisticParameter = parameter as RegularStatisticParameterValue;
						StatisticsData data = new StatisticsData
						{
							LowRange = regularStatisticParameter.LowRange,
							HighRange = regularStatisticParameter.HighRange,
							RangeStatistics = regularStatisticParameter.RangeStatistics,
							GlobalStatistics = regularStatisticParameter.GlobalStatistics,
							Values = regularStatisticParameter.Values
						};
						measDataSource.Data = data;
						dataSource.AddParameter(measDataSource);
					}
				}
			}
			else
			{
				var baseDataRecord = record as BaseDataRecord;

				if (paramSummary.IsCompliancePrmOfHarmonicType())
				{
					List<MeasurementParameterBase> baseline = new List<MeasurementParameterBase>();
					StatisticChartSummaryInfo elementStatInfo = chartCode as StatisticChartSummaryInfo;

					// With BoundariesForMinMax, the record is first reduced to one minimum or
					// maximum value per parameter.
					bool removeFlagged = elementStatInfo.HarmonicChartMinMaxType == HarmonicChartMinMaxEnum.BoundariesForMinMax;

					// The chart's own A-list of parameters is preferred. If it is empty, the keys
					// of every statistic rule are used instead.
					if (elementStatInfo != null && elementStatInfo.MsrPrmsListA != null && elementStatInfo.MsrPrmsListA.Count > 0)
						baseline.AddRange(elementStatInfo.MsrPrmsListA);
					else
					{
						foreach (var statRuleSummary in paramSummary.StatisticRulesSummaryList)
						{
							baseline.AddRange(statRuleSummary.ParamToStatisticRes.Keys);
						}
					}

					var measData = baseDataRecord.MeasurementContainer;

					if (removeFlagged)
					{
						measData = RemoveFlaggedDataForParametersAndExtractMinMax(measData);
					}

					// Each baseline entry is cast to NetworkFeederMeasurementParameter and grouped
					// by phase. For example, harmonics 2 to 5 on phases A and B give two groups of
					// four, so two series.
					foreach (var items in baseline.GroupBy(n => ((NetworkFeederMeasurementParameter)n).Phase))
					{
						List<MeasurementParameterBase> original = new List<MeasurementParameterBase>(items);

						if (original.Count > 0)
						{
							// Sorting by harmonic number puts the series points in harmonic order;
							// every entry needs a HarmonicNum value.
							original.Sort((s1, s2) => s1.HarmonicNum.Value.CompareTo(s2.HarmonicNum.Value));
							MeasurementParameterDataSource item = CreateHarmonicsDataSource(measData, original, _timeRange.Start, _timeRange.End, chartCode.ChartSummaryID);
							dataSource.AddParameter(item);
						}
					}
				}
				else
				{
					int m;
					var baseline = GetParametersToRequest(chartCode, out m);

					// Each requested parameter is cloned and switched to QMAX. The hash set drops
					// clones it treats as equal, so each parameter yields at most one area series.
					HashSet<MeasurementParameterBase> orginals = new HashSet<MeasurementParameterBase>();
					foreach (var item in baseline)
					{
						MeasurementParameterBase param = item.Clone() as MeasurementParameterBase;
						param.Quantity = QuantityEnum.QMAX;
						orginals.Add(param);
					}

					foreach (var item in orginals)
					{
						MeasurementParameterDataSource meas = CreateDataSource(baseDataRecord.MeasurementContainer, item);
						dataSource.AddParameter(meas);
					}
				}
			}
		}

		/// <summary>
		/// Builds a new container holding one value per parameter. Entries are skipped when their
		/// status is not OK, when they have no parameter or values, or when all their values are
		/// Invalid. From the remaining values, a QMIN parameter keeps only the smallest and a QMAX
		/// parameter keeps only the largest. Any other quantity is added with an empty value list.
		/// </summary>
		private MeasurementParameterAndValuesContainer RemoveFlaggedDataForParametersAndExtractMinMax(MeasurementParameterAndValuesContainer parameters)
		{
			MeasurementParameterAndValuesContainer result = new MeasurementParameterAndValuesContainer();

			foreach (var measParamAndValues in parameters.GetAllMeasurementsParameterAndValues())
			{
				if ((measParamAndValues.Status != PQZStatus.OK)
					|| (measParamAndValues.MeasurementParameter == null) ||
					(measParamAndValues.MeasurementValues == null) || (measParamAndValues.MeasurementValues.Count == 0))
					continue;

				var temp = new MeasurementParameterAndValues(measParamAndValues.MeasurementParameter, new List<BaseValue>(), PQZStatus.OK);

				var processed = measParamAndValues.GetBaseDataValue<float>().Where(x => x.Status != DataValueStatus.Invalid).ToList();

				if (processed == null || processed.Count == 0)
					continue;

				// Reducing to one value matches CreateHarmonicsDataSource, which reads only index
				// 0 of each list.
				if (measParamAndValues.MeasurementParameter.Quantity == QuantityEnum.QMIN)
				{
					var minData = processed.Min();
					temp.MeasurementValues.Add(minData);
				}

				else if (measParamAndValues.MeasurementParameter.Quantity == QuantityEnum.QMAX)
				{
					var maxData = processed.Max();
					temp.MeasurementValues.Add(maxData);
				}

				result.Add(temp);
			}

			return result;
		}

		public void SetDefaultDateTimeRange()
		{
			CurrentTimeRange = _defaultTimeRange;
		}
		#endregion
		#endregion

		#region Private Methods
		/// <summary>
		/// Fills the datasource of one event chart. Event rules are grouped by their (min, max)
		/// deviation limits, and each group becomes one PQEventDatasource with a point per rule.
		/// Grid chart types get no sources here; they are only marked Loaded.
		/// </summary>
		private void SetEvents(ComplianceEventParamSummary eventSummary, UIElementSummaryInfo elementSummaryInfo)
		{
			if (elementSummaryInfo is ChartSummaryInfo)
			{
				ChartSummaryInfo chartSummary = elementSummaryInfo as ChartSummaryInfo;
				ComplianceParameterDatasource parameters;
				if (!TryGetDataSource(chartSummary.ChartSummaryID, out parameters))
					return;

				parameters.State = ComplianceDataSourceState.Loaded;

				// A plain substring test on the parameter code chooses the supply-variations mode
				// passed to each event source.
				bool isSupplyVariationsParam = eventSummary.ParamCode.Contains("Supply_Voltage_Dip");

				if (eventSummary.ChartSummaryList != null && eventSummary.ChartSummaryList.Count > 0)
				{
					if (chartSummary.ChartType != ChartTypeEnum.EventsGrid && chartSummary.ChartType != ChartTypeEnum.SupplyVoltageVariationsGrid
						&& chartSummary.ChartType != ChartTypeEnum.TemporaryOvervoltagesGrid && chartSummary.ChartType != ChartTypeEnum.TransientOvervoltagesGrid
						&& chartSummary.ChartType != ChartTypeEnum.RapidVoltageChangesGrid && chartSummary.ChartType != ChartTypeEnum.RapidVoltageChangesMagnitudeGrid
						&& chartSummary.ChartType != ChartTypeEnum.VoltageDropPercentagesGrid)
					{
						IEnumerable<EventSummary> Alleve = eventSummary.EventRulesSummaryList.Select(es => es as EventSummary);

						List<EventSummary> AlleveEl  = Alleve.ToList();
						AlleveEl.Sort(new EventTableViewModel.EventCompare());
						// Example: rules with limits (-10,10), (-10,10) and (-50,-10) give two
						// groups, one with two points and one with one point.
						IEnumerable<IGrouping<Tuple<float, float>, EventSummary>> grouped = AlleveEl.GroupBy(
							e => new Tuple<float, float>(e.MinDeviationLimit, e.MaxDeviationLimit));
						
						List<PQEventDatasource> sources = new List<PQEventDatasource>();
						foreach (var singleSource in grouped)
						{
							// The last argument is true only when all rules share one pair of
							// deviation limits.
							PQEventDatasource eventSource = new PQEventDatasource(_serverKey.RootURL, _componentKey, isSupplyVariationsParam, false, grouped.Count() == 1);
							List<ComplianceSummaryEventPoint> points = new List<ComplianceSummaryEventPoint>();
							eventSource.MinDeviationLimit = singleSource.Key.Item1;
							eventSource.MaxDeviationLimit = singleSource.Key.Item2;
							foreach (var deviation in singleSource)
							{
								ComplianceSummaryEventPoint p = new ComplianceSummaryEventPoint();
								p.Count = deviation.EventCount;
								points.Add(p);
								p.MaxDurationMilliSec = deviation.MaxDurationMilliSec;
								p.MinDurationMilliSec = deviation.MinDurationMilliSec;
							}
							// Within a source, points are ordered by MaxDurationMilliSec, largest
							// first, with NaN first.
							points.Sort(new EventCompareByDurationRange());
							eventSource.Points = points;
							sources.Add(eventSource);
						}
						// Sources are ordered by MaxDeviationLimit, largest first. In the example
						// above, the (-10,10) group comes first and the (-50,-10) group is flagged
						// IsLast.
						sources.Sort(new EventCompareByDeviationRange());
						if(sources.Count > 0)
						{
							PQEventDatasource last = sources.Last();
							foreach (var ev in sources)
							{
								bool isLast = ev == last;

								ev.IsLast = isLast;
								parameters.AddParameter(ev);
							}
						}
					}
					parameters.State = ComplianceDataSourceState.Loaded;
				}
			}
		}


		/// <summary>
		/// Collects clones of all parameter keys from every statistic rule. Keys are tested against
		/// the set before cloning, so duplicates count only as far as the parameter type's equality
		/// detects them.
		/// </summary>
		private HashSet<MeasurementParameterBase> ExctractParameters(ComplianceStatisticParamSummary statistic)
		{
			HashSet<MeasurementParameterBase> result = new HashSet<MeasurementParameterBase>();

			foreach (var statRuleSummary in statistic.StatisticRulesSummaryList)
			{
				foreach (var keyParameter in
					statRuleSummary.ParamToStatisticRes.Keys)
				{
					if (!result.Contains(keyParameter))
					{
						MeasurementParameterBase param = keyParameter.Clone() as MeasurementParameterBase;
						result.Add(param);
					}
				}
			}

			return result;
		}


		/// <summary>
		/// Builds one stepped-line series for a phase from harmonics sorted by number. It reads the
		/// QMAX and QMIN values of each harmonic at index 0. Returns null if the chart has no
		/// datasource for the current range.
		/// </summary>
		private MeasurementParameterDataSource CreateHarmonicsDataSource(MeasurementParameterAndValuesContainer measurementParametersData, List<MeasurementParameterBase> harmonics, PQZDateTime start, PQZDateTime end, string chartCode)
		{
			// The series is labelled with a clone of the first harmonic, marked as non-harmonic.
			var param = harmonics.First().Clone() as MeasurementParameterBase;

			param.IsHarmonicParameter = false;

			ComplianceParameterDatasource dataSource;
			if (!TryGetDataSource(chartCode, out dataSource))
				return null;
			MeasurementParameterDataSource measDataSource = new MeasurementParameterDataSource(_serverKey.RootURL, _componentKey, param, QuantityType.Avg, null);

			// minMid collects QMAX values and maxMid collects QMIN values. Each list starts with
			// two NaN padding points and gains one point per harmonic.
			List<Point> minMid = new List<Point>();
			minMid.Add(new Point(float.NaN, DataValueStatus.Success));
			minMid.Add(new Point(float.NaN, DataValueStatus.Success));
			List<Point> maxMid = new List<Point>();
			maxMid.Add(new Point(float.NaN, DataValueStatus.Success));
			maxMid.Add(new Point(float.NaN, DataValueStatus.Success));


			Tuple<List<Point>, List<Point>> pointsFromFirst = null;
			foreach (MeasurementParameterBase harmonic in harmonics)
			{
				var temp = harmonic.Clone() as MeasurementParameterBase;
				// The sync interval is recomputed from the range so the lookup key matches the
				// stored measurement parameter.
				temp.SyncInterval = ParameterQueryUtils.GetSync(start, end, 300);
				temp.Quantity = QuantityEnum.QMAX;
				var measMaxVals = measurementParametersData.GetMeasurementValues<float>(temp);
				temp.Quantity = QuantityEnum.QMIN;
				var measMinVals = measurementParametersData.GetMeasurementValues<float>(temp);

				// Example for harmonics 2, 3 and 4 whose QMAX values are 1.5, missing and flagged:
				// minMid becomes [NaN, NaN, 1.5, 0, NaN]. A missing value gives 0, while a null,
				// infinite or flagged value gives NaN.
				if (measMaxVals == null || measMaxVals.Count == 0)
				{
					minMid.Add(new Point(0, DataValueStatus.Success));
				}
				else if (measMaxVals[0] == null ||
					float.IsInfinity(measMaxVals[0].Value) || measMaxVals[0].Status == DataValueStatus.Flagged)
				{
					minMid.Add(new Point(float.NaN, DataValueStatus.Success));
				}
				else
				{
					minMid.Add(new Point(measMaxVals[0].Value, DataValueStatus.Success));
				}
				if (measMinVals == null || measMinVals.Count == 0)
				{
					maxMid.Add(new Point(0, DataValueStatus.Success));
				}
				else if (measMinVals[0] == null ||
					float.IsInfinity(measMinVals[0].Value) || measMinVals[0].Status == DataValueStatus.Flagged)
				{
					maxMid.Add(new Point(float.NaN, DataValueStatus.Success));
				}
				else
				{
					maxMid.Add(new Point(measMinVals[0].Value, DataValueStatus.Success));
				}
			}
			// With equal lengths both lists are drawn, QMIN values first. If one list holds only
			// its two padding points, the other is drawn alone.
			if(minMid.Count == maxMid.Count)
			{
				pointsFromFirst = new Tuple<List<Point>, List<Point>>(maxMid, minMid);
			}
			else if (maxMid.Count == 2)
			{
				pointsFromFirst = new Tuple<List<Point>, List<Point>>(minMid, null);
			}
			else if(minMid.Count == 2)
			{
				pointsFromFirst = new Tuple<List<Point>, List<Point>>(maxMid, null);
			}
			SeriesData result = new SeriesData(GalleryType.SteppedLine);

			result.AssignData(pointsFromFirst.Item1, pointsFromFirst.Item2, false, 2000);
			result.Gallery = GalleryType.SteppedLine;

			measDataSource.Data = result;
			return measDataSource;
		}
		/// <summary>
		/// Builds a stepped-area series from a parameter's QMIN and QMAX values, with point for
		/// point the same lengths.
		/// </summary>
		private MeasurementParameterDataSource CreateDataSource(MeasurementParameterAndValuesContainer measurementParametersData, MeasurementParameterBase parameter)
		{
			MeasurementParameterDataSource measDataSource = new MeasurementParameterDataSource(_serverKey.RootURL, _componentKey, parameter, QuantityType.Avg, null);

			List<Point> maxPoints = new List<Point>();
			List<Point> minPoints = new List<Point>();

			var temp = parameter.Clone() as MeasurementParameterBase;
			temp.Quantity = QuantityEnum.QMAX;
			var measMaxVals = measurementParametersData.GetMeasurementValues<float>(temp);
			temp.Quantity = QuantityEnum.QMIN;
			var measMinVals = measurementParametersData.GetMeasurementValues<float>(temp);

			List<BaseDataValue<float>> multipleOf;

			if (measMinVals.Count > 0 && measMaxVals.Count > 0)
			{
				// When the counts differ, the longer list replaces both. For example, 5 QMIN and 3
				// QMAX values give two series built from the same 5 QMIN values. If one list is
				// empty, the other is used for both.
				multipleOf = measMinVals.Count > measMaxVals.Count ? measMinVals : measMaxVals;
			}
			else
				multipleOf = measMinVals.Count > 0 ? measMinVals : measMaxVals;

			if (measMinVals.Count != measMaxVals.Count)
			{
				measMinVals = multipleOf;
				measMaxVals = multipleOf;
			}

			for (int i = 0; i < measMaxVals.Count; i++)
			{

				if (measMaxVals[i] == null ||
					float.IsInfinity(measMaxVals[i].Value) || measMaxVals[i].Status == DataValueStatus.Flagged)
				{
					// Null, infinite or flagged values become NaN points.
					maxPoints.Add(new Point(float.NaN, DataValueStatus.Success));
				}
				else
				{
					maxPoints.Add(new Point(measMaxVals[i].Value, DataValueStatus.Success));
				}
			}

			for (int i = 0; i < measMinVals.Count; i++)
			{

				if (measMinVals[i] == null ||
					float.IsInfinity(measMinVals[i].Value) || measMinVals[i].Status == DataValueStatus.Flagged)
				{
					minPoints.Add(new Point(float.NaN, DataValueStatus.Success));
				}
				else
				{
					// Minimum points keep the source value's status, while maximum points are
					// always Success.
					minPoints.Add(new Point(measMinVals[i].Value, measMinVals[i].Status));
				}
			}

			SeriesData result = new SeriesData(GalleryType.SteppedArea);

			result.AssignData(minPoints, maxPoints, false, 2000);
			measDataSource.Data = result;
			return measDataSource;

		}


		#endregion
		/// <summary>
		/// Orders sources with a NaN MaxDeviationLimit first and the rest in descending order, so
		/// NaN, 10 and 90 sort as NaN, 90, 10.
		/// </summary>
		class EventCompareByDeviationRange : IComparer<PQEventDatasource>
		{
			public int Compare(PQEventDatasource x, PQEventDatasource y)
			{
				if (Single.IsNaN(x.MaxDeviationLimit) && Single.IsNaN(y.MaxDeviationLimit))
					return 0;
				if (Single.IsNaN(x.MaxDeviationLimit))
					return -1;
				if (Single.IsNaN(y.MaxDeviationLimit))
					return 1;

				int yearCmp = x.MaxDeviationLimit.CompareTo(y.MaxDeviationLimit);
				if (yearCmp == 1) return -1;
				else if (yearCmp == -1) return 1;

				return 0;
			}
		}

		/// <summary>
		/// Same ordering as above, applied to MaxDurationMilliSec.
		/// </summary>
		class EventCompareByDurationRange : IComparer<ComplianceSummaryEventPoint>
		{
			public int Compare(ComplianceSummaryEventPoint x, ComplianceSummaryEventPoint y)
			{
				if (Single.IsNaN(x.MaxDurationMilliSec) && Single.IsNaN(y.MaxDurationMilliSec))
					return 0;
				if (Single.IsNaN(x.MaxDurationMilliSec))
					return -1;
				if (Single.IsNaN(y.MaxDurationMilliSec))
					return 1;

				int yearCmp = x.MaxDurationMilliSec.CompareTo(y.MaxDurationMilliSec);
				if (yearCmp == 1) return -1;
				else if (yearCmp == -1) return 1;
				
				  return 0;
			}
		}

		/// <summary>
		/// Returns the parameters to fetch for a chart in the current range, and through
		/// numberOfWishedPoints how dense the data should be. Returns null when the chart has no
		/// datasource, or when the datasource's parameter is not a statistic summary.
		/// </summary>
		public List<MeasurementParameterBase> GetParametersToRequest(ChartSummaryInfo chartCode, out int numberOfWishedPoints)
		{
			numberOfWishedPoints = 0;
			ComplianceParameterDatasource dataSource;
			if (!TryGetDataSource(chartCode.ChartSummaryID, out dataSource))
				return null;
			numberOfWishedPoints = 0;
			List<MeasurementParameterBase> baseline = null;
			if (chartCode.ChartType == ChartTypeEnum.StatisticsGrid)
			{
				var paramSummary = dataSource.ComplianceParameter as ComplianceStatisticParamSummary;
				var statElement = chartCode as StatisticsChartSummaryInfo;
				if (paramSummary != null)
				{
					baseline = ParameterQueryUtils.CreateMeasurementParameters(statElement.MsrPrmsList, CurrentTimeRange.Start,
					    CurrentTimeRange.End);
					// For a StatisticsGrid chart, parameters come from MsrPrmsList and are
					// switched to the Cnt quantity; the hash set drops equal clones.
					HashSet<MeasurementParameterBase> orginals = new HashSet<MeasurementParameterBase>();
					foreach (var item in baseline)
					{
						MeasurementParameterBase param = item.Clone() as MeasurementParameterBase;
						param.Quantity = QuantityEnum.Cnt;
						orginals.Add(param);
					}

					baseline = orginals.ToList();
				}
			}
			else
			{
				var statElement = chartCode as StatisticChartSummaryInfo;
				var paramSummary = dataSource.ComplianceParameter as ComplianceStatisticParamSummary;
				if (paramSummary != null)
				{
					if (paramSummary.IsCompliancePrmOfHarmonicType())
					{
						baseline = ParameterQueryUtils.CreateMeasurementParameters(statElement.MsrPrmsListA,
					    CurrentTimeRange.Start, CurrentTimeRange.End);
						// Harmonic charts default to 1 point. BoundariesForMinMax asks for 600
						// points, and AllDataPoints asks for -1.
						numberOfWishedPoints = 1;
						if (statElement.HarmonicChartMinMaxType == HarmonicChartMinMaxEnum.BoundariesForMinMax)
							numberOfWishedPoints = 600;
						else if (statElement.HarmonicChartMinMaxType == HarmonicChartMinMaxEnum.AllDataPoints)
						{
							numberOfWishedPoints = -1;//it is max synch aka all data
						}
					}
					else
						baseline = ParameterQueryUtils.CreateMeasurementParameters(statElement.MsrPrmsListA,
					    CurrentTimeRange.Start, CurrentTimeRange.End);
				}
			}
			return baseline;
		}

		/// <summary>
		/// Same as the other overload, but also assigns one sync interval to every returned
		/// parameter.
		/// </summary>
		public List<MeasurementParameterBase> GetParametersToRequest(out int numberOfWishedPoints,PQZDateTime strt,PQZDateTime end, ChartSummaryInfo chartCode)
		{
			var baseline = GetParametersToRequest(chartCode, out numberOfWishedPoints);
			if (baseline == null)
				return null;
			SyncInterval synch = null;
			if (numberOfWishedPoints == 1)
			{
				// A single wished point means maximum synchronisation, which gives one aggregate
				// for the whole range.
				synch = new SyncInterval(IntervalSynchronized.MaxSynch);
			}
			else
			{
				// Any other count, including 0, 600 or -1, divides the range in seconds by 300. A
				// one-day range of 86400 s gives 288.
				synch = new SyncInterval((end - strt).TotalSeconds / 300d);
			}
			foreach (var parameter in baseline)
			{
				parameter.SyncInterval = synch;

			}
			return baseline;
		}

		public bool ChangeCurrentTimeRangeToDefault { get; set; }

		public string ParameterCode
		{
			get
			{
				return _pCode;
			}
		}
        public bool HasNoDataForRule { get; internal set; }

        /// <summary>
        /// Stores the summary whose code matches this parameter for the given range, then stops at
        /// the first match. Datasources are built for that range only if none exist yet. Event
        /// datasources made here stay IsEmpty, because SetEvents is not run on this path.
        /// </summary>
        internal void SetComplianceSummary(PQZDateTime start, PQZDateTime end, ComplianceSummary complianceSummary)
		{
			var timeRange = new PQZDateTimeRange(start, end);
			foreach (var item in complianceSummary.ParamsSummaryList)
			{
				if (item.ParamCode == _pCode)
				{
					_summariesByTimeRange[timeRange] = item;
					if (_chartParametersByTimeRange.ContainsKey(timeRange))
					{
						break;
					}
					Dictionary<string, ComplianceParameterDatasource> parametersByChart = new Dictionary<string, ComplianceParameterDatasource>();
					_chartParametersByTimeRange[timeRange] = parametersByChart;
					if (item is ComplianceEventParamSummary)
					{
						SetEventComplianceDatasources(start, end, item, parametersByChart, _summary, _serverKey.RootURL, _componentKey);
						break;
					}
					if (item is ComplianceStatisticParamSummary)
					{
						SetStatisticsComplianceDatasources(start, end, item, parametersByChart, _serverKey.RootURL, _componentKey);
						break;
					}

					break;
				}
			}
		}

		/// <summary>
		/// Creates an empty datasource for each event chart type in the summary's chart list. An
		/// existing entry with the same chart ID is replaced.
		/// </summary>
		private static void SetEventComplianceDatasources(PQZDateTime start, PQZDateTime end, ComplianceBaseParamSummary item, Dictionary<string, ComplianceParameterDatasource> parametersByChart, ComplianceSummary summary, string URL, Guid componentID)
		{
			ComplianceEventParamSummary element = item as ComplianceEventParamSummary;
			if (element.ChartSummaryList != null)
			{
				foreach (UIElementSummaryInfo summInfo in element.ChartSummaryList)
				{
					if (summInfo is ChartSummaryInfo)
					{
						ChartSummaryInfo chartSumm = summInfo as ChartSummaryInfo;
						if (ParameterQueryUtils.IsEventChartType(chartSumm))
						{
							// Each datasource holds the parameter summary, the range, the server
							// URL and the component, and starts in the IsEmpty state.
							parametersByChart[chartSumm.ChartSummaryID] = new ComplianceParameterDatasource(item, start, end, URL, componentID);
							parametersByChart[chartSumm.ChartSummaryID].State = ComplianceDataSourceState.IsEmpty;
							parametersByChart[chartSumm.ChartSummaryID].ChartSummary = chartSumm;
							parametersByChart[chartSumm.ChartSummaryID].Compliance = summary;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same as the event version, but it walks InfoForChartList, keeps statistic chart types,
		/// and sets no Compliance on the datasources.
		/// </summary>
		private static void SetStatisticsComplianceDatasources(PQZDateTime start, PQZDateTime end, ComplianceBaseParamSummary item, Dictionary<string, ComplianceParameterDatasource> parametersByChart, string URL, Guid componentID)
		{
			ComplianceStatisticParamSummary element = item as ComplianceStatisticParamSummary;
			if (element.InfoForChartList != null)
			{
				foreach (UIElementSummaryInfo summInfo in element.InfoForChartList)
				{
					if (summInfo is ChartSummaryInfo)
					{
						ChartSummaryInfo chartSumm = summInfo as ChartSummaryInfo;
						if (ParameterQueryUtils.IsStatisticChartType(chartSumm))
						{
							parametersByChart[chartSumm.ChartSummaryID] = new ComplianceParameterDatasource(item, start, end, URL, componentID);
							parametersByChart[chartSumm.ChartSummaryID].State = ComplianceDataSourceState.IsEmpty;
							parametersByChart[chartSumm.ChartSummaryID].ChartSummary = chartSumm;
						}
					}
				}
			}
		}
	}
}
