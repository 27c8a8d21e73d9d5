/*
 * Stores harmonic data run-length encoded as consecutive triples of count, first value and second
 * value, where count is the number of cycles that share those two values. Cycles sums the counts
 * lazily and caches the total. Join concatenates two encodings and merges equal runs at the seam.
 * Clone with a range cuts out a window of cycles through SubArray. The __Flat methods expand the
 * runs back to one value pair per cycle, optionally scaled by a nominal value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Node.Common.Data
{
  public class Harmonic : ICloneable
  {
    private UInt16[] _Data;
    /// <summary>
    /// Cached cycle total; -1 means it is not yet computed, and the Data setter resets it so a new
    /// array is summed again.
    /// </summary>
    private int _Cycles;

    public Harmonic()
    {
      _Cycles = -1;
    }

    public Harmonic(int Cycles)
      : this()
    {
      _Data = new UInt16[3];
      // Counts above UInt16.MaxValue are clamped, so Harmonic(70000) holds the single run [65535,
      // 0, 0].
      if (Cycles > UInt16.MaxValue)
        _Data[0] = UInt16.MaxValue;
      else
        _Data[0] = (UInt16)Cycles;
      _Data[1] = 0;
      _Data[2] = 0;
    }

    public Harmonic(UInt16[] HarmonicData)
      : this()
    {
      _Data = new UInt16[HarmonicData.Length];
      // Copies the array, so later changes to the caller's array do not reach this instance.
      Array.Copy(HarmonicData, 0, _Data, 0, HarmonicData.Length);
    }

    #region ICloneable Members

    public object Clone()
    {
      Harmonic newHarmonic = new Harmonic(_Data);
      return newHarmonic;
    }

    public object Clone(int StartCyc, int CycNum)
    {
      UInt16[] subDat = SubArray(StartCyc, CycNum);

      Harmonic tam = new Harmonic();
      tam.Data = subDat;

      return tam;
    }

    #endregion ICloneable Members

    public static Harmonic Join(Harmonic A, Harmonic B)
    {
      Harmonic newHarmonic = new Harmonic();

      // check if can unify
      if (A._Data[A._Data.Length - 2] == B._Data[1] && A._Data[A._Data.Length - 1] == B._Data[2]
        && A._Data[A._Data.Length - 3] + B._Data[0] <= UInt16.MaxValue)
      {
        // When A's last values equal B's first values, the runs merge: B's first count is added to
        // A's last count, and one triple is dropped. For example, [5,1,2]+[3,1,2] gives [8,1,2].
        // Runs merge only when the summed count fits in a UInt16.
        newHarmonic._Data = new ushort[A._Data.Length + B._Data.Length - 3];
        Array.Copy(A._Data, 0, newHarmonic._Data, 0, A._Data.Length);
        newHarmonic._Data[A._Data.Length - 3] += B._Data[0];
        // B's first triple was folded into A's last count, so copying starts at B's second triple.
        Array.Copy(B._Data, 3, newHarmonic._Data, A._Data.Length, B._Data.Length - 3);
      }
      else
      {
        // With no merge, the triples of A are followed by all triples of B, so the lengths add.
        newHarmonic._Data = new ushort[A._Data.Length + B._Data.Length];
        Array.Copy(A._Data, 0, newHarmonic._Data, 0, A._Data.Length);
        Array.Copy(B._Data, 0, newHarmonic._Data, A._Data.Length, B._Data.Length);
      }

      return newHarmonic;
    }

    public Harmonic Join(Harmonic Harm)
    {
      return Join(this, Harm);
    }

    public ushort[] Data
    {
      get
      {
        return _Data;
      }
      set
      {
        _Data = value;
        _Cycles = -1;
      }
    }

    public int Cycles
    {
      get
      {
        if (_Cycles == -1)
        {
          _Cycles = 0;
          // Steps by three so that only counts are summed; for example, [5,1,2,3,4,6] gives 8.
          for (int i = 0; i < _Data.Length; i += 3)
          {
            _Cycles += _Data[i];
          }
        }
        return _Cycles;
      }
    }

    private UInt16[] SubArray(int StartCyc, int CycNum)
    {
      UInt16 indx = 0;
      // StartCyc is 1-based. cycCurIndx holds the cumulative cycle count at the end of the current
      // run, and StartCyc must not exceed the total or the index runs past the array.
      int cycCurIndx = _Data[indx];
      bool foundStart = false;
      while (!foundStart)
      {
        if (cycCurIndx >= StartCyc)
          foundStart = true;
        else
        {
          indx += 3;
          cycCurIndx += _Data[indx];
        }
      }

      // Cycles left in the found run from StartCyc on; with runs [5,a,b,3,c,d], StartCyc 4 gives
      // 5-4+1 = 2.
      UInt16 currentNewHarmonicCyc = (UInt16)(cycCurIndx - StartCyc + 1);
      List<ushort> vec = new List<ushort>();

      // Emits whole remainders of runs until CycNum fits in the current run; continuing the
      // example with CycNum 3 yields [2,a,b,1,c,d]. If the last run is used up first, the loop
      // stops and the result holds fewer cycles than asked.
      while (CycNum != 0)
      {
        if (CycNum > currentNewHarmonicCyc)
        {
          vec.Add(currentNewHarmonicCyc);
          vec.Add(_Data[indx + 1]);
          vec.Add(_Data[indx + 2]);
          CycNum -= currentNewHarmonicCyc;
          if (indx != Data.Length - 3)
            indx += 3;
          else
            CycNum = 0;
          currentNewHarmonicCyc = _Data[indx];
        }
        else
        {
          vec.Add((UInt16)CycNum);
          vec.Add(_Data[indx + 1]);
          vec.Add(_Data[indx + 2]);
          CycNum = 0;
        }
      }

      return vec.ToArray();
    }

    #region Debug
    public void Check(int CycNumber)
    {
      UInt16 nCycCount = 0;
      for (UInt32 i = 0; i < _Data.Length; i += 3)
      {
        // The total is kept in a UInt16, so counts summing past 65535 wrap before the comparison.
        nCycCount += _Data[i];
      }

      if (nCycCount != CycNumber)
        throw new Exception("Bad");
    }

    public void ScreenDump()
    {
      for (int i = 0; i < _Data.Length; i += 3)
      {
        Console.WriteLine(_Data[i].ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + _Data[i + 1].ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + _Data[i + 2].ToString(System.Globalization.CultureInfo.InvariantCulture));
      }
    }
    #endregion

    public UInt16[] __Flat()
    {
      UInt32 cnt = 0;
      for (UInt32 i = 0; i < _Data.Length; i += 3)
      {
        cnt += _Data[i];
      }
      return __Flat(cnt);
    }

    public UInt16[] __Flat(UInt32 CycNum)
    {
      // Two output values per cycle, so [2,7,9] becomes [7,9,7,9]. CycNum must be at least the sum
      // of counts; a larger value leaves trailing zeros.
      UInt16[] ret = new UInt16[CycNum * 2];
      UInt32 oi = 0;
      for (UInt32 i = 0; i < _Data.Length; i += 3)
      {
        for (UInt16 j = 0; j < _Data[i]; j++)
        {
          ret[oi] = _Data[i + 1];
          oi++;
          ret[oi] = _Data[i + 2];
          oi++;
        }
      }
      return ret;
    }

    /// <summary>
    /// Used only for debugging. Flatten compressed harmonic vectors to values vectors. 
    /// Nominal Voltage value must be within range 1-2^15
    /// </summary>
    /// <param name="Nominal"></param>
    /// <returns></returns>
    public float[] __FlatConverted511(double Nominal)
    {
      UInt32 cnt = 0;
      for (UInt32 i = 0; i < _Data.Length; i += 3)
      {
        cnt += _Data[i];
      }
      return __FlatConverted511(cnt, Nominal);
    }

    /// <summary>
    /// Used only for debugging. Flatten compressed harmonic vectors to values vectors. 
    /// Nominal Voltage value must be within range 1-2^15
    /// </summary>
    /// <param name="Nominal"></param>
    /// <returns></returns>
    public float[] __FlatConverted511(UInt32 CycNum, double Nominal)
    {
      float[] ret = new float[CycNum * 2];
      UInt32 oi = 0;
      for (UInt32 i = 0; i < _Data.Length; i += 3)
      {
        // Each run's two values are converted and scaled by Nominal once, then repeated for every
        // cycle of the run.
        float curN1 = Server.Common.FENROBEXConverters.Convert511ToFloat(_Data[i + 1]) * (float)Nominal;
        float curN2 = Server.Common.FENROBEXConverters.Convert511ToFloat(_Data[i + 2]) * (float)Nominal;
        for (UInt16 j = 0; j < _Data[i]; j++)
        {
          ret[oi] = curN1;
          oi++;
          ret[oi] = curN2;
          oi++;
        }
      }
      return ret;
    }

    /// <summary>
    /// Only for testing. Generate a random harmonic vector.
    /// </summary>
    /// <param name="NumberOfCycles"></param>
    /// <returns></returns>
    public static Harmonic __GenerateRandomHarmonic(int NumberOfCycles)
    {
      Harmonic ret = new Harmonic();
      Random rnd = new Random((int)DateTime.Now.Ticks);
      // Cycles is preset rather than summed. Run lengths are drawn from 1 to NumberOfCycles/2 and
      // cut to the cycles still left, so the counts add up to exactly NumberOfCycles. Values take
      // the low 16 bits of random ints.
      ret._Cycles = NumberOfCycles;
      List<UInt16> vector = new List<UInt16>();
      int qq = NumberOfCycles;
      while (qq > 0)
      {
        int ctemp = NumberOfCycles / 2;
        int curCycNum = rnd.Next(ctemp) + 1;
        if (curCycNum > UInt16.MaxValue)
          curCycNum = UInt16.MaxValue;
        if (curCycNum > qq)
          curCycNum = qq;
        vector.Add((UInt16)curCycNum);
        vector.Add((UInt16)rnd.Next());
        vector.Add((UInt16)rnd.Next());
        qq = qq - curCycNum;
      }
      ret._Data = vector.ToArray();
      return ret;
    }

  }
}
