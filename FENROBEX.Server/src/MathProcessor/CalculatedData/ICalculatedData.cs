/*
 * Declares the read side of the calculated data: getters that take a StandardMeasurementParameter
 * and return computed signals, one at a time or as lists, plus a single status, a status list and
 * Reset.
 */
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.Enums;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    public interface ICalculatedData
    {
        BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter parameter);
        WaveformCycleStatisticsComputedSignal GetSummaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter);
        /// <summary>
        /// Same return type and parameter as the summary getter above; the two differ only in
        /// whether they read the binary or the summary statistics.
        /// </summary>
        WaveformCycleStatisticsComputedSignal GetBinaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter);
        AngleComputedSignal GetAngleComputedSignalBinary(StandardMeasurementParameter parameter);
        /// <summary>
        /// Unlike the binary angle getter above, the summary form returns a list of angle signals
        /// for the parameter.
        /// </summary>
        List<AngleComputedSignal> GetAngleComputedSignalSummary(StandardMeasurementParameter parameter);
        List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter);
        List<SummaryComputedSignal> GetSummaryComputedSignalAllQuantaties(StandardMeasurementParameter parameter);
        List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter parameter);
        List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter parameter);
        List<AngleComputedSignal> GetBinaryAngleComputedSignalsAllHarmonics(StandardMeasurementParameter parameter);
        CalculatedStatus Status { get; }
        /// <summary>
        /// Holds a list of statuses, alongside the single Status above.
        /// </summary>
        List<CalculatedStatus> StatusList { get; }
        void Reset();
    }
}
