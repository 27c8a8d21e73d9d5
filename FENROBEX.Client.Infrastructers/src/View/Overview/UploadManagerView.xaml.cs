using System.ComponentModel.Composition;
using System.Windows.Controls;
using FENROBEX.Client.Infrastructers.ViewModels.Upload;
using FENROBEX.Client.Infrastructure.Behaviors;

namespace FENROBEX.Client.Infrastructers.View.Overview
{
    /// <summary>
    /// Interaction logic for UploadManagerView.xaml
    /// </summary>
    [ViewExport(RegionName = "BottomRegion", ViewName = "UploadManager")]
    [PartCreationPolicy(CreationPolicy.NonShared)] //we need everytime new instance of this forms. because we will show the upload progress of the uploading process
    public partial class UploadManagerView : UserControl
    {

        /// <summary>
        /// Exported into the bottom region; each import yields a new instance because the part is
        /// non-shared.
        /// </summary>
        public UploadManagerView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The view model is injected once by MEF; recomposition is off so the binding never swaps
        /// underneath the view.
        /// </summary>
        [Import(AllowRecomposition = false)]
        public UploadManagerViewModel ViewModel
        {
            // Returns null if the DataContext was set to anything other than an
            // UploadManagerViewModel.
            get { return DataContext as UploadManagerViewModel; }
            set
            {
                DataContext = value;

            }
        }
    }
}
