/*
 * Contract that receives stored compliance data as lists: end times with durations in seconds, raw
 * byte arrays with version and standard, and running flags.
 */
using FENROBEX.Server.Common.Data.Codes;
using System.Collections.Generic;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    public interface IDALComplianceRecord
    {
        void SetTimeVectors(List<long> EndTime, List<int> DurationInSeconds);
        void SetComplianceVector(List<byte[]> BytesArray, List<byte> Version, List<CodeComplianceStandard> Standard);
        void SetRunning(List<bool> Running);
    }
}
