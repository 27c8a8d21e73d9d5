// Written from its callers (frmMain's log commands, frmNotificationsViewer; the original control is not in the
// sources): which log of a component is shown.
namespace FENROBEX.Client.Winform.UIElements.Main
{
    public class ucLogViewer : ucBase
    {
        public enum LogView
        {
            Downloading,
            DataCoordinator,
            Database
        }
    }
}
