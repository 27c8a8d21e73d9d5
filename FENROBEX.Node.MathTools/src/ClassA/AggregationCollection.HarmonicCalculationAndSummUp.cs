/*
 * Feeds each sample's harmonic, harmonic-percentage and interharmonic values into per-harmonic RMS
 * accumulators for 3-second and 10-minute windows, and turns accumulators that are ready into
 * summary entries. The Calculate methods read HarmonicGroup, HarmonicSubGroup, InterHarmonicGroup,
 * InterHarmonicSubGroup and the _InterHarmonicData dictionary. Each value passes through
 * CheckPercentageFromNominal and is added, with _CurrentData's start and end times, to the
 * accumulator stored under that harmonic number. The 3-second variants also keep a second
 * "10MinStart" accumulator per harmonic, opened when a sample marks a 10-minute boundary while the
 * main window already holds values. SummUp runs every delegate registered by the Initialize
 * methods, then the per-key summing for each enabled kind, so an Initialize call must come first
 * for its values to be emitted.
 */
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Logger;
using FENROBEX.Node.Common.Data;
using System;

namespace FENROBEX.Node.MathTools.ClassA
{
	public partial class AggregationCollection
	{
     
        #region "Calculate Harmonic Aggregation"

        /// <summary>
        /// Calculate 3 sec aggregation, if some specific Aggregation need doesn't exist in DataAggregation, it's not doing the summUp aggregation
        /// </summary>
        /// <param name="DoGroupHarmonicRMS"></param>
        /// <param name="DoSubGroupHarmonicRMS"></param>
        /// <param name="DoHarmonicGroupRMSPercentage"></param>
        /// <param name="DoHarmonicSubGroupRMSPercentage"></param>
        private void CalculateHarmonic3SecAggregation(bool DoGroupHarmonicRMS, bool DoSubGroupHarmonicRMS, bool DoHarmonicGroupRMSPercentage, bool DoHarmonicSubGroupRMSPercentage)
        {
            // Returns at once when no kind is requested, so no dictionary or array is read.
            // Otherwise each flag gates one independent block, and any combination of the four may
            // run in one call.
            if (!DoGroupHarmonicRMS && !DoSubGroupHarmonicRMS && !DoHarmonicGroupRMSPercentage && !DoHarmonicSubGroupRMSPercentage)
            {
                return;
            }

            // Reused by every loop below and reset to 0 at the start of each pass, so a harmonic
            // above _MaxNumberOfHarmonics adds 0 and never the previous harmonic's value.
            double HarmonicObjectValue;            
            // Declared as AggregationData so one local can hold each newly created accumulator
            // before it is stored in a dictionary.
            AggregationData AggregationObject;

            if (DoGroupHarmonicRMS)
            {
                // Walks the harmonic numbers already present as keys, so only configured harmonics
                // receive a value in this call; the loop never adds a number that is not already
                // there.
                foreach (int HarmonicNumber in _HarmonicGroupRMS3SecAggregation.Keys)
                {
                    HarmonicObjectValue = 0;
                    // A harmonic number of 0 or below is skipped completely: nothing is added to
                    // either the main or the boundary accumulator for it.
                    if (HarmonicNumber > 0)
                    {

                        // Harmonic n is stored at index n-1. With _MaxNumberOfHarmonics of 50,
                        // harmonic 1 reads HarmonicGroup[0] and harmonic 50 reads
                        // HarmonicGroup[49]. A key of 51 keeps the 0 set above, yet that 0 is
                        // still added below.
                        if (HarmonicNumber <= _MaxNumberOfHarmonics)
                        {

                            HarmonicObjectValue = HarmonicGroup[HarmonicNumber - 1];
                            // CheckPercentageFromNominal receives the raw value and the current
                            // minimum nominal percentage, and its result replaces the raw value;
                            // every accumulator below gets this checked value.
                            HarmonicObjectValue = CheckPercentageFromNominal(HarmonicObjectValue, this._CurrentMinimumNominalPercentage);

                        }

                        // A sample flagged as the 10-minute start, arriving while the main
                        // 3-second window already holds values, opens a separate window that
                        // begins with this sample. SummUpRMS3SecAggregation shows how such a
                        // window is used: after the main window is emitted, the boundary window
                        // takes its place.
                        if (_CurrentData.IsStartAt10Min && !_HarmonicGroupRMS3SecAggregation[HarmonicNumber].IsEmpty)
                        {
                            // An existing boundary entry is replaced by a new accumulator rather
                            // than appended to, so anything it held before this boundary is
                            // dropped.
                            if (_HarmonicGroupRMS3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                            {
                                _HarmonicGroupRMS3SecAggregation10MinStart[HarmonicNumber] = new RMSThreeSecondsAggregation();
                                _HarmonicGroupRMS3SecAggregation10MinStart[HarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            }
                            else
                            {
                                // No boundary entry yet for this harmonic, so a new 3-second
                                // accumulator is created holding only this sample.
                                AggregationObject = new RMSThreeSecondsAggregation();
                                AggregationObject.AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                                _HarmonicGroupRMS3SecAggregation10MinStart.Add(HarmonicNumber, AggregationObject);
                            }
                        }
                        else if (_HarmonicGroupRMS3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                        {
                            // Once a boundary window exists for this harmonic, each later sample
                            // goes into it as well as into the main window. Both therefore hold
                            // the same samples from the boundary onward.
                            _HarmonicGroupRMS3SecAggregation10MinStart[HarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }

                        // The main accumulator receives the sample on every path, including the
                        // boundary sample that opened the parallel window.
                        if (_HarmonicGroupRMS3SecAggregation.ContainsKey(HarmonicNumber))
                        {
                            _HarmonicGroupRMS3SecAggregation[HarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            AggregationObject = new RMSThreeSecondsAggregation();
                            AggregationObject.AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _HarmonicGroupRMS3SecAggregation.Add(HarmonicNumber, AggregationObject);
                        }
                    }
                }


            }

            // Same steps as the group block, but it reads HarmonicSubGroup and writes only the
            // subgroup dictionaries; the two blocks share nothing except the loop locals.
            if (DoSubGroupHarmonicRMS)
            {
                foreach (int HarmonicNumber in _HarmonicSubGroupRMS3SecAggregation.Keys)
                {
                    HarmonicObjectValue = 0;
                    if (HarmonicNumber > 0)
                    {

                        // Subgroup harmonic n also reads index n-1, and the same
                        // _MaxNumberOfHarmonics bound applies, so a key above it adds 0.
                        if (HarmonicNumber <= _MaxNumberOfHarmonics)
                        {
                            HarmonicObjectValue = HarmonicSubGroup[HarmonicNumber - 1];
                            HarmonicObjectValue = CheckPercentageFromNominal(HarmonicObjectValue, this._CurrentMinimumNominalPercentage);
                        }

                        // Boundary handling for subgroups matches the group block: a boundary
                        // window opens only when the main subgroup window for this harmonic is not
                        // empty.
                        if (_CurrentData.IsStartAt10Min && !_HarmonicSubGroupRMS3SecAggregation[HarmonicNumber].IsEmpty)
                        {
                            if (_HarmonicSubGroupRMS3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                            {
                                // Replacing the entry discards an older boundary window for this
                                // subgroup harmonic before the new one starts with this sample.
                                _HarmonicSubGroupRMS3SecAggregation10MinStart[HarmonicNumber] = new RMSThreeSecondsAggregation();
                                _HarmonicSubGroupRMS3SecAggregation10MinStart[HarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            }
                            else
                            {
                                AggregationObject = new RMSThreeSecondsAggregation();
                                AggregationObject.AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                                _HarmonicSubGroupRMS3SecAggregation10MinStart.Add(HarmonicNumber, AggregationObject);
                            }
                        }
                        else if (_HarmonicSubGroupRMS3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                        {
                            // Later samples feed the open subgroup boundary window alongside the
                            // main one.
                            _HarmonicSubGroupRMS3SecAggregation10MinStart[HarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }

                        if (_HarmonicSubGroupRMS3SecAggregation.ContainsKey(HarmonicNumber))
                        {
                            _HarmonicSubGroupRMS3SecAggregation[HarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            AggregationObject = new RMSThreeSecondsAggregation();
                            AggregationObject.AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _HarmonicSubGroupRMS3SecAggregation.Add(HarmonicNumber, AggregationObject);
                        }
                    }
                }
            }


            // The percentage blocks express each harmonic as a percentage of element 0 of the same
            // array, the value stored for harmonic 1.
            double HarmonicsGroupRMS;
            if (DoHarmonicGroupRMSPercentage)
            {
                foreach (int GroupHarmonicNumber in _HarmonicGroupRMSPercentage3SecAggregation.Keys)
                {
                    // The divisor is the raw value at index 0. It is not passed through
                    // CheckPercentageFromNominal, while the numerator is.
                    HarmonicsGroupRMS = HarmonicGroup[0];
                    HarmonicObjectValue = 0;
                    // As in the plain blocks, keys of 0 or below are skipped and keys above
                    // _MaxNumberOfHarmonics add 0.
                    if (GroupHarmonicNumber > 0)
                    {

                        if (GroupHarmonicNumber <= _MaxNumberOfHarmonics)
                        {
                            // A zero divisor yields NaN instead of a division. That NaN is still
                            // added to the accumulators below, exactly like an ordinary value.
                            if (HarmonicsGroupRMS == 0)
                            {
                                HarmonicObjectValue = Double.NaN;
                            }
                            else
                            {
                                HarmonicObjectValue = HarmonicGroup[GroupHarmonicNumber - 1];
                                HarmonicObjectValue = CheckPercentageFromNominal(HarmonicObjectValue, this._CurrentMinimumNominalPercentage);
                                // Example: with HarmonicGroup[0] = 230 and a checked value of 11.5
                                // for harmonic 5 (index 4), the stored value is 11.5 / 230 * 100 =
                                // 5. For harmonic 1 the value is 100 when the check returns the
                                // raw value unchanged.
                                HarmonicObjectValue = (HarmonicObjectValue / HarmonicsGroupRMS) * 100;
                            }
                        }

                        // Same boundary logic as the plain RMS blocks, applied to the percentage
                        // dictionaries keyed by harmonic number.
                        if (_CurrentData.IsStartAt10Min && !_HarmonicGroupRMSPercentage3SecAggregation[GroupHarmonicNumber].IsEmpty)
                        {
                            if (_HarmonicGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(GroupHarmonicNumber))
                            {
                                // An earlier percentage boundary window for this harmonic is
                                // replaced, not extended.
                                _HarmonicGroupRMSPercentage3SecAggregation10MinStart[GroupHarmonicNumber] = new RMSThreeSecondsAggregation();
                                _HarmonicGroupRMSPercentage3SecAggregation10MinStart[GroupHarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            }
                            else
                            {
                                AggregationObject = new RMSThreeSecondsAggregation();
                                AggregationObject.AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                                _HarmonicGroupRMSPercentage3SecAggregation10MinStart.Add(GroupHarmonicNumber, AggregationObject);
                            }
                        }
                        else if (_HarmonicGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(GroupHarmonicNumber))
                        {
                            // After the boundary, each percentage value goes to both the boundary
                            // window and the main window.
                            _HarmonicGroupRMSPercentage3SecAggregation10MinStart[GroupHarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }

                        // The main percentage accumulator gets the value on every path, including
                        // NaN for a zero divisor.
                        if (_HarmonicGroupRMSPercentage3SecAggregation.ContainsKey(GroupHarmonicNumber))
                        {
                            _HarmonicGroupRMSPercentage3SecAggregation[GroupHarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            AggregationObject = new RMSThreeSecondsAggregation();
                            AggregationObject.AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _HarmonicGroupRMSPercentage3SecAggregation.Add(GroupHarmonicNumber, AggregationObject);                            
                        }
                    }
                }


            }
            // Subgroup percentages use the same formula with HarmonicSubGroup, so a group value is
            // never divided by a subgroup value or the reverse.
            double HarmonicsSubGroupRMS;
            if (DoHarmonicSubGroupRMSPercentage)
            {
                foreach (int HarmonicNumber in _HarmonicSubGroupRMSPercentage3SecAggregation.Keys)
                {
                    // Divisor is the raw subgroup value for harmonic 1. As in the group block, it
                    // is read again on each pass of the loop.
                    HarmonicsSubGroupRMS = HarmonicSubGroup[0];
                    HarmonicObjectValue = 0;
                    if (HarmonicNumber > 0)
                    {

                        if (HarmonicNumber <= _MaxNumberOfHarmonics)
                        {
                            // A zero subgroup divisor gives NaN for every harmonic number up to
                            // the maximum.
                            if (HarmonicsSubGroupRMS == 0)
                            {
                                HarmonicObjectValue = Double.NaN;
                            }
                            else
                            {
                                HarmonicObjectValue = HarmonicSubGroup[HarmonicNumber - 1];
                                HarmonicObjectValue = CheckPercentageFromNominal(HarmonicObjectValue, this._CurrentMinimumNominalPercentage);
                                // Example: HarmonicSubGroup[0] = 200 and a checked harmonic-3
                                // value of 4 (index 2) store 4 / 200 * 100 = 2.
                                HarmonicObjectValue = (HarmonicObjectValue / HarmonicsSubGroupRMS) * 100;
                            }
                        }
                        // Boundary window for subgroup percentages opens under the same rule: a
                        // flagged sample with the main window not empty.
                        if (_CurrentData.IsStartAt10Min && !_HarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].IsEmpty)
                        {
                            if (_HarmonicSubGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                            {
                                _HarmonicSubGroupRMSPercentage3SecAggregation10MinStart[HarmonicNumber] = new RMSThreeSecondsAggregation();
                                _HarmonicSubGroupRMSPercentage3SecAggregation10MinStart[HarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            }
                            else
                            {
                                AggregationObject = new RMSThreeSecondsAggregation();
                                AggregationObject.AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                                _HarmonicSubGroupRMSPercentage3SecAggregation10MinStart.Add(HarmonicNumber, AggregationObject);
                            }
                        }
                        else if (_HarmonicSubGroupRMSPercentage3SecAggregation10MinStart.ContainsKey(HarmonicNumber))
                        {
                            // Samples after the boundary are added to both subgroup percentage
                            // windows.
                            _HarmonicSubGroupRMSPercentage3SecAggregation10MinStart[HarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }

                        if (_HarmonicSubGroupRMSPercentage3SecAggregation.ContainsKey(HarmonicNumber))
                        {
                            _HarmonicSubGroupRMSPercentage3SecAggregation[HarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            AggregationObject = new RMSThreeSecondsAggregation();
                            AggregationObject.AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _HarmonicSubGroupRMSPercentage3SecAggregation.Add(HarmonicNumber, AggregationObject);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Calculate 10 min aggregation, if some specific Aggregation need doesn't exist in DataAggregation, it's not doing the summUp aggregation         
        /// </summary>
        /// <param name="DoGroupHarmonicRMS"></param>
        /// <param name="DoSubGroupHarmonicRMS"></param>
        /// <param name="DoGroupHarmonicRMSPercentage"></param>
        /// <param name="DoSubGroupHarmonicRMSPercentage"></param>
        public void CalculateHarmonic10MinAggregation(bool DoGroupHarmonicRMS, bool DoSubGroupHarmonicRMS, bool DoGroupHarmonicRMSPercentage, bool DoSubGroupHarmonicRMSPercentage)
        {
            // The 10-minute variant is public and keeps no boundary window: each sample goes only
            // into the one 10-minute accumulator per harmonic.
            if (!DoGroupHarmonicRMS && !DoGroupHarmonicRMSPercentage && !DoSubGroupHarmonicRMS && !DoSubGroupHarmonicRMSPercentage)
            {
                return;
            }
            // Same locals as the 3-second method; HarmonicObjectValue is again reset on each pass
            // so out-of-range harmonics add 0.
            double HarmonicObjectValue;
            AggregationData AggregationObject;

            if (DoGroupHarmonicRMS)
            {
                // Only harmonic numbers already present as keys in the 10-minute group dictionary
                // are processed.
                foreach (int HarmonicNumber in _HarmonicGroupRMS10MinAggregation.Keys)
                {
                    HarmonicObjectValue = 0;
                    if (HarmonicNumber > 0)
                    {

                        // Same index rule as the 3-second case: harmonic n reads
                        // HarmonicGroup[n-1], and numbers above _MaxNumberOfHarmonics add 0.
                        if (HarmonicNumber <= _MaxNumberOfHarmonics)
                        {
                            HarmonicObjectValue = HarmonicGroup[HarmonicNumber - 1];
                            HarmonicObjectValue = CheckPercentageFromNominal(HarmonicObjectValue, this._CurrentMinimumNominalPercentage);
                        }
                        // Each sample is appended to the harmonic's running 10-minute accumulator
                        // with the sample's start and end times.
                        if (_HarmonicGroupRMS10MinAggregation.ContainsKey(HarmonicNumber))
                        {
                            _HarmonicGroupRMS10MinAggregation[HarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            // Entries created in this method are RMSTenMinutesAggregation, while
                            // the 3-second method creates RMSThreeSecondsAggregation.
                            AggregationObject = new RMSTenMinutesAggregation();
                            AggregationObject.AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _HarmonicGroupRMS10MinAggregation.Add(HarmonicNumber, AggregationObject);
                        }
                    }
                }
            }

            if (DoSubGroupHarmonicRMS)
            {
                // Subgroup 10-minute block: HarmonicSubGroup values, same bounds, written only to
                // the subgroup 10-minute dictionary.
                foreach (int HarmonicNumber in _HarmonicSubGroupRMS10MinAggregation.Keys)
                {
                    HarmonicObjectValue = 0;
                    if (HarmonicNumber > 0)
                    {

                        if (HarmonicNumber <= _MaxNumberOfHarmonics)
                        {
                            HarmonicObjectValue = HarmonicSubGroup[HarmonicNumber - 1];
                            HarmonicObjectValue = CheckPercentageFromNominal(HarmonicObjectValue, this._CurrentMinimumNominalPercentage);
                        }
                        if (_HarmonicSubGroupRMS10MinAggregation.ContainsKey(HarmonicNumber))
                        {
                            _HarmonicSubGroupRMS10MinAggregation[HarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            AggregationObject = new RMSTenMinutesAggregation();
                            AggregationObject.AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _HarmonicSubGroupRMS10MinAggregation.Add(HarmonicNumber, AggregationObject);
                        }
                    }
                }
            }
            // Group percentage over 10 minutes uses the same divisor rule as the 3-second block.
            double HarmonicsGroupRMS;
            if (DoGroupHarmonicRMSPercentage)
            {
                foreach (int GroupHarmonicNumber in _HarmonicGroupRMSPercentage10MinAggregation.Keys)
                {
                    // Raw HarmonicGroup[0] is the divisor; if it is 0, every harmonic up to the
                    // maximum adds NaN.
                    HarmonicsGroupRMS = HarmonicGroup[0];
                    HarmonicObjectValue = 0;
                    if (GroupHarmonicNumber > 0)
                    {

                        if (GroupHarmonicNumber <= _MaxNumberOfHarmonics)
                        {
                            if (HarmonicsGroupRMS == 0)
                            {
                                HarmonicObjectValue = double.NaN;
                            }
                            else
                            {
                                HarmonicObjectValue = HarmonicGroup[GroupHarmonicNumber - 1];
                                HarmonicObjectValue = CheckPercentageFromNominal(HarmonicObjectValue, this._CurrentMinimumNominalPercentage);
                                // No parentheses here, but division and multiplication evaluate
                                // left to right, so 11.5 / 230 * 100 still gives 5, the same as
                                // the 3-second form.
                                HarmonicObjectValue = HarmonicObjectValue / HarmonicsGroupRMS * 100;
                            }
                        }                        
                        // Appends the percentage, NaN included, to the harmonic's 10-minute
                        // accumulator.
                        if (_HarmonicGroupRMSPercentage10MinAggregation.ContainsKey(GroupHarmonicNumber))
                        {
                            _HarmonicGroupRMSPercentage10MinAggregation[GroupHarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            AggregationObject = new RMSTenMinutesAggregation();
                            AggregationObject.AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _HarmonicGroupRMSPercentage10MinAggregation.Add(GroupHarmonicNumber, AggregationObject);                            
                        }
                    }
                }


            }
            double HarmonicsSubGroupRMS;
            if (DoSubGroupHarmonicRMSPercentage)
            {
                foreach (int HarmonicNumber in _HarmonicSubGroupRMSPercentage10MinAggregation.Keys)
                {
                    
                    HarmonicObjectValue = 0;
                    // Here the divisor is read after the reset, the reverse of the other blocks.
                    // The two assignments do not depend on each other, so the order has no effect.
                    HarmonicsSubGroupRMS = HarmonicSubGroup[0];
                    if (HarmonicNumber > 0)
                    {

                        if (HarmonicNumber <= _MaxNumberOfHarmonics)
                        {
                            // A zero subgroup divisor gives NaN, as in the 3-second subgroup
                            // block.
                            if (HarmonicsSubGroupRMS == 0)
                            {
                                HarmonicObjectValue = double.NaN;
                            }
                            else
                            {
                                HarmonicObjectValue = HarmonicSubGroup[HarmonicNumber - 1];
                                HarmonicObjectValue = CheckPercentageFromNominal(HarmonicObjectValue, this._CurrentMinimumNominalPercentage);

                                // Example: a checked value of 4 over a divisor of 200 stores 2.
                                HarmonicObjectValue = HarmonicObjectValue / HarmonicsSubGroupRMS * 100;
                            }
                        }
                        if (_HarmonicSubGroupRMSPercentage10MinAggregation.ContainsKey(HarmonicNumber))
                        {
                            _HarmonicSubGroupRMSPercentage10MinAggregation[HarmonicNumber].AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            AggregationObject = new RMSTenMinutesAggregation();
                            AggregationObject.AddValue(HarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _HarmonicSubGroupRMSPercentage10MinAggregation.Add(HarmonicNumber, AggregationObject);
                        }
                    }
                }
            }
        }

        #endregion

        #region "Calculate InterHarmonic Aggregation"

        /// <summary>
        /// do 3 sec inter Aggregation
        /// </summary>
        /// <param name="DoInterHarmonic"></param>
        /// <param name="DoInterHarmonicGroup"></param>
        /// <param name="DoInterHarmonicSubGroup"></param>
        private void CalculateInterHarmonic3SecAggregation(bool DoInterHarmonic, bool DoInterHarmonicGroup, bool DoInterHarmonicSubGroup)
        {
            // Returns at once when none of the three interharmonic kinds is requested.
            if (!DoInterHarmonic && !DoInterHarmonicGroup && !DoInterHarmonicSubGroup)
            {
                return;
            }
                       
            // Unlike the harmonic loops, the plain interharmonic loop below does not reset this
            // local before use, because every path there either assigns it or throws.
            double InterHarmonicObjectValue;
            AggregationData AggregationObject;

            if (DoInterHarmonic)
            {
                // Plain interharmonics are read from _InterHarmonicData by key rather than from an
                // array by index. That path has no lower bound and no _MaxNumberOfHarmonics check,
                // so any configured number must have a data entry.
                foreach (int InterHarmonicNumber in _InterHarmonic3SecAggregation.Keys)
                {
                    // A configured number with no data throws ArgumentException and ends the call.
                    // Numbers processed earlier in the loop stay added, and the group and subgroup
                    // blocks after this one do not run.
                    if (!_InterHarmonicData.ContainsKey(InterHarmonicNumber))
                    {
                        throw new ArgumentException("Not Inter Harmonic exist for thisnumber " + InterHarmonicNumber);
                    }
                    InterHarmonicObjectValue = _InterHarmonicData[InterHarmonicNumber];
                    // The interharmonic value goes through the same CheckPercentageFromNominal
                    // step as the harmonic values.
                    InterHarmonicObjectValue = CheckPercentageFromNominal(InterHarmonicObjectValue, this._CurrentMinimumNominalPercentage);
                    // Boundary window handling matches the harmonic blocks: it opens when a
                    // flagged sample finds the main interharmonic window not empty.
                    if (_CurrentData.IsStartAt10Min && !_InterHarmonic3SecAggregation[InterHarmonicNumber].IsEmpty)
                    {
                        if (_InterHarmonic3SecAggregation10MinStart.ContainsKey(InterHarmonicNumber))
                        {
                            // Replaces any earlier interharmonic boundary window, which is
                            // dropped.
                            _InterHarmonic3SecAggregation10MinStart[InterHarmonicNumber] = new RMSThreeSecondsAggregation();
                            _InterHarmonic3SecAggregation10MinStart[InterHarmonicNumber].AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            AggregationObject = new RMSThreeSecondsAggregation();
                            AggregationObject.AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _InterHarmonic3SecAggregation10MinStart.Add(InterHarmonicNumber, AggregationObject);
                        }
                    }
                    else if (_InterHarmonic3SecAggregation10MinStart.ContainsKey(InterHarmonicNumber))
                    {
                        // Later samples feed both the open boundary window and the main window.
                        _InterHarmonic3SecAggregation10MinStart[InterHarmonicNumber].AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                    }

                    // The main interharmonic accumulator receives the value on every path that
                    // does not throw.
                    if (_InterHarmonic3SecAggregation.ContainsKey(InterHarmonicNumber))
                    {
                        _InterHarmonic3SecAggregation[InterHarmonicNumber].AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                    }
                    else
                    {
                        AggregationObject = new RMSThreeSecondsAggregation();
                        AggregationObject.AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        _InterHarmonic3SecAggregation.Add(InterHarmonicNumber, AggregationObject);
                    }
                }


            }

            // Group interharmonics use the InterHarmonicGroup array with the n to n-1 index rule.
            // They are bounded by the same _MaxNumberOfHarmonics as the harmonic arrays.
            if (DoInterHarmonicGroup)
            {
                foreach (int InterHarmonicNumber in _InterHarmonicGroup3SecAggregation.Keys)
                {
                    // Reset so that a number above the maximum adds 0; numbers of 0 or below are
                    // skipped.
                    InterHarmonicObjectValue = 0;
                    if (InterHarmonicNumber > 0)
                    {

                        if (InterHarmonicNumber <= _MaxNumberOfHarmonics)
                        {
                            InterHarmonicObjectValue = InterHarmonicGroup[InterHarmonicNumber - 1];
                            InterHarmonicObjectValue = CheckPercentageFromNominal(InterHarmonicObjectValue, this._CurrentMinimumNominalPercentage);
                        }
                        // Boundary handling for interharmonic groups follows the same rule as the
                        // other 3-second blocks.
                        if (_CurrentData.IsStartAt10Min && !_InterHarmonicGroup3SecAggregation[InterHarmonicNumber].IsEmpty)
                        {
                            if (_InterHarmonicGroup3SecAggregation10MinStart.ContainsKey(InterHarmonicNumber))
                            {
                                _InterHarmonicGroup3SecAggregation10MinStart[InterHarmonicNumber] = new RMSThreeSecondsAggregation();
                                _InterHarmonicGroup3SecAggregation10MinStart[InterHarmonicNumber].AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            }
                            else
                            {
                                AggregationObject = new RMSThreeSecondsAggregation();
                                AggregationObject.AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                                _InterHarmonicGroup3SecAggregation10MinStart.Add(InterHarmonicNumber, AggregationObject);
                            }
                        }
                        else if (_InterHarmonicGroup3SecAggregation10MinStart.ContainsKey(InterHarmonicNumber))
                        {
                            _InterHarmonicGroup3SecAggregation10MinStart[InterHarmonicNumber].AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }

                        // The main group interharmonic accumulator receives the value on every
                        // path.
                        if (_InterHarmonicGroup3SecAggregation.ContainsKey(InterHarmonicNumber))
                        {
                            _InterHarmonicGroup3SecAggregation[InterHarmonicNumber].AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            AggregationObject = new RMSThreeSecondsAggregation();
                            AggregationObject.AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _InterHarmonicGroup3SecAggregation.Add(InterHarmonicNumber, AggregationObject);
                        }
                    }
                }
            }
            // Subgroup interharmonics read InterHarmonicSubGroup with the same index rule and
            // bounds.
            if (DoInterHarmonicSubGroup)
            {
                foreach (int InterHarmonicNumber in _InterHarmonicSubGroup3SecAggregation.Keys)
                {
                    InterHarmonicObjectValue = 0;
                    if (InterHarmonicNumber > 0)
                    {

                        if (InterHarmonicNumber <= _MaxNumberOfHarmonics)
                        {
                            InterHarmonicObjectValue = InterHarmonicSubGroup[InterHarmonicNumber - 1];
                            InterHarmonicObjectValue = CheckPercentageFromNominal(InterHarmonicObjectValue, this._CurrentMinimumNominalPercentage);
                        }
                        // Boundary window for subgroup interharmonics opens under the same
                        // flagged, non-empty condition.
                        if (_CurrentData.IsStartAt10Min && !_InterHarmonicSubGroup3SecAggregation[InterHarmonicNumber].IsEmpty)
                        {
                            if (_InterHarmonicSubGroup3SecAggregation10MinStart.ContainsKey(InterHarmonicNumber))
                            {
                                _InterHarmonicSubGroup3SecAggregation10MinStart[InterHarmonicNumber] = new RMSThreeSecondsAggregation();
                                _InterHarmonicSubGroup3SecAggregation10MinStart[InterHarmonicNumber].AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            }
                            else
                            {
                                AggregationObject = new RMSThreeSecondsAggregation();
                                AggregationObject.AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                                _InterHarmonicSubGroup3SecAggregation10MinStart.Add(InterHarmonicNumber, AggregationObject);
                            }
                        }
                        else if (_InterHarmonicSubGroup3SecAggregation10MinStart.ContainsKey(InterHarmonicNumber))
                        {
                            // Samples after the boundary go into both subgroup interharmonic
                            // windows.
                            _InterHarmonicSubGroup3SecAggregation10MinStart[InterHarmonicNumber].AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }

                        if (_InterHarmonicSubGroup3SecAggregation.ContainsKey(InterHarmonicNumber))
                        {
                            _InterHarmonicSubGroup3SecAggregation[InterHarmonicNumber].AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            AggregationObject = new RMSThreeSecondsAggregation();
                            AggregationObject.AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _InterHarmonicSubGroup3SecAggregation.Add(InterHarmonicNumber, AggregationObject);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// do 10 min inter Aggregation
        /// </summary>
        /// <param name="DoInterHarmonic"></param>
        /// <param name="DoInterHarmonicGroup"></param>
        /// <param name="DoInterHarmonicSubGroup"></param>
        public void CalculateInterHarmonic10MinAggregation(bool DoInterHarmonic, bool DoInterHarmonicGroup, bool DoInterHarmonicSubGroup)
        {
            // Returns at once when no interharmonic kind is requested; the 10-minute interharmonic
            // path keeps no boundary window.
            if (!DoInterHarmonic && !DoInterHarmonicGroup && !DoInterHarmonicSubGroup)
            {
                return;
            }
            double InterHarmonicObjectValue;
            AggregationData AggregationObject;
            if (DoInterHarmonic)
            {
                foreach (int InterHarmonicNumber in _InterHarmonic10MinAggregation.Keys)
                {
                    // As in the 3-second method, a configured interharmonic with no data throws
                    // ArgumentException. The group and subgroup blocks then do not run for this
                    // sample.
                    if (!_InterHarmonicData.ContainsKey(InterHarmonicNumber))
                    {
                        throw new ArgumentException("Not Inter Harmonic exist for thisnumber " + InterHarmonicNumber);
                    }
                    InterHarmonicObjectValue = _InterHarmonicData[InterHarmonicNumber];
                    InterHarmonicObjectValue = CheckPercentageFromNominal(InterHarmonicObjectValue, this._CurrentMinimumNominalPercentage);

                    // Appends the checked interharmonic value to its running 10-minute
                    // accumulator.
                    if (_InterHarmonic10MinAggregation.ContainsKey(InterHarmonicNumber))
                    {
                        _InterHarmonic10MinAggregation[InterHarmonicNumber].AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                    }
                    else
                    {
                        AggregationObject = new RMSTenMinutesAggregation();
                        AggregationObject.AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        _InterHarmonic10MinAggregation.Add(InterHarmonicNumber, AggregationObject);
                    }
                }


            }

            if (DoInterHarmonicGroup)
            {
                // Group interharmonics over 10 minutes read InterHarmonicGroup[n-1] for numbers 1
                // to _MaxNumberOfHarmonics; higher numbers add 0.
                foreach (int InterHarmonicNumber in _InterHarmonicGroup10MinAggregation.Keys)
                {
                    InterHarmonicObjectValue = 0;
                    if (InterHarmonicNumber > 0)
                    {

                        if (InterHarmonicNumber <= _MaxNumberOfHarmonics)
                        {
                            InterHarmonicObjectValue = InterHarmonicGroup[InterHarmonicNumber - 1];
                            InterHarmonicObjectValue = CheckPercentageFromNominal(InterHarmonicObjectValue, this._CurrentMinimumNominalPercentage);
                        }
                        if (_InterHarmonicGroup10MinAggregation.ContainsKey(InterHarmonicNumber))
                        {
                            _InterHarmonicGroup10MinAggregation[InterHarmonicNumber].AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            AggregationObject = new RMSTenMinutesAggregation();
                            AggregationObject.AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _InterHarmonicGroup10MinAggregation.Add(InterHarmonicNumber, AggregationObject);
                        }
                    }
                }
            }
            if (DoInterHarmonicSubGroup)
            {
                // Subgroup interharmonics over 10 minutes follow the same rule with
                // InterHarmonicSubGroup.
                foreach (int InterHarmonicNumber in _InterHarmonicSubGroup10MinAggregation.Keys)
                {
                    InterHarmonicObjectValue = 0;
                    if (InterHarmonicNumber > 0)
                    {

                        if (InterHarmonicNumber <= _MaxNumberOfHarmonics)
                        {
                            InterHarmonicObjectValue = InterHarmonicSubGroup[InterHarmonicNumber - 1];
                            InterHarmonicObjectValue = CheckPercentageFromNominal(InterHarmonicObjectValue, this._CurrentMinimumNominalPercentage);
                        }
                        if (_InterHarmonicSubGroup10MinAggregation.ContainsKey(InterHarmonicNumber))
                        {
                            _InterHarmonicSubGroup10MinAggregation[InterHarmonicNumber].AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                        }
                        else
                        {
                            AggregationObject = new RMSTenMinutesAggregation();
                            AggregationObject.AddValue(InterHarmonicObjectValue, _CurrentData.StartTime, _CurrentData.EndTime);
                            _InterHarmonicSubGroup10MinAggregation.Add(InterHarmonicNumber, AggregationObject);
                        }
                    }
                }
            }
           
        }

        #endregion
        public void SummUp()
        {
            // Runs every delegate the Initialize methods registered, in registration order, before
            // the per-harmonic work. Each of these delegates checks for itself whether its
            // accumulator is ready, so calling SummUp more often than a window fills is allowed.
            foreach (delegate_SummUpAggregationParameters d in _AggregationDelegetas)
            {
                d();
            }

            //need to go over all mapping of each aggregation
            if (_IsSummUpHarmonicGroupRMS3SecAggregation)
            {
                // Each flag enables one kind. The per-key summing method is called once for each
                // key of the summary dictionary, not of the accumulator dictionary that the
                // Calculate methods fill.
                foreach (int k in _SummaryDataHarmonicGroupRMS3SecAggregation.Keys)
                {
                    SummUpHarmonicGroupRMS3SecAggregation(k);
                }
            }
            // Each kind is handled in turn, the 3-second window before the 10-minute one; kinds do
            // not depend on each other's results within a call.
            if (_IsSummUpHarmonicGroupRMS10MinAggregation)
            {
                foreach (int k in _SummaryDataHarmonicGroupRMS10MinAggregation.Keys)
                {
                    SummUpHarmonicGroupRMS10MinAggregation(k);
                }
            }
            if (_IsSummUpHarmonicSubGroupRMS3SecAggregation)
            {
                foreach (int k in _SummaryDataHarmonicSubGroupRMS3SecAggregation.Keys)
                {
                    SummUpHarmonicSubGroupRMS3SecAggregation(k);
                }
            }
            if (_IsSummUpHarmonicSubGroupRMS10MinAggregation)
            {
                foreach (int k in _SummaryDataHarmonicSubGroupRMS10MinAggregation.Keys)
                {
                    SummUpHarmonicSubGroupRMS10MinAggregation(k);
                }
            }
            if (_IsSummUpHarmonicGroupRMSPercentage3SecAggregation)
            {
                foreach (int k in _SummaryDataHarmonicGroupRMSPercentage3SecAggregation.Keys)
                {
                    SummUpHarmonicGroupRMSPercentage3SecAggregation(k);
                }
            }
            if (_IsSummUpHarmonicGroupRMSPercentage10MinAggregation)
            {
                foreach (int k in _SummaryDataHarmonicGroupRMSPercentage10MinAggregation.Keys)
                {
                    SummUpHarmonicGroupRMSPercentage10MinAggregation(k);
                }
            }
            if (_IsSummUpHarmonicSubGroupRMSPercentage3SecAggregation)
            {
                foreach (int k in _SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation.Keys)
                {
                    SummUpHarmonicSubGroupRMSPercentage3SecAggregation(k);
                }
            }
            if (_IsSummUpHarmonicSubGroupRMSPercentage10MinAggregation)
            {
                foreach (int k in _SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation.Keys)
                {
                    SummUpHarmonicSubGroupRMSPercentage10MinAggregation(k);
                }
            }
            // Interharmonic kinds come after all harmonic kinds: plain first, then group, then
            // subgroup, each with 3 seconds before 10 minutes.
            if (_IsSummUpInterHarmonic3SecAggregation)
            {
                foreach (int k in _SummaryDataInterHarmonic3SecAggregation.Keys)
                {
                    SummUpInterHarmonic3SecAggregation(k);
                }
            }
            if (_IsSummUpInterHarmonic10MinAggregation)
            {
                foreach (int k in _SummaryDataInterHarmonic10MinAggregation.Keys)
                {
                    SummUpInterHarmonic10MinAggregation(k);
                }
            }
            if (_IsSummUpInterHarmonicGroupRMS3SecAggregation)
            {
                foreach (int k in _SummaryDataInterHarmonicGroupRMS3SecAggregation.Keys)
                {
                    SummUpInterHarmonicGroup3SecAggregation(k);
                }
            }
            if (_IsSummUpInterHarmonicGroupRMS10MinAggregation)
            {
                foreach (int k in _SummaryDataInterHarmonicGroupRMS10MinAggregation.Keys)
                {
                    SummUpInterHarmonicGroup10MinAggregation(k);
                }
            }
            if (_IsSummUpInterHarmonicSubGroupRMS3SecAggregation)
            {
                foreach (int k in _SummaryDataInterHarmonicSubGroupRMS3SecAggregation.Keys)
                {
                    SummUpInterHarmonicSubGroup3SecAggregation(k);
                }
            }
            if (_IsSummUpInterHarmonicSubGroupRMS10MinAggregation)
            {
                foreach (int k in _SummaryDataInterHarmonicSubGroupRMS10MinAggregation.Keys)
                {
                    SummUpInterHarmonicSubGroup10MinAggregation(k);
                }
            }
        }
        

        #region "RMS Aggregation"
        /// <summary>
        /// RMS3SecAggregation is abit different beuse it need to handle the 10 min start offset however the RMS10mingregation is alooking familliar
        /// </summary>
        /// <param name="Attribute"></param>
        /// <param name="AvgType"></param>
        public void InitializeSummaryRMS3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Only the first call creates the accumulator and summary and registers
            // SummUpRMS3SecAggregation. The AvgType of the first call is the one kept, and later
            // calls never add a second delegate to _AggregationDelegetas.
            if (!_IsRMS3SecAggregationNeeded)            
            {
                _SummaryDataRMS3SecAggregation = new SummaryDataAggregation(AvgType);
                _RMS3SecAggregation = new RMSThreeSecondsAggregation();
                // No boundary window exists yet; SummUpRMS3SecAggregation checks this field for
                // null before swapping a window in.
                _RMS3SecAggregation10MinStart = null;

                _IsRMS3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters d = new delegate_SummUpAggregationParameters(SummUpRMS3SecAggregation);
                _AggregationDelegetas.Add(d);
            }
            // Runs on every call, first or later: Clear is called on the summary, then the given
            // attribute is added.
            _SummaryDataRMS3SecAggregation.Clear();
            _SummaryDataRMS3SecAggregation.AddAttribute(Attribute);
        }

        /// <summary>
        /// should be calcualted every sec for RMS 3 sec aggregation
        /// </summary>
        public void SummUpRMS3SecAggregation()
        {
            // A window is emitted when the accumulator reports a full group. While _DoFlush is
            // set, it is also emitted as soon as it holds any value, so a flush can emit a partial
            // window but never an empty one.
            if (_RMS3SecAggregation.IsGroupFull||(_DoFlush&&!_RMS3SecAggregation.IsEmpty))
            {
                // Status becomes Ok only for an OK flag. Any other flag leaves the summary's
                // status as it was; no other status is set here.
                if (_RMS3SecAggregation.Flagd == CodesFlaged.OK)
                {
                    _SummaryDataRMS3SecAggregation.Status = SummaryStatus.Ok;
                }
                
                // Aggregate runs before AggregationValue is read. Value and times are copied out
                // before the reset below discards the accumulator's contents.
                _RMS3SecAggregation.Aggregate();
                double Value = _RMS3SecAggregation.AggregationValue;
                long StartTime = _RMS3SecAggregation.StartTime;
                long EndTime = _RMS3SecAggregation.EndTime;
                long Span = EndTime - StartTime;
                // Ticks are 100-nanosecond units, so a window from tick 0 to tick 30,000,000 gives
                // 3.0 seconds; a flushed partial window gives its shorter span.
                double durationInSec = TimeSpan.FromTicks(Span).TotalSeconds;

                // If a boundary window was opened while this window filled, a clone of it becomes
                // the new main window, keeping the samples gathered since the boundary. The field
                // is set back to null so the next boundary can open a new one. Otherwise the
                // accumulator is cleared and starts empty.
                if (_RMS3SecAggregation10MinStart != null)
                {
                    _RMS3SecAggregation = (AggregationData)_RMS3SecAggregation10MinStart.Clone();
                    _RMS3SecAggregation10MinStart = null;
                }
                else
                {
                    _RMS3SecAggregation.Clear();
                }
                // The summary is updated only after the reset, using the copied value, duration
                // and timestamps.
                this._SummaryDataRMS3SecAggregation.SummUp(Value, durationInSec);
                this._SummaryDataRMS3SecAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
            }
        }
        /// <summary>
        /// should be calcualted ervery 10 min for RMS 10 min aggregation
        /// </summary>
        public void InitializeSummaryRMS10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // First call only: creates the 10-minute accumulator and summary and registers
            // SummUpRMS10MinAggregation once. Later calls keep the first AvgType.
            if (!_IsRMS10MinAggregationNeeded)           
            {
                _RMS10MinAggregation = new RMSTenMinutesAggregation();
                _SummaryDataRMS10MinAggregation = new SummaryDataAggregation(AvgType);
                _IsRMS10MinAggregationNeeded = true;
                delegate_SummUpAggregationParameters d = new delegate_SummUpAggregationParameters(SummUpRMS10MinAggregation);
                _AggregationDelegetas.Add(d);
            }
            // Every call runs Clear on the 10-minute summary, then adds the attribute.
            _SummaryDataRMS10MinAggregation.Clear();
            _SummaryDataRMS10MinAggregation.AddAttribute(Attribute);
        }
        public void SummUpRMS10MinAggregation()
        {
            // Same readiness rule as the 3-second window: a full group, or any values while
            // flushing.
            if (_RMS10MinAggregation.IsGroupFull || (_DoFlush && !_RMS10MinAggregation.IsEmpty))
            {
                // A value is added only while the summary is empty, so at most one 10-minute value
                // enters it between clears. When the summary is not empty, the accumulator is
                // neither aggregated nor cleared and keeps its samples.
                if(_SummaryDataRMS10MinAggregation.IsEmpty)
                {
                    if (_RMS10MinAggregation.Flagd == CodesFlaged.OK)
                    {
                        _SummaryDataRMS10MinAggregation.Status = SummaryStatus.Ok;
                    }
                    // Aggregate runs before the value and times are read; all are copied before
                    // the accumulator is cleared.
                    _RMS10MinAggregation.Aggregate();
                    
                    double Value = _RMS10MinAggregation.AggregationValue;
                    long StartTime = _RMS10MinAggregation.StartTime;
                    long EndTime = _RMS10MinAggregation.EndTime;
                    long Span = EndTime - StartTime;
                    // Example: a full 10-minute window spans 6,000,000,000 ticks, which gives 600
                    // seconds.
                    double durationInSec = TimeSpan.FromTicks(Span).TotalSeconds;                    
                    // The 10-minute accumulator has no boundary twin, so it is simply cleared
                    // after each emitted value.
                    _RMS10MinAggregation.Clear();
                    
                    this._SummaryDataRMS10MinAggregation.SummUp(Value, durationInSec);
                    this._SummaryDataRMS10MinAggregation.AddStartAndEndTimeStamp(StartTime, EndTime);
                }
                  
            }
        }
        public void InitializeSummaryHRMS3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Same one-time setup pattern for the HRMS 3-second window: the first call creates the
            // accumulator and summary, leaves the boundary window null, and registers
            // SummUpHRMS3SecAggregation once; every call then runs Clear on the summary and adds
            // the attribute.
            if (!_IsHRMS3SecAggregationNeeded)
            {
                _SummaryDataHRMS3SecAggregation = new SummaryDataAggregation(AvgType);
                _HRMS3SecAggregation = new RMSThreeSecondsAggregation();
                _HRMS3SecAggregation10MinStart = null;

                _IsHRMS3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters d = new delegate_SummUpAggregationParameters(SummUpHRMS3SecAggregation);
                _AggregationDelegetas.Add(d);
            }
            _SummaryDataHRMS3SecAggregation.Clear();
            _SummaryDataHRMS3SecAggregation.AddAttribute(Attribute);
        }
        #endregion  
    }
}
