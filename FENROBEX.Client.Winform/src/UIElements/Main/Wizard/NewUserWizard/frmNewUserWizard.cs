/*
 * Runs a four-step wizard that collects a new user's account fields and component permissions and
 * sends them to a server record. InitializePages builds the pages once when the form loads, and
 * OnNext and OnBack move _CurrentPageIndex between 0 and 3, updating the breadcrumb title and the
 * Back, Next and Finish buttons together. Data flows forward only: leaving page 1 copies the
 * account fields into _UserData, leaving page 2 adds the authorized components, and entering page
 * 3 prints a summary from _UserData. For a new user, OnFinish passes _UserData to AddNewUser,
 * reports the outcome and closes the form.
 */
using System;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common.Security;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.NewUserWizard
{
    public partial class frmNewUserWizard : frmWizardBase
    {
        #region Constructor Methods
        public frmNewUserWizard()
        {
            // InitializeComponent must run first so the designer-created buttons and panels exist
            // before cmdBack is touched below.
            InitializeComponent();
            this._UserData = new UserData();

            // Only the bottom back button is shown. The hidden top one is still enabled and
            // disabled alongside cmdBottomBack in OnNext and OnBack.
            this.cmdBack.Visible = false;
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent and creates the empty UserData first. The
        /// server stored here is later cast to SolsaVelServerRecord for the pages and for
        /// AddNewUser.
        /// </summary>
        public frmNewUserWizard(SolsaVelServerRecord Server)
            : this()
        {
            this._WizardObject = Server;
        }

        public frmNewUserWizard(UserData userData)
            : this()
        {
            // With _IsModified set, InitializePages skips the add-user page's InitializePage call,
            // and leaving page 1 reuses this object instead of replacing it with a new UserData.
            this._IsModified = true; 
            this._UserData = userData;
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// A field initializer runs before any constructor body, so the prefix is translated once
        /// per form instance. Breadcrumbs are built as prefix, a literal backslash, then the page
        /// description, for example "prefix\description".
        /// </summary>
        private string TITLE_PREFIX = FENROBEX.Server.Common.LanguagePack.Instance.Translate("WizardNewUser_SmallTitle");
        private UserData _UserData;
        #endregion

        #region Private Methods
        protected override void OnLoad(EventArgs e)
        {
            // Pages are built here rather than in the constructors, so _WizardObject and _UserData
            // are already set by whichever constructor ran.
            base.OnLoad(e);
            this.InitializePages();
        }

        protected override void OnUILoadLanguage()
        {
            // Only the root title is set here. Any page breadcrumb already in lblSmallTitle is
            // replaced until the next page change rebuilds it.
            this.lblSmallTitle.Text = LanguageManager.Translate("WizardNewUser_SmallTitle");
        }

        /// <summary>
        /// Initialize The Pages
        /// </summary>
        protected override void InitializePages()
        {
            // The order of the _Pages.Add calls below fixes indices 0 to 3. OnNext, OnBack and the
            // casts in this method all depend on those indices, so the pages must not be
            // reordered.
            ucIntroductionPage introductionPage = new ucIntroductionPage();
            ucAddUserPage addUserPage = new ucAddUserPage();
            ucSetComponentPermissions setComponentPermissions = new ucSetComponentPermissions();
            ucAddUserSummaryPage summaryPage = new ucAddUserSummaryPage();
            
            // Add
            this._Pages.Add(introductionPage);
            this._Pages.Add(addUserPage);
            this._Pages.Add(setComponentPermissions);
            this._Pages.Add(summaryPage);

            // Dock
            introductionPage.Dock = DockStyle.Fill;
            addUserPage.Dock = DockStyle.Fill;
            setComponentPermissions.Dock = DockStyle.Fill;
            summaryPage.Dock = DockStyle.Fill;

            //Load Language
            introductionPage.LoadLanguage();
            addUserPage.LoadLanguage();
            setComponentPermissions.LoadLanguage();
            summaryPage.LoadLanguage();

            // Add To Fill Layer
            this.pnlControlFill.Controls.Add(introductionPage);
            this.pnlControlFill.Controls.Add(addUserPage);
            setComponentPermissions.Server = (SolsaVelServerRecord)this._WizardObject;
            this.pnlControlFill.Controls.Add(setComponentPermissions);
            this.pnlControlFill.Controls.Add(summaryPage);

            // Assign Server
            addUserPage.Server = (SolsaVelServerRecord)this._WizardObject;
            setComponentPermissions.Server = (SolsaVelServerRecord)this._WizardObject;


            // This relies on the wizard starting at index 0, so _CurrentPageIndex + 1 is 0 + 1 =
            // 1, the ucAddUserPage. Any other start index would cast the wrong page.
            if (!this._IsModified)
            {
                //Initialize Add User Page
                ((ucAddUserPage)this._Pages[this._CurrentPageIndex + 1]).InitializePage();
            }

            // Set Small Title
            this.lblSmallTitle.Text = TITLE_PREFIX;

            // Show First Page
            this.SetPageVisible(this._CurrentPageIndex);
        }

        /// <summary>
        /// Next Page
        /// </summary>
        protected override void OnNext()
        {
            try
            {
                // A page that fails validation keeps the user where they are. The index, buttons
                // and _UserData stay unchanged. Index 3 has no case below, so Next on the summary
                // only validates.
                if (!this._Pages[this._CurrentPageIndex].ValidateData())
                {
                    return;
                }

                switch (this._CurrentPageIndex)
                {
                    case 0:
                        // Leaving the introduction is the only step that enables going back.
                        // OnBack case 1 disables these buttons again.
                        this.cmdBack.Enabled = true;
                        this.cmdBottomBack.Enabled = true;

                        // Change Page
                        this._CurrentPageIndex = 1;

                        // Set Small Title
                        this.lblSmallTitle.Text = TITLE_PREFIX + "\\" + FENROBEX.Server.Common.LanguagePack.Instance.Translate("WizardNewUser_PageAddUser_Description");

                        // Show Selected Page
                        this.SetPageVisible(this._CurrentPageIndex);

                        break;
                    case 1:
                        // A new user gets a fresh UserData on each pass through page 1, so fields
                        // from an earlier pass do not linger. A modified user keeps the object
                        // passed to the constructor and has its fields overwritten.
                        if (!this._IsModified)
                        {                            
                            this._UserData = new UserData();
                        }

                        this._UserData.UserName = ((ucAddUserPage)this._Pages[this._CurrentPageIndex]).UserName;
                        this._UserData.Password = ((ucAddUserPage)this._Pages[this._CurrentPageIndex]).Password;
                        this._UserData.FirstName = ((ucAddUserPage)this._Pages[this._CurrentPageIndex]).FirstName;
                        this._UserData.LastName = ((ucAddUserPage)this._Pages[this._CurrentPageIndex]).LastName;
                        this._UserData.Email = ((ucAddUserPage)this._Pages[this._CurrentPageIndex]).Email;
                        this._UserData.Phone = ((ucAddUserPage)this._Pages[this._CurrentPageIndex]).Phone;
                        
                        // Change Page
                        this._CurrentPageIndex = 2;

                        // Set Small Title
                        this.lblSmallTitle.Text = TITLE_PREFIX + "\\" + FENROBEX.Server.Common.LanguagePack.Instance.Translate("WizardNewUser_SetComponentsPage_Description");

                        // Show Selected Page
                        this.SetPageVisible(this._CurrentPageIndex);

                        break;
                    case 2:
                        // Components are read only when leaving page 2, so changes made there
                        // reach the summary only through this step.
                        this._UserData.AuthorizedComponents = ((ucSetComponentPermissions)this._Pages[this._CurrentPageIndex]).AssociatedComponents;
                        
                        // Change Page
                        this._CurrentPageIndex = 3;

                        // Show Selected Page
                        this.SetPageVisible(this._CurrentPageIndex);

                        // Print Summary
                        ((ucAddUserSummaryPage)this._Pages[this._CurrentPageIndex]).PrintSummary(this._UserData);

                        // Set Small Title
                        this.lblSmallTitle.Text = TITLE_PREFIX + "\\" + FENROBEX.Server.Common.LanguagePack.Instance.Translate("WizardNewUser_SummaryPage_Description");

                        // Hide Next Button
                        SuspendLayout();
                        // The try/finally makes sure ResumeLayout runs even if a property set
                        // throws. Layout is suspended so the swap is applied as one change.
                        try
                        {
                            // The designer places cmdFinish and cmdNext at the same point (479,
                            // 16), so Finish takes Next's place. BringToFront keeps it on top of
                            // the hidden Next button.
                            this.cmdFinish.Visible = true;
                            this.cmdFinish.BringToFront();

                            this.cmdNext.Visible = false;
                        }
                        finally
                        {
                            ResumeLayout();
                        }

                        break;
                }
            }
            catch
            {
                // Any exception while moving forward shows a generic error and closes the wizard,
                // discarding the data entered so far.
                MessageBox.Show(this, FENROBEX.Server.Common.LanguagePack.Instance.Translate("WizardTemplate_UnexpectedError"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        /// <summary>
        /// Back Page
        /// </summary>
        protected override void OnBack()
        {
            try
            {
                // Going back runs no validation and clears nothing in _UserData. Values are read
                // again when the user moves forward. Index 0 has no case, so Back there does
                // nothing.
                switch (this._CurrentPageIndex)
                {
                    case 1:
                        this.cmdBack.Enabled = false;
                        this.cmdBottomBack.Enabled = false;

                        // Change Page
                        this._CurrentPageIndex = 0;

                        // Set Small Title
                        this.lblSmallTitle.Text = TITLE_PREFIX;

                        // Show Selected Page
                        this.SetPageVisible(this._CurrentPageIndex);

                        break;
                    case 2:
                        // Change Page
                        this._CurrentPageIndex = 1;

                        // Set Small Title
                        this.lblSmallTitle.Text = TITLE_PREFIX + "\\" +  FENROBEX.Server.Common.LanguagePack.Instance.Translate("WizardNewUser_PageAddUser_Description");

                        // Show Selected Page
                        this.SetPageVisible(this._CurrentPageIndex);
                        break;
                    case 3:
                        // Change Page
                        this._CurrentPageIndex = 2;

                        // Set Small Title
                        this.lblSmallTitle.Text = TITLE_PREFIX + "\\" +  FENROBEX.Server.Common.LanguagePack.Instance.Translate("WizardNewUser_SetComponentsPage_Description");

                        // Show Selected Page
                        this.SetPageVisible(this._CurrentPageIndex);


                        // This reverses the forward swap at page 3: Next comes back on top at the
                        // shared position and Finish is hidden.
                        SuspendLayout();
                        try
                        {
                        	this.cmdNext.BringToFront();

                            this.cmdNext.Visible = true;
                            this.cmdFinish.Visible = false;
                        }
                        finally
                        {
                            ResumeLayout();
                        }

                        break;
                }
            }
            catch
            {
                // As in OnNext, an unexpected error shows a message and closes the form.
                MessageBox.Show(this, FENROBEX.Server.Common.LanguagePack.Instance.Translate("WizardTemplate_UnexpectedError"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        /// <summary>
        /// Finish Page
        /// </summary>
        protected override void OnFinish()
        {
            object AddingResult = null;

            if (this.IsModified)
            {
                if (((string)AddingResult) == "OK")
                {
                    MessageBox.Show(this, LanguageManager.Translate("WizardNewUser_ModifySuccess"), String.Empty, MessageBoxButtons.OK);
                }
            }
            else
            {
                try
                {
                    // A bool true result counts as success and a bool false result as failure. A
                    // null result also counts as failure. A non-null result that is not a bool
                    // shows no message.
                    AddingResult = ((SolsaVelServerRecord)this._WizardObject).AddNewUser(this._UserData);

                    if (AddingResult != null)
                    {
                        if (AddingResult is bool)
                        {
                            if ((bool)AddingResult)
                            {
                                MessageBox.Show(this, LanguageManager.Translate("WizardNewUser_Success"), String.Empty, MessageBoxButtons.OK);
                            }
                            else
                            {
                                MessageBox.Show(this, LanguageManager.Translate("WizardNewUser_Failure"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);                                                           
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, LanguageManager.Translate("WizardNewUser_Failure"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);                                                                                   
                    }                                       
                }
                catch (FENROBEX.Server.Common.Security.Exceptions.AuthenticatorWeakPasswordException)
                {
                    MessageBox.Show(this, LanguageManager.Translate("WizardNewUser_WeakPasswordErrorMsg"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception)
                {
                    MessageBox.Show(this, LanguageManager.Translate("WizardNewUser_Failure"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // The form closes after every outcome, including failure, so a rejected user must be
            // entered again in a new wizard.
            this.Close();
        }
        #endregion

        public delegate void NotifyNewTemplateCreated__delegate(int templateID);
        public event NotifyNewTemplateCreated__delegate eNewTemplateCreated;
        /// <summary>
        /// The handler is invoked only when one is attached. The null check avoids a
        /// NullReferenceException when the event has no subscribers.
        /// </summary>
        private void NotifyNewTemplateCreated(int templateID)
        {
            if (eNewTemplateCreated != null)
            {
                eNewTemplateCreated(templateID);
            }
        }




    }
}
