/*
 * Holds a sample index range and the start and end times that go with it, as a plain value type.
 */
using TelroLor;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Data
{
    public struct FaultArea
    {
        public int StartIndex { get; set; }
        public int EndIndex { get; set; }
        public PQZDateTime StartTime { get; set; }
        public PQZDateTime EndTime { get; set; }
    }
}
