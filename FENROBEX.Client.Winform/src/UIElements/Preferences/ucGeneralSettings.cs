/*
 * Shows two on/off application settings, minimize to tray and hide splash screen, plus a button
 * that restores defaults. Ticking a box records a changed field under a lowercase key such as
 * "minimizeToSystemTray". OnUIGetDataToApply turns those keys into key/value pairs, OnApplyData
 * writes them into the application Settings and saves, and OnUIUpdateApplyResults marks the
 * matching labels as applied. The same key strings must match in the change handlers and in all
 * three methods. The reset button asks for confirmation, resets Settings and raises
 * eRestToDefaultEnabled.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Preferences
{
    public partial class ucGeneralSettings : ucPrefConfigBase
    {
        #region Constructors

        public ucGeneralSettings() {
            InitializeComponent();
        }

        #endregion

        #region UI Events

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            LoadData();
        }

        /// <summary>
        /// Cambia el idioma de la interfaz a los msg en el lenguaje seleccionado.
        /// </summary>
        protected override void OnUILoadLanguage() {
            base.OnUILoadLanguage();

            grpGeneral.Text = LanguagePack.Instance.Translate("Preferences_GeneralSettings_Group_General");
            // The colon is added after translation, so the translated text does not need to
            // include it.
            lblDefaultSettings.Text = LanguagePack.Instance.Translate("Preferences_GeneralSettings_DefaultSettings") + ":";
            cmdDefaultSettings.Text = LanguagePack.Instance.Translate("Preferences_GeneralSettings_Cmd_Load");
            lblMinimizeToTray.Text = LanguagePack.Instance.Translate("Preferences_GeneralSettings_MinimizeToSystemTray");
            lblHideSplashScreen.Text = LanguagePack.Instance.Translate("Preferences_GeneralSettings_HideSplashScreen");
        }

        /// <summary>
        /// Se encarga de cargar los datos en la interfaz.
        /// </summary>
        /// <param name="Data">La info que nos ha sido pasada por GetData.</param>
        protected override void OnUILoadData(Progress Progress, object Data, params object[] Parameters) {
            
            // Values come straight from the saved Settings; the Data argument is not used.
            chkMinimizeToTray.Checked = global::FENROBEX.Client.Winform.Properties.Settings.Default.MinimizeToSystemTray;
            chkHideSplashScreen.Checked = global::FENROBEX.Client.Winform.Properties.Settings.Default.HideSplashScreen;

            SetLabelStatus(lblMinimizeToTray, LabelStatus.Default);
            SetLabelStatus(lblHideSplashScreen, LabelStatus.Default);

            // Labels go back to Default and the changed-field list is cleared after the boxes are
            // set, so loading leaves no pending edits.
            ClearChangedFields();

            // Indica que los datos no local han cambiado.
            IsLocallyChanged = false;
        }

        /// <summary>
        /// Only fields recorded by SetFieldChanged are sent. Values are booleans as strings, so a
        /// ticked box gives "True", which OnApplyData turns back with Convert.ToBoolean. Unknown
        /// keys hit the default case and are left out.
        /// </summary>
        protected override Dictionary<Object, Object> OnUIGetDataToApply() {
            var fieldsChanged = GetChangedFields();
            var dataToApply = new Dictionary<Object, Object>();

            foreach (var fieldChanged in fieldsChanged) {
                switch (fieldChanged) {
                    case "minimizeToSystemTray":
                        dataToApply.Add("minimizeToSystemTray", chkMinimizeToTray.Checked.ToString());
                        break;
                    case "hideSplashScreen":
                        dataToApply.Add("hideSplashScreen", chkHideSplashScreen.Checked.ToString());
                        break;
                    default:
                        break;
                }
            }

            return dataToApply;
        }

        #endregion

        #region Data Events

        protected override void OnUIBeforeGetData(Progress Progress, params Object[] Parameters) { }

        /// <summary>
        /// OBTIENE LA INFORMACIÓN QUE SE VA A CARGAR EN LA INTERFAZ y RETORNA EL OBJETO.
        /// </summary>
        protected override object OnGetData(Progress progress, params object[] parameters) {

            // The base result is passed through, but OnUILoadData reads Settings directly instead.
            return base.OnGetData(progress, parameters);
        }

        protected override Dictionary<Object, Object> OnApplyData(Dictionary<Object, Object> DataToApply) {

            var dataToApply = DataToApply;
            // A null input returns null before Save is reached.
            if (dataToApply == null)
                return null;

            foreach (var item in dataToApply) {
                
                // Every key is cast to String, so keys must be strings.
                switch ((String)item.Key) {

                    case "minimizeToSystemTray":
                        try {
                            // If Convert.ToBoolean cannot parse the value, for example "yes", the
                            // exception is swallowed and the setting keeps its old value. The key
                            // still appears in the returned dictionary.
                            global::FENROBEX.Client.Winform.Properties.Settings.Default["MinimizeToSystemTray"] = Convert.ToBoolean(item.Value);
                        }
                        catch { }
                        break;
                    case "hideSplashScreen":
                        try {
                            global::FENROBEX.Client.Winform.Properties.Settings.Default["HideSplashScreen"] = Convert.ToBoolean(item.Value);
                        }
                        catch { }
                        break;
                }
            }

            // Save runs once after the loop, even when no key matched.
            global::FENROBEX.Client.Winform.Properties.Settings.Default.Save();

            // The input dictionary is returned as it came in, including keys whose conversion
            // failed.
            return DataToApply;
        }

        /// <summary>
        /// Errors is not read here; only keys in AppliedOk change a label.
        /// </summary>
        protected override void OnUIUpdateApplyResults(List<Object> AppliedOk, List<Object> Errors) {
            foreach (var item in AppliedOk) {
                switch ((String)item) {
                    case "minimizeToSystemTray":
                        SetFielApplied("minimizeToSystemTray", lblMinimizeToTray);
                        break;
                    case "hideSplashScreen":
                        SetFielApplied("hideSplashScreen", lblHideSplashScreen);
                        break;
                }
            }
        }

        #endregion

        public override void DisableButtons() {
            cmdDefaultSettings.Enabled = false;
        }

        public override void EnableButtons() {
            cmdDefaultSettings.Enabled = true;
        }

        private void cmdDefaultSettings_Click(object sender, EventArgs e) {

            // Button2 (No) is the default, so pressing Enter does not reset anything.
            var result = MessageBox.Show(this, LanguagePack.Instance.Translate("Preferences_GeneralSettings_Msg_Confirmation"),
                                         string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (result == System.Windows.Forms.DialogResult.No)
                return;
            // The boxes are not reloaded here; subscribers to eRestToDefaultEnabled can react to
            // the reset.
            global::FENROBEX.Client.Winform.Properties.Settings.Default.Reset();
            NotifyRestToDefaultEnabled();
        }

        private void chkMinimizeToTray_CheckedChanged(object sender, EventArgs e) {
            // Changes made while data is loading are not recorded as user edits.
            if (IsLoadingData)
                return;

            SetFieldChanged("minimizeToSystemTray", lblMinimizeToTray);
        }

        private void chkHideSplashScreen_CheckedChanged(object sender, EventArgs e) {
            if (IsLoadingData)
                return;

            SetFieldChanged("hideSplashScreen", lblHideSplashScreen);
        }

        public delegate void NotifyRestToDefaultEnabled__delegate();
        public event NotifyRestToDefaultEnabled__delegate eRestToDefaultEnabled;
        /// <summary>
        /// The null check means no call is made when nothing has subscribed.
        /// </summary>
        private void NotifyRestToDefaultEnabled() {
            if (eRestToDefaultEnabled != null)
                eRestToDefaultEnabled();
        }
    }
}
