/*
 * Runs a four-page wizard that collects database engine credentials and component details for a
 * server, then hands them to a progress page that creates the components. OnLoad calls
 * InitializePages, which puts the pages into the base _Pages list in a fixed order: introduction,
 * engine, details, progress. _CurrentPageIndex picks which page SetPageVisible shows. OnNext and
 * OnBack move between indices 0 to 2, OnBeforeFinish moves to 3, and OnFinish passes the
 * accumulated _WizardData to the progress page. Server must be set before the form loads, because
 * OnLoad reads its ServerURL.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Properties;
namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.ComponentsCreationWizard
{
    public partial class frmComponentsCreationWizard : frmWizardBase
    {
        #region Members
        /// <summary>
        /// Translated once, when the form is constructed. Each page change sets lblSmallTitle to
        /// this prefix, a backslash and that page's translated description.
        /// </summary>
        string TITLE_PREFIX = LanguagePack.Instance.Translate("WizardComponentsCreation_SmallTitle");
        /// <summary>
        /// Holds the values handed to CreateComponents. OnLoad adds "URL". Leaving the engine page
        /// sets ServerEngine, Username and Password. OnBeforeFinish sets ServerName, SiteName,
        /// NodeName, IPAddress and GMTOffset. The later keys are written through the indexer, so
        /// going back and forward again overwrites them instead of adding duplicates.
        /// </summary>
        Dictionary<string, object> _WizardData;
        SolsaVelServerRecord _Server;
        #endregion

        #region Properties
        public SolsaVelServerRecord Server
        {
            get
            {
                return _Server;
            }
            set
            {
                // The value is always kept, but it is passed to the pages only once InitializePages
                // has filled _Pages. The casts rely on the page order set there:
                // index 1 is the engine page and index 2 is the details page.
                _Server = value;

                // Before OnLoad the list is empty. InitializePages later copies _Server into the
                // engine and details pages itself.
                if (_Pages.Count == 0)
                    return;

                ucDefineDBEngine enginePage = (ucDefineDBEngine)_Pages[1];
                ucDefineComponentsDetails componentsPage = (ucDefineComponentsDetails)_Pages[2];

                enginePage.Server = value;
                componentsPage.Server = value;


            }
        }
        #endregion

        #region Constructors
        public frmComponentsCreationWizard()
            : base()
        {
            InitializeComponent();

            _WizardData = new Dictionary<string, object>();
          
            // Backward navigation uses cmdBottomBack. The check box stays hidden, although
            // InitializeComponent still wires its CheckedChanged handler.
            this.cmdBack.Visible = false;
            this.chkShowWizardNextTime.Visible = false;
        }
        #endregion

        #region OnLoad
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            // For help
            hpComponentWizard.HelpNamespace = Globals.HelpNamespace;
            hpComponentWizard.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hpComponentWizard.SetHelpKeyword(this, "Components Creation Wizard");

            // Server must be non-null here, or this throws a NullReferenceException. "URL" is the
            // only key added with Add; every other key is assigned through the indexer.
            this._WizardData.Add("URL", this.Server.ServerURL);

            // Pages are built after base.OnLoad and after _WizardData already holds the URL.
            InitializePages();
            
            pnlControlFill.Focus(); 
        }
        #endregion

        #region OnUILoadLanguage
        protected override void OnUILoadLanguage()
        {
            this.Text = LanguagePack.Instance.Translate("WizardComponentsCreation_Title");
            // InitializePages replaces this plain title with the prefixed introduction description
            // once the pages exist.
            this.lblSmallTitle.Text = LanguagePack.Instance.Translate("WizardComponentsCreation_SmallTitle");
            this.chkShowWizardNextTime.Text = LanguagePack.Instance.Translate("WizardComponentsCreation_CheckBox_ShowWizard");
        }
        #endregion

        #region Initialize Pages
        protected override void InitializePages()
        {
            ucIntroductionPage introPage = new ucIntroductionPage();
            ucDefineDBEngine enginePage = new ucDefineDBEngine();
            ucDefineComponentsDetails compPage = new ucDefineComponentsDetails();
            ucComponentCreationProgress progressPage = new ucComponentCreationProgress();

            // Both handlers are attached before the pages are shown, so the first engine test or
            // creation result already reaches this form.
            progressPage.eCreationFinished += new ucComponentCreationProgress.NotifyCreationFinished__delegate(progressPage_eCreationFinished);
            enginePage.eDBengineIsTested += new ucDefineDBEngine.NotifyDBengineIsTested__delegate(enginePage_eDBengineIsTested);

            introPage.LoadLanguage();
            enginePage.LoadLanguage();
            compPage.LoadLanguage();
            progressPage.LoadLanguage();

            // This order sets the indices that the Server setter, OnNext, OnBack, OnBeforeFinish
            // and OnFinish cast against: 0 intro, 1 engine, 2 details, 3 progress.
            _Pages.Add(introPage);
            _Pages.Add(enginePage);
            _Pages.Add(compPage);
            _Pages.Add(progressPage);

            enginePage.Server = _Server;
            compPage.Server = _Server;

            introPage.Dock = System.Windows.Forms.DockStyle.Fill;
            enginePage.Dock = System.Windows.Forms.DockStyle.Fill;
            compPage.Dock = System.Windows.Forms.DockStyle.Fill;
            progressPage.Dock = System.Windows.Forms.DockStyle.Fill;

            introPage.LoadLanguage();
            enginePage.LoadLanguage();
            compPage.LoadLanguage();
            progressPage.LoadLanguage();

            // All four pages are docked in the same panel. SetPageVisible decides which one is
            // shown for the current index.
            this.pnlControlFill.Controls.Add(introPage);
            this.pnlControlFill.Controls.Add(enginePage);
            this.pnlControlFill.Controls.Add(compPage);
            this.pnlControlFill.Controls.Add(progressPage);

            this.lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardComponentsCreation_PageIntroduction_Description");


            SetPageVisible(this._CurrentPageIndex);
        }
        #endregion

        #region Engine page is testing... (ENABLE/DISABLE BUTTONS)
        /// <summary>
        /// The engine page raises this with true while a test is running and with false afterwards.
        /// Back, Cancel and Next stay disabled during the test, so the user cannot leave the page
        /// or close the wizard mid-test.
        /// </summary>
        void enginePage_eDBengineIsTested(bool isTested)
        {
            cmdBottomBack.Enabled = !isTested;
            cmdCancel.Enabled = !isTested;
            cmdNext.Enabled = !isTested;
        }
        #endregion

        #region OnNEXT
        protected override void OnNext()
        {
            try
            {
                // The current page validates its own input. If it returns false, the wizard stays
                // on that page with no message from this form.
                if (!_Pages[_CurrentPageIndex].ValidateData())
                    return;

                switch (_CurrentPageIndex)
                {
                    // Leaving the first page makes going back possible, so both back buttons are
                    // enabled.
                    case 0:// to engine page
                        cmdBack.Enabled = true;
                        cmdBottomBack.Enabled = true;
                        _CurrentPageIndex = 1;

                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardComponentsCreation_PageDBEngine_Description");

                        SetPageVisible(_CurrentPageIndex);

                        break;
                    case 1:// to componentpage
                        // The engine page's values are captured here, when leaving it. Values
                        // edited on it after a later Back are captured again on the next Next.
                        _WizardData["ServerEngine"] = ((ucDefineDBEngine)_Pages[_CurrentPageIndex]).ServerEngine;
                        _WizardData["Username"] = ((ucDefineDBEngine)_Pages[_CurrentPageIndex]).Username;
                        _WizardData["Password"] = ((ucDefineDBEngine)_Pages[_CurrentPageIndex]).Password;

                        _CurrentPageIndex = 2;

                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardComponentsCreation_PageComponentsDetails_Description");

                        // Finish is brought in front of Next on the details page. OnBack reverses
                        // this when returning to the engine page. Index 2 has no case here, so the
                        // details page moves on through Finish.
                        cmdFinish.Visible = true;
                        cmdFinish.BringToFront();
                        SetPageVisible(_CurrentPageIndex);
                        break;
                }
            }
            catch
            {
                // Any exception during navigation shows the translated error and closes the whole
                // wizard instead of leaving it half-switched.
                MessageBox.Show(this, LanguagePack.Instance.Translate("WizardComponentCreation_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }
        #endregion

        #region OnBack
        protected override void OnBack()
        {
            try
            {
                switch (_CurrentPageIndex)
                {
                    // Page 0 is the first page, so both back buttons are disabled again.
                    case 1:
                        cmdBack.Enabled = false;
                        cmdBottomBack.Enabled = false;
                        _CurrentPageIndex = 0;

                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardComponentsCreation_PageIntroduction_Description");

                        SetPageVisible(_CurrentPageIndex);

                        break;
                    case 2:
                        _CurrentPageIndex = 1;

                        lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardComponentsCreation_PageDBEngine_Description");

                        SetPageVisible(_CurrentPageIndex);

                        // Layout is suspended while Next and Finish swap places. The finally block
                        // resumes it even if the swap throws. Index 3 has no case, so Back does
                        // nothing on the progress page.
                        this.SuspendLayout();

                        try
                        {
                            cmdNext.BringToFront();
                            cmdNext.Visible = true;

                            cmdFinish.Visible = false;
                        }
                        finally
                        {
                            this.ResumeLayout();
                        }
                        break;
                }
            }
            catch
            {
                MessageBox.Show(this, LanguagePack.Instance.Translate("WizardComponentsCreation_UnexpectedError"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }

        }
        #endregion

        #region OnBeforeFinish/OnFinish
        /// <summary>
        /// Runs only when the details page is current. On any other page it returns false and
        /// changes nothing.
        /// </summary>
        protected override bool OnBeforeFinish()
        {
            if (_Pages[_CurrentPageIndex] is ucDefineComponentsDetails)
            {
                this._WizardData["ServerName"] = ((ucDefineComponentsDetails)_Pages[_CurrentPageIndex]).ServerName;
                this._WizardData["SiteName"] = ((ucDefineComponentsDetails)_Pages[_CurrentPageIndex]).SiteName;
                this._WizardData["NodeName"] = ((ucDefineComponentsDetails)_Pages[_CurrentPageIndex]).NodeName;
                // Only the IP address is trimmed. Leading or trailing spaces in the other fields
                // are passed on unchanged.
                this._WizardData["IPAddress"] = ((ucDefineComponentsDetails)_Pages[_CurrentPageIndex]).IPAddress.Trim();
                this._WizardData["GMTOffset"] = ((ucDefineComponentsDetails)_Pages[_CurrentPageIndex]).GMTOffset;
                
                this._CurrentPageIndex = 3;
                
                lblSmallTitle.Text = TITLE_PREFIX + "\\" + LanguageManager.Translate("WizardComponentsCreation_PageCreationProgress_Description");
                
                SetPageVisible(_CurrentPageIndex);

                // Finish, Back and Cancel stay disabled while creation runs.
                // progressPage_eCreationFinished re-enables Finish and closes the form.
                cmdFinish.Enabled = false;
                cmdBottomBack.Enabled = false;
                cmdCancel.Enabled = false;

                return true;
            }


            return false;
        }
        /// <summary>
        /// Relies on OnBeforeFinish having set _CurrentPageIndex to 3, so the cast targets the
        /// progress page. _WizardData must already hold every key collected above.
        /// </summary>
        protected override void OnFinish()
        {
            ((ucComponentCreationProgress)_Pages[_CurrentPageIndex]).CreateComponents(this._WizardData);
        }
        #endregion

        #region KeyUp
        /// <summary>
        /// KeyPreview is set in InitializeComponent, so the form sees key releases before the
        /// focused control does.
        /// </summary>
        private void frmComponentsCreationWizard_KeyUp(object sender, KeyEventArgs e)
        {
            // Needs Alt and Ctrl held. The string check skips the release of the Ctrl key itself.
            // Ctrl+Alt+F10 on the engine page asks it to fill in its database details.
            if (e.Alt && e.Control && e.KeyCode.ToString() != "ControlKey")
            {
                if (e.KeyCode == Keys.F10 && _Pages[_CurrentPageIndex] is ucDefineDBEngine)
                {
                    ((ucDefineDBEngine)_Pages[_CurrentPageIndex]).FillDBDetails();
                }
            }
        }

        /// <summary>
        /// The form closes whatever result and msg say; neither is read here. The event may be
        /// raised off the UI thread, so Close is marshalled through Invoke when needed.
        /// </summary>
        void progressPage_eCreationFinished(bool result, string msg)
        {
            EnableButton(cmdFinish, true);
            if (this.InvokeRequired)
                this.Invoke(new MethodInvoker(this.Close));
            else
                this.Close();
        }
        #endregion

        #region chkShowWizardNextTime_CheckedChanged
        private void chkShowWizardNextTime_CheckedChanged(object sender, EventArgs e)
        {
            // The setting is written and saved to disk on every toggle, not only when the form
            // closes.
            Settings.Default["ShowComponentsWizardUponStartup"] = this.chkShowWizardNextTime.Checked;
            Settings.Default.Save();
        }
        #endregion

        #region Utility

        #region - Button -
        private delegate void EnableButton__delegate(SimpleButton button, bool enable);
        /// <summary>
        /// Sets a button's Enabled state from any thread. Off the UI thread it calls
        /// EnableButton__thread synchronously through Invoke; otherwise it calls it directly.
        /// </summary>
        private void EnableButton(SimpleButton button, bool enable)
        {
            if (this.InvokeRequired)
            {
                Invoke(new EnableButton__delegate(EnableButton__thread), button, enable);
                return;
            }
            EnableButton__thread(button, enable);
        }
        private void EnableButton__thread(SimpleButton button, bool enable)
        {
            button.Enabled = enable;
        }
        #endregion
        #region - MessageShow -
        private delegate void ShowMessage__delegate(string msg, bool isError);
        /// <summary>
        /// Marshals like EnableButton and passes the flag through unchanged. ShowMessage__thread
        /// shows the Information icon when the flag is true and the Error icon when it is false.
        /// </summary>
        private void ShowMessage(string msg, bool isError)
        {
            if (this.InvokeRequired)
            {
                Invoke(new ShowMessage__delegate(ShowMessage__thread), msg, isError);
                return;
            }
            ShowMessage__thread(msg, isError);
        }
        private void ShowMessage__thread(string msg, bool result)
        {
            if (result)
                MessageBox.Show(this, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show(this, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        #endregion


        #endregion
    }
}
