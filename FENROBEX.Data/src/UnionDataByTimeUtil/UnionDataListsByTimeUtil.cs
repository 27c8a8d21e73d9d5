using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.UnionDataByTimeUtil;

namespace FENROBEX.Data.UnionDataByTimeUtil
{
    public static class UnionDataListsByTimeUtil
    {
        /// <summary>
        /// this method is the "connect" stage of the monitor algorithm.
        /// </summary>
        public static List<ElementWithStartEndTime> FindOverlapTimeAndGetStartEndIndexes(List<ElementWithStartEndTime> itemList1, List<ElementWithStartEndTime> itemList2) 
        {
            List<ElementWithStartEndTime> retList = new List<ElementWithStartEndTime>();
            int index = 0;
            int index2 = 0;
            bool isSkip;
           
            if (itemList1.Count == 0 || itemList2.Count == 0)
                return retList;

            // items that end before the second list starts have no intersections
            while (index < itemList1.Count && itemList1[index].EndTime <= itemList2[index2].StartTime)
            {
                retList.Add(new ElementWithStartEndTime(-1, -1));
                index++;
            }

            while (index < itemList1.Count && index2 < itemList2.Count)
            {
                isSkip = false;
                // Intervals are half-open, so an end equal to a start does not count as overlap.
                while (itemList1[index].StartTime >= itemList2[index2].EndTime) // find first try start index in the second list
                {
                    index2++;
                    if (index2 >= itemList2.Count ||
                        itemList1[index].EndTime <= itemList2[index2].StartTime)// we finished the scan and we now need to create the last try for this itemList1[index]
                    {
                        isSkip = true;
                        index2--;
                        retList.Add(new ElementWithStartEndTime(-1, -1));
                        index++;
                        break; 
                    }
                }
                if (isSkip)
                    continue;

                int end; 
                end = index2;
                // Moves the end index forward while the item still reaches past the current
                // element's end and the next element starts before the item ends.
                while (itemList1[index].EndTime > itemList2[end].EndTime)// we use check1 so we know that this while loop will be activated at least once and will find a solution when needed
                {
                    end++;
                    if (end >= itemList2.Count || 
                        itemList1[index].EndTime <= itemList2[end].StartTime) 
                    {
                        end--; 
                        break;
                    }
                }

                retList.Add(new ElementWithStartEndTime(index2, end));
                index++;                           
            }

            // Each item must produce exactly one entry.
            if (retList.Count != itemList1.Count)
                throw new Exception();
            return retList;
        }

        /// <summary>
        /// Sorts newParamList in place, then merges each element into finalList, splitting
        /// intervals so that finalList stays sorted and has no overlaps.
        /// </summary>
        public static void AddNewItemsToFinalList(ref List<ElementWithStartEndTime> finalList, List<ElementWithStartEndTime> newParamList)
        {
            newParamList.Sort();
            for (int i = 0; i < newParamList.Count; i++)
            {
                ElementWithStartEndTime newElment = newParamList[i];

                List<ElementWithStartEndTime> tempParamList = new List<ElementWithStartEndTime>();
                tempParamList.Add(newElment);

                List<ElementWithStartEndTime> intersectParamList;
                if (finalList.Count == 0)
                {
                    intersectParamList = new List<ElementWithStartEndTime>();
                    intersectParamList.Add(new ElementWithStartEndTime(-1, -1)); // add a new parameter that doesnt have empty intersections
                }
                else
                {
                    intersectParamList = FindOverlapTimeAndGetStartEndIndexes(tempParamList, finalList);
                }
                for (int j = 0; j < intersectParamList.Count; j++)
                {
                    ElementWithStartEndTime interset = intersectParamList[j];
                    // The returned start and end are list indexes, stored in the time fields, not
                    // times.
                    UpdateFinalList(ref finalList, newElment, (int)interset.StartTime, (int)interset.EndTime);
                }
        
            }
        }

