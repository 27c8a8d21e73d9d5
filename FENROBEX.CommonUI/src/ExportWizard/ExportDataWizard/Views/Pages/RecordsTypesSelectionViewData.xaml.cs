/*
 * Code-behind for the records types selection page; it only builds the XAML-defined content.
 */
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Views.Pages
{
    /// <summary>
    /// Interaction logic for RecordsTypesSelectionViewData.xaml
    /// </summary>
    public partial class RecordsTypesSelectionViewData : UserControl
    {
        #region Public constructor
        public RecordsTypesSelectionViewData()
        {
            InitializeComponent();
        }
        #endregion
    }
}
