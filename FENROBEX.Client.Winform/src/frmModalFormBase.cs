/*
 * Base for modal dialogs that adds language reloading and a data-changed notification. Canceled
 * starts true and only derived forms can change it. LoadLanguage moves to the UI thread before
 * calling the overridable OnUILoadLanguage.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FENROBEX.Server.Common;
using System.Collections.Generic;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform
{
    public partial class frmModalFormBase : DevExpress.XtraEditors.XtraForm
    {
        public delegate void DataChangedHandler(object Sender, List<SolsaVelRecord> Components);
        protected delegate void LoadLanguage_delegate();

        #region Fields

        /// <summary>
        /// Starts true, so a dialog closed without a derived form clearing it reads as canceled.
        /// </summary>
        private bool _Canceled = true;

        #endregion

        #region Constructor

        public frmModalFormBase()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #endregion

        #region Protected Properties

        protected LanguagePack LanguageManager
        {
            get { return LanguagePack.Instance; }
        }

        #endregion

        #region Public Properties

        public bool Canceled
        {
            get { return _Canceled; }
            protected set { _Canceled = value; }
        }

        #endregion

        #region Public Methods

        public void LoadLanguage()
        {
            // Skipped in the designer so overrides don't run while the form is edited.
            if (this.DesignMode) return;

            if(this.InvokeRequired)
            {
                // Invoke waits for the override to finish on the UI thread; the return stops it
                // running twice.
                this.Invoke(new LoadLanguage_delegate(OnUILoadLanguage));
                return;
            }

            OnUILoadLanguage();
        }

        /// <summary>
        /// Does nothing by default; derived forms override it.
        /// </summary>
        protected virtual void OnUILoadLanguage()
        {
        }

        #endregion

        #region Events

        public event DataChangedHandler eDataChanged;

        protected void NotifyDataChanged(List<SolsaVelRecord> Components)
        {
            // Skips the call when no handler is subscribed.
            if (eDataChanged != null)
                eDataChanged(this, Components);
        }

        #endregion
    }
}
