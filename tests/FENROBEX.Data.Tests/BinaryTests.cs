using System;
using System.Linq;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.MathProcessor.FFT;
using Xunit;

namespace FENROBEX.Data.Tests
{
    public class BinaryTests
    {
        [Fact]
        public void HarmonicsChannelDecodesSplitsAndClones()
        {
            var encoded = new ChannelHarmonicsAverageXYFormatedData();
            var first = new HarmonicData();
            first.Cycles.AddRange(new ushort[] { 3, 2 });
            first.XParams.AddRange(new[] { 100, 70000 });
            first.YParams.AddRange(new[] { -5, 0 });
            encoded.AddHarmonic(1, first);
            var third = new HarmonicData();
            third.Cycles.Add(5);
            third.XParams.Add(7);
            third.YParams.Add(8);
            encoded.AddHarmonic(3, third);
            var channel = new ChannelHarmonicsAverage(false, 1.0f) { Data = encoded.GetRawData() };

            Assert.True(channel.TryGetNumberOfCycles(out int cycles));
            Assert.Equal(5, cycles);
            var decoded = (ChannelHarmonicsAverageXYFormatedData)channel.GetFormatedData();
            Assert.Equal(new[] { 1, 3 }, decoded.GetHarmonicsIndexes().ToArray());
            Assert.True(decoded.TryGetHarmonic(1, out HarmonicData read));
            read.GetDataWithFactor(0, 0, out int x0, out int y0);
            read.GetDataWithFactor(1, 3, out int x1, out int y1);
            Assert.Equal(new[] { 100, -5, 70000, 0 }, new[] { x0, y0, x1, y1 });

            ChannelDataBase rest = channel.SplitChannel(3, out ChannelDataBase head);
            Assert.True(head.TryGetNumberOfCycles(out int headCycles));
            Assert.True(rest.TryGetNumberOfCycles(out int restCycles));
            Assert.Equal(new[] { 3, 2 }, new[] { headCycles, restCycles });
            Assert.Equal(channel.GetRawData(), channel.Clone().GetRawData());
        }

        [Fact]
        public void HarmonicRunLongerThan8191CyclesKeepsItsLength()
        {
            var encoded = new ChannelHarmonicsAverageXYFormatedData();
            var first = new HarmonicData();
            first.Cycles.Add(10000);
            first.XParams.Add(100);
            first.YParams.Add(-5);
            encoded.AddHarmonic(1, first);
            var channel = new ChannelHarmonicsAverage(false, 1.0f) { Data = encoded.GetRawData() };

            Assert.True(channel.TryGetNumberOfCycles(out int cycles));
            Assert.Equal(10000, cycles);
        }

        [Fact]
        public void Analogue32SplitInsideZeroRunKeepsTheRest()
        {
            var encoded = new ChannelSimpleAnalogue32FormatedData();
            encoded.Cycles.AddRange(new ushort[] { 3, 5 });
            encoded.Amplitude.AddRange(new[] { 7, 9 });
            byte[] data = encoded.GetRawData();
            // A zero-amplitude run of 10 cycles (type bits 100, no amplitude) before both runs.
            data = BitConverter.GetBytes((ushort)(0x8000 | 10)).Concat(data).ToArray();
            var channel = new ChannelSimpleAnalogue32 { Data = data };

            ChannelDataBase rest = channel.SplitChannel(4, out ChannelDataBase head);
            Assert.True(head.TryGetNumberOfCycles(out int headCycles));
            Assert.True(rest.TryGetNumberOfCycles(out int restCycles));
            Assert.Equal(new[] { 4, 14 }, new[] { headCycles, restCycles });
            var restData = (ChannelSimpleAnalogue32FormatedData)rest.GetFormatedData();
            Assert.Equal(new ushort[] { 6, 3, 5 }, restData.Cycles.ToArray());
            Assert.Equal(new[] { 0, 7, 9 }, restData.Amplitude.ToArray());
        }

        [Fact]
        public void FftGivesTheSpectrumAndBackwardScalesByLength()
        {
            float[] signal = Enumerable.Range(0, 8).Select(n => (float)Math.Cos(2 * Math.PI * n / 8) + 0.5f).ToArray();

            float[] spectrum = IntelFFT.Instance.FFT((float[])signal.Clone());
            // Pack format: R0, R1, I1, R2, I2, R3, I3, R4.
            Assert.Equal(new float[] { 4, 4, 0, 0, 0, 0, 0, 0 }, spectrum.Select(v => (float)Math.Round(v, 4)).ToArray());

            float[] back = IntelFFT.Instance.IFFT(spectrum);
            Assert.Equal(signal.Select(v => Math.Round(v * 8, 3)), back.Select(v => Math.Round((double)v, 3)));
            Assert.Throws<ArgumentException>(() => IntelFFT.Instance.FFT(new float[6]));
        }
    }
}
