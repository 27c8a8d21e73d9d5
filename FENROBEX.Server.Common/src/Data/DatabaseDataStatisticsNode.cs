/*
 * Serializable database size report holding forty figures whose names give megabytes: ten storage
 * categories, each with used size, index size, unused and reserved figures. Every figure is a
 * public DataMember field that callers fill in directly, and the constructor starts them all at
 * zero. Ten read-only properties turn each category's reserved figure into a percentage of
 * TotalReservedSize from DatabaseDataStatisticBase. Having no DataMember attribute, the
 * percentages are computed on read rather than serialized.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Data
{
    [DataContract]
    public class DatabaseDataStatisticsNode : DatabaseDataStatisticBase
    {
        /// <summary>
        /// Used-size group, one figure per category in the order Binaries, CycleByCycle,
        /// ClassA1012, ClassA3Sec, ClassA10Min (each with a Base and a Harmonics figure), then
        /// StatisticsParameters. The three groups below repeat this order, and none of these used
        /// figures enter the percentages.
        /// </summary>
        [DataMember]
        public double BinariesUsedSizeInMB;
        [DataMember]
        public double CycleByCycleBaseSummariesUsedSizeInMB;
        [DataMember]
        public double CycleByCycleHarmonicsSummariesUsedSizeInMB;
        [DataMember]
        public double ClassA1012BaseSummariesUsedSizeInMB;
        [DataMember]
        public double ClassA1012HarmonicsSummariesUsedSizeInMB;
        [DataMember]
        public double ClassA3SecBaseSummariesUsedSizeInMB;
        [DataMember]
        public double ClassA3SecHarmonicsSummariesUsedSizeInMB;
        [DataMember]
        public double ClassA10MinBaseSummariesUsedSizeInMB;
        [DataMember]
        public double ClassA10MinHarmonicsSummariesUsedSizeInMB;
        [DataMember]
        public double StatisticsParametersUsedSizeInMB;

        /// <summary>
        /// Index group for the same ten categories. Each DataMember's wire name is its field name,
        /// so renaming any of these fields changes the serialized contract.
        /// </summary>
        [DataMember]
        public double BinariesIndexSizeInMB;
        [DataMember]
        public double CycleByCycleBaseSummariesIndexInMB;
        [DataMember]
        public double CycleByCycleHarmonicsSummariesIndexInMB;
        [DataMember]
        public double ClassA1012BaseSummariesIndexInMB;
        [DataMember]
        public double ClassA1012HarmonicsSummariesIndexInMB;
        [DataMember]
        public double ClassA3SecBaseSummariesIndexInMB;
        [DataMember]
        public double ClassA3SecHarmonicsSummariesIndexInMB;
        [DataMember]
        public double ClassA10MinBaseSummariesIndexInMB;
        [DataMember]
        public double ClassA10MinHarmonicsSummariesIndexInMB;
        [DataMember]
        public double StatisticsParametersIndexInMB;

        /// <summary>
        /// Unused group for the ten categories; like the used and index groups, it is carried only
        /// as data.
        /// </summary>
        [DataMember]
        public double BinariesUnusedInMB;
        [DataMember]
        public double CycleByCycleBaseSummariesUnusedInMB;
        [DataMember]
        public double CycleByCycleHarmonicsSummariesUnusedInMB;
        [DataMember]
        public double ClassA1012BaseSummariesUnusedInMB;
        [DataMember]
        public double ClassA1012HarmonicsSummariesUnusedInMB;
        [DataMember]
        public double ClassA3SecBaseSummariesUnusedInMB;
        [DataMember]
        public double ClassA3SecHarmonicsSummariesUnusedInMB;
        [DataMember]
        public double ClassA10MinBaseSummariesUnusedInMB;
        [DataMember]
        public double ClassA10MinHarmonicsSummariesUnusedInMB;
        [DataMember]
        public double StatisticsParametersUnusedInMB;

        /// <summary>
        /// Reserved group: each field is the numerator of the matching percentage property below,
        /// so these ten values drive all percentage output.
        /// </summary>
        [DataMember]
        public double BinariesReservedInMB;
        [DataMember]
        public double CycleByCycleBaseSummariesReservedInMB;
        [DataMember]
        public double CycleByCycleHarmonicsSummariesReservedInMB;
        [DataMember]
        public double ClassA1012BaseSummariesReservedInMB;
        [DataMember]
        public double ClassA1012HarmonicsSummariesReservedInMB;
        [DataMember]
        public double ClassA3SecBaseSummariesReservedInMB;
        [DataMember]
        public double ClassA3SecHarmonicsSummariesReservedInMB;
        [DataMember]
        public double ClassA10MinBaseSummariesReservedInMB;
        [DataMember]
        public double ClassA10MinHarmonicsSummariesReservedInMB;
        [DataMember]
        public double StatisticsParametersReservedInMB;

        /// <summary>
        /// Sets all forty fields to 0.0, which is also the default for double fields.
        /// DataContractSerializer does not run this constructor when it deserializes, so received
        /// objects hold exactly the values sent.
        /// </summary>
        public DatabaseDataStatisticsNode()
        {
            this.BinariesUsedSizeInMB = 0.0;
            this.CycleByCycleBaseSummariesUsedSizeInMB = 0.0;
            this.CycleByCycleHarmonicsSummariesUsedSizeInMB = 0.0;
            this.ClassA1012BaseSummariesUsedSizeInMB = 0.0;
            this.ClassA1012HarmonicsSummariesUsedSizeInMB = 0.0;
            this.ClassA3SecBaseSummariesUsedSizeInMB = 0.0;
            this.ClassA3SecHarmonicsSummariesUsedSizeInMB = 0.0;
            this.ClassA10MinBaseSummariesUsedSizeInMB = 0.0;
            this.ClassA10MinHarmonicsSummariesUsedSizeInMB = 0.0;
            this.StatisticsParametersUsedSizeInMB = 0.0;

            this.BinariesIndexSizeInMB = 0.0;
            this.CycleByCycleBaseSummariesIndexInMB = 0.0;
            this.CycleByCycleHarmonicsSummariesIndexInMB = 0.0;
            this.ClassA1012BaseSummariesIndexInMB = 0.0;
            this.ClassA1012HarmonicsSummariesIndexInMB = 0.0;
            this.ClassA3SecBaseSummariesIndexInMB = 0.0;
            this.ClassA3SecHarmonicsSummariesIndexInMB = 0.0;
            this.ClassA10MinBaseSummariesIndexInMB = 0.0;
            this.ClassA10MinHarmonicsSummariesIndexInMB = 0.0;
            this.StatisticsParametersIndexInMB = 0.0;

            this.BinariesUnusedInMB = 0.0;
            this.CycleByCycleBaseSummariesUnusedInMB = 0.0;
            this.CycleByCycleHarmonicsSummariesUnusedInMB = 0.0;
            this.ClassA1012BaseSummariesUnusedInMB = 0.0;
            this.ClassA1012HarmonicsSummariesUnusedInMB = 0.0;
            this.ClassA3SecBaseSummariesUnusedInMB = 0.0;
            this.ClassA3SecHarmonicsSummariesUnusedInMB = 0.0;
            this.ClassA10MinBaseSummariesUnusedInMB = 0.0;
            this.ClassA10MinHarmonicsSummariesUnusedInMB = 0.0;
            this.StatisticsParametersUnusedInMB = 0.0;

            this.BinariesReservedInMB = 0.0;
            this.CycleByCycleBaseSummariesReservedInMB = 0.0;
            this.CycleByCycleHarmonicsSummariesReservedInMB = 0.0;
            this.ClassA1012BaseSummariesReservedInMB = 0.0;
            this.ClassA1012HarmonicsSummariesReservedInMB = 0.0;
            this.ClassA3SecBaseSummariesReservedInMB = 0.0;
            this.ClassA3SecHarmonicsSummariesReservedInMB = 0.0;
            this.ClassA10MinBaseSummariesReservedInMB = 0.0;
            this.ClassA10MinHarmonicsSummariesReservedInMB = 0.0;
            this.StatisticsParametersReservedInMB = 0.0;
        }

        /// <summary>
        /// Computes BinariesReservedInMB × 100 / TotalReservedSize; for example, 250 of 1000 gives
        /// 25.0. A total of zero or below returns 0.0 instead of dividing. The ten percentages add
        /// up to 100 only when the total equals the sum of the ten reserved figures, which this
        /// class does not enforce.
        /// </summary>
        public double BinariesInPercentage
        {
            get
            {
                if (this.TotalReservedSize > 0.0)
                {
                    return this.BinariesReservedInMB * 100.0 / this.TotalReservedSize;
                }
                return 0.0;
            }
        }
        /// <summary>
        /// Same formula for the cycle-by-cycle base reserved figure: 50 of a 400 total gives 12.5.
        /// </summary>
        public double CycleByCycleBaseSummariesInPercentage
        {
            get
            {
                if (this.TotalReservedSize > 0.0)
                {
                    return this.CycleByCycleBaseSummariesReservedInMB * 100.0 / this.TotalReservedSize;
                }
                return 0.0;
            }
        }
        /// <summary>
        /// Cycle-by-cycle harmonics share; when TotalReservedSize is 0.0 it returns 0.0, whatever
        /// the reserved figure holds.
        /// </summary>
        public double CycleByCycleHarmonicsSummariesInPercentage
        {
            get
            {
                if (this.TotalReservedSize > 0.0)
                {
                    return this.CycleByCycleHarmonicsSummariesReservedInMB * 100.0 / this.TotalReservedSize;
                }
                return 0.0;
            }
        }
        /// <summary>
        /// ClassA1012 base share; 1 of 3 gives 33.33… unrounded, so any rounding for display is
        /// left to the caller.
        /// </summary>
        public double ClassA1012BaseSummariesInPercentage
        {
            get
            {
                if (this.TotalReservedSize > 0.0)
                {
                    return this.ClassA1012BaseSummariesReservedInMB * 100.0 / this.TotalReservedSize;
                }
                return 0.0;
            }
        }
        /// <summary>
        /// ClassA1012 harmonics share. Nothing caps the result, so a reserved figure larger than
        /// the total gives more than 100: 300 of 200 gives 150.
        /// </summary>
        public double ClassA1012HarmonicsSummariesInPercentage
        {
            get
            {
                if (this.TotalReservedSize > 0.0)
                {
                    return this.ClassA1012HarmonicsSummariesReservedInMB * 100.0 / this.TotalReservedSize;
                }
                return 0.0;
            }
        }
        /// <summary>
        /// ClassA3Sec base share, recomputed on every read from the current field values rather
        /// than stored.
        /// </summary>
        public double ClassA3SecBaseSummariesInPercentage
        {
            get
            {
                if (this.TotalReservedSize > 0.0)
                {
                    return this.ClassA3SecBaseSummariesReservedInMB * 100.0 / this.TotalReservedSize;
                }
                return 0.0;
            }
        }
        /// <summary>
        /// ClassA3Sec harmonics share; a negative total takes the zero branch just as 0.0 does.
        /// </summary>
        public double ClassA3SecHarmonicsSummariesInPercentage
        {
            get
            {
                if (this.TotalReservedSize > 0.0)
                {
                    return this.ClassA3SecHarmonicsSummariesReservedInMB * 100.0 / this.TotalReservedSize;
                }
                return 0.0;
            }
        }
        /// <summary>
        /// ClassA10Min base share: 10 of 80 gives 12.5.
        /// </summary>
        public double ClassA10MinBaseSummariesInPercentage
        {
            get
            {
                if (this.TotalReservedSize > 0.0)
                {
                    return this.ClassA10MinBaseSummariesReservedInMB * 100.0 / this.TotalReservedSize;
                }
                return 0.0;
            }
        }
        /// <summary>
        /// ClassA10Min harmonics share; multiplying by 100 before dividing yields a percentage
        /// rather than a fraction, so 0.5 of 2 gives 25.0.
        /// </summary>
        public double ClassA10MinHarmonicsSummariesInPercentage
        {
            get
            {
                if (this.TotalReservedSize > 0.0)
                {
                    return this.ClassA10MinHarmonicsSummariesReservedInMB * 100.0 / this.TotalReservedSize;
                }
                return 0.0;
            }
        }
        /// <summary>
        /// Statistics parameters share, the last of the ten; like the others it is recalculated on
        /// each read from the reserved field and the total.
        /// </summary>
        public double StatisticsParametersInPercentage
        {
            get
            {
                if (this.TotalReservedSize > 0.0)
                {
                    return this.StatisticsParametersReservedInMB * 100.0 / this.TotalReservedSize;
                }
                return 0.0;
            }
        }
    }
}
