/*
 * Keeps a list of channel mapping entries, each covering a time span from StartTime to EndTime,
 * and lets callers add, replace, trim and look them up by time. AddPhysicalChannel, AddFactor and
 * AddCompGuid all call GetPhChannelsAndFactorAndUpdateTimes, which returns the entry with the same
 * StartTime or builds a new one, cutting the EndTime of an earlier entry that spans the new start;
 * the caller fills one slot and decides whether to store a new entry. The other insert methods
 * adjust neighbouring EndTimes themselves, capping an open-ended last entry whose EndTime is
 * Int64.MaxValue. Lookups scan from the front and rely on ascending StartTime order. Entries are
 * shared by reference with callers and with containers built from this one, so an EndTime change
 * made through one is seen by all.
 */
using System;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.ElectricalMapping
{
    public class ChannelMappingSortedByTime
    {
        /// <summary>
        /// Backing list. Each mutator except RemoveRange and Clear either calls Sort, which uses
        /// the element type's own comparison, or inserts at a computed position, so the lookups
        /// below can stop at the first StartTime past the query.
        /// </summary>
        List<ChannelMappingStartEndTime> _channelsAndFactorsByTimeList;
        public ChannelMappingSortedByTime()
        {
            this._channelsAndFactorsByTimeList = new List<ChannelMappingStartEndTime>();
        }
        /// <summary>
        /// Copies the caller's list so later adds and removes stay separate, then sorts the copy;
        /// the entries themselves are still shared with the caller.
        /// </summary>
        public ChannelMappingSortedByTime(List<ChannelMappingStartEndTime> list)
        {
            this._channelsAndFactorsByTimeList = new List<ChannelMappingStartEndTime>(list);
            this._channelsAndFactorsByTimeList.Sort();
        }
        /// <summary>
        /// The getter of the other container already returns a fresh list, so the two containers
        /// never share a list object, only the entries in it.
        /// </summary>
        public ChannelMappingSortedByTime(ChannelMappingSortedByTime list)
        {
            this._channelsAndFactorsByTimeList = list.ChannelsAndFactorsByTimeList;
            this._channelsAndFactorsByTimeList.Sort();
        }

        /// <summary>
        /// Returns a shallow copy on each call: adding or removing on the result leaves this
        /// container unchanged, but changing an entry's fields changes it here too.
        /// </summary>
        public List<ChannelMappingStartEndTime> ChannelsAndFactorsByTimeList
        {
            get
            {
                return new List<ChannelMappingStartEndTime>(this._channelsAndFactorsByTimeList);
            }
        }

        public int Count
        {
            get
            {
                return this._channelsAndFactorsByTimeList.Count; 
            }
        }

        /// <summary>
        /// Sets slot A to D (chosen by paramEnum) of the entry starting at startTime. A phChannel
        /// of 0 counts as no channel. On a new entry with a real channel, the slot's factor is
        /// copied from the latest stored entry that maps the same slot, so a channel added later
        /// inherits the factor already in use.
        /// </summary>
        public void AddPhysicalChannel(StandardConfigurationEnum paramEnum, UInt32 phChannel, Int64 startTime, Int64 endTime)
        {
            Boolean isValidPhChannel = phChannel != 0;
            Boolean isNew;

            // isNew is false only when an entry with exactly startTime already exists; it is then
            // updated in place and the list is not re-sorted.
            ChannelMappingStartEndTime phChWithUpdatedTimes = GetPhChannelsAndFactorAndUpdateTimes(startTime, endTime, out isNew);
            switch (paramEnum)
            {
                case StandardConfigurationEnum.STD_VIR_ID_A:
                    phChWithUpdatedTimes.UpdateChannelA(phChannel);
                    if (isNew && isValidPhChannel)
                    {
                        // GetRelevantFactor runs before the new entry is added to the list, so it
                        // only sees earlier stored entries and returns 0 if none maps this slot.
                        float factor = GetRelevantFactor(paramEnum);
                        phChWithUpdatedTimes.ChannelMappingDataA.Factor = factor;
                    }
                    break;
                case StandardConfigurationEnum.STD_VIR_ID_B:
                    phChWithUpdatedTimes.UpdateChannelB(phChannel);
                    if (isNew && isValidPhChannel)
                    {
                        float factor = GetRelevantFactor(paramEnum);
                        phChWithUpdatedTimes.ChannelMappingDataB.Factor = factor;
                    }
                    break;
                case StandardConfigurationEnum.STD_VIR_ID_C:
                    phChWithUpdatedTimes.UpdateChannelC(phChannel);
                    if (isNew && isValidPhChannel)
                    {
                        float factor = GetRelevantFactor(paramEnum);
                        phChWithUpdatedTimes.ChannelMappingDataC.Factor = factor;
                    }
                    break;
                case StandardConfigurationEnum.STD_VIR_ID_D:
                    phChWithUpdatedTimes.UpdateChannelD(phChannel);
                    if (isNew && isValidPhChannel)
                    {
                        float factor = GetRelevantFactor(paramEnum);
                        phChWithUpdatedTimes.ChannelMappingDataD.Factor = factor;
                    }
                    break;
                default:
                    throw new NotSupportedException(paramEnum.ToString());
            }

            // A new entry with channel 0 is stored only if it reports at least one mapped slot.
            // Otherwise the call changes nothing except EndTimes that
            // GetPhChannelsAndFactorAndUpdateTimes may already have cut.
            if (isNew)
            {
                if (isValidPhChannel)
                {
                    // The entry is appended and the list is sorted afterwards, so an insert in the
                    // middle keeps StartTime order.
                    this._channelsAndFactorsByTimeList.Add(phChWithUpdatedTimes);
                }
                else
                {
                    if (phChWithUpdatedTimes.IsExistsChannelMappingA || 
                        phChWithUpdatedTimes.IsExistsChannelMappingB ||
                        phChWithUpdatedTimes.IsExistsChannelMappingC ||
                        phChWithUpdatedTimes.IsExistsChannelMappingD)
                    {
                        this._channelsAndFactorsByTimeList.Add(phChWithUpdatedTimes);
                    }
                }
                this._channelsAndFactorsByTimeList.Sort();
            }
        }
        /// <summary>
        /// Same flow as AddPhysicalChannel, but for the factor of slot A to D. A factor of exactly
        /// 0f is treated as absent: no slot is updated, and paramEnum is not checked, so an
        /// unsupported value throws only for a nonzero factor.
        /// </summary>
        public void AddFactor(StandardConfigurationEnum paramEnum, float factor, Int64 startTime, Int64 endTime)
        {
            Boolean isValidPhChannel = factor == 0f? false : true;
            Boolean isNew;

            ChannelMappingStartEndTime phChWithUpdatedTimes = GetPhChannelsAndFactorAndUpdateTimes(startTime, endTime, out isNew);

            if (isValidPhChannel)
            {
                switch (paramEnum)
                {
                    case StandardConfigurationEnum.STD_VIR_COEF_A:
                        phChWithUpdatedTimes.UpdateFactorA(factor);
                        break;
                    case StandardConfigurationEnum.STD_VIR_COEF_B:
                        phChWithUpdatedTimes.UpdateFactorB(factor);
                        break;
                    case StandardConfigurationEnum.STD_VIR_COEF_C:
                        phChWithUpdatedTimes.UpdateFactorC(factor);
                        break;
                    case StandardConfigurationEnum.STD_VIR_COEF_D:
                        phChWithUpdatedTimes.UpdateFactorD(factor);
                        break;
                    default:
                        throw new NotSupportedException(paramEnum.ToString());
                }
            }

            if (isNew)
            {
                if (isValidPhChannel)
                {
                    this._channelsAndFactorsByTimeList.Add(phChWithUpdatedTimes);
                }
                else
                {
                    if (phChWithUpdatedTimes.IsExistsChannelMappingA || 
                        phChWithUpdatedTimes.IsExistsChannelMappingB ||
                        phChWithUpdatedTimes.IsExistsChannelMappingC ||
                        phChWithUpdatedTimes.IsExistsChannelMappingD)
                    {
                        this._channelsAndFactorsByTimeList.Add(phChWithUpdatedTimes);
                    }
                }
                this._channelsAndFactorsByTimeList.Sort();
            }
        }

        /// <summary>
        /// Sets the component Guid of slot A to D. Whether a new entry counts as valid is decided
        /// by the caller through isValid, not by the Guid. An invalid new entry is kept only if it
        /// already reports a mapped slot.
        /// </summary>
        public void AddCompGuid(StandardConfigurationEnum paramEnum, Guid compGuid, Int64 startTime, Int64 endTime, Boolean isValid)
        {
            Boolean isNew;

            ChannelMappingStartEndTime phChWithUpdatedTimes = GetPhChannelsAndFactorAndUpdateTimes(startTime, endTime, out isNew);
            switch (paramEnum)
            {
                case StandardConfigurationEnum.STD_VIR_COMP_A:
                    phChWithUpdatedTimes.UpdateCompGuidA(compGuid);
                    break;
                case StandardConfigurationEnum.STD_VIR_COMP_B:
                    phChWithUpdatedTimes.UpdateCompGuidB(compGuid);
                    break;
                case StandardConfigurationEnum.STD_VIR_COMP_C:
                    phChWithUpdatedTimes.UpdateCompGuidC(compGuid);
                    break;
                case StandardConfigurationEnum.STD_VIR_COMP_D:
                    phChWithUpdatedTimes.UpdateCompGuidD(compGuid);
                    break;
                default:
                    throw new NotSupportedException(paramEnum.ToString());
            }

            if (isNew)
            {
                if (isValid)
                {
                    this._channelsAndFactorsByTimeList.Add(phChWithUpdatedTimes);
                }
                else
                {
                    if (phChWithUpdatedTimes.IsExistsChannelMappingA ||
                        phChWithUpdatedTimes.IsExistsChannelMappingB ||
                        phChWithUpdatedTimes.IsExistsChannelMappingC ||
                        phChWithUpdatedTimes.IsExistsChannelMappingD)
                    {
                        this._channelsAndFactorsByTimeList.Add(phChWithUpdatedTimes);
                    }
                }
                this._channelsAndFactorsByTimeList.Sort();
            }
        }

        /// <summary>
        /// Makes newData the latest entry. It throws if an entry with the same StartTime exists,
        /// because IsExists compares StartTime only. It drops every entry starting after newData,
        /// then makes the remaining last entry end at newData.StartTime. Example: entries starting
        /// at 0 (end 100), 100 (end Int64.MaxValue) and 300; adding start 250 removes 300, sets the
        /// 100 entry to end at 250, then appends. Returns true or throws.
        /// </summary>
        public Boolean AddAndRemove(ChannelMappingStartEndTime newData)
        {
            try
            {
                if (IsExists(newData))
                {
                    throw new Exception("The value already exists.");
                }
                RemoveFromListItemsWithLatestStartTime(newData.StartTime);
                // UpdateEndTime only touches an open-ended last entry; the check below also trims
                // a finite EndTime that still reaches past the new start.
                UpdateEndTime(newData.StartTime);
                ChannelMappingStartEndTime last = GetLastItem();
                if (last != null && last.EndTime > newData.StartTime)
                {
                    last.EndTime = newData.StartTime;
                }
                // newData keeps the EndTime it came with.
                this._channelsAndFactorsByTimeList.Add(newData);
                this._channelsAndFactorsByTimeList.Sort();
            }
            catch 
            {
                throw;
            }
            return true;
        }
        /// <summary>
        /// Inserts newData at its StartTime position without calling Sort, so the list must already
        /// be in ascending order. Any exception is swallowed and reported as false, unlike the
        /// other add methods.
        /// </summary>
        public Boolean AddAtRightPlaceInSortedList(ChannelMappingStartEndTime newData)
        {
            try
            {
                if (this._channelsAndFactorsByTimeList.Count == 0)
                {
                    this._channelsAndFactorsByTimeList.Add(newData);
                    return true;
                }
                
                // i becomes the index of the first entry starting strictly after newData, or Count
                // if there is none.
                Int32 i = 0;
                while (i < this._channelsAndFactorsByTimeList.Count)
                {
                    if (newData.StartTime < this._channelsAndFactorsByTimeList[i].StartTime)
                    {
                        break;
                    }
                    i++;
                }

                // Every stored entry starts at or before newData. An equal StartTime on the last
                // entry is replaced, and newData keeps its own EndTime. Otherwise an open-ended
                // last entry is capped at newData.StartTime before appending.
                if (i == this._channelsAndFactorsByTimeList.Count)
                {
                    if (this._channelsAndFactorsByTimeList[this._channelsAndFactorsByTimeList.Count - 1].StartTime == newData.StartTime)
                    {
                        this._channelsAndFactorsByTimeList.RemoveAt(this._channelsAndFactorsByTimeList.Count - 1);
                        this._channelsAndFactorsByTimeList.Add(newData);
                    }
                    else
                    {
                        UpdateEndTime(newData.StartTime);
                        this._channelsAndFactorsByTimeList.Add(newData);
                    }
                }
                else if (i == 0)
                {
                    // newData starts before every entry, so it is made to end where the current
                    // first entry begins.
                    if (this._channelsAndFactorsByTimeList.Count != 0)
                    {
                        newData.EndTime = this._channelsAndFactorsByTimeList[0].StartTime;
                    }
                    this._channelsAndFactorsByTimeList.Insert(0, newData);
                }
                else
                {
                    // Example with starts 0, 100 and 200, adding 150: i is 2, the entry at 100 now
                    // ends at 150, newData ends at 200 and is inserted at index 2. An equal
                    // StartTime instead replaces the entry at i-1 in place.
                    if (newData.StartTime == this._channelsAndFactorsByTimeList[i-1].StartTime)
                    {
                        this._channelsAndFactorsByTimeList.RemoveAt(i-1);
                        this._channelsAndFactorsByTimeList.Insert(i - 1, newData);
                    }
                    else
                    {
                        this._channelsAndFactorsByTimeList[i - 1].EndTime = newData.StartTime;
                        newData.EndTime = this._channelsAndFactorsByTimeList[i].StartTime;
                        this._channelsAndFactorsByTimeList.Insert(i, newData);
                    }

                }

            }
            catch
            {
                return false;
            }
            return true;
        } 
        /// <summary>
        /// Appends without checking order, so newData must not start before the current last entry.
        /// An equal StartTime replaces the last entry; otherwise an open-ended last entry is capped
        /// at newData.StartTime. Exceptions propagate.
        /// </summary>
        public Boolean AddToEndInSortedList(ChannelMappingStartEndTime newData)
        {
            try
            {           
              if (this._channelsAndFactorsByTimeList.Count == 0)
                {
                    this._channelsAndFactorsByTimeList.Add(newData);
                    return true;
                }

                if (this._channelsAndFactorsByTimeList.Last().StartTime == newData.StartTime)
                {
                    this._channelsAndFactorsByTimeList.RemoveAt(this._channelsAndFactorsByTimeList.Count - 1);
                    this._channelsAndFactorsByTimeList.Add(newData);
                }
                else
                {
                    UpdateEndTime(newData.StartTime);
                    this._channelsAndFactorsByTimeList.Add(newData);
                }
            }
            catch
            {
                throw;
            }
            return true;
        }  
        /// <summary>
        /// Existence is checked by StartTime only, while List.Remove matches by the element type's
        /// Equals. Returns false when no entry has that StartTime.
        /// </summary>
        public Boolean Remove(ChannelMappingStartEndTime newData)
        {
            try
            {
                if (!IsExists(newData))
                {
                    return false;
                }
                this._channelsAndFactorsByTimeList.Remove(newData);
                this._channelsAndFactorsByTimeList.Sort();
            }
            catch
            {
                throw;
            }
            return true;
        }
        /// <summary>
        /// Drops entries whose StartTime lies in the inclusive range from startTime to endTime.
        /// EndTimes of the remaining neighbours are left as they were. Always returns true.
        /// </summary>
        public Boolean RemoveRange(Int64 startTime, Int64 endTime)
        {
            this._channelsAndFactorsByTimeList.RemoveAll(value => value.StartTime >= startTime && value.StartTime <= endTime);
            return true;
        }
        public Boolean Clear()
        {
            this._channelsAndFactorsByTimeList.Clear();
            return true;
        }

        /// <summary>
        /// Builds a new container with the entry covering startTime, followed by every entry that
        /// starts before EndTime. Example with entries 0 to 100, 100 to 200 and 200 open-ended:
        /// Get(150, 250) picks the 100 entry as the base, then adds the 200 entry. If startTime
        /// falls in a gap, no base entry is included.
        /// </summary>
        public ChannelMappingSortedByTime Get(long startTime, long EndTime)
        {
            List<ChannelMappingStartEndTime> list = new List<ChannelMappingStartEndTime>();
            ChannelMappingStartEndTime baseValue = null;

            Int32 currValue = 0;
            // Walks past every entry starting at or before startTime, keeping the last one whose
            // EndTime is still after startTime, so an entry ending exactly at startTime is
            // skipped.
            while ((currValue < this._channelsAndFactorsByTimeList.Count) && 
                   (this._channelsAndFactorsByTimeList[currValue].StartTime <= startTime))
            {
                if (this._channelsAndFactorsByTimeList[currValue].EndTime > startTime)
                {
                    baseValue = this._channelsAndFactorsByTimeList[currValue];
                }
                currValue++;
            }
            if (baseValue != null)
            {
                list.Add(baseValue);
            }
            while ((currValue < this._channelsAndFactorsByTimeList.Count) &&
                   (this._channelsAndFactorsByTimeList[currValue].StartTime < EndTime))
            {
                list.Add(this._channelsAndFactorsByTimeList[currValue]);
                currValue++;
            }

            // The constructor copies and sorts the list; the entries remain shared with this
            // container.
            return new ChannelMappingSortedByTime(list);
        }
        /// <summary>
        /// Returns a container holding only the last entry. AddAndRemove on an empty container
        /// removes and trims nothing, so it simply stores that shared entry.
        /// </summary>
        public ChannelMappingSortedByTime GetMostUpdated()
        {
            ChannelMappingSortedByTime returnList = new ChannelMappingSortedByTime();
            if (this._channelsAndFactorsByTimeList.Count > 0)
            {
                returnList.AddAndRemove(this._channelsAndFactorsByTimeList[this._channelsAndFactorsByTimeList.Count - 1]);
            }
            return returnList;
        }
        /// <summary>
        /// Returns null rather than throwing when the list is empty; GetLastItem behaves the same.
        /// </summary>
        public ChannelMappingStartEndTime GetFirstItem()
        {
            if (this._channelsAndFactorsByTimeList.Count > 0)
            {
                return this._channelsAndFactorsByTimeList[0];
            }
            else
            {
                return null;
            }
        }
        public ChannelMappingStartEndTime GetLastItem()
        {
            if (this._channelsAndFactorsByTimeList.Count > 0)
            {
                return this._channelsAndFactorsByTimeList[this._channelsAndFactorsByTimeList.Count - 1];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the last entry starting at or before startTime, ignoring EndTime. If startTime
        /// precedes every entry, it falls back to the first entry. Null only when empty. Example
        /// with starts 100 and 200: querying 50 gives 100, querying 250 gives 200.
        /// </summary>
        public ChannelMappingStartEndTime GetMostUpdatedValue(long startTime)
        {
            ChannelMappingStartEndTime ret = null;
            Int32 i = 0;
            while ((i < this._channelsAndFactorsByTimeList.Count) && (this._channelsAndFactorsByTimeList[i].StartTime <= startTime))
            {
                ret = this._channelsAndFactorsByTimeList[i];
                i++;
            }
            if (ret == null && this._channelsAndFactorsByTimeList.Count > 0)
            {
                ret = this._channelsAndFactorsByTimeList[0];
            }
            return ret;
        }
        public ChannelMappingStartEndTime GetMostUpdatedValue()
        {
            if (this._channelsAndFactorsByTimeList.Count > 0)
            {
                return this._channelsAndFactorsByTimeList[this._channelsAndFactorsByTimeList.Count - 1];
            }
            return null;
        }
        /// <summary>
        /// Linear scan; returns the first entry whose StartTime equals timeStamp exactly.
        /// </summary>
        public Boolean TryGetExactValue(long timeStamp, out ChannelMappingStartEndTime result)
        {
            result = null;
            foreach (ChannelMappingStartEndTime value in this._channelsAndFactorsByTimeList)
            {
                if (value.StartTime == timeStamp)
                {
                    result = value;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Succeeds with the last entry whenever the list is non-empty.
        /// </summary>
        public Boolean TryGet(out ChannelMappingStartEndTime result)
        {
            result = GetMostUpdatedValue();
            if (result != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the ChannelMapping value that must be the first value in the current configuration.
        /// </summary>
        public Boolean TryGetFirstValOfConf(out ChannelMappingStartEndTime result)
        {
            result = null;
            if (this._channelsAndFactorsByTimeList.Count == 0)
            {
                return false;
            }

            result = this._channelsAndFactorsByTimeList.First();
            return true;
        }

        /// <summary>
        /// Treats both StartTime and EndTime as inclusive. Where one entry ends at the value the
        /// next starts at, the earlier entry wins: with entries 0 to 100 and 100 to 200, timeStamp
        /// 100 returns the first.
        /// </summary>
        public Boolean TryGet(long timeStamp, out ChannelMappingStartEndTime result)
        {
            result = null;

            for (int i = 0; i < this._channelsAndFactorsByTimeList.Count; i++)
            {
                if ((this._channelsAndFactorsByTimeList[i].StartTime <= timeStamp) && (this._channelsAndFactorsByTimeList[i].EndTime >= timeStamp))
                {
                    result = this._channelsAndFactorsByTimeList[i];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the ChannelMapping value that must come after the input timestamp (may return true even if no value exists for the input timestamp)
        /// </summary>        
        public Boolean TryGetNext(long timeStamp, out ChannelMappingStartEndTime result)
        {
            result = null;

            // A timestamp before the first entry yields the first entry itself.
            if (this._channelsAndFactorsByTimeList.Count > 0 && timeStamp < this._channelsAndFactorsByTimeList.First().StartTime)
            {
                result = this._channelsAndFactorsByTimeList.First();
                return true;
            }

            // Here EndTime is exclusive, unlike TryGet. The entry after the one covering timeStamp
            // is returned. Returns false when the covering entry is the last one, or when
            // timeStamp falls in a gap or past every EndTime.
            for (int i = 0; i < this._channelsAndFactorsByTimeList.Count; i++)
            {
                if ((this._channelsAndFactorsByTimeList[i].StartTime <= timeStamp) && (this._channelsAndFactorsByTimeList[i].EndTime > timeStamp))
                {
                    if(i + 1 < this._channelsAndFactorsByTimeList.Count)
                    {
                        result = this._channelsAndFactorsByTimeList[i + 1];
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compares StartTime only, so two entries with different content but the same start count
        /// as the same.
        /// </summary>
        public Boolean IsExists(ChannelMappingStartEndTime data)
        {
            foreach (ChannelMappingStartEndTime value in this._channelsAndFactorsByTimeList)
            {
                if (value.StartTime == data.StartTime)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the stored entry with exactly startTime (isNew false), or a new entry that is
        /// not added to the list; the caller decides whether to store it. Because the scan stops at
        /// an exact match and the list is ascending, by then only earlier entries can have been
        /// changed.
        /// </summary>
        public ChannelMappingStartEndTime GetPhChannelsAndFactorAndUpdateTimes(Int64 startTime, Int64 endTime, out Boolean isNew)
        {
            ChannelMappingStartEndTime result = new ChannelMappingStartEndTime(startTime);
            isNew = true;
            foreach (ChannelMappingStartEndTime value in this._channelsAndFactorsByTimeList)
            {
                // An earlier entry that spans startTime is cut to end there and merged into the
                // new entry, so its span no longer overlaps the new one.
                if (value.StartTime < startTime && value.EndTime > startTime)
                {
                    value.EndTime = startTime;
                    result.Merge(value);
                }
                else if (value.StartTime > startTime)
                {
                    // Later entries can only lower result.EndTime, so after a full scan it holds
                    // the nearest later StartTime.
                    result.EndTime = Math.Min(result.EndTime, value.StartTime);
                    value.Merge(result);
                }
                else if (value.StartTime == startTime)
                {
                    isNew = false;
                    return value;
                }
            }

            return result;
        }

        #region overrides
        public override Boolean Equals(object obj)
        {
            ChannelMappingSortedByTime objAsType = obj as ChannelMappingSortedByTime;
            if (objAsType == null)
            {
                return false;
            }

            // Both collections must hold the same number of items, and every item of obj must be
            // contained here.
            if (objAsType.Count != this.Count)
            {
                return false;
            }
            // Contains uses the element type's Equals.
            foreach(ChannelMappingStartEndTime item in objAsType.ChannelsAndFactorsByTimeList)
            {
                if(!this._channelsAndFactorsByTimeList.Contains(item))
                {
                    return false;
                }
            }

            return true;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        #region privates
        /// <summary>
        /// Collects entries starting after newDataStartTime first and removes them afterwards,
        /// because removing from a List while enumerating it with foreach throws.
        /// </summary>
        private void RemoveFromListItemsWithLatestStartTime(Int64 newDataStartTime)
        {
            List<ChannelMappingStartEndTime> tmpList = new List<ChannelMappingStartEndTime>();
            foreach (ChannelMappingStartEndTime value in this._channelsAndFactorsByTimeList)
            {
                if (value.StartTime > newDataStartTime)
                {
                    tmpList.Add(value);
                }
            }

            foreach (ChannelMappingStartEndTime value in tmpList)
            {
                this._channelsAndFactorsByTimeList.Remove(value);
            }
        }
        /// <summary>
        /// Only an open-ended last entry (EndTime equal to Int64.MaxValue) is capped at newEndTime;
        /// a finite EndTime is left unchanged. Nothing happens on an empty list.
        /// </summary>
        private void UpdateEndTime(Int64 newEndTime)
        {
            if (this._channelsAndFactorsByTimeList.Count > 0)
            {
                ChannelMappingStartEndTime value = this._channelsAndFactorsByTimeList[this.Count - 1];
                if (value.EndTime == Int64.MaxValue)
                {
                    value.EndTime = newEndTime;
                }
            }
        }

        /// <summary>
        /// Scans from the last entry backwards and returns the factor of the first entry that maps
        /// the requested slot, which is the latest by list order. Returns 0f if no entry maps it,
        /// or if paramID is not one of the four ID values, since the default case only breaks out
        /// of the switch.
        /// </summary>
        float GetRelevantFactor(StandardConfigurationEnum paramID)
        {
            for (int i = this._channelsAndFactorsByTimeList.Count - 1; i >= 0; i--)
            {
                switch (paramID)
                {
                    case StandardConfigurationEnum.STD_VIR_ID_A:
                        if (_channelsAndFactorsByTimeList[i].IsExistsChannelMappingA)
                        {
                            return this._channelsAndFactorsByTimeList[i].ChannelMappingDataA.Factor;
                        }
                        break;
                    case StandardConfigurationEnum.STD_VIR_ID_B:
                        if (_channelsAndFactorsByTimeList[i].IsExistsChannelMappingB)
                        {
                            return this._channelsAndFactorsByTimeList[i].ChannelMappingDataB.Factor;
                        }
                        break;
                    case StandardConfigurationEnum.STD_VIR_ID_C:
                        if (_channelsAndFactorsByTimeList[i].IsExistsChannelMappingC)
                        {
                            return this._channelsAndFactorsByTimeList[i].ChannelMappingDataC.Factor;
                        }
                        break;
                    case StandardConfigurationEnum.STD_VIR_ID_D:
                        if (_channelsAndFactorsByTimeList[i].IsExistsChannelMappingD)
                        {
                            return this._channelsAndFactorsByTimeList[i].ChannelMappingDataD.Factor;
                        }
                        break;
                    default:
                        break;
                }
            }
            return 0f;
        }

        #endregion
    }
}
