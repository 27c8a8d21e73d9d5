/*
 * Holds one recorder's binary measurement signals, keyed by parameter, together with the tick
 * range they cover and the device details. A record can be cut by cycle range (Clone), combined
 * with another record (Join), or trimmed to a time window. These operations build a fresh record
 * through the private constructor, except when a trim finds nothing to cut. Their times come from
 * the frequency signal, whose per-run values give each cycle's length. Cycle numbers passed to the
 * signals' Clone are 1-based. AddBinarySignal updates the cycle count whenever a Frequency or
 * DSPTimer signal is added.
 */
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data;
using System;
using System.Collections;
using System.Collections.Generic;

namespace FENROBEX.Node.Common.Data
{
    public class PQBinaryRecord : DataRecord
    {
        const long MAX_TICKS_GAP_FOR_JOINING = 300000;// 30 milliseconds 
        private Dictionary<BinaryParameter, BinarySignal> _Signals;//by contract channel 1 = va, channel 2 - vb .. ect 
        private DeviceInfo _Device;//the device information 
        long _StartTimeTicks;
        long _EndTimeTicks;
        long _StartTimeOffsetTicks;
        long _EndTimeOffsetTicks;
        int _NumberOfCycles;
        long _TenMinutesSync;
        byte _TimeQuality;
        /// <summary>
        /// Times are DateTime ticks of 100 ns. The dictionary starts with room for nine signals and
        /// grows as needed.
        /// </summary>
        public PQBinaryRecord(long StartTime, long EndTime, int NumberOfCycles) : base()
        {
            _TenMinutesSync = 0;
            _StartTimeTicks = StartTime;
            _EndTimeTicks = EndTime;
            _NumberOfCycles = NumberOfCycles;
            _Signals = new Dictionary<BinaryParameter, BinarySignal>(9);//The common signals in the binary record 
        }

        /// <summary>
        /// Used by Clone, Join and the trims, which then fill the private fields directly.
        /// </summary>
        private PQBinaryRecord()
            : this(0, 0, 0)
        {
        }

        /// <summary>
        /// Gets the specified Binary signal
        /// </summary>
        public BinarySignal this[BinaryParameter Paramater]
        {
            get
            {
                // A missing parameter throws the dictionary's KeyNotFoundException here, whereas
                // GetSignal throws SignalNotFoundExcpetion.
                return _Signals[Paramater];
            }
        }
        /// <summary>
        /// Gets the specified Paramater
        /// 
        /// </summary>
        /// <param name="prmParameter">The paramter to get associated signal for</param>
        /// <returns>A binary signal instance</returns>
        public BinarySignal GetSignal(BinaryParameter prmParameter)
        {
            if (!_Signals.ContainsKey(prmParameter))
                throw new SignalNotFoundExcpetion(prmParameter.ToString());
            return _Signals[prmParameter];
        }

        /// <summary>
        /// checks if specified binary parameter exist in the current binary record instance
        /// </summary>
        /// <param name="Parameter">The binary parameter to search for </param>
        /// <returns></returns>
        public bool IsSignalExist(BinaryParameter Parameter)
        {
            return _Signals.ContainsKey(Parameter);
        }

        /// <summary>
        /// Tries to get the signal of the specified parameter
        /// </summary>
        public bool TryGetSignal<T>(BinaryParameter Parameter, out T Signal) where T : BinarySignal
        {
            // Returns true whenever the parameter is present, even if the stored signal is not a
            // T. In that case the as cast leaves Signal null.
            if (_Signals.ContainsKey(Parameter))
            {
                Signal = _Signals[Parameter] as T;
                return true;
            }
            Signal = default(T);
            return false;
        }

        public System.Collections.Generic.ICollection<BinaryParameter> Parameters
        {
            get
            {
                // Live view of the dictionary keys, so it reflects later adds and removes.
                return _Signals.Keys;
            }
        }

        public bool ContainsSignal(BinaryParameter Parameter)
        {
            return _Signals.ContainsKey(Parameter);
        }

