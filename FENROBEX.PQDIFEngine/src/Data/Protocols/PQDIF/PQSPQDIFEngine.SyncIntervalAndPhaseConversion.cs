/*
 * Translates PQDIF timing and identifier values into the engine's own measurement enums.
 * BuildSyncIntervalFromDelta sorts a sample spacing into a fixed synchronous interval or a free
 * one. For waveform series it reuses near-equal spacings already stored in the shared list
 * _syncForTimeInterval. CreateNewSyncInterval also adds to that list and can open a time span in
 * _syncIntervalTimes, which CheckOldSyncInterval later widens for the same delta, so the span must
 * be created before it is checked. BuildCalcBaseFromSyncInterval turns an interval, group and
 * quantity into a calculation base and may rewrite the quantity through its ref parameter. The
 * remaining switch methods map value types and phase, measured-quantity and unit IDs.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.PQDif.Common.ID;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Protocols.PQDIF
{
    public partial class PQSPQDIFEngine
    {
        #region Private methods
        /// <summary>
        /// Building synchronous interval entity by the delta (in seconds).
        /// </summary>
        /// <param name="delta">Delta in seconds.</param>
        /// <param name="threshold">Threshold in seconds.</param>
        /// <param name="isContainWaveform"><see cref="Boolean"/> Contain waveform series value.</param>
        /// <returns>The values in <see cref="SyncInterval"/> is one of FENROBEX synchronous interval.</returns>
        private SyncInterval BuildSyncIntervalFromDelta(double delta, double threshold, Boolean isContainWaveform)
        {
            // The spacing matches a nominal interval when that interval lies inside delta plus or
            // minus threshold; for example, delta 58 with threshold 3 gives the window 55 to 61,
            // which holds 60.
            double deltaMax = delta + threshold;
            double deltaMin = delta - threshold;

            // The tests run from the longest interval to the shortest and the first hit wins, so a
            // wide window picks the larger value: delta 6.5 with threshold 4 gives 2.5 to 10.5,
            // which holds both 10 and 3, and returns IS10SEC.
            if (PQSPQDIFEngine.ONE_DAY_IN_SECS <= deltaMax &&
                PQSPQDIFEngine.ONE_DAY_IN_SECS >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.IS1DAY);
            }
            else if (PQSPQDIFEngine.TWO_HOURS_IN_SECS <= deltaMax &&
                     PQSPQDIFEngine.TWO_HOURS_IN_SECS >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.IS2HOUR);
            }
            else if (PQSPQDIFEngine.ONE_HOUR_IN_SECS <= deltaMax &&
                     PQSPQDIFEngine.ONE_HOUR_IN_SECS >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.IS1HOUR);
            }
            else if (PQSPQDIFEngine.TEN_MINUTES_IN_SECS <= deltaMax &&
                     PQSPQDIFEngine.TEN_MINUTES_IN_SECS >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.IS10MIN);
            }
            else if (60 <= deltaMax &&
                     60 >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.IS1MIN);
            }
            else if (10 <= deltaMax &&
                     10 >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.IS10SEC);
            }
            else if (3 <= deltaMax &&
                     3 >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.IS3SEC);
            }
            else if (0.2 <= deltaMax &&
                     0.2 >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.IS200MS);
            }
            else
            {
                // Reached only when no nominal interval lies inside the window; waveform and
                // non-waveform series are handled differently from here.
                if (!isContainWaveform)
                {
                    // The cast truncates toward zero, so 120.7 becomes 120 and passes the test,
                    // while the untruncated 120.7 is what the returned interval is built from.
                    Int32 deltaInt = (Int32)delta;

                    // Only whole multiples of a minute above 60 become free intervals: 300 gives
                    // SyncInterval(300), while 150 or 45 give ISN.
                    if (deltaInt > 60 && deltaInt % 60 == 0)
                    {
                        return new SyncInterval(delta);
                    }
                    else
                    {
                        return new SyncInterval(IntervalSynchronized.ISN);
                    }
                }
                else
                {
                    // Spacings below one millisecond are rounded to their first significant digit.
                    // For 0.00026, sync goes 0.0026, 0.026, 0.26, 2.6 while prec counts to 3; prec
                    // then becomes 4, and Math.Round gives 0.0003. The loop always ends because
                    // delta is above zero here.
                    if (delta > 0 && delta < 0.001)
                    {
                        double sync = delta;
                        Int32 prec = 0;
                        sync *= 10;

                        while (sync < 1)
                        {
                            prec++;
                            sync *= 10;
                        }

                        prec = prec + 1;
                        delta = Math.Round(delta, prec);
                    }

                    // Set when the spacing snapped to a stored value, so that the stored value is
                    // not added a second time.
                    Boolean isFind = false;

                    // A spacing within 0.01 seconds of one already seen, and within a tenth of the
                    // shorter of the two, snaps to that stored value, so slightly jittered time
                    // stamps share one interval instead of each creating its own.
                    foreach (double d in this._syncForTimeInterval)
                    {
                        // Worked values: 0.0201 against a stored 0.02 differs by 0.0001, within
                        // min(0.01, 0.002), and snaps; 1.005 against 1.0 differs by 0.005, within
                        // min(0.01, 0.1), and snaps; 0.025 against 0.02 differs by 0.005, above
                        // 0.002, and does not. The first stored value in list order that fits
                        // wins.
                        if (Math.Abs(delta - d) <= Math.Min(0.01, Math.Min(Math.Abs(delta), Math.Abs(d)) / 10))
                        {
                            delta = d;
                            isFind = true;
                            break;
                        }
                    }

                    // Built after snapping, so a matched spacing returns the stored representative
                    // and not its own jittered value.
                    SyncInterval newSync = new SyncInterval(delta);

                    // Only unmatched spacings are stored, so each stored value stands for its
                    // cluster of near-equal spacings. The fixed-interval and non-waveform paths
                    // never add to this list.
                    if (!isFind)
                    {
                        this._syncForTimeInterval.Add(delta);
                    }

                    return newSync;
                }
            }
        }

        /// <summary>
        /// Check old synchronous interval.
        /// </summary>
        /// <param name="delta">Delta in seconds.</param>
        /// <param name="syncStartTime">Synchronous interval start time.</param>
        /// <param name="syncEndTime">Synchronous interval end time.</param>
        private void CheckOldSyncInterval(double delta, long syncStartTime, long syncEndTime)
        {
            // The lookup only finds the span if a SyncInterval built from this same delta matches
            // the key stored by CreateNewSyncInterval.
            SyncInterval sync = new SyncInterval(delta);
            var d = this._syncIntervalTimes[sync];

            // The stored span only ever grows to cover new ranges. For example, a stored span of
            // 100 to 200 and a new range of 150 to 250 end as 100 to 250.
            if (d.StartTime > syncStartTime)
            {
                d.StartTime = syncStartTime;
            }

            if (d.EndTime < syncEndTime)
            {
                d.EndTime = syncEndTime;
            }
        }

        /// <summary>
        /// Create new synchronous interval entity by the delta (in seconds).
        /// </summary>
        /// <param name="delta">Delta in seconds.</param>
        /// <param name="syncStartTime">Synchronous interval start time.</param>
        /// <param name="syncEndTime">Synchronous interval end time.</param>
        /// <param name="buildSyncTimes">Build synchronous interval start and end time.</param>
        /// <returns>The values in <see cref="SyncInterval"/> is one of FENROBEX synchronous interval.</returns>
        private SyncInterval CreateNewSyncInterval(double delta, long syncStartTime, long syncEndTime, Boolean buildSyncTimes)
        {
            SyncInterval sync = new SyncInterval(delta);
            // The delta is added with no check for a near-equal stored value, unlike the waveform
            // path in BuildSyncIntervalFromDelta.
            this._syncForTimeInterval.Add(delta);

            // A time span is recorded only when asked for; CheckOldSyncInterval later widens this
            // entry for the same delta.
            if (buildSyncTimes)
            {
                this._syncIntervalTimes.Add(sync, new SyncTimes(syncStartTime, syncEndTime));
            }

            return sync;
        }

        /// <summary>
        /// Building calculation base entity from synchronous interval entity.
        /// </summary>
        /// <param name="sync"><see cref="SyncInterval"/> Synchronous interval.</param>
        /// <param name="recordSync"><see cref="SyncInterval"/> Record synchronized interval.</param>
        /// <param name="delta"><see cref="Double"/> Delta in seconds.</param>
        /// <param name="frequencyNominal">The nominal frequency.</param>
        /// <param name="group">Group enum PQZIP</param>
        /// <param name="quantity">Quantity enum PQZIP</param>
        /// <param name="isQuantityNoneExists">Is Quantity none exists</param>
        /// <returns>The values in <see cref="CalculationBase"/> is one of FENROBEX calculation base.</returns>
        private CalculationBase BuildCalcBaseFromSyncInterval(SyncInterval sync,
                                                              SyncInterval recordSync,
                                                              double delta, double frequencyNominal,
                                                              Group? group,
                                                              Boolean isQuantityNoneExists,
                                                              ref QuantityEnum quantity)
        {
            // IS1DAY and IS1HOUR have no case of their own, so they reach the default branch.
            // There they give BCYC for the listed event groups and None otherwise.
            Measurements.Enums.IntervalSynchronized syncEnum = sync.SyncIntervalEnum;

            switch (syncEnum)
            {
                // A two-hour interval always clears the quantity.
                case Measurements.Enums.IntervalSynchronized.IS2HOUR:
                    quantity = QuantityEnum.NONE;
                    return Measurements.Enums.CalculationBase.B2HOUR;

                // For ten-minute data the group tests run before the quantity tests, and quantity
                // serves as both input and output, so the order of the branches decides the
                // result.
                case Measurements.Enums.IntervalSynchronized.IS10MIN:
                    if (group == Group.PQZIP_GROUP_WAVEFORMPOINT)
                    {
                        quantity = QuantityEnum.NONE;
                        return Measurements.Enums.CalculationBase.B10MIN;
                    }
                    else if (group == Group.PQZIP_GROUP_WAVEFORMRMS)
                    {
                        // Waveform RMS data leaves the quantity as it came in.
                        return Measurements.Enums.CalculationBase.B2HOUR;
                    }
                    else if (group == Group.PQZIP_GROUP_FLICKER &&
                             quantity != QuantityEnum.NONE)
                    {
                        return Measurements.Enums.CalculationBase.B10SEC;
                    }
                    else if (quantity == QuantityEnum.QMIN)
                    {
                        // Minimum and maximum keep their quantity and map to BHCYC for any group
                        // not caught above.
                        return Measurements.Enums.CalculationBase.BHCYC;
                    }
                    else if (quantity == QuantityEnum.QMAX)
                    {
                        return Measurements.Enums.CalculationBase.BHCYC;
                    }
                    else if (quantity == QuantityEnum.QAVG)
                    {
                        // Averages depend on the group: harmonics give B200MS, the two PC groups
                        // give BHCYC, and any other group checks isQuantityNoneExists.
                        if (group == Group.PQZIP_GROUP_HARMONICS)
                        {
                            quantity = QuantityEnum.QAVG;
                            return Measurements.Enums.CalculationBase.B200MS;
                        }
                        else if (group == Group.PQZIP_GROUP_FRSCPCEVALUATION ||
                                 group == Group.PQZIP_GROUP_FRSCPCAGGREGATION)
                        {
                            return Measurements.Enums.CalculationBase.BHCYC;
                        }
                        else if (isQuantityNoneExists)
                        {
                            return Measurements.Enums.CalculationBase.B200MS;
                        }
                        else
                        {
                            quantity = QuantityEnum.NONE;
                            return Measurements.Enums.CalculationBase.B10MIN;
                        }
                    }
                    else if (quantity == QuantityEnum.NONE &&
                             group == Group.PQZIP_GROUP_HARMONICS)
                    {
                        quantity = QuantityEnum.QAVG;
                        return Measurements.Enums.CalculationBase.B200MS;
                    }
                    else
                    {
                        quantity = QuantityEnum.NONE;
                        return Measurements.Enums.CalculationBase.B10MIN;
                    }

                case Measurements.Enums.IntervalSynchronized.IS10SEC:
                    quantity = QuantityEnum.NONE;
                    return Measurements.Enums.CalculationBase.B10SEC;

                case Measurements.Enums.IntervalSynchronized.IS3SEC:
                    quantity = QuantityEnum.NONE;
                    return Measurements.Enums.CalculationBase.B3SEC;

                case Measurements.Enums.IntervalSynchronized.IS200MS:
                    quantity = QuantityEnum.NONE;
                    return Measurements.Enums.CalculationBase.B200MS;

                // A continuous interval maps to BCYC with the quantity cleared.
                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_CONTINUOUS:
                    quantity = QuantityEnum.NONE;
                    return Measurements.Enums.CalculationBase.BCYC;

                // In the default branch a listed event, statistics or series group overrides the
                // interval and gives BCYC. The quantity is left untouched for these groups.
                default:
                    if (group.HasValue &&
                        (group.Value == Group.PQZIP_GROUP_SAGSWELL ||
                         group.Value == Group.PQZIP_GROUP_TRANSIENT ||
                         group.Value == Group.PQZIP_GROUP_EVENTTABLE ||
                         group.Value == Group.PQZIP_GROUP_IHARM ||
                         group.Value == Group.PQZIP_GROUP_FCCSCPCAGGREGATION ||
                         group.Value == Group.PQZIP_GROUP_FCCSCPCEVALUATION ||
                         group.Value == Group.PQZIP_GROUP_FLICKER ||
                         group.Value == Group.PQZIP_GROUP_FREQUENCYINFORMATION ||
                         group.Value == Group.PQZIP_GROUP_ANGLEINFORMATION ||
                         group.Value == Group.PQZIP_GROUP_DEVIATIONINFORMATION ||
                         group.Value == Group.PQZIP_GROUP_FREQUENCYSTATISTICS ||
                         group.Value == Group.PQZIP_GROUP_ANGLESTATISTICS ||
                         group.Value == Group.PQZIP_GROUP_DEVIATIONSTATISTICS ||
                         group.Value == Group.PQZIP_GROUP_FREQUENCYSERIES ||
                         group.Value == Group.PQZIP_GROUP_ANGLESERIES ||
                         group.Value == Group.PQZIP_GROUP_DEVIATIONSERIES ||
                         group.Value == Group.PQZIP_GROUP_FREQUENCYEVENTTABLE ||
                         group.Value == Group.PQZIP_GROUP_ANGLEEVENTTABLE ||
                         group.Value == Group.PQZIP_GROUP_DEVIATIONEVENTTABLE))
                    {
                        return Measurements.Enums.CalculationBase.BCYC;
                    }
                    else if (sync.SyncIntervalEnum == FENROBEX.Data.Measurements.Enums.IntervalSynchronized.ISN)
                    {
                        // The record-level interval takes precedence when present. IS1MIN maps to
                        // B10MIN and IS3MIN to PERIOD_SPECTRUM. Unlisted values return None at
                        // once, without trying the frequency test below.
                        if (recordSync != null)
                        {
                            Measurements.Enums.IntervalSynchronized intervalSync = recordSync.SyncIntervalEnum;

                            switch (intervalSync)
                            {
                                case Measurements.Enums.IntervalSynchronized.IS2HOUR:
                                    return Measurements.Enums.CalculationBase.B2HOUR;

                                case Measurements.Enums.IntervalSynchronized.IS1HOUR:
                                    return Measurements.Enums.CalculationBase.B1HOUR;

                                case Measurements.Enums.IntervalSynchronized.IS10MIN:
                                    return Measurements.Enums.CalculationBase.B10MIN;
                                
                                case Measurements.Enums.IntervalSynchronized.IS1MIN:
                                    return Measurements.Enums.CalculationBase.B10MIN;
                                
                                case Measurements.Enums.IntervalSynchronized.IS10SEC:
                                    return Measurements.Enums.CalculationBase.B10SEC;
                                
                                case Measurements.Enums.IntervalSynchronized.IS3MIN:
                                    return Measurements.Enums.CalculationBase.PERIOD_SPECTRUM;
                                
                                case Measurements.Enums.IntervalSynchronized.IS3SEC:
                                    return Measurements.Enums.CalculationBase.B3SEC;

                                case Measurements.Enums.IntervalSynchronized.IS200MS:
                                    return Measurements.Enums.CalculationBase.B200MS;

                                case Measurements.Enums.IntervalSynchronized.ISHC:
                                    return Measurements.Enums.CalculationBase.BHCYC;

                                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_CONTINUOUS:
                                    return Measurements.Enums.CalculationBase.BCYC;

                                default:
                                    return Measurements.Enums.CalculationBase.None;
                            }
                        }
                        else if (delta != 0 && frequencyNominal != 0)
                        {
                            double periodLong = 1 / frequencyNominal;
                            double periodShort = (1 / frequencyNominal) / 2;

                            // The full-cycle test runs first. At 1000 Hz both 0.001 and 0.0005
                            // fall within 1 ms of a 0.0008 delta, and BCYC is returned.
                            if (Math.Abs(periodLong - delta) < 0.001)
                            {
                                return Measurements.Enums.CalculationBase.BCYC;
                            }
                            else if (Math.Abs(periodShort - delta) < 0.001)
                            {
                                return Measurements.Enums.CalculationBase.BHCYC;
                            }
                        }
                    }

                    // Reached for ISN with no record interval and no frequency match, and for any
                    // other unhandled interval.
                    return Measurements.Enums.CalculationBase.None;
            }
        }

        /// <summary>
        /// Convert PQDIF value type ID to FENROBEX quantity.
        /// </summary>
        /// <param name="valueTypeID">PQDIF value type ID</param>
        /// <returns>FENROBEX quantity</returns>
        private QuantityEnum ConvertValueTypeIDToQuantity(SeriesValueTypeID? valueTypeID)
        {
            // A missing value type means no quantity.
            if (!valueTypeID.HasValue)
            {
                return QuantityEnum.NONE;
            }

            // Only minimum, maximum and average are mapped; every other value type becomes NONE.
            switch (valueTypeID.Value)
            {
                case FENROBEX.PQDif.Common.ID.SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MIN:
                    return QuantityEnum.QMIN;

                case FENROBEX.PQDif.Common.ID.SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MAX:
                    return QuantityEnum.QMAX;

                case FENROBEX.PQDif.Common.ID.SeriesValueTypeID.ID_SERIES_VALUE_TYPE_AVG:
                    return QuantityEnum.QAVG;

                default:
                    return QuantityEnum.NONE;
            }
        }

        /// <summary>
        /// Convert phase for flickering
        /// </summary>
        /// <param name="phase"><see cref="PhaseMeasurementEnum"/> measurement phase</param>
        /// <returns><see cref="PhaseMeasurementEnum"/> measurement resulting phase</returns>
        private PhaseMeasurementEnum ConvertPhaseForFlickering(PhaseMeasurementEnum phase)
        {
            // Line-to-neutral and line-to-ground voltages on the same conductor map to one flicker
            // phase. Phases not listed, including flicker phases already, are returned unchanged.
            switch (phase)
            {
                case PhaseMeasurementEnum.UV1N:
                case PhaseMeasurementEnum.UV1G:
                    return PhaseMeasurementEnum.PHASE_FLICK_A;
                    
                case PhaseMeasurementEnum.UV2N:
                case PhaseMeasurementEnum.UV2G:
                    return PhaseMeasurementEnum.PHASE_FLICK_B;

                case PhaseMeasurementEnum.UV3N:
                case PhaseMeasurementEnum.UV3G:
                    return PhaseMeasurementEnum.PHASE_FLICK_C;

                case PhaseMeasurementEnum.UVN:
                    return PhaseMeasurementEnum.PHASE_FLICK_NEUTRAL;

                case PhaseMeasurementEnum.UV12:
                    return PhaseMeasurementEnum.PHASE_FLICK_AB;

                case PhaseMeasurementEnum.UV23:
                    return PhaseMeasurementEnum.PHASE_FLICK_BC;

                case PhaseMeasurementEnum.UV31:
                    return PhaseMeasurementEnum.PHASE_FLICK_CA;

                default:
                    return phase;
            }
        }

        /// <summary>
        /// Building FENROBEX phase from PQ-DIF phase and quantity measured.
        /// </summary>
        /// <param name="phaseID"><see cref="PhaseID"/> phase identification number.</param>
        /// <param name="measuredID"><see cref="QuantityMeasuredID"/> quantity measured identification number.</param>
        /// <param name="units"><see cref="QuantityUnitsID?"/> Quantity units (Volts or Amperes).</param>
        /// <returns>The values in <see cref="PhaseMeasurementEnum"/> is one of FENROBEX phase.</returns>
        private PhaseMeasurementEnum ConvertPhaseToFENROBEXPhase(PhaseID? phaseID, QuantityMeasuredID? measuredID, QuantityUnitsID? units)
        {
            // Both the phase and the measured quantity are required; units are optional and only
            // read for net or total phases.
            if (!phaseID.HasValue ||
                !measuredID.HasValue)
            {
                return PhaseMeasurementEnum.None;
            }

            PhaseID phase = phaseID.Value;
            QuantityMeasuredID measured = measuredID.Value;

            // The outer switch picks the conductor or pair and the inner switch picks voltage,
            // current or power. Power and energy share the same power phase, and a measured value
            // of NONE selects the flicker phase.
            switch (phase)
            {
                case PhaseID.ID_PHASE_NONE:
                    return PhaseMeasurementEnum.None;

                case PhaseID.ID_PHASE_AN:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.UV1N;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.UI1;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.UP1;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_A;

                        // For single conductors and pairs, any measured quantity not listed gives
                        // None.
                        default:
                            return PhaseMeasurementEnum.None;
                    }
                }
                
                case PhaseID.ID_PHASE_BN:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.UV2N;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.UI2;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.UP2;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_B;

                        default:
                            return PhaseMeasurementEnum.None;
                    }
                }

                case PhaseID.ID_PHASE_CN:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.UV3N;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.UI3;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.UP3;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_C;

                        default:
                            return PhaseMeasurementEnum.None;
                    }
                }

                case PhaseID.ID_PHASE_NG:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.UVN;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.UIN;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.UPN;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_NEUTRAL;

                        default:
                            return PhaseMeasurementEnum.None;
                    }
                }

                case PhaseID.ID_PHASE_AB:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.UV12;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.UI12;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.UP12;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_AB;

                        default:
                            return PhaseMeasurementEnum.None;
                    }
                }

                case PhaseID.ID_PHASE_BC:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.UV23;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.UI23;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.UP23;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_BC;

                        default:
                            return PhaseMeasurementEnum.None;
                    }
                }

                case PhaseID.ID_PHASE_CA:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.UV31;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.UI31;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.UP31;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_CA;

                        default:
                            return PhaseMeasurementEnum.None;
                    }
                }

                // Net and total are treated alike and map to the three-phase values.
                case PhaseID.ID_PHASE_NET:
                case PhaseID.ID_PHASE_TOTAL:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.UV123;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.UI123;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.UP123;

                        // With no measured quantity, the units decide between three-phase voltage
                        // and current. Other units, or no units, give PHASE_TOTAL.
                        case QuantityMeasuredID.ID_QM_NONE:
                            if (units != null)
                            {
                                // GetValueOrDefault returns the actual value here, because null
                                // was ruled out just above.
                                switch (units.GetValueOrDefault())
                                {
                                    case QuantityUnitsID.ID_QU_VOLTS:
                                        return PhaseMeasurementEnum.UV123;

                                    case QuantityUnitsID.ID_QU_AMPS:
                                        return PhaseMeasurementEnum.UI123;
                                }
                            }

                            return PhaseMeasurementEnum.PHASE_TOTAL;

                        // Unlike the single-phase cases, an unlisted measured quantity here still
                        // tries the units before falling back to PHASE_TOTAL.
                        default:
                            if (units != null)
                            {
                                switch (units.GetValueOrDefault())
                                {
                                    case QuantityUnitsID.ID_QU_VOLTS:
                                        return PhaseMeasurementEnum.UV123;

                                    case QuantityUnitsID.ID_QU_AMPS:
                                        return PhaseMeasurementEnum.UI123;
                                }
                            }

                            return PhaseMeasurementEnum.PHASE_TOTAL;
                    }
                }

                // Phase IDs not listed above give None.
                default:
                    return PhaseMeasurementEnum.None;
            }
        }
        #endregion
    }
}
