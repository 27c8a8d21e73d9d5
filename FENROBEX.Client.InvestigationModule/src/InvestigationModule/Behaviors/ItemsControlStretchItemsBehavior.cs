/*
 * On each layout pass, splits the ItemsControl's height among its visible item containers and
 * copies each container's size into its chart view model's display settings. It does nothing until
 * every item has a ContentPresenter. The view model taken from the first DataContext change picks
 * the mode: Preview lets at most three charts share the height, and Full gives 100 extra to the
 * last chart when more than three are visible. In Full mode the last TrendChartViewModel is also
 * flagged as last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class ItemsControlStretchItemsBehavior : Behavior<ItemsControl>
    {
        /// <summary>
        /// This view model is set once, from the first DataContext change only; later changes are
        /// ignored because the handler removes itself.
        /// </summary>
        private InvestigationViewViewModelBase _viewVM;
        public ItemsControlStretchItemsBehavior()
        {
        }

        protected override void OnAttached()
        {
            AssociatedObject.LayoutUpdated += AssociatedObject_LayoutUpdated;
            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
            base.OnAttached();
        }

        void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _viewVM = AssociatedObject.DataContext as InvestigationViewViewModelBase;
            AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.LayoutUpdated -= AssociatedObject_LayoutUpdated;
            base.OnDetaching();
        }

        void AssociatedObject_LayoutUpdated(object sender, EventArgs e)
        {
            var itemsControl = AssociatedObject;
            if (itemsControl == null) return;
            var totalHeight = itemsControl.ActualHeight;
            // totalHeight is read before the item check and already includes any height set on a
            // previous pass.
            if (itemsControl.Items.Count == 0) return;

            var containerList = new List<ContentPresenter>();
            foreach (var item in itemsControl.Items)
            {
                var container = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
                if (container != null)
                {
                    containerList.Add(container);
                }
            }
            // The pass is skipped until a container has been generated for every item, for example
            // while they are still being created.
            if (itemsControl.Items.Count == containerList.Count)
            {
                var visibleItemCount = 0;
                foreach (var item in containerList)
                {
                    if (item.IsVisible)
                    {
                        visibleItemCount++;
                    }
                }
                containerList = containerList.ToList().Where(c => c.IsVisible).ToList();

                if (visibleItemCount == 0) return;

                var finalItemCount = 1;

                if ((_viewVM != null) && _viewVM.BestFitMode == FitModeEnum.Preview)
                {
                    // In Preview mode, 5 visible charts become 3 shares, so each chart gets a
                    // third of the height and the rest are reached by scrolling.
                    finalItemCount = visibleItemCount > 2 ? 3 : visibleItemCount;
                }
                else
                {
                    finalItemCount = visibleItemCount;
                }

                var hardBlockHeight = 100;
                // ReSharper disable once UselessBinaryOperation
                var totalHeightForChartControl = totalHeight / (double)finalItemCount - 1;
                double lastHardBlockHeight = 0;
                if (finalItemCount > 3)
                {
                    if ((_viewVM != null) && _viewVM.BestFitMode == FitModeEnum.Full)
                    {
                        // Example for Full mode: a height of 1000 and 5 charts give (1000-100)/5 -
                        // 1 = 179 each, and the last gets 279.
                        totalHeightForChartControl = (totalHeight - hardBlockHeight) / (double)finalItemCount - 1;
                        lastHardBlockHeight = totalHeightForChartControl + hardBlockHeight;
                    }
                    else
                    {
                        lastHardBlockHeight = totalHeightForChartControl;
                    }
                }
                else
                {
                    lastHardBlockHeight = totalHeightForChartControl;
                }



                for (var i = 0; i < containerList.Count; i++)
                {
                    var trendChartVM = containerList[i].DataContext as TrendChartViewModel;
                    if ((_viewVM != null) && _viewVM.BestFitMode == FitModeEnum.Full)
                    {
                        // Only the last visible container takes the larger height and is flagged
                        // as the last trend chart.
                        if (i == (containerList.Count - 1))
                        {
                            containerList[i].Height = lastHardBlockHeight;
                            if (trendChartVM != null)
                            {
                                trendChartVM.SetTrendChartAsLast(true);
                            }
                        }
                        else
                        {
                            if (containerList[i].IsVisible && (containerList[i].Height != totalHeightForChartControl))
                            {
                                containerList[i].Height = totalHeightForChartControl;
                            }
                            if (trendChartVM != null)
                            {
                                // Earlier charts are unflagged only when more than three are
                                // visible; with three or fewer, an old flag stays.
                                if (finalItemCount > 3)
                                {
                                    trendChartVM.SetTrendChartAsLast(false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Outside Full mode every chart gets an equal share and none is flagged as
                        // last.
                        containerList[i].Height = totalHeightForChartControl;
                        if (trendChartVM != null)
                        {
                            trendChartVM.SetTrendChartAsLast(false);
                        }

                    }
                }
                foreach (var item in containerList)
                {
                    if (item.DataContext is ChartViewModelBase)
                    {
                        var chart = item.DataContext as ChartViewModelBase;
                        // ChartHeight takes the height just assigned; ChartWidth takes whatever
                        // Width the container already has, which this behavior never sets.
                        chart.ChartDataSource.ChartDisplaySettings.ChartHeight = item.Height;
                        chart.ChartDataSource.ChartDisplaySettings.ChartWidth = item.Width;
                    }
                }
            }
        }
    }
}