        public void AddBinarySignal(BinaryParameter Parameter, BinarySignal Sig)
        {
            if (Sig == null)
                throw new ArgumentNullException("Sig");
            // Dictionary.Add throws if Parameter already has a signal, and the cycle count is then
            // left unchanged.
            _Signals.Add(Parameter, Sig);
            // When both kinds are present, the cycle count follows whichever Frequency or DSPTimer
            // signal was added last.
            if (Parameter == BinaryParameter.Frequency || Parameter == BinaryParameter.DSPTimer)
            {
                _NumberOfCycles = Sig.NumberOfCycles;
            }
        }

        public void RemoveBinarySignal(BinaryParameter Parameter)
        {
            _Signals.Remove(Parameter);
        }

        /// <summary>
        /// Copies NumberOfCycles cycles of every signal, starting at the 1-based StartCycle. The
        /// frequency signal must be present and duration-adjusted, because the new start and end
        /// times come from its cycle durations.
        /// </summary>
        public PQBinaryRecord Clone(int StartCycle, int NumberOfCycles)
        {
            if (!_Signals.ContainsKey(BinaryParameter.Frequency))
                throw new BinaryParameterMissingException(BinaryParameter.Frequency);
            else if (!((BinaryFrequencySignal)_Signals[BinaryParameter.Frequency]).IsDurationAdjusted)
                throw new FrequenctSignalNotAdjustedException();

            PQBinaryRecord Ret = new PQBinaryRecord();


            //clone each signal 
            foreach (KeyValuePair<BinaryParameter, BinarySignal> Cur in _Signals)
            {
                BinarySignal ClonedSig = (BinarySignal)Cur.Value.Clone(StartCycle, NumberOfCycles);
                // AddBinarySignal also sets Ret's cycle count from its cloned Frequency or
                // DSPTimer signal.
                Ret.AddBinarySignal(Cur.Key, ClonedSig);
            }
            //Calc Record start time 
            long StartOffset;
            // Cycle 1 begins at the record start, so it needs no offset.
            if (StartCycle == 1)
                StartOffset = 0;
            else
            {
                // The offset is the tick duration the frequency signal reports for cycles 1 to
                // StartCycle-1, so cycle StartCycle begins right after it.
                StartOffset = ((BinaryFrequencySignal)_Signals[BinaryParameter.Frequency].Clone(1, StartCycle - 1)).DurationInTicks();
            }


            Ret._StartTimeTicks = _StartTimeTicks + StartOffset;

            // The end time is the new start plus the cloned frequency signal's duration, not this
            // record's end.
            long recordDuration = ((BinaryFrequencySignal)Ret._Signals[BinaryParameter.Frequency]).DurationInTicks();
            Ret._EndTimeTicks = Ret._StartTimeTicks + recordDuration;
            // Ret gets its own DeviceInfo copy, so changing its fields leaves this record's device
            // untouched.
            Ret.Device = (DeviceInfo)Device.Clone();
            Ret._TimeQuality = this._TimeQuality;
            return Ret;
        }

        /// <summary>
        /// Join the sent record with the the currect instnace record
        /// </summary>
        /// <param name="Record"></param>
        /// <returns></returns>
        public PQBinaryRecord Join(PQBinaryRecord Record)
        {
            #region validation
            if (Record == null)
                throw new ArgumentNullException("Record");
            // Throws when this record's end lies more than MAX_TICKS_GAP_FOR_JOINING ticks past
            // Record's start. For example, an end of 1,000,000 and a start of 600,000 differ by
            // 400,000, which is rejected.
            if ((_EndTimeTicks - Record._StartTimeTicks) > MAX_TICKS_GAP_FOR_JOINING)
                throw new BinaryRecordsNotSequentialException(new DateTime(_EndTimeTicks), new DateTime(Record._StartTimeTicks));
            #endregion
            PQBinaryRecord Ret = new PQBinaryRecord();
            Ret._StartTimeTicks = _StartTimeTicks; ;
            // The end time is taken from Record, the later of the two.
            Ret._EndTimeTicks = Record._EndTimeTicks; ;
            // The cycle count is the plain sum of both counts, even when signals are dropped
            // below.
            Ret._NumberOfCycles = _NumberOfCycles + Record._NumberOfCycles;
            //aggregate IO - in case were missing one of the records -avoid joining such signals 
            //find a common IO 
            foreach (KeyValuePair<BinaryParameter, BinarySignal> Cur in _Signals)
            {
                // Only parameters present in both records are joined. A signal found in just one
                // of them is left out of the result.
                if (Record._Signals.ContainsKey(Cur.Key))
                {
                    BinarySignal JoinedSignal = Cur.Value.Join(Record._Signals[Cur.Key]);
                    Ret._Signals.Add(Cur.Key, JoinedSignal);
                }
            }
            // Unlike Clone and the trims, the joined record shares this record's DeviceInfo
            // instance.
            Ret.Device = Device;
            Ret._TimeQuality = this._TimeQuality;
            return Ret;
        }

