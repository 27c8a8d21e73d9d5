using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.CoreModule.ViewModels;
using FENROBEX.Client.Infrastructure.Behaviors;

namespace FENROBEX.Client.CoreModule.Views
{
    /// <summary>
    /// Interaction logic for ToolBarView.xaml
    /// </summary>
    [ViewExportAttribute(ViewName = "ToolBar", RegionName = "TopRegion")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ToolBarView : UserControl
    {
        /// <summary>
        /// View Model for the View
        /// </summary>
        [Import]
        public ToolBarViewModel ViewModel
        {
            // Returns null when DataContext holds anything other than a ToolBarViewModel.
            get
            {
                return this.DataContext as ToolBarViewModel;
            }
            // The view model is kept only as the DataContext. NonShared gives each import its own
            // view instance.
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolBarView" /> class
        /// </summary>
        public ToolBarView()
        {
            this.InitializeComponent();
        }
    }
}
