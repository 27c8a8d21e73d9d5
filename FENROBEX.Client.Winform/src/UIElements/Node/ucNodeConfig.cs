/*
 * A tabbed user control for configuring one node: its name, description and GMT offset; the device
 * connection; the download schedule; directory size limits; database retention; and
 * data-processing options. The constructor builds the controls, forces most data-processing check
 * boxes into a disabled, unchecked state, shows the lab-mode controls only when
 * Globals.IsUnofficialMode is true, and then calls SetControlsMultiFlag. OnUILoadLanguage
 * overrides the base class hook. It fills every caption from LanguagePack and rebuilds the lookup
 * lists for download mode, FTP protocol and download direction. SetSelectedTab lets callers switch
 * pages by tab name through the base class.
 */
using FENROBEX.Server.Common;
using System.Data;

namespace FENROBEX.Client.Winform.UIElements.Node
{
    public partial class ucNodeConfig : ucComponentConfigBase
    {
        #region Controls
        /// <summary>
        /// Windows Forms designer container for the non-visual components this control owns.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Context menu for picking a preset time span; its five items, from last year down to last
        /// hour, follow.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip cmTimeRange;
        private System.Windows.Forms.ToolStripMenuItem lastYearToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lastMonthToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lastWeekToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lastDayToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lastHourToolStripMenuItem;
        /// <summary>
        /// Database tab holding retention limits by age and by size and the automatic truncation
        /// switch; its title comes from the NodeDatabase_Tab_AutomaticOperations key.
        /// </summary>
        private DevExpress.XtraTab.XtraTabPage tabDatabase;
        private DevExpress.XtraEditors.GroupControl grpAutomaticOperations;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel9;
        /// <summary>
        /// Retention limits entered as numbers; the unit shown beside each comes from a translated
        /// units label, not from the editor itself.
        /// </summary>
        private DevExpress.XtraEditors.SpinEdit txtDataMaxTimeInDatabase;
        private DevExpress.XtraEditors.SpinEdit txtDataMaxSizeInDatabase;
        /// <summary>
        /// Check boxes on this tab take no caption of their own; the neighbouring label carries the
        /// translated text.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit chkAllowTruncateDataAutomatically;
        private DevExpress.XtraEditors.LabelControl lblAllowTruncateDataAutomatically;
        private DevExpress.XtraEditors.CheckEdit chkLimitDataSizeInDatabase;
        private DevExpress.XtraEditors.LabelControl lblLimitDataSizeInDatabaseUnits;
        private DevExpress.XtraEditors.CheckEdit chkLimitDataTimeInDatabase;
        private DevExpress.XtraEditors.LabelControl lblLimitDataTimeInDatabaseUnits;
        private DevExpress.XtraEditors.LabelControl lblLimitDataTimeInDatabase;
        private DevExpress.XtraEditors.LabelControl lblLimitDataSizeInDatabase;
        /// <summary>
        /// Folders tab with size limits for the incoming directory, the bad-PQZIP directory and the
        /// backup PQZIP directory.
        /// </summary>
        private DevExpress.XtraTab.XtraTabPage tabFolders;
        private DevExpress.XtraEditors.GroupControl grpDirectories;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
        /// <summary>
        /// Size limits for the bad-PQZIP and incoming directories; their unit labels are filled
        /// from translated keys in OnUILoadLanguage.
        /// </summary>
        private DevExpress.XtraEditors.SpinEdit txtBadPQZIPsDirectoryFileSizeLimit;
        private DevExpress.XtraEditors.SpinEdit txtIncomingDirectorySizeLimit;
        private DevExpress.XtraEditors.LabelControl lblPQZIPDirectoryMaxSizeUnits;
        private DevExpress.XtraEditors.LabelControl lblBadPQZIPDirectoryFileSizeLimitUnits;
        private DevExpress.XtraEditors.LabelControl lblIncomingDirectorySizeLimit;
        private DevExpress.XtraEditors.LabelControl lblIncomingDirectorySizeLimitUnits;
        private DevExpress.XtraEditors.LabelControl lblLimitBackupPQZIPs;
        private DevExpress.XtraEditors.LabelControl lblBadPQZIPsDirectoryFileSizeLimit;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel8;
        /// <summary>
        /// Maximum size of the backup PQZIP directory, shown next to the check box that turns
        /// backups on.
        /// </summary>
        private DevExpress.XtraEditors.SpinEdit txtBackupPQZIPsDirectoryMaxSize;
        private DevExpress.XtraEditors.CheckEdit chkIsBackupPQZIPsEnabled;
        /// <summary>
        /// Schedule tab: polling interval, download mode and direction, optional date range, daily
        /// time window and week-day selection.
        /// </summary>
        private DevExpress.XtraTab.XtraTabPage tabSchedule;
        private DevExpress.XtraEditors.GroupControl grpSchedule;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        /// <summary>
        /// Week-day selector for the download schedule; OnUILoadLanguage asks it to translate its
        /// own text through TranslateWeek.
        /// </summary>
        private FENROBEX.Client.Winform.UIElements.Main.WeekSelector.ucWeekSelector ucWeekSelector1;
        private DevExpress.XtraEditors.LabelControl lblPeriodicTimeGetFile;
        private DevExpress.XtraEditors.LabelControl lblDownloadSchedule;
        /// <summary>
        /// Lookup whose list OnUILoadLanguage rebuilds on each call from two rows, keyed
        /// OldestFirst and NewestFirst.
        /// </summary>
        private DevExpress.XtraEditors.LookUpEdit cboDownloadDirection;
        /// <summary>
        /// Lookup whose list OnUILoadLanguage rebuilds from two rows, keyed All and PQZipLiteOnly.
        /// </summary>
        private DevExpress.XtraEditors.LookUpEdit cboFileDownloadMode;
        private DevExpress.XtraEditors.LabelControl lblDownloadTimeRange;
        private DevExpress.XtraEditors.LabelControl lblFileDownloadMode;
        private DevExpress.XtraEditors.LabelControl lblDownloadDirection;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        /// <summary>
        /// Interval between file fetches; its unit label is translated separately.
        /// </summary>
        private DevExpress.XtraEditors.SpinEdit txtPeriodicTimeGetFile;
        private DevExpress.XtraEditors.LabelControl lblPeriodicTimeGetFileUnits;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        /// <summary>
        /// Start and end dates of the optional download range, separated by a translated connective
        /// label that gets no colon.
        /// </summary>
        private DevExpress.XtraEditors.DateEdit txtDownloadTimeRange_Start;
        /// <summary>
        /// Unlike the other check boxes, this one carries its own caption, which OnUILoadLanguage
        /// sets directly on its Text.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit chkEnableTimeRange;
        private DevExpress.XtraEditors.LabelControl lblDownloadTimeRangeTo;
        private DevExpress.XtraEditors.DateEdit txtDownloadTimeRange_End;
        /// <summary>
        /// Daily time window for downloads, start and end, with a translated connective label
        /// between them.
        /// </summary>
        private DevExpress.XtraEditors.TimeEdit txtDownloadSchedule_TimeStart;
        private DevExpress.XtraEditors.LabelControl lblDownloadScheduleTo;
        private DevExpress.XtraEditors.TimeEdit txtDownloadSchedule_TimeEnd;
        private DevExpress.XtraTab.XtraTabPage tabDevice;
        private DevExpress.XtraEditors.GroupControl grpDevice;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        /// <summary>
        /// Button next to the device address editor; its caption is not set by OnUILoadLanguage.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton cmdSelectDeviceIP;
        /// <summary>
        /// Lookup whose list OnUILoadLanguage rebuilds from two rows, keyed Active and Passive.
        /// </summary>
        private DevExpress.XtraEditors.LookUpEdit cboFTPProtocol;
        private DevExpress.XtraEditors.LabelControl lblDeviceUserName;
        private DevExpress.XtraEditors.TextEdit txtDevicePQZIPDirectoryPath;
        /// <summary>
        /// Device password editor; cmdShowPassword below sits beside it and gets a translated
        /// caption.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit txtDevicePassword;
        private DevExpress.XtraEditors.TextEdit txtDeviceUserName;
        private DevExpress.XtraEditors.LabelControl lblDevicePassword;
        private DevExpress.XtraEditors.LabelControl lblDevicePQZIPDirectoryPath;
        private DevExpress.XtraEditors.LabelControl lblFTPProtocol;
        private DevExpress.XtraEditors.TextEdit txtDeviceIP;
        private DevExpress.XtraEditors.LabelControl lblDeviceIP;
        private DevExpress.XtraTab.XtraTabPage tabName;
        private DevExpress.XtraEditors.GroupControl grpSummary;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.TextEdit txtDescription;
        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraEditors.LabelControl lblVirtualName;
        private DevExpress.XtraEditors.TextEdit txtVirtualName;
        /// <summary>
        /// Tab control holding the configuration pages; SetSelectedTab passes it to the base class
        /// so a page can be chosen by name.
        /// </summary>
        private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
        /// <summary>
        /// Data-processing tab, split into cycle-by-cycle, Class A, statistics and lab-mode groups.
        /// </summary>
        private DevExpress.XtraTab.XtraTabPage tabDataProcessing;
        private DevExpress.XtraEditors.GroupControl grpCalculationsGroups;
        private DevExpress.XtraEditors.LabelControl lblWaveform;
        private DevExpress.XtraEditors.LabelControl lblCycleByCycle;
        /// <summary>
        /// Each processing option is a check box paired with a label of similar name; the label,
        /// not the box, shows the translated text.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit chkCycleByCycle;
        private DevExpress.XtraEditors.CheckEdit chkWaveform;
        private DevExpress.XtraEditors.CheckEdit chkCurrent;
        private DevExpress.XtraEditors.LabelControl lblCurrent;
        private DevExpress.XtraEditors.CheckEdit chkNoneStandardParameters;
        private DevExpress.XtraEditors.LabelControl lblNoneStandardParams;
        private DevExpress.XtraEditors.LabelControl lblClassA;
        private DevExpress.XtraEditors.CheckEdit chkClassA;
        private DevExpress.XtraEditors.CheckEdit chkHarmonicsClassA;
        private DevExpress.XtraEditors.LabelControl lblHarmonicsClassA;
        private DevExpress.XtraEditors.CheckEdit chkInterHarmonics;
        private DevExpress.XtraEditors.LabelControl lblInterHarmonics;
        private DevExpress.XtraEditors.CheckEdit chkCBCVoltageAndCurrent;
        private DevExpress.XtraEditors.LabelControl lblCBCVoltageAndCurrent;
        private DevExpress.XtraEditors.CheckEdit chkCBCActiveAndReactive;
        private DevExpress.XtraEditors.LabelControl lblCBCActiveAndReactive;
        private DevExpress.XtraEditors.LabelControl lblGMTOffset;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        /// <summary>
        /// Hour and minute parts of the node's GMT offset, picked from two lookups under one
        /// translated label.
        /// </summary>
        private DevExpress.XtraEditors.LookUpEdit cboGMTHours;
        private DevExpress.XtraEditors.LookUpEdit cboGMTMins;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private DevExpress.XtraEditors.GroupControl grpCycleByCycle;
        private DevExpress.XtraEditors.GroupControl grpClassA;
        private DevExpress.XtraEditors.CheckEdit chkTenMinutesAgg;
        private DevExpress.XtraEditors.LabelControl lblTenMinutesAgg;
        private DevExpress.XtraEditors.CheckEdit chkThreeSecondsAgg;
        private DevExpress.XtraEditors.LabelControl lblThreeSecondsAgg;
        private DevExpress.XtraEditors.LabelControl lblAggregation;
        private DevExpress.XtraEditors.LabelControl lblFrequency;
        private DevExpress.XtraEditors.CheckEdit chkFrequency;
        private DevExpress.XtraEditors.GroupControl grpStatistics;
        /// <summary>
        /// Statistics switch, the only processing option the constructor leaves enabled, though it
        /// still starts unchecked.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit chkEnableStatistics;
        private DevExpress.XtraEditors.LabelControl lblEnableStatistics;
        private DevExpress.XtraEditors.SimpleButton cmdShowPassword;
        /// <summary>
        /// Lab-mode group; the constructor shows it and chkEnableDebugParameters only in unofficial
        /// mode.
        /// </summary>
        private DevExpress.XtraEditors.GroupControl grpLabMode;
        private DevExpress.XtraEditors.CheckEdit chkEnableDebugParameters;
        private DevExpress.XtraEditors.LabelControl lblEnableParametersDebug;
        private DevExpress.XtraEditors.CheckEdit chkFundamtenalAndHarmonics;
        private DevExpress.XtraEditors.LabelControl lblFundamentalAndHarmonics;
        private DevExpress.XtraEditors.CheckEdit chkFundamentalOnly;
        private DevExpress.XtraEditors.LabelControl lblFundamentalOnly;
        private DevExpress.XtraEditors.CheckEdit chkHarmonicsOnly;
        private DevExpress.XtraEditors.LabelControl lblHarmonicsOnly;
        private DevExpress.XtraEditors.LabelControl lblPower;
        private DevExpress.XtraEditors.CheckEdit chkClassAFundamentalOnly;
        private DevExpress.XtraEditors.LabelControl lblClassAFundamentalOnly;
        private DevExpress.XtraEditors.CheckEdit chkClassAHarmonicsOnly;
        private DevExpress.XtraEditors.LabelControl lblClassAHarmonicsOnly;
        private DevExpress.XtraEditors.LabelControl lblPowerClassA;
        private DevExpress.XtraEditors.CheckEdit chkClassAFundamentalAndHarmonics;
        private DevExpress.XtraEditors.LabelControl lblClassAFundamentalAndHarmonics;
        private DevExpress.XtraEditors.LabelControl lblHarmonics;
        private DevExpress.XtraEditors.CheckEdit chkInterHarmonicsAngle;
        private DevExpress.XtraEditors.LabelControl lblInterHarmonicsAngle;
        private DevExpress.XtraEditors.LabelControl lblFrequencyCBC;
        private DevExpress.XtraEditors.CheckEdit chkFrequencyCBC;
        #endregion

