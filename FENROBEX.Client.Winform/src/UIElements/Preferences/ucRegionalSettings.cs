/*
 * Preferences page for the application language and the GMT offset. The offset comes either from
 * the system clock or from hour and minute lookups. OnUIBeforeGetData must run before
 * OnUILoadData, because it fills the language and offset lists whose values OnUILoadData then
 * selects. User edits mark fields through SetFieldChanged. OnUIGetDataToApply turns those fields
 * into a key/value dictionary, OnApplyData writes it to Settings.Default and saves it, and
 * OnUIUpdateApplyResults marks the labels applied and raises eAppTimeHasChanged. _GMTTicks is the
 * shared state: it holds the offset currently on screen, and that is the value applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using static FENROBEX.Server.Common.LanguagePack;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.Properties;
using FENROBEX.Server.Common;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace FENROBEX.Client.Winform.UIElements.Preferences
{
    public partial class ucRegionalSettings : ucPrefConfigBase
    {
        /// <summary>
        /// With a 1000 ms interval the tick runs about once a second, so ClockTimer_Tick can catch
        /// the moment the seconds reach zero.
        /// </summary>
        private const int DEFAULT_TIMER_INTERVAL = 1000;
        private System.Windows.Forms.Timer _ClockTimer;
        /// <summary>
        /// Offset in ticks, written by SetUserDefinedTime, rbSystemTime_CheckedChanged and
        /// OnUILoadData and sent as text by OnUIGetDataToApply; for example +05:30 is 5.5 ×
        /// 36,000,000,000 = 198,000,000,000 ticks.
        /// </summary>
        private long _GMTTicks;

        public ucRegionalSettings()
        {
            InitializeComponent();
            // A Windows Forms timer, so its Tick is raised on the thread that runs this control's
            // message loop; it starts here and keeps running for the control's lifetime.
            _ClockTimer = new Timer();
            _ClockTimer.Interval = DEFAULT_TIMER_INTERVAL;
            _ClockTimer.Tick += new EventHandler(ClockTimer_Tick);
            _ClockTimer.Start();
        }

        /// <summary>
        /// Builds the offset from the two lookups, giving the minutes the hour's sign: "-03" and
        /// "30" become TimeSpan(-3, -30, 0), that is -3:30. Any null or empty selection leaves
        /// everything unchanged.
        /// </summary>
        private void SetUserDefinedTime()
        {
            if (cmbGMTHours.EditValue == null || cmbGMTMins.EditValue == null)
                return;
            string sGMTHours = cmbGMTHours.EditValue.ToString();
            string sGMTMins = cmbGMTMins.EditValue.ToString();
            if (string.IsNullOrEmpty(sGMTHours) || string.IsNullOrEmpty(sGMTMins))
                return;
            // The lookup values come from FillGMTList, so they are digits with at most a leading
            // minus, which Convert.ToInt32 parses.
            int iGMTMins = Convert.ToInt32(sGMTMins);
            if (sGMTHours.StartsWith("-"))
                iGMTMins = -iGMTMins;
            TimeSpan ts = new TimeSpan(Convert.ToInt32(sGMTHours), iGMTMins, 0);
            _GMTTicks = ts.Ticks;
            txtTime.Text = Globals.CalculateCurrentTime(ts).TimeOfDay.ToString();
            // A positive offset needs an explicit "+" because its hour text has no sign, while a
            // negative hour text already starts with "-". A zero offset shows as "GMT 00:00".
            if (_GMTTicks > 0)
                lblCurrentGMT.Text = "GMT +" + cmbGMTHours.EditValue.ToString() + ":" + cmbGMTMins.EditValue.ToString();
            else
                lblCurrentGMT.Text = "GMT " + cmbGMTHours.EditValue.ToString() + ":" + cmbGMTMins.EditValue.ToString();
            // Values set by code while loading are not user edits, so they must not mark the field
            // as changed.
            if (IsLoadingData)
            {
                return;
            }
            SetFieldChanged("GMTOffset", lblCurrentGMT);
        }


        /// <summary>
        /// Compares only hour and minute of local time with the time derived from the saved offset;
        /// seconds are ignored.
        /// </summary>
        private bool IsPrefTimeEqualToSysTime()
        {
            bool bEqual = false;
            DateTime dSystemTime = DateTime.Now;
            DateTime dPrefTime = Globals.CalculateCurrentTime(TimeSpan.FromTicks(Settings.Default.GMTOffset));
            if ((dSystemTime.Hour == dPrefTime.Hour) && (dSystemTime.Minute == dPrefTime.Minute))
                bEqual = true;
            return bEqual;
        }


        /// <summary>
        /// Emits one entry per changed field, using the same keys that were passed to
        /// SetFieldChanged; unknown keys are dropped.
        /// </summary>
        protected override Dictionary<object, object> OnUIGetDataToApply()
        {
            ICollection<string> lstChangedFields = GetChangedFields();
            Dictionary<object, object> dictDataToApply = new Dictionary<object, object>();
            foreach (string str in lstChangedFields)
            {
                switch (str)
                {
                    case "language":
                        // EditValue is the lookup's Key column, the enum's integer value; as text
                        // it still parses in OnApplyData, because Enum.Parse accepts numeric
                        // strings.
                        dictDataToApply.Add("language", cmbLanguage.EditValue.ToString());
                        break;
                    case "GMTOffset":
                        //GMT OFFSET TAKEN FROM GLOBAL VARIABLE SINCE THERE ARE NO CONTROLS THAT REGISTER THIS VALUE
                        dictDataToApply.Add("GMTOffset", _GMTTicks.ToString());
                        break;
                }
            }
            return dictDataToApply;
        }

        /// <summary>
        /// Writes each entry into Settings.Default and saves once at the end. A null input returns
        /// null without saving. The returned dictionary is the same instance that was passed in.
        /// </summary>
        protected override Dictionary<object, object> OnApplyData(Dictionary<object, object> DataToApply)
        {
            Dictionary<object, object> dToApply = DataToApply;
            if (dToApply == null) return null;
            Language lang;
            foreach (KeyValuePair<object, object> KeyValue in dToApply)
            {
                try
                {
                    switch ((string)KeyValue.Key)
                    {
                        case "language":
                            // A numeric string that names no defined member still yields an enum
                            // value here rather than an exception.
                            lang = (Language)Enum.Parse(typeof(Language), KeyValue.Value.ToString());
                            // Stored as the enum name, which OnUILoadData parses back on the next
                            // load.
                            Settings.Default["Language"] = lang.ToString();
                            LanguageManager.SetDefaultLanguage(lang);
                            NotifyLanguageChanged(lang);
                            break;
                        case "GMTOffset":
                            Settings.Default["GMTOffset"] = Convert.ToInt64(KeyValue.Value);
                            // IsSystemTime decides whether the next OnUILoadData replaces the
                            // saved offset with the system's.
                            if (rbSystemTime.Checked)
                                Settings.Default["IsSystemTime"] = true;
                            else
                                Settings.Default["IsSystemTime"] = false;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one key is only logged, so the remaining keys are still applied
                    // and saved.
                    Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Failing to change parameter " + (string)KeyValue.Key, ex, "system");
                }
            }
            Settings.Default.Save();
            // dToApply refers to DataToApply, so this removal is visible in the returned
            // dictionary.
            if (!Globals.IsCustomLanguage)
            {
                dToApply.Remove("CustomLanguage");
            }
            return DataToApply;
        }

        /// <summary>
        /// Each applied key is cast to string, so the lists must hold field-name strings. The
        /// time-changed event is raised with true on every call, even when only the language, or
        /// nothing, was applied.
        /// </summary>
        protected override void OnUIUpdateApplyResults(List<object> AppliedOk, List<object> Errors)
        {
            foreach (string key in AppliedOk)
            {
                switch (key)
                {
                    case "language":
                        SetFielApplied("language", lblSelectLanguage);
                        break;
                    case "GMTOffset":
                        SetFielApplied("GMTOffset", lblCurrentGMT);
                        break;

                }
            }
            NotifyAppTimeHasChanged(true);
            
        }

        /// <summary>
        /// The offset is cleared before LoadData so that the value shown comes from this load
        /// rather than from an earlier one.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _GMTTicks = 0;
            LoadData();
        }

        /// <summary>
        /// Replaces the designer captions with translated text; the ":" suffix is appended here
        /// rather than kept in the translation.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            grpLanguage.Text = LanguagePack.Instance.Translate("Preferences_RegionalSettings_Group_Language");
            lblSelectLanguage.Text = LanguagePack.Instance.Translate("Preferences_RegionalSettings_SelectLanguage") + ":";
            grpTimeSettings.Text = LanguagePack.Instance.Translate("Preferences_RegionalSettings_Group_TimeSettings");
            lblCurrentTime.Text = LanguagePack.Instance.Translate("Preferences_RegionalSettings_CurrentTime") + ":";
            rbUserDefinedTime.Text = LanguagePack.Instance.Translate("Preferences_RegionalSettings_RadioButton_UserTime");
            rbSystemTime.Text = LanguagePack.Instance.Translate("Preferences_RegionalSettings_RadioButton_SystemTime");

        }

        /// <summary>
        /// The lookup gets a hidden Key column and a visible Language column, and the designer's
        /// SortColumnIndex of 1 points at Language. DesignLanguage is skipped in the loop and
        /// appended once after the others, so it appears exactly once.
        /// </summary>
        protected override void OnUIBeforeGetData(Progress Progress, params object[] Parameters)
        {
            LookUpColumnInfo fieldConn = new LookUpColumnInfo("Key", "Key");
            fieldConn.Visible = false;
            cmbLanguage.Properties.Columns.Add(fieldConn);
            fieldConn = new LookUpColumnInfo("Language", "Language");
            cmbLanguage.Properties.Columns.Add(fieldConn);
            
            DataTable dtLangs = new DataTable("LanguagesTable");
            DataColumn dtLangKeys = new DataColumn("Key", typeof(int));            
            DataColumn dtLangValues = new DataColumn("Language", typeof(string));
            dtLangs.Columns.Add(dtLangKeys);
            dtLangs.Columns.Add(dtLangValues);
            
            List<Language> langs = LanguageManager.GetLoadedLanguages;
            foreach (Language lang in langs)
            {
                if (lang == Language.DesignLanguage)
                    continue;
                // The row's Key holds the enum value, matching the integer EditValue that
                // OnUILoadData assigns.
                dtLangs.Rows.Add(lang, ConvertLanguageEnumeration(lang));
            }
            // Design language
            dtLangs.Rows.Add((int)Language.DesignLanguage, ConvertLanguageEnumeration(Language.DesignLanguage));
            cmbLanguage.Properties.DataSource = dtLangs;
            cmbLanguage.Properties.DisplayMember = "Language";
            cmbLanguage.Properties.ValueMember = "Key";

            // The hour and minute lists must exist before OnUILoadData sets their EditValue.
            FillGMTList();
            
        }
        protected override object OnGetData(Progress Progress, params object[] Parameters)
        {           
                return base.OnGetData(Progress, Parameters);           
        }
        /// <summary>
        /// A language setting that fails to parse is ignored and leaves the lookup empty. With
        /// IsSystemTime set, the saved offset is replaced by the current system offset and saved at
        /// once. The hour and minute lookups, however, take _GMTTicks as it was read before that
        /// replacement.
        /// </summary>
        protected override void OnUILoadData(Progress Progress, object Data, params object[] Parameters)
        {
            string sLang = Settings.Default.Language;
            Language lang;
            try
            {
                lang = (Language)Enum.Parse(typeof(Language), sLang);
                cmbLanguage.EditValue = (int)lang;
                SetLabelStatus(lblSelectLanguage, LabelStatus.Default);
            }
            catch { }

            _GMTTicks = Settings.Default.GMTOffset;
            if (Settings.Default.IsSystemTime)
            {
                
                Settings.Default["GMTOffset"] = Globals.GetSystemGMTOffset().Ticks;
                rbSystemTime.Checked = true;
                rbUserDefinedTime.Checked = false;
                cmbGMTHours.Enabled = false;
                cmbGMTMins.Enabled = false;
                Settings.Default.Save();
            }
            else
            {
                rbSystemTime.Checked = false;
                rbUserDefinedTime.Checked = true;
            }
            string sGMTTimeSpan = Globals.ConvertTimeSpanToGMTFormat(TimeSpan.FromTicks(Settings.Default.GMTOffset));
            
            lblCurrentGMT.Text = "GMT " + sGMTTimeSpan;
            txtTime.Text = Globals.CalculateCurrentTime(TimeSpan.FromTicks(Settings.Default.GMTOffset)).TimeOfDay.ToString();
            TimeSpan timeGMTTimespan = new TimeSpan(_GMTTicks);
            // D2 keeps the sign, so -5 gives "-05" and matches the list rows. Minutes use the
            // absolute value because the sign lives in the hour: -5:30 gives "-05" and "30".
            cmbGMTHours.EditValue = timeGMTTimespan.Hours.ToString("D2");
            cmbGMTMins.EditValue = Math.Abs(timeGMTTimespan.Minutes).ToString("D2");
            SetLabelStatus(lblCurrentGMT, LabelStatus.Default);
            // Setting the lookups above can fire their change handlers, so pending changes are
            // cleared afterwards so that a load does not start out as modified.
            ClearChangedFields();
            IsLocallyChanged = false;
        }

        /// <summary>
        /// Hours run from -12 to -01, then 00 to 13, which is 25 rows; minutes run from 00 to 59.
        /// Every text matches what SetUserDefinedTime and OnUILoadData expect.
        /// </summary>
        private void FillGMTList()
        {
            DataTable dtGMT = new DataTable();           
            DataColumn dtHours = new DataColumn("GMTHours");
            dtGMT.Columns.Add(dtHours);
            // Rows.Add copies the array's value into a new row, so reusing one array does not link
            // the rows.
            string[] hours = new string[1];
            for (int i = 12; i > 0; i--)
            {
                hours[0] = "-" + i.ToString("D2");
                dtGMT.Rows.Add(hours);
            }
            for (int i = 0; i < 14; i++)
            {
                // For 0 this yields "00", the same text D2 would give.
                if (i == 0)
                    hours[0] = "0" + i.ToString();
                else
                    hours[0] = i.ToString("D2");
                dtGMT.Rows.Add(hours);
            }
            cmbGMTHours.Properties.DataSource = dtGMT;
            DataTable dtGMTMins = new DataTable();
            DataColumn dtMins = new DataColumn("GMTMins");
            dtGMTMins.Columns.Add(dtMins);
            for (int i = 0; i < 60; i++)
            {
                hours[0] = i.ToString("D2");
                dtGMTMins.Rows.Add(hours);
            }
            cmbGMTMins.Properties.DataSource = dtGMTMins;
        }

        /// <summary>
        /// Display text is the native name followed by the English name in brackets; any language
        /// not listed falls back to its enum name.
        /// </summary>
        private string ConvertLanguageEnumeration(Language lang)
        {
            string sLang = string.Empty;
            switch (lang)
            {
                case Language.English:
                    sLang = "English (English US)";
                    break;
                case Language.French:
                    sLang = "français (French)";
                    break;
                case Language.German:
                    sLang = "Deutsch (German)";
                    break;
                case Language.Russian:
                    sLang = "русский язык (Russian)";
                    break;
                case Language.Spanish:
                    sLang = "Español (Spanish)";
                    break;
                case Language.ChineseSimplified:
                    sLang = "正体字 (Simplified Chinese)";
                    break;
                case Language.ChineseTraditional:
                    sLang = "正體字 (Traditional Chinese)";
                    break;
                case Language.Swedish:
                    sLang = "Svenska (Swedish)";
                    break;
                case Language.Polish:
                    sLang = "polszczyzna (Polish)";
                    break;
                case Language.Japanese:
                    sLang = "日本語 (Japanese)";
                    break;
                case Language.Hebrew:
                    sLang = "עברית (Hebrew)";
                    break;
                case Language.Bulgarian:
                    sLang = "български език (Bulgarian)";
                    break;
                case Language.Portuguese:
                    sLang = "português (Portuguese)";
                    break;
                default:
                    sLang = lang.ToString();
                    break;
            }
            return sLang;
        }

        private void ClockTimer_Tick(object sender, EventArgs e)
        {            
            // Acts only in the tick whose local seconds are zero, so the displayed time refreshes
            // once per minute.
            if (DateTime.Now.TimeOfDay.Seconds == 0)
            {
                MinuteChanged();
                this._ClockTimer.Start();
            }
        }


        private delegate void OnMinuteChanged__delegate();
        /// <summary>
        /// Runs OnMinuteChanged on the control's thread, invoking through the delegate when called
        /// from another thread.
        /// </summary>
        private void MinuteChanged()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new OnMinuteChanged__delegate(OnMinuteChanged));
                return;
            }
            this.OnMinuteChanged();
        }
        private void OnMinuteChanged()
        {            
            DateTime dTime = Globals.GetCurrentTimeWithCorrectOffset();
            // Hour without padding and minutes as D2, so 09:05 shows as "9:05".
            txtTime.Text = dTime.Hour + ":" + dTime.Minute.ToString("D2");
        }

        #region Delegates


        public delegate void AppTimeHasChangedHandler(object sender, Boolean AppTimeHasChanged);
        public event AppTimeHasChangedHandler eAppTimeHasChanged;
        /// <summary>
        /// Raised only when a handler is attached; OnUIUpdateApplyResults is the caller shown.
        /// </summary>
        protected void NotifyAppTimeHasChanged(Boolean AppTimeHasChanged)
        {
            if (eAppTimeHasChanged != null)
            {
                eAppTimeHasChanged(this, AppTimeHasChanged);
            }
        }

        public delegate void NotifyLanguageChangedHandler(object sender, Language lang);
        public event NotifyLanguageChangedHandler eLanguageChanged;
        /// <summary>
        /// Raised from OnApplyData after the language has been stored and set as the default.
        /// </summary>
        protected void NotifyLanguageChanged(Language lang)
        {
            if (eLanguageChanged != null)
            {
                eLanguageChanged(this, lang);
            }
        }

        #endregion

        #region Controls events

        /// <summary>
        /// Only user edits mark the language changed; loading skips this.
        /// </summary>
        private void cmbLanguage_ValueChanged(object sender, EventArgs e)
        {
            if (IsLoadingData)
            {
                return;
            }
            SetFieldChanged("language", lblSelectLanguage);
        }

        /// <summary>
        /// Acts only when this button becomes checked; unchecking is handled by
        /// rbUserDefinedTime_CheckedChanged.
        /// </summary>
        private void rbSystemTime_CheckedChanged(object sender, EventArgs e)
        {
            if (rbSystemTime.Checked)
            {
                cmbGMTHours.Enabled = false;
                cmbGMTMins.Enabled = false;
                DateTime dateNow = DateTime.Now;
                DateTime dtNowInUTC = dateNow.ToUniversalTime();
                // The system offset is local ticks minus UTC ticks: at local 14:00 with UTC 12:00
                // that is 72,000,000,000 ticks, shown as +2 hours.
                TimeSpan tsUTC = new TimeSpan(dateNow.Ticks - dtNowInUTC.Ticks);
                _GMTTicks = tsUTC.Ticks;
                lblCurrentGMT.Text = "GMT " + Globals.ConvertTimeSpanToGMTFormat(tsUTC);
                txtTime.Text = Globals.CalculateCurrentTime(tsUTC).TimeOfDay.ToString();
                if (IsLoadingData)
                {
                    return;
                }
                SetFieldChanged("GMTOffset", lblCurrentGMT);
            }
        }

        /// <summary>
        /// Re-enables the lookups and recomputes _GMTTicks from them, replacing the system offset
        /// computed earlier.
        /// </summary>
        private void rbUserDefinedTime_CheckedChanged(object sender, EventArgs e)
        {
            if (rbUserDefinedTime.Checked)
            {
                cmbGMTHours.Enabled = true;
                cmbGMTMins.Enabled = true;
                SetUserDefinedTime();
            }
        }

        private void cmbGMTHours_ValueChanged(object sender, EventArgs e)
        {
            SetUserDefinedTime();
        }

        private void cmbGMTMins_ValueChanged(object sender, EventArgs e)
        {
            SetUserDefinedTime();
        }

        /// <summary>
        /// Sets the drop-down height to the row count so every language is shown without scrolling;
        /// nothing is done until a data source exists.
        /// </summary>
        private void cmbLanguage_QueryPopUp(object sender, CancelEventArgs e)
        {
            LookUpEdit cmbLanguage = sender as LookUpEdit;
            if (((DataTable)cmbLanguage.Properties.DataSource) == null)
                return;
            cmbLanguage.Properties.DropDownRows = ((DataTable)cmbLanguage.Properties.DataSource).Rows.Count;
        }
        /// <summary>
        /// Shared by the hour and minute lookups; the 25 hour rows or 60 minute rows all show in
        /// the drop-down.
        /// </summary>
        private void cmbGMT_QueryPopUp(object sender, CancelEventArgs e)
        {
            LookUpEdit edit = sender as LookUpEdit;
            if (((DataTable)edit.Properties.DataSource) == null)
                return;
            edit.Properties.DropDownRows = ((DataTable)edit.Properties.DataSource).Rows.Count;
        }

        #endregion

        private delegate void SetField__delegate(string field, Control control);
        /// <summary>
        /// Calls SetFielApplied on the control's thread, invoking with the arguments packed into an
        /// array when called from another thread.
        /// </summary>
        private void SetField(string field, Control control)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SetField__delegate(SetField__thread), new object[] { field, control });
                return;
            }
            SetField__thread(field, control);
        }
        private void SetField__thread(string field, Control control)
        {
            SetFielApplied(field, control);
        }
    }
}
