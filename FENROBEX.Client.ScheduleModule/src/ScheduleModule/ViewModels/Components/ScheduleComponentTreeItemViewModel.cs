/*
 * Gives component nodes of the schedule tree a way to build the configuration string for the
 * selected components. It walks up the tree to the nearest schedule server node and asks that node
 * for the current selection. When no such ancestor exists, it falls back to this component alone.
 */
namespace FENROBEX.Client.ScheduleModule.ViewModels.Components
{
    using System;
    using System.Collections.Generic;

    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Services;
    using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
    using FENROBEX.Client.ScheduleModule.Services;
    using FENROBEX.Data.Configurations;

    internal class ScheduleComponentTreeItemViewModel : ComponentTreeItemViewModel
    {
        readonly IScheduleDialogController _scheduleDialogController;

        public ScheduleComponentTreeItemViewModel(Guid guid, ServerCompositeKey serverKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations, IDataService dataservice, IScheduleDialogController scheduleDialogController) 
                : base(guid, serverKey, rootServerKey, configurations, dataservice)
        {
            _scheduleDialogController = scheduleDialogController;
        }

        string GetSelectedComponentsList()
        {
            ScheduleServerTreeItemViewModel serverViewModel = GetServerViewModel();
            string selectedComponents = null;
            if (serverViewModel != null)
            {
                selectedComponents = serverViewModel.GetSelectedComponentsList();
            }
            else
            {
                // The fallback wraps only this node's ComponentKey in a one-element list, so this
                // branch always passes a component to the conversion.
                selectedComponents = Schedule.Utils.Utils.ConvertListOfComponentsToConfigurationString(new List<Guid> { ComponentKey });
            }

            return selectedComponents;
        }

        /// <summary>
        /// Climbs the Parent links one level at a time and stops at the first
        /// ScheduleServerTreeItemViewModel, so the nearest such ancestor wins. It returns null when
        /// the chain ends at a root without one.
        /// </summary>
        private ScheduleServerTreeItemViewModel GetServerViewModel()
        {
            ScheduleServerTreeItemViewModel serverViewModel = null;
            TreeItemViewModel parent = Parent;
            while (parent != null)
            {
                if (parent is ScheduleServerTreeItemViewModel)
                {
                    serverViewModel = parent as ScheduleServerTreeItemViewModel;
                    break;
                }

                parent = parent.Parent;
            }

            return serverViewModel;
        }
    }
}
