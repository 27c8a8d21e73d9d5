// Written from their caller (RepositoryItemTimeSpanEdit.RegisterTimeSpanEdit; the original files are not in the
// sources): the editor and view info registered for RepositoryItemTimeSpanEdit, a time editor whose button
// gives the duration's sign.
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace FENROBEX.Client.Winform.UIElements.Main.DevExpressRepositoryItem
{
    public class TimeSpanEdit : TimeEdit
    {
        static TimeSpanEdit()
        {
            RepositoryItemTimeSpanEdit.RegisterTimeSpanEdit();
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemTimeSpanEdit();
        }

        public new RepositoryItemTimeSpanEdit Properties
        {
            get { return (RepositoryItemTimeSpanEdit)base.Properties; }
        }
    }

    public class TimeSpanEditView : TextEditViewInfo
    {
        public TimeSpanEditView(RepositoryItem item) : base(item)
        {
        }
    }
}
