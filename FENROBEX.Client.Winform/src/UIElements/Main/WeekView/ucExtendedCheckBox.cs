// Written from its callers (ucWeekView, ucMonthView; the original file is not in the sources): a day button of
// the week and month views, a check box shown as a button that also takes the Indeterminate state.
using System.ComponentModel;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Main.WeekView
{
    public class ucExtendedCheckBox : CheckBox
    {
        public ucExtendedCheckBox()
        {
        }

        public ucExtendedCheckBox(IContainer container)
        {
            container.Add(this);
        }
    }
}
