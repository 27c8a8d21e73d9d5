/*
 * A dashboard row that holds its widgets in an observable collection so views track additions,
 * removals and swaps. It offers emptiness and fullness checks against MAX_WIDGETS, an in-place
 * replace, lookup by data source, and a bulk rebuild that marks each widget busy before rebuilding
 * it on the thread pool. Remove detaches the row from its dashboard's Widgets collection.
 */
using DevExpress.Xpf.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.CommonUI.Utils;
using System.Threading;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class CustomWidgetContainerViewModel
    {
        /// <summary>
        /// IsFull tests for equality with this value; nothing here stops more widgets from being
        /// added.
        /// </summary>
        public static int MAX_WIDGETS = 2;
        private CustomDashboardViewModel _rowParent;

        public CustomWidgetContainerViewModel(CustomDashboardViewModel rowParent)
        {
            _rowParent = rowParent;
            CurrentWidgets = new ObservableCollection<CustomWidgetBaseViewModel>();
        }

        public ObservableCollection<CustomWidgetBaseViewModel> CurrentWidgets { get; set; }

        /// <summary>
        /// Returns false when the widget is not in this row.
        /// </summary>
        internal bool CloseWidget(CustomWidgetBaseViewModel widget)
        {
            return CurrentWidgets.Remove(widget);
        }

        internal bool IsEmpty()
        {
            return CurrentWidgets.Count == 0;
        }

        internal bool IsFull()
        {
            return CurrentWidgets.Count == MAX_WIDGETS;
        }

        /// <summary>
        /// When source is in this row, it is swapped for target at the same position,
        /// so any other widget in the row is kept.
        /// </summary>
        public void Replace(CustomWidgetBaseViewModel target, CustomWidgetBaseViewModel source)
        {
            try
            {
                int index = CurrentWidgets.IndexOf(source);
                if (index >= 0)
                {
                    // Assigning through the indexer raises a Replace collection change, so bound
                    // views swap the one item.
                    CurrentWidgets[index] = target;
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// The busy state is set synchronously on the calling thread; each rebuild then starts on
        /// the pool without being awaited. The token only keeps tasks that have not yet started
        /// from running and is not passed to RebuildChart. An exception from RebuildChart ends the
        /// task before Success is set.
        /// </summary>
        internal void RebuildWidget(ResolutionObject resolutionObject, CancellationToken token)
        {
            for (int i = 0; i < CurrentWidgets.Count; i++)
            {
                // Copied into a local on each pass so every lambda captures its own widget and not
                // the shared loop index.
                var widget = CurrentWidgets[i];
                widget.VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Busy;
                widget.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_GettingChartData", "Getting chart data...");

                System.Threading.Tasks.Task.Run(async () =>
                {
                    await widget.RebuildChart(resolutionObject, TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_BuildingChart", "Building chart..."));
                    widget.VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Success;
                }, token);
            }
        }

        /// <summary>
        /// Returns the first widget whose data source matches widgetData by ==, or null when none
        /// does.
        /// </summary>
        internal CustomWidgetBaseViewModel GetWidget(WidgetDataSource widgetData)
        {
            foreach (var w in CurrentWidgets)
                if (w.WidgetData.Item2 == widgetData)
                    return w;

            return null;
        }

        internal void Remove()
        {
            try
            {
                // Errors are logged, not rethrown.
                _rowParent.Widgets.Remove(this);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }
    }
}
