/*
 * Formats the new-user wizard's summary text. The base summary page calls the OnPrintObjData
 * override with an object; only a UserData is printed, as a translated header, then the user name,
 * first name and last name, then the keys of its authorized components. OnUILoadLanguage sets the
 * page's description label from a translation key.
 */
using System.ComponentModel;
using System.Text;
using FENROBEX.Server.Common;
using System.Windows.Forms;
using FENROBEX.Server.Common.Security;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.NewUserWizard
{
    public class ucAddUserSummaryPage : ucWizardSummaryPageBase
    {
        /// <summary>
        /// Container created in InitializeComponent and released in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion


        #region Constructors
        /// <summary>
        /// Builds the page without giving the base class a page index or name.
        /// </summary>
        public ucAddUserSummaryPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The index and name go to the base constructor before this page's own InitializeComponent
        /// runs.
        /// </summary>
        public ucAddUserSummaryPage(int pageIndex, string pageName)
            : base(pageIndex, pageName)
        {
            InitializeComponent();
        }
        #endregion

        protected override void OnUILoadLanguage()
        {
            this.lblDescription.Text = LanguageManager.Translate("WizardNewUser_SummaryPage_Title");
        }

        /// <summary>
        /// Any object that is not a UserData, including null, returns null rather than an empty
        /// string.
        /// </summary>
        protected override string OnPrintObjData(object obj)
        {
            UserData res = obj as UserData;

            if (res == null) return null;

            var builder = new StringBuilder ();

            // An exception from any append is logged and swallowed, so the caller gets whatever
            // text was built up to the failure instead of an exception.
            try
            {
                builder.AppendLine (LanguageManager.Translate ("WizardNewUser_SummaryPage_UserDetails") + ":");
                builder.AppendLine ("=============");
                builder.AppendLine ();
                builder.AppendLine (LanguagePack.Instance.Translate ("WizardNewUser_PageAddUser_UserName") + ": " + res.UserName);
                builder.AppendLine (LanguagePack.Instance.Translate ("WizardNewUser_PageAddUser_Firstname") + ": " + res.FirstName);
                builder.AppendLine (LanguagePack.Instance.Translate ("WizardNewUser_PageAddUser_Lastname") + ": " + res.LastName);
                builder.AppendLine ();
                builder.AppendLine (LanguagePack.Instance.Translate ("WizardNewUser_SummaryPage_AuthorizedComponents") + ":");
                // Only each entry's Key is printed, one per line; for keys "A" and "B" the header
                // line is followed by "A" and then "B".
                foreach (var pair in res.AuthorizedComponents)
                {
                    builder.AppendLine (pair.Key);
                }
            }
            catch
            {
                Globals.Log.Report (Logger.LogType.Error, "An unexpected error occurred in Add User wizard while trying to write summary.", "system");
            }

            return builder.ToString ();
        }
    }
}
