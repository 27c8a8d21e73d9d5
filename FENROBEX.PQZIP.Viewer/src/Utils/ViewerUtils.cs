/*
 * Stateless helpers for comparing record start times and converting ticks.
 */
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.Data;
using System;

namespace FENROBEX.PQZIP.Viewer.Utils
{
    public static class ViewerUtils
    {
        /// <summary>
        /// True only when both records are PQBinaryRecord with equal StartTime; any other type, or
        /// null, gives false.
        /// </summary>
        public static bool CompareRecordsStartTime(DataRecord source, DataRecord dest)
        {
            if (source is PQBinaryRecord && dest is PQBinaryRecord)
            {
                var src = (PQBinaryRecord)source;
                var dst = (PQBinaryRecord)dest;

                return src.StartTime == dst.StartTime;
            }

            return false;
        }

        public static DateTime ConvertTicksToDateTime(long ticks)
        {
            // Ticks count 100-nanosecond intervals; out-of-range values throw, and Kind is
            // Unspecified.
            var date = new DateTime(ticks);
            return date;
        }
    }
}