        public long StartTimeTicks
        {
            get
            {
                return (_StartTimeTicks);

            }
            set
            {
                _StartTimeTicks = value;
            }
        }

        public long StartTimeOffsetTicks
        {
            get
            {
                return _StartTimeOffsetTicks;
            }
            set
            {
                _StartTimeOffsetTicks = value;
            }
        }

        public DateTime StartTime
        {
            get
            {
                return new DateTime(_StartTimeTicks);

            }
        }

        public long EndTimeTicks
        {
            get
            {
                return (_EndTimeTicks);

            }
            set
            {
                _EndTimeTicks = value;
            }
        }


        public long EndTimeOffsetTicks
        {
            get
            {
                return _EndTimeOffsetTicks;
            }
            set
            {
                _EndTimeOffsetTicks = value;
            }
        }

        public DateTime EndTime
        {
            get
            {
                return new DateTime(_EndTimeTicks);
            }
            set
            {
                _EndTimeTicks = value.Ticks;
            }
        }

        public int NumberOfCycles
        {
            get
            {
                return _NumberOfCycles;
            }
        }

        public long DurationTicks
        {
            get
            {
                return (_EndTimeTicks - _StartTimeTicks);
            }
        }

        /// <summary>
        /// Returns the record's own dictionary. Changes made through it bypass AddBinarySignal and
        /// its cycle-count update.
        /// </summary>
        public Dictionary<BinaryParameter, BinarySignal> BinaryData
        {
            get
            {
                return _Signals;
            }
        }

        public TimeSpan Duration
        {
            get
            {
                return TimeSpan.FromTicks(DurationTicks);
            }
        }

        public long TenMinutesSync
        {
            get
            {
                return _TenMinutesSync;
            }
            set
            {
                _TenMinutesSync = value;
            }

        }

        public DeviceInfo Device
        {
            get
            {
                return _Device;
            }
            set
            {
                _Device = value;
            }
        }

        public byte TimeQuality
        {
            get
            {
                return _TimeQuality;
            }
            set
            {
                _TimeQuality = value;
            }
        }

        /// <summary>
        /// Compress All the record channel data
        /// </summary>
        /// <param name="DiscardData"></param>
        public void Compress(bool DiscardData)
        {
            // Each signal compresses itself; the record keeps no compressed form of its own.
            foreach (BinarySignal Cur in _Signals.Values)
            {
                Cur.Compress(DiscardData);
            }
        }


        /// <summary>
        /// Performes a uncompression
        /// </summary>
        /// <param name="DiscardCompressedData"></param>
        public void UnCompress(bool DiscardCompressedData)
        {
            foreach (BinarySignal Cur in _Signals.Values)
            {
                Cur.UnCompress(DiscardCompressedData);
            }
        }

