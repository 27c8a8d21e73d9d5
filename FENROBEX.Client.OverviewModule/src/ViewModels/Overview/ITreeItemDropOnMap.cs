/*
 * Lets a map accept a component tree item dropped at a ComponentLocation; CanDrop tells whether
 * the item is accepted.
 */
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
	public interface ITreeItemDropOnMap
	{
		void Drop(TreeItemViewModel model, ComponentLocation location);

		bool CanDrop(TreeItemViewModel model);
	}
}
