// Written from its callers (the wizards' pages and frmWizardBase; the original file is not in the sources): a
// wizard page. The wizard initializes it, asks it to validate before moving on, and hears of its changes
// through eNotifyChangeMade.
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard
{
    public class ucWizardPageBase : ucBase
    {
        protected int _PageIndex;
        protected string _PageName;

        /// <summary>The page's area; each page's designer fills it.</summary>
        protected PanelControl pnlFill;

        public delegate void NotifyChangeMade__delegate(params object[] parameters);
        public event NotifyChangeMade__delegate eNotifyChangeMade;

        public ucWizardPageBase()
        {
            pnlFill = new PanelControl();
            pnlFill.Dock = DockStyle.Fill;
            Controls.Add(pnlFill);
        }

        public ucWizardPageBase(int pageIndex, string pageName)
            : this()
        {
            _PageIndex = pageIndex;
            _PageName = pageName;
        }

        public int PageIndex { get { return _PageIndex; } }
        public string PageName { get { return _PageName; } }

        protected void NotifyChangeMade(params object[] parameters)
        {
            if (eNotifyChangeMade != null)
                eNotifyChangeMade(parameters);
        }

        public virtual bool ValidateData()
        {
            return true;
        }

        public virtual void InitializePage(params object[] parameters)
        {
        }
    }

    /// <summary>
    /// A wizard's last page: shows as text what the wizard is about to do.
    /// </summary>
    public class ucWizardSummaryPageBase : ucWizardPageBase
    {
        protected LabelControl lblDescription;
        protected MemoEdit meSummary;

        public ucWizardSummaryPageBase()
        {
            CreateControls();
        }

        public ucWizardSummaryPageBase(int pageIndex, string pageName)
            : base(pageIndex, pageName)
        {
            CreateControls();
        }

        private void CreateControls()
        {
            meSummary = new MemoEdit();
            meSummary.Dock = DockStyle.Fill;
            meSummary.Properties.ReadOnly = true;
            lblDescription = new LabelControl();
            lblDescription.Dock = DockStyle.Top;
            pnlFill.Controls.Add(meSummary);
            pnlFill.Controls.Add(lblDescription);
        }

        public virtual void PrintSummary(object obj)
        {
            meSummary.Text = OnPrintObjData(obj);
        }

        protected virtual string OnPrintObjData(object obj)
        {
            return null;
        }
    }
}
