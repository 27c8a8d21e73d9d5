using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Configurations;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using FENROBEX.Server.Common.EventDetectionModule.Transient.Enums;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
using FENROBEX.Server.DataBase.Data;
using TelroLor;
using System.Collections.Generic;
using FENROBEX.Data.Events;

namespace FENROBEX.Server.Common.EventDetectionModule.EventConfigData
{
    /// <summary>
    /// Working state of one detection run for a single sub-engine and channel. Fields reset at
    /// three levels: InitilaizeClass at construction, ClearFieldsBetweenNotSequenceCalc before a
    /// new independent search, ClearFieldsBetweenSequenceCalc between sequential calcs.
    /// </summary>
    public class CalculationEventDetails
    {
        public PQZDateTime StartSearchTime { get; set; } //Before New Search
        public bool IsSearchContinuos { get; set; } //Only for POW, TRN
        public bool IsQuantitySameAsPreStartDetection { get; set; }


        // reset only before new chunk
        public int TotalNumOfContinuousEvents { get; set; }//in reset before on new event
        public PQZDateTime ChunkFirstEventStartTime { get; set; }
        public int NumberOfRepeatedAboveMaxEventsPerMinute { get; set; } //reset before chunk

        // not reset at all
        public SubEngineEnum SubEngineType { get; private set; } 
        public EventClass EventClassType { get; private set; } 

        public uint ChannelNum { get; private set; }
        public uint SourceNum { get; private set; }
        public uint NetworkNum { get; private set; }
        public uint FeederNum { get; private set; }
        public bool IsNeedToInitiateCalculationEvent { get; set; } //initilaize in each sequance calc - change to true only in the first time in chunk - and reset this parameter
        public bool IsHarminicType { get; set; }
        public bool IsSearchStoppedByUser { get; set; } //RESET IN BEFORE NEW EVENT CALC
        
        // reset in not sequence calc
        public long PreEventStartTime { get; set; } //RESET before event detection//
        public long EndTimeHighResToContinueWithSequenceSearch { get; set; } //RESET before event detection//
        public long SearchEventEndTime { get; set; } //RESET before event detection//
        public long EventStartTime { get; set; } //RESET before event detection// - start time of start event after success
        public long StartTimeToSearchEndEvent { get; set; } //RESET before event detection//
        public long EventEndTime { get; set; } //RESET before event detection// //the preliminary time without check the min/max duration
        public long EventFinalEndOrCancelTime { get; set; } //RESET before event detection//
        public long EndTimeOfFinalSample { get; set; } //RESET before event detection//
        public long EndTimeOfHighResolution { get; set; } //RESET before event detection//
        public bool IsMsrPrmOfStartAndEndSame { get; set; } //RESET before event detection// /* this prm let you to store only once measure prm and use it in start and end event */
        public float ActivateThreshold { get; set; }//RESET before event detection//
        
        // !!! Measured Value - start / end - m + Moder value - ref - m - max diff - for hight // Not in ticks !!!
        public double SamplesSum { get; set; }//RESET before event detection//
        public double EventValueInMaxDiff { get; set; }//RESET before event detection//
        public double RefValueInMaxDiff { get; set; }//RESET before event detection//
        public double SampleAndRefMaxDiff { get; set; }//RESET before event detection//
        public float ConfigurationValInMaxDiff { get; set; }// if is devaition in % with moder/ref = ref actual value, else configuration//RESET before event detection//
        // !!! Measured Value - start / end - m + Moder value - ref - m - max diff - after success in start and end event!!!
        public double SamplesSumAfterSuccess { get; set; }//RESET before event detection//
        public double EventValueInMaxDiffAfterSuccess { get; set; }//RESET before event detection//
        public double RefValueInMaxDiffAfterSuccess { get; set; }//RESET before event detection//
        public double SampleAndRefMaxDiffAfterSuccess { get; set; }//RESET before event detection//
        public float ConfigurationValInMaxDiffAfterSuccess { get; set; }// if is devaition in % with moder/ref = ref actual value, else configuration//RESET before event detection//

        // !!! Measured Value - start / end - m + Moder value - ref - m - max diff - low !!!
        public double EventValueInMaxDiffLowRes { get; set; }//RESET before event detection//
        public double RefValueInMaxDiffLowRes { get; set; }//RESET before event detection//
        public double SampleAndRefMaxDiffLowRes { get; set; }//RESET before event detection//
        public float ConfigurationValInMaxDiffLowRes { get; set; }// if is devaition in % with moder/ref = ref actual value, else configuration//RESET before event detection//
        
