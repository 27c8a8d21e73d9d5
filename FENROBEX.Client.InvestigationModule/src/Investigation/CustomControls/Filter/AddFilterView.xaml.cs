namespace FENROBEX.Client.Investigation.CustomControls.Filter
{
    using DevExpress.Xpf.Core;
    using FENROBEX.Client.Infrastructers.Utils;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AddFilterView.xaml
    /// </summary>
    public partial class AddFilterView : DXWindow
    {
        /// <summary>
        /// Dialog that edits the threshold filter of a scatter chart.
        /// </summary>
        public AddFilterView()
        {
            this.InitializeComponent();
            // Focus goes to the first threshold box so the value can be typed straight away.
            this.SetFocus();
        }

        /// <summary>
        /// Moves the keyboard focus to the first threshold text box.
        /// </summary>
        public void SetFocus()
        {
            this.textBoxToFocus.Focus();
        }

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
            // The AND image is loaded at run time from the application folder when the image
            // shows, not set in XAML.
            var logicAndImage = IfrastructuresUtils.LoadImageFromApplicationBin("Resources_FENROBEX.Client.Infrastructers\\LogicAND.png");
            (sender as Image).Source = logicAndImage;
        }
    }
}
