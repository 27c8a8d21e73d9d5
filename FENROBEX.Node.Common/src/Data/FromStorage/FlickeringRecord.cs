/*
 * Holds a flickering record read from storage: a time vector paired element by element with
 * flicker types, and one float series per phase, kept in a dictionary keyed by phase. The loader
 * must call SetTimeVector before SetFlickeringValues, because each phase's values are checked
 * against the length of the time vector held at that moment. With the constructor's empty lists,
 * only empty value lists are accepted. Readers ask Contains or IsPhaseExist before GetValues,
 * which throws SignalNotFoundExcpetion for a phase that was never set.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data.FromStorage
{
  public class FlickeringRecord : DataRecord, IDALFlickeringRecord
  {
    // Fields treated by the DataRreader
    private Dictionary<CodesPhase, FlickeringRecordSignal> _Signals;

    private List<long> _Time;
    private List<FlickeringType> _FlickeringType;

    public FlickeringRecord()
    {
      _Time = new List<long>(0);
      _FlickeringType = new List<FlickeringType>(0);
      _Signals = new Dictionary<CodesPhase, FlickeringRecordSignal>(3);
    }

    public bool Contains(CodesPhase Phase)
    {
      return _Signals.ContainsKey(Phase);
    }

    public List<long> Time
    {
      get
      {
        return _Time;
      }
    }

    public ICollection<FlickeringType> FlickeringType
    {
      get
      {
        // Wraps the list read-only, so callers cannot change the flicker types, whereas Time hands
        // out the live list.
        return _FlickeringType.AsReadOnly();
      }
    }

    public List<float> GetValues(FENROBEX.Server.Common.Data.Codes.CodesPhase Phase)
    {
      FlickeringRecordSignal sig;
      if (!_Signals.TryGetValue(Phase, out sig))
        throw new SignalNotFoundExcpetion(Phase.ToString());
      return sig.Data;
    }

    public bool IsPhaseExist(FENROBEX.Server.Common.Data.Codes.CodesPhase Phase)
    {
      return _Signals.ContainsKey(Phase);
    }

    void IDALFlickeringRecord.SetFlickeringValues(FENROBEX.Server.Common.Data.Codes.CodesPhase Phase, List<float> Values)
    {
      if (Values == null)
        throw new ArgumentNullException("Values");
      if (_Time.Count != Values.Count)
        throw new ArgumentException("The values vector length is different then the time vector", "Values");
      FlickeringRecordSignal sig = new FlickeringRecordSignal(Phase, Values);
      // Dictionary.Add throws ArgumentException if the same phase is set twice.
      _Signals.Add(Phase, sig);
    }

    void IDALFlickeringRecord.SetTimeVector(List<long> Time, List<FENROBEX.Server.Common.Data.Enums.FlickeringType> FlickeringType)
    {
      if (Time == null)
        throw new ArgumentNullException("Time");
      if (FlickeringType == null)
        throw new ArgumentNullException("prmFlickeringType");
      if (Time.Count != FlickeringType.Count)
        throw new ArgumentException("The  start time and the FlickeringType vectors are not of the same size");
      // Keeps the caller's lists by reference, and does not recheck the phases already stored
      // against the new length.
      _Time = Time;
      _FlickeringType = FlickeringType;
    }


    class FlickeringRecordSignal
    {
      private CodesPhase _Phase;
      private List<float> _Data;

      internal FlickeringRecordSignal(CodesPhase Phase, List<float> Data)
      {
        if (Data == null)
          throw new ArgumentNullException("Data");
        _Phase = Phase;
        _Data = Data;
      }

      public CodesPhase Parameter
      {
        get
        {
          return _Phase;
        }
      }

      public List<float> Data
      {
        get
        {
          return _Data;
        }
      }
    }
  }


}
