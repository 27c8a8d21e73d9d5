namespace FENROBEX.Client.PQModule.Views.Dialogs
{
    /// <summary>
    /// Lists the sliding windows aggregated behind one compliance button; a double click on one
    /// selects its time range (SlidingWindowDoubleClickBehavior).
    /// </summary>
    public partial class ListOfSlidingWindowsView
    {
        public ListOfSlidingWindowsView()
        {
            InitializeComponent();
        }
    }
}
