/*
 * Gathers the results of one compliance rule over a series of time ranges, where each range holds
 * one entry per inner rule. AddMsrPrmSummary adds statistic summaries per measurement parameter.
 * UpdateComplianceRuleResultAndPercentage adds results and data availability, and merges repeated
 * calls for the same range. Both append a new range when the index reaches the current count, so
 * indices must arrive in ascending order from 0. The getters then read the collected data back by
 * range and inner-rule index.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Server.Common.PowerQuality;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Server.Common.PowerQuality.Data
{
	class ComplianceRuleSummaryDetail
	{
		/// <summary>
		/// Outer index is the time range, middle index the inner rule, and each dictionary maps a
		/// measurement parameter to its statistics. _timeRangeList is filled alongside it, one
		/// entry per outer item.
		/// </summary>
		private List<List<Dictionary<MeasurementParameterBase, StatisticSummary>>> _msrPrmToStatisticSummaryList;
		private List<List<ComplianceResultEnum>> _complianceResultTypeList;
		private List<List<string>> _complianceResultTagList;
		private List<double> _statisticRuleDataAvailableResList;
		private List<float> _rulePercentList;
        private List<TimeRange> _timeRangeList;

        #region Properties
        /// <summary>
        /// The rule ID is fixed at construction.
        /// </summary>
        public short RuleID { get; private set; }

        public Dictionary<int, CustomResultInfo> CustomResNumToResInfoMap{ get; set; }
        public string SectionTag { get; set; } //The section tag of the report or section
		#endregion

		public ComplianceRuleSummaryDetail(short ruleID)
		{
			_msrPrmToStatisticSummaryList = new List<List<Dictionary<MeasurementParameterBase, StatisticSummary>>>();
			_complianceResultTypeList = new List<List<ComplianceResultEnum>>();
			_statisticRuleDataAvailableResList = new List<double>();
            _timeRangeList = new List<TimeRange>();
            // This stays null until AddRuleTimeLimitPercent is first called.
            _rulePercentList = null;
			RuleID = ruleID;
		}

		/// <summary>
		/// The first call for a range stores the caller's list itself, not a copy. Later calls for
		/// the same range merge into those stored dictionaries.
		/// </summary>
		public void AddMsrPrmSummary(int timeIndex, TimeRange timeRange, List<Dictionary<MeasurementParameterBase, StatisticSummary>> msrPrmToStatisticSummaryMapListNew)
		{
			//add new range
			if (_msrPrmToStatisticSummaryList.Count <= timeIndex)
			{
				// The time range is appended at the end, whatever the value of timeIndex, so a
				// skipped index would shift later ranges.
				_timeRangeList.Add(timeRange);
				_msrPrmToStatisticSummaryList.Add(msrPrmToStatisticSummaryMapListNew);
            }
			//sum results from same range
			else
			{
				var tmpStatisticsDictionaryListList = _msrPrmToStatisticSummaryList[timeIndex];
				// The loop runs over the stored inner-rule count, so the new list needs at least
				// that many entries.
				for (int i = 0; i < tmpStatisticsDictionaryListList.Count; i++)
				{
					foreach (var msrPrmToResKVP in msrPrmToStatisticSummaryMapListNew[i])
					{
						// Dictionary.Add throws if a parameter already has a summary in this range
						// and inner rule.
						tmpStatisticsDictionaryListList[i].Add(msrPrmToResKVP.Key, msrPrmToResKVP.Value);
                    }
				}
			}
		}

		/// <summary>
		/// goes over the stats in the params list and normalises PF from 0-180 instead of -180 to 180 for capacitors
		/// </summary>
		/// <param name="msrPrmToStatisticSummaryMapListNew"></param>
		private static void NormalizePF(List<Dictionary<MeasurementParameterBase, StatisticSummary>> msrPrmToStatisticSummaryMapListNew)
		{
            //assume all msrparams on the same rule ahve same group
		    Group group;
            var parameter = msrPrmToStatisticSummaryMapListNew.First().First().Key;        
			System.Enum.TryParse(parameter.GroupCode, out group);

			if (PowerQualityEngine.IsCapInd(group))
			{
				//stats
				float max;
				double tempTempMax = 0, tempMax = 0;
				float min;
				double tempTempMin = 0, tempMin = 0;
				float probHigh;
				double tempTempProbHigh = 0, tempProbHigh = 0;
				float probLow;
				double tempTempProbLow = 0, tempProbLow = 0;
				float limitHigh;
				double tempTempLimitHigh = 0, tempLimitHigh = 0;
				float limitLow;
				double tempTempLimitLow = 0, tempLimitLow = 0;

				foreach (var dict in msrPrmToStatisticSummaryMapListNew)
				{
                    foreach(var tmpStatistics in dict.Values)
                    {
					    max = tmpStatistics.MeasuredMaxVal;
					    if (!float.IsNaN(max))
					    {
						    CommonChartUtils.NormalizeLoadToCapInd(max, out tempTempMax, out tempMax);
						    tmpStatistics.MeasuredMaxVal = (float)tempMax;
					    }
					    min = tmpStatistics.MeasuredMinVal;
					    if (!float.IsNaN(min))
					    {
						    CommonChartUtils.NormalizeLoadToCapInd(min, out tempTempMin, out tempMin);
						    tmpStatistics.MeasuredMinVal = (float)tempMin;
					    }



					    probHigh = tmpStatistics.ProbHighVal;

					    if (!float.IsNaN(probHigh) && tmpStatistics.ProbLowHighStatus == ComplianceResultEnum.Success)
					    {
						    CommonChartUtils.NormalizeLoadToCapInd(probHigh, out tempTempProbHigh, out tempProbHigh);
						    tmpStatistics.ProbHighVal = (float)tempProbHigh;
					    }
					    probLow = tmpStatistics.ProbLowVal;

					    if (!float.IsNaN(probLow) && tmpStatistics.ProbLowHighStatus == ComplianceResultEnum.Success)
					    {
						    CommonChartUtils.NormalizeLoadToCapInd(probLow, out tempTempProbLow, out tempProbLow);
						    tmpStatistics.ProbLowVal = (float)tempProbLow;
					    }

					    limitHigh = tmpStatistics.HighLimit.CalculatedLimit;
					    if (limitHigh != float.MaxValue)
					    {
						    CommonChartUtils.NormalizeLoadToCapInd(limitHigh, out tempTempLimitHigh, out tempLimitHigh);
						    tmpStatistics.HighLimit.CalculatedLimit = (float)tempLimitHigh;
					    }
					    limitLow = tmpStatistics.LowLimit.CalculatedLimit;
					    if (limitLow != float.MinValue)
					    {
						    CommonChartUtils.NormalizeLoadToCapInd(limitLow, out tempTempLimitLow, out tempLimitLow);
						    tmpStatistics.LowLimit.CalculatedLimit = (float)tempLimitLow;
					    }
					}
				}
			}
		}

		/// <summary>
		/// Send list for the innerlots in this range in this section , set using
		/// </summary>
		/// <param name="timeIndex"></param>
		/// <param name="complianceResultTypeListNew"></param>
		/// <param name="statisticRuleDataAvailableResNew"> </param>
		/// <param name="resultCodeToCustomResultInfo"> </param>
		public void UpdateComplianceRuleResultAndPercentage(int timeIndex, List<ComplianceResultEnum> complianceResultTypeListNew, double statisticRuleDataAvailableResNew, Dictionary<int, CustomResultInfo> resultCodeToCustomResultInfo)
		{
			//add new range
			if (_complianceResultTypeList.Count <= timeIndex)
			{
				// The caller's list is stored as-is and becomes the target of later merges for
				// this range.
				_complianceResultTypeList.Add(complianceResultTypeListNew);
				_statisticRuleDataAvailableResList.Add(statisticRuleDataAvailableResNew);
            }
			else //sum results from same range
			{
				var tmpComplianceResultTypeListNew = _complianceResultTypeList[timeIndex];

				// Across merges the lowest data availability is kept. Example: stored 0.95 and new
				// 0.80 leave 0.80.
				if (_statisticRuleDataAvailableResList[timeIndex] > statisticRuleDataAvailableResNew)
				{
					_statisticRuleDataAvailableResList[timeIndex] = statisticRuleDataAvailableResNew;
				}
				// The loop runs over the new list's count, so the stored list for this range must
				// be at least that long.
				for (int i = 0; i < complianceResultTypeListNew.Count; i++ )
				{
					// The stored result is the one merged into; the new result at the same index
					// enters through UpdateComplianceRuleOrParamResult or replaces a stored no-data or error result.
					ComplianceResultEnum tmpRes = tmpComplianceResultTypeListNew[i];

					//no need to sum, no more tests. invalid
					switch (tmpRes)
					{
						// A stored NotApplicable or NotExecuted result is final and is never
						// changed by later merges.
						case ComplianceResultEnum.NotApplicable:
						case ComplianceResultEnum.NotExecuted:
							continue;
					}

					switch (complianceResultTypeListNew[i])
					{
						//no need to sum, current is no data available, prev value is already available
						case ComplianceResultEnum.NoDataAvailable:
						case ComplianceResultEnum.Error:
							continue;

					}

					// A stored NoDataAvailable or Error result is replaced outright by a usable
					// new result.
					if (tmpRes == ComplianceResultEnum.NoDataAvailable || tmpRes == ComplianceResultEnum.Error)
					{
						tmpComplianceResultTypeListNew[i] = complianceResultTypeListNew[i];
						continue;
					}

					// When both results are usable, UpdateRes combines them, using the custom
					// result info, and the combined value is written back in place.
					UpdateRes.UpdateComplianceRuleOrParamResult(complianceResultTypeListNew[i], ref tmpRes, resultCodeToCustomResultInfo);
					
                    tmpComplianceResultTypeListNew[i] = tmpRes;
                }
			}
		}

		/// <summary>
		/// Only the first list is kept; later calls leave it unchanged.
		/// </summary>
		public void AddRuleTimeLimitPercent(List<float> rulePercentListNew)
		{
			if (_rulePercentList == null)
			{
				_rulePercentList = rulePercentListNew;
			}
        }

		#region getters for ToData functions

		/// <summary>
		/// The count comes from the statistic summaries. Results and data availability are filled
		/// by a separate method, so their lists may differ in length.
		/// </summary>
		public int GetNumOfTimeRanges()
		{
			return _msrPrmToStatisticSummaryList.Count;
		}

		/// <summary>
		/// This indexes the list appended together with the summaries, so it is valid for every
		/// index below GetNumOfTimeRanges.
		/// </summary>
		public TimeRange GetTimeRange(int timeRangeIndex)
		{
			return _timeRangeList[timeRangeIndex];
		}

        /// <summary>
        /// The inner-rule count is taken from the first time range only. With no ranges it is 0.
        /// </summary>
        public int GetNumOfInnerRules()
		{
			if (0 < _msrPrmToStatisticSummaryList.Count())
			{
				return _msrPrmToStatisticSummaryList.First().Count;
			}
			else
			{
				return 0;
			}
		}

		public List<float> GetTimePercentLimitForRule()
		{
			return _rulePercentList;
		}

        /// <summary>
        /// An out-of-range index returns a new empty dictionary rather than throwing.
        /// </summary>
        public Dictionary<MeasurementParameterBase, StatisticSummary> GetInnerRuleMsrPrmSummaryInTimeRange(int timeRangeIndex, int innerPrmIndex)
        {
            if ((_msrPrmToStatisticSummaryList.Count > timeRangeIndex) && (_msrPrmToStatisticSummaryList[timeRangeIndex].Count > innerPrmIndex))
            {
                return _msrPrmToStatisticSummaryList[timeRangeIndex][innerPrmIndex];
            }
            
            return new Dictionary<MeasurementParameterBase, StatisticSummary>();
        }

		/// <summary>
		/// Unlike the summary getter, this getter and GetDataAvailableResInTimeRange index directly
		/// and throw on an out-of-range index.
		/// </summary>
		public ComplianceResultEnum GetInnerRuleResultInTimeRange(int timeRangeIndex, int innerPrmIndex)
		{
			return _complianceResultTypeList[timeRangeIndex][innerPrmIndex];
		}

		public double GetDataAvailableResInTimeRange(int timeRangeIndex)
		{
			return _statisticRuleDataAvailableResList[timeRangeIndex];
		}

		#endregion

	}
}
