/*
 * Selects the upload-grid cell template from the type of the row object behind the cell. Servers,
 * components and single files each have their own template key, looked up in the container's
 * resources.
 */
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.ViewModels.Upload;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Infrastructers.StyleSelectors
{
    public class UploadManagerTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var context = (FrameworkElement)container;
            // The item is cast directly to GridCellData, and the row object is reached through its
            // RowData.
            var gridCellData = (GridCellData)item;
            var objectRow = gridCellData.RowData.Row;
            
            if (objectRow is UploadFilesServerViewModel)
            {
                return (DataTemplate)context.FindResource("UploadFilesServerViewModelDataTemplate");
            }
            else  if (objectRow is UploadFilesComponentViewModel)
            {
                return (DataTemplate)context.FindResource("UploadFilesComponentViewModelDataTemplate");
            }
            else if (objectRow is UploadFileViewModel)
            {
                return (DataTemplate)context.FindResource("UploadFileViewModelDataTemplate");
            }

            // Rows of any other type get null, so no template is picked for them.
            return null;
        }
    }
}
