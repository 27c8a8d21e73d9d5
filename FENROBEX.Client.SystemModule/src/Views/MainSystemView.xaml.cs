using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructure.Behaviors;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.SystemModule.ViewModules;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FENROBEX.Client.SystemModule.Views {
    /// <summary>
    /// Interaction logic for MainSystemView.xaml
    /// </summary>
    [ViewExport(ViewName = "SystemModule", RegionName = "MainRegion")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MainSystemView : UserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainSystemView"/> class.
        /// </summary>
        public MainSystemView() { 
            this.InitializeComponent();
            // This is a static DevExpress setting, so it changes grid sizing for every data
            // control in the application, not only this view.
            DataControlBase.AllowInfiniteGridSize = true;
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        [Import(AllowRecomposition = false)]
        public SystemMainViewModel ViewModel {
			// The view model is stored as the DataContext, so the getter returns null when the
			// DataContext holds another type.
			get {   return this.DataContext as SystemMainViewModel;  }
			set {   this.DataContext = value;  }
		}
	} 
}
