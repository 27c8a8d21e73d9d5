/*
 * Holds a parameter's float data and time range, a data-type tag, and the start time of the last
 * sample in its last chunk.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Common.EventDetectionModule.Enums;

namespace FENROBEX.Server.Common.EventDetectionModule.IEEE519
{
    public class ParamDataAndInfo
    {
        public ParameterDataAndTimeRange<float> PrmDataAndTimeRange { get; set; }
        public long StartTimeOfLastSampleInLastChunk { get; set; }
        public PrmDataTypeEnum PrmDataType { get; set; }
    }
}
