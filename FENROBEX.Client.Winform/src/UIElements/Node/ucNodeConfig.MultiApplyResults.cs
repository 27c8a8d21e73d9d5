/*
 * Shows on the node configuration form which parameters a multi-apply accepted and which failed,
 * and prepares several of the form's pickers, menus and flags. The results handler walks two
 * dictionaries of parameter lists. It first marks the label of each accepted parameter through
 * SetFielApplied, then gives the label of each failed parameter the Error status; several
 * parameters share one composite label. Each remaining helper sets up one piece of the form: a
 * five-item quick-pick menu for the download time range, hour and minute lists for the GMT offset,
 * two-state check boxes, and a text flag in the Tag of controls that take part in multi-edit. They
 * share no fields besides the form's controls they write to, and nothing here fixes the order in
 * which they run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Node;

namespace FENROBEX.Client.Winform.UIElements.Node
{
    public partial class ucNodeConfig : ucComponentConfigBase
    {       
        #region OnUIUpdateMultiApplyResults
        /// <summary>
        /// The success pass runs completely before the error pass, so any label reached from both
        /// dictionaries gets its Error call last. Only the lists are read and the dictionary keys
        /// play no part, so a parameter listed under two keys is simply handled twice. Empty
        /// dictionaries or empty lists leave every label untouched. Because neither switch has a
        /// default, an enum member that appears in no case falls through with no effect.
        /// </summary>
        protected override void OnUIUpdateMultiApplyResults(Dictionary<string, List<Object>> AppliedOk, Dictionary<string, List<Object>> Errors)
        {
            // Each entry's list holds boxed NodeParameter values. The string key is not used for
            // the label mapping.
            foreach (KeyValuePair<string, List<Object>> pair in AppliedOk)
            {         
                // The switch unboxes each element to NodeParameter. A null element, or a box of an
                // unrelated type, makes the cast throw, and the remaining updates in both passes
                // are then never made.
                foreach (Object paramName in pair.Value)
                {       
                    //For getting proper name of label that value of parameter is specified there, using a switch on ENUMs
                    switch ((NodeParameter)paramName)
                    {
                        // Each case hands SetFielApplied a literal field name together with the
                        // label to mark. The literal is not built from the enum member name and
                        // differs from it in several cases, for example GMT_Offset passes
                        // "GMTOffset", so the member and the literal must be edited separately.
                        case NodeParameter.VirtualName: 
                            SetFielApplied("VirtualName",                              lblVirtualName);
                            break;
                        case NodeParameter.Description:
                            SetFielApplied("Description",                              lblDescription);
                            break;
                        case NodeParameter.GMT_Offset:
                            SetFielApplied("GMTOffset",                                lblGMTOffset);
                            break;
                        case NodeParameter.EnableDebugParameters:
                            SetFielApplied("EnableDebugParameters",                    lblEnableParametersDebug);
                            break;
                        case NodeParameter.PeriodicTimeGetFile:
                            SetFielApplied("PeriodicTimeGetFile",                      lblPeriodicTimeGetFile);
                            break;
                        case NodeParameter.DeviceIP:
                            SetFielApplied("DeviceIP",                                 lblDeviceIP);
                            break;
                        case NodeParameter.FileDownloadMode:
                            SetFielApplied("FileDownloadMode",                         lblFileDownloadMode);
                            break;
                        case NodeParameter.FTPProtocol:
                            SetFielApplied("FTPProtocol",                              lblFTPProtocol);
                            break;
                        case NodeParameter.DevicePQZIPDirectoryPath:
                            SetFielApplied("DevicePQZIPDirectoryPath",                 lblDevicePQZIPDirectoryPath);
                            break;
                        case NodeParameter.IncomingDirectorySizeLimit:
                            SetFielApplied("IncomingDirectorySizeLimit",               lblIncomingDirectorySizeLimit);
                            break;
                        case NodeParameter.DeviceUserName: 
                            SetFielApplied("DeviceUserName",                           lblDeviceUserName);
                            break;
                        case NodeParameter.DevicePassword: 
                            SetFielApplied("DevicePassword",                           lblDevicePassword);                      
                            break;
                        case NodeParameter.DownloadDirection:
                            SetFielApplied("DownloadDirection",                        lblDownloadDirection);
                            break;
                        // The time-range flag, start and end report onto the single
                        // lblDownloadTimeRange, each with its own field name. When all three are
                        // applied, the one label is passed to SetFielApplied three times.
                        case NodeParameter.Download_TimeRangeActivated:
                            SetFielApplied("TimeRangeActive",                          lblDownloadTimeRange);
                            break;
                        case NodeParameter.Download_TimeRangeStart:
                            SetFielApplied("DownloadTimeRange_Start",                  lblDownloadTimeRange);
                            break;
                        case NodeParameter.Download_TimeRangeEnd:
                            SetFielApplied("DownloadTimeRange_End",                    lblDownloadTimeRange);
                            break;
                        // Start, end and days of the download schedule share lblDownloadSchedule
                        // in the same way, each with a distinct field name.
                        case NodeParameter.Download_ScheduleStart:
                            SetFielApplied("ActivateDownload_TimeStart",               lblDownloadSchedule);
                            break;
                        case NodeParameter.Download_ScheduleEnd:
                            SetFielApplied("ActivateDownload_TimeEnd",                 lblDownloadSchedule);
                            break;
                        case NodeParameter.Download_ScheduleDays:
                            SetFielApplied("ActivateDownload_Days",                    lblDownloadSchedule);
                            break;  
                        // The backup-limit switch and its maximum size both land on
                        // lblLimitBackupPQZIPs, so the label reflects either one being applied.
                        case NodeParameter.LimitBackupPQZIPs:
                            SetFielApplied("IsBackupPQZIPsEnabled",                    lblLimitBackupPQZIPs);
                            break;
                        case NodeParameter.BackupPQZIPsDirectoryMaxSize:
                            SetFielApplied("BackupPQZIPsDirectoryMaxSize",             lblLimitBackupPQZIPs);
                            break;
                        case NodeParameter.BadPQZIPsDirectoryFileSizeLimitInMB:
                            SetFielApplied("BadPQZIPsDirectoryFileSizeLimitInMB",      lblBadPQZIPsDirectoryFileSizeLimit);
                            break;
                        // AllowTruncateAutomatically passes "AllowTruncateDataAutomatically",
                        // another field name that does not repeat the member name.
                        case NodeParameter.AllowTruncateAutomatically:
                            SetFielApplied("AllowTruncateDataAutomatically",           lblAllowTruncateDataAutomatically);
                            break;
                        case NodeParameter.CycleByCycle:
                            SetFielApplied("CycleByCycle",                             lblCycleByCycle);
                            break;
                        case NodeParameter.Waveform:
                            SetFielApplied("Waveform",                                 lblWaveform);
                            break;
                        case NodeParameter.Frequency:
                            SetFielApplied("Frequency",                                lblFrequency);
                            break;
                        case NodeParameter.FundamentalAndHarmonics:
                            SetFielApplied("FundamentalAndHarmonics",                  lblFundamentalAndHarmonics);
                            break;
                        case NodeParameter.HarmonicsOnly:
                            SetFielApplied("HarmonicsOnly",                            lblHarmonicsOnly);
                            break;
                        case NodeParameter.FundamentalOnly:
                            SetFielApplied("FundamentalOnly",                          lblFundamentalOnly);
                            break;
                        case NodeParameter.ClassA:
                            SetFielApplied("ClassA",                                   lblClassA);
                            break;
                        // This member passes the field name "Power" rather than its own name, and
                        // its label is lblNoneStandardParams.
                        case NodeParameter.NoneStandardParameters:
                            SetFielApplied("Power",                                    lblNoneStandardParams);
                            break;
                        case NodeParameter.Current:
                            SetFielApplied("Current",                                  lblCurrent);
                            break;
                        case NodeParameter.InterHarmonics:
                            SetFielApplied("InterHarmonics",                           lblInterHarmonics);
                            break;
                        // Harmonics marks lblHarmonicsClassA. It is a separate case from
                        // ClassAHarmonicsOnly further down, which has a label of its own.
                        case NodeParameter.Harmonics:
                            SetFielApplied("Harmonics",                                lblHarmonicsClassA);
                            break;
                        case NodeParameter.CBCVoltageAndCurrent:
                            SetFielApplied("CBCVoltageAndCurrency",                    lblCBCVoltageAndCurrent);
                            break;
                        case NodeParameter.ThreeSecondsAggregation:
                            SetFielApplied("ThreeSecondsAgg",                          lblThreeSecondsAgg);
                            break;
                        case NodeParameter.TenMinutesAggregation:
                            SetFielApplied("TenMinutesAgg",                            lblTenMinutesAgg);
                            break;
                        case NodeParameter.EnableStatistics:
                            SetFielApplied("EnableStatistics",                         lblEnableStatistics);
                            break;
                        case NodeParameter.FrequencyCBC:
                            SetFielApplied("FrequencyCBC",                             lblFrequencyCBC);
                            break;
                        case NodeParameter.ClassAHarmonicsOnly:
                            SetFielApplied("ClassAHarmonicsOnly",                      lblClassAHarmonicsOnly);
                            break;
                        case NodeParameter.ClassAFundamentalOnly:
                            SetFielApplied("ClassAFundamentalOnly",                    lblClassAFundamentalOnly);
                            break;
                        case NodeParameter.ClassAFundamentalAndHarmonics:
                            SetFielApplied("ClassAFundamentalAndHarmonics",            lblClassAFundamentalAndHarmonics);
                            break;
                        case NodeParameter.InterHarmonicsAngle:
                            SetFielApplied("InterHarmonicsAngle",                      lblInterHarmonicsAngle);
                            break;
                        // The four database cases from here pair a limit value with its enabling
                        // flag. DataMaxSizeInDatabase and LimitDataSizeInDatabase both mark
                        // lblLimitDataSizeInDatabase, and the two time members both mark
                        // lblLimitDataTimeInDatabase.
                        case NodeParameter.DataMaxSizeInDatabase:
                            SetFielApplied("DataMaxSizeInDatabase",                    lblLimitDataSizeInDatabase);
                            break;
                        case NodeParameter.DataMaxTimeInDatabase:
                            SetFielApplied("DataMaxTimeInDatabase",                    lblLimitDataTimeInDatabase);
                            break;
                        case NodeParameter.LimitDataSizeInDatabase:
                            SetFielApplied("LimitDataSizeInDatabase",                  lblLimitDataSizeInDatabase);
                            break;
                        case NodeParameter.LimitDataTimeInDatabase:
                            SetFielApplied("LimitDataTimeInDatabase",                  lblLimitDataTimeInDatabase);
                            break;
                        //Skip next params, because there is no label that allocate to them and they will be showed to user in other label(composite lables)
                        case NodeParameter.VirtualCardVoltageSource:
                        // Each member from here ends in an empty break. Since there is no default,
                        // that has the same effect as leaving the member out of the switch: no
                        // label is touched for them.
                        case NodeParameter.VirtualCardVoltageSourceSystemName:
                        case NodeParameter.VirtualCardCurrentSource:
                        case NodeParameter.VirtualCardCurrentSourceSystemName:
                        case NodeParameter.CBCActive:
                        case NodeParameter.CBCReactive:
                        case NodeParameter.CBCVoltage:
                        case NodeParameter.CBCCurrent:
                        case NodeParameter.GPSAntennaStatus:
                        case NodeParameter.CPUUsagePercentage:
                        case NodeParameter.RAMUsage:
                        case NodeParameter.FirstBootTime:
                        case NodeParameter.LastRebootTime:
                        case NodeParameter.Area:
                        case NodeParameter.GridType:
                        case NodeParameter.IncidentType:
                        case NodeParameter.IncidentPriority:
                        case NodeParameter.BackupPQZIPDirectoryPath:
                        case NodeParameter.BadPQZIPDirectoryPath:
                        case NodeParameter.IncomingPQZIPDirectoryPath:
                        case NodeParameter.NonCriticalOnboardEvents:
                        case NodeParameter.CriticalAlarmsLog:
                        case NodeParameter.CriticalFaultLog:
                        case NodeParameter.NonCriticalFaultLog:
                        case NodeParameter.NonCriticalAlarmsLog:
                        case NodeParameter.CriticalOnboardEvents:
                        case NodeParameter.OpenFaultsLog:
                        case NodeParameter.OpenAlarmLog:
                        case NodeParameter.CorrectFormatPQZIPsNames:
                            break;
                    }
                }
            }
        
            // The error pass mirrors the success pass but only sets ucConfigBase.LabelStatus.Error
            // on the label, with no field name. A label shared by several parameters gets the
            // Error call if any one of them failed, after any success-pass calls made for its
            // siblings.
            foreach (KeyValuePair<string, List<Object>> pair in Errors)
            {              
                // The unboxing rule of the success pass applies here too, so every element must be
                // a NodeParameter box.
                foreach (Object paramName in pair.Value)
                {
                    switch ((NodeParameter)paramName)
                    {
                        // The label chosen in each case must match the label chosen for the same
                        // member in the success pass, or the success mark and the error mark would
                        // land on different labels.
                        case NodeParameter.VirtualName: 
                            SetLabelStatus( lblVirtualName,                             ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.Description: 
                            SetLabelStatus( lblDescription,                             ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.GMT_Offset: 
                            SetLabelStatus( lblGMTOffset,                               ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.EnableDebugParameters: 
                            SetLabelStatus( lblEnableParametersDebug,                   ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.PeriodicTimeGetFile: 
                            SetLabelStatus( lblPeriodicTimeGetFile,                     ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.DeviceIP: 
                            SetLabelStatus( lblDeviceIP,                                ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.FileDownloadMode: 
                            SetLabelStatus( lblFileDownloadMode,                        ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.FTPProtocol: 
                            SetLabelStatus( lblFTPProtocol,                             ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.DevicePQZIPDirectoryPath: 
                            SetLabelStatus( lblDevicePQZIPDirectoryPath,                ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.IncomingDirectorySizeLimit: 
                            SetLabelStatus( lblIncomingDirectorySizeLimit,              ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.DeviceUserName: 
                            SetLabelStatus( lblDeviceUserName,                          ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.DevicePassword: 
                            SetLabelStatus( lblDevicePassword,                          ucConfigBase.LabelStatus.Error);
                            break;
                        // The time-range flag, start and end all point at lblDownloadTimeRange, so
                        // a failure in any one of them flags the whole composite label.
                        case NodeParameter.Download_TimeRangeActivated: 
                            SetLabelStatus(lblDownloadTimeRange,                        ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.DownloadDirection: 
                            SetLabelStatus( lblDownloadDirection,                       ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.Download_TimeRangeStart: 
                            SetLabelStatus( lblDownloadTimeRange,                       ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.Download_TimeRangeEnd: 
                            SetLabelStatus( lblDownloadTimeRange,                       ucConfigBase.LabelStatus.Error);
                            break;
                        // A failure in any of the three schedule parts flags lblDownloadSchedule
                        // as a whole.
                        case NodeParameter.Download_ScheduleStart: 
                            SetLabelStatus( lblDownloadSchedule,                        ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.Download_ScheduleEnd: 
                            SetLabelStatus( lblDownloadSchedule,                        ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.Download_ScheduleDays: 
                            SetLabelStatus( lblDownloadSchedule,                        ucConfigBase.LabelStatus.Error);
                            break;
                        // Both backup-limit parameters report their failure on
                        // lblLimitBackupPQZIPs.
                        case NodeParameter.LimitBackupPQZIPs: 
                            SetLabelStatus( lblLimitBackupPQZIPs,                       ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.BackupPQZIPsDirectoryMaxSize: 
                            SetLabelStatus( lblLimitBackupPQZIPs,                       ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.BadPQZIPsDirectoryFileSizeLimitInMB: 
                            SetLabelStatus( lblBadPQZIPsDirectoryFileSizeLimit,         ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.AllowTruncateAutomatically: 
                            SetLabelStatus( lblAllowTruncateDataAutomatically,          ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.CycleByCycle: 
                            SetLabelStatus( lblCycleByCycle,                            ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.Waveform: 
                            SetLabelStatus( lblWaveform,                                ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.Frequency: 
                            SetLabelStatus( lblFrequency,                               ucConfigBase.LabelStatus.Error);
                            break;
                        // FundamentalOnly, HarmonicsOnly and FundamentalAndHarmonics appear in a
                        // different order here than in the success pass. Case order inside a
                        // switch has no effect on the result.
                        case NodeParameter.FundamentalOnly: 
                            SetLabelStatus( lblFundamentalOnly,                       ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.ClassA: 
                            SetLabelStatus( lblClassA,                                  ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.NoneStandardParameters: 
                            SetLabelStatus( lblNoneStandardParams,                      ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.Current: 
                            SetLabelStatus( lblCurrent,                                 ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.InterHarmonics: 
                            SetLabelStatus( lblInterHarmonics,                          ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.Harmonics: 
                            SetLabelStatus( lblHarmonicsClassA,                         ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.CBCVoltageAndCurrent: 
                            SetLabelStatus( lblCBCVoltageAndCurrent,                    ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.HarmonicsOnly:
                            SetLabelStatus(lblHarmonicsOnly,                            ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.FundamentalAndHarmonics:
                            SetLabelStatus(lblFundamentalAndHarmonics,                  ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.ThreeSecondsAggregation: 
                            SetLabelStatus( lblThreeSecondsAgg,                         ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.TenMinutesAggregation: 
                            SetLabelStatus( lblTenMinutesAgg,                           ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.EnableStatistics: 
                            SetLabelStatus( lblEnableStatistics,                        ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.FrequencyCBC: 
                            SetLabelStatus( lblFrequencyCBC,                            ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.ClassAHarmonicsOnly: 
                            SetLabelStatus( lblClassAHarmonicsOnly,                     ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.ClassAFundamentalOnly: 
                            SetLabelStatus( lblClassAFundamentalOnly,                   ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.ClassAFundamentalAndHarmonics: 
                            SetLabelStatus( lblClassAFundamentalAndHarmonics,           ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.InterHarmonicsAngle: 
                            SetLabelStatus( lblInterHarmonicsAngle,                     ucConfigBase.LabelStatus.Error);
                            break;
                        // Each limit value and its flag again share one label, matching the
                        // pairing in the success pass.
                        case NodeParameter.DataMaxSizeInDatabase: 
                            SetLabelStatus( lblLimitDataSizeInDatabase,                 ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.DataMaxTimeInDatabase: 
                            SetLabelStatus( lblLimitDataTimeInDatabase,                 ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.LimitDataSizeInDatabase: 
                            SetLabelStatus( lblLimitDataSizeInDatabase,                 ucConfigBase.LabelStatus.Error);
                            break;
                        case NodeParameter.LimitDataTimeInDatabase: 
                            SetLabelStatus( lblLimitDataTimeInDatabase,                 ucConfigBase.LabelStatus.Error);
                            break;
                        //Skip next params, because there is no label that allocate to them and they will be showed to user in other label(composite lables)
                        case NodeParameter.VirtualCardVoltageSource:
                        // As in the success pass, these members end in an empty break and leave
                        // every label unchanged.
                        case NodeParameter.VirtualCardVoltageSourceSystemName:
                        case NodeParameter.VirtualCardCurrentSource:
                        case NodeParameter.VirtualCardCurrentSourceSystemName:
                        case NodeParameter.CBCActive:
                        case NodeParameter.CBCReactive:
                        case NodeParameter.CBCVoltage:
                        case NodeParameter.CBCCurrent:
                        case NodeParameter.GPSAntennaStatus:
                        case NodeParameter.CPUUsagePercentage:
                        case NodeParameter.RAMUsage:
                        case NodeParameter.FirstBootTime:
                        case NodeParameter.LastRebootTime:
                        case NodeParameter.Area:
                        case NodeParameter.GridType:
                        case NodeParameter.IncidentType:
                        case NodeParameter.IncidentPriority:
                        case NodeParameter.BackupPQZIPDirectoryPath:
                        case NodeParameter.BadPQZIPDirectoryPath:
                        case NodeParameter.IncomingPQZIPDirectoryPath:
                        case NodeParameter.NonCriticalOnboardEvents:
                        case NodeParameter.CriticalAlarmsLog:
                        case NodeParameter.CriticalFaultLog:
                        case NodeParameter.NonCriticalFaultLog:
                        case NodeParameter.NonCriticalAlarmsLog:
                        case NodeParameter.CriticalOnboardEvents:
                        case NodeParameter.OpenFaultsLog:
                        case NodeParameter.OpenAlarmLog:
                        case NodeParameter.CorrectFormatPQZIPsNames:
                            break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Adds nothing to the base completion handling; the call to base keeps that behaviour in
        /// place.
        /// </summary>
        protected override void OnUIApplyCompleted()
        {
            base.OnUIApplyCompleted();
        }
        
    
        #region Make Contextmenu for Download Time Range Control
        /// <summary>
        /// Rebuilds cmTimeRange with five presets, top to bottom: last year, last month, last week,
        /// last day and last hour. Each item gets its text from LanguagePack.Instance.Translate
        /// with its own resource key and is wired to its own click handler.
        /// </summary>
        private void CreateContextMenu()
        {
            // Clearing first means a repeated call replaces the items instead of appending a
            // second set.
            cmTimeRange.Items.Clear();

            ToolStripMenuItem menu = null;

            // The text is fetched when the item is built and stored in it, so a later language
            // change shows up only after this method runs again.
            menu = new ToolStripMenuItem(LanguagePack.Instance.Translate("ContextMenu_LastYear"), null, lastYearToolStripMenuItem_Click);
            if (!cmTimeRange.Items.Contains(menu))
            {
                cmTimeRange.Items.Add(menu);
            }
            
            // Items are added in call order, so moving one of these blocks moves the entry in the
            // menu.
            menu = new ToolStripMenuItem(LanguagePack.Instance.Translate("ContextMenu_LastMonth"), null, lastMonthToolStripMenuItem_Click);
            if (!cmTimeRange.Items.Contains(menu))
            {
                cmTimeRange.Items.Add(menu);
            }
            
            menu = new ToolStripMenuItem(LanguagePack.Instance.Translate("ContextMenu_LastWeek"), null, lastWeekToolStripMenuItem_Click);
            if (!cmTimeRange.Items.Contains(menu))
            {
                cmTimeRange.Items.Add(menu);
            }
            
            menu = new ToolStripMenuItem(LanguagePack.Instance.Translate("ContextMenu_LastDay"), null, lastDayToolStripMenuItem_Click);
            if (!cmTimeRange.Items.Contains(menu))
            {
                cmTimeRange.Items.Add(menu);
            }
            
            // The hour preset is added last and therefore sits at the bottom of the menu.
            menu = new ToolStripMenuItem(LanguagePack.Instance.Translate("ContextMenu_LastHour"), null, lastHourToolStripMenuItem_Click);
            if (!cmTimeRange.Items.Contains(menu))
            {
                cmTimeRange.Items.Add(menu);
            }
        }
        #endregion
      
        #region ChekBoxes Init
        
        /// <summary>
        /// With AllowGrayed false, a DevExpress CheckEdit toggles only between checked and
        /// unchecked, so clicking can no longer leave the box in the indeterminate state.
        /// </summary>
        private void DisableChkBoxGrayState(CheckEdit chkbox)
        {
            chkbox.Properties.AllowGrayed = false;
        }

        #endregion
 
        #region Fill GMT-Offset Hour and min
        /// <summary>
        /// Fills the two GMT offset pickers from freshly built one-column DataTables and selects
        /// zero hours and zero minutes. The hour list runs from "-12" to "13" in 26 rows, and the
        /// minute list holds "00" to "59" in 60 rows. All values are text, and positive hours carry
        /// no plus sign.
        /// </summary>
        private void FillGMTList()
        {
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("GMTHours");
            dt.Columns.Add(dc);

            // One array is reused for every row. DataRowCollection.Add copies its values into a
            // new DataRow, so overwriting row[0] afterwards does not alter rows already added.
            String[] row = new String[1];

            // Counting down puts the negative offsets in ascending order: i = 12 gives "-12" first
            // and i = 1 gives "-01" last. Zero is not produced in this loop.
            for (int i = 12; i > 0; i--)
            {
                row[0] = "-" + i.ToString("D2");

                dt.Rows.Add(row);
            }
            
            // Covers 0 to 13 inclusive, adding 14 rows after the 12 negative ones.
            for (int i = 0; i < 14; i++)
            {
                // For i = 0 the string "0" plus 0 becomes "00". The other values use D2, so 7
                // becomes "07".
                if (i == 0)
                {
                    row[0] = "0" + i;
                }
                else
                {
                    row[0] = i.ToString("D2");
                }

                dt.Rows.Add(row);
            }

            // The data source is assigned before the selection. "00" is the text of a row created
            // above.
            cboGMTHours.Properties.DataSource = dt;
            cboGMTHours.EditValue = "00";

            DataTable dtMins = new DataTable();
            DataColumn dcMins = new DataColumn("GMTMins");
            dtMins.Columns.Add(dcMins);

            // Minutes run from 0 to 59 as two-digit text, for example 5 becomes "05", so any
            // minute can be chosen, not only quarter hours.
            for (int i = 0; i < 60; i++)
            {
                row[0] = i.ToString("D2");

                dtMins.Rows.Add(row);
            }

            // The same single array fills this second table. A fresh table is used so the minute
            // column stays separate from the hour column.
            cboGMTMins.Properties.DataSource = dtMins;
            cboGMTMins.EditValue = "00";
        }

        #endregion

        #region Set Controls MultiControlSupport Flag

        /// <summary>
        /// Marks the listed controls for multi-edit by storing the name of
        /// ControlMultiSupport.True, as text, in each control's Tag. This replaces whatever the Tag
        /// held before; controls not listed keep their existing Tag.
        /// </summary>
        protected override void SetControlsMultiFlag()
        {
            // ToString yields the member name, so the Tag holds text such as "True", not the enum
            // value itself.
            chkCycleByCycle.Tag         =   ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkWaveform.Tag             =   ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkFrequency.Tag            =   ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkClassA.Tag               =   ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkNoneStandardParameters.Tag = ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkCurrent.Tag              =   ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkInterHarmonics.Tag       =   ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkHarmonicsClassA.Tag      =   ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkCBCVoltageAndCurrent.Tag =   ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkCBCActiveAndReactive.Tag =   ucComponentConfigBase.ControlMultiSupport.True.ToString();
            // The hour and minute pickers of the GMT offset receive the same flag as the check
            // boxes.
            cboGMTHours.Tag             =   ucComponentConfigBase.ControlMultiSupport.True.ToString();
            cboGMTMins.Tag              =   ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkThreeSecondsAgg.Tag =    ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkTenMinutesAgg.Tag =      ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkEnableStatistics.Tag =   ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkHarmonicsOnly.Tag =      ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkFundamtenalAndHarmonics.Tag = ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkFundamentalOnly.Tag =    ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkClassAHarmonicsOnly.Tag =ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkClassAFundamentalOnly.Tag =ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkClassAFundamentalAndHarmonics.Tag =ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkCBCVoltageAndCurrent.Tag = ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkCBCActiveAndReactive.Tag = ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkInterHarmonicsAngle.Tag = ucComponentConfigBase.ControlMultiSupport.True.ToString();
            chkFrequencyCBC.Tag = ucComponentConfigBase.ControlMultiSupport.True.ToString();
        }

        #endregion
    }
}