        /// <summary>
        /// Trims the record to the given time range, keeping a margin of cycles around it. <remarks>the method assumes the  given start and end times fits the frequency signal exactly</remarks>
        /// </summary>
        /// <param name="WantedStartTime">The start time for calculation</param>
        /// <param name="WantedEndTime">The end time for calculation</param>
        /// <returns>The trimmed record</returns>
        public PQBinaryRecord TrimByTime(long WantedStartTime, long WantedEndTime)
        {
            #region validations
            if (_Signals == null)
                throw new System.ArgumentNullException("Signals");
            if (_StartTimeTicks >= _EndTimeTicks)
                throw new System.ArgumentException("SignalsStartTime >= SignalsEndTime");
            if (WantedStartTime >= WantedEndTime)
                throw new System.ArgumentException("WantedStartTime >= WantedEndTime");
            if (!_Signals.ContainsKey(BinaryParameter.Frequency))
                throw new System.ArgumentException("Must have a frequency signal for trimming operation.");
            #endregion


            // When the record already lies inside the window, the same instance is returned rather
            // than a copy.
            if ((_StartTimeTicks >= WantedStartTime) && (_EndTimeTicks <= WantedEndTime))
                return this;


            long recordNewStartTime = 0;
            long recordNewEndTime = 0;

            BinaryFrequencySignal frequencySignal = (BinaryFrequencySignal)_Signals[BinaryParameter.Frequency];
            int startCycle = 1;
            int endCycle = frequencySignal.NumberOfCycles;
            // hz holds 1/Values[k] and is scaled below by 10,000,000 ticks per second, so it
            // serves as one cycle's length in seconds. CycleVector[k] gives how many cycles run k
            // lasts. cycle_index and local_cycle track the position within those runs.
            double hz = 1 / (double)frequencySignal.Values[0];
            double presentationSum = 0;
            double runningSum = 0;
            ushort cycle_index = 0;
            ushort local_cycle = 0;
            // After n passes, runningSum is the end of cycle n and startCycle is n+1. The loop
            // stops at the first cycle that ends after WantedStartTime, or at the last cycle.
            if (WantedStartTime > _StartTimeTicks)
            {
                //frequency signal start time lie in compressed record 
                while ((_StartTimeTicks + (long)(runningSum * 10000000) <= WantedStartTime) && (startCycle != frequencySignal.NumberOfCycles))
                {
                    // Saves the previous cycle's length before hz may switch to the next run.
                    // After the loop it holds the length of the cycle before the one that crossed
                    // WantedStartTime.
                    presentationSum = hz;
                    if (local_cycle == frequencySignal.CycleVector[cycle_index])
                    {
                        cycle_index++;
                        hz = 1 / (double)frequencySignal.Values[cycle_index];
                        local_cycle = 0;
                    }
                    local_cycle++;
                    startCycle += 1;

                    runningSum += hz;
                }

                // The first decrement lands on the cycle that contains WantedStartTime, and the
                // second adds one cycle of margin before it. Example at a steady 50 Hz (200,000
                // ticks per cycle), record start 0 and WantedStartTime 500,000: the loop ends with
                // runningSum 600,000 and startCycle 4. startCycle becomes 2, and the new start is
                // 600,000 - 200,000 - 200,000 = 200,000, the start of cycle 2.
                if (startCycle != 1)
                    startCycle -= 1;
                if (startCycle != 1)
                    startCycle -= 1;//compasite a 20 millisecond gap 
                else
                    presentationSum = 0;

                // When no margin cycle exists, presentationSum is zero and the start is the
                // beginning of the cycle that contains WantedStartTime.
                recordNewStartTime = _StartTimeTicks + (long)((runningSum - hz - presentationSum) * 10000000);
            }
            else
            {
                recordNewStartTime = _StartTimeTicks;
            }


            // The end search continues from the runningSum and run position left by the start
            // search, instead of walking from cycle 1 again.
            if (WantedEndTime < _EndTimeTicks)
            {
                // Continuing the example with WantedEndTime 1,000,000: endCycle starts at 2, and
                // two passes bring runningSum to 1,000,000 and endCycle to 4. The two steps below
                // raise endCycle to 6, and the new end is 1,000,000 + 200,000 = 1,200,000, the end
                // of cycle 6.
                endCycle = startCycle;

                while ((_StartTimeTicks + (long)(runningSum * 10000000) < WantedEndTime) && (endCycle != frequencySignal.NumberOfCycles))
                {
                    if (local_cycle == frequencySignal.CycleVector[cycle_index])
                    {
                        cycle_index++;
                        hz = 1 / (double)frequencySignal.Values[cycle_index];
                        local_cycle = 0;
                    }
                    local_cycle++;
                    endCycle += 1;
                    runningSum += hz;
                }

                //complete to 20 millisecond duration
                if (endCycle != frequencySignal.NumberOfCycles)
                    endCycle += 1;//complete to 20 millisecond 
                if (endCycle != frequencySignal.NumberOfCycles)
                    endCycle += 1;//complete to 20 millisecond 

                // Adds one cycle of length hz past the boundary where the loop stopped.
                recordNewEndTime = _StartTimeTicks + (long)((runningSum + hz) * 10000000);
            }
            else
            {
                recordNewEndTime = _EndTimeTicks;
            }


            Dictionary<BinaryParameter, BinarySignal> clonedSignals = new Dictionary<BinaryParameter, BinarySignal>();

            foreach (KeyValuePair<BinaryParameter, BinarySignal> signal in _Signals)
            {
                // Every signal is cut to the same 1-based range of endCycle - startCycle + 1
                // cycles. In the example that is cycles 2 to 6: five cycles spanning 1,000,000
                // ticks.
                clonedSignals.Add(signal.Key, signal.Value.Clone(startCycle, endCycle - startCycle + 1));
            }

            // The offsets are not carried over, and TenMinutesSync stays at the zero set by the
            // constructor. DeviceInfo is copied.
            return new PQBinaryRecord
            {
                _StartTimeTicks = recordNewStartTime,
                _EndTimeTicks = recordNewEndTime,
                _NumberOfCycles = endCycle - (startCycle) + 1,
                Device = (DeviceInfo)this.Device.Clone(),
                _Signals = clonedSignals,
                _TimeQuality = this.TimeQuality
            };
        }

