/*
 * Hosts the ucAddNode control in a modal dialog that adds a node under the site record given to
 * the constructor. The control's fields-filled event is the only thing that turns the Add Node
 * button on or off. Clicking the button calls the control's AddNode; on success, a modal progress
 * form runs, and its close event closes this dialog with Canceled set to false. The help button
 * and the control's help request both open the "Add Node" keyword index, and Ctrl+Alt+F10 asks the
 * control to fill its user fields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main
{
  public class frmAddNode : frmModalFormBase
  {
    /// <summary>
    /// Null until a progress result arrives; holds true or false only when that result is a bool.
    /// </summary>
    private bool? _IsSolsaVelsCreated;
    private System.ComponentModel.IContainer components;
    private DevExpress.XtraEditors.SimpleButton cmdCancel;
    private DevExpress.XtraEditors.SimpleButton cmdAddNode;
    private ucAddNode ucAddNode1;
    private System.Windows.Forms.HelpProvider hpAddNode;

    /// <summary>
    /// Read-only view of the progress outcome, which is only assigned in progress_eFinished.
    /// </summary>
    public bool? IsSolsaVelsCreated
    {
      get
      { return _IsSolsaVelsCreated; }
    }

    public frmAddNode() : base()
    {
      InitializeComponent();
      // Stays disabled until the user control reports its fields as filled.
      cmdAddNode.Enabled = false;

      ucAddNode1.eDBEngineFieldsAreFilled += new ucAddNode.NotifyDBEngineFieldsAreFilled__delegate(ucAddNode1_eDBEngineFieldsAreFilled);
      HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmAddNode_HelpButtonClicked);
      ucAddNode1.eHelpActivated += new ucAddNode.NotifyHelpActivated__delegate(ucAddNode1_eHelpActivated);
    }

    /// <summary>
    /// Chains to the default constructor so the event wiring is always done before the parent site
    /// is set.
    /// </summary>
    public frmAddNode(SolsaVelSiteRecord ParentComponent) : this()
    {
      ucAddNode1.ParentComponent = ParentComponent;
    }

    protected override void OnLoad(EventArgs e)
    {
      // Replaces the designer's help file path with the application-wide one at load time.
      hpAddNode.HelpNamespace = Globals.HelpNamespace;
      // Keyword navigation is registered on the form itself, so F1 anywhere on it opens the index
      // at "Add Node".
      hpAddNode.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
      hpAddNode.SetHelpKeyword(this, "Add Node");
      base.OnLoad(e);
    }

    protected override void OnUILoadLanguage()
    {
      cmdCancel.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_Cancel");
      cmdAddNode.Text = LanguagePack.Instance.Translate("Server_AddNode_Cmd_AddNode");
      Text = LanguagePack.Instance.Translate("Server_AddNode_Title");
      // The child control translates its own labels after the form's buttons and title.
      ucAddNode1.LoadLanguage();
    }

    void ucAddNode1_eHelpActivated(object sender, HelpEventArgs hlpevent)
    {
      Help.ShowHelp(this, hpAddNode.HelpNamespace, HelpNavigator.KeywordIndex, "Add Node");
    }

    void frmAddNode_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
    {
      Help.ShowHelp(this, hpAddNode.HelpNamespace, HelpNavigator.KeywordIndex, "Add Node");
    }

    // If all fields are filled in a valid manner, we can 
    // enable the "Add Node" button
    private void ucAddNode1_eDBEngineFieldsAreFilled(bool areFilled)
    {
      cmdAddNode.Enabled = areFilled;
    }

    private void cmdCancel_Click(object sender, EventArgs e)
    {
      Canceled = true;
      Close();
    }

    private void cmdAddNode_Click(object sender, EventArgs e)
    {
      // A false return leaves the dialog open and shows no progress form.
      if (!ucAddNode1.AddNode())
        return;

      // Adding runs behind a modal progress form; the dialog closes as not canceled once that form
      // closes.
      string Txt = LanguageManager.Translate("Server_AddNode_AddingNode");
      var frm = new frmProgressStatus((ucBase)ucAddNode1, Txt, frmProgressStatus.StatusIcon.NoIcon);
      frm.eFormClosed += new frmProgressStatus.NotifyFormClosed__delegate(frm_eFormClosed);      
      // ShowDialog blocks this handler until the progress form closes, with the form that contains
      // the button as its owner.
      frm.ShowDialog(FindForm());
    }

    void frm_eFormClosed()
    {
      // Runs for any close of the progress form, since the event carries no outcome.
      Canceled = false;
      Close();
    }

    /// <summary>
    /// Unsubscribes first so a later progress run cannot call this handler twice.
    /// </summary>
    private void progress_eFinished(FENROBEX.Client.Winform.Progress Sender)
    {
      Sender.eFinished -= new FENROBEX.Client.Winform.Progress.FinishedHandler(progress_eFinished);

      // Any ResultValue that is not a boxed bool, including null, becomes null here.
      bool? tmp = Sender.ResultValue is bool ? (bool)Sender.ResultValue : (bool?)null;
      _IsSolsaVelsCreated = tmp;
      // The finish event may be raised off the UI thread, and Close must run on the thread that
      // owns the form.
      if (InvokeRequired)
      {
        // Invoke waits for AddNodeFinished to run on the UI thread, and the return keeps it from
        // running a second time on the worker.
        Invoke(new AddNodeFinished__delegate(AddNodeFinished), new object[]{tmp});
        return;
      }    
              
      AddNodeFinished(tmp);
    }

    private delegate void AddNodeFinished__delegate(bool? Result);

    private void AddNodeFinished(bool? Result)
    {
      // Only a true result closes the dialog; false or null keeps it open for correction.
      if (Result.HasValue && Result.Value)
      {
        Canceled = false;
        Close();
      }
    }

    private void cmdAddNode_TextChanged(object sender, EventArgs e)
    {
      SimpleButton cmd = (SimpleButton)sender;
      // Runs whenever the button text changes, for example after OnUILoadLanguage, so the button
      // is refitted against cmdCancel.
      Globals.ResizeAndMoveButtonControl(cmd, cmdCancel);
    }

    private void frmAddNode_KeyUp(object sender, KeyEventArgs e)
    {
      // Ctrl+Alt+F10 fills the user fields; KeyPreview makes the form see the key even when a
      // child control has focus.
      if (e.Alt && e.Control && e.KeyCode.ToString() != "ControlKey" && e.KeyCode == Keys.F10)
      {
        ucAddNode1.FillUpUserFields();
      }
    }

    protected override void Dispose(bool disposing)
    {
      // components is never assigned in InitializeComponent, so the null check is what keeps this
      // call from failing.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out the controls; grpButtons, grpButtonsDivider and pnlFormFill belong to the base
    /// form. Enter triggers cmdAddNode and Escape triggers cmdCancel.
    /// </summary>
    private void InitializeComponent()
    {
      this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
      this.cmdAddNode = new DevExpress.XtraEditors.SimpleButton();
      this.ucAddNode1 = new ucAddNode();
      this.hpAddNode = new System.Windows.Forms.HelpProvider();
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
      this.grpButtons.Location = new System.Drawing.Point(0, 615);
      this.grpButtons.Size = new System.Drawing.Size(554, 49);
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
      this.grpButtonsDivider.Size = new System.Drawing.Size(4620, 5);
      // 
      // pnlFormFill
      // 
      this.pnlFormFill.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.pnlFormFill.Appearance.Options.UseBackColor = true;
      this.pnlFormFill.Controls.Add(this.ucAddNode1);
      this.pnlFormFill.Size = new System.Drawing.Size(554, 615);
      // 
      // cmdCancel
      // 
      this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.cmdCancel.Appearance.Options.UseFont = true;
      this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cmdCancel.Location = new System.Drawing.Point(467, 14);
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
      this.cmdAddNode.Location = new System.Drawing.Point(388, 14);
      this.cmdAddNode.LookAndFeel.SkinName = "FENROBEXDefault";
      this.cmdAddNode.Name = "cmdAddNode";
      this.cmdAddNode.Size = new System.Drawing.Size(75, 23);
      this.cmdAddNode.TabIndex = 4;
      this.cmdAddNode.Text = "Add Node";
      this.cmdAddNode.TextChanged += new System.EventHandler(this.cmdAddNode_TextChanged);
      this.cmdAddNode.Click += new System.EventHandler(this.cmdAddNode_Click);
      // 
      // ucAddNode1
      // 
      this.ucAddNode1.BackColor = System.Drawing.Color.Transparent;
      this.ucAddNode1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.hpAddNode.SetHelpKeyword(this.ucAddNode1, "");
      this.hpAddNode.SetHelpNavigator(this.ucAddNode1, System.Windows.Forms.HelpNavigator.Topic);
      this.ucAddNode1.Location = new System.Drawing.Point(2, 2);
      this.ucAddNode1.Margin = new System.Windows.Forms.Padding(5);
      this.ucAddNode1.Name = "ucAddNode1";
      this.ucAddNode1.ParentComponent = null;
      this.hpAddNode.SetShowHelp(this.ucAddNode1, true);
      this.ucAddNode1.Size = new System.Drawing.Size(550, 611);
      this.ucAddNode1.TabIndex = 0;
      // 
      // hpAddNode
      // 
      this.hpAddNode.HelpNamespace = "D:\\Development\\Various projects\\test.chm";
      // 
      // frmAddNode
      // 
      this.AcceptButton = this.cmdAddNode;
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cmdCancel;
      this.ClientSize = new System.Drawing.Size(554, 664);
      this.HelpButton = true;
      this.KeyPreview = true;
      this.MinimumSize = new System.Drawing.Size(310, 37);
      this.Name = "frmAddNode";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Add Node";
      this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmAddNode_KeyUp);
      this.grpButtons.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
      this.pnlFormFill.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
