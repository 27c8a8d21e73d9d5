/*
 * Runs a job-wizard page where the user ticks one or more templates of a site record, keeping the
 * ticked template ids and names in one dictionary. The list box is filled from the site record's
 * templates by LoadData or by the New button, and InitializePage pre-selects ids passed in as a
 * list, a dictionary or a comma-separated string. The ItemCheck handler adds or removes entries as
 * boxes change. ValidateData and TemplatesToString both read that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.TemplateWizard;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    public partial class ucJobPageTemplate : ucWizardPageBase
    {
        #region Declarations

        /// <summary>
        /// Maps template id to its name; this is the page's selection. It is never null after
        /// construction.
        /// </summary>
        private Dictionary<int, string> _SelectedTemplates;
        /// <summary>
        /// The record whose templates are listed; set only by the one-argument constructor, so it
        /// stays null with the parameterless one.
        /// </summary>
        private SolsaVelRecord      _Component;


        #endregion

        #region Properties

        public Dictionary<int, string> SelectedTemplates
        {
            get { return _SelectedTemplates; }
        }
        #endregion



        #region Methods - Constructors

        public ucJobPageTemplate()
        {
            InitializeComponent();
            _SelectedTemplates = new Dictionary<int, string>();
        }

        public ucJobPageTemplate(SolsaVelRecord component)
            :this()
        {
            _Component = component;
        }
	
        #endregion

        #region Methods - Protected
        protected override void OnUILoadLanguage()
        {
            lblSelectTemplate.Text = LanguageManager.Translate("WizardJob_PageTemplates_SelectTemplates") + ":";
            cmdCreateTemplate.Text = LanguageManager.Translate("WizardJob_PageTemplates_button_New");
            txtDescription.Text = LanguageManager.Translate("WizardJob_PageTemplates_Description");
        }

        #endregion

        #region Methods - Public
        public void LoadData()
        {
            // Non-site records, including null, leave the list untouched.
            if (_Component is SolsaVelSiteRecord == false)
            {
                return;
            }

            SolsaVelSiteRecord compSite = (SolsaVelSiteRecord)_Component;
            Dictionary<int, TemplateRecord> components = compSite.Templates;
            // Clearing before refilling keeps ids from appearing twice when LoadData runs again.
            lstTemplates.Items.Clear();
            foreach (KeyValuePair<int, TemplateRecord> item in components)
            {
                // The template id becomes the item value and the name its description, which the
                // other methods read back.
                lstTemplates.Items.Add(item.Key, item.Value.TemplateName);
            }

            int id;
            // Re-checks ids already selected, e.g. from an earlier InitializePage, so a reload
            // keeps the user's choice visible.
            foreach (ListBoxItem lstItem in lstTemplates.Items)
            {
                id = (int)lstItem.Value;
                if (_SelectedTemplates.ContainsKey(id))
                {
                    lstTemplates.Items[lstItem.Value].CheckState = CheckState.Checked;
                }
            }

            // Clears the highlighted row without touching the check marks.
            lstTemplates.SelectedIndex = -1;
        }

        /// <summary>
        /// Joins selected ids with commas and strips the trailing one, e.g. ids 3 and 7 give "3,7";
        /// an empty selection gives an empty string.
        /// </summary>
        public string TemplatesToString()
        {
            string output = string.Empty;

            foreach (KeyValuePair<int, string> item in _SelectedTemplates)
            {
                output += item.Key + ",";
            }
            int lastComma = output.LastIndexOf(',');
            if (lastComma >= 0)
            {
                output = output.Remove(lastComma);
            }

            return output;
        }
        #endregion

        #region Methods - Override

        public override bool ValidateData()
        {
            string message = string.Empty;
            bool isValid = true;

            // At least one template must be selected for the page to pass.
            if ((_SelectedTemplates.Count == 0))
            {
                message = LanguageManager.Translate(LanguageManager.Translate("WizardJob_PageTemplates_ErrorMsg"));
                isValid = false;
            }

            if (isValid == false)
            {
                MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return isValid;
        }
	
        public override void InitializePage(params object[] parameters)
        {
            // parameters must hold at least one element, since index 0 is read unconditionally.
            if (parameters[0] is List<int>)
            {
                List<int> templates = parameters[0] as List<int>;
                foreach (int item in templates)
                {
                    // Add throws if an id is already selected, so this expects a fresh selection.
                    // Ids missing from the list box keep an empty name.
                    _SelectedTemplates.Add(item, string.Empty);
                }

                int id;
                foreach (ListBoxItem lstItem in lstTemplates.Items)
                {
                    id = (int)lstItem.Value;
                    if (templates.Contains(id))
                    {
                        lstTemplates.Items[lstItem.Value].CheckState = CheckState.Checked;
                        _SelectedTemplates[id] = lstTemplates.Items[lstItem.Value].Description;
                    }
                }

            }
            else if(parameters[0] is Dictionary<int, string>)
            {
                Dictionary<int, string> templates = parameters[0] as Dictionary<int, string>;
                foreach (KeyValuePair<int, string> item in templates)
                {
                    // Same duplicate rule as above; ids absent from the list box keep the name
                    // supplied by the caller.
                    _SelectedTemplates.Add(item.Key, item.Value);
                }

                int id;
                foreach (ListBoxItem lstItem in lstTemplates.Items)
                {
                    id = (int)lstItem.Value;
                    if (templates.ContainsKey(id))
                    {
                        lstTemplates.Items[lstItem.Value].CheckState = CheckState.Checked;
                        // For ids the list box knows, its description replaces the passed-in
                        // value.
                        _SelectedTemplates[id] = lstTemplates.Items[lstItem.Value].Description;
                    }
                }
            }
            else
            {
                // Any other argument is read as a comma-separated id string; other types give null
                // and change nothing.
                string templates = parameters[0] as string;
                if (templates != null)
                {
                    List<string> templateList= StringUtils.StringToCollection(templates, ",");
                    int id;
                    foreach (ListBoxItem lstItem in lstTemplates.Items)
                    {
                        id = (int)lstItem.Value;
                        // Only ids present in the list box are selected here, e.g. "3,9" with only
                        // 3 listed selects just 3, so items must be loaded first.
                        if (templateList.Contains(id.ToString()))
                        {
                            lstTemplates.Items[lstItem.Value].CheckState = CheckState.Checked;
                            if (_SelectedTemplates.ContainsKey(id) == false)
                            {
                                _SelectedTemplates.Add(id, lstTemplates.Items[lstItem.Value].Description);
                            }
                        }
                    }
                }
            }
        }

        #endregion

		
        #region Events - Handlers - UI Controls

        /// <summary>
        /// Fires on every toggle of the check button, in either direction, so each click opens the
        /// template wizard.
        /// </summary>
        private void cmdCreateTemplate_CheckedChanged(object sender, EventArgs e)
        {
            frmTemplateWizard frm = new frmTemplateWizard(_Component);
            frm.LoadLanguage();

            frm.ShowDialog(this);
            if (frm.Canceled == false)
            {
                // After a confirmed wizard, the list is rebuilt from the refreshed site record so
                // the new template shows. The casts require _Component to be a site record.
                lstTemplates.Items.Clear();
                ((SolsaVelSiteRecord)_Component).RefreshStatuses();
                Dictionary<int, TemplateRecord> templates = ((SolsaVelSiteRecord)_Component).Templates;
                int index;
                foreach (KeyValuePair<int, TemplateRecord> item in templates)
                {
                    index = lstTemplates.Items.Add(item.Key, item.Value.TemplateName);
                    // The newly created template is selected automatically; the next check then
                    // ticks it together with earlier selections.
                    if (item.Key == frm.NewTemplateID)
                    {
                        _SelectedTemplates.Add(item.Key, item.Value.TemplateName);
                    }

                    if (_SelectedTemplates.ContainsKey(item.Key))
                    {
                        lstTemplates.Items[index].CheckState = CheckState.Checked;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the dictionary in step with the check boxes: checking adds the item's id and
        /// description once, unchecking removes it.
        /// </summary>
        private void lstTemplates_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            if (e.State == CheckState.Checked)
            {
                if (_SelectedTemplates.ContainsKey((int)lstTemplates.Items[e.Index].Value) == false)
                {
                    _SelectedTemplates.Add((int)lstTemplates.Items[e.Index].Value, lstTemplates.Items[e.Index].Description);
                }
            }
            else
            {
                if (_SelectedTemplates.ContainsKey((int)lstTemplates.Items[e.Index].Value))
                {
                    _SelectedTemplates.Remove((int)lstTemplates.Items[e.Index].Value);
                }
            }

        }
        #endregion

    }
}
