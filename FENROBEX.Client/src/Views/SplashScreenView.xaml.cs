namespace FENROBEX.Client.Views
{
    /// <summary>
    /// Interaction logic for SplashScreenView.xaml
    /// </summary>
    public partial class SplashScreenView
    {
        /// <summary>
        /// Loads the window defined in SplashScreenView.xaml; it has no other logic.
        /// </summary>
        public SplashScreenView()
        {
            this.InitializeComponent();
        }
    }
}
