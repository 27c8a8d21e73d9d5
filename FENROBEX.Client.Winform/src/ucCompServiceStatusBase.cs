/*
 * Adds start, pause, stop and configure buttons to the component status control and passes each
 * click to a protected virtual hook with an empty body, so derived controls decide what each
 * button does. The start, pause and stop buttons are created hidden, so a derived control must
 * show them itself. The configure button is enabled before each data load, and its caption is
 * translated whenever the language loads.
 */
using System;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform
{
    public partial class ucCompServiceStatusBase : ucCompStatusBase
    {
        #region Constructor

        public ucCompServiceStatusBase()
        {
            InitializeComponent();
        }

        #endregion

        #region UI Events

        protected override void OnUIBeforeGetData(Progress Progress, SolsaVelRecord Component)
        {
            base.OnUIBeforeGetData(Progress, Component);

            this.cmdConfigure.Enabled = true;
        }

        #endregion

        #region Language Pack - Manage Language

        protected override void OnUILoadLanguage()
        {
            // The base runs first, then the fixed designer caption is replaced with translated
            // text.
            base.OnUILoadLanguage();

            //Translate button control 
            this.cmdConfigure.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("General_Service_Cmd_Configure");
        }

        #endregion

        #region Events - Buttons

        private void cmdStart_Click(object sender, EventArgs e)
        {
            OnServiceStartPressed();
        }
        /// <summary>
        /// An empty hook means a click does nothing until a derived control overrides it.
        /// </summary>
        protected virtual void OnServiceStartPressed() { }

        private void cmdPause_Click(object sender, EventArgs e)
        {
            OnServicePuasePressed();
        }
        protected virtual void OnServicePuasePressed() { }

        private void cmdStop_Click(object sender, EventArgs e)
        {
            OnServiceStopPressed();
        }
        protected virtual void OnServiceStopPressed() { }

        private void cmdConfigure_Click(object sender, EventArgs e)
        {
            OnConfigurePressed();
        }

        protected virtual void OnConfigurePressed() { }
        #endregion
    }
}
