namespace FENROBEX.Client.OverviewModule.Views.Dialogs
{
    /// <summary>
    /// Edits the display settings (threshold, colour, name, font size) of electrical diagram parameters (ParameterEditViewModel).
    /// </summary>
    public partial class ParamererEditWindow
    {
        public ParamererEditWindow()
        {
            InitializeComponent();
        }
    }
}
