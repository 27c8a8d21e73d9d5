/*
 * Holds the state of one refetch of historical data: whether refetch mode is on, the groups and
 * calculation bases involved, and the refetch end time in ticks.
 */
using FENROBEX.Data.Measurements.Enums;
using System.Collections.Generic;

namespace FENROBEX.Server.Managers.DataFetcher
{
  public class DataRefetchHistoricalInfo
  {
    internal bool IsRefetchMode { get; set; }

    internal List<Group> MsrPrmGroupList { get; set; }

    internal List<CalculationBase> MsrPrmCalcBaseList { get; set; }

    internal long RefetchEndTimeInTicks { get; set; }

    internal byte CalcGroupNum { get; set; }

    public DataRefetchHistoricalInfo()
    {
      IsRefetchMode = false;
    }
  }
}
