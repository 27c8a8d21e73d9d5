using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Logger;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.DataCoordinator;
using FENROBEX.Node.MathTools;
using FENROBEX.Node.MathTools.ClassA;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Parallel;
using Xunit;
using BaseFrequency = FENROBEX.Node.Common.Data.Enums.BaseFrequency;

namespace FENROBEX.Node.Tests
{
    public class MathToolsTests
    {
        private const int CYCLES = 150; // 3 s at 50 Hz: 15 class A groups of 10 cycles

        /// <summary>A 230 V, 50 Hz record of V1 with a 5 % fifth harmonic, as the node stores it.</summary>
        private static PQBinaryRecord Record()
        {
            long start = new DateTime(2024, 1, 1, 12, 0, 0).Ticks;
            PQBinaryRecord record = new PQBinaryRecord(start, start + CYCLES * TimeSpan.TicksPerSecond / 50, CYCLES);
            record.Device = new DeviceInfo { NetworkNominal = 50, NetworkTopology = NetworkTopology.Wye };
            var harmonics = new Dictionary<int, Harmonic>
            {
                { 1, new Harmonic(new ushort[] { CYCLES, FENROBEXConverters.ConvertFloatTo511(1.0f), 0 }) },
                { 5, new Harmonic(new ushort[] { CYCLES, FENROBEXConverters.ConvertFloatTo511(0.05f), 0 }) },
            };
            record.AddBinarySignal(BinaryParameter.V1, new BinaryVoltageSignal(harmonics) { NumberOfCycles = CYCLES, NominalDouble = 230 });
            record.AddBinarySignal(BinaryParameter.Frequency, new BinaryFrequencySignal(new double[] { 50.0 }, new ushort[] { CYCLES }));
            return record;
        }

        private static VoltageCurrentCode ClassA(CodesGroup group, CodesAggregationType aggregation, int harmonic = 0)
        {
            if (harmonic > 0)
                return new SingleHarmonicCode("V1_H" + harmonic + "_" + aggregation, group, BinaryBasedBasicCodesType.V1, CodesAttribute.Avg, CodesQuantityUnit.Volt,
                    CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Voltage, aggregation, harmonic, AvgCalculationType.RMS);
            return new VoltageCurrentCode("V1_" + group + "_" + aggregation, group, BinaryBasedBasicCodesType.V1, CodesAttribute.Avg, CodesQuantityUnit.Volt,
                CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Voltage, CodeHarmonicsInCalculation.All, aggregation, AvgCalculationType.RMS);
        }

        [Fact]
        public void ClassAAggregationOfAKnownSignalGivesItsRmsAndHarmonics()
        {
            var rms = ClassA(CodesGroup.RMS, CodesAggregationType.BaseClassA);
            var rms3s = ClassA(CodesGroup.RMS, CodesAggregationType.ThreeSeconds);
            var h5 = ClassA(CodesGroup.RMSHarmonicGroup, CodesAggregationType.BaseClassA, 5);
            var thd = ClassA(CodesGroup.THD, CodesAggregationType.BaseClassA);
            var processor = new MathProcessor(new SolsaVelLog("MathToolsTests"), new PQTaskScheduler());

            processor.Write(new MathProcessorDataObject(new HashSet<ParameterCode> { rms, rms3s, h5, thd }, Record(), false, false, null));
            var result = processor.Read(true).ComputedSignals;

            // The stored 5 % is 102/2048 in the record's fixed point: 11.455 V on 230 V.
            double h5Volts = 230 * 102 / 2048.0;
            Assert.Equal(Math.Sqrt(230 * 230 + h5Volts * h5Volts), Value(result[rms]), 2);
            Assert.Equal(Math.Sqrt(230 * 230 + h5Volts * h5Volts), Value(result[rms3s]), 2);
            Assert.Equal(h5Volts, Value(result[h5]), 2);
            Assert.Equal(100 * 102 / 2048.0, Value(result[thd]), 2);
        }

        [Fact]
        public void TheCoordinatorsClassACodesAreTheOnesTheMathProcessorComputes()
        {
            var configuration = new ParametersCollectionConfiguration { IsClassANeeded = true, IsHarmonicSubGroupNeeded = true };
            HashSet<ParameterCode> codes = DataCoordinatorParameterCollection.GetSummaryOneParametersCode(CodesAttribute.Avg, configuration);
            var processor = new MathProcessor(new SolsaVelLog("MathToolsTests"), new PQTaskScheduler());

            processor.Write(new MathProcessorDataObject(codes, Record(), false, false, null));
            var result = processor.Read(true).ComputedSignals;

            double h5Volts = 230 * 102 / 2048.0;
            Assert.Equal(Math.Sqrt(230 * 230 + h5Volts * h5Volts), Value(result.Single(r => r.Key.CodeName == "RMS_V1_CLASSA").Value), 2);
            Assert.Equal(h5Volts, Value(result.Single(r => r.Key.CodeName == "HARMONIC_SUBGROUPRMS_V1_CLASSA"
                && ((SingleHarmonicCode)r.Key).SingleHarmonicNumber == 5).Value), 2);
        }

        [Fact]
        public void ARawFrequencySignalAdjustedToItsDurationClonesAndTimesAllItsCycles()
        {
            var signal = new BinaryFrequencySignal(new ushort[] { 100, FENROBEXConverters.ConvertDoubleTo115(1.0), 50, FENROBEXConverters.ConvertDoubleTo115(1.0) }) { Nominal = 50 };
            signal.AdjustDuration(3.0, true);

            Assert.Equal(3.0, signal.DurationInSeconds(), 6);
            Assert.Equal(150, ((BinaryFrequencySignal)signal.Clone(1, 150)).NumberOfCycles);
            Assert.Equal(150, signal.GetTimeLineCycleStart(new DateTime(2024, 1, 1)).Length);
        }

