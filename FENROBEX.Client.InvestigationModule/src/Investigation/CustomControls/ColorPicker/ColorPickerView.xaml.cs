using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Investigation.CustomControls.ColorPicker
{
    /// <summary>
    /// Interaction logic for ColorPickerView.xaml: the dialog of ColorPickerViewModel, closed when the view model raises RequestClose.
    /// </summary>
    public partial class ColorPickerView : DXWindow
    {
        public ColorPickerView()
        {
            InitializeComponent();
        }
    }
}
