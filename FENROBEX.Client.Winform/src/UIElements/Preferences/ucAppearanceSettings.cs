/*
 * Lets the user change the application skin, the screen refresh interval, font correction and the
 * maximum number of displayed popups. Values are read from Properties.Settings.Default into the
 * controls, and user edits mark a field key as changed through the base class. The base class then
 * drives three steps. OnUIGetDataToApply collects the changed keys, OnApplyData writes them to the
 * settings and saves, and OnUIUpdateApplyResults marks labels as applied and raises the matching
 * events. A field only moves through these steps when its key string is spelled the same in the
 * change handler and in every switch below.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using FENROBEX.Server.Common;


using System.Security.Policy;
using System.Security.Permissions;
using System.Security.Cryptography.X509Certificates;
using DevExpress.Skins;

namespace FENROBEX.Client.Winform.UIElements.Preferences
{
    public partial class ucAppearanceSettings : ucPrefConfigBase
    {
        #region Delegates

        /// <summary>
        /// Each Notify method raises its event only when there are subscribers, so callers need no
        /// null check. This one passes the skin name chosen in cboSkin.
        /// </summary>
        public delegate void NotifySkinChanged__delegate(string Skin);
        public event NotifySkinChanged__delegate eSkinChanged;
        private void NotifySkinChanged(string Skin)
        {
            if (eSkinChanged != null)
                eSkinChanged(Skin);
        }

        public delegate void NotifyRefreshScreenIntervalChanged__delegate(int interval);
        public event NotifyRefreshScreenIntervalChanged__delegate eRefreshScreenIntervalChanged;
        private void NotifyRefreshScreenIntervalChanged(int interval)
        {
            if (eRefreshScreenIntervalChanged != null)
                eRefreshScreenIntervalChanged(interval);
        }

        public delegate void NotifyFontCorrectionChanged__delegate(bool val);
        public event NotifyFontCorrectionChanged__delegate eFontCorrectionChanged;
        private void NotifyFontCorrectionChanged(bool val)
        {
            if (eFontCorrectionChanged != null)
                eFontCorrectionChanged(val);
        }

        public delegate void NotifyMaxPopupChanged__delegate(int amount);
        public event NotifyMaxPopupChanged__delegate eMaxPopupChanged;
        private void NotifyMaxPopupChanged(int amount)
        {
            if (eMaxPopupChanged != null)
                eMaxPopupChanged(amount);
        }

        #endregion

        #region Constructor

        public ucAppearanceSettings()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // LoadData runs first, and the skin list is built afterwards. That is why
            // LoadDefaultFENROBEXSkins assigns the saved skin again once the rows exist.
            LoadData();
            LoadDefaultFENROBEXSkins();
        }
        /// <summary>
        /// Any skin registered with SkinManager whose name appears here is left out of the list
        /// offered in cboSkin.
        /// </summary>
        string[] DEVEXPRESS_INCLUDED_SKINS = { "Caramel", "Money Twins", "Lilian", "Black", "iMaginary", "The Asphalt World" };
        /// <summary>
        /// Replaces the designer captions with translated text. Labels that sit in front of an
        /// input get ':' appended.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            this.grpSkin.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Preferences_AppearanceSettings_Group_SkinSelection");
            this.lblSkin.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Preferences_AppearanceSettings_SkinSelection") + ':';
            this.grpRefresh.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Preferences_AppearanceSettings_Group_RefreshScreen");
            this.lblRefreshScreen.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Preferences_AppearanceSettings_RefreshScreenEvery") + ':';
            this.lblUnit.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Preferences_AppearanceSettings_RefreshUnit");
            this.lblEnableFontCorrection.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Preferences_AppearanceSettings_EnableFontCorrection");
            this.grpPopups.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Preferences_AppearanceSettings_Group_PopupSettings");
            this.lblMaxDisplayedPopups.Text= FENROBEX.Server.Common.LanguagePack.Instance.Translate("Preferences_AppearanceSettings_MaxDisplayedPopups") + ':';
        }
  /// <summary>
  /// Builds a two-column table in which both columns hold the skin name, matching the designer's
  /// ValueMember "key" and DisplayMember "value".
  /// </summary>
  private void LoadDefaultFENROBEXSkins()
        {
            DataTable dt = new DataTable();
            DataColumn dc;
            dc = new DataColumn("key", typeof(string));
            dt.Columns.Add(dc);

            dc = new DataColumn("value", typeof(string));
            dt.Columns.Add(dc);

            foreach (SkinContainer sc in SkinManager.Default.Skins)
            {
                if(!DEVEXPRESS_INCLUDED_SKINS.Contains(sc.SkinName))
                    dt.Rows.Add(new object[] { sc.SkinName, sc.SkinName });
            }
            cboSkin.Properties.DataSource = dt;

            // The saved skin is assigned only after DataSource is set, so the lookup has rows in
            // which to find it.
            cboSkin.EditValue= Properties.Settings.Default.DefaultApplicationSkin;
        }
        
        #endregion

        #region OnGetData - data must be collected in same thread

        /// <summary>
        /// Both data-fetch overrides just defer to the base. The settings are read directly in
        /// OnUILoadData rather than through its Data argument.
        /// </summary>
        protected override void OnUIBeforeGetData(Progress Progress, params object[] Parameters)
        {
            base.OnUIBeforeGetData(Progress, Parameters);
        }

        protected override object OnGetData(Progress Progress, params object[] Parameters)
        {
            return base.OnGetData(Progress, Parameters);
        }

        /// <summary>
        /// Fills every control from the stored settings, then resets the label colours and the
        /// changed-field set. This leaves the panel with no pending edits right after loading.
        /// </summary>
        protected override void OnUILoadData(Progress Progress, object Data, params object[] Parameters)
        {
            txtRefreshScreen.EditValue = Properties.Settings.Default.RefreshScreenIntervalInMilliSeconds;
            chkEnableFontCorrection.Checked = Properties.Settings.Default.EnableFontCorrection;


            cboSkin.EditValue = Properties.Settings.Default.DefaultApplicationSkin;
            // Set through Text as the string form of the stored int.
            txtMaxDisplayedPopups.Text =  Properties.Settings.Default.MaxAmountOfDisplayedPopups.ToString();



            SetLabelStatus(lblSkin, LabelStatus.Default);
            SetLabelStatus(lblRefreshScreen, LabelStatus.Default);
            SetLabelStatus(lblEnableFontCorrection, LabelStatus.Default);
            SetLabelStatus(lblMaxDisplayedPopups, LabelStatus.Default);
            ClearChangedFields();
            IsLocallyChanged = false;
        }
        /// <summary>
        /// Raises the skin, interval and font correction events with the currently stored values.
        /// For the popup limit, it resets both the control and the in-memory setting to the default
        /// declared in the settings metadata. It does not call Save.
        /// </summary>
        public void LoadDefaultValues()
        {


            NotifySkinChanged(Properties.Settings.Default.DefaultApplicationSkin);
            NotifyRefreshScreenIntervalChanged(Properties.Settings.Default.RefreshScreenIntervalInMilliSeconds);
            NotifyFontCorrectionChanged(Properties.Settings.Default.EnableFontCorrection);

            object o= Properties.Settings.Default.PropertyValues["MaxAmountOfDisplayedPopups"];
            // PropertyValues yields a SettingsPropertyValue. Its Property.DefaultValue holds the
            // declared default, which is why it goes through ToString and int.Parse before being
            // stored as an int.
            System.Configuration.SettingsPropertyValue spv = o as System.Configuration.SettingsPropertyValue;
            txtMaxDisplayedPopups.EditValue = spv.Property.DefaultValue;
            Properties.Settings.Default["MaxAmountOfDisplayedPopups"] = int.Parse(spv.Property.DefaultValue.ToString());
            SetLabelStatus(lblMaxDisplayedPopups, LabelStatus.Default);
            IsLocallyChanged = false;
        }
        #endregion

        #region OnPrepareDataForApply
        /// <summary>
        /// Returns only fields the user changed, keyed by the same strings the change handlers
        /// registered. The first three carry string values and the popup limit carries an int.
        /// </summary>
        protected override Dictionary<object, object> OnUIGetDataToApply()
        {
            ICollection<string> changedFields = GetChangedFields();
            Dictionary<object, object> res = new Dictionary<object, object>();

            int iVal;
            foreach (string fieldKey in changedFields)
            {
                switch (fieldKey)
                {
                    case "defaultSkin" :
                        // EditValue is the row's "key" column, which holds the skin name.
                        res.Add("defaultSkin", cboSkin.EditValue.ToString());
                        break;
                  
                    case "refreshScreen" :
                        res.Add("refreshScreen", txtRefreshScreen.Text);
                        break;
                    case "enableFontCorrection":
                        res.Add("enableFontCorrection", chkEnableFontCorrection.Checked.ToString());
                        break;
                    case "MaxAmountOfDisplayedPopups":
                        // This step also writes the popup setting before the apply stage. If the
                        // text does not parse, iVal is left at 0. For example, empty text stores 1
                        // in the settings but puts 0 into the result.
                        if (int.TryParse(txtMaxDisplayedPopups.Text, out iVal))
                        {
                            Properties.Settings.Default["MaxAmountOfDisplayedPopups"] = iVal;
                        }
                        else
                            Properties.Settings.Default["MaxAmountOfDisplayedPopups"] = 1;
                        res.Add("MaxAmountOfDisplayedPopups",iVal);
                        break;

                }
            }

            return res;
        }
        #endregion

        #region OnApplyData (must run in a separated thread)
        /// <summary>
        /// Runs on a worker thread. It writes each accepted entry to the settings and echoes its
        /// key into the result, and keys left out of the result are not reported as applied. A null
        /// input returns null and saves nothing.
        /// </summary>
        protected override Dictionary<object, object> OnApplyData(Dictionary<object, object> DataToApply)
        {
            if (DataToApply == null)
                return null;

            Dictionary<object, object> res = new Dictionary<object, object>();
            int IRefresh;
            int iRet;
            foreach (KeyValuePair<object, object> pair in DataToApply)
            {
                switch ((string)pair.Key)
                {
                    case "defaultSkin":
                        Properties.Settings.Default["DefaultApplicationSkin"]= pair.Value;
                        res.Add(pair.Key, pair.Value);
                        break;

                    case "refreshScreen":
                        // The text is parsed as an int, and text that is not an integer makes
                        // int.Parse throw. Values below 250 are neither stored nor returned. For
                        // example, "100" is dropped and "500" is stored as 500.
                        IRefresh = int.Parse(pair.Value.ToString());
                        if (IRefresh>= 250)
                        {
                            Properties.Settings.Default["RefreshScreenIntervalInMilliSeconds"]= int.Parse((string)pair.Value);
                            res.Add(pair.Key, pair.Value);
                        }
                        break;
                    case "enableFontCorrection":
                        // Stores the checkbox's bool directly instead of the "True"/"False" string
                        // carried in pair.Value.
                        Properties.Settings.Default["EnableFontCorrection"] = chkEnableFontCorrection.Checked;
                        res.Add(pair.Key, pair.Value);
                        break;

                    case "MaxAmountOfDisplayedPopups":
                        // Parses the control text again. If it does not parse, the key is omitted
                        // from the result.
                        if (int.TryParse(txtMaxDisplayedPopups.Text, out iRet))
                        {
                            Properties.Settings.Default["MaxAmountOfDisplayedPopups"] = iRet;
                            res.Add(pair.Key, pair.Value);
                        }
                        break;
                }
            }
            // A single Save after the loop persists every entry accepted in this pass together.
            Properties.Settings.Default.Save();
            return res;
        }

        #endregion

        #region OnUpdateApplyResults (bring back results on UI main thread)
        /// <summary>
        /// Runs back on the UI thread. For each applied key, it marks the field's label as applied
        /// and notifies listeners with the value currently shown in the control.
        /// </summary>
        protected override void OnUIUpdateApplyResults(List<object> AppliedOk, List<object> Errors)
        {
            foreach (string KeyApply in AppliedOk)
            {
                int val;
                switch (KeyApply)
                {
                    case "defaultSkin":
                        SetFielApplied("defaultSkin", lblSkin);
                       
                        NotifySkinChanged(cboSkin.EditValue.ToString());
                        break;
                    case "refreshScreen":
                        SetFielApplied("refreshScreen", lblRefreshScreen);
                        NotifyRefreshScreenIntervalChanged((int)txtRefreshScreen.EditValue);
                        break;
                    case "enableFontCorrection":
                        SetFielApplied("enableFontCorrection", lblEnableFontCorrection);
                        NotifyFontCorrectionChanged(chkEnableFontCorrection.Checked);
                        break;
                    case "MaxAmountOfDisplayedPopups":
                        SetFielApplied("MaxAmountOfDisplayedPopups", lblMaxDisplayedPopups);
                        // The event is raised only when the text still parses as an integer.
                        if (int.TryParse(txtMaxDisplayedPopups.Text, out val))
                        {
                            NotifyMaxPopupChanged(val);
                        }
                        break;


                }
            }
            // Only a refreshScreen error changes the display, turning its label to the error
            // status. Errors for other keys are ignored.
            foreach (string KeyError in Errors)
            {
                switch (KeyError)
                {
                    case "refreshScreen":
                        SetLabelStatus(lblRefreshScreen, LabelStatus.Error);
                        break;
                }
            }
        }

        #endregion

        #region Managing changes in controls in panels
        /// <summary>
        /// The IsLoadingData guard stops values set while loading from being recorded as user
        /// edits. The key passed here is what GetChangedFields later returns to OnUIGetDataToApply.
        /// </summary>
        private void txtMaxDisplayedPopups_EditValueChanged(object sender, EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            SetFieldChanged("MaxAmountOfDisplayedPopups", lblMaxDisplayedPopups);
        }
        /// <summary>
        /// Registers the "defaultSkin" key, which the collect, apply and results steps all switch
        /// on.
        /// </summary>
        private void cboSkin_EditValueChanged(object sender, EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            SetFieldChanged("defaultSkin", lblSkin);
        }
        /// <summary>
        /// Any edit marks the field, even one that apply will later drop for being under 250.
        /// </summary>
        private void txtRefreshScreen_EditValueChanged(object sender, EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            SetFieldChanged("refreshScreen", lblRefreshScreen);
        }
        /// <summary>
        /// Registers "enableFontCorrection". The checkbox state itself is read again in
        /// OnApplyData.
        /// </summary>
        private void chkEnableFontCorrection_CheckedChanged(object sender, EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            SetFieldChanged("enableFontCorrection", lblEnableFontCorrection);
        }
        #endregion

    }
}
