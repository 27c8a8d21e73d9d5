/*
 * Event data for a change in component selection: the affected components, each carrying its add
 * or remove flag, plus the source that caused the change. The sequence is stored as given, not
 * copied.
 */
using FENROBEX.CommonUI.Data;
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage
{
    public class ComponentsSelectionChangedEventArgs: EventArgs
    {
        public IEnumerable<SelectedComponent> CompsIDsWithValues { get; private set; }
        public SelectComponentsSourceType SourceType { get; private set; }
        public ComponentsSelectionChangedEventArgs(IEnumerable<SelectedComponent> compsIDsWithValues, SelectComponentsSourceType sourceType)
        {
            CompsIDsWithValues = compsIDsWithValues;
            SourceType = sourceType;
        }
    }
}
