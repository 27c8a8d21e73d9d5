/*
 * Keeps the components and tags picked for a task, plus an optional tag hierarchy stored as a
 * SortedTagsAndValuesList. The constructor taking a SortedTagMap converts it through
 * CreateSortedTagsAndValuesListFromSortedTagMap, and GetSortedMapFromTagsTreeHierarchy builds a
 * SortedTagMap back from the stored list. AddComponent casts SelectedComponents to a List, which
 * the first two constructors guarantee by copying their input.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Tasks;
using System.Collections.Generic;
using FENROBEX.Data.Tasks.ExportDataTask;


namespace FENROBEX.Data.Tasks
{
    public class TaskSelectedComponentsAndTags
    {
        public List<ConfigurationParametersAndValuesContainer> Tags { get; set; }

        public IEnumerable<ComponentMeasurementPoint> SelectedComponents { get; private set; }
        public SortedTagsAndValuesList TagsTreeHierarchy { get; private set; }

        public TaskSelectedComponentsAndTags(List<ConfigurationParametersAndValuesContainer> tags, IEnumerable<ComponentMeasurementPoint> selectedComponents, SortedTagMap tagsTreeHierarchy)
        {
            Tags = tags;
            // Copying detaches the list from the caller's sequence, so AddComponent never changes
            // the caller's collection.
            SelectedComponents = new List<ComponentMeasurementPoint>(selectedComponents);

            if (tagsTreeHierarchy != null)
            {
                // The map is flattened into an ordered tag list plus a container of each tag's
                // values.
                TagsTreeHierarchy = CreateSortedTagsAndValuesListFromSortedTagMap(tagsTreeHierarchy);
            }
            else
            {
                TagsTreeHierarchy = null;
            }
        }

        public TaskSelectedComponentsAndTags(List<ConfigurationParametersAndValuesContainer> tags, IEnumerable<ComponentMeasurementPoint> selectedComponents, SortedTagsAndValuesList tagsTreeHierarchy)
        {
            Tags = tags;
            SelectedComponents = new List<ComponentMeasurementPoint>(selectedComponents);

            if (tagsTreeHierarchy != null)
            {
                TagsTreeHierarchy = tagsTreeHierarchy;
            }
            else
            {
                TagsTreeHierarchy = null;
            }
        }

        public TaskSelectedComponentsAndTags(IEnumerable<ComponentMeasurementPoint> selectedComponents)
        {
            // Stored without copying, so the caller's collection is shared, and AddComponent's
            // cast needs it to be a List<ComponentMeasurementPoint>.
            SelectedComponents = selectedComponents;
            Tags = new List<ConfigurationParametersAndValuesContainer>();
            TagsTreeHierarchy = null;
        }

        public void AddComponent(ComponentMeasurementPoint compKey)
        {
            ((List<ComponentMeasurementPoint>)SelectedComponents).Add(compKey);
        }


        /// <summary>
        /// Needs TagsTreeHierarchy to be set, as the third constructor and a null hierarchy
        /// argument leave it null.
        /// </summary>
        public SortedTagMap GetSortedMapFromTagsTreeHierarchy()
        {
            SortedTagMap sortedTagMap = new SortedTagMap();
            // Walking SelectedTagsOrder adds tags to the map in the stored order.
            foreach (ConfigurationParameterBase item in TagsTreeHierarchy.SelectedTagsOrder)
            {
                // Only values are carried over, with a null NoValue passed as the second argument.
                ConfigurationValuesAndComponents confValAndCompTemp = new ConfigurationValuesAndComponents(TagsTreeHierarchy.SelectedTagsAndValues.GetConfigurationParameterValues(item) as List<BaseValue>, (NoValue)null);

                sortedTagMap.AddTagConfiguration(item, confValAndCompTemp);
            }
            return sortedTagMap;
        }


        private SortedTagsAndValuesList CreateSortedTagsAndValuesListFromSortedTagMap(SortedTagMap tagMap)
        {
            // The map's tag list is reused both as the order and as the keys for the values below.
            List<ConfigurationParameterBase> sortedTags = tagMap.GetTags() as List<ConfigurationParameterBase>;

            ConfigurationParametersAndValuesContainer tagsAndValues = new ConfigurationParametersAndValuesContainer();

            foreach (var tag in sortedTags)
            {
                IEnumerable<BaseValue> values = tagMap.GetTagValues(tag);

                tagsAndValues.AddConfigurationParametersAndValues(tag, values);
            }
            // For tags A then B, the result lists [A, B] and the container holds each tag's values
            // from the map.
            SortedTagsAndValuesList sortedTagsAndValuesList = new SortedTagsAndValuesList(sortedTags, tagsAndValues);

            return sortedTagsAndValuesList;
        }
    }
}
