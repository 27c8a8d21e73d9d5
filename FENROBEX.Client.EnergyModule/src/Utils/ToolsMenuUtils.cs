using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Xpf.Charts;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.EnergyModule.ViewModel;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.Utils
{
    /// <summary>
    /// A set of helper methods for working with the ToolsMenu
    /// </summary>
    public static class ToolsMenuUtils
    {
        /// <summary>
        /// Create a menu for the tools panel on hover in the top left corner.
        /// </summary>
        /// <param name="associatedObject">
        /// The chart object.
        /// </param>
        /// <param name="ToolsPanelMenuItems">
        /// The collection.
        /// </param>
        /// <param name="datasource">
        /// The ViewModel associated with this widget.
        /// </param>
        /// <param name="layoutProvider">
        /// The Layout provider for exported data.
        /// </param>
        public static void CreateChartToolsPanel(ChartControl associatedObject, ref ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems,
            CustomWidgetBaseViewModel datasource, IChartLayoutProvider layoutProvider)
        {
            // find the grid which contains toolsPanel (export data) as one of its children ...
            var chartStackPanel = VisualTreeHelper.GetParent(associatedObject) as Grid;
            // The chart's direct visual parent must be a Grid. Otherwise no menu is built and the
            // caller's collection is left as it was.
            if (chartStackPanel == null)
            {
                return;
            }

            // ... find the contentControl which has the toolsPanel ...
            var chartToolsPanelContentControl = (ContentControl)chartStackPanel.FindName("chartToolsPanelContentControl");
            if (chartToolsPanelContentControl == null)
            {
                return;
            }

            // ... find the toolsMenu within contentControl ...
            Menu chartToolsMenu = (Menu)chartToolsPanelContentControl.Template.FindName("chartToolsMenu", chartToolsPanelContentControl);
            CreateMenuOptions(ref ToolsPanelMenuItems, datasource, layoutProvider, chartToolsPanelContentControl, chartToolsMenu);
        }

        /// <summary>
        /// Creates a set of menu options.
        /// </summary>
        /// <param name="toolsPanelMenuItems">
        /// A collection.
        /// </param>
        /// <param name="datasource">
        /// The ViewModel.
        /// </param>
        /// <param name="layoutProvider">
        /// The output file layouts.
        /// </param>
        /// <param name="chartToolsPanelContentControl">
        /// The content control.
        /// </param>
        /// <param name="chartToolsMenu">
        /// The chart's tools menu.
        /// </param>
        public static void CreateMenuOptions(ref ObservableCollection<BaseMenuItemViewModel> toolsPanelMenuItems, 
            CustomWidgetBaseViewModel datasource, 
            IChartLayoutProvider layoutProvider, 
            ContentControl chartToolsPanelContentControl, 
            Menu chartToolsMenu)
        {
            if (chartToolsMenu != null)
            {
                // This replaces the caller's collection through the ref parameter, so every call
                // starts from a single fresh root item.
                toolsPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();

                BaseMenuItemViewModel menu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ToolsMenuItemTitle", "Tools"), null, null);
                toolsPanelMenuItems.Add(menu);
                
                Binding bindToolsMenu = new Binding("ToolsPanelMenuItems");
                // DataContext is set before the binding, so the "ToolsPanelMenuItems" path
                // resolves against layoutProvider. The menu shows that property's collection, not
                // the local one built here.
                chartToolsMenu.DataContext = layoutProvider;
                chartToolsMenu.SetBinding(ItemsControl.ItemsSourceProperty, bindToolsMenu);
                SetToolsMenu(chartToolsPanelContentControl, toolsPanelMenuItems, datasource, layoutProvider);
            }
        }


        /// <summary>
        /// Populate the tools menu items in the tool panel.
        /// </summary>
        /// <param name="associatedObject">
        /// The content control inside which the menu exists.
        /// </param>
        /// <param name="ToolsPanelMenuItems">
        /// MenuItems collection
		/// </param>
        /// <param name="vm">
        /// The ViewModel.
        /// </param>
		/// <param name="layoutProvider">
        /// The layout of the exported data file.
		/// </param>
		public static void SetToolsMenu(ContentControl associatedObject, ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems, 
			CustomWidgetBaseViewModel vm, IChartLayoutProvider layoutProvider)
		{
			// A null collection means CreateMenuOptions found no menu, so there is nothing to
			// populate.
			if (ToolsPanelMenuItems == null)
			{
				return;
			}

			// First() throws on an empty collection. The root "Tools" item must sit at index 0,
			// which CreateMenuOptions ensures.
			BaseMenuItemViewModel rootMenu = ToolsPanelMenuItems.First();
			// Clearing first lets this run again on the same root without duplicating its
			// children.
			rootMenu.Children.Clear();

			string header = "Add/Remove Param";
			BaseMenuItemViewModel addRemoveParamMenuItem = new BaseMenuItemViewModel(header,
				new DelegateCommand(() =>
				{
					vm.AddRemoveParam();
				}), null);
			rootMenu.Children.Add(addRemoveParamMenuItem);

			header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_Export", "Export");
			BaseMenuItemViewModel exportMenuItem = new BaseMenuItemViewModel(header,
				new DelegateCommand(() =>
				{
                    vm.AddRemoveParam();
				}), null);
			rootMenu.Children.Add(exportMenuItem);

			header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToExcel", "Export chart to Excel");
			BaseMenuItemViewModel exportChartMenuItem = new BaseMenuItemViewModel(header,
				new DelegateCommand(() =>
				{
					vm.ExportChartData(layoutProvider, ExportDataType.Excel);
				}), null);
			// Export is a submenu: its actions hang under exportMenuItem, not the root.
			exportMenuItem.Children.Add(exportChartMenuItem);

            // copy chart menu item ...
            var chartToolsPanelContentControl = (ContentControl)associatedObject.FindName("chartToolsPanelContentControl");
            if (chartToolsPanelContentControl == null)
            {
                return;
            }

            // find the grid which contains toolsPanel (export data) as one of its children ...
            Grid chartStackPanel = null;
            ChartControl cc = null;        
            // The parent is checked as a Grid before the cast, so a different parent type returns
            // early instead of throwing.
            if (VisualTreeHelper.GetParent(chartToolsPanelContentControl) is Grid)
            {
                chartStackPanel = VisualTreeHelper.GetParent(chartToolsPanelContentControl) as Grid;
            }

            if (chartStackPanel == null)
            {
                return;
            }

            if (chartStackPanel.FindName("chart") is ChartControl)
            {
                cc = (ChartControl)chartStackPanel.FindName("chart");
            }

            if (cc == null)
            {
                return;
            }
          
			header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_CopyChartToClipboard", "Copy chart to clipboard");
			BaseMenuItemViewModel copyChartMenuItem = new BaseMenuItemViewModel(header,
				new DelegateCommand(() =>
				{
					// The lambda captures this ChartControl instance, so the copy always uses the
					// chart found when the menu was built.
					vm.CopyChartToClipboard(cc);
				}), null);
			exportMenuItem.Children.Add(copyChartMenuItem);
		}
	}
}