        /// <summary>
        /// Like TrimByTime, but without margin cycles: each wanted time snaps to the nearest cycle
        /// boundary.
        /// </summary>
        public PQBinaryRecord TrimByTimeNoMargins(long WantedStartTime, long WantedEndTime)
        {
            #region validations
            if (_Signals == null)
                throw new System.ArgumentNullException("Signals");
            if (_StartTimeTicks >= _EndTimeTicks)
                throw new System.ArgumentException("SignalsStartTime >= SignalsEndTime");
            if (WantedStartTime >= WantedEndTime)
                throw new System.ArgumentException("WantedStartTime >= WantedEndTime");
            if (!_Signals.ContainsKey(BinaryParameter.Frequency))
                throw new System.ArgumentException("Must have a frequency signal for trimming operation.");
            #endregion


            if ((_StartTimeTicks >= WantedStartTime) && (_EndTimeTicks <= WantedEndTime))
                return this;


            long recordNewStartTime = 0;
            long recordNewEndTime = 0;

            BinaryFrequencySignal frequencySignal = (BinaryFrequencySignal)_Signals[BinaryParameter.Frequency];
            int startCycle = 1;
            int endCycle = frequencySignal.NumberOfCycles;
            double hz = 1 / (double)frequencySignal.Values[0];
            double runningSum = 0;
            ushort cycle_index = 0;
            ushort local_cycle = 0;
            if (WantedStartTime > _StartTimeTicks)
            {
                //frequency signal record start time came in middle of the record 
                while ((_StartTimeTicks + (long)(runningSum * 10000000) <= WantedStartTime) && (startCycle != frequencySignal.NumberOfCycles))
                {
                    if (local_cycle == frequencySignal.CycleVector[cycle_index])
                    {
                        cycle_index++;
                        hz = 1 / (double)frequencySignal.Values[cycle_index];
                        local_cycle = 0;
                    }
                    local_cycle++;
                    startCycle += 1;
                    runningSum += hz;
                }
                // dif1 is the distance to the boundary after WantedStartTime and dif2 the distance
                // to the boundary before it; a tie goes to the later one. Example at a steady 50
                // Hz from 0 with WantedStartTime 500,000: the loop ends at 600,000 with startCycle
                // 4, and dif1 = dif2 = 100,000, so the start is 600,000 and cycle 4. With 450,000,
                // dif1 is 150,000 and dif2 is 50,000, so the start becomes 400,000 and cycle 3.
                long dif1 = _StartTimeTicks + (long)(runningSum * 10000000) - WantedStartTime;
                long dif2 = WantedStartTime - (_StartTimeTicks + (long)((runningSum - hz) * 10000000));
                if (dif1 <= dif2)//ok
                    recordNewStartTime = _StartTimeTicks + (long)(runningSum * 10000000);
                else//worng - step back by one cycle 
                {
                    recordNewStartTime = _StartTimeTicks + (long)((runningSum - hz) * 10000000);
                    if (startCycle != 1)
                        startCycle--;
                }

            }
            else
            {
                recordNewStartTime = _StartTimeTicks;
            }


            if (WantedEndTime < _EndTimeTicks)
            {
                endCycle = startCycle;
                while ((_StartTimeTicks + (long)(runningSum * 10000000) < WantedEndTime) && (endCycle != frequencySignal.NumberOfCycles))
                {
                    if (local_cycle == frequencySignal.CycleVector[cycle_index])
                    {
                        cycle_index++;
                        hz = 1 / (double)frequencySignal.Values[cycle_index];
                        local_cycle = 0;
                    }
                    local_cycle++;
                    endCycle += 1;
                    runningSum += hz;
                }

                // Makes the same nearest-boundary choice for the end. Continuing from start
                // 600,000 and cycle 4 with WantedEndTime 1,000,000: endCycle reaches 6 with
                // runningSum 1,000,000, and dif1 = 0 wins. The decrement below then keeps cycles 4
                // to 5, from 600,000 to 1,000,000.
                long dif1 = _StartTimeTicks + (long)(runningSum * 10000000) - WantedEndTime;
                long dif2 = WantedEndTime - (_StartTimeTicks + (long)((runningSum - hz) * 10000000));
                if (dif1 <= dif2)//ok
                    recordNewEndTime = _StartTimeTicks + (long)(runningSum * 10000000);
                else//worng - step back by one cycle 
                {
                    recordNewEndTime = _StartTimeTicks + (long)((runningSum - hz) * 10000000);
                    endCycle--;
                }
                // When the loop ends, endCycle is one past the cycle that ends at the chosen
                // boundary. This step turns it into the last kept cycle.
                endCycle--;

            }
            else
            {
                recordNewEndTime = _EndTimeTicks;
            }



            Dictionary<BinaryParameter, BinarySignal> clonedSignals = new Dictionary<BinaryParameter, BinarySignal>();

            foreach (KeyValuePair<BinaryParameter, BinarySignal> signal in _Signals)
            {
                clonedSignals.Add(signal.Key, signal.Value.Clone(startCycle, endCycle - startCycle + 1));
            }

            return new PQBinaryRecord
            {
                _StartTimeTicks = recordNewStartTime,
                _EndTimeTicks = recordNewEndTime,
                _NumberOfCycles = endCycle - (startCycle) + 1,
                Device = (DeviceInfo)this.Device.Clone(),
                _Signals = clonedSignals,
                _TimeQuality = this.TimeQuality
            };
        }

