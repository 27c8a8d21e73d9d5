/*
 * Describes one configuration fetch: its start time and kind, the enabled channels, feeders and
 * networks, and the configurations found per date. Only the start time and kind are set by the
 * constructor; the collections stay null until assigned.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using TelroLor;
using System.Collections.Generic;

namespace FENROBEX.Server.Managers.DataFetcher
{
  public class FetchConfsInfo
  {
    //Key start time is a raw start time...by default is 0         
    public Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> DateToConfsAndVals;

    public long FetchStartTime { get; set; }

    public FetchConfEnum FetchConf { get; set; }

    public HashSet<uint> EnabledCh { get; set; }

    public HashSet<uint> EnabledFeeders { get; set; }

    public HashSet<uint> EnabledNetworks { get; set; }

    public uint NumOfConfsTillNow { get; set; }

    public List<ConfigurationParameterBase> ConfBaseList { get; set; }

    public FetchConfsInfo(long fetchStartTime, FetchConfEnum fetchConf)
    {
      FetchStartTime = fetchStartTime;
      FetchConf = fetchConf;
    }

    /// <summary>
    /// Two instances match when FetchStartTime and FetchConf are equal. The dictionary, the enabled
    /// sets, the count and the list are ignored, so instances with different contents still count
    /// as equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      if ((obj == null) || !(obj is FetchConfsInfo))
      {
        return false;
      }
      else
      {
        FetchConfsInfo times = (obj as FetchConfsInfo);
        if (times.FetchStartTime == this.FetchStartTime && times.FetchConf == this.FetchConf)
        {
          return true;
        }
        else
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Hashes on the start time alone. This stays consistent with Equals, since equal instances
    /// share a start time; instances with the same start but a different FetchConf share a hash,
    /// and Equals tells them apart.
    /// </summary>
    public override int GetHashCode()
    {
      return FetchStartTime.GetHashCode();
    }
  }
}