        [Fact]
        public void OneInterHarmonicCanBeSetUpAfterAllInterHarmonicsAndViceVersa()
        {
            var a = new FENROBEX.Node.MathTools.ClassA.AggregationCollection();
            a.InitializeSummaryInterHarmonicAll3SecAggregation(CodesAttribute.Avg, AvgCalculationType.RMS);
            a.InitializeSummaryInterHarmonic3SecAggregation(3, CodesAttribute.Avg, AvgCalculationType.RMS);
            a.InitializeSummaryHarmonicSubGroupRMSPercentage10MinAggregation(3, CodesAttribute.Avg, AvgCalculationType.RMS);
            a.InitializeSummaryHarmonicSubGroupAllRMSPercentage10MinAggregation(CodesAttribute.Avg, AvgCalculationType.RMS);
        }

        [Fact]
        public void HourlyGroupingSplitsReadingsThatCrossTheHourBetweenBothHours()
        {
            DateTime t = new DateTime(2024, 1, 1, 10, 30, 0);
            var energy = new FENROBEX.Node.Common.EnergyParamaterArray(new[] {
                new FENROBEX.Node.Common.EnergyParameter { StartTime = t, EndTime = t.AddHours(1), Kw_in = 10 },
                new FENROBEX.Node.Common.EnergyParameter { StartTime = t.AddHours(1), EndTime = t.AddHours(2), Kw_in = 10 } });
            energy.GroupBy(FENROBEX.Node.Common.EnergyGrouping.Hours);

            Assert.Equal(new float[] { 5, 10, 5 }, energy.Kw_in);
        }

        [Fact]
        public void TheGroupAfterTheTenMinuteMarkKeepsEveryCycle()
        {
            var selector = new CycleSelector(BaseFrequency.Freq50Hz);
            long start = new DateTime(2024, 1, 1, 12, 9, 59, 910).Ticks, cycle = TimeSpan.TicksPerSecond / 50;
            for (int i = 0; i < 30; i++)
                selector.AddCycle(new CycleBase(start + i * cycle, 50, new int[0], new double[0], new double[0], 230, BaseFrequency.Freq50Hz));

            selector.GetNextFullGroup();
            var synchronized = selector.GetNextFullGroup();

            // 12:10:00 plus ten whole cycles: no cycle after the mark is dropped.
            Assert.Equal(new DateTime(2024, 1, 1, 12, 10, 0, 200).Ticks, synchronized.EndTime);
        }

        [Fact]
        public void TenSecondFrequencyIgnoresNaNCycles()
        {
            var average = new RMSTenSecondsAggregation();
            long start = new DateTime(2024, 1, 1, 12, 0, 0).Ticks, cycle = TimeSpan.TicksPerSecond / 50;
            average.AddValue(50.0, start, start + cycle);
            average.AddValue(double.NaN, start + cycle, start + 2 * cycle);
            average.AddValue(49.0, start + 2 * cycle, start + 3 * cycle);

            Assert.Equal(49.5, average.AvgValue, 6);
        }

        [Fact]
        public void AClassAFrequencyVectorSurvivesASecondAttribute()
        {
            var frequency = new SummaryDataFrequency();
            frequency.AddAttribute(CodesAttribute.Base);
            frequency.Reset(); // as InitializeSummaryFrequency does before each attribute
            frequency.AddAttribute(CodesAttribute.Avg);
            frequency.SummUp(new List<double> { 50.0 }, new List<long> { 0 }, new List<long> { TimeSpan.TicksPerSecond / 50 });

            Assert.Equal(new[] { 50.0 }, frequency.GetBinaryComputedSignal(null).AttributeVectors);
        }

        [Fact]
        public void OneHarmonicsThreeSecondPowerCanBeAskedAfterAllHarmonics()
        {
            PQBinaryRecord record = Record();
            var v1 = (BinaryCurrentVoltageSignal)record[BinaryParameter.V1];
            record.AddBinarySignal(BinaryParameter.I1, new BinaryCurrentSignal(new Dictionary<int, Harmonic> { { 1, v1.GetHarmonic(1) }, { 5, v1.GetHarmonic(5) } }) { NumberOfCycles = CYCLES, NominalDouble = 10 });
            var codes = new HashSet<ParameterCode>(); // all harmonics first, then harmonic 5
            foreach (int h in new[] { -1, 5 })
                codes.Add(new SingleHarmonicCode("P1_H" + h, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodesType.V1I1, CodesAttribute.Avg, CodesQuantityUnit.Watt, CodesPhase.L1,
                    CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, h, AvgCalculationType.Arithmetic));
            var processor = new MathProcessor(new SolsaVelLog("MathToolsTests"), new PQTaskScheduler());

            processor.Write(new MathProcessorDataObject(codes, record, false, false, null));
            var result = processor.Read(true).ComputedSignals;

            foreach (string name in new[] { "P1_H-1", "P1_H5" })
                Assert.Equal(2300 * (102 / 2048.0) * (102 / 2048.0), Value(result.Single(r => r.Key.CodeName == name && ((SingleHarmonicCode)r.Key).SingleHarmonicNumber == 5).Value), 2);
        }

        private static double Value(IComputedSignal signal)
        {
            return Convert.ToDouble(((SummaryComputedSignal)signal).Value);
        }
    }
}
