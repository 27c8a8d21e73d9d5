/*
 * Shows the result of applying node settings on this configuration control's caption labels. After
 * an apply round, OnUIUpdateApplyResults receives two lists of boxed NodeParameter values. The
 * first pass sends each successfully applied parameter to SetFielApplied, with a field key string
 * and the label that captions that field. The second pass marks the label of each rejected
 * parameter with LabelStatus.Error. Several parameters share one label, so a label can get more
 * than one call per round, and the error pass always runs after the applied pass. Some parameters
 * have no label here; they are matched but change nothing on screen.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Windows.Forms;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Node;

namespace FENROBEX.Client.Winform.UIElements.Node
{
    public partial class ucNodeConfig : ucComponentConfigBase
    {
        /// <summary>
        /// Override of the ucComponentConfigBase hook, called with the outcome of an apply. Both
        /// lists must be non-null. Each element must be a boxed NodeParameter, because both foreach
        /// loops unbox every object element to that enum. A null element or an element of another
        /// boxed type throws when it is reached, and labels for elements earlier in the list have
        /// already been updated by then. Empty lists leave every label untouched. The method
        /// returns nothing; all its effect goes through SetFielApplied and SetLabelStatus.
        /// </summary>
        protected override void OnUIUpdateApplyResults(List<object> AppliedOk, List<object> Errors)
        {
            // Elements are handled in list order. That order matters only where two parameters
            // share a label, because then the same label gets one call per parameter, in the
            // sequence the caller built the list.
            foreach (NodeParameter A in AppliedOk)
            {
                // Each case pairs a key string with a label. The key usually equals the enum
                // member name, but not always: GMT_Offset passes "GMTOffset", and TimeRangeStart
                // and TimeRangeEnd pass "DownloadTimeRange_Start" and "DownloadTimeRange_End".
                // When adding a parameter, copy the key SetFielApplied expects rather than
                // assuming the enum name. The switch has no default branch, so a NodeParameter
                // value with no case here is skipped without any call or error.
                switch (A)
                {
                    case NodeParameter.VirtualName:
                        SetFielApplied("VirtualName", lblVirtualName);
                        break;

                    case NodeParameter.Description:
                        SetFielApplied("Description", lblDescription);
                        break;
                    case NodeParameter.GMT_Offset:
                        // The key drops the underscore of the enum name: "GMTOffset", not
                        // "GMT_Offset".
                        SetFielApplied("GMTOffset", lblGMTOffset);
                        break;
                    case NodeParameter.EnableDebugParameters:
                        SetFielApplied("EnableDebugParameters", lblEnableParametersDebug);
                        break;
                    case NodeParameter.PeriodicTimeGetFile:
                        SetFielApplied("PeriodicTimeGetFile", lblPeriodicTimeGetFile);
                        break;
                    case NodeParameter.DeviceIP:
                        SetFielApplied("DeviceIP", lblDeviceIP);
                        break;
                    case NodeParameter.FileDownloadMode:
                        SetFielApplied("FileDownloadMode", lblFileDownloadMode);
                        break;
                    case NodeParameter.FTPProtocol:
                        SetFielApplied("FTPProtocol", lblFTPProtocol);
                        break;
                    case NodeParameter.DevicePQZIPDirectoryPath:
                        SetFielApplied("DevicePQZIPDirectoryPath", lblDevicePQZIPDirectoryPath);
                        break;
                    case NodeParameter.IncomingDirectorySizeLimit:
                        SetFielApplied("IncomingDirectorySizeLimit", lblIncomingDirectorySizeLimit);
                        break;
                    case NodeParameter.DeviceUserName:
                        SetFielApplied("DeviceUserName", lblDeviceUserName);
                        break;
                    case NodeParameter.DevicePassword:
                        SetFielApplied("DevicePassword", lblDevicePassword);
                        break;
                    case NodeParameter.DownloadDirection:
                        SetFielApplied("DownloadDirection", lblDownloadDirection);
                        break;
                    // TimeRangeActive, TimeRangeStart and TimeRangeEnd all go to
                    // lblDownloadTimeRange, each with its own key. If all three are applied in one
                    // round, that label gets three SetFielApplied calls, in the order the three
                    // values sit in AppliedOk.
                    case NodeParameter.TimeRangeActive:
                        SetFielApplied("TimeRangeActive", lblDownloadTimeRange);
                        break;
                    case NodeParameter.TimeRangeStart:
                        // This key is "DownloadTimeRange_Start", not the enum name TimeRangeStart,
                        // and the End case below follows the same pattern. Changing either string
                        // changes what SetFielApplied receives for the shared time-range label.
                        SetFielApplied("DownloadTimeRange_Start", lblDownloadTimeRange);
                        break;
                    case NodeParameter.TimeRangeEnd:
                        SetFielApplied("DownloadTimeRange_End", lblDownloadTimeRange);
                        break;
                    // The three ActivateDownload parameters (start time, end time and days) share
                    // lblDownloadSchedule. A schedule edit that touches all three therefore
                    // produces three calls on one label, each with a different key.
                    case NodeParameter.ActivateDownload_TimeStart:
                        SetFielApplied("ActivateDownload_TimeStart", lblDownloadSchedule);
                        break;
                    case NodeParameter.ActivateDownload_TimeEnd:
                        SetFielApplied("ActivateDownload_TimeEnd", lblDownloadSchedule);
                        break;
                    case NodeParameter.ActivateDownload_Days:
                        SetFielApplied("ActivateDownload_Days", lblDownloadSchedule);
                        break;
                    // The backup enable flag and the backup directory size limit both report on
                    // lblLimitBackupPQZIPs, so either result lands on the same caption.
                    case NodeParameter.IsBackupPQZIPsEnabled:
                        SetFielApplied("IsBackupPQZIPsEnabled", lblLimitBackupPQZIPs);
                        break;
                    case NodeParameter.BackupPQZIPsDirectoryMaxSize:
                        SetFielApplied("BackupPQZIPsDirectoryMaxSize", lblLimitBackupPQZIPs);
                        break;
                    case NodeParameter.BadPQZIPsDirectoryFileSizeLimitInMB:
                        SetFielApplied("BadPQZIPsDirectoryFileSizeLimitInMB", lblBadPQZIPsDirectoryFileSizeLimit);
                        break;
                    case NodeParameter.AllowTruncateDataAutomatically:
                        SetFielApplied("AllowTruncateDataAutomatically", lblAllowTruncateDataAutomatically);
                        break;
                    case NodeParameter.CycleByCycle:
                        SetFielApplied("CycleByCycle", lblCycleByCycle);
                        break;
                    case NodeParameter.Waveform:
                        SetFielApplied("Waveform", lblWaveform);
                        break;
                    case NodeParameter.Frequency:
                        SetFielApplied("Frequency", lblFrequency);
                        break;
                    case NodeParameter.ClassA:
                        SetFielApplied("ClassA", lblClassA);
                        break;
                    case NodeParameter.Power:
                        // Power reports on lblNoneStandardParams, and Harmonics below reports on
                        // lblHarmonicsClassA. For these two the label names do not follow the
                        // parameter names, so use this switch, not name matching, to find which
                        // caption belongs to a parameter.
                        SetFielApplied("Power", lblNoneStandardParams);
                        break;
                    case NodeParameter.Current:
                        SetFielApplied("Current", lblCurrent);
                        break;
                    case NodeParameter.InterHarmonics:
                        SetFielApplied("InterHarmonics", lblInterHarmonics);
                        break;
                    case NodeParameter.Harmonics:
                        SetFielApplied("Harmonics", lblHarmonicsClassA);
                        break;
                    case NodeParameter.CBCVoltageAndCurrent:
                        SetFielApplied("CBCVoltageAndCurrent", lblCBCVoltageAndCurrent);
                        break;
                    case NodeParameter.FundamentalAndHarmonics:
                        SetFielApplied("FundamentalAndHarmonics", lblFundamentalAndHarmonics);
                        break;
                    case NodeParameter.CBCActiveAndReative:
                        SetFielApplied("CBCActiveAndReative", lblCBCActiveAndReactive);
                        break;
                    case NodeParameter.HarmonicsOnly:
                        SetFielApplied("HarmonicsOnly", lblHarmonicsOnly);
                        break;
                    case NodeParameter.FundamentalOnly:
                        SetFielApplied("FundamentalOnly", lblFundamentalOnly);
                        break;
                    case NodeParameter.ThreeSecondsAgg:
                        SetFielApplied("ThreeSecondsAgg", lblThreeSecondsAgg);
                        break;
                    case NodeParameter.TenMinutesAgg:
                        SetFielApplied("TenMinutesAgg", lblTenMinutesAgg);
                        break;
                    case NodeParameter.EnableStatistics:
                        SetFielApplied("EnableStatistics", lblEnableStatistics);
                        break;
                    case NodeParameter.FrequencyCBC:
                        SetFielApplied("FrequencyCBC", lblFrequencyCBC);
                        break;

                    case NodeParameter.ClassAHarmonicsOnly:
                        SetFielApplied("ClassAHarmonicsOnly", lblClassAHarmonicsOnly);
                        break;
                    case NodeParameter.ClassAFundamentalOnly:
                        SetFielApplied("ClassAFundamentalOnly", lblClassAFundamentalOnly);
                        break;
                    case NodeParameter.ClassAFundamentalAndHarmonics:
                        SetFielApplied("ClassAFundamentalAndHarmonics", lblClassAFundamentalAndHarmonics);
                        break;

                    case NodeParameter.InterHarmonicsAngle:
                        SetFielApplied("InterHarmonicsAngle", lblInterHarmonicsAngle);
                        break;
                    // DataMaxSizeInDatabase and LimitDataSizeInDatabase both map to
                    // lblLimitDataSizeInDatabase. The Time pair that follows both map to
                    // lblLimitDataTimeInDatabase. Each pair shares a label but keeps its own key.
                    case NodeParameter.DataMaxSizeInDatabase:
                        SetFielApplied("DataMaxSizeInDatabase", lblLimitDataSizeInDatabase);
                        break;
                    case NodeParameter.DataMaxTimeInDatabase:
                        SetFielApplied("DataMaxTimeInDatabase", lblLimitDataTimeInDatabase);
                        break;
                    case NodeParameter.LimitDataSizeInDatabase:
                        SetFielApplied("LimitDataSizeInDatabase", lblLimitDataSizeInDatabase);
                        break;
                    case NodeParameter.LimitDataTimeInDatabase:
                        SetFielApplied("LimitDataTimeInDatabase", lblLimitDataTimeInDatabase);
                        break;

                    // From here to the end of the switch, each case only breaks. These parameters
                    // have no label on this control, so an applied result for any of them changes
                    // nothing on screen. The effect is the same as a value with no case at all.
                    case NodeParameter.HostID:
                        break;
                    case NodeParameter.LinkedPQZIPsDirectory:
                        break;
                    case NodeParameter.PQZIPsDirectory:
                        break;
                    case NodeParameter.BadPQZIPsDirectory:
                        break;
                    case NodeParameter.BackupPQZIPsDirectory:
                        break;
                    case NodeParameter.ProcessedLinkedPQZIPDirectory:
                        break;
                    case NodeParameter.TeemViewerDirecotry:
                        break;
                    case NodeParameter.DaysWholeDataIsRetainedInDatabase:
                        break;
                    case NodeParameter.MinNumberOfDaysWholeDataIsRetainedInDatabase:
                        break;
                    case NodeParameter.IncomingDirectory:
                        break;
                    case NodeParameter.IncomingDirectorySizeInMB:
                        break;
                    case NodeParameter.GetStatusFromMaster_FrequencyInHours:
                        break;
                    case NodeParameter.GetStatusFromMaster_LastRan:
                        break;
                    case NodeParameter.SendAlarms_LastRan:
                        break;
                    case NodeParameter.StatusFileWriteFrequencyInHours:
                        break;
                    case NodeParameter.LastRan_StatusFileWrite:
                        break;
                    case NodeParameter.LastRan_EnrollDevices:
                        break;
                    case NodeParameter.LastFreeMeasurementSentTime:
                        break;
                    case NodeParameter.LastLoggedInIP:
                        break;
                    case NodeParameter.LastConnectedTimeGMTDateTime:
                        break;
                    case NodeParameter.LastDisconnectedTimeGMTDateTime:
                        break;
                    case NodeParameter.LastConnectedDurationInSeconds:
                        break;
                    case NodeParameter.LastConnectionComment:
                        break;
                }
            }
            // Runs only after the applied pass has finished. For a label touched in both passes in
            // one round, the Error status set here is therefore the last call it gets. Example:
            // TimeRangeStart in AppliedOk and TimeRangeEnd in Errors gives lblDownloadTimeRange a
            // SetFielApplied call first, then SetLabelStatus with LabelStatus.Error.
            foreach (NodeParameter B in Errors)
            {
                // Uses the same parameter-to-label mapping as the applied pass, but the cases are
                // in a different order and no key string is passed; showing an error needs only
                // the label. There is no default branch, so a failed parameter without a case
                // shows no error. When adding a parameter, give it a case in both switches with
                // the same label, or its failure will go unmarked while its success still shows.
                switch (B)
                {

                    case NodeParameter.VirtualName:
                        // Each error case makes the same single call, differing only in the label.
                        // The status value is always LabelStatus.Error in this pass.
                        SetLabelStatus(lblVirtualName, LabelStatus.Error);
                        break;

                    case NodeParameter.Description:
                        SetLabelStatus(lblDescription, LabelStatus.Error);
                        break;

                    case NodeParameter.GMT_Offset:
                        SetLabelStatus(lblGMTOffset, LabelStatus.Error);
                        break;

                    case NodeParameter.EnableDebugParameters:
                        SetLabelStatus(lblEnableParametersDebug, LabelStatus.Error);
                        break;

                    case NodeParameter.PeriodicTimeGetFile:
                        SetLabelStatus(lblPeriodicTimeGetFile, LabelStatus.Error);
                        break;

                    case NodeParameter.DeviceIP:
                        SetLabelStatus(lblDeviceIP, LabelStatus.Error);
                        break;

                    case NodeParameter.FileDownloadMode:
                        SetLabelStatus(lblFileDownloadMode, LabelStatus.Error);
                        break;

                    case NodeParameter.FTPProtocol:
                        SetLabelStatus(lblFTPProtocol, LabelStatus.Error);
                        break;

                    case NodeParameter.DevicePQZIPDirectoryPath:
                        SetLabelStatus(lblDevicePQZIPDirectoryPath, LabelStatus.Error);
                        break;

                    case NodeParameter.IncomingDirectorySizeLimit:
                        SetLabelStatus(lblIncomingDirectorySizeLimit, LabelStatus.Error);
                        break;

                    case NodeParameter.DeviceUserName:
                        SetLabelStatus(lblDeviceUserName, LabelStatus.Error);
                        break;

                    case NodeParameter.DevicePassword:
                        SetLabelStatus(lblDevicePassword, LabelStatus.Error);
                        break;
                    // TimeRangeActive, TimeRangeStart and TimeRangeEnd again share
                    // lblDownloadTimeRange. If two of them fail, the label receives the Error
                    // status twice, and one failing member is enough to mark the whole time-range
                    // caption.
                    case NodeParameter.TimeRangeActive:
                        SetLabelStatus(lblDownloadTimeRange, LabelStatus.Error);
                        break;
                    case NodeParameter.DownloadDirection:
                        SetLabelStatus(lblDownloadDirection, LabelStatus.Error);
                        break;
                    case NodeParameter.TimeRangeStart:
                        SetLabelStatus(lblDownloadTimeRange, LabelStatus.Error);
                        break;
                    case NodeParameter.TimeRangeEnd:
                        SetLabelStatus(lblDownloadTimeRange, LabelStatus.Error);
                        break;
                    // Any failure among the schedule start time, end time or days marks the single
                    // lblDownloadSchedule caption, matching the shared label used in the applied
                    // pass.
                    case NodeParameter.ActivateDownload_TimeStart:
                        SetLabelStatus(lblDownloadSchedule, LabelStatus.Error);
                        break;
                    case NodeParameter.ActivateDownload_TimeEnd:
                        SetLabelStatus(lblDownloadSchedule, LabelStatus.Error);
                        break;
                    case NodeParameter.ActivateDownload_Days:
                        SetLabelStatus(lblDownloadSchedule, LabelStatus.Error);
                        break;
                    // A failure of either the backup enable flag or the backup size limit marks
                    // lblLimitBackupPQZIPs, so the caption cannot show which of the two failed.
                    case NodeParameter.IsBackupPQZIPsEnabled:
                        SetLabelStatus(lblLimitBackupPQZIPs, LabelStatus.Error);
                        break;
                    case NodeParameter.BackupPQZIPsDirectoryMaxSize:
                        SetLabelStatus(lblLimitBackupPQZIPs, LabelStatus.Error);
                        break;
                    case NodeParameter.BadPQZIPsDirectoryFileSizeLimitInMB:
                        SetLabelStatus(lblBadPQZIPsDirectoryFileSizeLimit, LabelStatus.Error);
                        break;
                    case NodeParameter.AllowTruncateDataAutomatically:
                        SetLabelStatus(lblAllowTruncateDataAutomatically, LabelStatus.Error);
                        break;
                    case NodeParameter.CycleByCycle:
                        SetLabelStatus(lblCycleByCycle, LabelStatus.Error);
                        break;
                    case NodeParameter.Waveform:
                        SetLabelStatus(lblWaveform, LabelStatus.Error);
                        break;
                    case NodeParameter.Frequency:
                        SetLabelStatus(lblFrequency, LabelStatus.Error);
                        break;
                    case NodeParameter.ClassA:
                        SetLabelStatus(lblClassA, LabelStatus.Error);
                        break;
                    case NodeParameter.Power:
                        // Power's failure shows on lblNoneStandardParams, the same label the
                        // applied pass uses for it. Keep the two passes aligned when moving a
                        // field to another label.
                        SetLabelStatus(lblNoneStandardParams, LabelStatus.Error);
                        break;
                    case NodeParameter.Current:
                        SetLabelStatus(lblCurrent, LabelStatus.Error);
                        break;
                    case NodeParameter.InterHarmonics:
                        SetLabelStatus(lblInterHarmonics, LabelStatus.Error);
                        break;
                    case NodeParameter.Harmonics:
                        // Harmonics again maps to lblHarmonicsClassA, not to a label named after
                        // the parameter, mirroring the applied pass.
                        SetLabelStatus(lblHarmonicsClassA, LabelStatus.Error);
                        break;
                    case NodeParameter.CBCVoltageAndCurrent:
                        SetLabelStatus(lblCBCVoltageAndCurrent, LabelStatus.Error);
                        break;
                    case NodeParameter.CBCActiveAndReative:
                        SetLabelStatus(lblCBCActiveAndReactive, LabelStatus.Error);
                        break;
                    case NodeParameter.HarmonicsOnly:
                        SetLabelStatus(lblHarmonicsOnly, LabelStatus.Error);
                        break;
                    case NodeParameter.FundamentalAndHarmonics:
                        SetLabelStatus(lblFundamentalAndHarmonics, LabelStatus.Error);
                        break;
                    case NodeParameter.ThreeSecondsAgg:
                        SetLabelStatus(lblThreeSecondsAgg, LabelStatus.Error);
                        break;
                    case NodeParameter.TenMinutesAgg:
                        SetLabelStatus(lblTenMinutesAgg, LabelStatus.Error);
                        break;
                    case NodeParameter.EnableStatistics:
                        SetLabelStatus(lblEnableStatistics, LabelStatus.Error);
                        break;
                    case NodeParameter.FrequencyCBC:
                        SetLabelStatus(lblFrequencyCBC, LabelStatus.Error);
                        break;
                    case NodeParameter.FundamentalOnly:
                        SetLabelStatus(lblFundamentalOnly, LabelStatus.Error);
                        break;


                    case NodeParameter.ClassAHarmonicsOnly:
                        SetLabelStatus(lblClassAHarmonicsOnly, LabelStatus.Error);
                        break;
                    case NodeParameter.ClassAFundamentalOnly:
                        SetLabelStatus(lblClassAFundamentalOnly, LabelStatus.Error);
                        break;
                    case NodeParameter.ClassAFundamentalAndHarmonics:
                        SetLabelStatus(lblClassAFundamentalAndHarmonics, LabelStatus.Error);
                        break;

                    case NodeParameter.InterHarmonicsAngle:
                        SetLabelStatus(lblInterHarmonicsAngle, LabelStatus.Error);
                        break;
                    case NodeParameter.DataMaxSizeInDatabase:
                        // The size and time limit pairs reuse the two shared database labels from
                        // the applied pass. A failure of either member of a pair marks that pair's
                        // label.
                        SetLabelStatus(lblLimitDataSizeInDatabase, LabelStatus.Error);
                        break;
                    case NodeParameter.DataMaxTimeInDatabase:
                        SetLabelStatus(lblLimitDataTimeInDatabase, LabelStatus.Error);
                        break;
                    case NodeParameter.LimitDataSizeInDatabase:
                        SetLabelStatus(lblLimitDataSizeInDatabase, LabelStatus.Error);
                        break;
                    case NodeParameter.LimitDataTimeInDatabase:
                        SetLabelStatus(lblLimitDataTimeInDatabase, LabelStatus.Error);
                        break;

                    // The same parameters without a label as in the applied pass. A failure
                    // reported for any of them is accepted and dropped, so no error appears for it
                    // on this control.
                    case NodeParameter.HostID:
                        break;
                    case NodeParameter.LinkedPQZIPsDirectory:
                        break;
                    case NodeParameter.PQZIPsDirectory:
                        break;
                    case NodeParameter.BadPQZIPsDirectory:
                        break;
                    case NodeParameter.BackupPQZIPsDirectory:
                        break;
                    case NodeParameter.ProcessedLinkedPQZIPDirectory:
                        break;
                    case NodeParameter.TeemViewerDirecotry:
                        break;
                    case NodeParameter.DaysWholeDataIsRetainedInDatabase:
                        break;
                    case NodeParameter.MinNumberOfDaysWholeDataIsRetainedInDatabase:
                        break;
                    case NodeParameter.IncomingDirectory:
                        break;
                    case NodeParameter.IncomingDirectorySizeInMB:
                        break;
                    case NodeParameter.GetStatusFromMaster_FrequencyInHours:
                        break;
                    case NodeParameter.GetStatusFromMaster_LastRan:
                        break;
                    case NodeParameter.SendAlarms_LastRan:
                        break;
                    case NodeParameter.StatusFileWriteFrequencyInHours:
                        break;
                    case NodeParameter.LastRan_StatusFileWrite:
                        break;
                    case NodeParameter.LastRan_EnrollDevices:
                        break;
                    case NodeParameter.LastFreeMeasurementSentTime:
                        break;
                    case NodeParameter.LastLoggedInIP:
                        break;
                    case NodeParameter.LastConnectedTimeGMTDateTime:
                        break;
                    case NodeParameter.LastDisconnectedTimeGMTDateTime:
                        break;
                    case NodeParameter.LastConnectedDurationInSeconds:
                        break;
                    case NodeParameter.LastConnectionComment:
                        break;
                }
            }
        }
    }
}
