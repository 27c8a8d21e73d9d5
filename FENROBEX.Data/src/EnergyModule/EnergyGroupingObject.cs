/*
 * Buckets energy aggregates into groups that are either time slots or categories, so readings can
 * be summed per slot or per category. EnergyGroupingObject holds the ordered Groups list, a map
 * from each group to its position, and a color per category. GetGroupIndex finds the slot for a
 * timestamp or a category. Merge folds in another grouping with the same GroupBy and PivotBy,
 * appending groups it has not seen and summing their aggregations. Each group keeps its totals
 * through SetValue, and the group subtypes define equality by timestamp or by category tuple so
 * they can serve as dictionary keys.
 */
using FENROBEX.Data.EnergyModule.Enums;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.LocalizationSettings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.EnergyModule
{
    public class CategoryGroupingObject : GroupingBaseObject
    {
        /// <summary>
        /// Compared item by item in Equals; Item3 also serves as the display Name.
        /// </summary>
        public Tuple<Guid, int, string> Category { get; set; }

        public CategoryGroupingObject(Tuple<Guid, int, string> category)
        {
            Category = category;
        }

        public override string Name
        {
            get
            {
                return Category.Item3;
            }
        }

        public override bool Equals(object other)
        {
            if (other is CategoryGroupingObject y)
            {

                return Category.Item1 == y.Category.Item1 && Category.Item2 == y.Category.Item2 && Category.Item3 == y.Category.Item3;
            }

            return false;
        }

        /// <summary>
        /// Tuple hashing combines all three items, matching Equals, so equal categories hit the
        /// same entry in the group index map.
        /// </summary>
        public override int GetHashCode()
        {
            return Category.GetHashCode();
        }
    }

    public class EnergyGroupingObject
    {
        public List<GroupingBaseObject> Groups { get; } = new List<GroupingBaseObject>() { };
        /// <summary>
        /// Uses the forwarding comparer, so category keys match by CategoryBase's own equality.
        /// </summary>
        public Dictionary<CategoryBase, string> ColorMap { get; } = new Dictionary<CategoryBase, string>(new CategoryBaseEqualityComparer());
        private bool _forceHourlyCalc;
        /// <summary>
        /// Maps each group to its position in Groups; lookups rely on the value equality of the
        /// group subtypes, and every append in Merge adds a matching entry so the two stay in step.
        /// </summary>
        private Dictionary<GroupingBaseObject, int> _groupIndexMap;

        public EnergyGroupingObject(GroupingType groupBy, GroupingType pivotBy, IGrouping groupingFactory, bool forceHourlyCalc = false)
        {
            _forceHourlyCalc = forceHourlyCalc;
            GroupBy = groupBy;
            PivotBy = pivotBy;
            // Without a factory Groups stays empty, and GetGroupIndex for a timestamp then returns
            // -1.
            if (groupingFactory != null)
            {
                Groups = groupingFactory.CreateGroups(groupBy, forceHourlyCalc);
            }

            _groupIndexMap = new Dictionary<GroupingBaseObject, int>();
            for (int i = 0; i < Groups.Count; ++i)
            {
                var item = Groups[i];
                _groupIndexMap[item] = i;
            }
        }

        /// <summary>
        /// Shares the Groups list and the index map with energyObj instead of copying them, so a
        /// later Merge on either object changes both; ColorMap starts empty.
        /// </summary>
        public EnergyGroupingObject(EnergyGroupingObject energyObj)
        {
            GroupBy = energyObj.GroupBy;
            PivotBy = energyObj.PivotBy;
            Groups = energyObj.Groups;
            _groupIndexMap = energyObj._groupIndexMap;
            _forceHourlyCalc = energyObj._forceHourlyCalc;
        }

        public GroupingType GroupBy { get; private set; }
        public GroupingType PivotBy { get; private set; }

        /// <summary>
        /// Ignores null keys and empty colors and never overwrites, so the first color recorded for
        /// a category wins.
        /// </summary>
        public void AddColorToCategory(CategoryBase key, string color)
        {
            if (key != null && !ColorMap.ContainsKey(key) && !string.IsNullOrEmpty(color))
            {
                ColorMap[key] = color;
            }
        }

        /// <summary>
        /// Once there are two or more groups, Groups[0] and Groups[1] must be time groups, because
        /// their spacing is taken as the slot width.
        /// </summary>
        internal int GetGroupIndex(TelroLor.PQZDateTime timeStamp)
        {
            if (Groups.Count == 0)
            {
                return -1;
            }

            else if (Groups.Count == 1 && Groups.First() is TimeGroupingObject)
            {
                return 0;
            }

            // The timestamp is masked in local time with that width and then converted back to
            // UTC, so the built key matches a group only when both fall on the same masked
            // instant.
            TelroLor.PQZTimeSpan delta = ((TimeGroupingObject)Groups[1]).TimeStamp - ((TimeGroupingObject)Groups[0]).TimeStamp;
            var maskedTimeStamp = LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(timeStamp).GetMaskedTime(delta);
            TimeGroupingObject key = new TimeGroupingObject(LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertToUTC(maskedTimeStamp));
            int index;
            if (_groupIndexMap.TryGetValue(key, out index))
            {
                return index;
            }

            // Fallback scan over consecutive slots: with groups at 00:00, 01:00 and 02:00, 01:25
            // falls in [01:00, 02:00) and returns 1, while 02:30 or a time before 00:00 falls
            // through to the last index, 2; a non-time group in the pair returns -1.
            for (int i = 0; i < Groups.Count - 1; ++i)
            {
                var tgo = Groups[i] as TimeGroupingObject;
                var tgoNext = Groups[i + 1] as TimeGroupingObject;
                if (tgo == null || tgoNext == null)
                {
                    return -1;
                }

                if (timeStamp >= tgo.TimeStamp && timeStamp < tgoNext.TimeStamp)
                {
                    return i;
                }
            }

            return Groups.Count - 1;
        }

        /// <summary>
        /// Returns -1 for a null category or for one with no group; a match needs all three tuple
        /// items equal.
        /// </summary>
        public int GetGroupIndex(Tuple<Guid, int, string> category)
        {
            if (category == null)
            {
                return -1;
            }

            CategoryGroupingObject key = new CategoryGroupingObject(category);
            int index;
            if (_groupIndexMap.TryGetValue(key, out index))
            {
                return index;
            }
            return -1;
        }

        /// <summary>
        /// Does nothing when the grouping axes differ. Otherwise source colors fill only categories
        /// not yet colored here, then each source group is matched or appended and its aggregations
        /// are summed into the target group.
        /// </summary>
        internal void Merge(EnergyGroupingObject feederGroupingObject)
        {
            if (GroupBy != feederGroupingObject.GroupBy || PivotBy != feederGroupingObject.PivotBy)
            {
                return;
            }
            int tempIndex = -1;
            foreach (var color in feederGroupingObject.ColorMap)
            {
                this.AddColorToCategory(color.Key, color.Value);
            }
            foreach (GroupingBaseObject group in feederGroupingObject.Groups)
            {
                switch (GroupBy)
                {
                    case GroupingType.Time:
                        {
                            var tgo = group as TimeGroupingObject;
                            // continue moves to the next source group, so a group of the wrong
                            // subtype contributes nothing.
                            if (tgo == null) continue;
                            
                            tempIndex = Groups.FindIndex(0, x => {
                                if (x is TimeGroupingObject && (x as TimeGroupingObject).TimeStamp == tgo.TimeStamp)
                                {
                                    return true;
                                }

                                return false;
                            });
                            
                            // break leaves the switch with tempIndex on the existing group and
                            // goes straight to summing.
                            if (tempIndex != -1)
                                break;
                            
                            Groups.Add(new TimeGroupingObject(tgo.TimeStamp));
                            // The new group must be in the index map before GetGroupIndex runs,
                            // because that lookup finds it through the map.
                            _groupIndexMap[Groups[Groups.Count - 1]] = Groups.Count - 1;
                            tempIndex = GetGroupIndex(tgo.TimeStamp);
                        }
                        break;
                    default:
                        {
                            var cgo = group as CategoryGroupingObject;
                            if (cgo == null) continue;
                            tempIndex = Groups.FindIndex(0, x => {
                                if (x is CategoryGroupingObject && (x as CategoryGroupingObject).Equals(cgo))
                                {
                                    return true;
                                }

                                return false;
                            });

                            if (tempIndex == -1)
                            {
                                Groups.Add(new CategoryGroupingObject(cgo.Category));
                                _groupIndexMap[Groups[Groups.Count - 1]] = Groups.Count - 1;
                                tempIndex = GetGroupIndex(cgo.Category);
                            }
                        }
                        break;
                }
                // Every source total is added with Sum, so merging the same grouping twice doubles
                // its totals.
                foreach (var aggregationKV in group.Aggregations)
                {
                    Groups[tempIndex].SetValue(aggregationKV.Key, aggregationKV.Value, AggregationSetType.Sum);
                }

            }
        }
    }

    public class GroupingBaseObject
    {
        public Dictionary<CategoryBase, double> Aggregations { get; private set; } = new Dictionary<CategoryBase, double>(new CategoryBaseEqualityComparer());
        public virtual string Name
        {
            get
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Null keys and NaN values are dropped. The first value for a key is stored as-is whatever
        /// the method. After that, Sum adds, MaxValue keeps the larger value, and any other method
        /// leaves the total unchanged.
        /// </summary>
        internal void SetValue(CategoryBase aggregationKey, double value, AggregationSetType method)
        {
            if (aggregationKey == null || Double.IsNaN(value))
            {
                return;
            }
            double temp = 0;
            if (Aggregations.TryGetValue(aggregationKey, out temp))
            {
                switch (method)
                {
                    case AggregationSetType.Sum:
                        // Going through decimal rounds the sum to at most 15 significant digits,
                        // so 0.1 + 0.2 is stored as 0.3 and not as 0.30000000000000004; a sum
                        // outside decimal range, or an infinity, throws OverflowException.
                        Aggregations[aggregationKey] = (double)(decimal)(temp + value);
                        break;
                    case AggregationSetType.MaxValue:
                        if (temp < value)
                        {
                            Aggregations[aggregationKey] = value;
                        }
                        break;
                }
            }
            else
            {
                Aggregations[aggregationKey] = value;
            }
        }

        /// <summary>
        /// Returns null, not 0, when the key was never set, so callers can tell an absent total
        /// from a zero.
        /// </summary>
        internal double? GetValue(CategoryBase aggregationKey)
        {
            double? result = null;
            double temp = 0;
            if (Aggregations.TryGetValue(aggregationKey, out temp))
            {
                result = temp;
            }
            return result;
        }
        /// <summary>
        /// Reference equality; the hash below comes from the Aggregations instance, which is never
        /// replaced after construction, so the two stay consistent.
        /// </summary>
        public override bool Equals(object other)
        {
            return this == other;
        }

        public override int GetHashCode()
        {
            return this.Aggregations.GetHashCode();
        }
    }

    /// <summary>
    /// Forwards to CategoryBase's own Equals and GetHashCode overrides.
    /// </summary>
    public class CategoryBaseEqualityComparer : IEqualityComparer<CategoryBase>
    {
        public bool Equals(CategoryBase x, CategoryBase y)
        {
            return x.Equals(y);
        }

        public int GetHashCode(CategoryBase obj)
        {
            return obj.GetHashCode();
        }
    }
    public class TimeGroupingObject : GroupingBaseObject
    {
        public TelroLor.PQZDateTime TimeStamp { get; private set; }
        public TimeGroupingObject(TelroLor.PQZDateTime timeStamp)
        {
            TimeStamp = timeStamp;
        }
        public override string Name
        {
            get
            {
                return this.TimeStamp.ToString();
            }
        }
        /// <summary>
        /// Equality and hashing depend only on TimeStamp, so a freshly built key finds the group
        /// for the same instant in the index map.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other is TimeGroupingObject y)
            {

                return TimeStamp.Equals(y.TimeStamp);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.TimeStamp.GetHashCode();
        }
    }
}
