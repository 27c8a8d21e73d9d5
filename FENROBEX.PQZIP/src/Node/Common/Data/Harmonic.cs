/*
 * Keeps a run-length list of ushort triples, each a cycle count followed by two values that hold
 * for that many cycles. Construction, cloning, slicing by cycle range and joining all work on this
 * one triple array. Cycles caches the sum of the counts until Data is replaced. The flattening
 * methods expand each run back into one value pair per cycle, either raw or converted through
 * FENROBEXConverters and scaled by a nominal value.
 */
using FENROBEX.Server.Common;
using System;
using System.Collections.Generic;

namespace FENROBEX.Node.Common.Data
{
    /// <summary>
    /// Bag of harmonics with CRV 
    /// </summary>
    public class Harmonic : ICloneable
    {
        /// <summary>
        /// Every three entries form a run: count, first value, second value. For example,
        /// [2,a,b,1,c,d] stands for three cycles. The field stays null after the parameterless
        /// constructor until Data is set.
        /// </summary>
        private ushort[] _Data;

        /// <summary>
        /// Cached total of the run counts. -1 means it has not been computed yet, and the Data
        /// setter sets it back to -1.
        /// </summary>
        private int _Cycles;

        public Harmonic()
        {
            _Cycles = -1;
        }

        /// <summary>
        /// Builds a single run of Cycles cycles with both values zero. Counts above 65535 are
        /// clamped to ushort.MaxValue.
        /// </summary>
        public Harmonic(int Cycles) :
            this()
        {
            _Data = new ushort[3];
            if (Cycles > ushort.MaxValue)
                _Data[0] = ushort.MaxValue;
            else
                _Data[0] = (ushort)Cycles;

            _Data[1] = 0;
            _Data[2] = 0;
        }

        /// <summary>
        /// Copies HarmonicData, so later changes to the caller's array do not reach this instance.
        /// </summary>
        public Harmonic(ushort[] HarmonicData) :
            this()
        {
            _Data = new ushort[HarmonicData.Length];
            System.Array.Copy(HarmonicData, 0, _Data, 0, HarmonicData.Length);
        }

        public object Clone()
        {
            return new Harmonic(_Data);
        }

        /// <summary>
        /// StartCyc is 1-based. The slice is assigned through the Data setter, which clears the
        /// cached count.
        /// </summary>
        public object Clone(int StartCyc, int CycNum)
        {
            ushort[] ClonedHarmonicsDataVector = SubArray(StartCyc, CycNum);
            return new Harmonic()
            {
                Data = ClonedHarmonicsDataVector,
            };
        }
        
        /// <summary>
        /// Concatenates two run arrays. When A's last run and B's first run carry the same two
        /// values and their counts sum to at most 65535, the two runs merge into one. Example:
        /// A=[2,5,7] and B=[3,5,7,1,9,9] give [5,5,7,1,9,9]. If B began [3,5,8,...], the arrays
        /// would simply be appended.
        /// </summary>
        public static Harmonic Join(Harmonic A, Harmonic B)
        {
            Harmonic h = new Harmonic();
            if (A._Data[A._Data.Length - 2] == B._Data[1] && A._Data[A._Data.Length - 1] == B._Data[2]
                && A._Data[A._Data.Length - 3] + B._Data[0] <= UInt16.MaxValue)
            {
                h._Data = new ushort[A._Data.Length + B._Data.Length - 3];
                System.Array.Copy(A._Data, 0, h._Data, 0, A._Data.Length);
                // Adds B's first run count to A's last run count; the guard keeps the sum within a
                // ushort.
                h._Data[A._Data.Length - 3] += B._Data[0];
                System.Array.Copy(B._Data, 3, h._Data, A._Data.Length, B._Data.Length - 3);
            }
            else
            {
                h._Data = new ushort[A._Data.Length + B._Data.Length];
                System.Array.Copy(A._Data, 0, h._Data, 0, A._Data.Length);
                System.Array.Copy(B._Data, 0, h._Data, (A._Data.Length), B._Data.Length);
            }
            return h;
        }

        public Harmonic Join(Harmonic Harm)
        {
            return Harmonic.Join(this, Harm);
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
                // Sums every third entry (the run counts) once, and keeps the total until Data is
                // set again.
                if (_Cycles == -1)
                {
                    _Cycles = 0;
                    for (int i = 0; i < _Data.Length; i += 3)
                    {
                        _Cycles += _Data[i];
                    }
                }

                return _Cycles;
            }
        }