        /// <summary>
        /// Counts only BinaryCurrentVoltageSignal entries, adding the length of each one's
        /// HarmonicsList.
        /// </summary>
        public int TotalNumberOfHarmonics
        {
            get
            {
                int TotalHarmonicsInRecord = 0;
                foreach (BinarySignal Signal in _Signals.Values)
                {
                    if (Signal is BinaryCurrentVoltageSignal)
                    {
                        TotalHarmonicsInRecord += ((BinaryCurrentVoltageSignal)Signal).HarmonicsList.Length;
                    }
                }

                return TotalHarmonicsInRecord;
            }
        }

        /// <summary>
        /// Shows only the time of day, from hours down to milliseconds, so records from different
        /// dates can print the same.
        /// </summary>
        public override string ToString()
        {
            DateTime sTime = new DateTime(_StartTimeTicks);
            DateTime eTime = new DateTime(_EndTimeTicks);
            string start = sTime.Hour.ToString("D2") + ":" + sTime.Minute.ToString("D2") + ":" + sTime.Second.ToString("D2") + ":" + sTime.Millisecond.ToString("D3");
            string end = eTime.Hour.ToString("D2") + ":" + eTime.Minute.ToString("D2") + ":" + eTime.Second.ToString("D2") + ":" + eTime.Millisecond.ToString("D3");
            return "StartTime: " + start + "  EndTime: " + end;
        }

