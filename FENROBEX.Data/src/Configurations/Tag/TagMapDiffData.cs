using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationValues;

namespace FENROBEX.Data.Configurations.Tag
{

    /// <summary>
    /// the diff between 2 TagsMaps with the same channel id, 
    /// when any 2 TagMapDiffData should be with the same amount of comps and channels data,
    /// means AddedTagsx.Count == RemovedTagx.Count,
    /// remove first than added
    /// </summary>
    public class TagMapDiffData
    {
        #region Properties

        /// <summary>
        /// removed tags by pqConfig tag value
        /// (1, 2)
        /// </summary>
        public IEnumerable<ConfigurationParameterBase> RemovedTags { get; set; }

        /// <summary>
        /// added tags with componetents and values
        /// (2, {1}, {3})
        /// </summary>
        public Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents> AddedTagsWithValuesAndComponents { get; set; }

        /// <summary>
        /// in witch tags removed values
        /// (1, {2, 3})
        /// </summary>
        public Dictionary<ConfigurationParameterBase, IEnumerable<BaseValue>> RemovedTagsValues { get; set; }

        /// <summary>
        /// in witch tags added values with components
        /// (2, {ComponetsWithSameConfigurationValue(1)})
        /// </summary>
        public Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> AddedTagsValues { get; set; }

        /// <summary>
        /// in witch tags on witch data removed components
        /// (1, {ComponentWithSameConfigurationValue(2)})
        /// remove first, than added
        /// </summary>
        public Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> RemovedComponentsFromExistingTagValues { get; set; }

        /// <summary>
        /// in witch tags on witch data added components
        /// (2, {ComponentWithSameConfigurationValue(2)})
        /// remove first, than added
        /// </summary>
        public Dictionary<ConfigurationParameterBase, IEnumerable<ComponentsWithSameConfigurationValue>> AddedComponentsToExistingTagValues { get; set; }


        /// <summary>
        /// tags with new extended option
        /// (4)
        /// </summary>
        public IEnumerable<ConfigurationParameterBase> TagsWithUpdatedExtendedOption { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns if the instance is empty - means no difference
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            // Every collection is enumerated here, so all seven properties must be set before
            // calling this; a null one throws. Two of them are plain sequences and are counted by
            // enumeration, which runs any deferred query again.
            return
                RemovedTags.Count() == 0 &&
                AddedTagsWithValuesAndComponents.Count == 0 &&
                RemovedTagsValues.Count == 0 &&
                AddedTagsValues.Count == 0 &&
                RemovedComponentsFromExistingTagValues.Count == 0 &&
                AddedComponentsToExistingTagValues.Count == 0 &&
                TagsWithUpdatedExtendedOption.Count() == 0;
        }

        #endregion

    }
}
