using System.Windows.Controls;

namespace FENROBEX.CommonUI.Views.Tags
{
    /// <summary>
    /// Interaction logic for TagsSelectionViewCUI.xaml
    /// </summary>
    public partial class TagsSelectionViewCUI : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; all behaviour lives in the markup and its bindings.
        /// </summary>
        public TagsSelectionViewCUI()
        {
            InitializeComponent();
        }
    }
}
