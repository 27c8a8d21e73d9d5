// Written from its callers (ucNodeConfig's download schedule; the original control is not in the sources): the
// week days a node downloads on, the week view's day buttons and events under the name the node page uses.
namespace FENROBEX.Client.Winform.UIElements.Main.WeekSelector
{
    public class ucWeekSelector : FENROBEX.Client.Winform.UIElements.Main.WeekView.ucWeekView
    {
    }
}