        // change every calc?
        public float CurrentUsedConfigurationVal { get; set; }//RESET before calc, diffrent !!!in avgCalc - message with 9999 and do not consider the configuration because of the avgCalc!!!, with some configured value * option config =  all !!! - for low context - create one calc for all msr crossed moder and one for all actual !!!
        public int PreMsrPrmIndex { get; set; } //RESET before event detection//

        // Pre Start More Or Less Prm
        public long PreMsrSyncIntervalInTicks { get; set; } //RESET before event detection//
        public SyncInterval PreMsrSyncInterval { get; set; } //RESET before event detection//

        public FENROBEX.Server.DataBase.Data.ParameterDataContainer<float> ParameterDataContainer { get; set; } //RESET before event detection//
        public ParameterDataAndTimeRange<float> refPrmAndTimeRangeInLowRes { get; set; } //RESET before event detection//
        public long StartTimeOfLastSampleInLastChunk { get; set; } //RESET before event detection//
        public long StartTimeOfLastSampleInLastChunkRef { get; set; } //RESET before event detection//

        // High resultion high context in start event
        public ParameterDataAndTimeRange<float> prmDataAndTimeRangeInHighRes { get; set; } //RESET before event detection//
        public ParameterDataAndTimeRange<float> refPrmDataAndTimeRangeInHighRes { get; set; } //RESET before event detection//

        // Low resultion high context in end event
        public FENROBEX.Server.DataBase.Data.ParameterDataContainer<float> ParameterDataContainerInEndEventLowRes { get; set; } //RESET before event detection//
        public ParameterDataAndTimeRange<float> refParameterDataContainerInEndEventLowRes { get; set; } //RESET before event detection//

        // Low resultion high context in cancel event
        // => in cancel detection - Service - for PreStartCancelDetectionDetails / StartCancelDetectionDetails / EndCancelDetectionDetails

        // low + hight - low most significant
        public CalculationEventEnum CalculationEventStateType { get; set; }//RESET in not sequence calc, RESET before event detection//

        // reset in not sequence calc
        public int NumOfIntervalsOfSuccessPreStartEvent { get; set; }
        public int NumOfIntervalsOfSuccessStartEvent { get; set; }
        public int NumOfIntervalsOfSuccessEndEvent { get; set; }
        public List<int> NumOfIntervalsOfSuccessCancelEventList { get; set; }
        public int TotalNumOfIntervalsOfEvent { get; set; } //RESET in not sequence calc//
        public int NumOfValidIntervalsOfEvent { get; set; } //RESET in not sequence calc//
        public bool IsRefIsSameAvgInStartAndEndEvent { get; set; }

        // only for RVC
        public bool IsEventCanceledNow { get; set; } //RESET before RVC detection//
        public bool IsEventCanceledByLogicProtocolCondition { get; set; } //RESET before RVC detection//
        public bool IsEventAlreadyCanceled { get; set; } //RESET before RVC detection//

        // reset in not sequence calc 
        public bool IsWaitingForStabilizationMode { get; set; }
        public RVCObservationWindow RVCObservationWindowStatistics { get; set; }

        // Oscillation
        public OscillationDetailsInfo OscillationDetails { get; set; }


        // ******* For updating old limits *******
        public long MaximumEventDuration { get; set; }
        public long MinimumEventDuration { get; set; }

        public int NumOfValidSamplesInLowRes { get; set; }
        public EventDetectionDetails PreStartEventDetectionDetails { get; set; }
        public EventDetectionDetails StartEventDetectionDetails { get; set; }
        public EventDetectionDetails EndEventDetectionDetails { get; set; }
        public EventDetectionDetails EndEventInLowResDetectionDetails { get; set; }
        public List<CancelDetectionDetails> CancelDetectionDetailsList { get; set; }
        public List<CancelDetectionDetails> CancelDetectionDetailsInLowResList { get; set; }
        //Transient
        public TransienteTypeEnum TransienteType { get; set; }
        public CalculatedConfigIEEE519Individual ConfigurationsIEEE519Individual { get; set; }
        //Store State
        // low + hight - low most significant
        public bool IsNeedToStoreStateForNextRecord { get; set; } //RESET before RVC detection//
        public CalculationEventEnum CalculationEventStateTypeFromLastCalc { get; set; }

        public List<PQEvent> PQEventList { get; set; }

