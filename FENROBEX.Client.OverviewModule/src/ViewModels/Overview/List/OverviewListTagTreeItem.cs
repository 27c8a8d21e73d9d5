/*
 * Provides the tag node type for the overview list tree; it adds no behaviour and passes all its
 * arguments to TagTreeItemViewModel.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.List
{
    public class OverviewListTagTreeItem : TagTreeItemViewModel
    {
        /// <summary>
        /// OverviewListTreeItemFactory creates it, passing itself as treeItemFactory so any items
        /// the base creates come from the same factory.
        /// </summary>
        public OverviewListTagTreeItem(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, IDataService dataService, ITreeItemFactory treeItemFactory, TreeViewModel tree) :
            base(rootServerKey, tagAndValue, dataService, treeItemFactory, tree)
        {
        }
    }
}
