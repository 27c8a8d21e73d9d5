/*
 * Collects the node settings the user changed in this configuration control and sends them to one
 * node or to several nodes. OnUIGetDataToApply first checks the download time range. It then walks
 * the names returned by GetChangedFields and maps each known name to a NodeParameter key, with a
 * value read from its control: parsed numbers, enum values, UTC times, day strings or checkbox
 * states, with the "#NULL#" marker for some blank inputs. One OnApplyData overload casts that
 * map's keys back to NodeParameter and passes them to the first component record's SetNodeConfig.
 * The other hands per-name data and the node records to a progress form. StoreMultiParameterValue
 * and AreParameterValsHomogenous group values per parameter and check whether grouped Boolean
 * values agree.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using FENROBEX.Client.Winform.UIElements.Main;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Node;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using FTPAutoFileFetcher = FENROBEX.Server.Common.Node.FTPAutoFileFetcher;

namespace FENROBEX.Client.Winform.UIElements.Node
{
    public partial class ucNodeConfig : ucComponentConfigBase
    {
        /// <summary>
        /// Appends Val to the list held for Parameter, creating a one-item list the first time a
        /// parameter is seen. Repeated calls keep every value, duplicates included, in call order;
        /// for example three calls for the same parameter with true, false, true leave a list of
        /// [true, false, true].
        /// </summary>
        private void StoreMultiParameterValue(Dictionary<FENROBEX.Server.Common.Node.NodeParameter, List<object>> MultiParameters, FENROBEX.Server.Common.Node.NodeParameter Parameter, object Val)
        {
            if (MultiParameters.ContainsKey(Parameter))
            {
                MultiParameters[Parameter].Add(Val);
            }
            else
            {
                List<object> Values = new List<object>();
                Values.Add(Val);
                MultiParameters.Add(Parameter, Values);
            }
        }

        /// <summary>
        /// Compares each value after the first with the first one and returns false if any differs;
        /// the loop does not stop early. For example [true, true, false] gives false and [false,
        /// false] gives true. The first item is cast to bool, and any later item whose type is not
        /// Boolean throws NotImplementedException.
        /// </summary>
        private bool AreParameterValsHomogenous(List<object> values)
        {
            bool homogenous = true;

            // An empty list counts as homogenous. A single value also returns true, because the
            // loop starts at index 1 and its body never runs.
            if (values.Count == 0)
            {
                return homogenous;
            }

            object item1 = values[0];
            for (int i = 1; i < values.Count; i++)
            {
                Type t = values[i].GetType();
                // The switch uses the simple type name, so a System.Boolean value matches
                // "Boolean".
                switch (t.Name)
                {
                    case "Boolean":
                        if ((bool)item1 != (bool)values[i])
                        {
                            homogenous = false;
                        }
                        break;
                    default:
                        throw new NotImplementedException("type is not supported");
                }
            }

            return homogenous;
        }
        /// <summary>
        /// Returns NodeParameter keys mapped to new values for the changed fields only. An empty
        /// dictionary means the time-range check failed. A null return means a database size or
        /// time field could not be parsed. In either case whatever was gathered before that point
        /// is dropped.
        /// </summary>
        protected override Dictionary<object, object> OnUIGetDataToApply()
        {
            //Validation
            DateTime StartDateValue = txtDownloadTimeRange_Start.DateTime;
            DateTime EndDateValue = txtDownloadTimeRange_End.DateTime;

            // The start/end order is checked only while the time range checkbox is ticked. For
            // example a start of 10:00 and an end of 09:00 on the same day fails, shows the error
            // and marks the label. Equal values pass, because the test is strictly greater.
            if (chkEnableTimeRange.Checked == true)
            {
                if (StartDateValue > EndDateValue)
                {
                    MessageBox.Show(this, LanguageManager.Translate("NodeFileFetcher_Config_TimeRange_ErrorMsg"), null, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    SetLabelStatus(lblDownloadTimeRange, LabelStatus.Error);
                    // The two assignments leave IsLocallyChanged true after the error, so the
                    // control still counts as changed.
                    IsLocallyChanged = false;
                    IsLocallyChanged = true;

                    return (new Dictionary<object, object>());
                }
            }

            Dictionary<object, object> changedParams = new Dictionary<object, object>();
            // Each changed field name is handled once. A name with no case here adds nothing.
            // Because Dictionary.Add is used, two names mapped to the same NodeParameter throw
            // ArgumentException.
            foreach (string item in GetChangedFields())
            {
                switch (item)
                {
                    case "VirtualName":
                        string VirtualNameText = txtVirtualName.Text;
                        // A box whose text is exactly "#NULL#" sends a null node name.
                        if (VirtualNameText == "#NULL#")
                            VirtualNameText = null;

                        changedParams.Add(NodeParameter.NodeName, VirtualNameText);
                        break;
                    case "Description":
                        string Description = txtDescription.Text;
                        // The same "#NULL#" text rule applies to the description, which is sent as
                        // null.
                        if (Description == "#NULL#")
                            Description = null;

                        changedParams.Add(NodeParameter.Comment, Description);
                        break;
                    case "GMTOffset":
                        {
                            // The offset is skipped, and no GMT_Offset entry is added, when either
                            // combo has no value or its value prints as an empty string.
                            if (cboGMTHours.EditValue == null || cboGMTMins.EditValue == null)
                            {
                                break;
                            }
                            string hours = cboGMTHours.EditValue.ToString();
                            string mins = cboGMTMins.EditValue.ToString();
                            if (string.IsNullOrEmpty(hours) || string.IsNullOrEmpty(mins))
                            {
                                break;
                            }

                            // The offset goes out as ticks. For example hours "2" and mins "30"
                            // give 2:30, which is 90,000,000,000 ticks. A negative hour takes
                            // the minutes with the same sign, so -2 and 30 give -2:30.
                            int hoursValue = Convert.ToInt32(hours);
                            // Convert.ToInt32 throws FormatException if a combo value is not an
                            // integer string; nothing in this method catches it.
                            int minsValue = Convert.ToInt32(mins);
                            var increment = new TimeSpan(hoursValue, hoursValue < 0 ? -minsValue : minsValue, 0);

                            changedParams.Add(NodeParameter.GMT_Offset, increment.Ticks);
                            break;
                        }
                    case "EnableDebugParameters":
                        changedParams.Add(NodeParameter.EnableDebugParameters, chkEnableDebugParameters.Checked);
                        break;
                    case "PeriodicTimeGetFile":
                        // An empty or blank box is sent as the "#NULL#" marker instead of
                        // being converted.
                        if (!string.IsNullOrWhiteSpace(txtPeriodicTimeGetFile.Text))
                        {
                            // Parsing uses the invariant culture. Non-numeric text such as "abc"
                            // throws FormatException here rather than being replaced with the
                            // marker.
                            changedParams.Add(NodeParameter.PeriodicTimeGetFile,
                                Convert.ToInt32(txtPeriodicTimeGetFile.Text, System.Globalization.CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            changedParams.Add(NodeParameter.PeriodicTimeGetFile, "#NULL#");
                        }
                        break;
                    case "DeviceIP":
                        // The text is trimmed before the empty check, so a box holding only spaces
                        // sends "#NULL#".
                        string deviceIPText = txtDeviceIP.Text.Trim();
                        if (string.IsNullOrEmpty(deviceIPText))
                        {
                            deviceIPText = "#NULL#";
                        }
                        else
                        {
                            // check if user entered a placeholder text then make it empty value
                            if (txtDeviceIP.Text == LanguageManager.Translate("NodeFileFetcher_Config_DeviceIP_EmptyMsg"))
                                deviceIPText = string.Empty;
                        }

                        changedParams.Add(NodeParameter.DeviceIPNameOrIPAddress, deviceIPText);
                        break;
                    case "FileDownloadMode":
                        // The combo's value text picks the enum member. Any other text adds no
                        // entry, so the download mode is not sent.
                        switch (cboFileDownloadMode.EditValue.ToString())
                        {
                            case "All":
                                changedParams.Add(NodeParameter.FileDownloadMode, FTPAutoFileFetcher.DownloadMode.All);
                                break;
                            case "PQZipLiteOnly":
                                changedParams.Add(NodeParameter.FileDownloadMode, FTPAutoFileFetcher.DownloadMode.PQZipLiteOnly);
                                break;
                            default:
                                break;
                        }
                        break;
                    case "FTPProtocol":
                        // As with the download mode, only "Active" or "Passive" adds an
                        // FTPProtocol entry.
                        switch (cboFTPProtocol.EditValue.ToString())
                        {
                            case "Active":
                                changedParams.Add(NodeParameter.FTPProtocol, FTPAutoFileFetcher.FTPProtocolMode.Active);
                                break;
                            case "Passive":
                                changedParams.Add(NodeParameter.FTPProtocol, FTPAutoFileFetcher.FTPProtocolMode.Passive);
                                break;
                            default:
                                break;
                        }
                        break;
                    case "DevicePQZIPDirectoryPath":
                        string devicePath = txtDevicePQZIPDirectoryPath.Text;
                        // Only a null Text becomes "#NULL#"; an empty string is sent unchanged as
                        // the directory.
                        if (null == devicePath)
                            devicePath = "#NULL#";

                        changedParams.Add(NodeParameter.FTPDirectory, devicePath);
                        break;
                    case "IncomingDirectorySizeLimit":
                        {
                            // Text that is not a valid integer, including an empty box, sends a
                            // size limit of 0.
                            if (int.TryParse(txtIncomingDirectorySizeLimit.Text, out int val) == false)
                            {
                                val = 0;
                            }
                            changedParams.Add(NodeParameter.IncomingDirectorySizeLimit, val);
                        }
                        break;
                    case "DeviceUserName":
                        string deviceUserName = txtDeviceUserName.Text;
                        // The user name and the password below send "#NULL#" only when Text is
                        // null; empty text is sent as is.
                        if (null == deviceUserName)
                            deviceUserName = "#NULL#";

                        changedParams.Add(NodeParameter.DeviceAccessUsername, deviceUserName);
                        break;
                    case "DevicePassword":
                        string devicePassword = txtDevicePassword.Text;
                        if (null == devicePassword)
                            devicePassword = "#NULL#";

                        changedParams.Add(NodeParameter.DeviceAccessPassword, devicePassword);
                        break;
                    case "DownloadDirection":
                        // Only "OldestFirst" or "NewestFirst" adds a DownloadDirection entry;
                        // other values send nothing.
                        switch (cboDownloadDirection.EditValue.ToString())
                        {
                            case "OldestFirst":
                                changedParams.Add(NodeParameter.DownloadDirection, FTPAutoFileFetcher.DownloadDirectionType.OldestFirst);
                                break;
                            case "NewestFirst":
                                changedParams.Add(NodeParameter.DownloadDirection, FTPAutoFileFetcher.DownloadDirectionType.NewestFirst);
                                break;
                            default:
                                break;
                        }
                        break;
                    case "TimeRangeActive":
                        changedParams.Add(NodeParameter.TimeRangeActive, chkEnableTimeRange.Checked);
                        break;
                    case "DownloadTimeRange_Start":
                        {
                            DateTime startTime = txtDownloadTimeRange_Start.DateTime;
                            // Range bounds are converted from local time to UTC by
                            // Globals.FromLocalTimeToUTC before sending. The order check above
                            // compares the local values.
                            changedParams.Add(NodeParameter.DownloadTimeRangeStart, Globals.FromLocalTimeToUTC(startTime));
                        }
                        break;
                    case "DownloadTimeRange_End":
                        {
                            DateTime EndTime = txtDownloadTimeRange_End.DateTime;
                            changedParams.Add(NodeParameter.DownloadTimeRangeEnd, Globals.FromLocalTimeToUTC(EndTime));
                        }
                        break;
                    case "ActivateDownload_TimeStart":
                        {
                            // DateTime.Parse uses the current culture, and a time-only text such
                            // as "08:15" is parsed on today's date. After the UTC conversion only
                            // the hour and minute are kept, so the seconds and the date are
                            // dropped from the daily start time.
                            DateTime dtTime = System.DateTime.Parse(txtDownloadSchedule_TimeStart.Text);
                            DateTime dtTimeUTC = Globals.FromLocalTimeToUTC(dtTime);

                            TimeSpan hrsMinsSpan = new TimeSpan(dtTimeUTC.Hour, dtTimeUTC.Minute, 0);
                            changedParams.Add(NodeParameter.DailyDownloadStartTime, hrsMinsSpan);
                        }
                        break;
                    case "ActivateDownload_TimeEnd":
                        {
                            // The end time goes through the same parse, UTC conversion and
                            // trimming to hours and minutes as the start time.
                            DateTime dtTime = System.DateTime.Parse(txtDownloadSchedule_TimeEnd.Text);
                            DateTime dtTimeUTC = Globals.FromLocalTimeToUTC(dtTime);

                            TimeSpan hrsMinsSpan = new TimeSpan(dtTimeUTC.Hour, dtTimeUTC.Minute, 0);
                            changedParams.Add(NodeParameter.DailyDownloadEndTime, hrsMinsSpan);
                        }
                        break;
                    case "ActivateDownload_Days":
                        // Builds a seven-character string with one character per ucWeekSelector1
                        // index 0 through 6, "1" when checked and "0" otherwise. For example, with
                        // only indices 0 and 6 checked the result is "1000001".
                        StringBuilder selectedDays = new StringBuilder();
                        selectedDays.Append(ucWeekSelector1[0].Checked ? "1" : "0");
                        selectedDays.Append(ucWeekSelector1[1].Checked ? "1" : "0");
                        selectedDays.Append(ucWeekSelector1[2].Checked ? "1" : "0");
                        selectedDays.Append(ucWeekSelector1[3].Checked ? "1" : "0");
                        selectedDays.Append(ucWeekSelector1[4].Checked ? "1" : "0");
                        selectedDays.Append(ucWeekSelector1[5].Checked ? "1" : "0");
                        selectedDays.Append(ucWeekSelector1[6].Checked ? "1" : "0");
                        changedParams.Add(NodeParameter.ActiveDays, selectedDays.ToString());
                        break;
                    case "IsBackupPQZIPsEnabled":
                        changedParams.Add(NodeParameter.IsBackupPQZIPsEnabled, chkIsBackupPQZIPsEnabled.Checked);
                        break;
                    case "BackupPQZIPsDirectoryMaxSize":
                        // The value must parse as an integer in the invariant culture. A null,
                        // empty or non-integer value such as "12.5" sends "#NULL#" instead.
                        if (txtBackupPQZIPsDirectoryMaxSize.EditValue != null &&
                            int.TryParse(txtBackupPQZIPsDirectoryMaxSize.EditValue.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int backupMaxSize))
                        {
                            changedParams.Add(NodeParameter.BackupPQZIPsDirectoryMaxSizeInMB, backupMaxSize);
                        }
                        else
                        {
                            changedParams.Add(NodeParameter.BackupPQZIPsDirectoryMaxSizeInMB, "#NULL#");
                        }
                        break;
                    case "BadPQZIPsDirectoryFileSizeLimitInMB":
                        // Uses the same integer parse and "#NULL#" fallback as the backup
                        // directory size.
                        if (txtBadPQZIPsDirectoryFileSizeLimit.EditValue != null &&
                            int.TryParse(txtBadPQZIPsDirectoryFileSizeLimit.EditValue.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int badFileSizeLimit))
                        {
                            changedParams.Add(NodeParameter.BadPQZIPsDirectoryFileSizeLimitInMB, badFileSizeLimit);
                        }
                        else
                        {
                            changedParams.Add(NodeParameter.BadPQZIPsDirectoryFileSizeLimitInMB, "#NULL#");
                        }
                        break;
                    case "DataMaxSizeInDatabase":
                        // Parses a double with the Float style in the invariant culture, so "1.5"
                        // is accepted and "1,5" fails. On failure a message is shown and the
                        // method returns null, discarding every change collected so far.
                        if (txtDataMaxSizeInDatabase.EditValue != null &&
                            double.TryParse(txtDataMaxSizeInDatabase.EditValue.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double dataMaxSize))
                        {
                            changedParams.Add(NodeParameter.DataMaxSizeInDatabaseInGB, dataMaxSize);
                        }
                        else
                        {
                            ShowMessage(FENROBEX.Server.Common.LanguagePack.Instance.Translate("NodeDatabase_Config_Checkbox_DatabaseDataMaxSize"));
                            return null;
                        }
                        break;
                    case "DataMaxTimeInDatabase":
                        if (txtDataMaxTimeInDatabase.EditValue != null &&
                            int.TryParse(txtDataMaxTimeInDatabase.EditValue.ToString(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int dataMaxDays))
                        {
                            // The text is a whole number of days. For example 30 becomes a
                            // TimeSpan of 30 days; a failed parse shows a message and returns null
                            // like the size field above.
                            TimeSpan ts = TimeSpan.FromDays(dataMaxDays);
                            changedParams.Add(NodeParameter.DataMaxTimeInDatabase, ts);
                        }
                        else
                        {
                            ShowMessage(FENROBEX.Server.Common.LanguagePack.Instance.Translate("NodeDatabase_Config_Checkbox_LimitDataTimeInDatabase"));
                            return null;
                        }
                        break;
                    case "LimitDataSizeInDatabase":
                        changedParams.Add(NodeParameter.LimitDataSizeInDatabase, chkLimitDataSizeInDatabase.Checked);
                        break;
                    case "LimitDataTimeInDatabase":
                        changedParams.Add(NodeParameter.LimitDataTimeInDatabase, chkLimitDataTimeInDatabase.Checked);
                        break;
                    case "AllowTruncateDataAutomatically":
                        changedParams.Add(NodeParameter.AllowTruncateDataAutomatically, chkAllowTruncateDataAutomatically.Checked);
                        break;
                    case "CycleByCycle":
                        changedParams.Add(NodeParameter.WSTypeCycleByCycle, chkCycleByCycle.Checked);
                        break;
                    case "Waveform":
                        changedParams.Add(NodeParameter.WSTypeWaveform, chkWaveform.Checked);
                        break;
                    case "Frequency":
                        changedParams.Add(NodeParameter.WSTypeFrequency, chkFrequency.Checked);
                        break;
                    case "ClassA":
                        changedParams.Add(NodeParameter.ClassA, chkClassA.Checked);
                        break;
                    case "Power":
                        // "Power" writes NodeParameter.NoneStandardParams from the same checkbox
                        // as the "NoneStandardParams" case. If both names are reported as changed,
                        // the second Add throws ArgumentException.
                        changedParams.Add(NodeParameter.NoneStandardParams, chkNoneStandardParameters.Checked);
                        break;
                    case "Current":
                        changedParams.Add(NodeParameter.Current, chkCurrent.Checked);
                        break;
                    case "InterHarmonics":
                        changedParams.Add(NodeParameter.InterHarmonics, chkInterHarmonics.Checked);
                        break;
                    case "Harmonics":
                        changedParams.Add(NodeParameter.Harmonics, chkHarmonicsClassA.Checked);
                        break;
                    case "CBCVoltageAndCurrent":
                        changedParams.Add(NodeParameter.WSTypeAggregatedVoltageAndCurrent, chkCBCVoltageAndCurrent.Checked);
                        break;
                    case "CBCActiveAndReactive":
                        changedParams.Add(NodeParameter.WSTypeAggregatedActiveAndReactivePower, chkCBCActiveAndReactive.Checked);
                        break;
                    case "ThreeSecondsAgg":
                        changedParams.Add(NodeParameter.RMSAggregate10Seconds, chkThreeSecondsAgg.Checked);
                        break;
                    case "TenMinutesAgg":
                        changedParams.Add(NodeParameter.RMSAggregate10Minutes, chkTenMinutesAgg.Checked);
                        break;
                    case "NoneStandardParams":
                        changedParams.Add(NodeParameter.NoneStandardParams, chkNoneStandardParameters.Checked);
                        break;
                    case "EnableStatistics":
                        changedParams.Add(NodeParameter.StatisticsEnabled, chkEnableStatistics.Checked);
                        break;
                    case "FrequencyCBC":
                        changedParams.Add(NodeParameter.WSTypeAggregatedFrequency, chkFrequencyCBC.Checked);
                        break;
                    case "FundamentalAndHarmonics":
                        changedParams.Add(NodeParameter.FundamentalAndHarmonics, chkFundamtenalAndHarmonics.Checked);
                        break;
                    case "HarmonicsOnly":
                        changedParams.Add(NodeParameter.HarmonicsOnly, chkHarmonicsOnly.Checked);
                        break;
                    case "FundamentalOnly":
                        changedParams.Add(NodeParameter.FundamentalOnly, chkFundamentalOnly.Checked);
                        break;
                    case "ClassAHarmonicsOnly":
                        changedParams.Add(NodeParameter.ClassAHarmonicsOnly, chkClassAHarmonicsOnly.Checked);
                        break;
                    case "ClassAFundamentalOnly":
                        changedParams.Add(NodeParameter.ClassAFundamentalOnly, chkClassAFundamentalOnly.Checked);
                        break;
                    case "ClassAHarmonicsAndFundamental":
                        changedParams.Add(NodeParameter.ClassAHarmonicsAndFundamental, chkClassAFundamentalAndHarmonics.Checked);
                        break;
                    case "InterHarmonicsAngle":
                        changedParams.Add(NodeParameter.InterHarmonicsAngle, chkInterHarmonicsAngle.Checked);
                        break;
                }
            }
            // Holds only the entries added by the cases above. Fields skipped by their own rules,
            // such as an empty GMT combo or an unknown combo value, have no entry.
            return changedParams;
        }



        /// <summary>
        /// Casts every key back to NodeParameter, so a key of any other type throws
        /// InvalidCastException. The settings are applied only through ComponentRecords[0], and
        /// only when it is a SolsaVelNodeRecord. Otherwise nothing is sent and an empty dictionary
        /// is returned. SetNodeConfig gets a 30-second timeout, and each result it returns is
        /// copied into an object-keyed dictionary.
        /// </summary>
        protected override Dictionary<object, object> OnApplyData(Dictionary<object, object> DataToApply)
        {
            Dictionary<FENROBEX.Server.Common.Node.NodeParameter, object> tmpDataToApply = new Dictionary<FENROBEX.Server.Common.Node.NodeParameter, object>();
            Dictionary<object, object> retVals = new Dictionary<object, object>();
            foreach (var item in DataToApply)
            {
                tmpDataToApply.Add((FENROBEX.Server.Common.Node.NodeParameter)item.Key, item.Value);
            }
            if (ComponentRecords[0] is FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord)
            {
                Dictionary<FENROBEX.Server.Common.Node.NodeParameter, object> res = ((FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord)ComponentRecords[0]).SetNodeConfig(tmpDataToApply, TimeSpan.FromSeconds(30));
                foreach (var item in res)
                {
                    retVals.Add(item.Key, item.Value);
                }
            }
            return retVals;
        }

        protected override Dictionary<string, Dictionary<object, object>> OnApplyData(Dictionary<string, Dictionary<object, object>> DataToApply)
        {
            Dictionary<object, object> nodeRecords = new Dictionary<object, object>();
            // Each item in _ComponentRecords is cast to SolsaVelRecord, and only the node records
            // are kept. They are keyed by PhysicalName, so two records with the same physical name
            // make Add throw ArgumentException.
            foreach (FENROBEX.Client.Winform.Utils.SolsaVelRecord record in _ComponentRecords)
            {
                if (record is FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord)
                {
                    nodeRecords.Add(record.PhysicalName, record);
                }
            }

            // The progress form receives the node records and the per-name data. Its look and feel
            // is copied from the XtraForm that contains this control, and its language is loaded
            // before it is shown. FindForm must return an XtraForm here, or the cast throws.
            frmMultiProgressCompConfiguration progressForm = new frmMultiProgressCompConfiguration(nodeRecords, DataToApply);
            XtraForm parentForm = (XtraForm)FindForm();
            progressForm.SetParentLookAndFeel(parentForm.LookAndFeel);
            progressForm.LoadLanguage();
            ShowDialog(progressForm, parentForm);
            // AppliedData is read from the progress form after the ShowDialog call returns, and it
            // is passed back as the result of this overload.
            return progressForm.AppliedData;
        }
    }
}