        /// <summary>
        /// Returns the runs that cover CycNum cycles, starting at the 1-based StartCyc. Example
        /// with data [4,a,b,3,c,d], StartCyc 3 and CycNum 4: the cumulative count 4 already reaches
        /// cycle 3, so i stays 0 and FirstAmmount = 4-3+1 = 2. The output is [2,a,b] followed by
        /// [2,c,d].
        /// </summary>
        private ushort[] SubArray(int StartCyc, int CycNum)
        {
            //Get the beginning of the array 
            int i = 0;
            int CycleSum = _Data[i];
            bool Find = false;
            while (!Find)
            {
                if (CycleSum >= StartCyc)
                {
                    Find = true;
                }
                else
                {
                    i += 3;
                    CycleSum += _Data[i];
                }
            } //get the start of harmonics entry 
            // Number of cycles of run i that lie at or after StartCyc. CycleSum is the cumulative
            // count through run i.
            ushort FirstAmmount = (ushort)(CycleSum - StartCyc + 1);
            List<ushort> TmpList = new List<ushort>();
            //Get the sub array 
            while (CycNum != 0)
            {
                if (CycNum > FirstAmmount)
                {
                    TmpList.Add(FirstAmmount);
                    TmpList.Add(_Data[i + 1]);
                    TmpList.Add(_Data[i + 2]);
                    CycNum -= FirstAmmount;
                    // On the last run the loop ends even if cycles remain, so the result can hold
                    // fewer than CycNum cycles.
                    if (i != Data.Length - 3)
                        i += 3;
                    else
                        CycNum = 0;
                    FirstAmmount = _Data[i];
                }
                else
                {
                    TmpList.Add((ushort)CycNum);
                    TmpList.Add(_Data[i + 1]);
                    TmpList.Add(_Data[i + 2]);
                    CycNum = 0;
                }
            }
            return TmpList.ToArray();
        }

        public void Check(int CycNumber)
        {
            ushort TCyc = 0;
            for (uint i = 0; i < _Data.Length; i += 3)
            {
                TCyc += _Data[i];
            }
            if (TCyc != CycNumber)
                throw new Exception("Bad");
        }

        public void ScreenDump()
        {
            for (int i = 0; i < _Data.Length; i += 3)
            {
            }
        }

        public ushort[] __Flat()
        {
            uint TCycle = 0;
            for (uint i = 0; i < _Data.Length; i += 3)
            {
                TCycle += _Data[i];
            }
            return __Flat(TCycle);
        }

        /// <summary>
        /// Repeats each run's value pair count times, giving two entries per cycle. For example,
        /// [2,a,b,1,c,d] becomes [a,b,a,b,c,d]. CycNum sets the array size and has to cover the
        /// total run count.
        /// </summary>
        public ushort[] __Flat(uint CycNum)
        {
            ushort[] Ret = new ushort[CycNum * 2];
            uint Idx = 0;
            for (uint i = 0; i < _Data.Length; i += 3)
            {
                for (ushort j = 0; j < _Data[i]; j++)
                {
                    Ret[Idx] = _Data[i + 1];
                    Idx++;
                    Ret[Idx] = _Data[i + 2];
                    Idx++;
                }
            }
            return Ret;
        }

        public float[] __FlatConverted511(double Nominal)
        {
            uint TCycle = 0;
            for (uint i = 0; i < _Data.Length; i += 3)
            {
                TCycle += _Data[i];
            }

            return __FlatConverted511(TCycle, Nominal);
        }

        /// <summary>
        /// Same expansion as __Flat, except each value goes through
        /// FENROBEXConverters.Convert511ToFloat and is multiplied by Nominal. The conversion is
        /// done once per run, not once per cycle.
        /// </summary>
        public float[] __FlatConverted511(uint CycNum, double Nominal)
        {
            float[] Ret = new float[CycNum * 2];
            uint Idx = 0;
            for (uint i = 0; i < _Data.Length; i += 3)
            {
                float Mag = FENROBEXConverters.Convert511ToFloat(_Data[i + 1]) * ((float)Nominal);
                float Ph = FENROBEXConverters.Convert511ToFloat(_Data[i + 2]) * ((float)Nominal);
                for (ushort j = 0; j < _Data[i]; j++)
                {
                    Ret[Idx] = Mag;
                    Idx++;
                    Ret[Idx] = Ph;
                    Idx++;
                }
            }
            return Ret;
        }

        /// <summary>
        /// Builds runs of random length from 1 to NumberOfCycles/2, with a minimum of 1. The last
        /// run is clipped so the counts add up to NumberOfCycles, and each run gets two random
        /// values. The generator is seeded from the clock, and _Cycles is set directly.
        /// </summary>
        public static Harmonic __GenerateRandomHarmonic(int NumberOfCycles)
        {
            Harmonic R = new Harmonic();
            Random Rnd = new Random((int)DateTime.Now.Ticks);
            R._Cycles = NumberOfCycles;
            List<ushort> TmpBag = new List<ushort>();
            int TCyc = NumberOfCycles;
            while (TCyc > 0)
            {
                int TmpLimit = NumberOfCycles / 2;
                int HarTCys = Rnd.Next(TmpLimit) + 1;
                if (HarTCys > System.UInt16.MaxValue)
                    HarTCys = System.UInt16.MaxValue;
                if (HarTCys > TCyc)
                    HarTCys = TCyc;
                TmpBag.Add((ushort)HarTCys);
                TmpBag.Add((ushort)Rnd.Next());
                TmpBag.Add((ushort)Rnd.Next());
                TCyc -= HarTCys;
            }
            R._Data = TmpBag.ToArray();
            return R;
        }
    }
}
