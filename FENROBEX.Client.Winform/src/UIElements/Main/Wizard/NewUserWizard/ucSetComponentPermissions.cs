/*
 * New-user wizard page that hosts a component access tree. It passes through the tree's component
 * map and security server, and puts translated text on its title. It does not let the wizard
 * continue until at least one tree node is checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.NewUserWizard
{
    public partial class ucSetComponentPermissions : ucWizardPageBase
    {
        #region Properties
        public Dictionary<string, int> AssociatedComponents { get { return this.componentTreeList.AssociatedComponents; } }
        /// <summary>
        /// Reads and writes the tree's PrimarySecurityServer directly; the designer starts it as
        /// null.
        /// </summary>
        public SolsaVelServerRecord Server { get { return this.componentTreeList.PrimarySecurityServer; } set { this.componentTreeList.PrimarySecurityServer = value; } }
        #endregion

        #region Constructors
        public ucSetComponentPermissions()
        {
            InitializeComponent();
            this.componentTreeList.ReadOnly = false;
        }
        #endregion

        #region Event Handlers
        protected override void OnLoad(EventArgs e)
        {
        }
        #endregion

        #region Protected Methods
        protected override void OnUILoadLanguage()
        {
            this.lblTitle.Text = LanguageManager.Translate("WizardNewUser_SetComponentsPage_Title");
            // The tree control then refreshes its own captions.
            this.componentTreeList.LoadLanguage();
        }
        #endregion

        public override bool ValidateData()
        {
            bool valid = true;
            string errorText = string.Empty;

            // No checked node means failure; the message here is fixed English text and is shown
            // in a modal box before false is returned.
            if (this.componentTreeList.CheckedNodes.Count == 0)
            {
                errorText = "Please define the access rights for at least one component associated to the user.";
                valid = false;
            }

            if (!valid)
            {
                MessageBox.Show(this, errorText, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            return valid;
        }
    }
}
