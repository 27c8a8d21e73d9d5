namespace FENROBEX.PowerQuality.Results
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Rules;
    using TelroLor;

    /// <summary>
    /// Event-based parameter summary that can also build time-range bar chart cells and day-based
    /// intervals for its time range.
    /// </summary>
    public class ComplianceEventParamSummary : ComplianceBaseParamSummary
    {
        #region properties

        public long ParamStartTime { get; private set; }

        public long ParamEndTime { get; private set; }

        //chart results should be returned here - to be converted in the upper layer (created as it is)
        public List<EventBaseSummary> EventRulesSummaryList { get; private set; }

        /// <summary>
        /// summarized count of all rules with the same event in the compliance time range
        /// </summary>
        public List<EventSummary> EventRulesTotalSummaryInTimeRangeList { get; private set; }

        /// <summary>
        /// mapping of each occurence to a column
        /// </summary>
        public Dictionary<int, string> RuleIDToColumnCodeMap { get; private set; }

        /// <summary>
        /// orderd list of events for the specific parameter (mapped to all compliance chapters in the complianceSummary
        /// </summary>
        public List<EventsData> TimeRangeEventDataList { get; private set; }

        public List<UIElementSummaryInfo> ChartSummaryList { get; set; }

        public bool IsSectionsExist { get; private set; }

        public bool IsEventCountAboveLimit { get; private set; }

        #endregion

        public ComplianceEventParamSummary(
            long prmStartTime,
            long prmEndTime,
            ComplianceResultEnum complianceResultType,
            string paramCode,
            string paramDisplayName,
            Dictionary<int, string> ruleIDToColumnCodeMap,
            List<EventBaseSummary> eventRulesSummaryList,
            List<EventSummary> eventRulesTotalSummaryInTimeRangeList,
            bool isObservationPeriodExist,
            PQZTimeSpan observationPeriod,
            List<UIElementSummaryInfo> chartSummaryList,
            List<EventsData> timeRangeEventDataList,
            bool isEventCountAboveLimit,
            bool isSectionsExist,
            ShowingResultSummaryConditionEnum showingResultCondition) :
            base(complianceResultType, paramCode, paramDisplayName, isObservationPeriodExist, observationPeriod, showingResultCondition, ComplianceParameterEnum.Events)
        {
            ParamStartTime = prmStartTime;
            ParamEndTime = prmEndTime;
            ChartSummaryList = chartSummaryList;
            EventRulesSummaryList = eventRulesSummaryList;
            TimeRangeEventDataList = timeRangeEventDataList;
            RuleIDToColumnCodeMap = ruleIDToColumnCodeMap;
            EventRulesTotalSummaryInTimeRangeList = eventRulesTotalSummaryInTimeRangeList;
            IsSectionsExist = isSectionsExist;
            IsEventCountAboveLimit = isEventCountAboveLimit;
        }

        /// <summary>
        /// True when there is at least one rule-to-column mapping; a null or empty map means a
        /// single column.
        /// </summary>
        public bool IsTimeRangeTableHaveMultipleColumns()
        {
            if ((RuleIDToColumnCodeMap != null) && (0 < RuleIDToColumnCodeMap.Count))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the event list from the column layout, builds Fail cells and gap cells in the
        /// parameter's own time base, then builds intervals and shifts every cell by GMTOffset.
        /// </summary>
        public List<TimeRangeHorizontalBarChartCellInfo> GetTimeRangeBarChartCells(ComplianceSummary complianceSummary, ComplianceEventParamSummary complianceParamSummary, PQZTimeSpan GMTOffset,
            out List<TimeRangeInTicks> timeIntervalsInTicksList, out bool isNeedToAggragate, out long numOfDaysInSingleTimeInterval)
        {
            // Stays NoDataAvailable when the summary has no entry for this exact start and end
            // range, since TryGetValue then writes the default.
            ComplianceResultEnum dataExistanceResult =  ComplianceResultEnum.NoData;
            //get dataExistance
            TimeRangeInTicks compliancePrmLocalTimeRange = new TimeRangeInTicks(complianceParamSummary.ParamStartTime, complianceParamSummary.ParamEndTime);
            // The lookup key is the raw start and end range, so the parameter range has to match
            // the stored key exactly.
            complianceSummary.IntervalResultBasedOnDataExistance.TryGetValue(compliancePrmLocalTimeRange, out dataExistanceResult);

            List<EventSummary> eventTotalSummaryList = null;
            // With one column the per-rule summaries are used; the Cast throws if any item is not
            // an EventSummary.
            if (!complianceParamSummary.IsTimeRangeTableHaveMultipleColumns()) //if prm have only one rule and chapter and rule time range are the same - we need to pass evetns summary.
            {
                eventTotalSummaryList = complianceParamSummary.EventRulesSummaryList.Cast<EventSummary>().ToList();
            }
            else
            {
                eventTotalSummaryList = complianceParamSummary.EventRulesTotalSummaryInTimeRangeList;//no aggragation will be need this case has only evet table
            }
            //create initial list
           List<TimeRangeHorizontalBarChartCellInfo> timeRangeBarChartCellInfoList = GetTimeRangeBarChartCellsWithoutAggragation( eventTotalSummaryList, complianceParamSummary,  dataExistanceResult);
            return AggragatedResultsForTimeRangeBarChart(timeRangeBarChartCellInfoList, GMTOffset, complianceParamSummary,complianceParamSummary.ObservationPeriod.TicksTelroLor,  dataExistanceResult,
                 out timeIntervalsInTicksList, out isNeedToAggragate, out numOfDaysInSingleTimeInterval);
           
        }


        /// <summary>
        /// creat list of cell info: 
        /// eventRuleStartTime and eventRuleEndTime are all in local format
        ///  timeRange start - end are also in local format
        /// all the cell info will be inside the timeRange start - end range 
        /// </summary>
        private List<TimeRangeHorizontalBarChartCellInfo> GetTimeRangeBarChartCellsWithoutAggragation(List<EventSummary> eventTotalSummaryList, 
            ComplianceEventParamSummary complianceParamSummary, ComplianceResultEnum dataExistanceResult)
        {
            // The cells produced here cover exactly ParamStartTime to ParamEndTime with no gaps.
            long paramStartTime = complianceParamSummary.ParamStartTime;
            long paramEndTime = complianceParamSummary.ParamEndTime;

            List<TimeRangeHorizontalBarChartCellInfo> timeRangeBarChartCellInfoList = new List<TimeRangeHorizontalBarChartCellInfo>();

            if ((eventTotalSummaryList != null) && (0 < eventTotalSummaryList.Count))//ands eventRuleStartTime and eventRuleEndTime are all in local format
            {
                // Sorting by start time is needed so that overlapping Fail events can be merged
                // into the previous cell. Only events with the Fail result make cells.
                eventTotalSummaryList = eventTotalSummaryList.OrderBy(x => x.EventRuleStartTime).ToList();
                // long.MinValue makes sure the first Fail event always opens a new cell.
                long prevEventEndTime = long.MinValue;
                for (int i = 0; i < eventTotalSummaryList.Count; i++)
                {
                    EventSummary singleEventSummary = eventTotalSummaryList[i];
                    if (singleEventSummary.Result == ComplianceResultEnum.Fail)
                    {
                        //check if now event start before previous event end
                        if (singleEventSummary.EventRuleStartTime <= prevEventEndTime)
                        {
                            //update prev end time
                            timeRangeBarChartCellInfoList.Last().EndTimeTicks = Math.Max(timeRangeBarChartCellInfoList.Last().EndTimeTicks, singleEventSummary.EventRuleEndTime);
                        }
                        else
                        {//create new and insert
                            TimeRangeHorizontalBarChartCellInfo timeRangeBarChartCellInfo = new TimeRangeHorizontalBarChartCellInfo();
                            timeRangeBarChartCellInfo.StartTimeTicks = singleEventSummary.EventRuleStartTime;
                            timeRangeBarChartCellInfo.EndTimeTicks = singleEventSummary.EventRuleEndTime;
                            timeRangeBarChartCellInfo.CellResult = ComplianceResultEnum.Fail;
                            timeRangeBarChartCellInfoList.Add(timeRangeBarChartCellInfo);
                        }
                        // The max keeps the furthest end seen, so an event inside a longer one
                        // does not shorten the merge window. Example: events 10-50 and 20-30 give
                        // prevEventEndTime 50, so a later event at 40 still merges into the first
                        // cell.
                        prevEventEndTime = Math.Max(prevEventEndTime, singleEventSummary.EventRuleEndTime);
                    }
                }


                //fill the gaps between events
                for (int i = timeRangeBarChartCellInfoList.Count - 1; 0 < i; i--)
                {
                        // The loop walks backwards so that each Insert does not move the cells
                        // still to be visited. Each gap cell takes the data-existence result.
                        TimeRangeHorizontalBarChartCellInfo timeRangeBarChartCellInfo1 = new TimeRangeHorizontalBarChartCellInfo(timeRangeBarChartCellInfoList[i - 1].EndTimeTicks, timeRangeBarChartCellInfoList[i].StartTimeTicks, dataExistanceResult);
                        timeRangeBarChartCellInfoList.Insert(i, timeRangeBarChartCellInfo1);
                }



                //fill the gaps at start and at end
                //check if we need to insert perviously evetns in the area between start time to first event
                if (0 < timeRangeBarChartCellInfoList.Count)
                {
                    // Leading gap before the first Fail cell.
                    if (paramStartTime < timeRangeBarChartCellInfoList[0].StartTimeTicks)
                    {
                        TimeRangeHorizontalBarChartCellInfo timeRangeBarChartCellInfo1 = new TimeRangeHorizontalBarChartCellInfo(paramStartTime, timeRangeBarChartCellInfoList[0].StartTimeTicks, dataExistanceResult);
                        timeRangeBarChartCellInfoList.Insert(0, timeRangeBarChartCellInfo1);
                    }
                    //check if we need to insert later evetns in the area between paramEndTime to last event end time
                    if (timeRangeBarChartCellInfoList.Last().EndTimeTicks < paramEndTime)
                    {
                        TimeRangeHorizontalBarChartCellInfo timeRangeBarChartCellInfo1 = new TimeRangeHorizontalBarChartCellInfo(timeRangeBarChartCellInfoList.Last().EndTimeTicks, paramEndTime, dataExistanceResult);
                        timeRangeBarChartCellInfoList.Add(timeRangeBarChartCellInfo1);
                    }
                }
                else //there is a rule but is not defined in declaration
                {
                    // Events exist but none failed, so the whole range gets a single
                    // data-existence cell.
                    TimeRangeHorizontalBarChartCellInfo timeRangeBarChartCellInfo = new TimeRangeHorizontalBarChartCellInfo(paramStartTime, paramEndTime, dataExistanceResult);
                    timeRangeBarChartCellInfoList.Add(timeRangeBarChartCellInfo);
                }
            }
            //no events at all
            else
            {
                TimeRangeHorizontalBarChartCellInfo timeRangeBarChartCellInfo = new TimeRangeHorizontalBarChartCellInfo(paramStartTime, paramEndTime, dataExistanceResult);
                timeRangeBarChartCellInfoList.Add(timeRangeBarChartCellInfo);
            }
            return timeRangeBarChartCellInfoList;
        }

       /// <summary>
       /// Sets isNeedToAggragate when more than 10 chapters fit in the range; the cells are changed
       /// in place and returned as the same list.
       /// </summary>
       private List<TimeRangeHorizontalBarChartCellInfo> AggragatedResultsForTimeRangeBarChart(List<TimeRangeHorizontalBarChartCellInfo> timeRangeBarChartCellInfoList,
           PQZTimeSpan GMTOffset, ComplianceEventParamSummary complianceParamSummary, long chapterObservationPeriod, ComplianceResultEnum dataExistanceResult, out List<TimeRangeInTicks> timeIntervalsInTicksList, out bool isNeedToAggragate, out long numOfDaysInSingleTimeInterval)  
        {
            //maxChaptersAllowedInGanttChart : 10//if we have more chapters so we need to agregate in an auto and the minimal distance between
            const int MAX_CHAPTERID_ALLOWED_IN_GANTTCHAR = 10;
            long paramStartTime = complianceParamSummary.ParamStartTime;
            long paramEndTime = complianceParamSummary.ParamEndTime;
            isNeedToAggragate = false;

            long offsetInPQZTicks = GMTOffset.TicksTelroLor;


            // Rounded down in chapterObservationPeriod below; a zero period makes that division
            // throw.
            long compliancePrmDuration = paramEndTime - paramStartTime;
          
            // The end and start are moved to local time by the offset, so the intervals come out
            // in local time.
            long endTimeTicksOfParamLocal = paramEndTime + offsetInPQZTicks;
            PQZTimeSpan GMTOffsetInTimeSpan = PQZTimeSpan.FromPQZTicks(offsetInPQZTicks);
            PQZDateTime startDateOfParamInLocal = new PQZDateTime(paramStartTime) + GMTOffsetInTimeSpan;
        


            //Example: If the frame is of 1 week and the chapter is of 5 mins the result
            //of the devision is 2016.
            int numOfChapters = (int)(compliancePrmDuration / chapterObservationPeriod);
            // Example: one week with 5-minute chapters gives 2016 chapters, which is above 10, so
            // aggregation is used.
            if (MAX_CHAPTERID_ALLOWED_IN_GANTTCHAR < numOfChapters)
            {
                isNeedToAggragate = true;
            }

            //creat list with the relvent chapters
            List<TimeRangeHorizontalBarChartCellInfo> relevantChapterInfoList = timeRangeBarChartCellInfoList;
            
            numOfDaysInSingleTimeInterval = 1;

            //**in the last iteration (from the histogram chart) we aligne on the first time inside the frame (and no agregation is done) - hopfully not needed for the new chart!
            //aggreagation exist only when there is a need to reduce the chapter on x axis inorder not to present too much chapters in the same place
            //first check the aggreate (not defined or aggregate is disabled always remove unnessaccery chapters)
            if (isNeedToAggragate)
            {
                // Each interval is a whole number of days, rounded up. Example: 15 days over 10
                // gives 1.5, which becomes 2 days.
                double numberOfDaysAsDouble = PQZTimeSpan.FromPQZTicks(compliancePrmDuration).TotalDays / MAX_CHAPTERID_ALLOWED_IN_GANTTCHAR;

                numOfDaysInSingleTimeInterval = (long)numberOfDaysAsDouble;
                while (numOfDaysInSingleTimeInterval < numberOfDaysAsDouble)
                {
                    numOfDaysInSingleTimeInterval = numOfDaysInSingleTimeInterval + 1; //if num of days in single aggaragation is not a round number then
                }
                PQZTimeSpan timeSpanOfSingleAggaragation = PQZTimeSpan.FromDays(numOfDaysInSingleTimeInterval);
                CalculateTimeIntervals(chapterObservationPeriod, endTimeTicksOfParamLocal, startDateOfParamInLocal, timeSpanOfSingleAggaragation, out timeIntervalsInTicksList);

            }
            else
            {
                PQZTimeSpan chapterObservationPeriodAsTimeSpan = PQZTimeSpan.FromPQZTicks(chapterObservationPeriod);
                // Without aggregation each interval is one observation period long.
                CalculateTimeIntervals(chapterObservationPeriod, endTimeTicksOfParamLocal, startDateOfParamInLocal, chapterObservationPeriodAsTimeSpan, out timeIntervalsInTicksList);


            }

            //now when its aggragated correctly - we need to update start  and end time to 
            foreach (TimeRangeHorizontalBarChartCellInfo timeRangeBarChartCellInfo in relevantChapterInfoList)
            {
                // The cells are shifted only after the intervals are built, so they end up in the
                // same local time base as the intervals. Calling this again on the same list
                // shifts them once more.
                timeRangeBarChartCellInfo.StartTimeTicks = timeRangeBarChartCellInfo.StartTimeTicks + offsetInPQZTicks;
                timeRangeBarChartCellInfo.EndTimeTicks = timeRangeBarChartCellInfo.EndTimeTicks + offsetInPQZTicks;
            }

            return relevantChapterInfoList;
        }

        /// <summary>
        /// The first entry runs from the local start to the first chapter boundary after it,
        /// counted from local midnight. The entries after it are steps of the given span, and the
        /// last one is cut off at the local end.
        /// </summary>
        private static void CalculateTimeIntervals(long chapterObservationPeriod, long endTimeTicksOfParamLocal, PQZDateTime startDateOfPrmInLocal, PQZTimeSpan
            numOfDaysInSingleAggaragation, out List<TimeRangeInTicks> timeIntervalsInTicksList)
        {
            timeIntervalsInTicksList = new List<TimeRangeInTicks>();//in local

            PQZDateTime startDateOfMeasureTimeOnly = new PQZDateTime(startDateOfPrmInLocal.Year, startDateOfPrmInLocal.Month, startDateOfPrmInLocal.Day);

            // The loop moves forward past the start itself, so the first residual is never empty;
            // a zero period would loop forever.
            while (startDateOfMeasureTimeOnly <= startDateOfPrmInLocal)
            {
                startDateOfMeasureTimeOnly = startDateOfMeasureTimeOnly.AddPQZDateTimeTicks(chapterObservationPeriod);

            }

            TimeRangeInTicks firstResidual = new TimeRangeInTicks(startDateOfPrmInLocal.TicksTelroLor, startDateOfMeasureTimeOnly.TicksTelroLor);
            timeIntervalsInTicksList.Add(firstResidual); //feet the VS


            //continue with all other times
            long currendAggragationStartTime = startDateOfMeasureTimeOnly.TicksTelroLor;

            long currendAggragationEndTime = currendAggragationStartTime;
            long nextAggragation = currendAggragationStartTime;
            // If the first boundary is at or after the end, only the residual entry is added.
            while (currendAggragationEndTime < endTimeTicksOfParamLocal)
            {
                nextAggragation = (new PQZDateTime(currendAggragationStartTime) + numOfDaysInSingleAggaragation).TicksTelroLor;
                if (nextAggragation < endTimeTicksOfParamLocal)
                {
                    currendAggragationEndTime = nextAggragation;
                }
                else //create last band
                {
                    currendAggragationEndTime = endTimeTicksOfParamLocal;
                }
                TimeRangeInTicks range = new TimeRangeInTicks(currendAggragationStartTime, currendAggragationEndTime);
                currendAggragationStartTime = currendAggragationEndTime;
                timeIntervalsInTicksList.Add(range);
            }
        } 
    }
}
