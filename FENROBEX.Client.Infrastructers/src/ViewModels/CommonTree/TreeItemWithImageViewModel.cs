/*
 * Common tree node that also carries a bitmap image; setting the image raises no change
 * notification.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.CommonTree
{
    using System.Windows.Media.Imaging;

    public class TreeItemWithImageViewModel : CommonTreeItemViewModel
    {
        public TreeItemWithImageViewModel(string displayName)
            : base(displayName)
        {
        }

        public BitmapImage ImageSource { get; set; }
    }
}
