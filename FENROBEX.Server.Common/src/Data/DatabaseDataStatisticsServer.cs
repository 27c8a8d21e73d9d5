/*
 * Adds logger table sizes in MB to the shared database statistics. Only the raw sizes are
 * DataMembers, so the receiver recomputes LoggerInPercentage from them.
 */
using System.Runtime.Serialization;
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Server.Common.Data
{
    [DataContract]
    public class DatabaseDataStatisticsServer : DatabaseDataStatisticBase
    {
        public DatabaseDataStatisticsServer()
        {
            LoggerSizeInMB = 0;
            LoggerIndexSizeInMB = 0;
            LoggerUnusedSizeInMB = 0;
            LoggerReservedSizeInMB = 0;
        }

        [DataMember]
        public double LoggerSizeInMB;
        [DataMember]
        public double LoggerIndexSizeInMB;
        [DataMember]
        public double LoggerUnusedSizeInMB;
        [DataMember]
        public double LoggerReservedSizeInMB;

        public double LoggerInPercentage
        {
            get
            {
                // Avoids dividing by zero. For example, 50 MB of logger reserved space out of 200
                // MB total gives 25, and a total of zero gives 0.
                if (TotalReservedSize > 0)
                    return (LoggerReservedSizeInMB * 100) / TotalReservedSize;
                else
                    return 0;
            }
        }
    }
}
