using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.CycleCollections.Structures;
using FENROBEX.Server.MathProcessor.Data;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>The math processor's per-cycle signals, computed from plain spectra.</summary>
    public class MathProcessorCycleSignalTests
    {
        [Fact]
        public void AHarmonicGroupCountsBothEdgeBinsAtHalfWeight()
        {
            // 50 Hz, 5 Hz bins: group 1 spans bins 5..15, stored real at 2k and imaginary at 2k+1.
            var harmonics = new float[1024];
            harmonics[10] = 1;
            harmonics[30] = 1;
            var signal = new SignalClassABase(BaseFrequencyEnum.Base50Freq, false);
            signal.InitiateData(harmonics, null, 0, 0, null, 230, 0, 200000000);

            Assert.Equal(1.0, signal.HarmonicGroup[0], 5);
            Assert.Equal(1.0, signal.HarmonicGroupWithoutSquare[0], 5);
        }

        [Fact]
        public void AWaveformKeepsItsSampleCountInRangeAndItsPeaksAreItsOwnExtremes()
        {
            // 10 DC plus a small fundamental: every sample is positive.
            var channel = new SignalCycleVirtualChannel(new[] { 10 * Math.Sqrt(2), 1.0 }, new[] { 0.0, 0.0 }, new[] { 0, 1 },
                230, BaseFrequencyEnum.Base50Freq);
            channel.CheckParameters(new CalculateParameters { DoWaveform = true, NumberOfSamplesInWaveform = 32768 });
            channel.Calculate();

            float[] wave = channel.WaveformValue;
            Assert.Equal(16384, wave.Length);
            Assert.Equal(wave.Min(), channel.MinPeak, 4);
            Assert.Equal(wave.Max(), channel.MaxPeak, 4);
        }

        [Fact]
        public void ADurationPastSixtyFiveThousandCyclesIsSummedFromTheRightRun()
        {
            double factor = 100 / (Math.Pow(2, 31) - 1);
            var runs = new ChannelSimpleAnalogue32FormatedData(new List<ushort> { 65535, 10 },
                new List<int> { (int)Math.Round(50 / factor), (int)Math.Round(40 / factor) });
            var frequency = new SignalFrequencyData(runs, 0, 100);

            Assert.Equal(2 / 40.0, frequency.TotalDurationInSeconds(65536, 2), 6);
        }

        [Fact]
        public void AHalfCyclePowerSignalIsFoundAndGivesItsTruePowerFactor()
        {
            var voltage = new SignalCycleVirtualChannel(new[] { 100.0 }, new[] { 0.0 }, new[] { 1 }, 230, BaseFrequencyEnum.Base50Freq);
            var current = new SignalCycleVirtualChannel(new[] { 10.0 }, new[] { 0.0 }, new[] { 1 }, 5, BaseFrequencyEnum.Base50Freq);
            var power = new SignalHalfCyclePower(
                new SignalCycleVirtualChannelWithFreqAndTime(0, 20000000, new SignalCycleVirtualChannelWithFreq(voltage, 50)),
                new SignalCycleVirtualChannelWithFreqAndTime(0, 20000000, new SignalCycleVirtualChannelWithFreq(current, 50)),
                new PowerSignalHarmonicsStruct(voltage.CycleData, current.CycleData), false, 0, 20000000);
            power.CheckParameters(new CalculateParameters { DoActivePower = true, DoPowerFactorTrue = true });

            var cycle = new SignalsCycle(0, 20000000, 0.02, 50, BaseFrequencyEnum.Base50Freq, false);
            var id = new NetFeedSignalIdentifier(1, 1, PhaseMeasurementEnum.L1, true);
            cycle.AddHalfCyclePowerSignal(id, power);
            ICycleSignal found;
            Assert.True(cycle.TryGetSignal(id, out found));
            Assert.Same(power, found);

            // A cycle with no follow cycle: one value, that of the cycle itself (in phase, so 1 - 1 = 0).
            power.Calculate();
            Assert.NotNull(power.PowerFactorTrueValue);
            Assert.Equal(0, Assert.Single(power.PowerFactorTrueValue), 6);
        }
    }
}
