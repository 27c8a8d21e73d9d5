/*
 * A WPF behavior attached to a Grid builds the chart tools menu for a custom widget. When
 * attached, it subscribes once to the grid's Loaded event. On load it reads the widget view model
 * from the grid's Tag and hands it, with the menu item collection, to ToolsMenuUtils to fill the
 * templated menu. SetToolsMenu rebuilds the children of the first top-level menu item: a parameter
 * entry, an export submenu for Word and Excel, and a clipboard copy that is added only when a
 * ChartControl named "chart" is found. The view model's grid data source is exposed as the chart
 * data source for the provider interfaces.
 */
using DevExpress.Xpf.Charts;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Energy.DataSource;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data;
using FENROBEX.Translator;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FENROBEX.Client.EnergyModule.Behaviors
{
    public class GridToolsPanelBehavior : System.Windows.Interactivity.Behavior<Grid>,
            IChartLayoutProvider, IImageProvider, IWidgetCommonLayoutProvider
    {
        /// <summary>
        /// Set only in the Loaded handler from the grid's Tag, so it is null before load and the
        /// ChartDataSource accessors would throw a NullReferenceException then.
        /// </summary>
        protected EnergyModule.ViewModel.CustomWidgetBaseViewModel _dataSource;
        /// <summary>
        /// Keeps the Loaded handler from being added twice if OnAttached runs again on the same
        /// instance.
        /// </summary>
        protected bool isSubscribed = false;

        /// <summary>
        /// A field rather than only a property because CreateMenuOptions takes it by ref and so may
        /// assign a new collection to it.
        /// </summary>
        ObservableCollection<BaseMenuItemViewModel> _toolsPanelMenuItems;
        public ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems
        {
            get
            {
                return _toolsPanelMenuItems;
            }
            set
            {
                _toolsPanelMenuItems = value;
            }
        }

        /// <summary>
        /// Both accessors go through the view model; the setter casts, so any value that is not a
        /// CustomWidgetChartDataSourceBase raises InvalidCastException.
        /// </summary>
        public CommonUI.Data.ChartDataSourceBase ChartDataSource
        {
            get
            {
                return _dataSource.GridDataSource;
            }
            set
            {
                _dataSource.GridDataSource = (CustomWidgetChartDataSourceBase)value;
            }
        }

        public string ChartDisplayName { get; set; }

        /// <summary>
        /// Fixed value: this behavior always reports per-phase multi-graph mode.
        /// </summary>
        public ChartDisplayMode ChartDisplayMode
        {
            get
            {
                return ChartDisplayMode.PerPhaseMultiGraph;
            }
        }

        #region event

        protected void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // The as-cast leaves _dataSource null when the Tag holds some other type.
            _dataSource = AssociatedObject.Tag as EnergyModule.ViewModel.CustomWidgetBaseViewModel;
            CreateChartToolsPanel();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (!isSubscribed)
            {
                AssociatedObject.Loaded += this.AssociatedObject_Loaded;
                isSubscribed = true;
            }
        }

        #endregion


        #region private method

        protected void CreateChartToolsPanel()
        {
            // Looked up by name in the grid; when the grid has no such element, no menu is built.
            ContentControl ctnCtrlChartToolsPanel = (ContentControl)AssociatedObject.FindName("chartToolsPanelContentControl");
            if (ctnCtrlChartToolsPanel == null)
            {
                return;
            }
            // The menu sits inside the ContentControl's template, so it is found through the
            // template with the control as the templated parent.
            System.Windows.Controls.Menu chartToolsMenu = (Menu)ctnCtrlChartToolsPanel.Template.FindName("chartToolsMenu", ctnCtrlChartToolsPanel);
            Utils.ToolsMenuUtils.CreateMenuOptions(ref _toolsPanelMenuItems, _dataSource, this, ctnCtrlChartToolsPanel, chartToolsMenu);
        }

        protected virtual void SetToolsMenu()
        {
            if (this.ToolsPanelMenuItems == null)
            {
                return;
            }

            // First() throws on an empty collection; the first item serves as the options root,
            // and its children are cleared so repeated calls do not duplicate entries.
            BaseMenuItemViewModel optionMenuItem = this.ToolsPanelMenuItems.First();
            optionMenuItem.Children.Clear();

            BaseMenuItemViewModel menuItemAddRemoveParam = new BaseMenuItemViewModel("Add/Remove Param",
              new DelegateCommand(() => { this._dataSource.AddRemoveParam(); }));
            optionMenuItem.Children.Add(menuItemAddRemoveParam);


            BaseMenuItemViewModel menuItemExportParent = new BaseMenuItemViewModel(
             TranslationManager.Instance.TranslateOrSetDefault(LanguageToken.Investigation_Chart_ToolsPanel_Export, "Export"),
             new DelegateCommand(() => { this._dataSource.AddRemoveParam(); }));

            optionMenuItem.Children.Add(menuItemExportParent);


            BaseMenuItemViewModel menuItemExportToWord = new BaseMenuItemViewModel(
                TranslationManager.Instance.TranslateOrSetDefault(LanguageToken.Investigation_Chart_ToolsPanel_ExportChartToWord, "Export chart to Word"),
                new DelegateCommand(() => { this._dataSource.ExportChartData(this, ExportDataType.Word); })
                );

            menuItemExportParent.Children.Add(menuItemExportToWord);

            BaseMenuItemViewModel menuItemExportToExcel = new BaseMenuItemViewModel(
                TranslationManager.Instance.TranslateOrSetDefault(LanguageToken.Investigation_Chart_ToolsPanel_ExportChartToExcel, "Export chart to Excel"),
                new DelegateCommand(() => { this._dataSource.ExportChartData(this, ExportDataType.Excel); }));

            menuItemExportParent.Children.Add(menuItemExportToExcel);

            // The export entries are already added here, so if the panel, its parent Grid or the
            // chart is missing, only the clipboard entry is left out.
            ContentControl ctnCtrlChartToolsPanel = (ContentControl)AssociatedObject.FindName("chartToolsPanelContentControl");
            if (ctnCtrlChartToolsPanel == null)
            {
                return;
            }

            Grid ucGridCC = null;
            ChartControl cc = null;
            if (System.Windows.Media.VisualTreeHelper.GetParent(ctnCtrlChartToolsPanel) is Grid)
            {
                ucGridCC = System.Windows.Media.VisualTreeHelper.GetParent(ctnCtrlChartToolsPanel) as Grid;
            }

            if (ucGridCC == null) return;
            // FindName on the parent Grid searches its name scope for the chart control.
            if (ucGridCC.FindName("chart") is ChartControl)
            {
                cc = (ChartControl)ucGridCC.FindName("chart");
            }

            if (cc == null) return;

            BaseMenuItemViewModel menuItemCopyToClipboard = new BaseMenuItemViewModel(
                TranslationManager.Instance.TranslateOrSetDefault(LanguageToken.Investigation_Chart_ToolsPanel_CopyChartToClipboard, "Copy chart to clipboard"),
                new DelegateCommand(() => { this._dataSource.CopyChartToClipboard(cc); }));

            menuItemExportParent.Children.Add(menuItemCopyToClipboard);
        }
        #endregion

        public Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            return null;
        }

        public void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {
        }
    }
}
