/*
 * Holds one time period with up to four phase mappings (A to D), each a ChannelMappingData
 * carrying a physical channel, a factor and a component id. The Update methods create a phase's
 * mapping on first write, and a channel of 0 clears the whole phase. ChannelMappingSortedByTime
 * uses Merge to carry mappings across periods when it splits a period, and uses CompareTo to keep
 * its list sorted by StartTime. Equals compares the times and the phase contents, while CompareTo
 * compares StartTime alone, so two entries can sort as equal without being Equal.
 */
using System;

using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.ElectricalMapping
{
    /// <summary>
    /// One time period's mapping for phases A to D. A null phase means unmapped. Ordering and
    /// comparison use StartTime only.
    /// </summary>
    public class ChannelMappingStartEndTime : IComparable
    {
        /// <summary>
        /// A slot is non-null exactly when its phase counts as mapped, and the IsExists properties
        /// check nothing else.
        /// </summary>
        ChannelMappingData _channelMappingA;
        ChannelMappingData _channelMappingB;
        ChannelMappingData _channelMappingC;
        ChannelMappingData _channelMappingD;

        /// <summary>
        /// StartTime has no setter, so once an entry is in a sorted list its position can only
        /// change by removal. EndTime is adjusted in place by the collection.
        /// </summary>
        Int64 _startTime;
        Int64 _endTime;

        /// <summary>
        /// The endTime is stored as given, with no comparison against startTime.
        /// </summary>
        public ChannelMappingStartEndTime(Int64 startTime, Int64 endTime)
        {
            this._channelMappingA = null;
            this._channelMappingB = null;
            this._channelMappingC = null;
            this._channelMappingD = null;
            this._startTime = startTime;
            this._endTime = endTime;
        }

        /// <summary>
        /// With no end given, the period is open-ended at Int64.MaxValue, which other code treats
        /// as "not yet closed".
        /// </summary>
        public ChannelMappingStartEndTime(Int64 startTime)
        {
            this._channelMappingA = null;
            this._channelMappingB = null;
            this._channelMappingC = null;
            this._channelMappingD = null;
            this._startTime = startTime;
            this._endTime = Int64.MaxValue;
        }

        /// <summary>
        /// Each getter returns the stored reference, not a copy, so setting Factor on the result
        /// changes this entry directly, as AddPhysicalChannel does. It returns null when the phase
        /// is unmapped.
        /// </summary>
        public ChannelMappingData ChannelMappingDataA
        {
            get
            {
                return this._channelMappingA;
            }
        }
        public ChannelMappingData ChannelMappingDataB
        {
            get
            {
                return this._channelMappingB;
            }
        }
        public ChannelMappingData ChannelMappingDataC
        {
            get
            {
                return this._channelMappingC;
            }
        }
        public ChannelMappingData ChannelMappingDataD
        {
            get
            {
                return this._channelMappingD;
            }
        }
        /// <summary>
        /// This is true even when the mapping was created only by UpdateFactorA or UpdateCompGuidA,
        /// with no channel ever set.
        /// </summary>
        public Boolean IsExistsChannelMappingA
        {
            get
            {
                if (this._channelMappingA == null)
                {
                    return false;
                }
                return true;

            }
        }
        public Boolean IsExistsChannelMappingB
        {
            get
            {
                if (this._channelMappingB == null)
                {
                    return false;
                }
                return true;
            }
        }
        public Boolean IsExistsChannelMappingC
        {
            get
            {
                if (this._channelMappingC == null)
                {
                    return false;
                }
                return true;
            }
        }
        public Boolean IsExistsChannelMappingD
        {
            get
            {
                if (this._channelMappingD == null)
                {
                    return false;
                }
                return true;
            }
        }
        public Int64 StartTime
        {
            get
            {
                return this._startTime;
            }
        }
        /// <summary>
        /// The setter overwrites unconditionally, unlike UpdateEndTime, which only closes an
        /// open-ended period.
        /// </summary>
        public Int64 EndTime
        {
            get
            {
                return this._endTime;
            }
            set
            {
                this._endTime = value;
            }
        }
        /// <summary>
        /// Example: an open period given UpdateEndTime(300) ends at 300, and a later
        /// UpdateEndTime(400) leaves it at 300.
        /// </summary>
        public void UpdateEndTime(Int64 endTime)
        {
            if (this._endTime == Int64.MaxValue)
            {
                this._endTime = endTime;
            }
        }
        /// <summary>
        /// Channel 0 removes the whole phase mapping, discarding its factor and component id as
        /// well.
        /// </summary>
        public void UpdateChannelA(UInt32 phChannel)
        {
            if (phChannel == 0)
            {
                this._channelMappingA = null;
                return;
            }

            // An existing mapping is reused, so its factor and component id survive a channel
            // change. For example, factor 1.5 followed by channel 7 keeps 1.5.
            if (this._channelMappingA == null)
            {
                this._channelMappingA = new ChannelMappingData();
            }

            this._channelMappingA.PhysicalChannel = phChannel;
        }
        /// <summary>
        /// Same rules as UpdateChannelA, applied to phase B.
        /// </summary>
        public void UpdateChannelB(UInt32 phChannel)
        {
            if (phChannel == 0)
            {
                this._channelMappingB = null;
                return;
            }

            if (this._channelMappingB == null)
            {
                this._channelMappingB = new ChannelMappingData();
            }

            this._channelMappingB.PhysicalChannel = phChannel;
        }
        /// <summary>
        /// Same rules as UpdateChannelA, applied to phase C.
        /// </summary>
        public void UpdateChannelC(UInt32 phChannel)
        {
            if (phChannel == 0)
            {
                this._channelMappingC = null;
                return;
            }

            if (this._channelMappingC == null)
            {
                this._channelMappingC = new ChannelMappingData();
            }

            this._channelMappingC.PhysicalChannel = phChannel;
        }
        /// <summary>
        /// Same rules as UpdateChannelA, applied to phase D.
        /// </summary>
        public void UpdateChannelD(UInt32 phChannel)
        {
            if (phChannel == 0)
            {
                this._channelMappingD = null;
                return;
            }

            if (this._channelMappingD == null)
            {
                this._channelMappingD = new ChannelMappingData();
            }

            this._channelMappingD.PhysicalChannel = phChannel;
        }
        /// <summary>
        /// Creates the phase mapping if missing, leaving its channel at whatever ChannelMappingData
        /// defaults to, and it is then reported as existing.
        /// </summary>
        public void UpdateFactorA(float factor)
        {
            // No factor value clears the phase here, unlike channel 0 in UpdateChannelA, so a
            // mapping created here stays until a channel of 0 is written.
            if (this._channelMappingA == null)
            {
                this._channelMappingA = new ChannelMappingData();
            }
            this._channelMappingA.Factor = factor;
        }
        public void UpdateFactorB(float factor)
        {
            if (this._channelMappingB == null)
            {
                this._channelMappingB = new ChannelMappingData();
            }
            this._channelMappingB.Factor = factor;
        }
        public void UpdateFactorC(float factor)
        {
            if (this._channelMappingC == null)
            {
                this._channelMappingC = new ChannelMappingData();
            }
            this._channelMappingC.Factor = factor;
        }
        public void UpdateFactorD(float factor)
        {
            if (this._channelMappingD == null)
            {
                this._channelMappingD = new ChannelMappingData();
            }
            this._channelMappingD.Factor = factor;
        }

        /// <summary>
        /// Every Guid value is stored and none clears the phase, so a mapping created here also
        /// counts as existing for that phase.
        /// </summary>
        public void UpdateCompGuidA(Guid compGuid)
        {
            if (this._channelMappingA == null) 
            {
                this._channelMappingA = new ChannelMappingData();
            }
            this._channelMappingA.CompGuid = compGuid;
        }
        public void UpdateCompGuidB(Guid compGuid)
        {
            if (this._channelMappingB == null)
            {
                this._channelMappingB = new ChannelMappingData();
            }
            this._channelMappingB.CompGuid = compGuid;
        }
        public void UpdateCompGuidC(Guid compGuid)
        {
            if (this._channelMappingC == null)
            {
                this._channelMappingC = new ChannelMappingData();
            }
            this._channelMappingC.CompGuid = compGuid;
        }
        public void UpdateCompGuidD(Guid compGuid)
        {
            if (this._channelMappingD == null)
            {
                this._channelMappingD = new ChannelMappingData();
            }
            this._channelMappingD.CompGuid = compGuid;
        }

        /// <summary>
        /// Being a set, equal mappings on two phases collapse into one element if
        /// ChannelMappingData defines value equality.
        /// </summary>
        public HashSet<ChannelMappingData> GetPhisicalChannelAndFactorList()
        {

            // Phases are added in order A, B, C, D, and only non-null mappings are added, so the
            // set never contains null.
            HashSet<ChannelMappingData> list = new HashSet<ChannelMappingData>();

            if (this.IsExistsChannelMappingA)
            {
                list.Add(this._channelMappingA);
            }
            if (this.IsExistsChannelMappingB)
            {
                list.Add(this._channelMappingB);
            }
            if (this.IsExistsChannelMappingC)
            {
                list.Add(this._channelMappingC);
            }
            if (this.IsExistsChannelMappingD)
            {
                list.Add(this._channelMappingD);
            }

            return list;
        }
        /// <summary>
        /// Unlike the set above, this list keeps duplicates and phase order. If A and C both use
        /// channel 3 it gives [3, 3]. A phase created only through a factor or component id adds
        /// its default PhysicalChannel.
        /// </summary>
        public List<UInt32> GetPhisicalChannelsList()
        {

            List<UInt32> list = new List<UInt32>();

            if (this.IsExistsChannelMappingA)
            {
                list.Add(this._channelMappingA.PhysicalChannel);
            }
            if (this.IsExistsChannelMappingB)
            {
                list.Add(this._channelMappingB.PhysicalChannel);
            }
            if (this.IsExistsChannelMappingC)
            {
                list.Add(this._channelMappingC.PhysicalChannel);
            }
            if (this.IsExistsChannelMappingD)
            {
                list.Add(this._channelMappingD.PhysicalChannel);
            }

            return list;
        }

        #region overrides
        public override Boolean Equals(object obj)
        {
            ChannelMappingStartEndTime objAsType = obj as ChannelMappingStartEndTime;
            if (objAsType == null)
            {
                return false;
            }

            // The times are compared first, so entries that differ in StartTime or EndTime are
            // rejected before any set is built.
            if (!this._startTime.Equals(objAsType.StartTime))
            {
                return false;
            }
            if (!this._endTime.Equals(objAsType.EndTime))
            {
                return false;
            }

            // The per-phase existence flags must match one by one. Mapped phases are compared by
            // content below, without regard to which phase holds which mapping.
            if (objAsType.IsExistsChannelMappingA != this.IsExistsChannelMappingA)
            {
                return false;
            }
            if (objAsType.IsExistsChannelMappingB != this.IsExistsChannelMappingB)
            {
                return false;
            }
            if (objAsType.IsExistsChannelMappingC != this.IsExistsChannelMappingC)
            {
                return false;
            }
            if (objAsType.IsExistsChannelMappingD != this.IsExistsChannelMappingD)
            {
                return false;
            }
            

            // After the existence checks, the set comparison ignores which phase each mapping
            // belongs to.
            HashSet<ChannelMappingData> thisPhCh = this.GetPhisicalChannelAndFactorList();
            HashSet<ChannelMappingData> otherPhCh = objAsType.GetPhisicalChannelAndFactorList();
            // The existence counts already match, so the sizes differ only if equal mappings
            // collapsed in one set. Example: this entry has A and B equal (size 1), the other has
            // A and B different (size 2), so the result is false.
            if (thisPhCh.Count != otherPhCh.Count)
            {
                return false;
            }
            // Membership relies on ChannelMappingData's own Equals and GetHashCode.
            foreach (ChannelMappingData value in otherPhCh)
            {
                if (!thisPhCh.Contains(value))
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// The shift-free mix with a multiplier of 31 means swapping StartTime and EndTime usually
        /// gives a different hash.
        /// </summary>
        public override int GetHashCode()
        {
            // Hash uses only the times, which Equals also compares, so equal instances hash
            // alike.
            return this._startTime.GetHashCode() ^ (this._endTime.GetHashCode() * 31);
        }
        #endregion

        /// <summary>
        /// Fills only phases this entry lacks, using new ChannelMappingData copies so the two
        /// entries do not share mapping objects.
        /// </summary>
        public void Merge(ChannelMappingStartEndTime mergedData)
        {
            // Phases already mapped here are never overwritten. For example, if this entry has A
            // and mergedData has A and C, only C is copied.
            if (this._channelMappingA == null && mergedData._channelMappingA != null)
            {
                // The copy is built from channel, factor and component id, so later writes to
                // mergedData's mapping do not reach this entry.
                this._channelMappingA = new ChannelMappingData(mergedData._channelMappingA.PhysicalChannel, mergedData._channelMappingA.Factor, mergedData._channelMappingA.CompGuid);
            }
            if (this._channelMappingB == null && mergedData._channelMappingB != null)
            {
                this._channelMappingB = new ChannelMappingData(mergedData._channelMappingB.PhysicalChannel, mergedData._channelMappingB.Factor, mergedData._channelMappingB.CompGuid);
            }
            if (this._channelMappingC == null && mergedData._channelMappingC != null)
            {
                this._channelMappingC = new ChannelMappingData(mergedData._channelMappingC.PhysicalChannel, mergedData._channelMappingC.Factor, mergedData._channelMappingC.CompGuid);
            }
            if (this._channelMappingD == null && mergedData._channelMappingD != null)
            {
                this._channelMappingD = new ChannelMappingData(mergedData._channelMappingD.PhysicalChannel, mergedData._channelMappingD.Factor, mergedData._channelMappingD.CompGuid);
            }
        }

        /// <summary>
        /// Throws a NullReferenceException if obj is null or of another type, because the cast
        /// result is used without a check.
        /// </summary>
        public Int32 CompareTo(object obj)
        {
            ChannelMappingStartEndTime objAsType = obj as ChannelMappingStartEndTime;
            // The EndTime and the mappings play no part here. Entries with equal StartTime compare
            // as 0, so List.Sort may leave them in either order.
            if (this._startTime < objAsType.StartTime)
            {
                return -1;
            }
            else if(this._startTime > objAsType.StartTime)
            {
                return 1;
            }
            return 0;
        }
    }
}