        /// <summary>
        /// Leaves channel, source, network and feeder numbers at zero and event class at its
        /// default; only the other constructor sets them.
        /// </summary>
        public CalculationEventDetails(SubEngineEnum subEngineEnum)
        {
            InitilaizeClass(subEngineEnum);
        }
        /// <summary>
        /// Location numbers and event class have private setters, so they are fixed here for the
        /// life of the object and never reset.
        /// </summary>
        public CalculationEventDetails(SubEngineEnum subEngineEnum, EventClass eventClassType, uint channelNum, uint sourceNum, uint feederNum, uint networkNum)
        {
            ChannelNum = channelNum;
            SourceNum = sourceNum;
            NetworkNum = networkNum;
            FeederNum = feederNum;
            EventClassType = eventClassType;
            InitilaizeClass(subEngineEnum);
        }

        /// <summary>
        /// Public so a caller can reinitialize, but it replaces PQEventList and the success-counter
        /// list with new empty lists, dropping any references held elsewhere.
        /// </summary>
        public void InitilaizeClass(SubEngineEnum subEngineEnum)
        {
            IsSearchContinuos = false;
            // MaxValue marks that no search start has been set yet.
            StartSearchTime = PQZDateTime.MaxValue;
            TotalNumOfContinuousEvents = 0;
            ChunkFirstEventStartTime = PQZDateTime.MinValue;
            NumberOfRepeatedAboveMaxEventsPerMinute = 0;


            // Events rules settings
            CalculationEventStateType = CalculationEventEnum.Idle;

            // Must be set before the switch below, which chooses the engine-specific state from
            // it.
            SubEngineType = subEngineEnum;
            IsNeedToInitiateCalculationEvent = false;
            PQEventList = new List<PQEvent>();

            // Events calc
            EndTimeHighResToContinueWithSequenceSearch = long.MinValue;
            // long.MinValue serves as the unset marker for every tick time and duration here.
            MaximumEventDuration = long.MinValue;
            MinimumEventDuration = long.MinValue;
            StartTimeToSearchEndEvent = long.MinValue;
            EventFinalEndOrCancelTime = long.MinValue;
            EndTimeOfFinalSample = PQZDateTime.MinValue.TicksTelroLor;
            EndTimeOfHighResolution = long.MinValue;
            IsSearchStoppedByUser = false;
            SamplesSum = 0d;

            EventValueInMaxDiff = 0d;
            RefValueInMaxDiff = 0d;
            SampleAndRefMaxDiff = 0d;
            ConfigurationValInMaxDiff = 0;
            CurrentUsedConfigurationVal = 0;

            // NaN, not zero, marks that no value was taken after success, so a real zero
            // difference stays distinguishable.
            SamplesSumAfterSuccess = double.NaN;
            EventValueInMaxDiffAfterSuccess = 0d;
            RefValueInMaxDiffAfterSuccess = 0d;
            SampleAndRefMaxDiffAfterSuccess = double.NaN;
            ConfigurationValInMaxDiffAfterSuccess = 0;

            EventValueInMaxDiffLowRes = 0d;
            RefValueInMaxDiffLowRes = 0d;
            SampleAndRefMaxDiffLowRes = double.NaN;
            ConfigurationValInMaxDiffLowRes = 0;

            NumOfIntervalsOfSuccessPreStartEvent = 0;
            NumOfIntervalsOfSuccessStartEvent = 0;
            NumOfIntervalsOfSuccessEndEvent = 0;

            NumOfIntervalsOfSuccessCancelEventList = new List<int>();

            TotalNumOfIntervalsOfEvent = 0;
            NumOfValidIntervalsOfEvent = 0;
            NumOfValidSamplesInLowRes = 0;

            PreMsrSyncIntervalInTicks = long.MinValue;
            // Only RVC and Oscillation get their extra state; for other engines these stay null,
            // so ClearFieldsBetweenNotSequenceCalc guards each by engine type before use.
            switch (SubEngineType)
            {
                case SubEngineEnum.RVC:
                    RVCObservationWindowStatistics = new RVCObservationWindow();
                    break;
                case SubEngineEnum.Oscillation:
                    OscillationDetails = new OscillationDetailsInfo();
                    break;
            }
            ConfigurationsIEEE519Individual = null;

            IsWaitingForStabilizationMode = false;

            IsEventAlreadyCanceled = false;
            IsEventCanceledNow = false;
            IsEventCanceledByLogicProtocolCondition = false;
        }


