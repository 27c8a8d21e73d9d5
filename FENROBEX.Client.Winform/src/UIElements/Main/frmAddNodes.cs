/*
 * A modal dialog that wraps the ucAddNodes control and lets the user add nodes, optionally under a
 * given parent site record. The Add button follows the control's fields-filled event, and clicking
 * it first asks the control to add the node. If the control accepts, a modal progress window is
 * shown with the control as its source. When that window closes, this dialog closes as not
 * canceled. Captions are translated in OnUILoadLanguage, and each new Add caption resizes the
 * buttons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Xpo;
using DevExpress.XtraEditors;


using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public class frmAddNodes : frmModalFormBase
    {
        /// <summary>
        /// Stays null until a progress result arrives.
        /// </summary>
        private bool? _IsSolsaVelsCreated = null;
        /// <summary>
        /// Read-only view of the creation result that progress_eFinished stores: true, false, or
        /// null when no bool result was received.
        /// </summary>
        public bool? IsSolsaVelsCreated
        {
            get
            {
                return _IsSolsaVelsCreated;
            }
        }

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton cmdCancel;
        private DevExpress.XtraEditors.SimpleButton cmdAddNode;
        private ucAddNodes ucAddNodes1;

        //========================
        //=== Public Functions ===
        //========================

        public frmAddNodes()
        {
            InitializeComponent();

            // Adding stays disabled until the control reports that the database fields are filled.
            cmdAddNode.Enabled = false;
            ucAddNodes1.eDBEngineFieldsAreFilled += new ucAddNodes.NotifyDBEngineFieldsAreFilled__delegate(ucAddNode1_eDBEngineFieldsAreFilled);
        }

        /// <summary>
        /// Chains to the default constructor first, so the button is already disabled and the event
        /// is wired before the parent record is handed to the control.
        /// </summary>
        public frmAddNodes(SolsaVelSiteRecord ParentComponent)
            : this()
        {
            ucAddNodes1.ParentComponent = ParentComponent;
        }

        protected override void OnUILoadLanguage()
        {
            cmdCancel.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_Cancel");
            // Assigning this text raises cmdAddNode_TextChanged, so each language load also
            // resizes the Add button and moves Cancel.
            cmdAddNode.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_AddNode");
            this.Text = LanguagePack.Instance.Translate("Server_AddNode_Title");

            // The hosted control translates its own labels; the form only handles its buttons and
            // title.
            ucAddNodes1.LoadLanguage();
        }

        private void ucAddNode1_eDBEngineFieldsAreFilled(bool areFilled)
        {
            // The flag is copied as given, so the button turns off again if the control later
            // reports the fields as not filled.
            cmdAddNode.Enabled = areFilled;
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Canceled is set before Close, so it already holds true when the form's closing runs.
            this.Canceled = true;
            this.Close();
        }

        private void cmdAddNode_Click(object sender, EventArgs e)
        {
            // When the control rejects the input, no progress window is shown and the dialog stays
            // open.
            if (!ucAddNodes1.AddNode())
                return;

            string message = LanguageManager.Translate("Server_AddNode_AddingNode");
            // The hosted control itself is passed as the progress source for the status window.
            frmProgressStatus frm = new frmProgressStatus(ucAddNodes1, message, frmProgressStatus.StatusIcon.NoIcon);
            frm.eFormClosed += new frmProgressStatus.NotifyFormClosed__delegate(frm_eFormClosed);
            // ShowDialog blocks here until the progress window closes; its eFormClosed handler
            // then closes this dialog as well.
            frm.ShowDialog(this.FindForm());
        }

        /// <summary>
        /// Closing the progress window always ends this dialog as not canceled, whatever the
        /// outcome.
        /// </summary>
        private void frm_eFormClosed()
        {
            this.Canceled = false;
            this.Close();
        }

        private void progress_eFinished(Progress Sender)
        {
            // The handler unsubscribes itself so a reused Progress cannot fire it twice.
            Sender.eFinished -= new Progress.FinishedHandler(progress_eFinished);

            // ResultValue is cast with "as", so a non-bool result leaves null, which marks
            // creation as unknown rather than failed.
            bool? SiteAgentsAddedAndRemoved = Sender.ResultValue as bool?;
            
            _IsSolsaVelsCreated = SiteAgentsAddedAndRemoved;

            // Progress may finish on a worker thread; the close must run on the UI thread, so it
            // is marshalled with Invoke.
            if (this.InvokeRequired)
            {
                this.Invoke(new AddNodeFinished__delegate(AddNodeFinished), SiteAgentsAddedAndRemoved);
            }
            else
                AddNodeFinished(SiteAgentsAddedAndRemoved);
        }

        /// <summary>
        /// Delegate matching AddNodeFinished, so Invoke can carry the nullable result across to the
        /// UI thread.
        /// </summary>
        private delegate void AddNodeFinished__delegate(bool? Result);
        private void AddNodeFinished(bool? Result)
        {
            // The dialog stays open when the result is false or null, so the user can correct the
            // fields and retry.
            if (Result.HasValue && Result.Value)
            {
                this.Canceled = false;
                this.Close();
            }
        }

        /// <summary>
        /// Translated captions change the text width, so the button is resized and the cancel
        /// button moved beside it.
        /// </summary>
        private void cmdAddNode_TextChanged(object sender, EventArgs e)
        {
            SimpleButton cmd = (SimpleButton)sender;
            Globals.ResizeAndMoveButtonControl(cmd, cmdCancel);
        }

        #region key strokes

        private void frmAddNode_KeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl+Alt+F10 fills in the user fields; KeyPreview on the form lets this fire
            // whatever control has focus.
            if (e.Alt && e.Control && e.KeyCode.ToString() != "ControlKey" && e.KeyCode == Keys.F10)
            {
                ucAddNodes1.FillUpUserFields();
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// grpButtons, grpButtonsDivider and pnlFormFill are not declared in this class, so they
        /// come from frmModalFormBase. AcceptButton makes Enter click Add Node, which does nothing
        /// while the button is disabled. CancelButton makes Escape run cmdCancel_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.cmdAddNode = new DevExpress.XtraEditors.SimpleButton();
            this.ucAddNodes1 = new ucAddNodes();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdCancel);
            this.grpButtons.Controls.Add(this.cmdAddNode);
            this.grpButtons.Location = new System.Drawing.Point(0, 574);
            this.grpButtons.Size = new System.Drawing.Size(549, 49);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdAddNode, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.Location = new System.Drawing.Point(-8, 3);
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(3732, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFormFill.Appearance.Options.UseBackColor = true;
            this.pnlFormFill.Controls.Add(this.ucAddNodes1);
            this.pnlFormFill.Size = new System.Drawing.Size(549, 574);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(462, 14);
            this.cmdCancel.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 3;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdAddNode
            // 
            this.cmdAddNode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAddNode.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdAddNode.Appearance.Options.UseFont = true;
            this.cmdAddNode.Location = new System.Drawing.Point(383, 14);
            this.cmdAddNode.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdAddNode.Name = "cmdAddNode";
            this.cmdAddNode.Size = new System.Drawing.Size(75, 23);
            this.cmdAddNode.TabIndex = 4;
            this.cmdAddNode.Text = "Add Node";
            this.cmdAddNode.TextChanged += new System.EventHandler(this.cmdAddNode_TextChanged);
            this.cmdAddNode.Click += new System.EventHandler(this.cmdAddNode_Click);
            // 
            // ucAddNodes1
            // 
            this.ucAddNodes1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucAddNodes1.Location = new System.Drawing.Point(2, 2);
            this.ucAddNodes1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.ucAddNodes1.Name = "ucAddNodes1";
            this.ucAddNodes1.ParentComponent = null;
            this.ucAddNodes1.Size = new System.Drawing.Size(545, 570);
            this.ucAddNodes1.TabIndex = 0;
            // 
            // frmAddNodes
            // 
            this.AcceptButton = this.cmdAddNode;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(549, 623);
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(310, 37);
            this.Name = "frmAddNodes";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add Nodes";
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmAddNode_KeyUp);
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        
    }
}
