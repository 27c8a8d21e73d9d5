/*
 * A modal dialog sends a data-cleaning command, with a start and an end time taken from the hosted
 * control, to each node record it was given and reports which ones failed by physical name. The
 * constructors keep only SolsaVelNodeRecord instances, so other record types are dropped without
 * notice. Help opens on a fixed keyword from the help button. When the Recalculate button's text
 * changes, it is passed to a layout helper together with Close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using DevExpress.XtraEditors;
using FENROBEX.Server.Common.Node;

namespace FENROBEX.Client.Winform.UIElements.Node
{
    public partial class frmNodeRecalculateData : frmModalFormBase
    {
        /// <summary>
        /// The node records to be cleaned; never null, but empty when no node record was supplied,
        /// in which case Recalculate sends nothing and shows the failure message with no names.
        /// </summary>
        private List<SolsaVelNodeRecord> _Components;

        public frmNodeRecalculateData()
        {
            InitializeComponent();
            _Components = new List<SolsaVelNodeRecord>();
            this.HelpButtonClicked += new CancelEventHandler(frmNodeRecalculateData_HelpButtonClicked);
        }

        public frmNodeRecalculateData(SolsaVelRecord Component)
            : this()
        {
            if (Component is SolsaVelNodeRecord)
            {
                _Components.Add((SolsaVelNodeRecord)Component);
            }
        }

        public frmNodeRecalculateData(List<SolsaVelRecord> Components)
            : this()
        {
            // OfType skips non-node records and null entries; a null list throws
            // ArgumentNullException.
            _Components.AddRange(Components.OfType<SolsaVelNodeRecord>());
        }

        /// <summary>
        /// The help settings are set before base.OnLoad raises Load, so they are already in place
        /// for any Load handler.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            hlpNodeRecalculateData.HelpNamespace = Globals.HelpNamespace;
            hlpNodeRecalculateData.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hlpNodeRecalculateData.SetHelpKeyword(this, "Recalculate Node Data");
            base.OnLoad(e);
        }

        protected override void OnUILoadLanguage()
        {
            this.Text = LanguagePack.Instance.Translate("Node_RecalculateData_Title");
            cmdClose.Text = LanguagePack.Instance.Translate("Node_RecalculateData_Cmd_Close");
            cmdRecalculate.Text = LanguagePack.Instance.Translate("Node_RecalculateData_Cmd_Recalculate");
            ucNodeRecalculateData1.LoadLanguage();
        }

        private void frmNodeRecalculateData_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            Help.ShowHelp(this, hlpNodeRecalculateData.HelpNamespace, hlpNodeRecalculateData.GetHelpNavigator(this), "Recalculate Node Data");
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void cmdRecalculate_Click(object sender, EventArgs e)
        {
            // Because the start-before-end check runs first, an end equal to this date gets its
            // own message only when the start is earlier still.
            DateTime fictiveDatetime = new DateTime(1900, 1, 1);

            // Verify if the dates are not valid
            if (ucNodeRecalculateData1.StartDateTime >= ucNodeRecalculateData1.EndDateTime)
            {
                MessageBox.Show(this, LanguagePack.Instance.Translate("Node_RecalculateData_ErrorMsg"), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (ucNodeRecalculateData1.EndDateTime == fictiveDatetime)
            {
                MessageBox.Show(this, LanguagePack.Instance.Translate("Node_DeleteData_DateErrorMsg"), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                List<string> failedComponents = new List<string>();
                // The finally block re-enables Close and restores the cursor even if a request or
                // Convert.ToBoolean throws; the exception still propagates to the caller.
                cmdClose.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("StartTime", ucNodeRecalculateData1.StartDateTime);
                parameters.Add("EndTime", ucNodeRecalculateData1.EndDateTime);
                object result = null;
                // Every component gets the same parameter dictionary. A null result or one that
                // converts to false adds the component's physical name to the failure list.
                foreach (SolsaVelNodeRecord component in _Components)
                {
                    result = component.RequestOperation(OperationRequestType.COMMAND_DATA_CLEANING, parameters, 30);
                    if (result == null || (result != null && !Convert.ToBoolean(result)))
                    {
                        failedComponents.Add(component.PhysicalName);
                    }
                }

                // Only the last component's answer is held in result. For three nodes where the
                // first fails and the last returns true, result is true but the list has one name,
                // so the failure branch lists that name. If the last returns null, the else branch
                // shows the same message.
                if (result != null)
                {
                    if (!Convert.ToBoolean(result) || failedComponents.Count > 0)
                    {
                        StringBuilder componentsFailure = new StringBuilder();
                        foreach (string failedComponent in failedComponents)
                        {
                            componentsFailure.AppendLine(failedComponent);
                        }
                        // The translated text receives the failed names, one per line, as its
                        // single argument.
                        string failureMessage = string.Format(LanguagePack.Instance.Translate("Node_RecalculateData_FailureMsg"), componentsFailure.ToString());
                        MessageBox.Show(this, failureMessage, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show(this, LanguagePack.Instance.Translate("Node_RecalculateData_SuccessMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Only a run with no failures closes the dialog; after a failure it stays
                        // open with Recalculate still enabled, so the user can try again.
                        this.Close();
                    }
                }
                else
                {
                    StringBuilder componentsFailure = new StringBuilder();
                    foreach (string failedComponent in failedComponents)
                    {
                        componentsFailure.AppendLine(failedComponent);
                    }
                    string failureMessage = string.Format(LanguagePack.Instance.Translate("Node_RecalculateData_FailureMsg"), componentsFailure.ToString());
                    MessageBox.Show(this, failureMessage, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                cmdClose.Enabled = true;
                Cursor.Current = Cursors.Default;
            }
        }

        private void cmdRecalculate_TextChanged(object sender, EventArgs e)
        {
            // This runs on every text change, including the translation set in OnUILoadLanguage.
            var button = sender as SimpleButton;
            Globals.ResizeAndMoveButtonControl(button, cmdClose);
        }
    }
}
