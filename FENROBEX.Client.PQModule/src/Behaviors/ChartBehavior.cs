/*
 * Keeps a DevExpress chart in step with the ComplianceRulesChartViewModel in its DataContext.
 * While the chart is loaded, the behavior listens to the view model's DatasourceChanged event.
 * Each notification queues a rebuild on the dispatcher. The rebuild cleans up the previous
 * builder, asks ChartBuilderFactory for a builder that matches the datasource's chart type, and
 * lets that builder draw the series. The view model is read from DataContext on every access, so
 * each handler sees the context that is current at that moment.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.Client.PQModule.Behaviors.ChartBuilders;
using FENROBEX.Client.PQModule.ViewModels;
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace FENROBEX.Client.PQModule.Behaviors
{
    public class ChartBehavior : Behavior<ChartControl>
    {
        /// <summary>
        /// Captured in the constructor, so rebuilds are queued on the thread that created the
        /// behavior.
        /// </summary>
        private Dispatcher _dispatcher;
        private ChartBuilderBase _chartBuilder;

        /// <summary>
        /// True only while BuildChart runs; a queued rebuild that executes during that time still
        /// replaces _chartBuilder but skips drawing.
        /// </summary>
        bool _inLoad = false;

        public ChartBehavior()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                ViewModel.DatasourceChanged -= ViewModel_DatasourceChanged;
            }
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                // Removing before adding keeps a single subscription when Loaded fires more than
                // once, for example after the chart is unloaded and loaded again.
                ViewModel.DatasourceChanged -= ViewModel_DatasourceChanged;
                ViewModel.DatasourceChanged += ViewModel_DatasourceChanged;

                // call even we are not loaded
                // many times we get the event to
                // early (when the binded object is not set yet)
                if (this.AssociatedObject.Diagram == null || this.AssociatedObject.Diagram.Series.Count == 0)
                {
                    ViewModel_DatasourceChanged(this.ViewModel.Datasource, EventArgs.Empty);
                }
            }
        }

        protected override void OnDetaching()
        {
            // ViewModel reads the DataContext, which may have been cleared by now.
            if (this.ViewModel != null)
            {
                ViewModel.DatasourceChanged -= ViewModel_DatasourceChanged;
            }
            base.OnDetaching();
        }

        private void ViewModel_DatasourceChanged(object sender, EventArgs e)
        {
            // we want to do build the chart
            // when the Binding is evaluated in the
            // VisualTree - that is why we should call it using BeginInvoke
            _dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    if (this.ViewModel == null ||
                        this.AssociatedObject == null)
                    {
                        return;
                    }
                    // CleanUp detaches the old builder's crosshair handler and resets tooltip
                    // options; without it every new builder would add one more handler to the same
                    // chart.
                    if (_chartBuilder != null)
                        _chartBuilder.CleanUp();

                    // Null for chart types the factory does not map, in which case nothing is
                    // drawn; an exception here or during the build ends the action without
                    // reaching the dispatcher.
                    _chartBuilder = ChartBuilderFactory.CreateBuilder(ViewModel.Datasource, AssociatedObject);
                    if (_chartBuilder != null && _inLoad == false)
                    {
                        try
                        {
                            _inLoad = true;
                            _chartBuilder.BuildChart(this.ViewModel.Datasource);
                        }
                        catch (Exception ex)
                        {

                        }
                        finally
                        {
                            _inLoad = false;
                        }
                    }

                }
                catch (Exception ex)
                {
                }
            }));
        }

        /// <summary>
        /// Null when the DataContext is missing or of another type; each caller checks for that
        /// before use.
        /// </summary>
        private ComplianceRulesChartViewModel ViewModel
        {
            get
            {
                return AssociatedObject.DataContext as ComplianceRulesChartViewModel;
            }
        }
    }
}
