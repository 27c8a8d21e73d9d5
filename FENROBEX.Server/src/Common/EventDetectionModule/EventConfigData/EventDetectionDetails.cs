using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.EventDetectionModule.EventConfigData
{
  /// <summary>
  /// Information about the oscillation parameter calc
  /// </summary>
  public class OscillationDetailsInfo
  {
    /// <summary>
    /// Window Duration, us
    /// </summary>
    public long OscillationWindowDuration { get; set; }
    /// <summary>
    /// Max value of the previous low res
    /// </summary>
    public float LowResPreviousMax { get; set; }
    /// <summary>
    /// Min value of the previous low res
    /// </summary>
    public float LowResPreviousMin { get; set; }
    /// <summary>
    /// Current extermum val 
    /// (If calculation is in mode of isDeviationAUnit, then it is the deviation value)
    /// </summary>
    public float CurExtermumVal { get; set; }
    /// <summary>
    /// Current extermum time 
    /// </summary>
    public long CurExtermumTime { get; set; }
    /// <summary>
    /// The Current number of sample without Nan
    /// </summary>
    public int NumOfSamplesWithoutNan { get; set; }
    /// <summary>
    /// Number of samples should be in the window
    /// </summary>
    public long NumOfSamplesDefinedInWindow { get; set; }
    /// <summary>
    /// A list of all samples in window
    /// </summary>
    public List<float> SamplesInWindowList { get; set; }
    /// <summary>
    /// the time for each sample in the list (Temp for debug)
    /// </summary>
    public List<long> SamplesTimeInWindowList { get; set; }
    /// <summary>
    /// Max value of the window
    /// </summary>
    public float MaxValInWindow { get; set; }
    /// <summary>
    /// Min value of the window
    /// </summary>
    public float MinValInWindow { get; set; }
    /// <summary>
    /// A list of the extermum point (Max or Min)
    /// </summary>
    public List<Oscillation.ExtermumPointInfo> ExtermumPoints { get; set; }
    /// <summary>
    /// Search type Nom / Max / Average
    /// </summary>
    public ExtermumSearchEnum ExtermumSearchType { get; set; }
    /// <summary>
    /// Initialize the class
    /// </summary>
    public OscillationDetailsInfo()
    {
      // The window and event clears run first; the fields they leave alone (window size, duration,
      // previous low-res extremes) are then set to their unknown sentinels here.
      ClearWindowStatistics();
      ClearOscillationEventStatistics();
      // long.MinValue marks the window size as not yet known, so it must be set before any window
      // is filled; the clear methods above do not touch it.
      NumOfSamplesDefinedInWindow = long.MinValue;
      OscillationWindowDuration = long.MinValue;
      // Previous low-res max starts at float.MinValue and min at float.MaxValue, so the first real
      // sample replaces both on comparison.
      LowResPreviousMax = float.MinValue;
      LowResPreviousMin = float.MaxValue;
    }
    /// <summary>
    /// Clear all fields that need to be cleared between calculation of not sequence measurements
    /// </summary>
    public void ClearFieldsBetweenNotSequenceCalc()
    {
      // Same steps as the constructor, so a non-sequence calculation starts from the exact state
      // of a fresh instance.
      ClearWindowStatistics();
      ClearOscillationEventStatistics();
      NumOfSamplesDefinedInWindow = long.MinValue;
      OscillationWindowDuration = long.MinValue;
      LowResPreviousMax = float.MinValue;
      LowResPreviousMin = float.MaxValue;
    }
    /// <summary>
    /// Clear all fields that need to be cleared to start the window calc from the edges
    /// </summary>
    public void ClearWindowStatistics()
    {
      // Inverted extremes: any finite sample is greater than float.MinValue and less than
      // float.MaxValue, so the first sample sets both; an empty window keeps these sentinels.
      MaxValInWindow = float.MinValue;
      MinValInWindow = float.MaxValue;
      // New lists are allocated, not cleared, so a list handed out before this call keeps its old
      // contents.
      SamplesTimeInWindowList = new List<long>();
      SamplesInWindowList = new List<float>();
      NumOfSamplesWithoutNan = 0;
    }
    /// <summary>
    /// Clear all fields that need to be cleared to start the window calc from the edges
    /// </summary>
    public void ClearOscillationEventStatistics()
    {
      // Zero here is a reset value, not a sentinel; callers cannot tell a real extremum of 0 at
      // time 0 from a cleared one.
      CurExtermumVal = 0;
      CurExtermumTime = 0;
      // Extremum points are rebuilt only by this method, not by ClearWindowStatistics, so they
      // survive a window restart.
      ExtermumPoints = new List<Oscillation.ExtermumPointInfo>();
    }
  }
  /// <summary>
  /// Information about the rapid voltage change (RVC) parameter calc
  /// </summary>
  public class RVCObservationWindow
  {
    /// <summary>
    /// Num of samples to ignore from step 5 before starting step 6, bug #67344
    /// </summary>
    public const int NUM_SAMPLES_TO_IGNORE_AFTER_CANCEL = 10;
    /// <summary>
    /// The sum of all samples in window
    /// </summary>
    public float SamplesSum { get; set; }
    /// <summary>
    /// The Current number of sample without Nan
    /// </summary>
    public int NumOfSamplesWithoutNan { get; set; }
    /// <summary>
    /// Number of samples should be in the window
    /// </summary>
    public long NumOfSamplesDefinedInWindow { get; set; }
    /// <summary>
    /// A list of all samples in window
    /// </summary>
    public List<float> SamplesInWindowList { get; set; }
    /// <summary>
    /// Max value of the window
    /// </summary>
    public float MaxValInWindow { get; set; }
    /// <summary>
    /// Min value of the window
    /// </summary>
    public float MinValInWindow { get; set; }
    /// <summary>
    /// Max value inside the event step 2
    /// </summary>
    public float MaxValDuringEvent { get; set; }
    /// <summary>
    /// Min value inside the event step 3
    /// </summary>
    public float MinValDuringEvent { get; set; }
    /// <summary>
    /// UFSS from Edition 2
    /// </summary>
    public float UFSS { get; set; }
    /// <summary>
    /// USSS from Edition 2
    /// </summary>
    public float USSS { get; set; }
    /// <summary>
    /// Max value from the success point till the end of the event step 4
    /// </summary>
    public float MaxValDuringEventAfterSuccess { get; set; }
    /// <summary>
    /// Min value from the success point till the end of the event step 5
    /// </summary>
    public float MinValDuringEventAfterSuccess { get; set; }
    /// <summary>
    /// Initialize the class
    /// </summary>
    public RVCObservationWindow()
    {
      // Window and event statistics are cleared independently; the window size is reset only here
      // and in ClearFieldsBetweenNotSequenceCalc.
      ClearWindowStatistics();
      ClearRVCEventStatistics();
      NumOfSamplesDefinedInWindow = long.MinValue;
    }
    /// <summary>
    /// Clear all fields that need to be cleared between calculation of not sequence measurements
    /// </summary>
    public void ClearFieldsBetweenNotSequenceCalc()
    {
      ClearWindowStatistics();
      ClearRVCEventStatistics();
      NumOfSamplesDefinedInWindow = long.MinValue;
    }
    /// <summary>
    /// Clear all fields that need to be cleared to start the window calc from the edges
    /// </summary>
    public void ClearWindowStatistics()
    {
      // Sentinel extremes as in the oscillation window; the sum and count are reset together so an
      // average of sum over count starts from empty.
      MaxValInWindow = float.MinValue;
      MinValInWindow = float.MaxValue;
      SamplesInWindowList = new List<float>();
      SamplesSum = 0;
      NumOfSamplesWithoutNan = 0;
    }
    /// <summary>
    /// Clear all fields that need to be cleared to start the window calc from the edges
    /// </summary>
    public void ClearRVCEventStatistics()
    {
      // The after-success extremes use the same inverted sentinels, so the first sample after the
      // success point sets them.
      MaxValDuringEvent = float.MinValue;
      MinValDuringEvent = float.MaxValue;
      MaxValDuringEventAfterSuccess = float.MinValue;
      MinValDuringEventAfterSuccess = float.MaxValue;
      // UFSS and USSS reset to 0, not NaN, so an unset value still takes part in arithmetic.
      UFSS = 0;
      USSS = 0;
    }
  }
  /// <summary>
  /// Class to hold data that the event detection engine needs store for each calculation
  /// </summary>
  public class EventDetectionDetails
  {
    /// <summary>
    /// Is the confs initialize. If the actual FinalLimitList length isn't same as MsrParamConfList
    /// then we should recalculate the conf
    /// </summary>
    public bool IsEventDetectionDetailsInitialize { get; set; }
    /// <summary>
    /// Is deviation A exist
    /// </summary>
    public bool IsDeviationAExist { get; set; }
    /// <summary>
    /// Is deviation B exist (As we can't understand if A is upper or lower deviation, we need a flag for check if we should calculate it or not)
    /// </summary>
    public bool IsDeviationBExist { get; set; }
    /// <summary>
    /// Deviation A in ratio calc with formula: ratioVal + (1f - ratioVal) * (limitData - minLimit) / (maxLimit - minLimit);
    /// </summary>
    public float DeviationARatio { get; set; }
    /// <summary>
    /// Deviation B in ratio calc with formula: ratioVal - (1f - ratioVal) * (limitData - minLimit) / (maxLimit - minLimit);
    /// </summary>
    public float DeviationBRatio { get; set; }
    /// <summary>
    /// ConfAndDeviatioValA for unit changed like U-Swell its init at first so 
    /// we don't need to calc it with DeviationARatio and ConfVal
    /// </summary>
    public float ConfAndDeviatioValA { get; set; }
    /// <summary>
    /// ConfAndDeviatioValB for unit changed like U-Swell its init at first so 
    /// we don't need to calc it with DeviationBRatio and ConfVal
    /// </summary>
    public float ConfAndDeviatioValB { get; set; }
    /// <summary>
    /// Frequency nominal
    /// </summary>
    public float FrequencyNominal { get; set; }
    /// <summary>
    /// Holds the limit for each quantity to calculate with, in case the conf values are different for each quantity
    /// </summary>
    public List<float> FinalLimitList { get; set; }
    /// <summary>
    /// Holds the user defined limit value per event (from Process Output)
    /// </summary>
    public float UserDefinedVal { get; set; }
    /// <summary>
    /// Holds the current data from meas param conf model for configuration value
    /// </summary>
    public float CurConfVal { get; set; }
    /// <summary>
    /// Hold all meas param conf needed for calculation
    /// </summary>
    public List<float> MsrPrmConfList { get; set; }
    /// <summary>
    /// Holds the current data from meas param conf model for configuration value
    /// </summary>
    public List<long> ConfStartTimeList { get; set; }
    /// <summary>
    /// Holds the current data from meas param conf model for configuration value
    /// </summary>
    public List<long> ConfEndTimeList { get; set; }
    /// <summary>
    /// Did the avg calc come from cancel for avg not active event detection (Not haystack or cooper RVC)
    /// In this case we need to use the last limit instead of a new one.
    /// </summary>
    public bool IsSameAvgLikeCancel { get; set; }
    /// <summary>
    /// Holds the last N value for AVG calculations (True RMS)
    /// </summary>
    public List<float> LastValList { get; set; }
    /// <summary>
    /// The sum of all samples for avg calc
    /// </summary>
    public float SamplesSum { get; set; }
    /// <summary>
    /// Total number of samples (with or Without Nan)
    /// </summary>
    public int TotalNumOfSamples { get; set; }
    /// <summary>
    /// The Current number of sample without Nan
    /// </summary>
    public int NumOfSamplesWithoutNan { get; set; }
    /// <summary>
    /// Holds the last limit for each parameter 
    /// </summary>
    public float PreviousLimit { get; set; }
    /// <summary>
    /// Holds the start time of the last sample in the chunk behind the current hysteresis sample
    /// </summary>
    public long StartTimeOfLastSampleInLastChunk { get; set; }
    /// <summary>
    /// Holds the start time of the last sample in the chunk of the reference of the current hysteresis sample
    /// </summary>
    public long StartTimeOfLastSampleInLastChunkRef { get; set; }
    /// <summary>
    /// Holds the duration between samples
    /// </summary>
    public long IntervalBetweenSamplesDuration { get; set; }
    /// <summary>
    /// Holds the quantity set that need to calculate using the current low Res samples
    /// (Samples that come from chunks with resolution type low) 
    /// </summary>
    public HashSet<QuantityEnum> QuantitySetLowRes { get; set; }
    /// <summary>
    /// Holds the duration of the minimum event to report - based on biggest hysteresis for the event
    /// </summary>
    public long MinimumHysteresisDuration { get; set; }
    /// <summary>
    /// The parameter data and time range of the calculation
    /// </summary>
    public ParameterDataAndTimeRange<float> ParameterDataAndTimeRange { get; set; }
    /// <summary>
    /// The reference parameter data and time range of the calculation
    /// </summary>
    public ParameterDataAndTimeRange<float> ParameterDataAndTimeRangeRef { get; set; }
    /// <summary>
    /// Init class
    /// </summary>
    public EventDetectionDetails()
    {
      // NaN marks ratios, limits and configured values as unset; any arithmetic with an unset one
      // yields NaN rather than a false limit.
      IsEventDetectionDetailsInitialize = false;
      IsDeviationAExist = false;
      IsDeviationBExist = false;
      DeviationARatio = float.NaN;
      DeviationBRatio = float.NaN;
      ConfAndDeviatioValA = float.NaN;
      ConfAndDeviatioValB = float.NaN;
      FinalLimitList = new List<float>();
      IsSameAvgLikeCancel = false;
      LastValList = new List<float>();
      QuantitySetLowRes = new HashSet<QuantityEnum>();
      UserDefinedVal = float.NaN;
      CurConfVal = float.NaN;
      // The configuration lists start null, not empty, so a missing configuration is distinct from
      // one with no entries.
      MsrPrmConfList = null;
      ConfStartTimeList = null;
      ConfEndTimeList = null;
      SamplesSum = 0;
      TotalNumOfSamples = 0;
      NumOfSamplesWithoutNan = 0;
      PreviousLimit = float.NaN;
      // long.MaxValue here, but ClearFieldsBetweenNotSequenceCalc uses long.MinValue, so a reset
      // instance and a fresh one compare differently against a sample time.
      StartTimeOfLastSampleInLastChunk = long.MaxValue;
      StartTimeOfLastSampleInLastChunkRef = long.MaxValue;
      MinimumHysteresisDuration = long.MinValue;
      IntervalBetweenSamplesDuration = long.MinValue;
      ParameterDataAndTimeRange = null;
      ParameterDataAndTimeRangeRef = null;
    }
    /// <summary>
    /// Clear all variables that we don't need to store between sequence calculation
    /// </summary>
    public void ClearFieldsBetweenSequenceCalc()
    {
      // Sequence clear keeps the averaging buffer, previous limit, chunk times and deviation
      // values, so averaging continues across consecutive calculations.
      IsEventDetectionDetailsInitialize = false;
      // FinalLimitList is cleared in place rather than replaced, so every holder of this list sees
      // it emptied.
      FinalLimitList.Clear();
      UserDefinedVal = float.NaN;
      CurConfVal = float.NaN;
      MsrPrmConfList = null;
      ConfStartTimeList = null;
      ConfEndTimeList = null;
      IntervalBetweenSamplesDuration = long.MinValue;
    }
    /// <summary>
    /// Clear all variables that we don't need to store between calculation of not sequence (Steady State) measurements
    /// </summary>
    public void ClearFieldsBetweenNotSequenceCalc()
    {
      IsEventDetectionDetailsInitialize = false;
      FinalLimitList.Clear();
      UserDefinedVal = float.NaN;
      CurConfVal = float.NaN;
      MsrPrmConfList = null;
      ConfStartTimeList = null;
      ConfEndTimeList = null;
      IntervalBetweenSamplesDuration = long.MinValue;
      // Unlike a sequence clear, chunk times, the previous limit and the averaging buffer are
      // dropped, because non-sequence measurements do not continue the last one.
      StartTimeOfLastSampleInLastChunk = long.MinValue;
      StartTimeOfLastSampleInLastChunkRef = long.MinValue;
      PreviousLimit = float.NaN;
      ClearAvgPrm();
    }
    /// <summary>
    /// Clear all variables that we don't need to store between calculation
    /// </summary>
    public void ClearFieldsBeforeNextCalc()
    {
      IsEventDetectionDetailsInitialize = false;
      // Only this clear resets the precomputed deviation values and the data ranges; the other two
      // keep them.
      ConfAndDeviatioValA = float.NaN;
      ConfAndDeviatioValB = float.NaN;
      FinalLimitList.Clear();
      UserDefinedVal = float.NaN;
      CurConfVal = float.NaN;
      MsrPrmConfList = null;
      ConfStartTimeList = null;
      ConfEndTimeList = null;
      IntervalBetweenSamplesDuration = long.MinValue;
      MinimumHysteresisDuration = long.MinValue;
      ParameterDataAndTimeRange = null;
      ParameterDataAndTimeRangeRef = null;
    }
    /// <summary>
    /// Clear AVG Prm for AVG
    /// </summary>
    public void ClearAvgPrm()
    {
      // The buffer, sum and both counts are reset together so the running average never mixes old
      // and new samples.
      LastValList.Clear();
      SamplesSum = 0;
      TotalNumOfSamples = 0;
      NumOfSamplesWithoutNan = 0;
    }
  }
}