        /// <summary>
        /// Two records are equal when their start and end ticks match. Signals, device and cycle
        /// count are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is PQBinaryRecord))
                return false;
            var rec = obj as PQBinaryRecord;
            if (this._StartTimeTicks != rec.StartTimeTicks || this._EndTimeTicks != rec.EndTimeTicks)
                return false;

            return true;
        }

        /// <summary>
        /// Hashes the same time-of-day text that ToString builds. Equal records therefore hash
        /// alike, and records on different days at the same times share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            DateTime sTime = new DateTime(_StartTimeTicks);
            DateTime eTime = new DateTime(_EndTimeTicks);
            string start = sTime.Hour.ToString("D2") + ":" + sTime.Minute.ToString("D2") + ":" + sTime.Second.ToString("D2") + ":" + sTime.Millisecond.ToString("D3");
            string end = eTime.Hour.ToString("D2") + ":" + eTime.Minute.ToString("D2") + ":" + eTime.Second.ToString("D2") + ":" + eTime.Millisecond.ToString("D3");
            return ("StartTime: " + start + "  EndTime: " + end).GetHashCode();
        }

        /// <summary>
        /// Exception to be thrown when trying to join two binary reconrd that are not sequential 
        /// </summary>
        [Serializable()]
        public class BinaryRecordsNotSequentialException : System.Exception
        {
            /// <summary>
            /// Time1 - The end time of the first record 
            /// </summary>
            public readonly DateTime Time1;
            /// <summary>
            /// Time2 is the start time of the second record. MaxTicksGap holds the joining limit in
            /// force when the exception is thrown.
            /// </summary>
            public readonly DateTime Time2;
            public readonly long MaxTicksGap;
            /// <summary>
            /// Creates an instacne of the exception class
            /// </summary>
            /// <param name="Time1">End time of the first record</param>
            /// <param name="Time2">The start time of the second record</param>
            public BinaryRecordsNotSequentialException(DateTime Time1, DateTime Time2)
            {
                this.Time2 = Time2;
                this.Time1 = Time1;
                MaxTicksGap = PQBinaryRecord.MAX_TICKS_GAP_FOR_JOINING;
            }


        }

        /// <summary>
        /// Exception to be thrown when a required binary parameter is missing 
        /// </summary>
        [Serializable()]
        public class BinaryParameterMissingException : System.Exception
        {
            /// <summary>
            /// The parameter index that is missing
            /// </summary>
            public readonly BinaryParameter Parameter;

            /// <summary>
            /// Creates an instance of the exception class
            /// </summary>
            /// <param name="Parameter">The parameter index that is missing</param>
            public BinaryParameterMissingException(BinaryParameter Parameter)
            {
                this.Parameter = Parameter;
            }

        }

        /// <summary>
        /// Exception to be thrown when some operation is needed on frequency signal. and it was not adjusted. 
        /// </summary>
        [Serializable()]
        public class FrequenctSignalNotAdjustedException : System.Exception
        {
            /// <summary>
            /// Creates an instace of this exception class
            /// </summary>
            public FrequenctSignalNotAdjustedException()
            {

            }
        }



    }
}
