/*
 * Groups measurement parameters by synchronisation interval. MeasurementsParamsInTimeInterval
 * holds a dictionary from each IntervalSynchronized value to its parameter list, created empty.
 * HistoricalDataGeneratorUtility takes a SolsaVel component, and when asked for all intervals it
 * first passes the component with DoublePeriod to SetTimeIntervalParameters.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.Components;
using System.Collections.Generic;

namespace FENROBEX.Server.Managers.DataFetcher
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
  public class HistoricalDataGeneratorUtility
  {
    public void SetTimeIntervalParameters(SolsaVel comp, IntervalSynchronized timeInterval)
    {
    }

    public List<MeasurementParameterBase> GetAllParametersInAllIntervals(SolsaVel comp)
    {
      SetTimeIntervalParameters(comp, IntervalSynchronized.DoublePeriod);
      return null;
    }

    public List<MeasurementParameterBase> GetParametersInTimeInterval(SolsaVel comp, IntervalSynchronized timeInterval)
    {
      return null;
    }
  }

  /// <summary>
  /// The dictionary maps each synchronisation interval to its measurement parameters. The setter
  /// replaces the whole map.
  /// </summary>
  public class MeasurementsParamsInTimeInterval
  {
    public MeasurementsParamsInTimeInterval()
    {
      // The map starts empty rather than null, so a new instance can be looked up without a null
      // check unless the setter is later given null.
      _intervalTimeToParamterListDictionary = new Dictionary<IntervalSynchronized, List<MeasurementParameterBase>>();
    }
    private Dictionary<IntervalSynchronized, List<MeasurementParameterBase>> _intervalTimeToParamterListDictionary;
    public Dictionary<IntervalSynchronized, List<MeasurementParameterBase>> IntervalTimeToParamterListDictionary
    {
      get
      {
        return _intervalTimeToParamterListDictionary;
      }
      set
      {
        // Keeps the given reference itself, so later changes made through the caller's dictionary
        // show through this property.
        _intervalTimeToParamterListDictionary = value;
      }
    }
  }
}
