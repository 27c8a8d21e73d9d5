// Written from its callers (frmMain.ConfigSite through frmConfigBase; the original control is not in the
// sources): a site's configuration, its name and description, read with GetSiteConfig and applied with
// SetSiteConfig like the server and node pages do theirs.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Server.Common.Site;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Site
{
    public class ucSiteConfig : ucComponentConfigBase
    {
        private static readonly TimeSpan TIMEOUT = TimeSpan.FromSeconds(30);

        private LabelControl lblVirtualName;
        private TextEdit txtVirtualName;
        private LabelControl lblDescription;
        private MemoEdit txtDescription;

        public ucSiteConfig()
        {
            Size = new System.Drawing.Size(420, 200);
            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            lblVirtualName = new LabelControl();
            txtVirtualName = new TextEdit();
            txtVirtualName.Dock = DockStyle.Fill;
            lblDescription = new LabelControl();
            txtDescription = new MemoEdit();
            txtDescription.Dock = DockStyle.Fill;
            table.Controls.Add(lblVirtualName, 0, 0);
            table.Controls.Add(txtVirtualName, 1, 0);
            table.Controls.Add(lblDescription, 0, 1);
            table.Controls.Add(txtDescription, 1, 1);
            Controls.Add(table);

            txtVirtualName.EditValueChanged += (s, e) => { if (!IsLoadingData) SetFieldChanged("VirtualName", lblVirtualName); };
            txtDescription.EditValueChanged += (s, e) => { if (!IsLoadingData) SetFieldChanged("Description", lblDescription); };
        }

        protected override void OnUILoadLanguage()
        {
            lblVirtualName.Text = LanguageManager.Translate("SiteConfig_VirtualName") + ":";
            lblDescription.Text = LanguageManager.Translate("SiteConfig_Description") + ":";
        }

        protected override object OnGetData(Progress Progress, List<SolsaVelRecord> Components)
        {
            SolsaVelSiteRecord site = Components.Count > 0 ? Components[0] as SolsaVelSiteRecord : null;
            if (site == null)
                return null;
            return site.GetSiteConfig(new List<SiteParameter> { SiteParameter.Gen_VirtualName, SiteParameter.Gen_Description }, TIMEOUT);
        }

        protected override void OnUILoadData(Progress Progress, object DataObj, List<SolsaVelRecord> Components)
        {
            Dictionary<SiteParameter, object> data = DataObj as Dictionary<SiteParameter, object>;
            if (data == null) return;
            object value;
            if (data.TryGetValue(SiteParameter.Gen_VirtualName, out value)) txtVirtualName.Text = Convert.ToString(value);
            if (data.TryGetValue(SiteParameter.Gen_Description, out value)) txtDescription.Text = Convert.ToString(value);
        }

        protected override Dictionary<object, object> OnUIGetDataToApply()
        {
            Dictionary<object, object> data = new Dictionary<object, object>();
            foreach (string field in GetChangedFields())
            {
                if (field == "VirtualName") data.Add(SiteParameter.Gen_VirtualName, txtVirtualName.Text);
                if (field == "Description") data.Add(SiteParameter.Gen_Description, txtDescription.Text);
            }
            return data;
        }

        protected override Dictionary<object, object> OnApplyData(Dictionary<object, object> DataToApply)
        {
            Dictionary<object, object> results = new Dictionary<object, object>();
            SolsaVelSiteRecord site = ComponentRecords.Count > 0 ? ComponentRecords[0] as SolsaVelSiteRecord : null;
            if (site == null) return results;

            Dictionary<SiteParameter, object> parameters = new Dictionary<SiteParameter, object>();
            foreach (KeyValuePair<object, object> item in DataToApply)
                parameters.Add((SiteParameter)item.Key, item.Value);
            foreach (KeyValuePair<SiteParameter, object> item in site.SetSiteConfig(parameters, TIMEOUT))
                results.Add(item.Key, item.Value);
            return results;
        }

        protected override void OnUIUpdateApplyResults(List<object> AppliedOk, List<object> Errors)
        {
            foreach (object applied in AppliedOk)
            {
                if ((SiteParameter)applied == SiteParameter.Gen_VirtualName) SetFielApplied("VirtualName", lblVirtualName);
                if ((SiteParameter)applied == SiteParameter.Gen_Description) SetFielApplied("Description", lblDescription);
            }
        }
    }
}
