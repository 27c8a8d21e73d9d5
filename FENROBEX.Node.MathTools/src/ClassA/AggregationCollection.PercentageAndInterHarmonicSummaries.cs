/*
 * Keeps RMS accumulators for 3-second and 10-minute windows, keyed by harmonic group, harmonic
 * subgroup or interharmonic number, and turns each finished window into an entry of a summary
 * object. Each Initialize method creates the dictionaries, accumulators and summary on first use,
 * then clears the summary and adds an attribute; the "all" variants also put their SummUp method
 * on _AggregationDelegetas. A SummUp method acts only when an accumulator is full, or when
 * _DoFlush is set and it holds data. It then aggregates, reads the value and the start and end
 * ticks, resets the accumulator, and passes the value and the duration in seconds to the summary.
 * The per-number and "all" variants of one kind share one accumulator dictionary and one "needed"
 * flag, so the order in which they are initialised decides which accumulators survive. Initialize
 * must run before the matching SummUp, because SummUp indexes the dictionaries directly and a
 * missing key throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Node.Common;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Logger;
namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// this class takes care of all the aggregation processes (3sec rms aggregation, 10 minutes aggrogation
    /// </summary>
    public partial class AggregationCollection
    {

        #region InitialisationALL

        /// <summary>
        /// in that method, algoritms are initialized at nesessary
        /// </summary>
        public void InitializeSummaryHarmonicGroupAllRMSPercentage10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {

            // The block runs when this kind is not yet needed or the "all" summary is missing. A
            // later call with both set only clears the summary and adds the attribute, so the
            // delegate below is not registered a second time.
            if (!_IsHarmonicGroupRMSPercentage10MinAggregationNeeded || _SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation == null)
            {
                // The accumulator dictionary is replaced only while the flag is unset. If the flag
                // is already set, existing accumulators are kept and the loop below adds only the
                // keys that are missing.
                if (!_IsHarmonicGroupRMSPercentage10MinAggregationNeeded)
                {
                    _HarmonicGroupRMSPercentage10MinAggregation = new Dictionary<int, AggregationData>();
                }
                _IsHarmonicGroupRMSPercentage10MinAggregationNeeded = true;

                _SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation = new SummaryDataHarmonicAggregation(AvgType);

                // Adds keys 2 to _MaxNumberOfHarmonics. For example, with _MaxNumberOfHarmonics =
                // 50, i runs 1..49 and the keys are 2..50. Key 1 is never created, which is why
                // SummUp uses key 2 as its reference.
                for (int i = 1; i < _MaxNumberOfHarmonics; i++)
                {
                    if (!_HarmonicGroupRMSPercentage10MinAggregation.ContainsKey(i + 1))
                    {
                        AggregationData Algorithm = new RMSTenMinutesAggregation();
                        _HarmonicGroupRMSPercentage10MinAggregation.Add(i + 1, Algorithm);
                       
                    }

                }


                // The delegate is added only inside the guard, so creating the summary once adds
                // exactly one delegate.
                delegate_SummUpAggregationParameters del = new delegate_SummUpAggregationParameters(this.SummUpHarmonicGroupAllRMSPercentage10MinAggregation);
                _AggregationDelegetas.Add(del);


            }


            // This runs on every call, so re-initialising restarts the summary with the new
            // attribute even when nothing else was rebuilt.
            _SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation.Clear();
            _SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation.AddAttribute(Attribute);


        }

        /// <summary>
        /// Only key 2 is checked for fullness, flag and timestamps. All other keys are aggregated
        /// and cleared in the same pass, whatever their own state.
        /// </summary>
        public void SummUpHarmonicGroupAllRMSPercentage10MinAggregation()
        {


            // With _DoFlush set, a partly filled window is also summed up. An empty one is
            // skipped, so no zero-length entry is produced.
            if (_HarmonicGroupRMSPercentage10MinAggregation[2].IsGroupFull || (_DoFlush && !_HarmonicGroupRMSPercentage10MinAggregation[2].IsEmpty))
            {

                // The summary takes one 10-minute result and then stays non-empty until Initialize
                // clears it. Windows that finish in the meantime are neither aggregated nor
                // cleared here.
                if (_SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation.IsEmpty)
                {

                    // Only the flag on key 2 can mark the summary as partial; flags on the other
                    // keys are not read.
                    if (_HarmonicGroupRMSPercentage10MinAggregation[2].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation.Status = SummaryStatus.PartialData;
                    }




                    // The timestamps are read before the loop, because the loop clears key 2.
                    long _StartTimestamp = _HarmonicGroupRMSPercentage10MinAggregation[2].StartTime;
                    long _TimeStamp = _HarmonicGroupRMSPercentage10MinAggregation[2].EndTime;
                    long dt = _TimeStamp - _StartTimestamp;
                    // Ticks are 100 ns units. For example, a window of 6,000,000,000 ticks gives d
                    // = 600.0 seconds.
                    double d = TimeSpan.FromTicks(dt).TotalSeconds;

                    List<double> Aggregation = new List<double>(_MaxNumberOfHarmonics);

                    // Two NaN entries fill indexes 0 and 1 so that each list index equals its
                    // harmonic number. With _MaxNumberOfHarmonics = 50 the list ends with 51
                    // entries, and index 50 holds harmonic 50.
                    Aggregation.Add(double.NaN);
                    Aggregation.Add(double.NaN);


                    for (int i = 2; i <= _MaxNumberOfHarmonics; i++)
                    {

                        // Each accumulator is aggregated, read and cleared in turn, so after the
                        // pass every key starts a fresh window.
                        _HarmonicGroupRMSPercentage10MinAggregation[i].Aggregate();
                        double value = _HarmonicGroupRMSPercentage10MinAggregation[i].AggregationValue;
                        _HarmonicGroupRMSPercentage10MinAggregation[i].Clear();

                        Aggregation.Add(value);

                    }
                    // The whole list goes in as one entry. The three-argument timestamp call also
                    // records the duration.
                    _SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation.SummUp(Aggregation, d);

                    _SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation.AddStartAndEndTimeStamp(_StartTimestamp, _TimeStamp, d);



                }

            }



        }


        #endregion ENDInitialisationALL

        #region INITIALISATIONResult

        /// <summary>
        /// in that method, algoritms are initialized at nesessary
        /// </summary>
        public void InitializeSummaryHarmonicSubGroupRMSPercentage3SecAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {

            // If the "all" 3-second initialiser ran first, the flag is already set, so its
            // accumulators and 10MinStart entries are kept and only the per-number summary
            // dictionary is created.
            if (!_IsHarmonicSubGroupRMSPercentage3SecAggregationNeeded || _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation == null)
            {
                if (!_IsHarmonicSubGroupRMSPercentage3SecAggregationNeeded)
                {
                    _HarmonicSubGroupRMSPercentage3SecAggregation = new Dictionary<int, AggregationData>();
                    _HarmonicSubGroupRMSPercentage3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }
                _IsHarmonicSubGroupRMSPercentage3SecAggregationNeeded = true;

                // Per-number summaries are not put on _AggregationDelegetas; this flag is set
                // instead.
                _IsSummUpHarmonicSubGroupRMSPercentage3SecAggregation = true;
                _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation = new Dictionary<int, SummaryDataAggregation>();

            }

            // For a number seen before, the accumulator is kept and the summary is cleared. Any
            // pending 10MinStart accumulator for it is dropped, so the next window continues from
            // the current accumulator.
            if (_SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation.ContainsKey(HarmonicNumber))
            {
                _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].Clear();

                if (_HarmonicSubGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _HarmonicSubGroupRMSPercentage3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
            }
            else
            {
                // Both objects are built here, but the accumulator is stored only when the number
                // has none. An accumulator left by the "all" initialiser is therefore reused.
                AggregationData RMSTHS = new RMSThreeSecondsAggregation();
                SummaryDataAggregation SDA = new SummaryDataAggregation(AvgType);

                if (!_HarmonicSubGroupRMSPercentage3SecAggregation.ContainsKey(HarmonicNumber))
                {
                    _HarmonicSubGroupRMSPercentage3SecAggregation.Add(HarmonicNumber, RMSTHS);
                }
                _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation.Add(HarmonicNumber, SDA);
            }

            // This runs in both branches, so the attribute is always added after any clear.
            _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].AddAttribute(Attribute);


        }

        /// <summary>
        /// HarmonicNumber must have been initialised; otherwise the dictionary indexers throw
        /// KeyNotFoundException.
        /// </summary>
        public void SummUpHarmonicSubGroupRMSPercentage3SecAggregation(int HarmonicNumber)
        {

            if (_HarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].IsGroupFull || (_DoFlush && !_HarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].IsEmpty))
            {
                // The flag is read while the finished window is still in the accumulator.
                if (_HarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].Status = SummaryStatus.PartialData;
                }


                // The value and timestamps must be taken before the reset below, which either
                // clears the accumulator or replaces it.
                _HarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].Aggregate();

                double value = _HarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].AggregationValue;
                long _StartTimestamp = _HarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].StartTime;
                long _TimeStamp = _HarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].EndTime;
                long dt = _TimeStamp - _StartTimestamp;
                double d = TimeSpan.FromTicks(dt).TotalSeconds;

                // If a prepared accumulator waits in 10MinStart for this number, a clone of it
                // becomes the next accumulator and the entry is removed, so it is used once.
                // Otherwise the current accumulator is cleared and reused.
                if (_HarmonicSubGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _HarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber] = (AggregationData)_HarmonicSubGroupRMSPercentage3SecAggregation10MinStart[HarmonicNumber].Clone();
                    _HarmonicSubGroupRMSPercentage3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
                else
                {
                    _HarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].Clear();
                }

                // Unlike the 10-minute path, there is no IsEmpty check here, so every finished
                // 3-second window adds one entry to the summary.
                _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].SummUp(value, d);

                _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].AddStartAndEndTimeStamp(_StartTimestamp, _TimeStamp);

            }



        }


        #endregion INITIALISATIONResult

        #region All_HarmonicSubGroup_3sec_aggregation

        /// <summary>
        /// This is guarded only by the "all" summary being null. It does not look at
        /// _IsHarmonicSubGroupRMSPercentage3SecAggregationNeeded the way the per-number initialiser
        /// does.
        /// </summary>
        public void InitializeSummaryHarmonicSubGroupAllRMSPercentage3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {

            if (_SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation == null)
            {
                _IsHarmonicSubGroupRMSPercentage3SecAggregationNeeded = true;


                // Both dictionaries are replaced when the "all" summary is first created.
                // Accumulators and 10MinStart entries from an earlier per-number initialisation
                // are dropped, and per-number SummUp then reads the new accumulator under the same
                // key.
                _HarmonicSubGroupRMSPercentage3SecAggregation = new Dictionary<int, AggregationData>();
                _HarmonicSubGroupRMSPercentage3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                _SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation = new SummaryDataHarmonicAggregation(AvgType);

                // Fills keys 2 to _MaxNumberOfHarmonics, the same range that SummUp walks.
                for (int i = 1; i < _MaxNumberOfHarmonics; i++)
                {
                    if (!_HarmonicSubGroupRMSPercentage3SecAggregation.ContainsKey(i + 1))
                    {
                        AggregationData RMSTHS = new RMSThreeSecondsAggregation();
                        _HarmonicSubGroupRMSPercentage3SecAggregation.Add(i + 1, RMSTHS);
                    }
                    if (_HarmonicSubGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(i + 1))
                    {
                        _HarmonicSubGroupRMSPercentage3SecAggregation10MinStart.Remove(i + 1);
                    }
                }

                delegate_SummUpAggregationParameters del = new delegate_SummUpAggregationParameters(this.SummUpHarmonicSubGroupAllRMSPercentage3SecAggregation);
                _AggregationDelegetas.Add(del);
            }

            _SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation.Clear();
            _SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation.AddAttribute(Attribute);


        }

        /// <summary>
        /// Every finished window adds one entry, with no IsEmpty check on the summary. Key 2
        /// decides when the window is finished and supplies the flag and the timestamps.
        /// </summary>
        public void SummUpHarmonicSubGroupAllRMSPercentage3SecAggregation()
        {

            if (_HarmonicSubGroupRMSPercentage3SecAggregation[2].IsGroupFull || (_DoFlush && !_HarmonicSubGroupRMSPercentage3SecAggregation[2].IsEmpty))
            {
                if (_HarmonicSubGroupRMSPercentage3SecAggregation[2].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation.Status = SummaryStatus.PartialData;
                }

                // These are read from key 2 before the loop resets it.
                long _StartTimestamp = _HarmonicSubGroupRMSPercentage3SecAggregation[2].StartTime;
                long _TimeStamp = _HarmonicSubGroupRMSPercentage3SecAggregation[2].EndTime;
                long dt = _TimeStamp - _StartTimestamp;
                double d = TimeSpan.FromTicks(dt).TotalSeconds;

                List<double> Aggregation = new List<double>(_MaxNumberOfHarmonics);

                // This uses the same NaN padding as the 10-minute lists, so index i holds subgroup
                // i.
                Aggregation.Add(double.NaN);
                Aggregation.Add(double.NaN);


                for (int i = 2; i <= _MaxNumberOfHarmonics; i++)
                {
                    _HarmonicSubGroupRMSPercentage3SecAggregation[i].Aggregate();
                    double value = _HarmonicSubGroupRMSPercentage3SecAggregation[i].AggregationValue;

                    // Each key is reset as in the per-number SummUp: a pending 10MinStart clone
                    // replaces it, otherwise it is cleared.
                    if (_HarmonicSubGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(i))
                    {
                        _HarmonicSubGroupRMSPercentage3SecAggregation[i] = (AggregationData)_HarmonicSubGroupRMSPercentage3SecAggregation10MinStart[i].Clone();
                        _HarmonicSubGroupRMSPercentage3SecAggregation10MinStart.Remove(i);
                    }
                    else
                    {
                        _HarmonicSubGroupRMSPercentage3SecAggregation[i].Clear();
                    }


                    // The value was read before the reset, so it belongs to the window that just
                    // finished.
                    Aggregation.Add(value);

                }
                _SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation.SummUp(Aggregation, d);

                _SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation.AddStartAndEndTimeStamp(_StartTimestamp, _TimeStamp, d);



            }



        }

        #endregion All_HarmonicSubGroup_3sec_aggregation

        #region INITIALISATION_HarmonicSubGroup_10Min_aggregation

        /// <summary>
        /// This follows the per-number 3-second scheme, but with 10-minute accumulators and no
        /// 10MinStart dictionary.
        /// </summary>
        public void InitializeSummaryHarmonicSubGroupRMSPercentage10MinAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {

            // If the "all" 10-minute initialiser ran first, the flag is set. Its accumulators are
            // kept, and only the per-number summary dictionary is created here.
            if (!_IsHarmonicSubGroupRMSPercentage10MinAggregationNeeded || _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation == null)
            {
                if (!_IsHarmonicSubGroupRMSPercentage10MinAggregationNeeded)
                {
                    _HarmonicSubGroupRMSPercentage10MinAggregation = new Dictionary<int, AggregationData>();
                }
                _IsHarmonicSubGroupRMSPercentage10MinAggregationNeeded = true;
                _IsSummUpHarmonicSubGroupRMSPercentage10MinAggregation = true;

                _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation = new Dictionary<int, SummaryDataAggregation>();

            }



            // For a number seen before, only its summary is cleared. Its accumulator keeps
            // whatever it has already collected.
            if (_SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation.ContainsKey(HarmonicNumber))
            {
                _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].Clear();
            }
            else
            {
                AggregationData RMSTMI = new RMSTenMinutesAggregation();
                SummaryDataAggregation SDA = new SummaryDataAggregation(AvgType);

                // An accumulator that already exists for this number, for example from the "all"
                // initialiser, is reused rather than replaced.
                if (!_HarmonicSubGroupRMSPercentage10MinAggregation.ContainsKey(HarmonicNumber))
                {
                    _HarmonicSubGroupRMSPercentage10MinAggregation.Add(HarmonicNumber, RMSTMI);
                }
                _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation.Add(HarmonicNumber, SDA);
            }

            _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].AddAttribute(Attribute);


        }

        /// <summary>
        /// Adds at most one 10-minute value to this number's summary between two Initialize calls.
        /// </summary>
        public void SummUpHarmonicSubGroupRMSPercentage10MinAggregation(int HarmonicNumber)
        {


            if (_HarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].IsGroupFull || (_DoFlush && !_HarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].IsEmpty))
            {

                // While the summary holds a value, finished windows are left untouched in the
                // accumulator until Initialize clears the summary.
                if (_SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].IsEmpty)
                {
                    if (_HarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].Status = SummaryStatus.PartialData;
                    }


                    _HarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].Aggregate();

                    double value = _HarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].AggregationValue;
                    long _StartTimestamp = _HarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].StartTime;
                    long _TimeStamp = _HarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].EndTime;
                    long dt = _TimeStamp - _StartTimestamp;
                    double d = TimeSpan.FromTicks(dt).TotalSeconds;

                    // The accumulator is cleared only after the reads above. 10-minute
                    // accumulators have no 10MinStart handover.
                    _HarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].Clear();
                    _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].SummUp(value, d);

                    _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].AddStartAndEndTimeStamp(_StartTimestamp, _TimeStamp);
                }

            }



        }


        #endregion INITIALISATION_HarmonicSubGroup_10Min_aggregation

        #region InitialisationALL_HarmonicSubGroup_10Min_aggregation

        /// <summary>
        /// in that method, algoritms are initialized at nesessary
        /// </summary>
        public void InitializeSummaryHarmonicSubGroupAllRMSPercentage10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {

            // This guard shares its flag with the single-number initialiser. If that initialiser
            // ran first, its dictionary is kept and only the "all" summary, the missing groups and
            // the delegate are created here.
            if (!_IsHarmonicSubGroupRMSPercentage10MinAggregationNeeded || _SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation == null)
            {
                if (!_IsHarmonicSubGroupRMSPercentage10MinAggregationNeeded)
                {
                    _HarmonicSubGroupRMSPercentage10MinAggregation = new Dictionary<int, AggregationData>();
                }
                _IsHarmonicSubGroupRMSPercentage10MinAggregationNeeded = true;

                _SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation = new SummaryDataHarmonicAggregation(AvgType);

                // Fills keys 2 to _MaxNumberOfHarmonics and keeps any accumulator a per-number
                // initialisation already stored.
                for (int i = 1; i < _MaxNumberOfHarmonics; i++)
                {
                    if (!_HarmonicSubGroupRMSPercentage10MinAggregation.ContainsKey(i + 1))
                    {
                        AggregationData Algorithm = new RMSTenMinutesAggregation();
                        _HarmonicSubGroupRMSPercentage10MinAggregation.Add(i + 1, Algorithm);
                    }

                }


                // This registers the "all" SummUp; the per-number SummUp is never put on the
                // delegate list.
                delegate_SummUpAggregationParameters del = new delegate_SummUpAggregationParameters(this.SummUpHarmonicSubGroupAllRMSPercentage10MinAggregation);
                _AggregationDelegetas.Add(del);


            }


            _SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation.Clear();
            _SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation.AddAttribute(Attribute);


        }

        public void SummUpHarmonicSubGroupAllRMSPercentage10MinAggregation()
        {
            // Same flow as the harmonic group "all" 10-minute SummUp: key 2 decides, at most one
            // entry goes in per Initialize, and every key is aggregated and cleared in one pass.
            if (_HarmonicSubGroupRMSPercentage10MinAggregation[2].IsGroupFull || (_DoFlush && !_HarmonicSubGroupRMSPercentage10MinAggregation[2].IsEmpty))
            {
                if (_SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation.IsEmpty)
                {
                    if (_HarmonicSubGroupRMSPercentage10MinAggregation[2].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    long _StartTimestamp = _HarmonicSubGroupRMSPercentage10MinAggregation[2].StartTime;
                    long _TimeStamp = _HarmonicSubGroupRMSPercentage10MinAggregation[2].EndTime;
                    long dt = _TimeStamp - _StartTimestamp;
                    double d = TimeSpan.FromTicks(dt).TotalSeconds;

                    List<double> Aggregation = new List<double>(_MaxNumberOfHarmonics);

                    // The padding makes each list index equal to its subgroup number.
                    Aggregation.Add(double.NaN);
                    Aggregation.Add(double.NaN);




                    for (int i = 2; i <= _MaxNumberOfHarmonics; i++)
                    {

                        // Subgroup values go into the list as aggregated;
                        // CheckPercentageFromNominal is not applied on the harmonic side.
                        _HarmonicSubGroupRMSPercentage10MinAggregation[i].Aggregate();
                        double value = _HarmonicSubGroupRMSPercentage10MinAggregation[i].AggregationValue;
                        _HarmonicSubGroupRMSPercentage10MinAggregation[i].Clear();

                        Aggregation.Add(value);

                    }


                    _SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation.SummUp(Aggregation, d);

                    _SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation.AddStartAndEndTimeStamp(_StartTimestamp, _TimeStamp, d);
                }
                

            }



        }


        #endregion ENDInitialisationALL_HarmonicSubGroup_10Min_aggregation

       

        #region INITIALISATION_InterHarmonic_3sec_aggregation

        /// <summary>
        /// Uses the same 10MinStart handover scheme as the per-number harmonic subgroup 3-second
        /// initialiser.
        /// </summary>
        public void InitializeSummaryInterHarmonic3SecAggregation(int InterNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {

            // If the "all" interharmonic 3-second initialiser ran first, the flag is set, so its
            // accumulators are kept and only the per-number summary dictionary is created.
            if (!_IsInterHarmonic3SecAggregationNeeded || _SummaryDataInterHarmonic3SecAggregation == null)
            {
                if (!_IsInterHarmonic3SecAggregationNeeded)
                {
                    _InterHarmonic3SecAggregation = new Dictionary<int, AggregationData>();
                    _InterHarmonic3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                }
                _IsInterHarmonic3SecAggregationNeeded = true;
                _IsSummUpInterHarmonic3SecAggregation = true;

                _SummaryDataInterHarmonic3SecAggregation = new Dictionary<int, SummaryDataAggregation>();

            }

            // For a repeated number, the summary is cleared and any pending 10MinStart entry is
            // dropped. The accumulator stays in place.
            if (_SummaryDataInterHarmonic3SecAggregation.ContainsKey(InterNumber))
            {
                _SummaryDataInterHarmonic3SecAggregation[InterNumber].Clear();

                if (_InterHarmonic3SecAggregation10MinStart.ContainsKey(InterNumber))
                {
                    _InterHarmonic3SecAggregation10MinStart.Remove(InterNumber);
                }

            }
            else
            {
                AggregationData RMSTHS = new RMSThreeSecondsAggregation();
                SummaryDataAggregation SDA = new SummaryDataAggregation(AvgType);

                // Reuses an accumulator the "all" initialiser already created for this number.
                if (!_InterHarmonic3SecAggregation.ContainsKey(InterNumber))
                {
                    _InterHarmonic3SecAggregation.Add(InterNumber, RMSTHS);
                }
                _SummaryDataInterHarmonic3SecAggregation.Add(InterNumber, SDA);
            }


            _SummaryDataInterHarmonic3SecAggregation[InterNumber].AddAttribute(Attribute);

        }

        /// <summary>
        /// Same steps as the per-number subgroup 3-second SummUp, plus a pass through
        /// CheckPercentageFromNominal before the value is summed.
        /// </summary>
        public void SummUpInterHarmonic3SecAggregation(int InterNumber)
        {

            if (_InterHarmonic3SecAggregation[InterNumber].IsGroupFull || (_DoFlush && !_InterHarmonic3SecAggregation[InterNumber].IsEmpty))
            {

                if (_InterHarmonic3SecAggregation[InterNumber].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataInterHarmonic3SecAggregation[InterNumber].Status = SummaryStatus.PartialData;
                }

                _InterHarmonic3SecAggregation[InterNumber].Aggregate();

                double value = _InterHarmonic3SecAggregation[InterNumber].AggregationValue;
                long _StartTimestamp = _InterHarmonic3SecAggregation[InterNumber].StartTime;
                long _TimeStamp = _InterHarmonic3SecAggregation[InterNumber].EndTime;
                long dt = _TimeStamp - _StartTimestamp;
                double d = TimeSpan.FromTicks(dt).TotalSeconds;

                // A pending 10MinStart accumulator, if any, is cloned in as the next window and
                // removed so that it is used only once.
                if (_InterHarmonic3SecAggregation10MinStart.ContainsKey(InterNumber))
                {
                    _InterHarmonic3SecAggregation[InterNumber] = (AggregationData)_InterHarmonic3SecAggregation10MinStart[InterNumber].Clone();
                    _InterHarmonic3SecAggregation10MinStart.Remove(InterNumber);
                }
                else
                {
                    _InterHarmonic3SecAggregation[InterNumber].Clear();

                }

                // The value is adjusted with whatever _CurrentMinimumNominalPercentage holds when
                // the window is summed, not when it started.
                value = CheckPercentageFromNominal(value, _CurrentMinimumNominalPercentage);

                _SummaryDataInterHarmonic3SecAggregation[InterNumber].SummUp(value, d);

                _SummaryDataInterHarmonic3SecAggregation[InterNumber].AddStartAndEndTimeStamp(_StartTimestamp, _TimeStamp);



            }



        }


        #endregion ENDINITIALISATION_InterHarmonic_3sec_aggregation

        #region InitialisationALL_InterHarmonic_3sec_aggregation

        /// <summary>
        /// in that method, algoritms are initialized at nesessary
        /// </summary>
        public void InitializeSummaryInterHarmonicAll3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {

            // This is guarded only by the "all" summary being null. Like the subgroup version, it
            // replaces both interharmonic 3-second dictionaries and so drops per-number
            // accumulators created before.
            if (_SummaryDataInterHarmonicAll3SecAggregation == null)
            {
                _IsInterHarmonic3SecAggregationNeeded = true;


                _InterHarmonic3SecAggregation = new Dictionary<int, AggregationData>();
                _InterHarmonic3SecAggregation10MinStart = new Dictionary<int, AggregationData>();
                _SummaryDataInterHarmonicAll3SecAggregation = new SummaryDataHarmonicAggregation(AvgType);

                // Interharmonic keys run from 0 to MAX_NUMBER_OF_INTER_HARMONICS - 1, with no
                // padding. Add needs no ContainsKey check because the dictionary was just created.
                for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
                {
                    AggregationData RMSTHS = new RMSThreeSecondsAggregation();
                    _InterHarmonic3SecAggregation.Add(i, RMSTHS);

                    if (_InterHarmonic3SecAggregation10MinStart.ContainsKey(i))
                    {
                        _InterHarmonic3SecAggregation10MinStart.Remove(i);
                    }
                }

                // Added once, when the "all" summary is first created.
                delegate_SummUpAggregationParameters del = new delegate_SummUpAggregationParameters(this.SummUpInterHarmonicAll3SecAggregation);
                _AggregationDelegetas.Add(del);
            }

            _SummaryDataInterHarmonicAll3SecAggregation.Clear();
            _SummaryDataInterHarmonicAll3SecAggregation.AddAttribute(Attribute);


        }

        /// <summary>
        /// Key 1, not key 0, is the reference for fullness, flag and timestamps, so
        /// MAX_NUMBER_OF_INTER_HARMONICS must be at least 2 or the first index throws.
        /// </summary>
        public void SummUpInterHarmonicAll3SecAggregation()
        {
            if (_InterHarmonic3SecAggregation[1].IsGroupFull || (_DoFlush && !_InterHarmonic3SecAggregation[1].IsEmpty))
            {


                if (_InterHarmonic3SecAggregation[1].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataInterHarmonicAll3SecAggregation.Status = SummaryStatus.PartialData;
                }

                // The timestamps are taken from key 1 before the loop resets it.
                long _StartTimestamp = _InterHarmonic3SecAggregation[1].StartTime;
                long _TimeStamp = _InterHarmonic3SecAggregation[1].EndTime;
                long dt = _TimeStamp - _StartTimestamp;
                double d = TimeSpan.FromTicks(dt).TotalSeconds;

                // No NaN padding is used here: keys start at 0, so list index i already equals
                // interharmonic i.
                List<double> Aggregation = new List<double>(MAX_NUMBER_OF_INTER_HARMONICS);


                for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
                {
                    _InterHarmonic3SecAggregation[i].Aggregate();
                    double value = _InterHarmonic3SecAggregation[i].AggregationValue;

                    // Each key is reset like the per-number path: a pending 10MinStart clone
                    // replaces it, otherwise it is cleared.
                    if (_InterHarmonic3SecAggregation10MinStart.ContainsKey(i))
                    {
                        _InterHarmonic3SecAggregation[i] = (AggregationData)_InterHarmonic3SecAggregation10MinStart[i].Clone();
                        _InterHarmonic3SecAggregation10MinStart.Remove(i);
                    }
                    else
                    {
                        _InterHarmonic3SecAggregation[i].Clear();
                    }

                    // Every interharmonic value is adjusted individually before it joins the list.
                    value = CheckPercentageFromNominal(value, _CurrentMinimumNominalPercentage);

                    Aggregation.Add(value);

                }
                _SummaryDataInterHarmonicAll3SecAggregation.SummUp(Aggregation, d);

                _SummaryDataInterHarmonicAll3SecAggregation.AddStartAndEndTimeStamp(_StartTimestamp, _TimeStamp, d);


            }



        }


        #endregion ENDInitialisationALL_InterHarmonic_3sec_aggregation

       
        #region INITIALISATION_InterHarmonic_10Min_aggregation

        /// <summary>
        /// Unlike the other per-number initialisers, the accumulator dictionary does not depend on
        /// the flag. It is created only when null, so accumulators from the "all" initialiser
        /// always survive.
        /// </summary>
        public void InitializeSummaryInterHarmonic10MinAggregation(int InterNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {

            if (!_IsInterHarmonic10MinAggregationNeeded || _SummaryDataInterHarmonic10MinAggregation == null)
            {
                _IsInterHarmonic10MinAggregationNeeded = true;
                _IsSummUpInterHarmonic10MinAggregation = true;

                // The per-number summary dictionary is rebuilt whenever the guard is entered.
                _SummaryDataInterHarmonic10MinAggregation = new Dictionary<int, SummaryDataAggregation>();

                if (_InterHarmonic10MinAggregation == null)
                {
                    _InterHarmonic10MinAggregation = new Dictionary<int, AggregationData>();
                }

            }



            // For a repeated number, only the summary is cleared; the accumulator keeps its data.
            if (_SummaryDataInterHarmonic10MinAggregation.ContainsKey(InterNumber))
            {
                _SummaryDataInterHarmonic10MinAggregation[InterNumber].Clear();
            }
            else
            {
                AggregationData RMSTMI = new RMSTenMinutesAggregation();
                SummaryDataAggregation SDA = new SummaryDataAggregation(AvgType);

                // An existing accumulator for this number, for example one from the "all"
                // initialiser, is reused.
                if (!_InterHarmonic10MinAggregation.ContainsKey(InterNumber))
                {
                    _InterHarmonic10MinAggregation.Add(InterNumber, RMSTMI);
                }
                _SummaryDataInterHarmonic10MinAggregation.Add(InterNumber, SDA);
            }

            _SummaryDataInterHarmonic10MinAggregation[InterNumber].AddAttribute(Attribute);


        }

        /// <summary>
        /// This overload serves one interharmonic number. The parameterless overload below feeds
        /// the "all" summary.
        /// </summary>
        public void SummUpInterHarmonic10MinAggregation(int InterNumber)
        {


            if (_InterHarmonic10MinAggregation[InterNumber].IsGroupFull || (_DoFlush && !_InterHarmonic10MinAggregation[InterNumber].IsEmpty))
            {
                // At most one 10-minute value goes into this summary until Initialize clears it.
                // Until then, finished windows stay in the accumulator.
                if(_SummaryDataInterHarmonic10MinAggregation[InterNumber].IsEmpty)
                {

                    if (_InterHarmonic10MinAggregation[InterNumber].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataInterHarmonic10MinAggregation[InterNumber].Status = SummaryStatus.PartialData;
                    }


                    _InterHarmonic10MinAggregation[InterNumber].Aggregate();

                    double value = _InterHarmonic10MinAggregation[InterNumber].AggregationValue;
                    long _StartTimestamp = _InterHarmonic10MinAggregation[InterNumber].StartTime;
                    long _TimeStamp = _InterHarmonic10MinAggregation[InterNumber].EndTime;
                    long dt = _TimeStamp - _StartTimestamp;
                    double d = TimeSpan.FromTicks(dt).TotalSeconds;

                    // The accumulator is cleared after the value and timestamps have been read.
                    _InterHarmonic10MinAggregation[InterNumber].Clear();

                    // The adjustment follows the reset, which has no effect because value is
                    // already a local copy.
                    value = CheckPercentageFromNominal(value, _CurrentMinimumNominalPercentage);

                    _SummaryDataInterHarmonic10MinAggregation[InterNumber].SummUp(value, d);

                    _SummaryDataInterHarmonic10MinAggregation[InterNumber].AddStartAndEndTimeStamp(_StartTimestamp, _TimeStamp);

                }

            }



        }


        #endregion ENDINITIALISATION_InterHarmonic_10Min_aggregation

        #region InitialisationALL_InterHarmonic_10Min_aggregation

        /// <summary>
        /// in that method, algoritms are initialized at nesessary
        /// </summary>
        public void InitializeSummaryInterHarmonicAll10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {

            // This is guarded only by the "all" summary being null. Existing accumulators,
            // including per-number ones, are kept, and only missing keys are added.
            if (_SummaryDataInterHarmonicAll10MinAggregation == null)
            {
                _IsInterHarmonic10MinAggregationNeeded = true;
                _SummaryDataInterHarmonicAll10MinAggregation = new SummaryDataHarmonicAggregation(AvgType);

                if (_InterHarmonic10MinAggregation == null)
                {
                    _InterHarmonic10MinAggregation = new Dictionary<int, AggregationData>();
                }

                // Keys 0 to MAX_NUMBER_OF_INTER_HARMONICS - 1 are ensured, matching the range the
                // "all" SummUp walks.
                for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
                {
                    if (!_InterHarmonic10MinAggregation.ContainsKey(i))
                    {
                        AggregationData RMSTMI = new RMSTenMinutesAggregation();
                        _InterHarmonic10MinAggregation.Add(i, RMSTMI);
                    }

                }

                // The method group resolves to the parameterless overload of
                // SummUpInterHarmonic10MinAggregation, which feeds the "all" summary.
                delegate_SummUpAggregationParameters del = new delegate_SummUpAggregationParameters(this.SummUpInterHarmonic10MinAggregation);
                _AggregationDelegetas.Add(del);

            }

            _SummaryDataInterHarmonicAll10MinAggregation.Clear();
            _SummaryDataInterHarmonicAll10MinAggregation.AddAttribute(Attribute);


        }

        /// <summary>
        /// Key 1 decides when the window is finished, and at most one list is added per Initialize
        /// call. Every key is aggregated, cleared and adjusted in one pass.
        /// </summary>
        public void SummUpInterHarmonic10MinAggregation()
        {
            if (_InterHarmonic10MinAggregation[1].IsGroupFull || (_DoFlush && !_InterHarmonic10MinAggregation[1].IsEmpty))
            {
                if (_SummaryDataInterHarmonicAll10MinAggregation.IsEmpty)
                {
                    if (_InterHarmonic10MinAggregation[1].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataInterHarmonicAll10MinAggregation.Status = SummaryStatus.PartialData;
                    }

                    // These are read from key 1 before the loop clears it.
                    long _StartTimestamp = _InterHarmonic10MinAggregation[1].StartTime;
                    long _TimeStamp = _InterHarmonic10MinAggregation[1].EndTime;
                    long dt = _TimeStamp - _StartTimestamp;
                    double d = TimeSpan.FromTicks(dt).TotalSeconds;

                    List<double> Aggregation = new List<double>(MAX_NUMBER_OF_INTER_HARMONICS);




                    for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
                    {

                        // Each key is aggregated, read and cleared before moving on, so all keys
                        // start a new window together.
                        _InterHarmonic10MinAggregation[i].Aggregate();
                        double value = _InterHarmonic10MinAggregation[i].AggregationValue;
                        _InterHarmonic10MinAggregation[i].Clear();

                        // Each value is adjusted with the current minimum nominal percentage
                        // before it is added at index i.
                        value = CheckPercentageFromNominal(value, _CurrentMinimumNominalPercentage);

                        Aggregation.Add(value);

                    }


                    // The list holds exactly MAX_NUMBER_OF_INTER_HARMONICS values, one per key, in
                    // key order.
                    _SummaryDataInterHarmonicAll10MinAggregation.SummUp(Aggregation, d);

                    _SummaryDataInterHarmonicAll10MinAggregation.AddStartAndEndTimeStamp(_StartTimestamp, _TimeStamp, d);
                }
                

            }



        }


        #endregion ENDInitialisationALL_InterHarmonic_10Min_aggregation

    }

}
