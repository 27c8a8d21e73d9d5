using FENROBEX.Node.Common;
using FENROBEX.Server.Common.Data.Codes;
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
    }
}
