/*
 * A wizard form, built on frmWizardBase, for setting up a job attached to a site record. The
 * constructors store the wizard object, and for an existing job they also copy its type, ID,
 * trigger type and name into fields and mark the wizard as modified. When configuration loads and
 * the wizard object is a SolsaVelSiteRecord, the job configuration for _JobID is fetched into
 * _NewJobRecord. On close, that record is passed to subscribers of eNotifyWizardClosed. A
 * Ctrl+Alt+F10 shortcut on the effective schedule page resets a fixed occurrence to the last hour.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Client.Winform.Utils;
using static FENROBEX.Client.Winform.Utils.JobBase;

using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
  public class frmJobWizard : frmWizardBase
  {
    public delegate void NotifyWizardClosed__delegate(JobRecord job);
    /// <summary>
    /// Raised from OnClose with the raw _NewJobRecord field rather than through NewJobRecord, so
    /// subscribers can receive null instead of triggering the getter's exception.
    /// </summary>
    public event NotifyWizardClosed__delegate eNotifyWizardClosed;

    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Only the JobRecord constructor fills all of these. The site constructors leave them at their
    /// defaults, except that the two-argument one sets _JobName.
    /// </summary>
    protected TriggerType _JobTriggerType;
    protected JobRecord _NewJobRecord;
    protected JobType _JobEnum;
    protected string _JobID;
    protected string _JobName;

    protected override void Dispose (bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose ();
      }
      base.Dispose (disposing);
    }

    #region Windows Form Designer generated code

    void InitializeComponent ()
    {
      ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).BeginInit();
      this.pnlBaseLayer.SuspendLayout();
      this.SuspendLayout();
      // 
      // cmdCancel
      // 
      this.cmdCancel.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.cmdCancel.Appearance.Options.UseFont = true;
      this.cmdCancel.Location = new System.Drawing.Point(526, 13);
      // 
      // lblSmallTitle
      // 
      this.lblSmallTitle.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblSmallTitle.Appearance.Options.UseFont = true;
      // 
      // pnlControlFill
      // 
      this.pnlControlFill.Appearance.BackColor = System.Drawing.SystemColors.Control;
      this.pnlControlFill.Appearance.BackColor2 = System.Drawing.Color.White;
      this.pnlControlFill.Appearance.Options.UseBackColor = true;
      this.pnlControlFill.Size = new System.Drawing.Size(613, 457);
      // 
      // peJob.Properties
      // 
      this.peJob.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.peJob.Properties.Appearance.Options.UseBackColor = true;
      // 
      // cmdBack
      // 
      this.cmdBack.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.cmdBack.Appearance.Options.UseBackColor = true;
      this.cmdBack.LookAndFeel.SkinName = "Money Twins";
      this.cmdBack.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
      this.cmdBack.LookAndFeel.UseDefaultLookAndFeel = false;
      this.cmdBack.TabIndex = 3;
      // 
      // cmdNext
      // 
      this.cmdNext.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.cmdNext.Appearance.Options.UseFont = true;
      // cmdNext and cmdFinish are placed at the same point, (445, 13).
      this.cmdNext.Location = new System.Drawing.Point(445, 13);
      // 
      // pnlBaseLayer
      // 
      this.pnlBaseLayer.Appearance.BackColor = System.Drawing.SystemColors.Control;
      this.pnlBaseLayer.Appearance.Options.UseBackColor = true;
      this.pnlBaseLayer.Location = new System.Drawing.Point(0, 507);
      this.pnlBaseLayer.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
      this.pnlBaseLayer.LookAndFeel.UseDefaultLookAndFeel = false;
      this.pnlBaseLayer.MinimumSize = new System.Drawing.Size(613, 48);
      this.pnlBaseLayer.Size = new System.Drawing.Size(613, 48);
      this.pnlBaseLayer.TabStop = true;
      // 
      // cmdFinish
      // 
      this.cmdFinish.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.cmdFinish.Appearance.Options.UseFont = true;
      this.cmdFinish.Location = new System.Drawing.Point(445, 13);
      this.cmdFinish.LookAndFeel.SkinName = "FENROBEXDefault";
      this.cmdFinish.LookAndFeel.UseDefaultLookAndFeel = false;
      this.cmdFinish.LookAndFeel.UseWindowsXPTheme = true;
      this.cmdFinish.TabIndex = 4;
      // 
      // cmdBottomBack
      // 
      this.cmdBottomBack.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.cmdBottomBack.Appearance.Options.UseFont = true;
      this.cmdBottomBack.Location = new System.Drawing.Point(364, 13);
      this.cmdBottomBack.LookAndFeel.SkinName = "FENROBEXDefault";
      this.cmdBottomBack.LookAndFeel.UseDefaultLookAndFeel = false;
      this.cmdBottomBack.LookAndFeel.UseWindowsXPTheme = true;
      // 
      // frmJobWizard
      // 
      this.AcceptButton = this.cmdNext;
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(613, 555);
      // KeyPreview lets the form's KeyUp handler see keystrokes even while a child control has
      // focus, and the Ctrl+Alt+F10 shortcut below depends on this.
      this.KeyPreview = true;
      this.Margin = new System.Windows.Forms.Padding(48, 22, 48, 22);
      this.Name = "frmJobWizard";
      this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmJobWizard_KeyUp);
      ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).EndInit();
      this.pnlBaseLayer.ResumeLayout(false);
      this.ResumeLayout(false);
      
    }
    #endregion

    /// <summary>
    /// The getter throws instead of returning null. Read it only after a record has been assigned
    /// through the setter, the JobRecord constructor or configuration loading.
    /// </summary>
    public JobRecord NewJobRecord
    {
      set
      {
        _NewJobRecord = value;
      }
      get
      {
        if (_NewJobRecord == null)
          throw new NullReferenceException ("Job not initialized");
        return _NewJobRecord;
      }
    }

    /// <summary>
    /// Every public constructor chains here through this(). It runs the designer setup, then
    /// applies the finish button skin and hides cmdBack.
    /// </summary>
    protected frmJobWizard ()
    {
      InitializeComponent ();
      cmdFinish.LookAndFeel.SkinName = "FENROBEXDefault";
      cmdBack.Visible = false;
    }

    public frmJobWizard (SolsaVelRecord siteRecord) : this ()
    {
      _WizardObject = siteRecord;
    }

    public frmJobWizard (SolsaVelRecord siteRecord, string jobName) : this ()
    {
      _WizardObject = siteRecord;
      _JobName = jobName;
    }

    /// <summary>
    /// Copies the identifying values from jobRec.Job. The parent component becomes the wizard
    /// object, so if it is a SolsaVelSiteRecord, OnLoadingConfiguration can reload the job by
    /// _JobID.
    /// </summary>
    public frmJobWizard (JobRecord jobRec) : this ()
    {
      _IsModified = true;

      _NewJobRecord = jobRec;
      _JobEnum = jobRec.Job.JobEnumType;
      _JobID = jobRec.Job.JobID;
      _JobTriggerType = jobRec.Job.TrigType;
      _JobName = jobRec.Job.JobName;

      _WizardObject = jobRec.ParentComponent;
    }

    protected override void OnLoad (EventArgs e)
    {
      base.OnLoad (e);

      // The icon is appended, but index 0 is what gets shown. The added icon is displayed only if
      // _Images was empty before this call.
      _Images.Images.Add (FENROBEX.Client.Winform.Properties.Resources.AddTask_32x32);
      peJob.Image = _Images.Images [0];
    }

    protected override void OnUILoadLanguage ()
    {
      base.OnUILoadLanguage ();
      lblSmallTitle.Text = LanguagePack.Instance.Translate ("WizardJob_SmallTitle_AddJob");
    }

    protected override void OnLoadData ()
    {
      base.OnLoadData ();
    }

    /// <summary>
    /// Does nothing unless the wizard object is a SolsaVelSiteRecord. Otherwise it overwrites
    /// _NewJobRecord, including a record passed to the JobRecord constructor. With the site
    /// constructors, _JobID is still null when it is passed here.
    /// </summary>
    protected override void OnLoadingConfiguration ()
    {
      if (!(_WizardObject is SolsaVelSiteRecord))
        return;

      SolsaVelSiteRecord site = (SolsaVelSiteRecord)_WizardObject;
      _NewJobRecord = site.GetJobConfiguration(_JobID);
    }

    protected override void OnClose ()
    {
      NotifyWizardClosed (_NewJobRecord);
    }

    /// <summary>
    /// Checks for subscribers first, because invoking an event with none attached would throw.
    /// </summary>
    protected void NotifyWizardClosed (JobRecord job)
    {
      if (eNotifyWizardClosed != null)
        eNotifyWizardClosed (job);
    }

    void frmJobWizard_KeyUp (object sender, KeyEventArgs e)
    {
      // The ToString comparison skips the release of the Control key itself, so only another key
      // pressed with Ctrl and Alt held goes on to the F10 check.
      if (e.Alt && e.Control && e.KeyCode.ToString () != "ControlKey")
      {
        // The shortcut acts only while the current page is the effective schedule page, and below
        // only when its occurrence type is Fixed.
        if (e.KeyCode == Keys.F10 && _Pages [_CurrentPageIndex] is ucJobPageEffectiveSchedule)
        {
          ucJobPageEffectiveSchedule thePage = (_Pages [_CurrentPageIndex] as ucJobPageEffectiveSchedule);
          if (thePage.EffectiveOccurenceType == ucRecurrenceBase.OccurrenceType.Fixed)
          {
            // Example: at 14:30 this gives start 13:30 and end 14:30. DateTime.Now is read twice,
            // so end can be a few ticks later than exactly one hour after start.
            DateTime start = DateTime.Now + TimeSpan.FromHours (-1);
            DateTime end = DateTime.Now;

            // The page is re-initialised with the current occurrence type, the start and end as
            // ticks, and the Today schedule value, in that order.
            thePage.InitializePage (new object[] { thePage.EffectiveOccurenceType, start.Ticks, end.Ticks, JobScheduleTrigger.EffectiveSchedule.Today });
          }
        }
      }
    }
  }
}
