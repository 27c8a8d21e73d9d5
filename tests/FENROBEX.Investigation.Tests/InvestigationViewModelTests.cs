using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Investigation.Interfaces;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.CommonUI.Data;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace FENROBEX.Investigation.Tests
{
    /// <summary>
    /// The investigation module's (FENROBEX.Client.InvestigationModule) view models that load without WPF: the axis
    /// settings dialog and the chart tree's check boxes, as the chart and the tree drive them.
    /// </summary>
    public class InvestigationViewModelTests
    {
        /// <summary>The shell's container as the tree items ask it for the event aggregator.</summary>
        private class Shell : ServiceLocatorImplBase
        {
            private readonly EventAggregator _events = new EventAggregator();
            protected override object DoGetInstance(Type serviceType, string key) => serviceType == typeof(IEventAggregator) ? _events : null;
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[0];
        }

        static InvestigationViewModelTests()
        {
            var shell = new Shell();
            ServiceLocator.SetLocatorProvider(() => shell);
        }

        /// <summary>A chart's Y axis, as the chart behavior hands it to the dialog.</summary>
        private class ChartAxis : IAxisSettingsProvider
        {
            public AxisSettings Current;
            public AxisSettings? Applied;
            public AxisSettings GetAxisAutoSettings(string unitsCode, bool isAxisY = true) => Current;
            public AxisSettings GetAxisCurrentSettings(string unitsCode, bool isAxisY = true) => Current;
            public void ApplyAxisSettings(string unitCode, AxisSettings axisSettings, bool isAxisY = true) => Applied = axisSettings;
        }

        // A user on a German (comma-decimal) machine opens the axis dialog of a chart whose Y axis runs from 0.5 to
        // 10.5 and closes it with OK: the limits go back to the chart unchanged.
        [Fact]
        public void AxisDialogClosedWithOKInACommaDecimalLocaleKeepsFractionalLimits()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var axis = new ChartAxis { Current = new AxisSettings { Min = 0.5f, Max = 10.5f, Step = 5f, IsAutoSettings = false } };
                var dialog = new AxisSettingsDialogViewModel("V", axis, true);

                Assert.True(dialog.CloseCommand.CanExecute());
                dialog.CloseCommand.Execute();

                Assert.NotNull(axis.Applied);
                Assert.Equal(0.5f, axis.Applied.Value.Min);
                Assert.Equal(10.5f, axis.Applied.Value.Max);
                Assert.Equal(5f, axis.Applied.Value.Step);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // An events chart's tree: component > PQ events > feeders 1 and 2, all unchecked. The user checks feeder 1
        // (which checks PQ events too), then checks the component: every node below it is checked.
        [Fact]
        public void CheckingTheComponentChecksEveryFeederAlsoUnderAnAlreadyCheckedGroup()
        {
            Guid comp = Guid.NewGuid(), chart = Guid.NewGuid(), view = Guid.NewGuid();
            const string server = "net.tcp://127.0.0.1/FENROBEX";
            var component = new CommonInvestigationTreeViewModel(server, comp, chart, view, InvestigationTreeItemType.Component, "Meter", null, new IsCheckSettings(false, true));
            var pqEvents = new CommonInvestigationTreeViewModel(server, comp, chart, view, InvestigationTreeItemType.PQEvents, "PQ events", component, new IsCheckSettings(false, true));
            component.Children.Add(pqEvents);
            var feeder1 = new InvestigationValueTreeItem<uint>(server, comp, chart, view, InvestigationTreeItemType.Feeder, 1u, "Feeder 1", pqEvents, new IsCheckSettings(false, true));
            var feeder2 = new InvestigationValueTreeItem<uint>(server, comp, chart, view, InvestigationTreeItemType.Feeder, 2u, "Feeder 2", pqEvents, new IsCheckSettings(false, true));
            pqEvents.Children.Add(feeder1);
            pqEvents.Children.Add(feeder2);

            feeder1.IsChecked = true;
            Assert.True(pqEvents.IsChecked);
            Assert.False(feeder2.IsChecked);

            component.IsChecked = true;

            Assert.True(pqEvents.IsChecked);
            Assert.True(feeder1.IsChecked);
            Assert.True(feeder2.IsChecked);
        }
    }
}
