using System;
using FENROBEX.Node.Common;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using Xunit;

namespace FENROBEX.ServerCommon.Tests
{
    public class NodeCommonTests
    {
        [Fact]
        public void SparseArraysPackNaNRunsAndMergeByDurationWeightedAverage()
        {
            float[] values = { 1f, float.NaN, float.NaN, float.NaN, 2f };
            float[] packed = SparseFloatArray.CompressArray(values);

            Assert.Equal(3, packed.Length);
            Assert.Equal(values, SparseFloatArray.DeCompressArray(packed));
            Assert.Equal(values, SparseFloatArray.DeCompressArray(SparseFloatArray.ByteArrayToFloatArray(SparseFloatArray.FloatArrayToByteArray(packed))));

            float[] merged = SparseFloatArray.MergeValues(new[] { 2f }, 1, new[] { 4f }, 3, CodesAttribute.Avg);
            Assert.Equal(3.5f, SparseFloatArray.DeCompressArray(merged)[0]);
        }

        [Fact]
        public void A128SampleDigitalChannelHeldByOneSignalIsPaddedOverTheOtherWhenJoined()
        {
            var first = new BinaryIODigitalSignal(128) { NumberOfCycles = 3 };
            first.AddChannel(1, new BinaryIODigitalSignal.BinaryIODigitalChannel(new ushort[] { 3, 0xFFFF, 0, 0, 0, 0, 0, 0, 0 }, 128));
            var joined = (BinaryIODigitalSignal)first.Join(new BinaryIODigitalSignal(128) { NumberOfCycles = 2 });
            Assert.Equal(5, joined.GetChannel(1).NumberOfCycles);
        }

        [Fact]
        public void TrimmingABinaryRecordKeepsItsTimesAndAJoinedRecordEndsWithTheLaterOne()
        {
            PQBinaryRecord first = Second(0);
            first.TrimByTime(TimeSpan.FromSeconds(0.4).Ticks, TimeSpan.FromSeconds(0.6).Ticks);
            Assert.Equal(new[] { 0L, TimeSpan.FromSeconds(1).Ticks }, new[] { first.StartTimeTicks, first.EndTimeTicks });
            Assert.Equal(TimeSpan.FromSeconds(2).Ticks, first.Join(Second(1)).EndTimeTicks);
        }

        static PQBinaryRecord Second(int start)
        {
            var record = new PQBinaryRecord(TimeSpan.FromSeconds(start).Ticks, TimeSpan.FromSeconds(start + 1).Ticks, 50) { Device = new DeviceInfo() };
            record.AddBinarySignal(BinaryParameter.Frequency, new BinaryFrequencySignal(new[] { 50.0 }, new ushort[] { 50 }));
            return record;
        }
    }
}
