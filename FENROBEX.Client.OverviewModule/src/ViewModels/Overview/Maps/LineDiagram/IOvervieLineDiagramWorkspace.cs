/*
 * Internal contract for removing components by ID from a line diagram workspace, with optional
 * event arguments.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps.LineDiagram
{
    internal interface IOvervieLineDiagramWorkspace
    {
		void RemoveComponents(IEnumerable<Guid> componentsToRemove, EventArgs args = null);
    }
}
