using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.Managers.DataFetcher
{
  /// <summary>
  /// Turns running energy counter readings into per-interval differences, keyed by parameter. The
  /// last reading of each parameter is kept between calls, and the lock serialises updates to it.
  /// </summary>
  public class CalcEnergyHistoricalData
  {
    private Dictionary<MeasurementParameterBase, Tuple<long, float>> _lastEnergySample;
    private object _lock;

    //Start time refers to the last value

    public CalcEnergyHistoricalData()
    {
      _lastEnergySample = new Dictionary<MeasurementParameterBase, Tuple<long, float>>();
      _lock = new object();
    }

    //Sample values include values from net & feeders, energy only prms
    public bool UpdateSampleValue(Dictionary<MeasurementParameterBase, float> newSampleValues, long timeStamp,
      out Dictionary<MeasurementParameterBase, float> newHistoricalEnergyData, out long startTime, out long endTime)
    {
      lock (_lock)
      {
        newHistoricalEnergyData = new Dictionary<MeasurementParameterBase, float>();
        startTime = long.MinValue;
        endTime = long.MinValue;
        bool resVal = false;

        //Limit time stamps to a future of 10 years only (for test purpose for C# new version),
        //C# delta implementation supports long with timestamps future of 29,227 years
        if (timeStamp > PQZDateTime.UtcNowTelroLor.AddYears(10).TicksTelroLor)
        {
          return false;
        }

        foreach (var sampleValue in newSampleValues)
        {
          // The first reading of a parameter only seeds the store, so it produces no output.
          if (_lastEnergySample.TryGetValue(sampleValue.Key, out var oldEntry))
          {
            var valDiff = sampleValue.Value - oldEntry.Item2;
            // An unchanged counter adds no entry, but its stored reading and time still move
            // forward below.
            if (valDiff == 0)
            {
              continue;
            }

            // For example, a stored value of 120.5 and a new value of 123.0 give 2.5.
            newHistoricalEnergyData[sampleValue.Key] = valDiff;
            // startTime and endTime are shared by all output entries, and the last changed
            // parameter decides them. They stay long.MinValue when the method returns false.
            startTime = oldEntry.Item1;
            endTime = timeStamp;

            resVal = true;
          }

          _lastEnergySample[sampleValue.Key] = new Tuple<long, float>(timeStamp, sampleValue.Value);
        }

        return resVal;
      }
    }
  }
}
