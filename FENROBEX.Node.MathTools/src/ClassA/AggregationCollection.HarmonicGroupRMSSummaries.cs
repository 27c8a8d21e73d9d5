/*
 * Keeps per-harmonic RMS aggregators for harmonic groups and subgroups over 3-second and 10-minute
 * windows, and turns each closed window into an entry in a summary object. Each family has an
 * Initialize method and a SummUp method. Initialize builds a dictionary of raw aggregators keyed
 * by harmonic number, plus either one summary per harmonic or one combined summary for every
 * harmonic. SummUp runs when an aggregator reports a full window or a flush is requested: it
 * aggregates, reads the value and time span, resets the aggregator, then hands the value and time
 * stamps to the summary. Initialize must run before the matching SummUp, because SummUp indexes
 * the dictionaries directly and a missing harmonic key throws KeyNotFoundException.
 */
#region Usings

using System;
using System.Linq;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Logger;
using FENROBEX.Node.Common.Data.Enums;

#endregion

namespace FENROBEX.Node.MathTools.ClassA
{
    public partial class AggregationCollection
    {
        #region Shared

        /// <summary>
        /// Sets up, or restarts, the 10-minute group RMS summary for one harmonic. The raw
        /// aggregators in _HarmonicGroupRMS10MinAggregation are shared with the combined 10-minute
        /// group summary set up further down.
        /// </summary>
        public void InitializeSummaryHarmonicGroupRMS10MinAggregation(Int32 HarmonicNumber, CodesAttribute Attribute,
                                                                      AvgCalculationType AvgType)
        {
            // The setup block runs on the first call for this family, or when the combined
            // initializer already set the needed flag but no per-harmonic summary dictionary
            // exists yet.
            if (!_IsHarmonicGroupRMS10MinAggregationNeeded || _SummaryDataHarmonicGroupRMS10MinAggregation == null)
            {
                if (!_IsHarmonicGroupRMS10MinAggregationNeeded)
                {
                    // The raw dictionary is created only when the family was not yet needed, so
                    // aggregators already added by the combined initializer are kept.
                    _HarmonicGroupRMS10MinAggregation = new Dictionary<Int32, AggregationData>();
                }
                _IsHarmonicGroupRMS10MinAggregationNeeded = true;
                // This per-harmonic path registers no delegate in _AggregationDelegetas; it sets
                // this flag instead, unlike the combined initializer.
                _IsSummUpHarmonicGroupRMS10MinAggregation = true;
                _SummaryDataHarmonicGroupRMS10MinAggregation = new Dictionary<Int32, SummaryDataAggregation>();
            }

            if (_SummaryDataHarmonicGroupRMS10MinAggregation.ContainsKey(HarmonicNumber))
            {
                // A repeated call for a harmonic that already has a summary empties that summary
                // but leaves its raw aggregator, and any data collected in it, untouched.
                _SummaryDataHarmonicGroupRMS10MinAggregation[HarmonicNumber].Clear();
            }
            else
            {
                AggregationData RMSAggregation;
                SummaryDataAggregation SummaryAggregation;

                RMSAggregation = new RMSTenMinutesAggregation();
                SummaryAggregation = new SummaryDataAggregation(AvgType);

                // The harmonic may already have an aggregator from the combined initializer; in
                // that case the new one is dropped and the existing one is reused.
                if (!_HarmonicGroupRMS10MinAggregation.ContainsKey(HarmonicNumber))
                {
                    _HarmonicGroupRMS10MinAggregation.Add(HarmonicNumber, RMSAggregation);
                }
                _SummaryDataHarmonicGroupRMS10MinAggregation.Add(HarmonicNumber, SummaryAggregation);
            }
            // Runs on both branches, after the summary has been cleared or newly created.
            _SummaryDataHarmonicGroupRMS10MinAggregation[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes one 10-minute window for a single harmonic; the harmonic must have been
        /// initialized, or the dictionary lookup throws.
        /// </summary>
        public void SummUpHarmonicGroupRMS10MinAggregation(Int32 HarmonicNumber)
        {
            // A window is closed when the aggregator reports a full group; during a flush a partly
            // filled window is closed too, but an empty aggregator is skipped.
            if (_HarmonicGroupRMS10MinAggregation[HarmonicNumber].IsGroupFull || (_DoFlush && !_HarmonicGroupRMS10MinAggregation[HarmonicNumber].IsEmpty))
            {
                // The summary takes a single 10-minute value: once it holds data, later windows
                // are neither summed up nor cleared here until the initializer clears the summary.
                if (_SummaryDataHarmonicGroupRMS10MinAggregation[HarmonicNumber].IsEmpty)
                {
                    // A window flagged with missing cycles marks the summary as partial; nothing
                    // in this file sets Status back.
                    if (_HarmonicGroupRMS10MinAggregation[HarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicGroupRMS10MinAggregation[HarmonicNumber].Status = SummaryStatus.PartialData;
                    }
                    // Aggregate computes the result for the collected window, which is then read
                    // from AggregationValue.
                    _HarmonicGroupRMS10MinAggregation[HarmonicNumber].Aggregate();
                    Double AggregationValue = _HarmonicGroupRMS10MinAggregation[HarmonicNumber].AggregationValue;
                    Int64 StartTime = _HarmonicGroupRMS10MinAggregation[HarmonicNumber].StartTime;
                    Int64 EndTime = _HarmonicGroupRMS10MinAggregation[HarmonicNumber].EndTime;
                    // Time stamps are in 100 ns ticks: EndTime - StartTime = 6,000,000,000 ticks
                    // gives 600 seconds for a full 10-minute window, while a flushed partial
                    // window gives less.
                    Int64 TimeSpanInTicks = EndTime - StartTime;
                    Double AggregationDataSpan = TimeSpan.FromTicks(TimeSpanInTicks).TotalSeconds;

                    // The aggregator is cleared only after the value and both time stamps have
                    // been read, so those still describe the closed window and the next one starts
                    // empty.
                    _HarmonicGroupRMS10MinAggregation[HarmonicNumber].Clear();

                    // The RMS value passes through CheckPercentageFromNominal with the current
                    // minimum nominal percentage before it reaches the summary; the percentage
                    // variants further down skip this step.
                    AggregationValue = CheckPercentageFromNominal(AggregationValue, _CurrentMinimumNominalPercentage);

                    // The span in seconds goes with the value, so the summary gets the length of
                    // the window the value came from.
                    _SummaryDataHarmonicGroupRMS10MinAggregation[HarmonicNumber].SummUp(AggregationValue, AggregationDataSpan);

                    _SummaryDataHarmonicGroupRMS10MinAggregation[HarmonicNumber].AddStartAndEndTimeStamp(StartTime, EndTime
                        );
                }
            }
        }

        /// <summary>
        /// Sets up, or restarts, one combined summary that receives the 10-minute group RMS of
        /// every harmonic from 1 to _MaxNumberOfHarmonics in a single call.
        /// </summary>
        public void InitializeSummaryHarmonicGroupAllRMS10MinAggregation(CodesAttribute Attribute,
                                                                 AvgCalculationType AvgType)
        {
            // After the first setup both conditions are false, so later calls only clear the
            // combined summary and add the attribute.
            if (!_IsHarmonicGroupRMS10MinAggregationNeeded || _SummaryDataHarmonicGroupAllRMS10MinAggregation == null)
            {
                if (!_IsHarmonicGroupRMS10MinAggregationNeeded)
                {
                    // Created only if no per-harmonic initializer has made it already, so their
                    // aggregators are kept.
                    _HarmonicGroupRMS10MinAggregation = new Dictionary<Int32, AggregationData>();
                }
                _IsHarmonicGroupRMS10MinAggregationNeeded = true;
                _SummaryDataHarmonicGroupAllRMS10MinAggregation = new SummaryDataHarmonicAggregation(AvgType);
                // Adds aggregators for keys 1 to _MaxNumberOfHarmonics, e.g. keys 1 to 50 when the
                // maximum is 50, skipping keys a per-harmonic initializer already added.
                for (Int32 Harmonic = 0; Harmonic < _MaxNumberOfHarmonics; Harmonic++)
                {
                    if (!_HarmonicGroupRMS10MinAggregation.ContainsKey(Harmonic + 1))
                    {
                        AggregationData Aggregation;
                        Aggregation = new RMSTenMinutesAggregation();
                        _HarmonicGroupRMS10MinAggregation.Add(Harmonic + 1, Aggregation);
                    }
                }
                // Registration sits inside the setup block, so the SummUp method is added to
                // _AggregationDelegetas once per setup and not on every call.
                delegate_SummUpAggregationParameters TempDelegate = SummUpHarmonicGroupAllRMS10MinAggregation;
                _AggregationDelegetas.Add(TempDelegate);
            }

            // Clearing runs on every call, so a repeated call restarts the combined summary
            // without re-registering the delegate.
            _SummaryDataHarmonicGroupAllRMS10MinAggregation.Clear();
            _SummaryDataHarmonicGroupAllRMS10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes one 10-minute window for all harmonics at once. Harmonic 1 is the reference: its
        /// full flag, emptiness, missing-cycles flag and time stamps decide for the whole set.
        /// </summary>
        public void SummUpHarmonicGroupAllRMS10MinAggregation()
        {
            if (_HarmonicGroupRMS10MinAggregation[1].IsGroupFull || (_DoFlush && !_HarmonicGroupRMS10MinAggregation[1].IsEmpty))
            {
                // As in the single-harmonic version, only one set of values is taken until the
                // initializer clears the combined summary.
                if (_SummaryDataHarmonicGroupAllRMS10MinAggregation.IsEmpty)
                {
                    if (_HarmonicGroupRMS10MinAggregation[1].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicGroupAllRMS10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    // The time stamps of harmonic 1 are used for the whole set of harmonics.
                    Int64 StartTime = _HarmonicGroupRMS10MinAggregation[1].StartTime;
                    Int64 EndTime = _HarmonicGroupRMS10MinAggregation[1].EndTime;
                    Int64 TimeSpanInTicks = EndTime - StartTime;
                    Double AggregationDataSpan = TimeSpan.FromTicks(TimeSpanInTicks).TotalSeconds;
                    // The list is indexed by harmonic number: index 0 holds NaN, so with a maximum
                    // of 3 it becomes [NaN, h1, h2, h3].
                    List<Double> AggregationValue = new List<Double>(_MaxNumberOfHarmonics);
                    AggregationValue.Add(double.NaN);
                    for (Int32 Harmonic = 1; Harmonic <= _MaxNumberOfHarmonics; Harmonic++)
                    {
                        // Each harmonic is aggregated, read, cleared and passed through
                        // CheckPercentageFromNominal in turn; the loop needs keys 1 to
                        // _MaxNumberOfHarmonics, which the combined initializer creates.
                        _HarmonicGroupRMS10MinAggregation[Harmonic].Aggregate();
                        Double RMSValue = _HarmonicGroupRMS10MinAggregation[Harmonic].AggregationValue;
                        _HarmonicGroupRMS10MinAggregation[Harmonic].Clear();
                        RMSValue = CheckPercentageFromNominal(RMSValue, _CurrentMinimumNominalPercentage);
                        AggregationValue.Add(RMSValue);
                    }
                    _SummaryDataHarmonicGroupAllRMS10MinAggregation.SummUp(AggregationValue,
                                                                           AggregationDataSpan);
                    // The combined summary's time stamp call also takes the span in seconds,
                    // unlike the single-harmonic summaries.
                    _SummaryDataHarmonicGroupAllRMS10MinAggregation.AddStartAndEndTimeStamp(StartTime,
                                                                                            EndTime, AggregationDataSpan
                        );
                }
            }
        }

        /// <summary>
        /// Sets up, or restarts, the 3-second subgroup RMS summary for one harmonic. Besides the
        /// raw aggregators, this family keeps _HarmonicSubGroupRMS3SecAggregation10MinStart, a
        /// per-harmonic store of aggregator state that SummUp restores from.
        /// </summary>
        public void InitializeSummaryHarmonicSubGroupRMS3SecAggregation(Int32 HarmonicNumber, CodesAttribute Attribute,
                                                                        AvgCalculationType AvgType)
        {
            if (!_IsHarmonicSubGroupRMS3SecAggregationNeeded || _SummaryDataHarmonicSubGroupRMS3SecAggregation == null)
            {
                if (!_IsHarmonicSubGroupRMS3SecAggregationNeeded)
                {
                    _HarmonicSubGroupRMS3SecAggregation = new Dictionary<Int32, AggregationData>();
                    // Both dictionaries are created together, so the start store exists before
                    // SummUp looks up harmonics in it.
                    _HarmonicSubGroupRMS3SecAggregation10MinStart = new Dictionary<Int32, AggregationData>();
                }
                _IsHarmonicSubGroupRMS3SecAggregationNeeded = true;
                _IsSummUpHarmonicSubGroupRMS3SecAggregation = true;
                _SummaryDataHarmonicSubGroupRMS3SecAggregation = new Dictionary<int, SummaryDataAggregation>();
            }

            if (_SummaryDataHarmonicSubGroupRMS3SecAggregation.ContainsKey(HarmonicNumber))
            {
                // Restarting a harmonic also drops any pending start state for it, so the first
                // window after the restart does not begin from state stored before it.
                _SummaryDataHarmonicSubGroupRMS3SecAggregation[HarmonicNumber].Clear();
                if (_HarmonicSubGroupRMS3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _HarmonicSubGroupRMS3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
            }
            else
            {
                AggregationData RMSAggregation;
                SummaryDataAggregation SummaryAggregation;

                // A 3-second aggregator is created here; if the harmonic already has one, that one
                // is reused and this one is dropped.
                RMSAggregation = new RMSThreeSecondsAggregation();
                SummaryAggregation = new SummaryDataAggregation(AvgType);

                if (!_HarmonicSubGroupRMS3SecAggregation.ContainsKey(HarmonicNumber))
                {
                    _HarmonicSubGroupRMS3SecAggregation.Add(HarmonicNumber, RMSAggregation);
                }
                _SummaryDataHarmonicSubGroupRMS3SecAggregation.Add(HarmonicNumber, SummaryAggregation);
            }
            _SummaryDataHarmonicSubGroupRMS3SecAggregation[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes one 3-second window for a single harmonic. Unlike the 10-minute methods there is
        /// no IsEmpty check on the summary, so every closed window adds another value to it.
        /// </summary>
        public void SummUpHarmonicSubGroupRMS3SecAggregation(Int32 HarmonicNumber)
        {
            if (_HarmonicSubGroupRMS3SecAggregation[HarmonicNumber].IsGroupFull || (_DoFlush && !_HarmonicSubGroupRMS3SecAggregation[HarmonicNumber].IsEmpty))
            {
                // Checked before Aggregate and before the aggregator is reset below, while the
                // flag still belongs to the window being closed.
                if (_HarmonicSubGroupRMS3SecAggregation[HarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicSubGroupRMS3SecAggregation[HarmonicNumber].Status = SummaryStatus.PartialData;
                }

                _HarmonicSubGroupRMS3SecAggregation[HarmonicNumber].Aggregate();
                Double AggregationValue = _HarmonicSubGroupRMS3SecAggregation[HarmonicNumber].AggregationValue;
                Int64 StartTime = _HarmonicSubGroupRMS3SecAggregation[HarmonicNumber].StartTime;
                Int64 EndTime = _HarmonicSubGroupRMS3SecAggregation[HarmonicNumber].EndTime;
                // For a 3-second window the tick difference is about 30,000,000 ticks, which
                // TotalSeconds turns into 3.0.
                Int64 TimeSpanInTicks = EndTime - StartTime;
                Double AggregationDataSpan = TimeSpan.FromTicks(TimeSpanInTicks).TotalSeconds;

                // If a start state was stored for this harmonic, the next window begins from a
                // clone of it instead of from an empty aggregator, and the stored entry is removed
                // so it is used once; otherwise the aggregator is simply cleared.
                if (_HarmonicSubGroupRMS3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _HarmonicSubGroupRMS3SecAggregation[HarmonicNumber] =
                        (AggregationData)_HarmonicSubGroupRMS3SecAggregation10MinStart[HarmonicNumber].Clone();
                    _HarmonicSubGroupRMS3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
                else
                {
                    _HarmonicSubGroupRMS3SecAggregation[HarmonicNumber].Clear();
                }

                // Uses the value read before the reset above, so the replaced or cleared
                // aggregator does not affect it.
                AggregationValue = CheckPercentageFromNominal(AggregationValue, _CurrentMinimumNominalPercentage);

                // Each call adds one more 3-second value, with its span, to this harmonic's
                // summary.
                _SummaryDataHarmonicSubGroupRMS3SecAggregation[HarmonicNumber].SummUp(AggregationValue,
                                                                                      AggregationDataSpan);
                _SummaryDataHarmonicSubGroupRMS3SecAggregation[HarmonicNumber].AddStartAndEndTimeStamp(StartTime, EndTime
                    );
            }
        }

        /// <summary>
        /// Sets up, or restarts, the combined 3-second subgroup summary. Setup depends only on the
        /// combined summary being null, not on the needed flag, and assigns new raw and start-store
        /// dictionaries when it runs.
        /// </summary>
        public void InitializeSummaryHarmonicSubGroupAllRMS3SecAggregation(CodesAttribute Attribute,
                                                                           AvgCalculationType AvgType)
        {
            if (_SummaryDataHarmonicSubGroupAllRMS3SecAggregation == null)
            {
                _IsHarmonicSubGroupRMS3SecAggregationNeeded = true;
                _HarmonicSubGroupRMS3SecAggregation = new Dictionary<Int32, AggregationData>();
                _HarmonicSubGroupRMS3SecAggregation10MinStart = new Dictionary<Int32, AggregationData>();
                _SummaryDataHarmonicSubGroupAllRMS3SecAggregation = new SummaryDataHarmonicAggregation(AvgType);

                // Fills keys 1 to _MaxNumberOfHarmonics with 3-second aggregators.
                for (Int32 Harmonic = 0; Harmonic < _MaxNumberOfHarmonics; Harmonic++)
                {
                    if (!_HarmonicSubGroupRMS3SecAggregation.ContainsKey(Harmonic + 1))
                    {
                        AggregationData Aggregation;
                        Aggregation = new RMSThreeSecondsAggregation();
                        _HarmonicSubGroupRMS3SecAggregation.Add(Harmonic + 1, Aggregation);
                    }
                    if (_HarmonicSubGroupRMS3SecAggregation10MinStart.ContainsKey(Harmonic + 1))
                    {
                        _HarmonicSubGroupRMS3SecAggregation10MinStart.Remove(Harmonic + 1);
                    }
                }
                // Registered inside the setup block, so the combined SummUp is added once per
                // setup.
                delegate_SummUpAggregationParameters TempDelegate = SummUpHarmonicSubGroupAllRMS3SecAggregation;
                _AggregationDelegetas.Add(TempDelegate);
            }
            // Runs on every call, so a repeated call restarts the combined summary.
            _SummaryDataHarmonicSubGroupAllRMS3SecAggregation.Clear();
            _SummaryDataHarmonicSubGroupAllRMS3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes one 3-second window for every harmonic, with harmonic 1 as the reference for the
        /// trigger, partial flag and time stamps. Like the single-harmonic 3-second method, it adds
        /// a set on each closed window without checking whether the summary is empty.
        /// </summary>
        public void SummUpHarmonicSubGroupAllRMS3SecAggregation()
        {
            if (_HarmonicSubGroupRMS3SecAggregation[1].IsGroupFull || (_DoFlush && !_HarmonicSubGroupRMS3SecAggregation[1].IsEmpty))
            {
                if (_HarmonicSubGroupRMS3SecAggregation[1].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicSubGroupAllRMS3SecAggregation.Status = SummaryStatus.PartialData;
                }
                Int64 StartTime = _HarmonicSubGroupRMS3SecAggregation[1].StartTime;
                Int64 EndTime = _HarmonicSubGroupRMS3SecAggregation[1].EndTime;
                Int64 TimeSpanInTicks = EndTime - StartTime;
                Double AggregationDataSpan = TimeSpan.FromTicks(TimeSpanInTicks).TotalSeconds;
                // Index 0 holds NaN so that list positions equal harmonic numbers, as in the
                // 10-minute combined method.
                List<Double> AggregationValue = new List<Double>(_MaxNumberOfHarmonics);
                AggregationValue.Add(double.NaN);
                for (Int32 Harmonic = 1; Harmonic <= _MaxNumberOfHarmonics; Harmonic++)
                {
                    _HarmonicSubGroupRMS3SecAggregation[Harmonic].Aggregate();
                    Double RMSValue = _HarmonicSubGroupRMS3SecAggregation[Harmonic].AggregationValue;
                    // Each harmonic restores its own stored start state if it has one, otherwise
                    // it is cleared; a stored entry is consumed once.
                    if (_HarmonicSubGroupRMS3SecAggregation10MinStart.ContainsKey(Harmonic))
                    {
                        _HarmonicSubGroupRMS3SecAggregation[Harmonic] =
                            (AggregationData)_HarmonicSubGroupRMS3SecAggregation10MinStart[Harmonic].Clone();
                        _HarmonicSubGroupRMS3SecAggregation10MinStart.Remove(Harmonic);
                    }
                    else
                    {
                        _HarmonicSubGroupRMS3SecAggregation[Harmonic].Clear();
                    }
                    // The value read before the reset goes through the nominal check and is
                    // appended at index Harmonic.
                    RMSValue = CheckPercentageFromNominal(RMSValue, _CurrentMinimumNominalPercentage);
                    AggregationValue.Add(RMSValue);
                }
                _SummaryDataHarmonicSubGroupAllRMS3SecAggregation.SummUp(AggregationValue, AggregationDataSpan);
                // The start and end time stamps of harmonic 1, with the span in seconds, are
                // recorded for the whole set.
                _SummaryDataHarmonicSubGroupAllRMS3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime,
                                                                                          AggregationDataSpan);
            }
        }

        /// <summary>
        /// Same scheme as the 10-minute group initializer above, applied to the subgroup
        /// dictionaries; the raw aggregators are shared with the combined 10-minute subgroup
        /// summary.
        /// </summary>
        public void InitializeSummaryHarmonicSubGroupRMS10MinAggregation(Int32 HarmonicNumber,
                                                                         CodesAttribute Attribute,
                                                                         AvgCalculationType AvgType)
        {
            if (!_IsHarmonicSubGroupRMS10MinAggregationNeeded || _SummaryDataHarmonicSubGroupRMS10MinAggregation == null)
            {
                if (!_IsHarmonicSubGroupRMS10MinAggregationNeeded)
                {
                    // Created only on first need, so aggregators added by the combined subgroup
                    // initializer are kept.
                    _HarmonicSubGroupRMS10MinAggregation = new Dictionary<Int32, AggregationData>();
                }
                _IsHarmonicSubGroupRMS10MinAggregationNeeded = true;
                _IsSummUpHarmonicSubGroupRMS10MinAggregation = true;
                _SummaryDataHarmonicSubGroupRMS10MinAggregation = new Dictionary<Int32, SummaryDataAggregation>();
            }

            // A repeated call for the same harmonic clears its summary and keeps its aggregator.
            if (_SummaryDataHarmonicSubGroupRMS10MinAggregation.ContainsKey(HarmonicNumber))
            {
                _SummaryDataHarmonicSubGroupRMS10MinAggregation[HarmonicNumber].Clear();
            }
            else
            {
                AggregationData RMSAggregation;
                SummaryDataAggregation SummaryAggregation;

                RMSAggregation = new RMSTenMinutesAggregation();
                SummaryAggregation = new SummaryDataAggregation(AvgType);

                // Reuses an aggregator the combined initializer may already have added for this
                // key.
                if (!_HarmonicSubGroupRMS10MinAggregation.ContainsKey(HarmonicNumber))
                {
                    _HarmonicSubGroupRMS10MinAggregation.Add(HarmonicNumber, RMSAggregation);
                }
                _SummaryDataHarmonicSubGroupRMS10MinAggregation.Add(HarmonicNumber, SummaryAggregation);
            }
            _SummaryDataHarmonicSubGroupRMS10MinAggregation[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes a 10-minute subgroup window for one harmonic, taking one value per summary until
        /// the initializer clears it.
        /// </summary>
        public void SummUpHarmonicSubGroupRMS10MinAggregation(Int32 HarmonicNumber)
        {
            if (_HarmonicSubGroupRMS10MinAggregation[HarmonicNumber].IsGroupFull || (_DoFlush && !_HarmonicSubGroupRMS10MinAggregation[HarmonicNumber].IsEmpty))
            {
                // While the summary holds a value, the raw aggregator is left as it is here.
                if (_SummaryDataHarmonicSubGroupRMS10MinAggregation[HarmonicNumber].IsEmpty)
                {
                    if (_HarmonicSubGroupRMS10MinAggregation[HarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicSubGroupRMS10MinAggregation[HarmonicNumber].Status = SummaryStatus.PartialData;
                    }
                    _HarmonicSubGroupRMS10MinAggregation[HarmonicNumber].Aggregate();
                    Double AggregationValue = _HarmonicSubGroupRMS10MinAggregation[HarmonicNumber].AggregationValue;
                    Int64 StartTime = _HarmonicSubGroupRMS10MinAggregation[HarmonicNumber].StartTime;
                    Int64 EndTime = _HarmonicSubGroupRMS10MinAggregation[HarmonicNumber].EndTime;
                    // A flushed window of 9 minutes, 5,400,000,000 ticks, gives a span of 540
                    // seconds.
                    Int64 TimeSpanInTicks = EndTime - StartTime;
                    Double AggregationDataSpan = TimeSpan.FromTicks(TimeSpanInTicks).TotalSeconds;

                    // Cleared after the value and time stamps have been read, so the next
                    // 10-minute window starts empty.
                    _HarmonicSubGroupRMS10MinAggregation[HarmonicNumber].Clear();
                    AggregationValue = CheckPercentageFromNominal(AggregationValue, _CurrentMinimumNominalPercentage);
                    _SummaryDataHarmonicSubGroupRMS10MinAggregation[HarmonicNumber].SummUp(AggregationValue,
                                                                                           AggregationDataSpan);
                    _SummaryDataHarmonicSubGroupRMS10MinAggregation[HarmonicNumber].AddStartAndEndTimeStamp(StartTime,
                                                                                                            EndTime);
                }
            }
        }

        /// <summary>
        /// Sets up, or restarts, the combined 10-minute subgroup summary for harmonics 1 to
        /// _MaxNumberOfHarmonics, registering its SummUp method once per setup.
        /// </summary>
        public void InitializeSummaryHarmonicSubGroupAllRMS10MinAggregation(CodesAttribute Attribute,
                                                                            AvgCalculationType AvgType)
        {
            if (!_IsHarmonicSubGroupRMS10MinAggregationNeeded || _SummaryDataHarmonicSubGroupAllRMS10MinAggregation == null)
            {
                if (!_IsHarmonicSubGroupRMS10MinAggregationNeeded)
                {
                    // Created only on first need, so per-harmonic subgroup aggregators already
                    // present are kept.
                    _HarmonicSubGroupRMS10MinAggregation = new Dictionary<Int32, AggregationData>();
                }
                _IsHarmonicSubGroupRMS10MinAggregationNeeded = true;
                _SummaryDataHarmonicSubGroupAllRMS10MinAggregation = new SummaryDataHarmonicAggregation(AvgType);
                // Adds keys 1 to _MaxNumberOfHarmonics, skipping any key that already has an
                // aggregator.
                for (Int32 Harmonic = 0; Harmonic < _MaxNumberOfHarmonics; Harmonic++)
                {
                    if (!_HarmonicSubGroupRMS10MinAggregation.ContainsKey(Harmonic + 1))
                    {
                        AggregationData Aggregation;
                        Aggregation = new RMSTenMinutesAggregation();
                        _HarmonicSubGroupRMS10MinAggregation.Add(Harmonic + 1, Aggregation);
                    }
                }
                delegate_SummUpAggregationParameters TempDelegate = SummUpHarmonicSubGroupAllRMS10MinAggregation;
                _AggregationDelegetas.Add(TempDelegate);
            }

            // Runs on every call, restarting the combined summary without registering the delegate
            // again.
            _SummaryDataHarmonicSubGroupAllRMS10MinAggregation.Clear();
            _SummaryDataHarmonicSubGroupAllRMS10MinAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Combined 10-minute subgroup close; harmonic 1 decides the trigger, partial flag and time
        /// stamps for all harmonics.
        /// </summary>
        public void SummUpHarmonicSubGroupAllRMS10MinAggregation()
        {
            if (_HarmonicSubGroupRMS10MinAggregation[1].IsGroupFull || (_DoFlush && !_HarmonicSubGroupRMS10MinAggregation[1].IsEmpty))
            {
                // Only one set of values is taken until the initializer clears the combined
                // summary.
                if (_SummaryDataHarmonicSubGroupAllRMS10MinAggregation.IsEmpty)
                {
                    if (_HarmonicSubGroupRMS10MinAggregation[1].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicSubGroupAllRMS10MinAggregation.Status = SummaryStatus.PartialData;
                    }
                    Int64 StartTime = _HarmonicSubGroupRMS10MinAggregation[1].StartTime;
                    Int64 EndTime = _HarmonicSubGroupRMS10MinAggregation[1].EndTime;
                    Int64 TimeSpanInTicks = EndTime - StartTime;
                    Double AggregationDataSpan = TimeSpan.FromTicks(TimeSpanInTicks).TotalSeconds;
                    List<Double> AggregationValue = new List<Double>(_MaxNumberOfHarmonics);
                    // The NaN at index 0 keeps list positions equal to harmonic numbers.
                    AggregationValue.Add(double.NaN);
                    for (Int32 Harmonic = 1; Harmonic <= _MaxNumberOfHarmonics; Harmonic++)
                    {
                        // Every harmonic is aggregated, read, cleared and checked against the
                        // nominal percentage before being appended.
                        _HarmonicSubGroupRMS10MinAggregation[Harmonic].Aggregate();
                        Double RMSValue = _HarmonicSubGroupRMS10MinAggregation[Harmonic].AggregationValue;
                        _HarmonicSubGroupRMS10MinAggregation[Harmonic].Clear();
                        RMSValue = CheckPercentageFromNominal(RMSValue, _CurrentMinimumNominalPercentage);
                        AggregationValue.Add(RMSValue);
                    }
                    _SummaryDataHarmonicSubGroupAllRMS10MinAggregation.SummUp(AggregationValue,
                                                                              AggregationDataSpan);
                    _SummaryDataHarmonicSubGroupAllRMS10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime,
                                                                                               AggregationDataSpan);
                }
            }
        }

        /// <summary>
        /// Sets up, or restarts, the 3-second group RMS percentage summary for one harmonic,
        /// following the 3-second subgroup scheme, including the start store
        /// _HarmonicGroupRMSPercentage3SecAggregation10MinStart.
        /// </summary>
        public void InitializeSummaryHarmonicGroupRMSPercentage3SecAggregation(Int32 HarmonicNumber,
                                                                               CodesAttribute Attribute,
                                                                               AvgCalculationType AvgType)
        {
            if (!_IsHarmonicGroupRMSPercentage3SecAggregationNeeded || _SummaryDataHarmonicGroupRMSPercentage3SecAggregation == null)
            {
                if (!_IsHarmonicGroupRMSPercentage3SecAggregationNeeded)
                {
                    _HarmonicGroupRMSPercentage3SecAggregation = new Dictionary<Int32, AggregationData>();
                    _HarmonicGroupRMSPercentage3SecAggregation10MinStart = new Dictionary<Int32, AggregationData>();
                }
                _IsHarmonicGroupRMSPercentage3SecAggregationNeeded = true;
                _IsSummUpHarmonicGroupRMSPercentage3SecAggregation = true;
                _SummaryDataHarmonicGroupRMSPercentage3SecAggregation = new Dictionary<Int32, SummaryDataAggregation>();
            }

            if (_SummaryDataHarmonicGroupRMSPercentage3SecAggregation.ContainsKey(HarmonicNumber))
            {
                _SummaryDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].Clear();
                // Restarting also drops any stored start state for this harmonic.
                if (_HarmonicGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _HarmonicGroupRMSPercentage3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
            }
            else
            {
                AggregationData RMSAggregation;
                SummaryDataAggregation SummaryAggregation;

                RMSAggregation = new RMSThreeSecondsAggregation();
                SummaryAggregation = new SummaryDataAggregation(AvgType);

                if (!_HarmonicGroupRMSPercentage3SecAggregation.ContainsKey(HarmonicNumber))
                {
                    _HarmonicGroupRMSPercentage3SecAggregation.Add(HarmonicNumber, RMSAggregation);
                }
                _SummaryDataHarmonicGroupRMSPercentage3SecAggregation.Add(HarmonicNumber, SummaryAggregation);
            }
            _SummaryDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes one 3-second percentage window for one harmonic, adding a value on each closed
        /// window. The value goes to the summary as aggregated, without CheckPercentageFromNominal.
        /// </summary>
        public void SummUpHarmonicGroupRMSPercentage3SecAggregation(Int32 HarmonicNumber)
        {
            if (_HarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].IsGroupFull || (_DoFlush && !_HarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].IsEmpty))
            {
                // Checked before the aggregator is reset, while the flag still belongs to the
                // closed window.
                if (_HarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].Status = SummaryStatus.PartialData;
                }

                _HarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].Aggregate();
                Double AggregationValue = _HarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].AggregationValue;
                Int64 StartTime = _HarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].StartTime;
                Int64 EndTime = _HarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].EndTime;
                Int64 TimeSpanInTicks = EndTime - StartTime;
                Double AggregationDataSpan = TimeSpan.FromTicks(TimeSpanInTicks).TotalSeconds;
                // A stored start state seeds the next window through a clone and is then removed;
                // otherwise the aggregator is cleared.
                if (_HarmonicGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                {
                    _HarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber] =
                        (AggregationData)_HarmonicGroupRMSPercentage3SecAggregation10MinStart[HarmonicNumber].Clone();
                    _HarmonicGroupRMSPercentage3SecAggregation10MinStart.Remove(HarmonicNumber);
                }
                else
                {
                    _HarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].Clear();
                }

                // The aggregated percentage is passed on unchanged together with its span in
                // seconds.
                _SummaryDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].SummUp(AggregationValue,
                                                                                             AggregationDataSpan);
                _SummaryDataHarmonicGroupRMSPercentage3SecAggregation[HarmonicNumber].AddStartAndEndTimeStamp(StartTime,
                                                                                                              EndTime);
            }
        }

        /// <summary>
        /// Sets up, or restarts, the combined 3-second percentage summary. Its aggregators start at
        /// harmonic 2, so this initializer adds no entry for harmonic 1.
        /// </summary>
        public void InitializeSummaryHarmonicGroupAllRMSPercentage3SecAggregation(CodesAttribute Attribute,
                                                                                  AvgCalculationType AvgType
            )
        {
            if (_SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation == null)
            {
                _IsHarmonicGroupRMSPercentage3SecAggregationNeeded = true;
                _HarmonicGroupRMSPercentage3SecAggregation = new Dictionary<Int32, AggregationData>();   
                _HarmonicGroupRMSPercentage3SecAggregation10MinStart = new Dictionary<Int32, AggregationData>();
                _SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation =
                    new SummaryDataHarmonicAggregation(AvgType);
                // The counter runs from 1 to _MaxNumberOfHarmonics - 1 and keys use Harmonic + 1,
                // so keys 2 to _MaxNumberOfHarmonics are filled; with a maximum of 50 that is 49
                // aggregators, keys 2 to 50.
                for (int Harmonic = 1; Harmonic < _MaxNumberOfHarmonics; Harmonic++)
                {
                    if (!_HarmonicGroupRMSPercentage3SecAggregation.ContainsKey(Harmonic + 1))
                    {
                        AggregationData Aggregation;
                        Aggregation = new RMSThreeSecondsAggregation();
                        _HarmonicGroupRMSPercentage3SecAggregation.Add(Harmonic + 1, Aggregation);
                    }
                    if (_HarmonicGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(Harmonic + 1))
                    {
                        _HarmonicGroupRMSPercentage3SecAggregation10MinStart.Remove(Harmonic + 1);
                    }
                }
                // Registered inside the setup block, so the combined SummUp is added once per
                // setup.
                delegate_SummUpAggregationParameters TempDelegate = SummUpHarmonicGroupAllRMSPercentage3SecAggregation;
                _AggregationDelegetas.Add(TempDelegate);
            }
            // Runs on every call, so a repeated call restarts the combined summary.
            _SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation.Clear();
            _SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// Combined 3-second percentage close. Harmonic 2, the lowest key the combined initializer
        /// adds, is the reference for the trigger, partial flag and time stamps.
        /// </summary>
        public void SummUpHarmonicGroupAllRMSPercentage3SecAggregation()
        {
            if (_HarmonicGroupRMSPercentage3SecAggregation[2].IsGroupFull || (_DoFlush && !_HarmonicGroupRMSPercentage3SecAggregation[2].IsEmpty))
            {
                if (_HarmonicGroupRMSPercentage3SecAggregation[2].Flagd == CodesFlaged.MissingCycles)
                {
                    _SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation.Status = SummaryStatus.PartialData;
                }
                Int64 StartTime = _HarmonicGroupRMSPercentage3SecAggregation[2].StartTime;
                Int64 EndTime = _HarmonicGroupRMSPercentage3SecAggregation[2].EndTime;
                Int64 TimeSpanInTicks = EndTime - StartTime;
                Double AggregationDataSpan = TimeSpan.FromTicks(TimeSpanInTicks).TotalSeconds;
                // Two NaN entries fill indexes 0 and 1, so with a maximum of 4 the list becomes
                // [NaN, NaN, h2, h3, h4] and positions still equal harmonic numbers.
                List<Double> AggregationValue = new List<Double>(_MaxNumberOfHarmonics);
                AggregationValue.Add(double.NaN);
                AggregationValue.Add(double.NaN); // the index 2 in the summaryData which is first relevant. 
                // Reads keys 2 to _MaxNumberOfHarmonics, matching the keys the combined
                // initializer creates.
                for (Int32 Harmonic = 2; Harmonic <= _MaxNumberOfHarmonics; Harmonic++)
                {
                    _HarmonicGroupRMSPercentage3SecAggregation[Harmonic].Aggregate();
                    Double RMSPercentage = _HarmonicGroupRMSPercentage3SecAggregation[Harmonic].AggregationValue;
                    // Each harmonic restores its own stored start state once if present, otherwise
                    // it is cleared.
                    if (_HarmonicGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(Harmonic))
                    {
                        _HarmonicGroupRMSPercentage3SecAggregation[Harmonic] =
                            (AggregationData)_HarmonicGroupRMSPercentage3SecAggregation10MinStart[Harmonic].Clone();
                        _HarmonicGroupRMSPercentage3SecAggregation10MinStart.Remove(Harmonic);
                    }
                    else
                    {
                        _HarmonicGroupRMSPercentage3SecAggregation[Harmonic].Clear();
                    }
                    // Percentages are appended as aggregated, with no nominal check.
                    AggregationValue.Add(RMSPercentage);
                }
                _SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation.SummUp(AggregationValue, AggregationDataSpan);
                _SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime,
                                                                                                 AggregationDataSpan);
            }
        }

        /// <summary>
        /// Sets up, or restarts, the 10-minute group RMS percentage summary for one harmonic, in
        /// the same shape as the 10-minute group RMS initializer.
        /// </summary>
        public void InitializeSummaryHarmonicGroupRMSPercentage10MinAggregation(Int32 HarmonicNumber,
                                                                                CodesAttribute Attribute,
                                                                                AvgCalculationType AvgType)
        {
            if (!_IsHarmonicGroupRMSPercentage10MinAggregationNeeded || _SummaryDataHarmonicGroupRMSPercentage10MinAggregation == null)
            {
                if (!_IsHarmonicGroupRMSPercentage10MinAggregationNeeded)
                {
                    // Created only on first need, so existing aggregators for this family are
                    // kept.
                    _HarmonicGroupRMSPercentage10MinAggregation = new Dictionary<Int32, AggregationData>();
                }
                _IsHarmonicGroupRMSPercentage10MinAggregationNeeded = true;
                _IsSummUpHarmonicGroupRMSPercentage10MinAggregation = true;
                _SummaryDataHarmonicGroupRMSPercentage10MinAggregation = new Dictionary<Int32, SummaryDataAggregation>();
            }

            // A repeated call clears the harmonic's summary and keeps its aggregator.
            if (_SummaryDataHarmonicGroupRMSPercentage10MinAggregation.ContainsKey(HarmonicNumber))
            {
                _SummaryDataHarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].Clear();
            }
            else
            {
                AggregationData RMSAggregation;
                SummaryDataAggregation SummaryAggregation;

                RMSAggregation = new RMSTenMinutesAggregation();
                SummaryAggregation = new SummaryDataAggregation(AvgType);

                if (!_HarmonicGroupRMSPercentage10MinAggregation.ContainsKey(HarmonicNumber))
                {
                    _HarmonicGroupRMSPercentage10MinAggregation.Add(HarmonicNumber, RMSAggregation);
                }
                _SummaryDataHarmonicGroupRMSPercentage10MinAggregation.Add(HarmonicNumber, SummaryAggregation);
            }
            _SummaryDataHarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Closes one 10-minute percentage window for one harmonic, taking one value per summary
        /// until it is cleared; the value is passed on without the nominal check.
        /// </summary>
        public void SummUpHarmonicGroupRMSPercentage10MinAggregation(Int32 HarmonicNumber)
        {
            if (_HarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].IsGroupFull || (_DoFlush && !_HarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].IsEmpty))
            {
                // While the summary already holds a value, this window is neither summed up nor
                // cleared.
                if (_SummaryDataHarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].IsEmpty)
                {
                    if (_HarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].Flagd == CodesFlaged.MissingCycles)
                    {
                        _SummaryDataHarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].Status =
                            SummaryStatus.PartialData;
                    }
                    _HarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].Aggregate();
                    Double AggregationValue = _HarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].
                        AggregationValue;
                    Int64 StartTime = _HarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].StartTime;
                    Int64 EndTime = _HarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].EndTime;
                    Int64 TimeSpanInTicks = EndTime - StartTime;
                    // Converts the tick difference to seconds, e.g. 6,000,000,000 ticks to 600
                    // seconds.
                    Double AggregationDataSpan = TimeSpan.FromTicks(TimeSpanInTicks).TotalSeconds;

                    // Cleared after the value and time stamps have been read, so the next window
                    // starts empty.
                    _HarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].Clear();

                    _SummaryDataHarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].SummUp(AggregationValue,
                                                                                                  AggregationDataSpan);
                    _SummaryDataHarmonicGroupRMSPercentage10MinAggregation[HarmonicNumber].AddStartAndEndTimeStamp(
                        StartTime, EndTime);
                }
            }
        }
        #endregion
    }

}