        /// <summary>
        /// Between sequential calcs only the state machine and per-stage details are reset; times,
        /// counters and extremes carry over so the search continues.
        /// </summary>
        public void ClearFieldsBetweenSequenceCalc()
        {
            // Calculation
            CalculationEventStateType = CalculationEventEnum.Idle;
            IsSearchStoppedByUser = false;
            PreMsrPrmIndex = 0;

            if (PreStartEventDetectionDetails != null)
            {
                PreStartEventDetectionDetails.ClearFieldsBetweenSequenceCalc();
            }
            if (StartEventDetectionDetails != null)
            {
                StartEventDetectionDetails.ClearFieldsBetweenSequenceCalc();
            }
            if (EndEventDetectionDetails != null)
            {
                EndEventDetectionDetails.ClearFieldsBetweenSequenceCalc();
            }
            if (CancelDetectionDetailsList != null)
            {
                foreach (CancelDetectionDetails cancelDetectionDetails in CancelDetectionDetailsList)
                {
                    cancelDetectionDetails.ClearFieldsBetweenSequenceCalc();
                }
            }
        }

        /// <summary>
        /// Full reset before an independent search. Unlike InitilaizeClass it keeps the lists and
        /// zeroes them in place, so the cancel counter list keeps its length.
        /// </summary>
        public void ClearFieldsBetweenNotSequenceCalc()
        {
            // Events rules settings 
            IsNeedToInitiateCalculationEvent = true;
            IsSearchContinuos = false;
            StartSearchTime = PQZDateTime.MaxValue;

            TotalNumOfContinuousEvents = 0;
            ChunkFirstEventStartTime = PQZDateTime.MinValue;
            NumberOfRepeatedAboveMaxEventsPerMinute = 0;
            PQEventList.Clear();

            // Events calc
            PreEventStartTime = 0;
            SearchEventEndTime = 0;
            EventStartTime = long.MinValue;
            EventEndTime = long.MinValue;
            StartTimeToSearchEndEvent = long.MinValue;
            EventFinalEndOrCancelTime = long.MinValue;
            EndTimeOfFinalSample = PQZDateTime.MinValue.TicksTelroLor;
            EndTimeOfHighResolution = long.MinValue;
            
            SamplesSumAfterSuccess = double.NaN;
            EventValueInMaxDiffAfterSuccess = 0d;
            RefValueInMaxDiffAfterSuccess = 0d;
            SampleAndRefMaxDiffAfterSuccess = double.NaN;
            ConfigurationValInMaxDiffAfterSuccess = 0;
            
            PreMsrPrmIndex = 0;
            CurrentUsedConfigurationVal = 0;
            // MaxValue means no sample from a previous chunk exists yet.
            StartTimeOfLastSampleInLastChunk = long.MaxValue;
            StartTimeOfLastSampleInLastChunkRef = long.MaxValue;
            IsSearchStoppedByUser = false;
            CalculationEventStateType = CalculationEventEnum.Idle;
            
            NumOfIntervalsOfSuccessPreStartEvent = 0;
            NumOfIntervalsOfSuccessStartEvent = 0;
            NumOfIntervalsOfSuccessEndEvent = 0;
            // Counters are zeroed, not removed, so indexes stay aligned with the cancel rules.
            for (int i = 0; i < NumOfIntervalsOfSuccessCancelEventList.Count; i++)
            {
                NumOfIntervalsOfSuccessCancelEventList[i] = 0;
            }
            TotalNumOfIntervalsOfEvent = 0;
            NumOfValidIntervalsOfEvent = 0;

            IsWaitingForStabilizationMode = false;

            IsEventAlreadyCanceled = false;
            IsEventCanceledNow = false;
            IsEventCanceledByLogicProtocolCondition = false;

            IsNeedToStoreStateForNextRecord = false;
            CalculationEventStateTypeFromLastCalc = CalculationEventEnum.Idle;

            NumOfValidSamplesInLowRes = 0;
            EndTimeHighResToContinueWithSequenceSearch = long.MinValue;

            // Must run before the detail objects are set to null below, or their averaging
            // parameters would not be cleared.
            ClearAvgPrm();

            // RVCObservationWindowStatistics and OscillationDetails exist only for their own
            // engine type, so the check avoids a null dereference.
            if (SubEngineType == SubEngineEnum.RVC)
            {
                RVCObservationWindowStatistics.ClearFieldsBetweenNotSequenceCalc();
            }
            if (SubEngineType == SubEngineEnum.Oscillation)
            {
                OscillationDetails.ClearFieldsBetweenNotSequenceCalc();
            }

            // Stage details are dropped and must be rebuilt before the next detection; the Clear
            // methods skip them while null.
            PreStartEventDetectionDetails = null;
            StartEventDetectionDetails = null;
            EndEventDetectionDetails = null;
            CancelDetectionDetailsList = null;
        }

