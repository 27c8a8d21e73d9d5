/*
 * Y-axis scaling for cyclic histograms, by bin count. Each localized member holds its bin count as
 * its value, so (int)BinsCount_512 is 512. The underscore members run from 1025 to 1028, so
 * casting _512 gives 1025, not 512.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    public enum CyclicHistogramAxisYScalingType
    {
        [LocalizedDescription("Investigation_CyclicHistogramAxisYScalingType_BinsCount_1024", "1024")]
        BinsCount_1024 = 1024,
        [LocalizedDescription("Investigation_CyclicHistogramAxisYScalingType_BinsCount_512", "512")]
        BinsCount_512 = 512,
        [LocalizedDescription("Investigation_CyclicHistogramAxisYScalingType_BinsCount_256", "256")]
        BinsCount_256 = 256,
        [LocalizedDescription("Investigation_CyclicHistogramAxisYScalingType_BinsCount_128", "128")]
        BinsCount_128 = 128,
        // Names the server and other parts use.
        _512 = 1025,
        _256 = 1026,
        _128 = 1027,
        _1024 = 1028
    }
}
