/*
 * Builds a checklist of column configurations from the available list, marking each entry as
 * selected when it appears in the given selection, and wraps the save and cancel callbacks as
 * commands. GetSelectedColumns later reads the checked entries back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Commands;
using System;
using FENROBEX.Client.SystemModule.Data;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class ColumnSelectorViewModel : NotificationObject
    {
        public ColumnSelectorViewModel(IEnumerable<IDynamicConfiguration> selectedConfigurations, IEnumerable<IDynamicConfiguration> availableConfigurations, Action saveSelection, Action cancel)
        {
            this.Configurations = new ObservableCollection<SelectableConfiguration>();
            // Membership uses each configuration's own Equals and GetHashCode, so duplicates in
            // the selection collapse and entries missing from the available list are ignored. For
            // example, CompositeDynamicConfiguration compares by ConfigurationType only, so any
            // composite of that type counts as selected.
            HashSet<IDynamicConfiguration> selection = new HashSet<IDynamicConfiguration>(selectedConfigurations);
            foreach (var item in availableConfigurations)
            {
                // The third constructor argument always equals item.CanBeRemoved: false for fixed
                // columns and true otherwise.
                if(!item.CanBeRemoved)
                    this.Configurations.Add(new SelectableConfiguration(item, selection.Contains(item), false));
                else
                    this.Configurations.Add(new SelectableConfiguration(item, selection.Contains(item), true));
            }

            this.SaveColumnSettingsCommand = new DelegateCommand(saveSelection);
            this.CancelColumnSettingsCommand = new DelegateCommand(cancel);
        }

        public ObservableCollection<SelectableConfiguration> Configurations { get; set; }

        public DelegateCommand SaveColumnSettingsCommand { get; set; }

        public DelegateCommand CancelColumnSettingsCommand { get; set; }

        /// <summary>
        /// Returns the checked configurations in the order of the available list, or an empty list
        /// when nothing is checked.
        /// </summary>
        internal IEnumerable<IDynamicConfiguration> GetSelectedColumns()
        {
            List<IDynamicConfiguration> selection = new List<IDynamicConfiguration>();
            foreach (var item in Configurations)
            {
                if (item.IsSelected)
                    selection.Add(item.Configuration);
            }
            return selection;
        }
    }
}