        /// <summary>
        /// Releases the data containers and low-resolution details from the previous calc but keeps
        /// counters and times.
        /// </summary>
        public void ClearFieldsBeforeNextCalc() 
        {
            // Events calc
            if (PreStartEventDetectionDetails != null)
            {
                PreStartEventDetectionDetails.ClearFieldsBeforeNextCalc();
            }
            if (StartEventDetectionDetails != null)
            {
                StartEventDetectionDetails.ClearFieldsBeforeNextCalc();
            }
            if (EndEventDetectionDetails != null)
            {
                EndEventDetectionDetails.ClearFieldsBeforeNextCalc();
            }
            if (CancelDetectionDetailsList != null)
            {
                foreach (CancelDetectionDetails cancelDetectionDetails in CancelDetectionDetailsList)
                {
                    cancelDetectionDetails.ClearFieldsBeforeNextCalc();
                }
            }
            EndEventInLowResDetectionDetails = null;
            MaximumEventDuration = long.MinValue;
            MinimumEventDuration = long.MinValue;
            NumOfValidSamplesInLowRes = 0;
            ConfigurationsIEEE519Individual = null;
            CancelDetectionDetailsInLowResList = null;
            ParameterDataContainerInEndEventLowRes = null;
            refParameterDataContainerInEndEventLowRes = null;
            
            ParameterDataContainer = null;
            refPrmAndTimeRangeInLowRes = null;
            prmDataAndTimeRangeInHighRes = null;
            refPrmDataAndTimeRangeInHighRes = null;
        }

        /// <summary>
        /// PreStartEventDetectionDetails is not included; only start, end and cancel details keep
        /// averaging parameters.
        /// </summary>
        public void ClearAvgPrm()
        {
            if (StartEventDetectionDetails != null)
            {
                StartEventDetectionDetails.ClearAvgPrm();
            }
            if (EndEventDetectionDetails != null)
            {
                EndEventDetectionDetails.ClearAvgPrm();
            }
            if (CancelDetectionDetailsList != null)
            {
                foreach (CancelDetectionDetails cancelDetectionDetails in CancelDetectionDetailsList)
                {
                    cancelDetectionDetails.ClearAvgPrm();
                }
            }
        }

        /// <summary>
        /// State carries to the next record when the last calc was searching for end or cancel, or
        /// when any start interval already succeeded.
        /// </summary>
        public void StoreStateIfNeeded()
        {
            if (CalculationEventStateTypeFromLastCalc == CalculationEventEnum.SearchEndOrCancel ||
                (NumOfIntervalsOfSuccessStartEvent > 0)) // if start is changed we need to store state!
            {
                IsNeedToStoreStateForNextRecord = true;
                // A start in progress takes priority: the carried state becomes SearchStart even
                // if the last calc was SearchEndOrCancel.
                if(NumOfIntervalsOfSuccessStartEvent > 0) //If is already turned to true - it is because of start is changed 
                {
                    CalculationEventStateTypeFromLastCalc = CalculationEventEnum.SearchStart;
                }
                // The current state restarts at Idle; the carried state is kept in
                // CalculationEventStateTypeFromLastCalc.
                CalculationEventStateType = CalculationEventEnum.Idle; //Reset current state if record change because of the hight resultion
            }
        }
        /// <summary>
        /// Success counters are cleared only when no state is carried to the next record, so a
        /// partly matched event keeps its interval counts. The pre-start counter is never cleared
        /// here.
        /// </summary>
        public void ClearNumberOfSuccessInEventsDetectionIfNeeded()
        {
            if (IsNeedToStoreStateForNextRecord == false)
            {
                NumOfIntervalsOfSuccessStartEvent = 0;
                NumOfIntervalsOfSuccessEndEvent = 0;
                for (int i = 0; i < NumOfIntervalsOfSuccessCancelEventList.Count; i++)
                {
                    NumOfIntervalsOfSuccessCancelEventList[i] = 0;
                }
            }
        }
    }
}
