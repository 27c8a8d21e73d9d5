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
            // The window is delta plus or minus threshold, so a fixed interval matches when its
            // length lies within threshold of the measured spacing. Example: delta 598 with
            // threshold 5 spans 593 to 603 and matches ten minutes.
            double deltaMax = delta + threshold;
            double deltaMin = delta - threshold;

            // The checks run from the longest interval to the shortest and the first window that
            // contains the constant wins. With a wide threshold, a delta near several constants is
            // reported as the longest of them.
            if (PQSPQDIFEngine.ONE_DAY_IN_SECS <= deltaMax &&
                PQSPQDIFEngine.ONE_DAY_IN_SECS >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.SYNC_INTERVAL_DAILY);
            }
            else if (PQSPQDIFEngine.TWO_HOURS_IN_SECS <= deltaMax &&
                     PQSPQDIFEngine.TWO_HOURS_IN_SECS >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.SYNC_INTERVAL_SEGMENTATION);
            }
            else if (PQSPQDIFEngine.ONE_HOUR_IN_SECS <= deltaMax &&
                     PQSPQDIFEngine.ONE_HOUR_IN_SECS >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.SYNC_INTERVAL_HOURLY);
            }
            else if (PQSPQDIFEngine.TEN_MINUTES_IN_SECS <= deltaMax &&
                     PQSPQDIFEngine.TEN_MINUTES_IN_SECS >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.SYNC_INTERVAL_MIN_TEN);
            }
            else if (60 <= deltaMax &&
                     60 >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.SYNC_INTERVAL_MINUTE);
            }
            else if (10 <= deltaMax &&
                     10 >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.SYNC_INTERVAL_TEN_SECS);
            }
            else if (3 <= deltaMax &&
                     3 >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.SYNC_INTERVAL_TREE_SECS);
            }
            else if (0.2 <= deltaMax &&
                     0.2 >= deltaMin)
            {
                return new SyncInterval(IntervalSynchronized.SYNC_INTERVAL_PERIOD);
            }
            else
            {
                // Spacings that match no fixed interval are handled by kind: series without
                // waveform keep only whole multiples of a minute, while waveform series keep any
                // spacing as a custom interval.
                if (!isContainWaveform)
                {
                    // The cast drops the fractional part, so 120.7 seconds is tested as 120 and
                    // accepted, while the interval is still built from the unrounded 120.7.
                    Int32 deltaInt = (Int32)delta;

                    // Example: 300 seconds passes as a custom interval, 90 seconds falls through
                    // to no sync, and exactly 60 is never seen here because the minute window
                    // above catches it.
                    if (deltaInt > 60 && deltaInt % 60 == 0)
                    {
                        return new SyncInterval(delta);
                    }
                    else
                    {
                        return new SyncInterval(IntervalSynchronized.SYNC_INTERVAL_NO_SYNC);
                    }
                }
                else
                {
                    // The shortest spacings are rounded to one digit past their first nonzero
                    // decimal. Example: delta 0.000156 gives sync 0.00156, then 0.0156, 0.156,
                    // 1.56, so prec ends at 3, is raised to 4, and delta becomes 0.0002.
                    if (delta > 0 && delta < 0.001)
                    {
                        double sync = delta;
                        Int32 prec = 0;
                        sync *= 10;

                        // The loop ends because delta is greater than zero here, so repeated
                        // multiplication by ten always reaches 1.
                        while (sync < 1)
                        {
                            prec++;
                            sync *= 10;
                        }

                        prec = prec + 1;
                        delta = Math.Round(delta, prec);
                    }

                    Boolean isFind = false;

                    // A spacing within 0.01 seconds of one already seen snaps to that stored
                    // value, so slightly jittered time stamps share one interval instead of each
                    // creating its own.
                    foreach (double d in this._syncForTimeInterval)
                    {
                        if (Math.Abs(delta - d) <= 0.01)
                        {
                            delta = d;
                            isFind = true;
                            break;
                        }
                    }

                    SyncInterval newSync = new SyncInterval(delta);

                    // Only spacings with no stored match are added, so the list holds each
                    // distinct interval once. The list grows for the life of the engine, and later
                    // calls compare against everything added so far.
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
            // The indexer throws if no entry exists for this interval, so this must only be called
            // after the interval was registered with its times.
            SyncInterval sync = new SyncInterval(delta);
            var d = this._syncIntervalTimes[sync];

            // The stored span only widens: the start moves earlier and the end later, never the
            // reverse.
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
            // The delta is added without checking for a match, so callers are expected to use this
            // only for an interval not already in the list.
            this._syncForTimeInterval.Add(delta);

            if (buildSyncTimes)
            {
                // Adding a key already present in the dictionary throws, so times must be built at
                // most once for each interval.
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
            Measurements.Enums.IntervalSynchronized syncEnum = sync.SyncIntervalEnum;

            // The quantity is passed by reference because several branches rewrite it to match the
            // calculation base they choose; callers should read it back after the call.
            switch (syncEnum)
            {
                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_SEGMENTATION:
                    quantity = QuantityEnum.QUANTITY_VALUE;
                    return Measurements.Enums.CalculationBase.TWO_HOUR_INTERVAL;

                // For ten-minute data the order of the checks matters: the group tests come first,
                // so a waveform, RMS or flicker series is decided before its quantity is looked
                // at.
                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_MIN_TEN:
                    if (group == Group.PQZIP_GROUP_WAVEFORMPOINT)
                    {
                        quantity = QuantityEnum.QUANTITY_VALUE;
                        return Measurements.Enums.CalculationBase.TEN_MIN_INTERVAL;
                    }
                    else if (group == Group.PQZIP_GROUP_WAVEFORMRMS)
                    {
                        // Waveform RMS series keep their incoming quantity here, unlike the
                        // waveform point branch above.
                        return Measurements.Enums.CalculationBase.TWO_HOUR_INTERVAL;
                    }
                    else if (group == Group.PQZIP_GROUP_FLICKER &&
                             quantity != QuantityEnum.QUANTITY_VALUE)
                    {
                        return Measurements.Enums.CalculationBase.TEN_SECONDS_INTERVAL;
                    }
                    else if (quantity == QuantityEnum.QUANTITY_MIN)
                    {
                        return Measurements.Enums.CalculationBase.HALF_PERIOD;
                    }
                    else if (quantity == QuantityEnum.QUANTITY_MAX)
                    {
                        return Measurements.Enums.CalculationBase.HALF_PERIOD;
                    }
                    else if (quantity == QuantityEnum.QUANTITY_AVG)
                    {
                        if (group == Group.PQZIP_GROUP_HARMONICS)
                        {
                            quantity = QuantityEnum.QUANTITY_AVG;
                            return Measurements.Enums.CalculationBase.TEN_PERIODS_INTERVAL;
                        }
                        else if (group == Group.PQZIP_GROUP_FRSCPCEVALUATION ||
                                 group == Group.PQZIP_GROUP_FRSCPCAGGREGATION)
                        {
                            return Measurements.Enums.CalculationBase.HALF_PERIOD;
                        }
                        else if (isQuantityNoneExists)
                        {
                            return Measurements.Enums.CalculationBase.TEN_PERIODS_INTERVAL;
                        }
                        else
                        {
                            quantity = QuantityEnum.QUANTITY_VALUE;
                            return Measurements.Enums.CalculationBase.TEN_MIN_INTERVAL;
                        }
                    }
                    else if (quantity == QuantityEnum.QUANTITY_VALUE &&
                             group == Group.PQZIP_GROUP_HARMONICS)
                    {
                        quantity = QuantityEnum.QUANTITY_AVG;
                        return Measurements.Enums.CalculationBase.TEN_PERIODS_INTERVAL;
                    }
                    else
                    {
                        quantity = QuantityEnum.QUANTITY_VALUE;
                        return Measurements.Enums.CalculationBase.TEN_MIN_INTERVAL;
                    }

                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_TEN_SECS:
                    quantity = QuantityEnum.QUANTITY_VALUE;
                    return Measurements.Enums.CalculationBase.TEN_SECONDS_INTERVAL;

                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_TREE_SECS:
                    quantity = QuantityEnum.QUANTITY_VALUE;
                    return Measurements.Enums.CalculationBase.THREE_SECONDS_INTERVAL;

                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_PERIOD:
                    quantity = QuantityEnum.QUANTITY_VALUE;
                    return Measurements.Enums.CalculationBase.TEN_PERIODS_INTERVAL;

                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_CONTINUOUS:
                    quantity = QuantityEnum.QUANTITY_VALUE;
                    return Measurements.Enums.CalculationBase.PERIOD;

                // The daily, hourly, minute and custom intervals all reach this branch. Event,
                // flicker, frequency, angle and deviation groups go to a period base whatever
                // their interval.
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
                        return Measurements.Enums.CalculationBase.PERIOD;
                    }
                    else if (sync.SyncIntervalEnum == FENROBEX.Data.Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_NO_SYNC)
                    {
                        // The record interval, when given, takes precedence over the frequency
                        // test below, even if it maps to no base.
                        if (recordSync != null)
                        {
                            Measurements.Enums.IntervalSynchronized intervalSync = recordSync.SyncIntervalEnum;

                            switch (intervalSync)
                            {
                                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_SEGMENTATION:
                                    return Measurements.Enums.CalculationBase.TWO_HOUR_INTERVAL;

                                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_HOURLY:
                                    return Measurements.Enums.CalculationBase.ONE_HOUR_INTERVAL;

                                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_MIN_TEN:
                                    return Measurements.Enums.CalculationBase.TEN_MIN_INTERVAL;
                                
                                // Minute record intervals map to the ten-minute base, not to a
                                // base of their own.
                                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_MINUTE:
                                    return Measurements.Enums.CalculationBase.TEN_MIN_INTERVAL;
                                
                                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_TEN_SECS:
                                    return Measurements.Enums.CalculationBase.TEN_SECONDS_INTERVAL;
                                
                                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_MIN_3:
                                    return Measurements.Enums.CalculationBase.PERIOD_SPECTRUM;
                                
                                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_TREE_SECS:
                                    return Measurements.Enums.CalculationBase.THREE_SECONDS_INTERVAL;

                                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_PERIOD:
                                    return Measurements.Enums.CalculationBase.TEN_PERIODS_INTERVAL;

                                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_HALF_PERIOD:
                                    return Measurements.Enums.CalculationBase.HALF_PERIOD;

                                case Measurements.Enums.IntervalSynchronized.SYNC_INTERVAL_CONTINUOUS:
                                    return Measurements.Enums.CalculationBase.PERIOD;

                                default:
                                    return Measurements.Enums.CalculationBase.NO_BASE;
                            }
                        }
                        else if (delta != 0 && frequencyNominal != 0)
                        {
                            // Example: at 50 Hz a full period is 0.02 s and half a period 0.01 s.
                            // A delta within 0.001 of either picks the matching base; anything
                            // else gets no base.
                            double periodLong = 1 / frequencyNominal;
                            double periodShort = (1 / frequencyNominal) / 2;

                            if (Math.Abs(periodLong - delta) < 0.001)
                            {
                                return Measurements.Enums.CalculationBase.PERIOD;
                            }
                            else if (Math.Abs(periodShort - delta) < 0.001)
                            {
                                return Measurements.Enums.CalculationBase.HALF_PERIOD;
                            }
                        }
                    }

                    return Measurements.Enums.CalculationBase.NO_BASE;
            }
        }

        /// <summary>
        /// Convert PQDIF value type ID to FENROBEX quantity.
        /// </summary>
        /// <param name="valueTypeID">PQDIF value type ID</param>
        /// <returns>FENROBEX quantity</returns>
        private QuantityEnum ConvertValueTypeIDToQuantity(SeriesValueTypeID? valueTypeID)
        {
            // A missing value type is read as a plain value, as is any type other than minimum,
            // maximum or average.
            if (!valueTypeID.HasValue)
            {
                return QuantityEnum.QUANTITY_VALUE;
            }

            switch (valueTypeID.Value)
            {
                case FENROBEX.PQDif.Common.ID.SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MIN:
                    return QuantityEnum.QUANTITY_MIN;

                case FENROBEX.PQDif.Common.ID.SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MAX:
                    return QuantityEnum.QUANTITY_MAX;

                case FENROBEX.PQDif.Common.ID.SeriesValueTypeID.ID_SERIES_VALUE_TYPE_AVG:
                    return QuantityEnum.QUANTITY_AVG;

                default:
                    return QuantityEnum.QUANTITY_VALUE;
            }
        }

        /// <summary>
        /// Convert phase for flickering
        /// </summary>
        /// <param name="phase"><see cref="PhaseMeasurementEnum"/> measurement phase</param>
        /// <returns><see cref="PhaseMeasurementEnum"/> measurement resulting phase</returns>
        private PhaseMeasurementEnum ConvertPhaseForFlickering(PhaseMeasurementEnum phase)
        {
            // Only voltage phases map to flicker phases; currents, power and any other phase pass
            // through unchanged.
            switch (phase)
            {
                // Phase-to-neutral and phase-to-ground voltages of the same line share one flicker
                // phase.
                case PhaseMeasurementEnum.PHASE_A_N_VOLTAGE:
                case PhaseMeasurementEnum.PHASE_A_G_VOLTAGE:
                    return PhaseMeasurementEnum.PHASE_FLICK_A;
                    
                case PhaseMeasurementEnum.PHASE_B_N_VOLTAGE:
                case PhaseMeasurementEnum.PHASE_B_G_VOLTAGE:
                    return PhaseMeasurementEnum.PHASE_FLICK_B;

                case PhaseMeasurementEnum.PHASE_C_N_VOLTAGE:
                case PhaseMeasurementEnum.PHASE_C_G_VOLTAGE:
                    return PhaseMeasurementEnum.PHASE_FLICK_C;

                case PhaseMeasurementEnum.PHASE_NEUTRAL_VOLTAGE:
                    return PhaseMeasurementEnum.PHASE_FLICK_NEUTRAL;

                case PhaseMeasurementEnum.PHASE_AB_VOLTAGE:
                    return PhaseMeasurementEnum.PHASE_FLICK_AB;

                case PhaseMeasurementEnum.PHASE_BC_VOLTAGE:
                    return PhaseMeasurementEnum.PHASE_FLICK_BC;

                case PhaseMeasurementEnum.PHASE_CA_VOLTAGE:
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
            // Without both a phase and a measured quantity no phase can be chosen, so the result
            // is no info.
            if (!phaseID.HasValue ||
                !measuredID.HasValue)
            {
                return PhaseMeasurementEnum.PHASE_NO_INFO;
            }

            PhaseID phase = phaseID.Value;
            QuantityMeasuredID measured = measuredID.Value;

            switch (phase)
            {
                case PhaseID.ID_PHASE_NONE:
                    return PhaseMeasurementEnum.PHASE_NO_INFO;

                case PhaseID.ID_PHASE_AN:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.PHASE_A_N_VOLTAGE;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.PHASE_A_CURRENT;

                        case QuantityMeasuredID.ID_QM_POWER:
                        // Energy is reported under the same power phase as power, so the two
                        // cannot be told apart from the result.
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.PHASE_A_POWER;

                        // A quantity of none on a single phase is taken as a flicker series for
                        // that phase.
                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_A;

                        default:
                            return PhaseMeasurementEnum.PHASE_NO_INFO;
                    }
                }
                
                case PhaseID.ID_PHASE_BN:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.PHASE_B_N_VOLTAGE;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.PHASE_B_CURRENT;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.PHASE_B_POWER;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_B;

                        default:
                            return PhaseMeasurementEnum.PHASE_NO_INFO;
                    }
                }

                case PhaseID.ID_PHASE_CN:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.PHASE_C_N_VOLTAGE;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.PHASE_C_CURRENT;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.PHASE_C_POWER;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_C;

                        default:
                            return PhaseMeasurementEnum.PHASE_NO_INFO;
                    }
                }

                case PhaseID.ID_PHASE_NG:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.PHASE_NEUTRAL_VOLTAGE;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.PHASE_NEUTRAL_CURRENT;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.PHASE_NEUTRAL_POWER;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_NEUTRAL;

                        default:
                            return PhaseMeasurementEnum.PHASE_NO_INFO;
                    }
                }

                case PhaseID.ID_PHASE_AB:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.PHASE_AB_VOLTAGE;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.PHASE_AB_CURRENT;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.PHASE_AB_POWER;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_AB;

                        default:
                            return PhaseMeasurementEnum.PHASE_NO_INFO;
                    }
                }

                case PhaseID.ID_PHASE_BC:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.PHASE_BC_VOLTAGE;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.PHASE_BC_CURRENT;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.PHASE_BC_POWER;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_BC;

                        default:
                            return PhaseMeasurementEnum.PHASE_NO_INFO;
                    }
                }

                case PhaseID.ID_PHASE_CA:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.PHASE_CA_VOLTAGE;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.PHASE_CA_CURRENT;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.PHASE_CA_POWER;

                        case QuantityMeasuredID.ID_QM_NONE:
                            return PhaseMeasurementEnum.PHASE_FLICK_CA;

                        default:
                            return PhaseMeasurementEnum.PHASE_NO_INFO;
                    }
                }

                // Net and total phases are merged into the same total phases.
                case PhaseID.ID_PHASE_NET:
                case PhaseID.ID_PHASE_TOTAL:
                {
                    switch (measured)
                    {
                        case QuantityMeasuredID.ID_QM_VOLTAGE:
                            return PhaseMeasurementEnum.PHASE_TOTAL_VOLT;

                        case QuantityMeasuredID.ID_QM_CURRENT:
                            return PhaseMeasurementEnum.PHASE_TOTAL_CURRENT;

                        case QuantityMeasuredID.ID_QM_POWER:
                        case QuantityMeasuredID.ID_QM_ENERGY:
                            return PhaseMeasurementEnum.PHASE_TOTAL_POWER;

                        // With no measured quantity, the units decide between total voltage and
                        // total current. Units that are absent or neither volts nor amps give the
                        // plain total phase.
                        case QuantityMeasuredID.ID_QM_NONE:
                            if (units != null)
                            {
                                switch (units.GetValueOrDefault())
                                {
                                    case QuantityUnitsID.ID_QU_VOLTS:
                                        return PhaseMeasurementEnum.PHASE_TOTAL_VOLT;

                                    case QuantityUnitsID.ID_QU_AMPS:
                                        return PhaseMeasurementEnum.PHASE_TOTAL_CURRENT;
                                }
                            }

                            return PhaseMeasurementEnum.PHASE_TOTAL;

                        // Any other measured quantity on a total phase is resolved by the units
                        // the same way, unlike single phases, which return no info for an unknown
                        // quantity.
                        default:
                            if (units != null)
                            {
                                switch (units.GetValueOrDefault())
                                {
                                    case QuantityUnitsID.ID_QU_VOLTS:
                                        return PhaseMeasurementEnum.PHASE_TOTAL_VOLT;

                                    case QuantityUnitsID.ID_QU_AMPS:
                                        return PhaseMeasurementEnum.PHASE_TOTAL_CURRENT;
                                }
                            }

                            return PhaseMeasurementEnum.PHASE_TOTAL;
                    }
                }

                default:
                    return PhaseMeasurementEnum.PHASE_NO_INFO;
            }
        }
        #endregion
    }
}