        /// <summary>
        /// this method is the "unite" stage of the monitor algorithm.
        /// </summary>
        private static void UpdateFinalList(ref List<ElementWithStartEndTime> finalList, ElementWithStartEndTime newElement, int startIndex, int endIndex)
        {
            int currentParamIndex;
            Int64 start;
            ElementWithStartEndTime tempNewParam;
            if (startIndex == -1) // this new param doesnt have any intersections
            {
                finalList.Add(newElement.Clone() as ElementWithStartEndTime);
                return;
            }
           
            currentParamIndex = startIndex;
            start = newElement.StartTime;
            
            if (newElement.StartTime < finalList[currentParamIndex].StartTime)
            {
                
                tempNewParam = newElement.Clone() as ElementWithStartEndTime;
                tempNewParam.EndTime = finalList[currentParamIndex].StartTime;
                // The part of the new element before the first overlap is added as its own piece.
                // For example, new [0,10) over final [5,8) adds [0,5).
                finalList.Add(tempNewParam); // this new param starts before the next param so I skipped him. 
                finalList.Sort();
                currentParamIndex++;
                endIndex++;
                start = finalList[currentParamIndex].StartTime;
            }
            // A final element that starts earlier is split in two at the new start: the head keeps
            // only its own data, and the tail is merged with the new element below.
            if (newElement.StartTime > finalList[currentParamIndex].StartTime)
            {
                ElementWithStartEndTime param1 = finalList[currentParamIndex].Clone() as ElementWithStartEndTime;
                param1.EndTime = newElement.StartTime;
                ElementWithStartEndTime param2 = finalList[currentParamIndex].Clone() as ElementWithStartEndTime;
                param2.StartTime = start;
                
                finalList.RemoveAt(currentParamIndex);
                finalList.Add(param1);
                finalList.Add(param2);
                finalList.Sort();
                currentParamIndex++;
                endIndex++;
            }

            while (currentParamIndex <= endIndex && // this while will activate itself one in every loop and compare between:
                   // (start -> finalList[currentParamIndex].EndTime; and newParam.EndTime.
                   newElement.EndTime >= finalList[currentParamIndex].EndTime) // already compared this: start-0,finalStart; so this loop will start from finalEnd
            {
                finalList[currentParamIndex].AddOnlyDataList(newElement);
                start = finalList[currentParamIndex].EndTime;
                currentParamIndex++;
                // Gaps between adjacent final elements inside the overlap are filled with pieces
                // made from the new element alone.
                if (currentParamIndex <= endIndex && start < finalList[currentParamIndex].StartTime)
                {
                    tempNewParam = newElement.Clone() as ElementWithStartEndTime;
                    tempNewParam.StartTime = start;
                    tempNewParam.EndTime = finalList[currentParamIndex].StartTime;
                    finalList.Add(tempNewParam);
                    finalList.Sort();
                    currentParamIndex++;
                    endIndex++;
                    start = finalList[currentParamIndex].StartTime;
                }
            }

            if (currentParamIndex > endIndex)
            { // so we finished the finalList events and add the rest to the final, if not:
                // Whatever extends past the last overlapped element is added as a trailing piece.
                if (start < newElement.EndTime)
                {
                    tempNewParam = newElement.Clone() as ElementWithStartEndTime;
                    tempNewParam.StartTime = start;
                    tempNewParam.EndTime = newElement.EndTime;
                    finalList.Add(tempNewParam); //the last param we need
                    finalList.Sort();
                    currentParamIndex++;
                    endIndex++;
                }
            }
            else
            {
                // The new element ends inside this final element: the overlapping head holds both
                // data sets and the tail keeps only the final element's data.
                ElementWithStartEndTime param1 = newElement.Clone() as ElementWithStartEndTime;
                param1.StartTime = start;
                param1.AddOnlyDataList(finalList[currentParamIndex]);
                ElementWithStartEndTime param2 = finalList[currentParamIndex].Clone() as ElementWithStartEndTime;
                param2.StartTime = newElement.EndTime;

                finalList.RemoveAt(currentParamIndex);
                finalList.Add(param1);
                finalList.Add(param2);
                finalList.Sort();
                currentParamIndex++;
                endIndex++;
                //the last param we need
            }
        }
    }
}
