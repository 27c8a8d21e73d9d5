/*
 * A plain value object pairing a start and end time with an ElectricalTagType. Equals requires all
 * three to match, and GetHashCode XORs their three hashes, so equal objects hash alike. The
 * setters are public, so changing a field after the object is stored in a hash-based collection
 * changes its hash.
 */
using System;

namespace FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID
{
    public class ElectricalAvilableTimeInfo
    {
        public long StartTime { get; set; }

        public long EndTime { get; set; }

        public ElectricalTagType TagType { get; set; }

        public ElectricalAvilableTimeInfo(long startTime, long endTime, ElectricalTagType tagType)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.TagType = tagType;
        }

        public override bool Equals(object obj)
        {
            ElectricalAvilableTimeInfo o = obj as ElectricalAvilableTimeInfo;
            if (o == null)
            {
                return false;
            }

            if (!this.StartTime.Equals(o.StartTime))
            {
                return false;
            }

            if (!this.EndTime.Equals(o.EndTime))
            {
                return false;
            }

            if (!this.TagType.Equals(o.TagType))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return this.StartTime.GetHashCode() ^ this.EndTime.GetHashCode() ^ this.TagType.GetHashCode();
        }
    }
}
