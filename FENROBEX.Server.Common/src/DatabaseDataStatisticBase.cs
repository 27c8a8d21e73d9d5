/*
 * Holds database space figures in MB for event tables, other tables and overall totals, all as
 * serialized public fields. The percentage properties are not DataMembers, so each side computes
 * them from TotalReservedSize and the reserved fields.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common
{
    [DataContract]
    public class DatabaseDataStatisticBase
    {
        public DatabaseDataStatisticBase()
        {
            EventSizeInMB = 0;
            EventIndexSizeInMB = 0;
            OtherTablesIndexSizeInMB = 0;
            EventUnusedInMB = 0;
            OtherTablesUnusedInMB = 0;
            EventSizeInMB = 0;
            OtherTablesSizeInMB = 0;

            TotalReservedSize = 0;
            TotalUsedSize = 0;
            TotalUnusedSize = 0;
            TotalIndexSize = 0;
        }

        [DataMember]
        public double EventSizeInMB;
        [DataMember]
        public double OtherTablesSizeInMB;
        [DataMember]
        public double EventIndexSizeInMB;
        [DataMember]
        public double OtherTablesIndexSizeInMB;
        [DataMember]
        public double EventUnusedInMB;
        [DataMember]
        public double OtherTablesUnusedInMB;
        [DataMember]
        public double EventReservedInMB;
        [DataMember]
        public double OtherTablesReservedInMB;

        [DataMember]
        public double TotalUsedSize;
        [DataMember]
        public double TotalUnusedSize;
        [DataMember]
        public double TotalIndexSize;
        /// <summary>
        /// The shared denominator for every percentage property, here and in derived statistics
        /// classes, so it must be filled in for the percentages to be non-zero.
        /// </summary>
        [DataMember]
        public double TotalReservedSize;

        public double EventInPercentage
        {
            get
            {
                // A total of zero or less yields 0 instead of a division by zero. For example,
                // EventReservedInMB 30 with TotalReservedSize 120 gives 25.
                if (TotalReservedSize > 0)
                    return (EventReservedInMB * 100) / TotalReservedSize;
                else
                    return 0;
            }
        }
        public double OtherTablesInPercentage
        {
            get
            {
                if (TotalReservedSize > 0)
                    return (OtherTablesReservedInMB * 100) / TotalReservedSize;
                else
                    return 0;
            }
        }
    }
}
