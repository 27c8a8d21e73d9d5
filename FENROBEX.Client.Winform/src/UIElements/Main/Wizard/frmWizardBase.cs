/*
 * Provides a base wizard dialog with a top bar holding a back icon, picture and title, a fill
 * panel for the pages, and a bottom bar with Back, Next, Finish and Cancel. A caller runs
 * LoadData, which loads saved configuration when IsModified is set and then calls InitializePages;
 * SetPageVisible then shows one entry of _Pages at a time. On load the form reskins the bottom
 * buttons and fill panel, then translates their captions through LanguagePack. The navigation
 * buttons only forward to the virtual hooks, while Cancel and Finish set the Canceled flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Skins;
using FENROBEX.Server.Common;
using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard
{
    /// <summary>
    /// Base dialog for step wizards. Subclasses fill _Pages in InitializePages and move between
    /// steps in OnNext and OnBack; this class only raises those hooks and tracks whether the wizard
    /// ended by cancel or finish.
    /// </summary>
    public class frmWizardBase : DevExpress.XtraEditors.XtraForm
    {
        private System.ComponentModel.IContainer components = null;
        protected DevExpress.XtraEditors.SimpleButton cmdCancel;
        protected DevExpress.XtraEditors.LabelControl lblSmallTitle;
        protected DevExpress.XtraEditors.PanelControl pnlControlFill;
        protected DevExpress.XtraEditors.PictureEdit peJob;
        protected DevExpress.XtraEditors.SimpleButton cmdBack;
        protected DevExpress.XtraEditors.SimpleButton cmdNext;
        protected DevExpress.XtraEditors.PanelControl pnlBaseLayer;
        private DevExpress.XtraEditors.PanelControl pnlTop;
        protected DevExpress.XtraEditors.SimpleButton cmdFinish;
        protected DevExpress.XtraEditors.SimpleButton cmdBottomBack;

        /// <summary>
        /// Starts at 0 and is never read or changed again here, so keeping it in step with the
        /// shown page is up to the OnNext and OnBack overrides.
        /// </summary>
        protected int _CurrentPageIndex;
        protected List<ucWizardPageBase> _Pages;
        protected System.Windows.Forms.ImageList _Images;
        /// <summary>
        /// Exposed read-only through WizardObject and never assigned here, so it stays null unless
        /// a subclass sets it.
        /// </summary>
        protected object _WizardObject;
        /// <summary>
        /// Read only in OnLoadData, so it must be set before LoadData is called to have any effect.
        /// </summary>
        protected bool _IsModified;

        /// <summary>
        /// Returns the same singleton that OnUILoadLanguage calls directly.
        /// </summary>
        protected LanguagePack LanguageManager
        {
            get { return LanguagePack.Instance; }
        }

        /// <summary>
        /// These delegates let LoadData and LoadLanguage pass their work to the UI thread through
        /// Invoke.
        /// </summary>
        protected delegate void LoadData_delegate();
        protected delegate void LoadLanguage_delegate();

        /// <summary>
        /// Starts as true, so closing the form any way other than a successful finish reports
        /// Canceled to the caller.
        /// </summary>
        private bool _Canceled = true;
        public bool Canceled
        {
            get { return _Canceled; }
            protected set { _Canceled = value; }
        }

        public object WizardObject
        {
            get { return _WizardObject; }
        }

        public bool IsModified
        {
            get { return _IsModified; }
            set { _IsModified = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public frmWizardBase()
        {
            InitializeComponent();

            // The list starts empty, so SetPageVisible does nothing until InitializePages adds
            // pages.
            _Pages = new List<ucWizardPageBase>();
            _Images = new System.Windows.Forms.ImageList();
            _IsModified = false;
            _CurrentPageIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the three docked panels. cmdNext and cmdFinish sit at the same point (369, 13),
        /// Finish starts hidden and both Back buttons start disabled; this class never shows Finish
        /// or enables Back, so those switches fall to subclasses.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmWizardBase));
            this.pnlBaseLayer = new DevExpress.XtraEditors.PanelControl();
            this.cmdBottomBack = new DevExpress.XtraEditors.SimpleButton();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.cmdNext = new DevExpress.XtraEditors.SimpleButton();
            this.cmdFinish = new DevExpress.XtraEditors.SimpleButton();
            this.pnlControlFill = new DevExpress.XtraEditors.PanelControl();
            this.peJob = new DevExpress.XtraEditors.PictureEdit();
            this.cmdBack = new DevExpress.XtraEditors.SimpleButton();
            this.lblSmallTitle = new DevExpress.XtraEditors.LabelControl();
            this.pnlTop = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).BeginInit();
            this.pnlBaseLayer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlTop)).BeginInit();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBaseLayer
            // 
            this.pnlBaseLayer.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.pnlBaseLayer.Appearance.Options.UseBackColor = true;
            this.pnlBaseLayer.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlBaseLayer.Controls.Add(this.cmdBottomBack);
            this.pnlBaseLayer.Controls.Add(this.cmdCancel);
            this.pnlBaseLayer.Controls.Add(this.cmdNext);
            this.pnlBaseLayer.Controls.Add(this.cmdFinish);
            this.pnlBaseLayer.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBaseLayer.Location = new System.Drawing.Point(0, 345);
            this.pnlBaseLayer.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlBaseLayer.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlBaseLayer.MinimumSize = new System.Drawing.Size(530, 48);
            this.pnlBaseLayer.Name = "pnlBaseLayer";
            this.pnlBaseLayer.Size = new System.Drawing.Size(537, 48);
            this.pnlBaseLayer.TabIndex = 0;
            // 
            // cmdBottomBack
            // 
            this.cmdBottomBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdBottomBack.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdBottomBack.Appearance.Options.UseFont = true;
            this.cmdBottomBack.Enabled = false;
            this.cmdBottomBack.Location = new System.Drawing.Point(288, 13);
            this.cmdBottomBack.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdBottomBack.Name = "cmdBottomBack";
            this.cmdBottomBack.Size = new System.Drawing.Size(75, 23);
            this.cmdBottomBack.TabIndex = 4;
            this.cmdBottomBack.Text = "Back";
            this.cmdBottomBack.Click += new System.EventHandler(this.cmdBottomBack_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(450, 13);
            this.cmdCancel.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdNext
            // 
            this.cmdNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdNext.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdNext.Appearance.Options.UseFont = true;
            this.cmdNext.Location = new System.Drawing.Point(369, 13);
            this.cmdNext.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdNext.Name = "cmdNext";
            this.cmdNext.Size = new System.Drawing.Size(75, 23);
            this.cmdNext.TabIndex = 2;
            this.cmdNext.Text = "Next";
            this.cmdNext.Click += new System.EventHandler(this.cmdNext_Click);
            // 
            // cmdFinish
            // 
            this.cmdFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdFinish.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdFinish.Appearance.Options.UseFont = true;
            this.cmdFinish.Location = new System.Drawing.Point(369, 13);
            this.cmdFinish.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdFinish.Name = "cmdFinish";
            this.cmdFinish.Size = new System.Drawing.Size(75, 23);
            this.cmdFinish.TabIndex = 3;
            this.cmdFinish.Text = "Finish";
            this.cmdFinish.Visible = false;
            this.cmdFinish.Click += new System.EventHandler(this.cmdFinish_Click);
            // 
            // pnlControlFill
            // 
            this.pnlControlFill.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.pnlControlFill.Appearance.BackColor2 = System.Drawing.Color.White;
            this.pnlControlFill.Appearance.Options.UseBackColor = true;
            this.pnlControlFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlControlFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlControlFill.Location = new System.Drawing.Point(0, 50);
            this.pnlControlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlControlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlControlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlControlFill.Name = "pnlControlFill";
            this.pnlControlFill.Size = new System.Drawing.Size(537, 295);
            this.pnlControlFill.TabIndex = 0;
            // 
            // peJob
            // 
            this.peJob.Location = new System.Drawing.Point(37, 16);
            this.peJob.Name = "peJob";
            this.peJob.Properties.AllowFocused = false;
            this.peJob.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.peJob.Properties.Appearance.Options.UseBackColor = true;
            this.peJob.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.peJob.Properties.ReadOnly = true;
            this.peJob.Size = new System.Drawing.Size(21, 21);
            this.peJob.TabIndex = 1;
            // 
            // cmdBack
            // 
            this.cmdBack.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.cmdBack.Appearance.Options.UseBackColor = true;
            this.cmdBack.Enabled = false;
            this.cmdBack.Image = global::FENROBEX.Client.Winform.Properties.Resources.Back_vista_like_button_24x24;
            this.cmdBack.Location = new System.Drawing.Point(3, 12);
            this.cmdBack.LookAndFeel.SkinName = "Money Twins";
            this.cmdBack.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.cmdBack.LookAndFeel.UseDefaultLookAndFeel = false;
            this.cmdBack.Name = "cmdBack";
            this.cmdBack.Size = new System.Drawing.Size(31, 29);
            this.cmdBack.TabIndex = 2;
            this.cmdBack.Text = "Back";
            this.cmdBack.Click += new System.EventHandler(this.cmdBack_Click);
            // 
            // lblSmallTitle
            // 
            this.lblSmallTitle.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSmallTitle.Appearance.Options.UseFont = true;
            this.lblSmallTitle.Location = new System.Drawing.Point(75, 21);
            this.lblSmallTitle.Name = "lblSmallTitle";
            this.lblSmallTitle.Size = new System.Drawing.Size(45, 13);
            this.lblSmallTitle.TabIndex = 3;
            this.lblSmallTitle.Text = "Add Title";
            // 
            // pnlTop
            // 
            this.pnlTop.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlTop.Appearance.Options.UseBackColor = true;
            this.pnlTop.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlTop.Controls.Add(this.lblSmallTitle);
            this.pnlTop.Controls.Add(this.cmdBack);
            this.pnlTop.Controls.Add(this.peJob);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.MinimumSize = new System.Drawing.Size(493, 50);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(537, 50);
            this.pnlTop.TabIndex = 3;
            // 
            // frmWizardBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(537, 393);
            this.Controls.Add(this.pnlControlFill);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.pnlBaseLayer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(543, 419);
            this.Name = "frmWizardBase";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.pnlBaseLayer)).EndInit();
            this.pnlBaseLayer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlControlFill)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.peJob.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlTop)).EndInit();
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// OnLoad.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(System.EventArgs e)
        {

            // The skin is applied before translation. Captions do not depend on it, so the order
            // is not required.
            SetControlsUISkin(DevExpress.Skins.SkinManager.DefaultSkinName);
            LoadLanguage();

            // The base call raises the Load event after skinning and translation, so Load handlers
            // already see the translated captions.
            base.OnLoad(e);
        }

        /// <summary>
        /// Only the four bottom buttons and the fill panel are reskinned; pnlTop and pnlBaseLayer
        /// keep their designer look.
        /// </summary>
        protected void SetControlsUISkin(string skin)
        {
            // This replaces the skin set in the designer. cmdBack keeps its own look.
            cmdCancel.LookAndFeel.SetStyle(DevExpress.LookAndFeel.LookAndFeelStyle.Skin, false, true, skin);
            cmdNext.LookAndFeel.SetStyle(DevExpress.LookAndFeel.LookAndFeelStyle.Skin, false, true, skin);
            cmdBottomBack.LookAndFeel.SetStyle(DevExpress.LookAndFeel.LookAndFeelStyle.Skin, false, true, skin);
            cmdFinish.LookAndFeel.SetStyle(DevExpress.LookAndFeel.LookAndFeelStyle.Skin, false, true, skin);

            pnlControlFill.LookAndFeel.SetStyle(DevExpress.LookAndFeel.LookAndFeelStyle.Skin, false, true, skin);

        }

        protected void SetPageVisible(int pageIndex)
        {
            // An index outside 0..Count-1 is ignored and leaves the current page showing. With no
            // pages, nothing is shown.
            if (pageIndex < 0 || pageIndex > _Pages.Count - 1) return;

            // For example, with three pages, index 1 shows page 1 and hides pages 0 and 2, while
            // index 3 or -1 returns before anything changes.
            ucWizardPageBase page = _Pages[pageIndex];
            // The target page is shown and raised before the others are hidden, so the panel is
            // never left with no visible page.
            page.Visible = true;
            page.BringToFront();

            foreach (ucWizardPageBase item in _Pages)
            {
                if (item != page) item.Visible = false;
            }
        }

        public void LoadLanguage()
        {
            // Translation is skipped in the designer, where the designer captions stay.
            if (DesignMode) return;

            // Invoke blocks until the UI thread has run the translation, so captions are set when
            // LoadLanguage returns.
            if (InvokeRequired)
            {
                Invoke(new LoadLanguage_delegate(OnUILoadLanguage));
                return;
            }

            OnUILoadLanguage();

        }

        /// <summary>
        /// Sets only the four bottom button captions; cmdBack and lblSmallTitle keep their designer
        /// text. An override that does not call the base leaves those four untranslated.
        /// </summary>
        protected virtual void OnUILoadLanguage()
        {
            cmdCancel.Text = LanguagePack.Instance.Translate("WizardBase_Cmd_Cancel");
            cmdBottomBack.Text = LanguagePack.Instance.Translate("WizardBase_Cmd_Back");
            cmdNext.Text = LanguagePack.Instance.Translate("WizardBase_Cmd_Next");
            cmdFinish.Text = LanguagePack.Instance.Translate("WizardBase_Cmd_Finish");
        }

        public void LoadData()
        {
            // Like LoadLanguage, Invoke blocks, so OnLoadData and InitializePages have run on the
            // UI thread when LoadData returns. Nothing in this class calls LoadData, so pages
            // exist only after a caller does.
            if (InvokeRequired)
            {
                Invoke(new LoadData_delegate(OnLoadData));
                return;
            }

            OnLoadData();
        }

        protected virtual void OnLoadData()
        {
            // Saved configuration is loaded only when IsModified is set, and before
            // InitializePages, so the pages can be built from it.
            if (_IsModified)
            {
                this.OnLoadingConfiguration();
            }

            this.InitializePages();
        }

        protected virtual void OnLoadingConfiguration()
        { }


        protected virtual void OnClose()
        {
        }

        protected virtual void OnNext()
        {

        }

        protected virtual void OnBack()
        {
        }

        /// <summary>
        /// Returning false makes the Finish handler enable the button again and leaves Canceled
        /// unchanged.
        /// </summary>
        protected virtual bool OnBeforeFinish()
        {
            return true;
        }

        /// <summary>
        /// An override that should end the wizard has to close the form itself.
        /// </summary>
        protected virtual void OnFinish()
        { }

        protected virtual void InitializePages()
        { }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Escape also reaches this handler, because this button is the form's CancelButton.
            _Canceled = true;
            // OnClose runs while the form and its pages still exist. Closing from the title bar
            // skips this handler, so OnClose does not run then, although Canceled is still true.
            OnClose();
            this.Close();
        }

        private void cmdNext_Click(object sender, EventArgs e)
        {
            OnNext();
        }

        private void cmdBack_Click(object sender, EventArgs e)
        {
            // The top icon button and the bottom Back button both route to OnBack, so one override
            // serves both.
            OnBack();
        }

        private void cmdBottomBack_Click(object sender, EventArgs e)
        {
            OnBack();
        }

        private void cmdFinish_Click(object sender, EventArgs e)
        {
            // Finish is disabled before validation so a second click cannot start another finish
            // while this one runs. It is enabled again only when OnBeforeFinish rejects. On
            // success it stays disabled, and this handler does not close the form.
            cmdFinish.Enabled = false;

            if (OnBeforeFinish())
            {
                // Set before OnFinish so the finish hook already sees the wizard as not canceled.
                _Canceled = false;
                OnFinish();
            }
            else
            {
                cmdFinish.Enabled = true;
            }

        }
    }
}
