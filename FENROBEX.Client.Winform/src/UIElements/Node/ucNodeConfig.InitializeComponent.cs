/*
 * Builds the node settings control: creates each editor, places it in table layouts across six tab
 * pages, and wires its change, validation and click handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTab;
using FENROBEX.Client.Winform.UIElements.Main.WeekSelector;
using FENROBEX.Client.Winform.UIElements.Main;
using DevExpress.XtraEditors;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.UIElements.Node;
using FENROBEX.DBFramework;
using System.IO;

namespace FENROBEX.Client.Winform.UIElements.Node
{
    public partial class ucNodeConfig : ucComponentConfigBase
    {
        /// <summary>
        /// Layout and editor initialization stay suspended until every value, mask and maximum is
        /// assigned, so each control settles once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cmTimeRange = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.lastYearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lastMonthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lastWeekToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lastDayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lastHourToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabDatabase = new DevExpress.XtraTab.XtraTabPage();
            this.grpAutomaticOperations = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel9 = new System.Windows.Forms.TableLayoutPanel();
            this.txtDataMaxTimeInDatabase = new DevExpress.XtraEditors.SpinEdit();
            this.txtDataMaxSizeInDatabase = new DevExpress.XtraEditors.SpinEdit();
            this.chkAllowTruncateDataAutomatically = new DevExpress.XtraEditors.CheckEdit();
            this.lblAllowTruncateDataAutomatically = new DevExpress.XtraEditors.LabelControl();
            this.chkLimitDataSizeInDatabase = new DevExpress.XtraEditors.CheckEdit();
            this.lblLimitDataSizeInDatabaseUnits = new DevExpress.XtraEditors.LabelControl();
            this.chkLimitDataTimeInDatabase = new DevExpress.XtraEditors.CheckEdit();
            this.lblLimitDataTimeInDatabaseUnits = new DevExpress.XtraEditors.LabelControl();
            this.lblLimitDataTimeInDatabase = new DevExpress.XtraEditors.LabelControl();
            this.lblLimitDataSizeInDatabase = new DevExpress.XtraEditors.LabelControl();
            this.tabFolders = new DevExpress.XtraTab.XtraTabPage();
            this.grpDirectories = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.txtBadPQZIPsDirectoryFileSizeLimit = new DevExpress.XtraEditors.SpinEdit();
            this.txtIncomingDirectorySizeLimit = new DevExpress.XtraEditors.SpinEdit();
            this.lblPQZIPDirectoryMaxSizeUnits = new DevExpress.XtraEditors.LabelControl();
            this.lblBadPQZIPDirectoryFileSizeLimitUnits = new DevExpress.XtraEditors.LabelControl();
            this.lblIncomingDirectorySizeLimit = new DevExpress.XtraEditors.LabelControl();
            this.lblIncomingDirectorySizeLimitUnits = new DevExpress.XtraEditors.LabelControl();
            this.lblLimitBackupPQZIPs = new DevExpress.XtraEditors.LabelControl();
            this.lblBadPQZIPsDirectoryFileSizeLimit = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel8 = new System.Windows.Forms.TableLayoutPanel();
            this.txtBackupPQZIPsDirectoryMaxSize = new DevExpress.XtraEditors.SpinEdit();
            this.chkIsBackupPQZIPsEnabled = new DevExpress.XtraEditors.CheckEdit();
            this.tabSchedule = new DevExpress.XtraTab.XtraTabPage();
            this.grpSchedule = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.ucWeekSelector1 = new FENROBEX.Client.Winform.UIElements.Main.WeekSelector.ucWeekSelector();
            this.lblPeriodicTimeGetFile = new DevExpress.XtraEditors.LabelControl();
            this.lblDownloadSchedule = new DevExpress.XtraEditors.LabelControl();
            this.cboDownloadDirection = new DevExpress.XtraEditors.LookUpEdit();
            this.cboFileDownloadMode = new DevExpress.XtraEditors.LookUpEdit();
            this.lblDownloadTimeRange = new DevExpress.XtraEditors.LabelControl();
            this.lblFileDownloadMode = new DevExpress.XtraEditors.LabelControl();
            this.lblDownloadDirection = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.txtPeriodicTimeGetFile = new DevExpress.XtraEditors.SpinEdit();
            this.lblPeriodicTimeGetFileUnits = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.txtDownloadTimeRange_Start = new DevExpress.XtraEditors.DateEdit();
            this.chkEnableTimeRange = new DevExpress.XtraEditors.CheckEdit();
            this.lblDownloadTimeRangeTo = new DevExpress.XtraEditors.LabelControl();
            this.txtDownloadTimeRange_End = new DevExpress.XtraEditors.DateEdit();
            this.txtDownloadSchedule_TimeStart = new DevExpress.XtraEditors.TimeEdit();
            this.lblDownloadScheduleTo = new DevExpress.XtraEditors.LabelControl();
            this.txtDownloadSchedule_TimeEnd = new DevExpress.XtraEditors.TimeEdit();
            this.tabDevice = new DevExpress.XtraTab.XtraTabPage();
            this.grpDevice = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.cmdSelectDeviceIP = new DevExpress.XtraEditors.SimpleButton();
            this.cboFTPProtocol = new DevExpress.XtraEditors.LookUpEdit();
            this.lblDeviceUserName = new DevExpress.XtraEditors.LabelControl();
            this.txtDevicePQZIPDirectoryPath = new DevExpress.XtraEditors.TextEdit();
            this.txtDevicePassword = new DevExpress.XtraEditors.TextEdit();
            this.txtDeviceUserName = new DevExpress.XtraEditors.TextEdit();
            this.lblDevicePassword = new DevExpress.XtraEditors.LabelControl();
            this.lblDevicePQZIPDirectoryPath = new DevExpress.XtraEditors.LabelControl();
            this.lblFTPProtocol = new DevExpress.XtraEditors.LabelControl();
            this.txtDeviceIP = new DevExpress.XtraEditors.TextEdit();
            this.lblDeviceIP = new DevExpress.XtraEditors.LabelControl();
            this.cmdShowPassword = new DevExpress.XtraEditors.SimpleButton();
            this.tabName = new DevExpress.XtraTab.XtraTabPage();
            this.grpLabMode = new DevExpress.XtraEditors.GroupControl();
            this.lblEnableParametersDebug = new DevExpress.XtraEditors.LabelControl();
            this.chkEnableDebugParameters = new DevExpress.XtraEditors.CheckEdit();
            this.grpSummary = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.cboGMTHours = new DevExpress.XtraEditors.LookUpEdit();
            this.cboGMTMins = new DevExpress.XtraEditors.LookUpEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.lblGMTOffset = new DevExpress.XtraEditors.LabelControl();
            this.txtDescription = new DevExpress.XtraEditors.TextEdit();
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.lblVirtualName = new DevExpress.XtraEditors.LabelControl();
            this.txtVirtualName = new DevExpress.XtraEditors.TextEdit();
            this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
            this.tabDataProcessing = new DevExpress.XtraTab.XtraTabPage();
            this.grpCalculationsGroups = new DevExpress.XtraEditors.GroupControl();
            this.grpStatistics = new DevExpress.XtraEditors.GroupControl();
            this.lblFrequencyCBC = new DevExpress.XtraEditors.LabelControl();
            this.chkFrequencyCBC = new DevExpress.XtraEditors.CheckEdit();
            this.chkEnableStatistics = new DevExpress.XtraEditors.CheckEdit();
            this.lblEnableStatistics = new DevExpress.XtraEditors.LabelControl();
            this.grpCycleByCycle = new DevExpress.XtraEditors.GroupControl();
            this.lblHarmonics = new DevExpress.XtraEditors.LabelControl();
            this.chkFundamentalOnly = new DevExpress.XtraEditors.CheckEdit();
            this.lblFundamentalOnly = new DevExpress.XtraEditors.LabelControl();
            this.chkHarmonicsOnly = new DevExpress.XtraEditors.CheckEdit();
            this.lblHarmonicsOnly = new DevExpress.XtraEditors.LabelControl();
            this.lblPower = new DevExpress.XtraEditors.LabelControl();
            this.chkFundamtenalAndHarmonics = new DevExpress.XtraEditors.CheckEdit();
            this.lblFundamentalAndHarmonics = new DevExpress.XtraEditors.LabelControl();
            this.lblFrequency = new DevExpress.XtraEditors.LabelControl();
            this.chkFrequency = new DevExpress.XtraEditors.CheckEdit();
            this.chkCBCActiveAndReactive = new DevExpress.XtraEditors.CheckEdit();
            this.chkCycleByCycle = new DevExpress.XtraEditors.CheckEdit();
            this.lblCBCActiveAndReactive = new DevExpress.XtraEditors.LabelControl();
            this.lblCycleByCycle = new DevExpress.XtraEditors.LabelControl();
            this.chkCBCVoltageAndCurrent = new DevExpress.XtraEditors.CheckEdit();
            this.lblWaveform = new DevExpress.XtraEditors.LabelControl();
            this.lblCBCVoltageAndCurrent = new DevExpress.XtraEditors.LabelControl();
            this.chkWaveform = new DevExpress.XtraEditors.CheckEdit();
            this.grpClassA = new DevExpress.XtraEditors.GroupControl();
            this.chkInterHarmonicsAngle = new DevExpress.XtraEditors.CheckEdit();
            this.lblInterHarmonicsAngle = new DevExpress.XtraEditors.LabelControl();
            this.chkClassAFundamentalOnly = new DevExpress.XtraEditors.CheckEdit();
            this.lblClassAFundamentalOnly = new DevExpress.XtraEditors.LabelControl();
            this.chkClassAHarmonicsOnly = new DevExpress.XtraEditors.CheckEdit();
            this.lblClassAHarmonicsOnly = new DevExpress.XtraEditors.LabelControl();
            this.lblPowerClassA = new DevExpress.XtraEditors.LabelControl();
            this.chkClassAFundamentalAndHarmonics = new DevExpress.XtraEditors.CheckEdit();
            this.lblClassAFundamentalAndHarmonics = new DevExpress.XtraEditors.LabelControl();
            this.chkTenMinutesAgg = new DevExpress.XtraEditors.CheckEdit();
            this.lblTenMinutesAgg = new DevExpress.XtraEditors.LabelControl();
            this.chkThreeSecondsAgg = new DevExpress.XtraEditors.CheckEdit();
            this.lblThreeSecondsAgg = new DevExpress.XtraEditors.LabelControl();
            this.lblAggregation = new DevExpress.XtraEditors.LabelControl();
            this.chkHarmonicsClassA = new DevExpress.XtraEditors.CheckEdit();
            this.chkClassA = new DevExpress.XtraEditors.CheckEdit();
            this.lblHarmonicsClassA = new DevExpress.XtraEditors.LabelControl();
            this.lblClassA = new DevExpress.XtraEditors.LabelControl();
            this.chkInterHarmonics = new DevExpress.XtraEditors.CheckEdit();
            this.lblNoneStandardParams = new DevExpress.XtraEditors.LabelControl();
            this.lblInterHarmonics = new DevExpress.XtraEditors.LabelControl();
            this.chkNoneStandardParameters = new DevExpress.XtraEditors.CheckEdit();
            this.chkCurrent = new DevExpress.XtraEditors.CheckEdit();
            this.lblCurrent = new DevExpress.XtraEditors.LabelControl();
            this.cmTimeRange.SuspendLayout();
            this.tabDatabase.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpAutomaticOperations)).BeginInit();
            this.grpAutomaticOperations.SuspendLayout();
            this.tableLayoutPanel9.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataMaxTimeInDatabase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataMaxSizeInDatabase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowTruncateDataAutomatically.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLimitDataSizeInDatabase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLimitDataTimeInDatabase.Properties)).BeginInit();
            this.tabFolders.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpDirectories)).BeginInit();
            this.grpDirectories.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtBadPQZIPsDirectoryFileSizeLimit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtIncomingDirectorySizeLimit.Properties)).BeginInit();
            this.tableLayoutPanel8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtBackupPQZIPsDirectoryMaxSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIsBackupPQZIPsEnabled.Properties)).BeginInit();
            this.tabSchedule.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpSchedule)).BeginInit();
            this.grpSchedule.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboDownloadDirection.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboFileDownloadMode.Properties)).BeginInit();
            this.tableLayoutPanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPeriodicTimeGetFile.Properties)).BeginInit();
            this.tableLayoutPanel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDownloadTimeRange_Start.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDownloadTimeRange_Start.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableTimeRange.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDownloadTimeRange_End.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDownloadTimeRange_End.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDownloadSchedule_TimeStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDownloadSchedule_TimeEnd.Properties)).BeginInit();
            this.tabDevice.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpDevice)).BeginInit();
            this.grpDevice.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboFTPProtocol.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDevicePQZIPDirectoryPath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDevicePassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDeviceUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDeviceIP.Properties)).BeginInit();
            this.tabName.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpLabMode)).BeginInit();
            this.grpLabMode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableDebugParameters.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSummary)).BeginInit();
            this.grpSummary.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboGMTHours.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboGMTMins.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDescription.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtVirtualName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.tabDataProcessing.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpCalculationsGroups)).BeginInit();
            this.grpCalculationsGroups.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpStatistics)).BeginInit();
            this.grpStatistics.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkFrequencyCBC.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableStatistics.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpCycleByCycle)).BeginInit();
            this.grpCycleByCycle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkFundamentalOnly.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkHarmonicsOnly.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFundamtenalAndHarmonics.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFrequency.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCBCActiveAndReactive.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCycleByCycle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCBCVoltageAndCurrent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkWaveform.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpClassA)).BeginInit();
            this.grpClassA.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkInterHarmonicsAngle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkClassAFundamentalOnly.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkClassAHarmonicsOnly.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkClassAFundamentalAndHarmonics.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkTenMinutesAgg.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkThreeSecondsAgg.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkHarmonicsClassA.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkClassA.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkInterHarmonics.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkNoneStandardParameters.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCurrent.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // cmTimeRange
            // 
            this.cmTimeRange.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmTimeRange.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lastYearToolStripMenuItem,
            this.lastMonthToolStripMenuItem,
            this.lastWeekToolStripMenuItem,
            this.lastDayToolStripMenuItem,
            this.lastHourToolStripMenuItem});
            this.cmTimeRange.Name = "cmTimeRange";
            this.cmTimeRange.Size = new System.Drawing.Size(136, 114);
            // 
            // lastYearToolStripMenuItem
            // 
            this.lastYearToolStripMenuItem.Name = "lastYearToolStripMenuItem";
            this.lastYearToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.lastYearToolStripMenuItem.Text = "Last Year";
            // 
            // lastMonthToolStripMenuItem
            // 
            this.lastMonthToolStripMenuItem.Name = "lastMonthToolStripMenuItem";
            this.lastMonthToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.lastMonthToolStripMenuItem.Text = "Last Month";
            // 
            // lastWeekToolStripMenuItem
            // 
            this.lastWeekToolStripMenuItem.Name = "lastWeekToolStripMenuItem";
            this.lastWeekToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.lastWeekToolStripMenuItem.Text = "Last Week";
            // 
            // lastDayToolStripMenuItem
            // 
            this.lastDayToolStripMenuItem.Name = "lastDayToolStripMenuItem";
            this.lastDayToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.lastDayToolStripMenuItem.Text = "Last Day";
            // 
            // lastHourToolStripMenuItem
            // 
            this.lastHourToolStripMenuItem.Name = "lastHourToolStripMenuItem";
            this.lastHourToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.lastHourToolStripMenuItem.Text = "Last Hour";
            // 
            // tabDatabase
            // 
            this.tabDatabase.Controls.Add(this.grpAutomaticOperations);
            this.tabDatabase.Name = "tabDatabase";
            this.tabDatabase.Size = new System.Drawing.Size(871, 306);
            this.tabDatabase.Text = "Database";
            // 
            // grpAutomaticOperations
            // 
            this.grpAutomaticOperations.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpAutomaticOperations.Controls.Add(this.tableLayoutPanel9);
            this.grpAutomaticOperations.Location = new System.Drawing.Point(3, 3);
            this.grpAutomaticOperations.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpAutomaticOperations.LookAndFeel.UseWindowsXPTheme = true;
            this.grpAutomaticOperations.Name = "grpAutomaticOperations";
            this.grpAutomaticOperations.Size = new System.Drawing.Size(865, 106);
            this.grpAutomaticOperations.TabIndex = 18;
            // 
            // tableLayoutPanel9
            // 
            this.tableLayoutPanel9.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel9.ColumnCount = 4;
            this.tableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel9.Controls.Add(this.txtDataMaxTimeInDatabase, 2, 2);
            this.tableLayoutPanel9.Controls.Add(this.txtDataMaxSizeInDatabase, 2, 1);
            this.tableLayoutPanel9.Controls.Add(this.chkAllowTruncateDataAutomatically, 1, 0);
            this.tableLayoutPanel9.Controls.Add(this.lblAllowTruncateDataAutomatically, 0, 0);
            this.tableLayoutPanel9.Controls.Add(this.chkLimitDataSizeInDatabase, 1, 1);
            this.tableLayoutPanel9.Controls.Add(this.lblLimitDataSizeInDatabaseUnits, 3, 1);
            this.tableLayoutPanel9.Controls.Add(this.chkLimitDataTimeInDatabase, 1, 2);
            this.tableLayoutPanel9.Controls.Add(this.lblLimitDataTimeInDatabaseUnits, 3, 2);
            this.tableLayoutPanel9.Controls.Add(this.lblLimitDataTimeInDatabase, 0, 2);
            this.tableLayoutPanel9.Controls.Add(this.lblLimitDataSizeInDatabase, 0, 1);
            this.tableLayoutPanel9.Location = new System.Drawing.Point(15, 21);
            this.tableLayoutPanel9.Name = "tableLayoutPanel9";
            this.tableLayoutPanel9.RowCount = 3;
            this.tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
            this.tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
            this.tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
            this.tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel9.Size = new System.Drawing.Size(845, 75);
            this.tableLayoutPanel9.TabIndex = 19;
            // 
            // txtDataMaxTimeInDatabase
            // 
            this.txtDataMaxTimeInDatabase.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtDataMaxTimeInDatabase.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.txtDataMaxTimeInDatabase.Location = new System.Drawing.Point(192, 51);
            this.txtDataMaxTimeInDatabase.Name = "txtDataMaxTimeInDatabase";
            this.txtDataMaxTimeInDatabase.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtDataMaxTimeInDatabase.Properties.Appearance.Options.UseFont = true;
            this.txtDataMaxTimeInDatabase.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtDataMaxTimeInDatabase.Properties.Mask.EditMask = "#######";
            this.txtDataMaxTimeInDatabase.Properties.MaxValue = new decimal(new int[] {
            9999999,
            0,
            0,
            0});
            this.txtDataMaxTimeInDatabase.Size = new System.Drawing.Size(69, 20);
            this.txtDataMaxTimeInDatabase.TabIndex = 4;
            this.txtDataMaxTimeInDatabase.EditValueChanged += new System.EventHandler(this.txtDataMaxTimeInDatabase_ValueChanged);
            // 
            // txtDataMaxSizeInDatabase
            // 
            this.txtDataMaxSizeInDatabase.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtDataMaxSizeInDatabase.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.txtDataMaxSizeInDatabase.Location = new System.Drawing.Point(192, 27);
            this.txtDataMaxSizeInDatabase.Name = "txtDataMaxSizeInDatabase";
            this.txtDataMaxSizeInDatabase.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtDataMaxSizeInDatabase.Properties.Appearance.Options.UseFont = true;
            this.txtDataMaxSizeInDatabase.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtDataMaxSizeInDatabase.Properties.Mask.EditMask = "#######";
            this.txtDataMaxSizeInDatabase.Properties.MaxValue = new decimal(new int[] {
            9999999,
            0,
            0,
            0});
            this.txtDataMaxSizeInDatabase.Size = new System.Drawing.Size(69, 20);
            this.txtDataMaxSizeInDatabase.TabIndex = 2;
            this.txtDataMaxSizeInDatabase.EditValueChanged += new System.EventHandler(this.txtDataMaxSizeInDatabase_ValueChanged);
            // 
            // chkAllowTruncateDataAutomatically
            // 
            this.chkAllowTruncateDataAutomatically.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkAllowTruncateDataAutomatically.Location = new System.Drawing.Point(167, 3);
            this.chkAllowTruncateDataAutomatically.Name = "chkAllowTruncateDataAutomatically";
            this.chkAllowTruncateDataAutomatically.Properties.Caption = "";
            this.chkAllowTruncateDataAutomatically.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkAllowTruncateDataAutomatically.Size = new System.Drawing.Size(19, 19);
            this.chkAllowTruncateDataAutomatically.TabIndex = 0;
            this.chkAllowTruncateDataAutomatically.CheckedChanged += new System.EventHandler(this.chkAllowTruncateDataAutomatically_CheckedChanged);
            // 
            // lblAllowTruncateDataAutomatically
            // 
            this.lblAllowTruncateDataAutomatically.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblAllowTruncateDataAutomatically.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAllowTruncateDataAutomatically.Appearance.Options.UseFont = true;
            this.lblAllowTruncateDataAutomatically.Location = new System.Drawing.Point(3, 5);
            this.lblAllowTruncateDataAutomatically.Name = "lblAllowTruncateDataAutomatically";
            this.lblAllowTruncateDataAutomatically.Size = new System.Drawing.Size(158, 13);
            this.lblAllowTruncateDataAutomatically.TabIndex = 47;
            this.lblAllowTruncateDataAutomatically.Text = "Allow truncate data automatically:";
            // 
            // chkLimitDataSizeInDatabase
            // 
            this.chkLimitDataSizeInDatabase.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkLimitDataSizeInDatabase.Location = new System.Drawing.Point(167, 27);
            this.chkLimitDataSizeInDatabase.Name = "chkLimitDataSizeInDatabase";
            this.chkLimitDataSizeInDatabase.Properties.Caption = "";
            this.chkLimitDataSizeInDatabase.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkLimitDataSizeInDatabase.Size = new System.Drawing.Size(19, 19);
            this.chkLimitDataSizeInDatabase.TabIndex = 1;
            this.chkLimitDataSizeInDatabase.CheckedChanged += new System.EventHandler(this.chkLimitDataSizeInDatabase_CheckedChanged);
            this.chkLimitDataSizeInDatabase.CheckStateChanged += new System.EventHandler(this.chkLimitDataSizeInDatabase_CheckStateChanged);
            // 
            // lblLimitDataSizeInDatabaseUnits
            // 
            this.lblLimitDataSizeInDatabaseUnits.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblLimitDataSizeInDatabaseUnits.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLimitDataSizeInDatabaseUnits.Appearance.Options.UseFont = true;
            this.lblLimitDataSizeInDatabaseUnits.Location = new System.Drawing.Point(267, 29);
            this.lblLimitDataSizeInDatabaseUnits.Name = "lblLimitDataSizeInDatabaseUnits";
            this.lblLimitDataSizeInDatabaseUnits.Size = new System.Drawing.Size(35, 13);
            this.lblLimitDataSizeInDatabaseUnits.TabIndex = 47;
            this.lblLimitDataSizeInDatabaseUnits.Text = "MBytes";
            // 
            // chkLimitDataTimeInDatabase
            // 
            this.chkLimitDataTimeInDatabase.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkLimitDataTimeInDatabase.Location = new System.Drawing.Point(167, 52);
            this.chkLimitDataTimeInDatabase.Name = "chkLimitDataTimeInDatabase";
            this.chkLimitDataTimeInDatabase.Properties.Caption = "";
            this.chkLimitDataTimeInDatabase.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkLimitDataTimeInDatabase.Size = new System.Drawing.Size(19, 19);
            this.chkLimitDataTimeInDatabase.TabIndex = 3;
            this.chkLimitDataTimeInDatabase.CheckedChanged += new System.EventHandler(this.chkLimitDataTimeInDatabase_CheckedChanged);
            this.chkLimitDataTimeInDatabase.CheckStateChanged += new System.EventHandler(this.chkLimitDataTimeInDatabase_CheckStateChanged);
            // 
            // lblLimitDataTimeInDatabaseUnits
            // 
            this.lblLimitDataTimeInDatabaseUnits.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblLimitDataTimeInDatabaseUnits.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLimitDataTimeInDatabaseUnits.Appearance.Options.UseFont = true;
            this.lblLimitDataTimeInDatabaseUnits.Location = new System.Drawing.Point(267, 55);
            this.lblLimitDataTimeInDatabaseUnits.Name = "lblLimitDataTimeInDatabaseUnits";
            this.lblLimitDataTimeInDatabaseUnits.Size = new System.Drawing.Size(28, 13);
            this.lblLimitDataTimeInDatabaseUnits.TabIndex = 48;
            this.lblLimitDataTimeInDatabaseUnits.Text = "Hours";
            // 
            // lblLimitDataTimeInDatabase
            // 
            this.lblLimitDataTimeInDatabase.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblLimitDataTimeInDatabase.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLimitDataTimeInDatabase.Appearance.Options.UseFont = true;
            this.lblLimitDataTimeInDatabase.Location = new System.Drawing.Point(3, 55);
            this.lblLimitDataTimeInDatabase.Name = "lblLimitDataTimeInDatabase";
            this.lblLimitDataTimeInDatabase.Size = new System.Drawing.Size(128, 13);
            this.lblLimitDataTimeInDatabase.TabIndex = 46;
            this.lblLimitDataTimeInDatabase.Text = "Limit data time in database:";
            // 
            // lblLimitDataSizeInDatabase
            // 
            this.lblLimitDataSizeInDatabase.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblLimitDataSizeInDatabase.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLimitDataSizeInDatabase.Appearance.Options.UseFont = true;
            this.lblLimitDataSizeInDatabase.Location = new System.Drawing.Point(3, 29);
            this.lblLimitDataSizeInDatabase.Name = "lblLimitDataSizeInDatabase";
            this.lblLimitDataSizeInDatabase.Size = new System.Drawing.Size(127, 13);
            this.lblLimitDataSizeInDatabase.TabIndex = 45;
            this.lblLimitDataSizeInDatabase.Text = "Limit data size in database:";
            // 
            // tabFolders
            // 
            this.tabFolders.Controls.Add(this.grpDirectories);
            this.tabFolders.Name = "tabFolders";
            this.tabFolders.Size = new System.Drawing.Size(871, 306);
            this.tabFolders.Text = "Folders";
            // 
            // grpDirectories
            // 
            this.grpDirectories.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDirectories.Controls.Add(this.tableLayoutPanel7);
            this.grpDirectories.Location = new System.Drawing.Point(3, 3);
            this.grpDirectories.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpDirectories.LookAndFeel.UseWindowsXPTheme = true;
            this.grpDirectories.Name = "grpDirectories";
            this.grpDirectories.Size = new System.Drawing.Size(865, 120);
            this.grpDirectories.TabIndex = 3;
            // 
            // tableLayoutPanel7
            // 
            this.tableLayoutPanel7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel7.ColumnCount = 3;
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel7.Controls.Add(this.txtBadPQZIPsDirectoryFileSizeLimit, 1, 2);
            this.tableLayoutPanel7.Controls.Add(this.txtIncomingDirectorySizeLimit, 1, 0);
            this.tableLayoutPanel7.Controls.Add(this.lblPQZIPDirectoryMaxSizeUnits, 2, 1);
            this.tableLayoutPanel7.Controls.Add(this.lblBadPQZIPDirectoryFileSizeLimitUnits, 2, 2);
            this.tableLayoutPanel7.Controls.Add(this.lblIncomingDirectorySizeLimit, 0, 0);
            this.tableLayoutPanel7.Controls.Add(this.lblIncomingDirectorySizeLimitUnits, 2, 0);
            this.tableLayoutPanel7.Controls.Add(this.lblLimitBackupPQZIPs, 0, 1);
            this.tableLayoutPanel7.Controls.Add(this.lblBadPQZIPsDirectoryFileSizeLimit, 0, 2);
            this.tableLayoutPanel7.Controls.Add(this.tableLayoutPanel8, 1, 1);
            this.tableLayoutPanel7.Location = new System.Drawing.Point(15, 27);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            this.tableLayoutPanel7.RowCount = 3;
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel7.Size = new System.Drawing.Size(845, 86);
            this.tableLayoutPanel7.TabIndex = 4;
            // 
            // txtBadPQZIPsDirectoryFileSizeLimit
            // 
            this.txtBadPQZIPsDirectoryFileSizeLimit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtBadPQZIPsDirectoryFileSizeLimit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.txtBadPQZIPsDirectoryFileSizeLimit.Location = new System.Drawing.Point(159, 62);
            this.txtBadPQZIPsDirectoryFileSizeLimit.Name = "txtBadPQZIPsDirectoryFileSizeLimit";
            this.txtBadPQZIPsDirectoryFileSizeLimit.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtBadPQZIPsDirectoryFileSizeLimit.Properties.Appearance.Options.UseFont = true;
            this.txtBadPQZIPsDirectoryFileSizeLimit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtBadPQZIPsDirectoryFileSizeLimit.Properties.Mask.EditMask = "#######";
            this.txtBadPQZIPsDirectoryFileSizeLimit.Properties.MaxValue = new decimal(new int[] {
            9999999,
            0,
            0,
            0});
            this.txtBadPQZIPsDirectoryFileSizeLimit.Size = new System.Drawing.Size(85, 20);
            this.txtBadPQZIPsDirectoryFileSizeLimit.TabIndex = 7;
            this.txtBadPQZIPsDirectoryFileSizeLimit.EditValueChanged += new System.EventHandler(this.txtBadPQZIPsDirectoryFileSizeLimit_ValueChanged);
            this.txtBadPQZIPsDirectoryFileSizeLimit.Validating += new System.ComponentModel.CancelEventHandler(this.txtBadPQZIPsDirectoryFileSizeLimit_Validating);
            // 
            // txtIncomingDirectorySizeLimit
            // 
            this.txtIncomingDirectorySizeLimit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtIncomingDirectorySizeLimit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.txtIncomingDirectorySizeLimit.Location = new System.Drawing.Point(159, 3);
            this.txtIncomingDirectorySizeLimit.Name = "txtIncomingDirectorySizeLimit";
            this.txtIncomingDirectorySizeLimit.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtIncomingDirectorySizeLimit.Properties.Appearance.Options.UseFont = true;
            this.txtIncomingDirectorySizeLimit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtIncomingDirectorySizeLimit.Properties.Mask.EditMask = "#######";
            this.txtIncomingDirectorySizeLimit.Properties.MaxValue = new decimal(new int[] {
            9999999,
            0,
            0,
            0});
            this.txtIncomingDirectorySizeLimit.Size = new System.Drawing.Size(85, 20);
            this.txtIncomingDirectorySizeLimit.TabIndex = 4;
            this.txtIncomingDirectorySizeLimit.EditValueChanged += new System.EventHandler(this.txtIncomingDirectorySizeLimit_ValueChanged);
            this.txtIncomingDirectorySizeLimit.Validating += new System.ComponentModel.CancelEventHandler(this.txtIncomingDirectorySizeLimit_Validating);
            // 
            // lblPQZIPDirectoryMaxSizeUnits
            // 
            this.lblPQZIPDirectoryMaxSizeUnits.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblPQZIPDirectoryMaxSizeUnits.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPQZIPDirectoryMaxSizeUnits.Appearance.Options.UseFont = true;
            this.lblPQZIPDirectoryMaxSizeUnits.Location = new System.Drawing.Point(250, 36);
            this.lblPQZIPDirectoryMaxSizeUnits.Name = "lblPQZIPDirectoryMaxSizeUnits";
            this.lblPQZIPDirectoryMaxSizeUnits.Size = new System.Drawing.Size(35, 13);
            this.lblPQZIPDirectoryMaxSizeUnits.TabIndex = 10;
            this.lblPQZIPDirectoryMaxSizeUnits.Text = "MBytes";
            // 
            // lblBadPQZIPDirectoryFileSizeLimitUnits
            // 
            this.lblBadPQZIPDirectoryFileSizeLimitUnits.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblBadPQZIPDirectoryFileSizeLimitUnits.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBadPQZIPDirectoryFileSizeLimitUnits.Appearance.Options.UseFont = true;
            this.lblBadPQZIPDirectoryFileSizeLimitUnits.Location = new System.Drawing.Point(250, 66);
            this.lblBadPQZIPDirectoryFileSizeLimitUnits.Name = "lblBadPQZIPDirectoryFileSizeLimitUnits";
            this.lblBadPQZIPDirectoryFileSizeLimitUnits.Size = new System.Drawing.Size(35, 13);
            this.lblBadPQZIPDirectoryFileSizeLimitUnits.TabIndex = 13;
            this.lblBadPQZIPDirectoryFileSizeLimitUnits.Text = "MBytes";
            // 
            // lblIncomingDirectorySizeLimit
            // 
            this.lblIncomingDirectorySizeLimit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblIncomingDirectorySizeLimit.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIncomingDirectorySizeLimit.Appearance.Options.UseFont = true;
            this.lblIncomingDirectorySizeLimit.Location = new System.Drawing.Point(3, 6);
            this.lblIncomingDirectorySizeLimit.Name = "lblIncomingDirectorySizeLimit";
            this.lblIncomingDirectorySizeLimit.Size = new System.Drawing.Size(116, 13);
            this.lblIncomingDirectorySizeLimit.TabIndex = 3;
            this.lblIncomingDirectorySizeLimit.Text = "Incoming folder size limit:";
            // 
            // lblIncomingDirectorySizeLimitUnits
            // 
            this.lblIncomingDirectorySizeLimitUnits.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblIncomingDirectorySizeLimitUnits.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIncomingDirectorySizeLimitUnits.Appearance.Options.UseFont = true;
            this.lblIncomingDirectorySizeLimitUnits.Location = new System.Drawing.Point(250, 6);
            this.lblIncomingDirectorySizeLimitUnits.Name = "lblIncomingDirectorySizeLimitUnits";
            this.lblIncomingDirectorySizeLimitUnits.Size = new System.Drawing.Size(35, 13);
            this.lblIncomingDirectorySizeLimitUnits.TabIndex = 5;
            this.lblIncomingDirectorySizeLimitUnits.Text = "MBytes";
            // 
            // lblLimitBackupPQZIPs
            // 
            this.lblLimitBackupPQZIPs.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblLimitBackupPQZIPs.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLimitBackupPQZIPs.Appearance.Options.UseFont = true;
            this.lblLimitBackupPQZIPs.Location = new System.Drawing.Point(3, 36);
            this.lblLimitBackupPQZIPs.Name = "lblLimitBackupPQZIPs";
            this.lblLimitBackupPQZIPs.Size = new System.Drawing.Size(150, 13);
            this.lblLimitBackupPQZIPs.TabIndex = 6;
            this.lblLimitBackupPQZIPs.Text = "Backup PQZIPs folder size limit:";
            // 
            // lblBadPQZIPsDirectoryFileSizeLimit
            // 
            this.lblBadPQZIPsDirectoryFileSizeLimit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblBadPQZIPsDirectoryFileSizeLimit.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBadPQZIPsDirectoryFileSizeLimit.Appearance.Options.UseFont = true;
            this.lblBadPQZIPsDirectoryFileSizeLimit.Location = new System.Drawing.Point(3, 66);
            this.lblBadPQZIPsDirectoryFileSizeLimit.Name = "lblBadPQZIPsDirectoryFileSizeLimit";
            this.lblBadPQZIPsDirectoryFileSizeLimit.Size = new System.Drawing.Size(148, 13);
            this.lblBadPQZIPsDirectoryFileSizeLimit.TabIndex = 11;
            this.lblBadPQZIPsDirectoryFileSizeLimit.Text = "Bad PQZIPs folder file size limit:";
            // 
            // tableLayoutPanel8
            // 
            this.tableLayoutPanel8.ColumnCount = 2;
            this.tableLayoutPanel8.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel8.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel8.Controls.Add(this.txtBackupPQZIPsDirectoryMaxSize, 1, 0);
            this.tableLayoutPanel8.Controls.Add(this.chkIsBackupPQZIPsEnabled, 0, 0);
            this.tableLayoutPanel8.Location = new System.Drawing.Point(159, 29);
            this.tableLayoutPanel8.Name = "tableLayoutPanel8";
            this.tableLayoutPanel8.RowCount = 1;
            this.tableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel8.Size = new System.Drawing.Size(85, 27);
            this.tableLayoutPanel8.TabIndex = 14;
            // 
            // txtBackupPQZIPsDirectoryMaxSize
            // 
            this.txtBackupPQZIPsDirectoryMaxSize.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtBackupPQZIPsDirectoryMaxSize.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.txtBackupPQZIPsDirectoryMaxSize.Location = new System.Drawing.Point(28, 3);
            this.txtBackupPQZIPsDirectoryMaxSize.Name = "txtBackupPQZIPsDirectoryMaxSize";
            this.txtBackupPQZIPsDirectoryMaxSize.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtBackupPQZIPsDirectoryMaxSize.Properties.Appearance.Options.UseFont = true;
            this.txtBackupPQZIPsDirectoryMaxSize.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtBackupPQZIPsDirectoryMaxSize.Properties.Mask.EditMask = "#####";
            this.txtBackupPQZIPsDirectoryMaxSize.Properties.MaxValue = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.txtBackupPQZIPsDirectoryMaxSize.Size = new System.Drawing.Size(57, 20);
            this.txtBackupPQZIPsDirectoryMaxSize.TabIndex = 6;
            this.txtBackupPQZIPsDirectoryMaxSize.EditValueChanged += new System.EventHandler(this.txtBackupPQZIPsDirectoryMaxSize_ValueChanged);
            this.txtBackupPQZIPsDirectoryMaxSize.Validating += new System.ComponentModel.CancelEventHandler(this.txtBackupPQZIPsDirectoryMaxSize_Validating);
            // 
            // chkIsBackupPQZIPsEnabled
            // 
            this.chkIsBackupPQZIPsEnabled.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkIsBackupPQZIPsEnabled.Location = new System.Drawing.Point(3, 4);
            this.chkIsBackupPQZIPsEnabled.Name = "chkIsBackupPQZIPsEnabled";
            this.chkIsBackupPQZIPsEnabled.Properties.Caption = "";
            this.chkIsBackupPQZIPsEnabled.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkIsBackupPQZIPsEnabled.Size = new System.Drawing.Size(19, 19);
            this.chkIsBackupPQZIPsEnabled.TabIndex = 5;
            this.chkIsBackupPQZIPsEnabled.CheckedChanged += new System.EventHandler(this.chkIsBackupPQZIPsEnabled_CheckedChanged);
            // 
            // tabSchedule
            // 
            this.tabSchedule.Controls.Add(this.grpSchedule);
            this.tabSchedule.Name = "tabSchedule";
            this.tabSchedule.Size = new System.Drawing.Size(871, 306);
            this.tabSchedule.Text = "Schedule";
            // 
            // grpSchedule
            // 
            this.grpSchedule.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSchedule.Controls.Add(this.tableLayoutPanel3);
            this.grpSchedule.Location = new System.Drawing.Point(3, 3);
            this.grpSchedule.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpSchedule.LookAndFeel.UseWindowsXPTheme = true;
            this.grpSchedule.Name = "grpSchedule";
            this.grpSchedule.Size = new System.Drawing.Size(865, 220);
            this.grpSchedule.TabIndex = 102;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel3.ColumnCount = 8;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.Controls.Add(this.ucWeekSelector1, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.lblPeriodicTimeGetFile, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.lblDownloadSchedule, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.cboDownloadDirection, 1, 3);
            this.tableLayoutPanel3.Controls.Add(this.cboFileDownloadMode, 1, 4);
            this.tableLayoutPanel3.Controls.Add(this.lblDownloadTimeRange, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.lblFileDownloadMode, 0, 4);
            this.tableLayoutPanel3.Controls.Add(this.lblDownloadDirection, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel4, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel5, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.txtDownloadSchedule_TimeStart, 5, 1);
            this.tableLayoutPanel3.Controls.Add(this.lblDownloadScheduleTo, 6, 1);
            this.tableLayoutPanel3.Controls.Add(this.txtDownloadSchedule_TimeEnd, 7, 1);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(15, 27);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 6;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(845, 181);
            this.tableLayoutPanel3.TabIndex = 0;
            // 
            // ucWeekSelector1
            // 
            this.ucWeekSelector1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ucWeekSelector1.Location = new System.Drawing.Point(118, 44);
            this.ucWeekSelector1.MaximumSize = new System.Drawing.Size(296, 48);
            this.ucWeekSelector1.MinimumSize = new System.Drawing.Size(296, 48);
            this.ucWeekSelector1.Name = "ucWeekSelector1";
            this.ucWeekSelector1.Size = new System.Drawing.Size(296, 48);
            this.ucWeekSelector1.TabIndex = 1;
            this.ucWeekSelector1.eWeekViewMouseClicked += new FENROBEX.Client.Winform.UIElements.Main.WeekSelector.ucWeekSelector.WeekViewMouseClickedHandler(this.ucWeekSelector1_eWeekViewMouseClicked);
            // 
            // lblPeriodicTimeGetFile
            // 
            this.lblPeriodicTimeGetFile.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblPeriodicTimeGetFile.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPeriodicTimeGetFile.Appearance.Options.UseFont = true;
            this.lblPeriodicTimeGetFile.Location = new System.Drawing.Point(3, 14);
            this.lblPeriodicTimeGetFile.Name = "lblPeriodicTimeGetFile";
            this.lblPeriodicTimeGetFile.Size = new System.Drawing.Size(109, 13);
            this.lblPeriodicTimeGetFile.TabIndex = 0;
            this.lblPeriodicTimeGetFile.Text = "Periodic time to get file:";
            // 
            // lblDownloadSchedule
            // 
            this.lblDownloadSchedule.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDownloadSchedule.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDownloadSchedule.Appearance.Options.UseFont = true;
            this.lblDownloadSchedule.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblDownloadSchedule.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.lblDownloadSchedule.LookAndFeel.UseDefaultLookAndFeel = false;
            this.lblDownloadSchedule.LookAndFeel.UseWindowsXPTheme = true;
            this.lblDownloadSchedule.Location = new System.Drawing.Point(3, 61);
            this.lblDownloadSchedule.Name = "lblDownloadSchedule";
            this.lblDownloadSchedule.Size = new System.Drawing.Size(97, 13);
            this.lblDownloadSchedule.TabIndex = 3;
            this.lblDownloadSchedule.Text = "Download schedule:";
            // 
            // cboDownloadDirection
            // 
            this.cboDownloadDirection.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cboDownloadDirection.Location = new System.Drawing.Point(118, 129);
            this.cboDownloadDirection.Name = "cboDownloadDirection";
            this.cboDownloadDirection.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboDownloadDirection.Properties.Appearance.Options.UseFont = true;
            this.cboDownloadDirection.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboDownloadDirection.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboDownloadDirection.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Key", "", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Text", "Text")});
            this.cboDownloadDirection.Properties.DisplayMember = "Text";
            this.cboDownloadDirection.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboDownloadDirection.Properties.NullText = "";
            this.cboDownloadDirection.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboDownloadDirection.Properties.ShowFooter = false;
            this.cboDownloadDirection.Properties.ShowHeader = false;
            this.cboDownloadDirection.Properties.ShowLines = false;
            this.cboDownloadDirection.Properties.ValueMember = "Key";
            this.cboDownloadDirection.Size = new System.Drawing.Size(215, 19);
            this.cboDownloadDirection.TabIndex = 7;
            this.cboDownloadDirection.Visible = false;
            this.cboDownloadDirection.EditValueChanged += new System.EventHandler(this.cboDownloadDirection_ValueChanged);
            // 
            // cboFileDownloadMode
            // 
            this.cboFileDownloadMode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cboFileDownloadMode.Location = new System.Drawing.Point(118, 154);
            this.cboFileDownloadMode.Name = "cboFileDownloadMode";
            this.cboFileDownloadMode.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboFileDownloadMode.Properties.Appearance.Options.UseFont = true;
            this.cboFileDownloadMode.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboFileDownloadMode.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboFileDownloadMode.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Key", "", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Text", "Text")});
            this.cboFileDownloadMode.Properties.DisplayMember = "Text";
            this.cboFileDownloadMode.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboFileDownloadMode.Properties.NullText = "";
            this.cboFileDownloadMode.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboFileDownloadMode.Properties.ShowFooter = false;
            this.cboFileDownloadMode.Properties.ShowHeader = false;
            this.cboFileDownloadMode.Properties.ShowLines = false;
            this.cboFileDownloadMode.Properties.ValueMember = "Key";
            this.cboFileDownloadMode.Size = new System.Drawing.Size(215, 19);
            this.cboFileDownloadMode.TabIndex = 8;
            this.cboFileDownloadMode.EditValueChanged += new System.EventHandler(this.cboFileDownloadMode_ValueChanged);
            // 
            // lblDownloadTimeRange
            // 
            this.lblDownloadTimeRange.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDownloadTimeRange.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDownloadTimeRange.Appearance.Options.UseFont = true;
            this.lblDownloadTimeRange.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblDownloadTimeRange.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.lblDownloadTimeRange.LookAndFeel.UseDefaultLookAndFeel = false;
            this.lblDownloadTimeRange.LookAndFeel.UseWindowsXPTheme = true;
            this.lblDownloadTimeRange.Location = new System.Drawing.Point(3, 104);
            this.lblDownloadTimeRange.Name = "lblDownloadTimeRange";
            this.lblDownloadTimeRange.Size = new System.Drawing.Size(103, 13);
            this.lblDownloadTimeRange.TabIndex = 110;
            this.lblDownloadTimeRange.Text = "Download time range:";
            // 
            // lblFileDownloadMode
            // 
            this.lblFileDownloadMode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblFileDownloadMode.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFileDownloadMode.Appearance.Options.UseFont = true;
            this.lblFileDownloadMode.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblFileDownloadMode.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.lblFileDownloadMode.LookAndFeel.UseDefaultLookAndFeel = false;
            this.lblFileDownloadMode.LookAndFeel.UseWindowsXPTheme = true;
            this.lblFileDownloadMode.Location = new System.Drawing.Point(3, 157);
            this.lblFileDownloadMode.Name = "lblFileDownloadMode";
            this.lblFileDownloadMode.Size = new System.Drawing.Size(91, 13);
            this.lblFileDownloadMode.TabIndex = 116;
            this.lblFileDownloadMode.Text = "File dowload mode:";
            // 
            // lblDownloadDirection
            // 
            this.lblDownloadDirection.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDownloadDirection.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDownloadDirection.Appearance.Options.UseFont = true;
            this.lblDownloadDirection.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblDownloadDirection.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.lblDownloadDirection.LookAndFeel.UseDefaultLookAndFeel = false;
            this.lblDownloadDirection.LookAndFeel.UseWindowsXPTheme = true;
            this.lblDownloadDirection.Location = new System.Drawing.Point(3, 132);
            this.lblDownloadDirection.Name = "lblDownloadDirection";
            this.lblDownloadDirection.Size = new System.Drawing.Size(94, 13);
            this.lblDownloadDirection.TabIndex = 114;
            this.lblDownloadDirection.Text = "Download direction:";
            this.lblDownloadDirection.Visible = false;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 2;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.Controls.Add(this.txtPeriodicTimeGetFile, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.lblPeriodicTimeGetFileUnits, 1, 0);
            this.tableLayoutPanel4.Location = new System.Drawing.Point(118, 3);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel4.Size = new System.Drawing.Size(200, 35);
            this.tableLayoutPanel4.TabIndex = 0;
            // 
            // txtPeriodicTimeGetFile
            // 
            this.txtPeriodicTimeGetFile.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtPeriodicTimeGetFile.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.txtPeriodicTimeGetFile.Location = new System.Drawing.Point(3, 7);
            this.txtPeriodicTimeGetFile.Name = "txtPeriodicTimeGetFile";
            this.txtPeriodicTimeGetFile.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtPeriodicTimeGetFile.Properties.Appearance.Options.UseFont = true;
            this.txtPeriodicTimeGetFile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtPeriodicTimeGetFile.Properties.Mask.EditMask = "####";
            this.txtPeriodicTimeGetFile.Properties.MaxValue = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.txtPeriodicTimeGetFile.Size = new System.Drawing.Size(72, 20);
            this.txtPeriodicTimeGetFile.TabIndex = 0;
            this.txtPeriodicTimeGetFile.EditValueChanged += new System.EventHandler(this.txtPeriodicTimeGetFile_ValueChanged);
            this.txtPeriodicTimeGetFile.Validating += new System.ComponentModel.CancelEventHandler(this.txtPeriodicTimeGetFile_Validating);
            // 
            // lblPeriodicTimeGetFileUnits
            // 
            this.lblPeriodicTimeGetFileUnits.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblPeriodicTimeGetFileUnits.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPeriodicTimeGetFileUnits.Appearance.Options.UseFont = true;
            this.lblPeriodicTimeGetFileUnits.Location = new System.Drawing.Point(81, 11);
            this.lblPeriodicTimeGetFileUnits.Name = "lblPeriodicTimeGetFileUnits";
            this.lblPeriodicTimeGetFileUnits.Size = new System.Drawing.Size(42, 13);
            this.lblPeriodicTimeGetFileUnits.TabIndex = 2;
            this.lblPeriodicTimeGetFileUnits.Text = "Seconds";
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.AutoSize = true;
            this.tableLayoutPanel5.ColumnCount = 4;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.Controls.Add(this.txtDownloadTimeRange_Start, 1, 0);
            this.tableLayoutPanel5.Controls.Add(this.chkEnableTimeRange, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.lblDownloadTimeRangeTo, 2, 0);
            this.tableLayoutPanel5.Controls.Add(this.txtDownloadTimeRange_End, 3, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(118, 98);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel5.Size = new System.Drawing.Size(360, 25);
            this.tableLayoutPanel5.TabIndex = 0;
            // 
            // txtDownloadTimeRange_Start
            // 
            this.txtDownloadTimeRange_Start.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDownloadTimeRange_Start.EditValue = "";
            this.txtDownloadTimeRange_Start.Location = new System.Drawing.Point(68, 3);
            this.txtDownloadTimeRange_Start.Name = "txtDownloadTimeRange_Start";
            this.txtDownloadTimeRange_Start.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDownloadTimeRange_Start.Properties.Appearance.Options.UseFont = true;
            this.txtDownloadTimeRange_Start.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txtDownloadTimeRange_Start.Properties.ContextMenuStrip = this.cmTimeRange;
            this.txtDownloadTimeRange_Start.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDownloadTimeRange_Start.Properties.Mask.EditMask = "g";
            this.txtDownloadTimeRange_Start.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.txtDownloadTimeRange_Start.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtDownloadTimeRange_Start.Size = new System.Drawing.Size(134, 19);
            this.txtDownloadTimeRange_Start.TabIndex = 5;
            this.txtDownloadTimeRange_Start.EditValueChanged += new System.EventHandler(this.txtDownloadTimeRange_Start_ValueChanged);
            // 
            // chkEnableTimeRange
            // 
            this.chkEnableTimeRange.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkEnableTimeRange.Location = new System.Drawing.Point(3, 3);
            this.chkEnableTimeRange.Name = "chkEnableTimeRange";
            this.chkEnableTimeRange.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkEnableTimeRange.Properties.Appearance.Options.UseFont = true;
            this.chkEnableTimeRange.Properties.AutoWidth = true;
            this.chkEnableTimeRange.Properties.Caption = "Enable:";
            this.chkEnableTimeRange.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkEnableTimeRange.Size = new System.Drawing.Size(59, 19);
            this.chkEnableTimeRange.TabIndex = 4;
            this.chkEnableTimeRange.CheckedChanged += new System.EventHandler(this.chkEnableTimeRange_CheckedChanged);
            this.chkEnableTimeRange.CheckStateChanged += new System.EventHandler(this.chkEnableTimeRange_CheckStateChanged);
            // 
            // lblDownloadTimeRangeTo
            // 
            this.lblDownloadTimeRangeTo.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDownloadTimeRangeTo.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDownloadTimeRangeTo.Appearance.Options.UseFont = true;
            this.lblDownloadTimeRangeTo.Location = new System.Drawing.Point(208, 6);
            this.lblDownloadTimeRangeTo.Name = "lblDownloadTimeRangeTo";
            this.lblDownloadTimeRangeTo.Size = new System.Drawing.Size(9, 13);
            this.lblDownloadTimeRangeTo.TabIndex = 112;
            this.lblDownloadTimeRangeTo.Text = "to";
            // 
            // txtDownloadTimeRange_End
            // 
            this.txtDownloadTimeRange_End.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDownloadTimeRange_End.EditValue = null;
            this.txtDownloadTimeRange_End.Location = new System.Drawing.Point(223, 3);
            this.txtDownloadTimeRange_End.Name = "txtDownloadTimeRange_End";
            this.txtDownloadTimeRange_End.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDownloadTimeRange_End.Properties.Appearance.Options.UseFont = true;
            this.txtDownloadTimeRange_End.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txtDownloadTimeRange_End.Properties.ContextMenuStrip = this.cmTimeRange;
            this.txtDownloadTimeRange_End.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDownloadTimeRange_End.Properties.Mask.EditMask = "g";
            this.txtDownloadTimeRange_End.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.txtDownloadTimeRange_End.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtDownloadTimeRange_End.Size = new System.Drawing.Size(134, 19);
            this.txtDownloadTimeRange_End.TabIndex = 6;
            this.txtDownloadTimeRange_End.EditValueChanged += new System.EventHandler(this.txtDownloadTimeRange_End_ValueChanged);
            // 
            // txtDownloadSchedule_TimeStart
            // 
            this.txtDownloadSchedule_TimeStart.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtDownloadSchedule_TimeStart.EditValue = new System.DateTime(((long)(0)));
            this.txtDownloadSchedule_TimeStart.Location = new System.Drawing.Point(484, 58);
            this.txtDownloadSchedule_TimeStart.Name = "txtDownloadSchedule_TimeStart";
            this.txtDownloadSchedule_TimeStart.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDownloadSchedule_TimeStart.Properties.Appearance.Options.UseFont = true;
            this.txtDownloadSchedule_TimeStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtDownloadSchedule_TimeStart.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDownloadSchedule_TimeStart.Properties.Mask.EditMask = "t";
            this.txtDownloadSchedule_TimeStart.Size = new System.Drawing.Size(68, 20);
            this.txtDownloadSchedule_TimeStart.TabIndex = 2;
            this.txtDownloadSchedule_TimeStart.EditValueChanged += new System.EventHandler(this.txtDownloadSchedule_TimeStart_ValueChanged);
            // 
            // lblDownloadScheduleTo
            // 
            this.lblDownloadScheduleTo.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDownloadScheduleTo.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDownloadScheduleTo.Appearance.Options.UseFont = true;
            this.lblDownloadScheduleTo.Location = new System.Drawing.Point(558, 61);
            this.lblDownloadScheduleTo.Name = "lblDownloadScheduleTo";
            this.lblDownloadScheduleTo.Size = new System.Drawing.Size(9, 13);
            this.lblDownloadScheduleTo.TabIndex = 108;
            this.lblDownloadScheduleTo.Text = "to";
            // 
            // txtDownloadSchedule_TimeEnd
            // 
            this.txtDownloadSchedule_TimeEnd.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtDownloadSchedule_TimeEnd.EditValue = new System.DateTime(((long)(0)));
            this.txtDownloadSchedule_TimeEnd.Location = new System.Drawing.Point(573, 58);
            this.txtDownloadSchedule_TimeEnd.Name = "txtDownloadSchedule_TimeEnd";
            this.txtDownloadSchedule_TimeEnd.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDownloadSchedule_TimeEnd.Properties.Appearance.Options.UseFont = true;
            this.txtDownloadSchedule_TimeEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtDownloadSchedule_TimeEnd.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDownloadSchedule_TimeEnd.Properties.Mask.EditMask = "t";
            this.txtDownloadSchedule_TimeEnd.Size = new System.Drawing.Size(68, 20);
            this.txtDownloadSchedule_TimeEnd.TabIndex = 3;
            this.txtDownloadSchedule_TimeEnd.EditValueChanged += new System.EventHandler(this.txtDownloadSchedule_TimeEnd_ValueChanged);
            // 
            // tabDevice
            // 
            this.tabDevice.Appearance.PageClient.BackColor = System.Drawing.Color.Transparent;
            this.tabDevice.Appearance.PageClient.Options.UseBackColor = true;
            this.tabDevice.Controls.Add(this.grpDevice);
            this.tabDevice.Name = "tabDevice";
            this.tabDevice.Size = new System.Drawing.Size(871, 306);
            this.tabDevice.Text = "Device";
            // 
            // grpDevice
            // 
            this.grpDevice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDevice.Controls.Add(this.tableLayoutPanel2);
            this.grpDevice.Location = new System.Drawing.Point(3, 3);
            this.grpDevice.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpDevice.LookAndFeel.UseWindowsXPTheme = true;
            this.grpDevice.Name = "grpDevice";
            this.grpDevice.Size = new System.Drawing.Size(865, 174);
            this.grpDevice.TabIndex = 101;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 413F));
            this.tableLayoutPanel2.Controls.Add(this.cmdSelectDeviceIP, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.cboFTPProtocol, 1, 4);
            this.tableLayoutPanel2.Controls.Add(this.lblDeviceUserName, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.txtDevicePQZIPDirectoryPath, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.txtDevicePassword, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.txtDeviceUserName, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.lblDevicePassword, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.lblDevicePQZIPDirectoryPath, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.lblFTPProtocol, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.txtDeviceIP, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblDeviceIP, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.cmdShowPassword, 2, 2);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(15, 27);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 5;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(845, 133);
            this.tableLayoutPanel2.TabIndex = 102;
            // 
            // cmdSelectDeviceIP
            // 
            this.cmdSelectDeviceIP.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSelectDeviceIP.Appearance.Options.UseFont = true;
            this.cmdSelectDeviceIP.Location = new System.Drawing.Point(434, 3);
            this.cmdSelectDeviceIP.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSelectDeviceIP.Name = "cmdSelectDeviceIP";
            this.cmdSelectDeviceIP.Size = new System.Drawing.Size(27, 23);
            this.cmdSelectDeviceIP.TabIndex = 9;
            this.cmdSelectDeviceIP.Text = "...";
            this.cmdSelectDeviceIP.Click += new System.EventHandler(this.cmdSelectDeviceIP_Click);
            // 
            // cboFTPProtocol
            // 
            this.cboFTPProtocol.Location = new System.Drawing.Point(148, 111);
            this.cboFTPProtocol.Name = "cboFTPProtocol";
            this.cboFTPProtocol.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboFTPProtocol.Properties.Appearance.Options.UseFont = true;
            this.cboFTPProtocol.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboFTPProtocol.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboFTPProtocol.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Key", "Key", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Text", "Text")});
            this.cboFTPProtocol.Properties.DisplayMember = "Text";
            this.cboFTPProtocol.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboFTPProtocol.Properties.NullText = "";
            this.cboFTPProtocol.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboFTPProtocol.Properties.ShowFooter = false;
            this.cboFTPProtocol.Properties.ShowHeader = false;
            this.cboFTPProtocol.Properties.ShowLines = false;
            this.cboFTPProtocol.Properties.ValueMember = "Key";
            this.cboFTPProtocol.Size = new System.Drawing.Size(134, 19);
            this.cboFTPProtocol.TabIndex = 13;
            this.cboFTPProtocol.EditValueChanged += new System.EventHandler(this.cboFTPProtocol_ValueChanged);
            // 
            // lblDeviceUserName
            // 
            this.lblDeviceUserName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDeviceUserName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceUserName.Appearance.Options.UseFont = true;
            this.lblDeviceUserName.Location = new System.Drawing.Point(3, 35);
            this.lblDeviceUserName.Name = "lblDeviceUserName";
            this.lblDeviceUserName.Size = new System.Drawing.Size(86, 13);
            this.lblDeviceUserName.TabIndex = 10;
            this.lblDeviceUserName.Text = "Device username:";
            // 
            // txtDevicePQZIPDirectoryPath
            // 
            this.txtDevicePQZIPDirectoryPath.Location = new System.Drawing.Point(148, 86);
            this.txtDevicePQZIPDirectoryPath.Name = "txtDevicePQZIPDirectoryPath";
            this.txtDevicePQZIPDirectoryPath.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDevicePQZIPDirectoryPath.Properties.Appearance.Options.UseFont = true;
            this.txtDevicePQZIPDirectoryPath.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDevicePQZIPDirectoryPath.Size = new System.Drawing.Size(280, 19);
            this.txtDevicePQZIPDirectoryPath.TabIndex = 12;
            this.txtDevicePQZIPDirectoryPath.TextChanged += new System.EventHandler(this.txtDevicePQZIPDirectoryPath_TextChanged);
            // 
            // txtDevicePassword
            // 
            this.txtDevicePassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDevicePassword.Location = new System.Drawing.Point(148, 59);
            this.txtDevicePassword.Name = "txtDevicePassword";
            this.txtDevicePassword.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDevicePassword.Properties.Appearance.Options.UseFont = true;
            this.txtDevicePassword.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDevicePassword.Properties.PasswordChar = '*';
            this.txtDevicePassword.Size = new System.Drawing.Size(280, 19);
            this.txtDevicePassword.TabIndex = 11;
            this.txtDevicePassword.TextChanged += new System.EventHandler(this.txtDevicePassword_TextChanged);
            // 
            // txtDeviceUserName
            // 
            this.txtDeviceUserName.Location = new System.Drawing.Point(148, 32);
            this.txtDeviceUserName.Name = "txtDeviceUserName";
            this.txtDeviceUserName.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDeviceUserName.Properties.Appearance.Options.UseFont = true;
            this.txtDeviceUserName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDeviceUserName.Size = new System.Drawing.Size(280, 19);
            this.txtDeviceUserName.TabIndex = 10;
            this.txtDeviceUserName.TextChanged += new System.EventHandler(this.txtDeviceUserName_TextChanged);
            // 
            // lblDevicePassword
            // 
            this.lblDevicePassword.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDevicePassword.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDevicePassword.Appearance.Options.UseFont = true;
            this.lblDevicePassword.Location = new System.Drawing.Point(3, 62);
            this.lblDevicePassword.Name = "lblDevicePassword";
            this.lblDevicePassword.Size = new System.Drawing.Size(85, 13);
            this.lblDevicePassword.TabIndex = 107;
            this.lblDevicePassword.Text = "Device password:";
            // 
            // lblDevicePQZIPDirectoryPath
            // 
            this.lblDevicePQZIPDirectoryPath.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDevicePQZIPDirectoryPath.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDevicePQZIPDirectoryPath.Appearance.Options.UseFont = true;
            this.lblDevicePQZIPDirectoryPath.Location = new System.Drawing.Point(3, 89);
            this.lblDevicePQZIPDirectoryPath.Name = "lblDevicePQZIPDirectoryPath";
            this.lblDevicePQZIPDirectoryPath.Size = new System.Drawing.Size(139, 13);
            this.lblDevicePQZIPDirectoryPath.TabIndex = 105;
            this.lblDevicePQZIPDirectoryPath.Text = "Device PQZIP directory path:";
            // 
            // lblFTPProtocol
            // 
            this.lblFTPProtocol.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblFTPProtocol.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFTPProtocol.Appearance.Options.UseFont = true;
            this.lblFTPProtocol.Location = new System.Drawing.Point(3, 114);
            this.lblFTPProtocol.Name = "lblFTPProtocol";
            this.lblFTPProtocol.Size = new System.Drawing.Size(65, 13);
            this.lblFTPProtocol.TabIndex = 103;
            this.lblFTPProtocol.Text = "FTP Protocol:";
            // 
            // txtDeviceIP
            // 
            this.txtDeviceIP.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtDeviceIP.EditValue = "";
            this.txtDeviceIP.Location = new System.Drawing.Point(148, 5);
            this.txtDeviceIP.Name = "txtDeviceIP";
            this.txtDeviceIP.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDeviceIP.Properties.Appearance.Options.UseFont = true;
            this.txtDeviceIP.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDeviceIP.Size = new System.Drawing.Size(280, 19);
            this.txtDeviceIP.TabIndex = 8;
            this.txtDeviceIP.TextChanged += new System.EventHandler(this.txtDeviceIP_TextChanged);
            this.txtDeviceIP.Enter += new System.EventHandler(this.txtDeviceIP_Enter);
            this.txtDeviceIP.Leave += new System.EventHandler(this.txtDeviceIP_Leave);
            // 
            // lblDeviceIP
            // 
            this.lblDeviceIP.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDeviceIP.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceIP.Appearance.Options.UseFont = true;
            this.lblDeviceIP.Location = new System.Drawing.Point(3, 8);
            this.lblDeviceIP.Name = "lblDeviceIP";
            this.lblDeviceIP.Size = new System.Drawing.Size(50, 13);
            this.lblDeviceIP.TabIndex = 102;
            this.lblDeviceIP.Text = "Device IP:";
            // 
            // cmdShowPassword
            // 
            this.cmdShowPassword.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdShowPassword.Appearance.Options.UseFont = true;
            this.cmdShowPassword.Location = new System.Drawing.Point(434, 57);
            this.cmdShowPassword.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdShowPassword.Name = "cmdShowPassword";
            this.cmdShowPassword.Size = new System.Drawing.Size(47, 23);
            this.cmdShowPassword.TabIndex = 108;
            this.cmdShowPassword.Text = "Show";
            this.cmdShowPassword.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cmdShowPassword_MouseDown);
            this.cmdShowPassword.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cmdShowPassword_MouseUp);
            // 
            // tabName
            // 
            this.tabName.Appearance.PageClient.BackColor = System.Drawing.Color.Transparent;
            this.tabName.Appearance.PageClient.Options.UseBackColor = true;
            this.tabName.Controls.Add(this.grpLabMode);
            this.tabName.Controls.Add(this.grpSummary);
            this.tabName.Name = "tabName";
            this.tabName.Size = new System.Drawing.Size(871, 306);
            this.tabName.Text = "Name";
            // 
            // grpLabMode
            // 
            this.grpLabMode.Controls.Add(this.lblEnableParametersDebug);
            this.grpLabMode.Controls.Add(this.chkEnableDebugParameters);
            this.grpLabMode.Location = new System.Drawing.Point(3, 125);
            this.grpLabMode.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpLabMode.LookAndFeel.UseWindowsXPTheme = true;
            this.grpLabMode.Name = "grpLabMode";
            this.grpLabMode.Size = new System.Drawing.Size(865, 97);
            this.grpLabMode.TabIndex = 5;
            this.grpLabMode.Text = "Lab Mode";
            // 
            // lblEnableParametersDebug
            // 
            this.lblEnableParametersDebug.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblEnableParametersDebug.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEnableParametersDebug.Appearance.Options.UseFont = true;
            this.lblEnableParametersDebug.Location = new System.Drawing.Point(42, 26);
            this.lblEnableParametersDebug.Name = "lblEnableParametersDebug";
            this.lblEnableParametersDebug.Size = new System.Drawing.Size(141, 13);
            this.lblEnableParametersDebug.TabIndex = 24;
            this.lblEnableParametersDebug.Text = "Enable parameters debugging";
            // 
            // chkEnableDebugParameters
            // 
            this.chkEnableDebugParameters.Location = new System.Drawing.Point(16, 23);
            this.chkEnableDebugParameters.Name = "chkEnableDebugParameters";
            this.chkEnableDebugParameters.Properties.Caption = "";
            this.chkEnableDebugParameters.Size = new System.Drawing.Size(20, 19);
            this.chkEnableDebugParameters.TabIndex = 0;
            this.chkEnableDebugParameters.CheckedChanged += new System.EventHandler(this.chkEnableDebugParameters_CheckedChanged);
            // 
            // grpSummary
            // 
            this.grpSummary.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSummary.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpSummary.Appearance.Options.UseFont = true;
            this.grpSummary.Controls.Add(this.tableLayoutPanel1);
            this.grpSummary.Location = new System.Drawing.Point(3, 3);
            this.grpSummary.LookAndFeel.SkinName = "Lilian";
            this.grpSummary.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpSummary.LookAndFeel.UseWindowsXPTheme = true;
            this.grpSummary.Name = "grpSummary";
            this.grpSummary.Size = new System.Drawing.Size(865, 117);
            this.grpSummary.TabIndex = 4;
            this.grpSummary.Text = "Basic Settings";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel6, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblGMTOffset, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.txtDescription, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblDescription, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblVirtualName, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtVirtualName, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(15, 27);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(845, 84);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // tableLayoutPanel6
            // 
            this.tableLayoutPanel6.ColumnCount = 3;
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel6.Controls.Add(this.cboGMTHours, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.cboGMTMins, 2, 0);
            this.tableLayoutPanel6.Controls.Add(this.labelControl1, 1, 0);
            this.tableLayoutPanel6.Location = new System.Drawing.Point(67, 53);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 1;
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel6.Size = new System.Drawing.Size(106, 28);
            this.tableLayoutPanel6.TabIndex = 11;
            // 
            // cboGMTHours
            // 
            this.cboGMTHours.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cboGMTHours.Location = new System.Drawing.Point(3, 4);
            this.cboGMTHours.Name = "cboGMTHours";
            this.cboGMTHours.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboGMTHours.Properties.Appearance.Options.UseFont = true;
            this.cboGMTHours.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboGMTHours.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboGMTHours.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("GMTHours", "GMTHours")});
            this.cboGMTHours.Properties.DisplayMember = "GMTHours";
            this.cboGMTHours.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboGMTHours.Properties.NullText = "";
            this.cboGMTHours.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboGMTHours.Properties.ShowFooter = false;
            this.cboGMTHours.Properties.ShowHeader = false;
            this.cboGMTHours.Properties.ShowLines = false;
            this.cboGMTHours.Properties.ValueMember = "GMTHours";
            this.cboGMTHours.Size = new System.Drawing.Size(42, 19);
            this.cboGMTHours.TabIndex = 2;
            this.cboGMTHours.EditValueChanged += new System.EventHandler(this.cmbGMTHours_EditValueChanged);
            // 
            // cboGMTMins
            // 
            this.cboGMTMins.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cboGMTMins.Location = new System.Drawing.Point(60, 4);
            this.cboGMTMins.Name = "cboGMTMins";
            this.cboGMTMins.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboGMTMins.Properties.Appearance.Options.UseFont = true;
            this.cboGMTMins.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboGMTMins.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboGMTMins.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("GMTMins", "GMTMins")});
            this.cboGMTMins.Properties.DisplayMember = "GMTMins";
            this.cboGMTMins.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboGMTMins.Properties.NullText = "";
            this.cboGMTMins.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboGMTMins.Properties.ShowFooter = false;
            this.cboGMTMins.Properties.ShowHeader = false;
            this.cboGMTMins.Properties.ShowLines = false;
            this.cboGMTMins.Properties.ValueMember = "GMTMins";
            this.cboGMTMins.Size = new System.Drawing.Size(42, 19);
            this.cboGMTMins.TabIndex = 3;
            this.cboGMTMins.EditValueChanged += new System.EventHandler(this.cmbGMTMins_EditValueChanged);
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Location = new System.Drawing.Point(51, 7);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(3, 13);
            this.labelControl1.TabIndex = 8;
            this.labelControl1.Text = ":";
            // 
            // lblGMTOffset
            // 
            this.lblGMTOffset.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblGMTOffset.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGMTOffset.Appearance.Options.UseFont = true;
            this.lblGMTOffset.Location = new System.Drawing.Point(3, 60);
            this.lblGMTOffset.Name = "lblGMTOffset";
            this.lblGMTOffset.Size = new System.Drawing.Size(58, 13);
            this.lblGMTOffset.TabIndex = 25;
            this.lblGMTOffset.Text = "GMT Offset:";
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(67, 28);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDescription.Properties.Appearance.Options.UseFont = true;
            this.txtDescription.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtDescription.Size = new System.Drawing.Size(197, 19);
            this.txtDescription.TabIndex = 1;
            this.txtDescription.TextChanged += new System.EventHandler(this.txtDescription_ValueChanged);
            // 
            // lblDescription
            // 
            this.lblDescription.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(3, 31);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(56, 13);
            this.lblDescription.TabIndex = 24;
            this.lblDescription.Text = "Description:";
            // 
            // lblVirtualName
            // 
            this.lblVirtualName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblVirtualName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVirtualName.Appearance.Options.UseFont = true;
            this.lblVirtualName.Location = new System.Drawing.Point(3, 6);
            this.lblVirtualName.Name = "lblVirtualName";
            this.lblVirtualName.Size = new System.Drawing.Size(31, 13);
            this.lblVirtualName.TabIndex = 23;
            this.lblVirtualName.Text = "Name:";
            // 
            // txtVirtualName
            // 
            this.txtVirtualName.Location = new System.Drawing.Point(67, 3);
            this.txtVirtualName.Name = "txtVirtualName";
            this.txtVirtualName.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtVirtualName.Properties.Appearance.Options.UseFont = true;
            this.txtVirtualName.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtVirtualName.Size = new System.Drawing.Size(197, 19);
            this.txtVirtualName.TabIndex = 0;
            this.txtVirtualName.TextChanged += new System.EventHandler(this.txtVirtualName_ValueChanged);
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xtraTabControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.xtraTabControl1.Appearance.Options.UseBackColor = true;
            this.xtraTabControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.xtraTabControl1.BorderStylePage = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.xtraTabControl1.Location = new System.Drawing.Point(10, 3);
            this.xtraTabControl1.LookAndFeel.SkinName = "FENROBEXDefault";
            this.xtraTabControl1.MultiLine = DevExpress.Utils.DefaultBoolean.True;
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.tabName;
            this.xtraTabControl1.Size = new System.Drawing.Size(878, 335);
            this.xtraTabControl1.TabIndex = 112;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabName,
            this.tabDevice,
            this.tabSchedule,
            this.tabDataProcessing,
            this.tabFolders,
            this.tabDatabase});
            this.xtraTabControl1.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.xtraTabControl1_SelectedPageChanged);
            // 
            // tabDataProcessing
            // 
            this.tabDataProcessing.Controls.Add(this.grpCalculationsGroups);
            this.tabDataProcessing.Name = "tabDataProcessing";
            this.tabDataProcessing.Size = new System.Drawing.Size(871, 306);
            this.tabDataProcessing.Text = "Data Processing";
            // 
            // grpCalculationsGroups
            // 
            this.grpCalculationsGroups.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpCalculationsGroups.Controls.Add(this.grpStatistics);
            this.grpCalculationsGroups.Controls.Add(this.grpCycleByCycle);
            this.grpCalculationsGroups.Controls.Add(this.grpClassA);
            this.grpCalculationsGroups.Location = new System.Drawing.Point(3, 3);
            this.grpCalculationsGroups.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpCalculationsGroups.LookAndFeel.UseWindowsXPTheme = true;
            this.grpCalculationsGroups.Name = "grpCalculationsGroups";
            this.grpCalculationsGroups.Size = new System.Drawing.Size(865, 301);
            this.grpCalculationsGroups.TabIndex = 4;
            // 
            // grpStatistics
            // 
            this.grpStatistics.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpStatistics.Controls.Add(this.lblFrequencyCBC);
            this.grpStatistics.Controls.Add(this.chkFrequencyCBC);
            this.grpStatistics.Controls.Add(this.chkEnableStatistics);
            this.grpStatistics.Controls.Add(this.lblEnableStatistics);
            this.grpStatistics.Location = new System.Drawing.Point(633, 21);
            this.grpStatistics.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpStatistics.LookAndFeel.UseWindowsXPTheme = true;
            this.grpStatistics.Name = "grpStatistics";
            this.grpStatistics.Size = new System.Drawing.Size(225, 271);
            this.grpStatistics.TabIndex = 30;
            this.grpStatistics.Text = "Statistics";
            // 
            // lblFrequencyCBC
            // 
            this.lblFrequencyCBC.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFrequencyCBC.Appearance.Options.UseFont = true;
            this.lblFrequencyCBC.Location = new System.Drawing.Point(64, 52);
            this.lblFrequencyCBC.Name = "lblFrequencyCBC";
            this.lblFrequencyCBC.Size = new System.Drawing.Size(122, 13);
            this.lblFrequencyCBC.TabIndex = 31;
            this.lblFrequencyCBC.Text = "Frequency Cycle by Cycle";
            // 
            // chkFrequencyCBC
            // 
            this.chkFrequencyCBC.Location = new System.Drawing.Point(39, 50);
            this.chkFrequencyCBC.Name = "chkFrequencyCBC";
            this.chkFrequencyCBC.Properties.AllowGrayed = true;
            this.chkFrequencyCBC.Properties.Caption = "";
            this.chkFrequencyCBC.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkFrequencyCBC.Size = new System.Drawing.Size(19, 19);
            this.chkFrequencyCBC.TabIndex = 28;
            this.chkFrequencyCBC.CheckedChanged += new System.EventHandler(this.chkFrequencyCBC_CheckedChanged);
            this.chkFrequencyCBC.CheckStateChanged += new System.EventHandler(this.chkFrequencyCBC_CheckStateChanged);
            // 
            // chkEnableStatistics
            // 
            this.chkEnableStatistics.Location = new System.Drawing.Point(15, 27);
            this.chkEnableStatistics.Name = "chkEnableStatistics";
            this.chkEnableStatistics.Properties.AllowGrayed = true;
            this.chkEnableStatistics.Properties.Caption = "";
            this.chkEnableStatistics.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkEnableStatistics.Size = new System.Drawing.Size(19, 19);
            this.chkEnableStatistics.TabIndex = 27;
            this.chkEnableStatistics.CheckedChanged += new System.EventHandler(this.chkEnableStatistics_CheckedChanged);
            this.chkEnableStatistics.CheckStateChanged += new System.EventHandler(this.chkEnableStatistics_CheckStateChanged);
            // 
            // lblEnableStatistics
            // 
            this.lblEnableStatistics.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEnableStatistics.Appearance.Options.UseFont = true;
            this.lblEnableStatistics.Location = new System.Drawing.Point(41, 30);
            this.lblEnableStatistics.Name = "lblEnableStatistics";
            this.lblEnableStatistics.Size = new System.Drawing.Size(76, 13);
            this.lblEnableStatistics.TabIndex = 29;
            this.lblEnableStatistics.Text = "Enable statistics";
            // 
            // grpCycleByCycle
            // 
            this.grpCycleByCycle.Controls.Add(this.lblHarmonics);
            this.grpCycleByCycle.Controls.Add(this.chkFundamentalOnly);
            this.grpCycleByCycle.Controls.Add(this.lblFundamentalOnly);
            this.grpCycleByCycle.Controls.Add(this.chkHarmonicsOnly);
            this.grpCycleByCycle.Controls.Add(this.lblHarmonicsOnly);
            this.grpCycleByCycle.Controls.Add(this.lblPower);
            this.grpCycleByCycle.Controls.Add(this.chkFundamtenalAndHarmonics);
            this.grpCycleByCycle.Controls.Add(this.lblFundamentalAndHarmonics);
            this.grpCycleByCycle.Controls.Add(this.lblFrequency);
            this.grpCycleByCycle.Controls.Add(this.chkFrequency);
            this.grpCycleByCycle.Controls.Add(this.chkCBCActiveAndReactive);
            this.grpCycleByCycle.Controls.Add(this.chkCycleByCycle);
            this.grpCycleByCycle.Controls.Add(this.lblCBCActiveAndReactive);
            this.grpCycleByCycle.Controls.Add(this.lblCycleByCycle);
            this.grpCycleByCycle.Controls.Add(this.chkCBCVoltageAndCurrent);
            this.grpCycleByCycle.Controls.Add(this.lblWaveform);
            this.grpCycleByCycle.Controls.Add(this.lblCBCVoltageAndCurrent);
            this.grpCycleByCycle.Controls.Add(this.chkWaveform);
            this.grpCycleByCycle.Location = new System.Drawing.Point(16, 21);
            this.grpCycleByCycle.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpCycleByCycle.LookAndFeel.UseWindowsXPTheme = true;
            this.grpCycleByCycle.Name = "grpCycleByCycle";
            this.grpCycleByCycle.Size = new System.Drawing.Size(206, 271);
            this.grpCycleByCycle.TabIndex = 28;
            this.grpCycleByCycle.Text = "Cycle by Cycle";
            // 
            // lblHarmonics
            // 
            this.lblHarmonics.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHarmonics.Appearance.Options.UseFont = true;
            this.lblHarmonics.Location = new System.Drawing.Point(40, 101);
            this.lblHarmonics.Name = "lblHarmonics";
            this.lblHarmonics.Size = new System.Drawing.Size(53, 13);
            this.lblHarmonics.TabIndex = 37;
            this.lblHarmonics.Text = "Harmonics:";
            // 
            // chkFundamentalOnly
            // 
            this.chkFundamentalOnly.Location = new System.Drawing.Point(38, 241);
            this.chkFundamentalOnly.Name = "chkFundamentalOnly";
            this.chkFundamentalOnly.Properties.AllowGrayed = true;
            this.chkFundamentalOnly.Properties.Caption = "";
            this.chkFundamentalOnly.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkFundamentalOnly.Size = new System.Drawing.Size(19, 19);
            this.chkFundamentalOnly.TabIndex = 35;
            this.chkFundamentalOnly.CheckedChanged += new System.EventHandler(this.chkFundamentalOnly_CheckedChanged);
            this.chkFundamentalOnly.CheckStateChanged += new System.EventHandler(this.chkFundamentalOnly_CheckStateChanged);
            // 
            // lblFundamentalOnly
            // 
            this.lblFundamentalOnly.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFundamentalOnly.Appearance.Options.UseFont = true;
            this.lblFundamentalOnly.Location = new System.Drawing.Point(63, 244);
            this.lblFundamentalOnly.Name = "lblFundamentalOnly";
            this.lblFundamentalOnly.Size = new System.Drawing.Size(83, 13);
            this.lblFundamentalOnly.TabIndex = 36;
            this.lblFundamentalOnly.Text = "Fundamental only";
            // 
            // chkHarmonicsOnly
            // 
            this.chkHarmonicsOnly.Location = new System.Drawing.Point(38, 216);
            this.chkHarmonicsOnly.Name = "chkHarmonicsOnly";
            this.chkHarmonicsOnly.Properties.AllowGrayed = true;
            this.chkHarmonicsOnly.Properties.Caption = "";
            this.chkHarmonicsOnly.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkHarmonicsOnly.Size = new System.Drawing.Size(19, 19);
            this.chkHarmonicsOnly.TabIndex = 33;
            this.chkHarmonicsOnly.CheckedChanged += new System.EventHandler(this.chkHarmonicsOnly_CheckedChanged);
            this.chkHarmonicsOnly.CheckStateChanged += new System.EventHandler(this.chkHarmonicsOnly_CheckStateChanged);
            // 
            // lblHarmonicsOnly
            // 
            this.lblHarmonicsOnly.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHarmonicsOnly.Appearance.Options.UseFont = true;
            this.lblHarmonicsOnly.Location = new System.Drawing.Point(63, 219);
            this.lblHarmonicsOnly.Name = "lblHarmonicsOnly";
            this.lblHarmonicsOnly.Size = new System.Drawing.Size(72, 13);
            this.lblHarmonicsOnly.TabIndex = 34;
            this.lblHarmonicsOnly.Text = "Harmonics only";
            // 
            // lblPower
            // 
            this.lblPower.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPower.Appearance.Options.UseFont = true;
            this.lblPower.Location = new System.Drawing.Point(40, 172);
            this.lblPower.Name = "lblPower";
            this.lblPower.Size = new System.Drawing.Size(33, 13);
            this.lblPower.TabIndex = 32;
            this.lblPower.Text = "Power:";
            // 
            // chkFundamtenalAndHarmonics
            // 
            this.chkFundamtenalAndHarmonics.Location = new System.Drawing.Point(38, 191);
            this.chkFundamtenalAndHarmonics.Name = "chkFundamtenalAndHarmonics";
            this.chkFundamtenalAndHarmonics.Properties.AllowGrayed = true;
            this.chkFundamtenalAndHarmonics.Properties.Caption = "";
            this.chkFundamtenalAndHarmonics.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkFundamtenalAndHarmonics.Size = new System.Drawing.Size(19, 19);
            this.chkFundamtenalAndHarmonics.TabIndex = 6;
            this.chkFundamtenalAndHarmonics.CheckedChanged += new System.EventHandler(this.chkFundamtenalAndHarmonics_CheckedChanged);
            this.chkFundamtenalAndHarmonics.CheckStateChanged += new System.EventHandler(this.chkFundamtenalAndHarmonics_CheckStateChanged);
            // 
            // lblFundamentalAndHarmonics
            // 
            this.lblFundamentalAndHarmonics.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFundamentalAndHarmonics.Appearance.Options.UseFont = true;
            this.lblFundamentalAndHarmonics.Location = new System.Drawing.Point(63, 194);
            this.lblFundamentalAndHarmonics.Name = "lblFundamentalAndHarmonics";
            this.lblFundamentalAndHarmonics.Size = new System.Drawing.Size(123, 13);
            this.lblFundamentalAndHarmonics.TabIndex = 31;
            this.lblFundamentalAndHarmonics.Text = "Fundamental + Harmonics";
            // 
            // lblFrequency
            // 
            this.lblFrequency.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFrequency.Appearance.Options.UseFont = true;
            this.lblFrequency.Location = new System.Drawing.Point(63, 77);
            this.lblFrequency.Name = "lblFrequency";
            this.lblFrequency.Size = new System.Drawing.Size(50, 13);
            this.lblFrequency.TabIndex = 29;
            this.lblFrequency.Text = "Frequency";
            // 
            // chkFrequency
            // 
            this.chkFrequency.Location = new System.Drawing.Point(38, 73);
            this.chkFrequency.Name = "chkFrequency";
            this.chkFrequency.Properties.AllowGrayed = true;
            this.chkFrequency.Properties.Caption = "";
            this.chkFrequency.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkFrequency.Size = new System.Drawing.Size(19, 19);
            this.chkFrequency.TabIndex = 28;
            this.chkFrequency.CheckedChanged += new System.EventHandler(this.chkFrequency_CheckedChanged);
            this.chkFrequency.CheckStateChanged += new System.EventHandler(this.chkFrequency_CheckStateChanged);
            // 
            // chkCBCActiveAndReactive
            // 
            this.chkCBCActiveAndReactive.Location = new System.Drawing.Point(38, 145);
            this.chkCBCActiveAndReactive.Name = "chkCBCActiveAndReactive";
            this.chkCBCActiveAndReactive.Properties.AllowGrayed = true;
            this.chkCBCActiveAndReactive.Properties.Caption = "";
            this.chkCBCActiveAndReactive.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkCBCActiveAndReactive.Size = new System.Drawing.Size(19, 19);
            this.chkCBCActiveAndReactive.TabIndex = 5;
            this.chkCBCActiveAndReactive.CheckedChanged += new System.EventHandler(this.chkActiveAndReactive_CheckedChanged);
            this.chkCBCActiveAndReactive.CheckStateChanged += new System.EventHandler(this.chkActiveAndReactive_CheckStateChanged);
            // 
            // chkCycleByCycle
            // 
            this.chkCycleByCycle.Location = new System.Drawing.Point(15, 26);
            this.chkCycleByCycle.Name = "chkCycleByCycle";
            this.chkCycleByCycle.Properties.AllowGrayed = true;
            this.chkCycleByCycle.Properties.Caption = "";
            this.chkCycleByCycle.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkCycleByCycle.Size = new System.Drawing.Size(19, 19);
            this.chkCycleByCycle.TabIndex = 1;
            this.chkCycleByCycle.CheckedChanged += new System.EventHandler(this.chkCycleByCycle_CheckedChanged);
            this.chkCycleByCycle.CheckStateChanged += new System.EventHandler(this.chkCycleByCycle_CheckStateChanged);
            // 
            // lblCBCActiveAndReactive
            // 
            this.lblCBCActiveAndReactive.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCBCActiveAndReactive.Appearance.Options.UseFont = true;
            this.lblCBCActiveAndReactive.Location = new System.Drawing.Point(63, 148);
            this.lblCBCActiveAndReactive.Name = "lblCBCActiveAndReactive";
            this.lblCBCActiveAndReactive.Size = new System.Drawing.Size(85, 13);
            this.lblCBCActiveAndReactive.TabIndex = 27;
            this.lblCBCActiveAndReactive.Text = "Active + Reactive";
            // 
            // lblCycleByCycle
            // 
            this.lblCycleByCycle.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCycleByCycle.Appearance.Options.UseFont = true;
            this.lblCycleByCycle.Location = new System.Drawing.Point(40, 29);
            this.lblCycleByCycle.Name = "lblCycleByCycle";
            this.lblCycleByCycle.Size = new System.Drawing.Size(68, 13);
            this.lblCycleByCycle.TabIndex = 3;
            this.lblCycleByCycle.Text = "Cycle by cycle";
            // 
            // chkCBCVoltageAndCurrent
            // 
            this.chkCBCVoltageAndCurrent.Location = new System.Drawing.Point(38, 120);
            this.chkCBCVoltageAndCurrent.Name = "chkCBCVoltageAndCurrent";
            this.chkCBCVoltageAndCurrent.Properties.AllowGrayed = true;
            this.chkCBCVoltageAndCurrent.Properties.Caption = "";
            this.chkCBCVoltageAndCurrent.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkCBCVoltageAndCurrent.Size = new System.Drawing.Size(19, 19);
            this.chkCBCVoltageAndCurrent.TabIndex = 4;
            this.chkCBCVoltageAndCurrent.CheckedChanged += new System.EventHandler(this.chkCBCVoltageAndCurrent_CheckedChanged);
            this.chkCBCVoltageAndCurrent.CheckStateChanged += new System.EventHandler(this.chkCBCVoltageAndCurrent_CheckStateChanged);
            // 
            // lblWaveform
            // 
            this.lblWaveform.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWaveform.Appearance.Options.UseFont = true;
            this.lblWaveform.Location = new System.Drawing.Point(63, 52);
            this.lblWaveform.Name = "lblWaveform";
            this.lblWaveform.Size = new System.Drawing.Size(49, 13);
            this.lblWaveform.TabIndex = 6;
            this.lblWaveform.Text = "Waveform";
            // 
            // lblCBCVoltageAndCurrent
            // 
            this.lblCBCVoltageAndCurrent.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCBCVoltageAndCurrent.Appearance.Options.UseFont = true;
            this.lblCBCVoltageAndCurrent.Location = new System.Drawing.Point(63, 122);
            this.lblCBCVoltageAndCurrent.Name = "lblCBCVoltageAndCurrent";
            this.lblCBCVoltageAndCurrent.Size = new System.Drawing.Size(82, 13);
            this.lblCBCVoltageAndCurrent.TabIndex = 25;
            this.lblCBCVoltageAndCurrent.Text = "Voltage + Current";
            // 
            // chkWaveform
            // 
            this.chkWaveform.Location = new System.Drawing.Point(38, 48);
            this.chkWaveform.Name = "chkWaveform";
            this.chkWaveform.Properties.AllowGrayed = true;
            this.chkWaveform.Properties.Caption = "";
            this.chkWaveform.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkWaveform.Size = new System.Drawing.Size(19, 19);
            this.chkWaveform.TabIndex = 2;
            this.chkWaveform.CheckedChanged += new System.EventHandler(this.chkWaveform_CheckedChanged);
            this.chkWaveform.CheckStateChanged += new System.EventHandler(this.chkWaveform_CheckStateChanged);
            // 
            // grpClassA
            // 
            this.grpClassA.Controls.Add(this.chkInterHarmonicsAngle);
            this.grpClassA.Controls.Add(this.lblInterHarmonicsAngle);
            this.grpClassA.Controls.Add(this.chkClassAFundamentalOnly);
            this.grpClassA.Controls.Add(this.lblClassAFundamentalOnly);
            this.grpClassA.Controls.Add(this.chkClassAHarmonicsOnly);
            this.grpClassA.Controls.Add(this.lblClassAHarmonicsOnly);
            this.grpClassA.Controls.Add(this.lblPowerClassA);
            this.grpClassA.Controls.Add(this.chkClassAFundamentalAndHarmonics);
            this.grpClassA.Controls.Add(this.lblClassAFundamentalAndHarmonics);
            this.grpClassA.Controls.Add(this.chkTenMinutesAgg);
            this.grpClassA.Controls.Add(this.lblTenMinutesAgg);
            this.grpClassA.Controls.Add(this.chkThreeSecondsAgg);
            this.grpClassA.Controls.Add(this.lblThreeSecondsAgg);
            this.grpClassA.Controls.Add(this.lblAggregation);
            this.grpClassA.Controls.Add(this.chkHarmonicsClassA);
            this.grpClassA.Controls.Add(this.chkClassA);
            this.grpClassA.Controls.Add(this.lblHarmonicsClassA);
            this.grpClassA.Controls.Add(this.lblClassA);
            this.grpClassA.Controls.Add(this.chkInterHarmonics);
            this.grpClassA.Controls.Add(this.lblNoneStandardParams);
            this.grpClassA.Controls.Add(this.lblInterHarmonics);
            this.grpClassA.Controls.Add(this.chkNoneStandardParameters);
            this.grpClassA.Controls.Add(this.chkCurrent);
            this.grpClassA.Controls.Add(this.lblCurrent);
            this.grpClassA.Location = new System.Drawing.Point(228, 21);
            this.grpClassA.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpClassA.LookAndFeel.UseWindowsXPTheme = true;
            this.grpClassA.Name = "grpClassA";
            this.grpClassA.Size = new System.Drawing.Size(399, 271);
            this.grpClassA.TabIndex = 29;
            this.grpClassA.Text = "Class A";
            // 
            // chkInterHarmonicsAngle
            // 
            this.chkInterHarmonicsAngle.Location = new System.Drawing.Point(61, 98);
            this.chkInterHarmonicsAngle.Name = "chkInterHarmonicsAngle";
            this.chkInterHarmonicsAngle.Properties.AllowGrayed = true;
            this.chkInterHarmonicsAngle.Properties.Caption = "";
            this.chkInterHarmonicsAngle.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkInterHarmonicsAngle.Size = new System.Drawing.Size(19, 19);
            this.chkInterHarmonicsAngle.TabIndex = 44;
            this.chkInterHarmonicsAngle.CheckedChanged += new System.EventHandler(this.chkInterHarmonicsAngle_CheckedChanged);
            this.chkInterHarmonicsAngle.CheckStateChanged += new System.EventHandler(this.chkInterHarmonicsAngle_CheckStateChanged);
            // 
            // lblInterHarmonicsAngle
            // 
            this.lblInterHarmonicsAngle.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInterHarmonicsAngle.Appearance.Options.UseFont = true;
            this.lblInterHarmonicsAngle.Location = new System.Drawing.Point(86, 101);
            this.lblInterHarmonicsAngle.Name = "lblInterHarmonicsAngle";
            this.lblInterHarmonicsAngle.Size = new System.Drawing.Size(104, 13);
            this.lblInterHarmonicsAngle.TabIndex = 45;
            this.lblInterHarmonicsAngle.Text = "Inter Harmonics Angle";
            // 
            // chkClassAFundamentalOnly
            // 
            this.chkClassAFundamentalOnly.Location = new System.Drawing.Point(38, 241);
            this.chkClassAFundamentalOnly.Name = "chkClassAFundamentalOnly";
            this.chkClassAFundamentalOnly.Properties.AllowGrayed = true;
            this.chkClassAFundamentalOnly.Properties.Caption = "";
            this.chkClassAFundamentalOnly.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkClassAFundamentalOnly.Size = new System.Drawing.Size(19, 19);
            this.chkClassAFundamentalOnly.TabIndex = 42;
            this.chkClassAFundamentalOnly.CheckedChanged += new System.EventHandler(this.chkClassAFundamentalOnly_CheckedChanged);
            this.chkClassAFundamentalOnly.CheckStateChanged += new System.EventHandler(this.chkClassAFundamentalOnly_CheckStateChanged);
            // 
            // lblClassAFundamentalOnly
            // 
            this.lblClassAFundamentalOnly.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblClassAFundamentalOnly.Appearance.Options.UseFont = true;
            this.lblClassAFundamentalOnly.Location = new System.Drawing.Point(63, 244);
            this.lblClassAFundamentalOnly.Name = "lblClassAFundamentalOnly";
            this.lblClassAFundamentalOnly.Size = new System.Drawing.Size(83, 13);
            this.lblClassAFundamentalOnly.TabIndex = 43;
            this.lblClassAFundamentalOnly.Text = "Fundamental only";
            // 
            // chkClassAHarmonicsOnly
            // 
            this.chkClassAHarmonicsOnly.Location = new System.Drawing.Point(38, 216);
            this.chkClassAHarmonicsOnly.Name = "chkClassAHarmonicsOnly";
            this.chkClassAHarmonicsOnly.Properties.AllowGrayed = true;
            this.chkClassAHarmonicsOnly.Properties.Caption = "";
            this.chkClassAHarmonicsOnly.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkClassAHarmonicsOnly.Size = new System.Drawing.Size(19, 19);
            this.chkClassAHarmonicsOnly.TabIndex = 40;
            this.chkClassAHarmonicsOnly.CheckedChanged += new System.EventHandler(this.chkClassAHarmonicsOnly_CheckedChanged);
            this.chkClassAHarmonicsOnly.CheckStateChanged += new System.EventHandler(this.chkClassAHarmonicsOnly_CheckStateChanged);
            // 
            // lblClassAHarmonicsOnly
            // 
            this.lblClassAHarmonicsOnly.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblClassAHarmonicsOnly.Appearance.Options.UseFont = true;
            this.lblClassAHarmonicsOnly.Location = new System.Drawing.Point(63, 219);
            this.lblClassAHarmonicsOnly.Name = "lblClassAHarmonicsOnly";
            this.lblClassAHarmonicsOnly.Size = new System.Drawing.Size(72, 13);
            this.lblClassAHarmonicsOnly.TabIndex = 41;
            this.lblClassAHarmonicsOnly.Text = "Harmonics only";
            // 
            // lblPowerClassA
            // 
            this.lblPowerClassA.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPowerClassA.Appearance.Options.UseFont = true;
            this.lblPowerClassA.Location = new System.Drawing.Point(40, 174);
            this.lblPowerClassA.Name = "lblPowerClassA";
            this.lblPowerClassA.Size = new System.Drawing.Size(33, 13);
            this.lblPowerClassA.TabIndex = 39;
            this.lblPowerClassA.Text = "Power:";
            // 
            // chkClassAFundamentalAndHarmonics
            // 
            this.chkClassAFundamentalAndHarmonics.Location = new System.Drawing.Point(38, 191);
            this.chkClassAFundamentalAndHarmonics.Name = "chkClassAFundamentalAndHarmonics";
            this.chkClassAFundamentalAndHarmonics.Properties.AllowGrayed = true;
            this.chkClassAFundamentalAndHarmonics.Properties.Caption = "";
            this.chkClassAFundamentalAndHarmonics.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkClassAFundamentalAndHarmonics.Size = new System.Drawing.Size(19, 19);
            this.chkClassAFundamentalAndHarmonics.TabIndex = 37;
            this.chkClassAFundamentalAndHarmonics.CheckedChanged += new System.EventHandler(this.chkClassAFundamentalAndHarmonics_CheckedChanged);
            this.chkClassAFundamentalAndHarmonics.CheckStateChanged += new System.EventHandler(this.chkClassAFundamentalAndHarmonics_CheckStateChanged);
            // 
            // lblClassAFundamentalAndHarmonics
            // 
            this.lblClassAFundamentalAndHarmonics.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblClassAFundamentalAndHarmonics.Appearance.Options.UseFont = true;
            this.lblClassAFundamentalAndHarmonics.Location = new System.Drawing.Point(63, 194);
            this.lblClassAFundamentalAndHarmonics.Name = "lblClassAFundamentalAndHarmonics";
            this.lblClassAFundamentalAndHarmonics.Size = new System.Drawing.Size(123, 13);
            this.lblClassAFundamentalAndHarmonics.TabIndex = 38;
            this.lblClassAFundamentalAndHarmonics.Text = "Fundamental + Harmonics";
            // 
            // chkTenMinutesAgg
            // 
            this.chkTenMinutesAgg.Location = new System.Drawing.Point(248, 73);
            this.chkTenMinutesAgg.Name = "chkTenMinutesAgg";
            this.chkTenMinutesAgg.Properties.AllowGrayed = true;
            this.chkTenMinutesAgg.Properties.Caption = "";
            this.chkTenMinutesAgg.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkTenMinutesAgg.Size = new System.Drawing.Size(19, 19);
            this.chkTenMinutesAgg.TabIndex = 26;
            this.chkTenMinutesAgg.CheckedChanged += new System.EventHandler(this.chkTenMinutesAgg_CheckedChanged);
            this.chkTenMinutesAgg.CheckStateChanged += new System.EventHandler(this.chkTenMinutesAgg_CheckStateChanged);
            // 
            // lblTenMinutesAgg
            // 
            this.lblTenMinutesAgg.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTenMinutesAgg.Appearance.Options.UseFont = true;
            this.lblTenMinutesAgg.Location = new System.Drawing.Point(273, 76);
            this.lblTenMinutesAgg.Name = "lblTenMinutesAgg";
            this.lblTenMinutesAgg.Size = new System.Drawing.Size(98, 13);
            this.lblTenMinutesAgg.TabIndex = 28;
            this.lblTenMinutesAgg.Text = "10 minutes + 2 hours";
            // 
            // chkThreeSecondsAgg
            // 
            this.chkThreeSecondsAgg.Location = new System.Drawing.Point(248, 48);
            this.chkThreeSecondsAgg.Name = "chkThreeSecondsAgg";
            this.chkThreeSecondsAgg.Properties.AllowGrayed = true;
            this.chkThreeSecondsAgg.Properties.Caption = "";
            this.chkThreeSecondsAgg.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkThreeSecondsAgg.Size = new System.Drawing.Size(19, 19);
            this.chkThreeSecondsAgg.TabIndex = 25;
            this.chkThreeSecondsAgg.CheckedChanged += new System.EventHandler(this.chkThreeSecondsAgg_CheckedChanged);
            this.chkThreeSecondsAgg.CheckStateChanged += new System.EventHandler(this.chkThreeSecondsAgg_CheckStateChanged);
            // 
            // lblThreeSecondsAgg
            // 
            this.lblThreeSecondsAgg.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblThreeSecondsAgg.Appearance.Options.UseFont = true;
            this.lblThreeSecondsAgg.Location = new System.Drawing.Point(273, 51);
            this.lblThreeSecondsAgg.Name = "lblThreeSecondsAgg";
            this.lblThreeSecondsAgg.Size = new System.Drawing.Size(49, 13);
            this.lblThreeSecondsAgg.TabIndex = 27;
            this.lblThreeSecondsAgg.Text = "3 seconds";
            // 
            // lblAggregation
            // 
            this.lblAggregation.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAggregation.Appearance.Options.UseFont = true;
            this.lblAggregation.Location = new System.Drawing.Point(240, 29);
            this.lblAggregation.Name = "lblAggregation";
            this.lblAggregation.Size = new System.Drawing.Size(60, 13);
            this.lblAggregation.TabIndex = 24;
            this.lblAggregation.Text = "Aggregation:";
            // 
            // chkHarmonicsClassA
            // 
            this.chkHarmonicsClassA.Location = new System.Drawing.Point(38, 124);
            this.chkHarmonicsClassA.Name = "chkHarmonicsClassA";
            this.chkHarmonicsClassA.Properties.AllowGrayed = true;
            this.chkHarmonicsClassA.Properties.Caption = "";
            this.chkHarmonicsClassA.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkHarmonicsClassA.Size = new System.Drawing.Size(19, 19);
            this.chkHarmonicsClassA.TabIndex = 10;
            this.chkHarmonicsClassA.CheckedChanged += new System.EventHandler(this.chkHarmonics_CheckedChanged);
            this.chkHarmonicsClassA.CheckStateChanged += new System.EventHandler(this.chkHarmonics_CheckStateChanged);
            // 
            // chkClassA
            // 
            this.chkClassA.Location = new System.Drawing.Point(15, 26);
            this.chkClassA.Name = "chkClassA";
            this.chkClassA.Properties.AllowGrayed = true;
            this.chkClassA.Properties.Caption = "";
            this.chkClassA.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkClassA.Size = new System.Drawing.Size(19, 19);
            this.chkClassA.TabIndex = 7;
            this.chkClassA.CheckedChanged += new System.EventHandler(this.chkClassA_CheckedChanged);
            this.chkClassA.CheckStateChanged += new System.EventHandler(this.chkClassA_CheckStateChanged);
            // 
            // lblHarmonicsClassA
            // 
            this.lblHarmonicsClassA.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHarmonicsClassA.Appearance.Options.UseFont = true;
            this.lblHarmonicsClassA.Location = new System.Drawing.Point(63, 127);
            this.lblHarmonicsClassA.Name = "lblHarmonicsClassA";
            this.lblHarmonicsClassA.Size = new System.Drawing.Size(50, 13);
            this.lblHarmonicsClassA.TabIndex = 23;
            this.lblHarmonicsClassA.Text = "Harmonics";
            // 
            // lblClassA
            // 
            this.lblClassA.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblClassA.Appearance.Options.UseFont = true;
            this.lblClassA.Location = new System.Drawing.Point(40, 29);
            this.lblClassA.Name = "lblClassA";
            this.lblClassA.Size = new System.Drawing.Size(35, 13);
            this.lblClassA.TabIndex = 16;
            this.lblClassA.Text = "Class A";
            // 
            // chkInterHarmonics
            // 
            this.chkInterHarmonics.Location = new System.Drawing.Point(38, 74);
            this.chkInterHarmonics.Name = "chkInterHarmonics";
            this.chkInterHarmonics.Properties.AllowGrayed = true;
            this.chkInterHarmonics.Properties.Caption = "";
            this.chkInterHarmonics.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkInterHarmonics.Size = new System.Drawing.Size(19, 19);
            this.chkInterHarmonics.TabIndex = 9;
            this.chkInterHarmonics.CheckedChanged += new System.EventHandler(this.chkInterHarmonics_CheckedChanged);
            this.chkInterHarmonics.CheckStateChanged += new System.EventHandler(this.chkInterHarmonics_CheckStateChanged);
            // 
            // lblNoneStandardParams
            // 
            this.lblNoneStandardParams.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNoneStandardParams.Appearance.Options.UseFont = true;
            this.lblNoneStandardParams.Location = new System.Drawing.Point(63, 151);
            this.lblNoneStandardParams.Name = "lblNoneStandardParams";
            this.lblNoneStandardParams.Size = new System.Drawing.Size(122, 13);
            this.lblNoneStandardParams.TabIndex = 17;
            this.lblNoneStandardParams.Text = "Non-Standard Parameters";
            // 
            // lblInterHarmonics
            // 
            this.lblInterHarmonics.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInterHarmonics.Appearance.Options.UseFont = true;
            this.lblInterHarmonics.Location = new System.Drawing.Point(63, 77);
            this.lblInterHarmonics.Name = "lblInterHarmonics";
            this.lblInterHarmonics.Size = new System.Drawing.Size(74, 13);
            this.lblInterHarmonics.TabIndex = 21;
            this.lblInterHarmonics.Text = "Inter Harmonics";
            // 
            // chkNoneStandardParameters
            // 
            this.chkNoneStandardParameters.Location = new System.Drawing.Point(38, 149);
            this.chkNoneStandardParameters.Name = "chkNoneStandardParameters";
            this.chkNoneStandardParameters.Properties.AllowGrayed = true;
            this.chkNoneStandardParameters.Properties.Caption = "";
            this.chkNoneStandardParameters.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkNoneStandardParameters.Size = new System.Drawing.Size(19, 19);
            this.chkNoneStandardParameters.TabIndex = 11;
            this.chkNoneStandardParameters.CheckedChanged += new System.EventHandler(this.chkNoneStandardParams_CheckedChanged);
            this.chkNoneStandardParameters.CheckStateChanged += new System.EventHandler(this.chkNoneStandardParameters_CheckStateChanged);
            // 
            // chkCurrent
            // 
            this.chkCurrent.Location = new System.Drawing.Point(38, 49);
            this.chkCurrent.Name = "chkCurrent";
            this.chkCurrent.Properties.AllowGrayed = true;
            this.chkCurrent.Properties.Caption = "";
            this.chkCurrent.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkCurrent.Size = new System.Drawing.Size(19, 19);
            this.chkCurrent.TabIndex = 8;
            this.chkCurrent.CheckedChanged += new System.EventHandler(this.chkCurrent_CheckedChanged);
            this.chkCurrent.CheckStateChanged += new System.EventHandler(this.chkCurrent_CheckStateChanged);
            // 
            // lblCurrent
            // 
            this.lblCurrent.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrent.Appearance.Options.UseFont = true;
            this.lblCurrent.Location = new System.Drawing.Point(63, 52);
            this.lblCurrent.Name = "lblCurrent";
            this.lblCurrent.Size = new System.Drawing.Size(34, 13);
            this.lblCurrent.TabIndex = 19;
            this.lblCurrent.Text = "Current";
            // 
            // ucNodeConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.xtraTabControl1);
            this.Name = "ucNodeConfig";
            this.Size = new System.Drawing.Size(888, 338);
            this.cmTimeRange.ResumeLayout(false);
            this.tabDatabase.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpAutomaticOperations)).EndInit();
            this.grpAutomaticOperations.ResumeLayout(false);
            this.tableLayoutPanel9.ResumeLayout(false);
            this.tableLayoutPanel9.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataMaxTimeInDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataMaxSizeInDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowTruncateDataAutomatically.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLimitDataSizeInDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLimitDataTimeInDatabase.Properties)).EndInit();
            this.tabFolders.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpDirectories)).EndInit();
            this.grpDirectories.ResumeLayout(false);
            this.tableLayoutPanel7.ResumeLayout(false);
            this.tableLayoutPanel7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtBadPQZIPsDirectoryFileSizeLimit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtIncomingDirectorySizeLimit.Properties)).EndInit();
            this.tableLayoutPanel8.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtBackupPQZIPsDirectoryMaxSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIsBackupPQZIPsEnabled.Properties)).EndInit();
            this.tabSchedule.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpSchedule)).EndInit();
            this.grpSchedule.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboDownloadDirection.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboFileDownloadMode.Properties)).EndInit();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPeriodicTimeGetFile.Properties)).EndInit();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDownloadTimeRange_Start.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDownloadTimeRange_Start.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableTimeRange.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDownloadTimeRange_End.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDownloadTimeRange_End.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDownloadSchedule_TimeStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDownloadSchedule_TimeEnd.Properties)).EndInit();
            this.tabDevice.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpDevice)).EndInit();
            this.grpDevice.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboFTPProtocol.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDevicePQZIPDirectoryPath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDevicePassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDeviceUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDeviceIP.Properties)).EndInit();
            this.tabName.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpLabMode)).EndInit();
            this.grpLabMode.ResumeLayout(false);
            this.grpLabMode.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableDebugParameters.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSummary)).EndInit();
            this.grpSummary.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboGMTHours.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboGMTMins.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDescription.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtVirtualName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.tabDataProcessing.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpCalculationsGroups)).EndInit();
            this.grpCalculationsGroups.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpStatistics)).EndInit();
            this.grpStatistics.ResumeLayout(false);
            this.grpStatistics.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkFrequencyCBC.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableStatistics.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpCycleByCycle)).EndInit();
            this.grpCycleByCycle.ResumeLayout(false);
            this.grpCycleByCycle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkFundamentalOnly.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkHarmonicsOnly.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFundamtenalAndHarmonics.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFrequency.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCBCActiveAndReactive.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCycleByCycle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCBCVoltageAndCurrent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkWaveform.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpClassA)).EndInit();
            this.grpClassA.ResumeLayout(false);
            this.grpClassA.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkInterHarmonicsAngle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkClassAFundamentalOnly.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkClassAHarmonicsOnly.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkClassAFundamentalAndHarmonics.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkTenMinutesAgg.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkThreeSecondsAgg.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkHarmonicsClassA.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkClassA.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkInterHarmonics.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkNoneStandardParameters.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCurrent.Properties)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
