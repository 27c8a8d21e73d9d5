/*
 * Event data that carries the selected tags with their values and the source type that raised the
 * change, both fixed when the object is constructed.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems
{
    public class TagsSelectionChangedEventArgs : EventArgs
    {
        public IEnumerable<Data.SelectedTag> TagsIDsWithValues { get; private set; }
        public SelectComponentsSourceType SourceType { get; private set; }

        public TagsSelectionChangedEventArgs(IEnumerable<Data.SelectedTag> compsIDsWithValues, SelectComponentsSourceType sourceType)
        {
            // The constructor parameter compsIDsWithValues is exposed as TagsIDsWithValues.
            TagsIDsWithValues = compsIDsWithValues;
            SourceType = sourceType;
        }
    }
}
