/*
 * Holds the settings of a periodic historical fetch: the interval and synchronization, a position
 * within a numbered sequence of parts, and flags tracking refetch and pushed-file state. Equality
 * and hashing depend on the sync case, interval and sync mode, with the part number added when
 * either side is flagged as differing by part. UpdatePartNum advances through the parts and
 * IsLastPart tests the position, while ClearAfterFetchFinished resets the refetch state once a
 * fetch ends.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using TelroLor;

namespace FENROBEX.Server.Managers.DataFetcher
{
  public class FetchParametersInfo
  {
    public SyncCasesEnum SyncCase { get; set; }

    /// <summary>
    /// The setter is private, so only the constructors change this; the first constructor leaves it
    /// at SecondNone.
    /// </summary>
    public IntervalSynchronized IntervalSync { get; private set; } = IntervalSynchronized.SecondNone;

    public float FetchIntervalInSeconds { get; set; }

    /// <summary>
    /// Zero means no original interval was kept; GetFetchingInterval then falls back to
    /// FetchIntervalInSeconds.
    /// </summary>
    public float OriginalFetchIntervalInSeconds { get; set; }

    public int PartNum { get; set; }

    public int TotalNumOfParts { get; set; }

    //period in which device db end time is close to Power Quality db relative end time
    public bool IsCloseToDBEndTime { get; set; }

    /// <summary>
    /// When this is true on either side of Equals, PartNum must also match, so parts of the same
    /// fetch compare as different.
    /// </summary>
    public bool IsInfoIsDifferentDueToPartNum { get; set; }

    public short NumOfRequestNearToDeviceDBEndTime { get; set; }

    internal long LastElectricalConfTime { get; set; }

    internal bool IsNeedToLoadPrms { get; set; }

    internal bool IsFinishedRefetch { get; set; }

    internal bool IsMarkFinishedRefetch { get; set; }

    internal bool IsNeedToAddOtherPrmsAsWell { get; set; }

    internal bool IsNeedToAskLastSampleAgain { get; set; }

    internal PQZDateTime PushedFileProcessedTime { get; set; }

    internal bool IsFileWasPushedSinceLastFetchHistoricalUpdate { get; set; }

    public FetchParametersInfo(float fetchIntervalInSeconds, SyncCasesEnum syncCase)
    {
      FetchIntervalInSeconds = fetchIntervalInSeconds;
      SyncCase = syncCase;
    }

    public FetchParametersInfo(float fetchIntervalInSeconds, float originalFetchInterval, SyncCasesEnum syncCase, IntervalSynchronized intervalSynchronized)
    {
      FetchIntervalInSeconds = fetchIntervalInSeconds;
      OriginalFetchIntervalInSeconds = originalFetchInterval;
      SyncCase = syncCase;
      IntervalSync = intervalSynchronized;
    }

    /// <summary>
    /// Copies the interval, sync, part position and refetch state. The near-end-time,
    /// part-difference, push and ask-again fields are not copied and start at their defaults.
    /// </summary>
    public FetchParametersInfo(FetchParametersInfo fetchParametersInfo)
    {
      FetchIntervalInSeconds = fetchParametersInfo.FetchIntervalInSeconds;
      OriginalFetchIntervalInSeconds = fetchParametersInfo.OriginalFetchIntervalInSeconds;
      SyncCase = fetchParametersInfo.SyncCase;
      TotalNumOfParts = fetchParametersInfo.TotalNumOfParts;
      PartNum = fetchParametersInfo.PartNum;
      IntervalSync = fetchParametersInfo.IntervalSync;
      LastElectricalConfTime = fetchParametersInfo.LastElectricalConfTime;
      IsNeedToLoadPrms = fetchParametersInfo.IsNeedToLoadPrms;
      IsFinishedRefetch = fetchParametersInfo.IsFinishedRefetch;
      IsMarkFinishedRefetch = fetchParametersInfo.IsMarkFinishedRefetch;
    }

    /// <summary>
    /// Resets only the refetch and electrical configuration state; the interval, sync and part
    /// position stay as they were.
    /// </summary>
    public void ClearAfterFetchFinished()
    {
      LastElectricalConfTime = 0;
      IsNeedToLoadPrms = false;
      IsMarkFinishedRefetch = false;
      IsFinishedRefetch = false;
    }

    public override bool Equals(object obj)
    {
      if ((obj == null) || !(obj is FetchParametersInfo))
      {
        return false;
      }
      else
      {
        FetchParametersInfo times = (obj as FetchParametersInfo);
        // The part number matters if either instance carries the flag, so the result does not
        // depend on which side calls Equals.
        if (this.IsInfoIsDifferentDueToPartNum || times.IsInfoIsDifferentDueToPartNum)
        {
          if (times.SyncCase == this.SyncCase && times.FetchIntervalInSeconds == this.FetchIntervalInSeconds &&
            times.IntervalSync == this.IntervalSync && this.PartNum == times.PartNum)
          {
            return true;
          }
          else
          {
            return false;
          }
        }
        else
        {
          if (times.SyncCase == this.SyncCase && times.FetchIntervalInSeconds == this.FetchIntervalInSeconds &&
            times.IntervalSync == this.IntervalSync)
          {
            return true;
          }
          else
          {
            return false;
          }
        }
      }
    }

    /// <summary>
    /// Uses the interval alone, which every equal pair shares, so equal instances get equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
      return FetchIntervalInSeconds.GetHashCode();
    }

    /// <summary>
    /// The interval and sync the fetched parameters are loaded with. With isOriginal the interval
    /// the fetch was configured with is given (when one was kept), else the current one.
    /// </summary>
    internal void GetFetchingInterval(bool isOriginal, out float intervalTag, out IntervalSynchronized intervalSync)
    {
      // For example, with isOriginal true and OriginalFetchIntervalInSeconds 0, the current
      // FetchIntervalInSeconds is returned.
      intervalTag = isOriginal && OriginalFetchIntervalInSeconds != 0 ? OriginalFetchIntervalInSeconds : FetchIntervalInSeconds;
      intervalSync = IntervalSync;
    }

    public bool IsLastPart()
    {
      // PartNum counts from 0. With TotalNumOfParts 3, PartNum 2 gives 3 >= 3, which is the last
      // part; with 0 or 1 parts, every position counts as last.
      if (PartNum + 1 >= TotalNumOfParts)
      {
        return true;
      }
      return false;
    }

    public void UpdatePartNum()
    {
      // Wraps around after the last part: with 3 parts, PartNum steps 0, 1, 2, 0.
      if (PartNum + 1 >= TotalNumOfParts)
      {
        PartNum = 0;
      }
      else
      {
        ++PartNum;
      }
    }
  }
}
