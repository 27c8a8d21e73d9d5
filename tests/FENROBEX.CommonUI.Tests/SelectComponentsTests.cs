using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using Xunit;

namespace FENROBEX.CommonUI.Tests
{
    public class SelectComponentsTests
    {
        private static readonly ServerCompositeKeyCUI Server = new ServerCompositeKeyCUI("net.tcp://127.0.0.1/FENROBEX", Guid.NewGuid());

        private static SelectedComponent Pick(Guid id, bool add)
        {
            return new SelectedComponent(Server, Server, id, "Meter " + id.ToString("N").Substring(0, 4), 1, "G4K", add);
        }

        [Fact]
        public void WizardLimitedToOneComponentReplacesTheEarlierPick()
        {
            // A task wizard that works on one component at a time (IsSelectionLimited, cap 1).
            var selection = new SelectComponentsSelectedItemsDataSource(null, null) { IsSelectionLimited = true, MaximumComponentsInSelection = 1 };
            var reported = new List<SelectedComponent>();
            selection.ComponentsSelectionChanged += (s, e) => reported.AddRange(e.CompsIDsWithValues);
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();

            selection.SelectUnselectComponents(new[] { Pick(first, true) }, SelectComponentsSourceType.ComponentTreeItem);
            selection.SelectUnselectComponents(new[] { Pick(second, true) }, SelectComponentsSourceType.ComponentTreeItem);

            Assert.Equal(new[] { second }, selection.GetSelectedComponents().Select(c => c.ComponentID));
            Assert.Contains(reported, c => c.ComponentID == first && c.DoAddComponentOrRemove == false);
            Assert.True(selection.IsComponentInSelection(new FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint(second, 1)));
            Assert.False(selection.IsComponentInSelection(new FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint(first, 1)));
        }
    }
}
