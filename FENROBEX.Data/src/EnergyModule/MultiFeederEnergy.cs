/*
 * Combines energy series and billing from several feeders into one view. The cost and measurement
 * queries ask each FeederEnergyObject in EnergyFeeders for its series, in list order, and fold
 * them into a running result with MergeSeries. MergeSeries either adds matching series value by
 * value or rebuilds both lists over a shared group axis through BuildSeriesList and
 * GetObjectGroups. GetBilling instead groups feeders by their attached billing and builds one
 * EnergyBillingObject per group. The SeriesBase family holds a named series of values over text
 * labels or timestamps, and its group comparison decides which merge path is taken.
 */
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.EnergyModule
{
    /// <summary>
    /// Holds the feeders whose results are combined; this list is the only state its methods share.
    /// </summary>
    public class MultiFeederEnergy : IEnergyObject
    {
        public List<FeederEnergyObject> EnergyFeeders { get; private set; } = new List<FeederEnergyObject>();
        /// <summary>
        /// The caller's list is stored itself, not copied, so later changes to it show through
        /// EnergyFeeders; passing null replaces the empty default.
        /// </summary>
        public MultiFeederEnergy(List<FeederEnergyObject> energyFeeders)
        {
            EnergyFeeders = energyFeeders;
        }
        /// <summary>
        /// Leaves EnergyFeeders as the empty default list, so both series queries and GetBilling
        /// return empty lists.
        /// </summary>
        public MultiFeederEnergy() { }
        public bool ForceHourGrouping { get; set; }
        

        /// <summary>
        /// Folds the feeders left to right. If feeder A and feeder B both give series over labels
        /// [Jan, Feb], series with the same identity are summed and the rest are appended. With no
        /// feeders the result is empty.
        /// </summary>
        public List<SeriesBase> GetEnergyCostSeries(GroupingType groupBy, GroupingType pivotBy, List<Tuple<Guid, int>> chargeIDs, bool forceHourlyCalculation = false)
        {
            List<SeriesBase> result = new List<SeriesBase>();
            HashSet<string> freeUnits = new HashSet<string>();
            foreach (var energyFeeder in EnergyFeeders)
            {
                var tempResult = energyFeeder.GetEnergyCostSeries(groupBy, pivotBy, chargeIDs, forceHourlyCalculation);
                result = MergeSeries(result, tempResult);
            }
            return result;
        }

        /// <summary>
        /// Same fold as GetEnergyCostSeries, but each feeder is asked for measurement series of the
        /// given parameters.
        /// </summary>
        public List<SeriesBase> GetEnergyMeasurementSeries(GroupingType groupBy, GroupingType pivotBy, List<MeasurementParameterBase> parameters, bool forceHourlyCalculation = false)
        {
            List<SeriesBase> result = new List<SeriesBase>();
            HashSet<string> freeUnits = new HashSet<string>();
            foreach (var energyFeeder in EnergyFeeders)
            {
                var tempResult = energyFeeder.GetEnergyMeasurementSeries(groupBy, pivotBy, parameters, forceHourlyCalculation);
                result = MergeSeries(result, tempResult);
            }
            return result;
        }

        public List<EnergyBillingObject> GetBilling(List<Tuple<Guid, int>> chargeIDs)
        {
            List<EnergyBillingObject> result = new List<EnergyBillingObject>();
            List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();
            // Feeders sharing one AttachedBilling object are billed together; each group gets the
            // charges whose first item matches that billing's TOU configuration.
            var energyFeederGroupes = this.EnergyFeeders.GroupBy(x => x.AttachedBilling);
            foreach (var energyFeeders in energyFeederGroupes)
            {

                // First() always finds an element because a group is never empty. The filtered
                // charges are passed as an unevaluated query rather than as a list.
                IEnumerable<Tuple<Guid, int>> intersect = chargeIDs.Where(x => x.Item1 == energyFeeders.First()?.AttachedBilling.TouConfigurationID);
                EnergyBillingObject eboj = new EnergyBillingObject(energyFeeders.ToList(), intersect);
                result.Add(eboj);
            }
            return result;
        }

        /// <summary>
        /// Series lists are merged by identity (name, units, color and same groups) when the group
        /// axes match; otherwise both are rebuilt over a combined group list.
        /// </summary>
        private List<SeriesBase> MergeSeries(List<SeriesBase> series1List, List<SeriesBase> series2List)
        {
            // If one side is null or empty the other is copied, so a feeder returning nothing
            // leaves the running result unchanged.
            if (!(series2List != null && series2List.Any()) && !(series1List != null && series1List.Any()))
            {
                return new List<SeriesBase>();
            }

            else if ((!(series2List != null && series2List.Any())) && series1List != null && series1List.Any())
            {
                return new List<SeriesBase>(series1List);
            }

            else if (!(series1List != null && series1List.Any()) && series2List != null && series2List.Any())
            {
                return new List<SeriesBase>(series2List);
            }
            List<SeriesBase> result = new List<SeriesBase>();
            // Only the first series of each list decides the branch, so each list is treated as
            // sharing its first series' group axis.
            var series1 = series1List.First();
            var series2 = series2List.First();
            if (series1.EqualsGroup(series2))
            {
                foreach (var series in series1List)
                {
                    result.Add(series);
                }
                foreach (var s2 in series2List)
                {
                    // Identity includes the groups, so a series2 entry with the same name, units
                    // and color but different groups is appended instead of summed.
                    var resultIndex = result.FindIndex(x => x.SamIdentityAs(s2));
                    if (resultIndex < 0)
                        result.Add(s2);
                    else
                    {
                        // Merge mutates the series object taken from series1List, so earlier
                        // results are changed in place.
                        result[resultIndex].Merge(s2);
                    }
                }
            }
            else
            {

                // GetGroups returns null when the requested type differs from the stored group
                // list type, so the groups are copied into object lists.
                List<object> groups = GetObjectGroups(series1);
                // Example: labels [A, B] and [B, C] give groups [A, B, C]. Values [1, 2] become
                // [1, 2, 0], and values [5, 7] become [0, 5, 7]. In this branch, same-named series
                // from both lists stay separate entries.
                groups.AddRange(GetObjectGroups(series2).Where(x => !groups.Contains(x)));

                // Every rebuilt series starts from its own copy of this zero-filled values list.
                List<double> values = Enumerable.Repeat(0.0, groups.Count).ToList();

                result.AddRange(this.BuildSeriesList(series1List, groups, values));
                result.AddRange(this.BuildSeriesList(series2List, groups, values));

            }
            return result;
        }

        private List<SeriesBase> BuildSeriesList(List<SeriesBase> seriesList, List<object> groups, List<double> values)
        {
            List<SeriesBase> result = new List<SeriesBase>();
            foreach(var series in seriesList)
            {
                // An empty groups list passes the All test and yields a category series. Each
                // rebuilt series gets its own copy of the zero values and a fresh group list.
                // CreateSeries leaves Units at its empty default.
                var tempSeries = groups.All(x => x is string)
                    ? SeriesBase.CreateSeries(groups.Cast<string>().ToList(), series.Name, series.Color, new List<double>(values))
                    : SeriesBase.CreateSeries(groups.Cast<TelroLor.PQZDateTime>().ToList(), series.Name, series.Color, new List<double>(values));
                // Groups come from this series itself. Groups missing from the combined list,
                // which can happen for series beyond the first of each list, are dropped. A
                // repeated group adds into its first matching slot.
                var seriesGroups = GetObjectGroups(series);
                for (int i = 0; i < seriesGroups.Count; ++i)
                {
                    var group = seriesGroups[i];
                    // Groups are matched with object.Equals, so equal boxed timestamps match.
                    var groupIndex = groups.FindIndex(x => object.Equals(x, group));
                    if (groupIndex >= 0)
                    {
                        tempSeries.Values[groupIndex] += series.Values[i];
                    }
                }
                result.Add(tempSeries);
            }
            return result;
        }

        /// <summary>
        /// Anything that is not a SeriesDateTime is cast to SeriesCategory, so any other subclass
        /// throws InvalidCastException here. The returned lists are new, so adding to them leaves
        /// the series untouched.
        /// </summary>
        private static List<object> GetObjectGroups(SeriesBase series)
        {
            var dateTimeSeries = series as SeriesDateTime;
            if (dateTimeSeries != null)
                return dateTimeSeries.TimeStamps.Cast<object>().ToList();
            return ((SeriesCategory)series).Labels.Cast<object>().ToList();
        }

        /// <summary>
        /// Each map key is matched to the first feeder whose Feeder equals it, and keys without a
        /// feeder are skipped. A matched feeder receives the whole map rather than only its own
        /// entry.
        /// </summary>
        public void AddParameters(Dictionary<FeederIdObject, List<EnergyMeasurementParameterAndValues>> energyParametersMap)
        {
            foreach (var eParam in energyParametersMap)
            {
                var currFeeder = this.EnergyFeeders.FirstOrDefault(x => x.Feeder.Equals(eParam.Key));
                if (currFeeder != null)
                {
                    currFeeder.AddParameters(energyParametersMap);
                }
            }
        }


    }
    /// <summary>
    /// A named, colored series of values laid over groups. Subclasses define what a group is (a
    /// text label or a timestamp) and how two group axes compare.
    /// </summary>
    public abstract class SeriesBase
    {
        public string Name { get; set; } = "";
        public string Units { get; set; } = "";
        public string Color { get; set; } = "";
        public List<double> Values { get; set; } = new List<double>();

        /// <summary>
        /// Merges two series that have the same name, units, color and groups
        /// </summary>
        /// <param name="other"></param>
        public void Merge(SeriesBase other)
        {

            // Series with a different identity or a different value count are left unchanged
            // without error. Example: values [1, 2] merged with [3, 4] give [4, 6].
            if (SamIdentityAs(other))
            {
                if (other.Values == null || other.Values.Count != this.Values.Count)
                {
                    return;
                }

                for (int i = 0; i < Values.Count; ++i)
                {
                    Values[i] += other.Values[i];
                }
            }
        }

        public bool SamIdentityAs(SeriesBase other)
        {
            // Strings compare with ordinal ==, so a difference in case or whitespace keeps two
            // series apart.
            return this.Name == other.Name && this.Units == other.Units && this.Color == other.Color && this.EqualsGroup(other);
        }

        /// <summary>
        /// Returns the stored group list itself when T matches its element type, and null
        /// otherwise.
        /// </summary>
        public abstract List<T> GetGroups<T>();
        public abstract bool EqualsGroup(SeriesBase other);

        /// <summary>
        /// Only List&lt;PQZDateTime&gt; or List&lt;string&gt; groups produce a series; any other
        /// list type returns null.
        /// </summary>
        public static SeriesBase CreateSeries<T>(List<T> group, string name, string color, List<double> values) 
        {
            SeriesBase result = null;
            // The list passed in becomes the series' groups directly, and values are stored
            // without copying, so later edits to either list change the series.
            if (group as List<TelroLor.PQZDateTime> != null)
            {
                result = new SeriesDateTime() { TimeStamps = group as List<TelroLor.PQZDateTime>};
            }
            else if (group as List<string> != null)
            {
                result = new SeriesCategory() { Labels = group as List<string>};
            }
            if (result != null)
            {
                result.Name = name;
                result.Color = color;
                result.Values = values;
            }
            return result;
        }
    }

    public class SeriesCategory : SeriesBase
    {
        public List<string> Labels { get; set; } = new List<string>();
        /// <summary>
        /// Labels must match in the same order, and a series of another subclass never matches.
        /// </summary>
        public override bool EqualsGroup(SeriesBase other)
        {
            if (!(other is SeriesCategory)) return false;
            var o = other as SeriesCategory;
            return Labels.SequenceEqual(o.Labels);
        }

        public override List<T> GetGroups<T>()
        {
            return Labels as List<T>;
        }
    }

    public class SeriesDateTime : SeriesBase
    {
        /// <summary>
        /// TimeStamps is a public field, and GetGroups hands out this same list.
        /// </summary>
        public List<TelroLor.PQZDateTime> TimeStamps = new List<TelroLor.PQZDateTime>();
        public override bool EqualsGroup(SeriesBase other)
        {
            if (!(other is SeriesDateTime)) return false;
            var o = other as SeriesDateTime;
            // Timestamps are compared in order, element by element, with their default equality.
            return TimeStamps.SequenceEqual(o.TimeStamps);
        }

        public override List<T> GetGroups<T>()
        {
            return TimeStamps as List<T>;
        }
    }

}