        #region Contructors
        /// <summary>
        /// Creates the designer controls, then sets starting states: the listed processing options
        /// become disabled and cleared, statistics becomes enabled but cleared, and lab mode
        /// follows the global flag.
        /// </summary>
        public ucNodeConfig()
        {
            // The fields have no initializers, so they stay null until the designer code here
            // assigns them; every line below depends on this running first.
            this.InitializeComponent();

            // Each option is handled in three steps: Enabled false stops the user from changing
            // it, then Checked and CheckState are both set to the cleared value, so the box reads
            // as off whichever property is checked.
            this.chkWaveform.Enabled = false;
            this.chkWaveform.Checked = false;
            this.chkWaveform.CheckState = System.Windows.Forms.CheckState.Unchecked;

            // Frequency, non-standard parameters, current and inter-harmonics are locked and
            // cleared the same way.
            this.chkFrequency.Enabled = false;
            this.chkFrequency.Checked = false;
            this.chkFrequency.CheckState = System.Windows.Forms.CheckState.Unchecked;

            this.chkNoneStandardParameters.Enabled = false;
            this.chkNoneStandardParameters.Checked = false;
            this.chkNoneStandardParameters.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chkCurrent.Enabled = false;
            this.chkCurrent.Checked = false;
            this.chkCurrent.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chkInterHarmonics.Enabled = false;
            this.chkInterHarmonics.Checked = false;
            this.chkInterHarmonics.CheckState = System.Windows.Forms.CheckState.Unchecked;

            // Class A harmonics and the cycle-by-cycle voltage/current and active/reactive options
            // start locked and cleared.
            this.chkHarmonicsClassA.Enabled = false;
            this.chkHarmonicsClassA.Checked = false;
            this.chkHarmonicsClassA.CheckState = System.Windows.Forms.CheckState.Unchecked;

            this.chkCBCVoltageAndCurrent.Enabled = false;
            this.chkCBCVoltageAndCurrent.Checked = false;
            this.chkCBCVoltageAndCurrent.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chkCBCActiveAndReactive.Enabled = false;
            this.chkCBCActiveAndReactive.Checked = false;
            this.chkCBCActiveAndReactive.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chkFundamtenalAndHarmonics.Enabled = false;
            this.chkFundamtenalAndHarmonics.Checked = false;
            this.chkFundamtenalAndHarmonics.CheckState = System.Windows.Forms.CheckState.Unchecked;
            // Both aggregation intervals, three seconds and ten minutes, start locked and cleared.
            this.chkThreeSecondsAgg.Enabled = false;
            this.chkThreeSecondsAgg.Checked = false;
            this.chkThreeSecondsAgg.CheckState = System.Windows.Forms.CheckState.Unchecked;

            this.chkTenMinutesAgg.Enabled = false;
            this.chkTenMinutesAgg.Checked = false;
            this.chkTenMinutesAgg.CheckState = System.Windows.Forms.CheckState.Unchecked;


            // Statistics stays user-editable; it only starts cleared.
            this.chkEnableStatistics.Enabled = true;
            this.chkEnableStatistics.Checked = false;
            this.chkEnableStatistics.CheckState = System.Windows.Forms.CheckState.Unchecked;

            // Cycle-by-cycle frequency, the Class A power options, the power options and the
            // inter-harmonics angle start locked and cleared.
            this.chkFrequencyCBC.Enabled = false;
            this.chkFrequencyCBC.Checked = false;
            this.chkFrequencyCBC.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chkCBCActiveAndReactive.Enabled = false;
            this.chkCBCActiveAndReactive.Checked = false;
            this.chkCBCActiveAndReactive.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chkClassAFundamentalAndHarmonics.Enabled = false;
            this.chkClassAFundamentalAndHarmonics.Checked = false;
            this.chkClassAFundamentalAndHarmonics.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chkClassAFundamentalOnly.Enabled = false;
            this.chkClassAFundamentalOnly.Checked = false;
            this.chkClassAFundamentalOnly.CheckState = System.Windows.Forms.CheckState.Unchecked;

            this.chkClassAHarmonicsOnly.Enabled = false;
            this.chkClassAHarmonicsOnly.Checked = false;
            this.chkClassAHarmonicsOnly.CheckState = System.Windows.Forms.CheckState.Unchecked;

            this.chkFundamentalOnly.Enabled = false;
            this.chkFundamentalOnly.Checked = false;
            this.chkFundamentalOnly.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chkFundamtenalAndHarmonics.Enabled = false;
            this.chkFundamtenalAndHarmonics.Checked = false;
            this.chkFundamtenalAndHarmonics.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chkHarmonicsOnly.Enabled = false;
            this.chkHarmonicsOnly.Checked = false;
            this.chkHarmonicsOnly.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chkInterHarmonicsAngle.Enabled = false;
            this.chkInterHarmonicsAngle.Checked = false;
            this.chkInterHarmonicsAngle.CheckState = System.Windows.Forms.CheckState.Unchecked;
            // Lab mode appears only when the global unofficial flag equals true; otherwise the
            // group and its debug-parameters box are both hidden.
            if (Globals.IsUnofficialMode == true)
            {
                this.grpLabMode.Visible = true;
                this.chkEnableDebugParameters.Visible = true;
            }
            else
            {
                this.grpLabMode.Visible = false;
                this.chkEnableDebugParameters.Visible = false;
            }

            // Called last, after every starting state above has been set.
            this.SetControlsMultiFlag();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Switches the visible page of xtraTabControl1 to the one named TabName by delegating to
        /// the base overload that takes the tab control; what an unmatched name does is decided
        /// there.
        /// </summary>
        public override void SetSelectedTab(string TabName)
        {
            base.SetSelectedTab(this.xtraTabControl1, TabName);
        }
        #endregion

        #region Event Override

        /// <summary>
        /// Sets all user-visible text for the current language and rebuilds three lookup lists.
        /// Each call creates new DataTables and replaces the data sources, so repeated calls leave
        /// only the latest translations.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            // Base handling runs first, so the captions below are applied after anything the base
            // class sets.
            base.OnUILoadLanguage();
            // The summary group's caption is cleared; the section name is shown on the tab page
            // title instead.
            this.grpSummary.Text = string.Empty;
            this.tabName.Text = LanguagePack.Instance.Translate("NodeBasic_Config_Tab_Name");
            // A colon is appended in code to field labels, so a translation T is shown as "T:".
            // Unit labels and the connective labels between paired editors get none.
            this.lblVirtualName.Text = LanguagePack.Instance.Translate("NodeBasic_Config_VirtualName") + ":";
            this.lblDescription.Text = LanguagePack.Instance.Translate("NodeBasic_Config_Description") + ":";
            this.lblGMTOffset.Text = LanguagePack.Instance.Translate("NodeBasic_Config_GMTOffset") + ":";
            // Database tab texts: the title, the truncation switch, and the size and age limits
            // with their unit labels.
            this.tabDatabase.Text = LanguagePack.Instance.Translate("NodeDatabase_Tab_AutomaticOperations");
            this.lblAllowTruncateDataAutomatically.Text = LanguagePack.Instance.Translate("NodeDatabase_Config_AllowTruncateDataAutomatically");
            this.grpAutomaticOperations.Text = string.Empty;
            // Unit labels take the translation as it is, with no appended punctuation.
            this.lblLimitDataSizeInDatabaseUnits.Text = LanguagePack.Instance.Translate("NodeDatabase_Config_Units_LimitDataSizeInDatabase");
            this.lblLimitDataTimeInDatabaseUnits.Text = LanguagePack.Instance.Translate("NodeDatabase_Config_Units_LimitDataTimeInDatabase");
            this.lblLimitDataSizeInDatabase.Text =  LanguagePack.Instance.Translate("NodeDatabase_Config_LimitDataSizeInDatabase") + ":";
            this.lblLimitDataTimeInDatabase.Text = LanguagePack.Instance.Translate("NodeDatabase_Config_LimitDataTimeInDatabase") + ":";
            // Data-processing tab texts; the option labels beside check boxes take no colon.
            this.tabDataProcessing.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Tab_DataProcessing");
            this.lblCycleByCycle.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_CycleByCycle");
            this.lblWaveform.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_Waveform");
            this.lblFrequency.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_Frequency");
            this.lblCBCActiveAndReactive.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_ActiveAndReactive");
            this.lblClassA.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_ClassA");
            this.lblNoneStandardParams.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_NoneStandardParameters");
            this.lblCurrent.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_Current");
            this.lblInterHarmonics.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_InterHarmonics");
            this.lblInterHarmonicsAngle.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_InterHarmonicsAngle");
            this.lblHarmonicsClassA.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_Harmonics");
            this.lblFundamentalAndHarmonics.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_FundamentalAndHarmonics");
            this.lblFundamentalOnly.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_FundamentalOnly");
            this.lblHarmonicsOnly.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_HarmonicsOnly");
            this.lblClassAFundamentalAndHarmonics.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_ClassAFundamentalAndHarmonics");
            this.lblClassAFundamentalOnly.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_ClassAFundamentalOnly");
            this.lblClassAHarmonicsOnly.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_ClassAHarmonicsOnly");
            // Power, cycle-by-cycle harmonics and Class A power labels end in a colon because they
            // head a set of option boxes.
            this.lblPower.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_Power") + ":";
            this.lblHarmonics.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_CBCHarmonics") + ":";
            this.lblPowerClassA.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_PowerClassA") + ":";
            this.lblThreeSecondsAgg.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_ThreeSecondsAggregation");
            this.lblTenMinutesAgg.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_TenMinutesAggregation");

            this.lblEnableStatistics.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_EnableStatistics");
            this.lblFrequencyCBC.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_FrequencyCycleByCycle");
            // These three group captions are translated, unlike the summary, database, directories
            // and device groups, whose captions are cleared.
            this.grpCycleByCycle.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_Grp_CBC");
            this.grpClassA.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_Grp_ClassA");
            this.grpStatistics.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_Statistics");
            DataTable dtParsingDirection = new DataTable();
            dtParsingDirection.Columns.Add("Key", typeof(string));
            dtParsingDirection.Columns.Add("Text", typeof(string));
            dtParsingDirection.Rows.Add("Ascending", LanguagePack.Instance.Translate("NodeDataCoordinator_Config_ParsingDirection_Ascending"));
            dtParsingDirection.Rows.Add("Descending", LanguagePack.Instance.Translate("NodeDataCoordinator_Config_ParsingDirection_Descending"));
            // Directory limits: labels take keys from the data-coordinator set, and the units come
            // from matching Units keys.
            this.grpDirectories.Text = string.Empty;
            this.lblBadPQZIPsDirectoryFileSizeLimit.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_BadPQZIPsDirectoryFileSizeLimit") + ":";
            this.lblLimitBackupPQZIPs.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_IsBackupPQZIPsEnabled") + ":";
            this.lblLimitBackupPQZIPs.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_BackupPQZIPsDirectoryMaxSize") + ":";
            this.lblBadPQZIPDirectoryFileSizeLimitUnits.Text =  LanguagePack.Instance.Translate("NodeDataCoordinator_Config_Units_BadPQZIPsDirectoryFileSizeLimit");
            this.lblPQZIPDirectoryMaxSizeUnits.Text = LanguagePack.Instance.Translate("NodeDataCoordinator_Config_Units_BackupPQZIPsDirectoryMaxSize");
            // The incoming-directory limit belongs to the file-fetcher key set, as do the device
            // and schedule texts that follow.
            this.lblIncomingDirectorySizeLimit.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_IncomingDirectorySizeLimit") + ":";
            this.lblIncomingDirectorySizeLimitUnits.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_IncomingDirectorySizeLimitUnits");
            // Titles of the device and schedule tabs.
            this.tabDevice.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Tab_Device");
            this.tabSchedule.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Tab_Schedule");
            this.grpDevice.Text = string.Empty;
            this.lblPeriodicTimeGetFile.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_PeriodicTimeGetFile") + ":";
            this.lblPeriodicTimeGetFileUnits.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_Units_PeriodicTimeGetFile");
            this.lblDeviceIP.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_DeviceIP") + ":";
            this.lblFileDownloadMode.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_FileDownloadMode") + ":";
            // Lookup source with a Key column holding a fixed value and a Text column holding its
            // translation. For example, the row ("PQZipLiteOnly", translated text) keeps the same
            // key whatever language is loaded.
            DataTable dtFileDownloadMode = new DataTable();
            dtFileDownloadMode.Columns.Add("Key", typeof(string));
            dtFileDownloadMode.Columns.Add("Text", typeof(string));
            dtFileDownloadMode.Rows.Add("All", LanguagePack.Instance.Translate("NodeFileFetcher_Config_FileDownloadMode_All"));
            dtFileDownloadMode.Rows.Add("PQZipLiteOnly", LanguagePack.Instance.Translate("NodeFileFetcher_Config_FileDownloadMode_PQZipLiteOnly"));
            // Assigning the newly built table replaces whatever list an earlier call bound.
            this.cboFileDownloadMode.Properties.DataSource = dtFileDownloadMode;
            this.lblFTPProtocol.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_FTPProtocol") + ":";
            // FTP protocol list with the same Key/Text shape, two rows: Active and Passive.
            DataTable dtFTPProtocolMode = new DataTable();
            dtFTPProtocolMode.Columns.Add("Key", typeof(string));
            dtFTPProtocolMode.Columns.Add("Text", typeof(string));
            dtFTPProtocolMode.Rows.Add("Active", LanguagePack.Instance.Translate("NodeFileFetcher_Config_FTPProtocol_Active"));
            dtFTPProtocolMode.Rows.Add("Passive", LanguagePack.Instance.Translate("NodeFileFetcher_Config_FTPProtocol_Passive"));
            this.cboFTPProtocol.Properties.DataSource = dtFTPProtocolMode;
            this.lblDevicePQZIPDirectoryPath.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_DevicePQZIPDirectoryPath") + ":";
            this.lblDeviceUserName.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_DeviceUserName") + ":";
            this.lblDevicePassword.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_DevicePassword") + ":";
            // The button beside the password editor gets a translated caption without a colon.
            this.cmdShowPassword.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_Cmd_DevicePasswordShow");
            this.lblDownloadDirection.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadDirection") + ":";
            // Download direction list with the same Key/Text shape, two rows: OldestFirst and
            // NewestFirst.
            DataTable dtDownloadDirectionMode = new DataTable();
            dtDownloadDirectionMode.Columns.Add("Key", typeof(string));
            dtDownloadDirectionMode.Columns.Add("Text", typeof(string));
            dtDownloadDirectionMode.Rows.Add("OldestFirst", LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadDirection_OldestFirst"));
            dtDownloadDirectionMode.Rows.Add("NewestFirst", LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadDirection_NewestFirst"));
            this.cboDownloadDirection.Properties.DataSource = dtDownloadDirectionMode;
            // The time-range check box's own caption gets the colon, since no separate label heads
            // the date editors' row.
            this.chkEnableTimeRange.Text = LanguagePack.Instance.Translate("NodeFileFetcher_EnableTimeRange") + ":";
            this.lblDownloadTimeRange.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadTimeRange") + ":";
            // Connective label between the two range dates; it takes no colon.
            this.lblDownloadTimeRangeTo.Text =  LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadTimeRangeTo");
            this.lblDownloadSchedule.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadSchedule") + ":";
            this.lblDownloadScheduleTo.Text = LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadScheduleTo");
            // Last step: the embedded week selector translates its own text, since none of its
            // captions are set in this method.
            ucWeekSelector1.TranslateWeek();

        }
        #endregion
    }
}
