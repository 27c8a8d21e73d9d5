/*
 * Lets a view model accept a component tree item dropped on an electrical map, given its location,
 * the Eyeshot block hit and the mouse position.
 */
using System.Windows;

using devDept.Eyeshot;

using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
    public interface ITreeItemDropOnElectricalMap
	{
		void Drop(TreeItemViewModel model, ComponentLocation location, Block block, Point mousePosition);

		bool CanDrop(TreeItemViewModel model);
	}
}
