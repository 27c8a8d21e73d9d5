/*
 * Drives the node settings screen's editing behaviour. One method disables each field whose Tag
 * flag is null or "False", such as fields that cannot be edited together across a multi-selection.
 * Menu items fill the download time range with preset spans. Handlers mark edited fields through
 * SetFieldChanged and Validating handlers reject out-of-range numbers. Most change handlers first
 * check the shared IsLoadingData flag, so values written while data is being loaded are not
 * reported as user edits. The remaining handlers keep dependent controls in step: the device IP
 * placeholder, the time-range editors, the backup size limit and the cycle-by-cycle sub-options.
 */
namespace FENROBEX.Client.Winform.UIElements.Node
{
    /// <summary>
    /// Node配置画面 
    /// 提供给操作用户对Node进行参数设置，该类
    /// ucNodeConfig 主要用于显示读取的配置数据的画面。需要操作用户手动点击“ 保存 ”按钮
    /// 才能保存最终参数向node设备发送召唤
    /// </summary>
    public partial class ucNodeConfig : ucComponentConfigBase
    {
        #region 控件可用状态

        /// <summary>
        /// Reads each control's Tag as a string and disables the control when the Tag is null or
        /// exactly "False". The method only ever sets Enabled to false, so a control whose Tag
        /// holds any other string keeps whatever Enabled state it already had. Because of the
        /// direct cast, every Tag checked here must be null or a string.
        /// </summary>
        protected override void EnableControlsAccordingToMultiFlag()
        {
            // The comparison is ordinal and case-sensitive, so a Tag of "false" or "FALSE" does
            // not disable the field.
            if (txtVirtualName.Tag == null || (string)txtVirtualName.Tag == "False")
            {
                txtVirtualName.Enabled = false;
            }
            if (txtDescription.Tag == null || (string)txtDescription.Tag == "False")
            {
                txtDescription.Enabled = false;
            }


            // After a device is picked in cmdSelectDeviceIP_Click, this Tag holds the chosen IP
            // string, which is not "False", so that pick leaves the IP box alone here.
            if (txtDeviceIP.Tag == null || (string)txtDeviceIP.Tag == "False")
            {
                txtDeviceIP.Enabled = false;
            }
            if (txtDeviceUserName.Tag == null || (string)txtDeviceUserName.Tag == "False")
            {
                txtDeviceUserName.Enabled = false;
            }
            if (txtDevicePassword.Tag == null || (string)txtDevicePassword.Tag == "False")
            {
                txtDevicePassword.Enabled = false;
            }
            if (txtDevicePQZIPDirectoryPath.Tag == null || (string)txtDevicePQZIPDirectoryPath.Tag == "False")
            {
                txtDevicePQZIPDirectoryPath.Enabled = false;
            }
            if (cboFTPProtocol.Tag == null || (string)cboFTPProtocol.Tag == "False")
            {
                cboFTPProtocol.Enabled = false;
            }

            // Buttons follow the same rule: a null or "False" Tag disables the IP picker and the
            // show-password button.
            if (cmdSelectDeviceIP.Tag == null || (string)cmdSelectDeviceIP.Tag == "False")
            {
                cmdSelectDeviceIP.Enabled = false;
            }
            if (cmdShowPassword.Tag == null || (string)cmdShowPassword.Tag == "False")
            {
                cmdShowPassword.Enabled = false;
            }

            // 数据下载
            if (txtPeriodicTimeGetFile.Tag == null || (string)txtPeriodicTimeGetFile.Tag == "False")
            {
                txtPeriodicTimeGetFile.Enabled = false;
            }
            // The week selector is a custom control but is gated by the same Tag rule as the text
            // editors.
            if (ucWeekSelector1.Tag == null || (string)ucWeekSelector1.Tag == "False")
            {
                ucWeekSelector1.Enabled = false;
            }
            if (txtDownloadSchedule_TimeStart.Tag == null || (string)txtDownloadSchedule_TimeStart.Tag == "False")
            {
                txtDownloadSchedule_TimeStart.Enabled = false;
            }
            if (txtDownloadSchedule_TimeEnd.Tag == null || (string)txtDownloadSchedule_TimeEnd.Tag == "False")
            {
                txtDownloadSchedule_TimeEnd.Enabled = false;
            }


            // Disabling the time-range checkbox does not by itself decide the range editors.
            // chkEnableTimeRange_CheckStateChanged sets their Enabled from the check state, and
            // the two checks below can only switch them off.
            if (chkEnableTimeRange.Tag == null || (string)chkEnableTimeRange.Tag == "False")
            {
                chkEnableTimeRange.Enabled = false;
            }
            if (txtDownloadTimeRange_Start.Tag == null || (string)txtDownloadTimeRange_Start.Tag == "False")
            {
                txtDownloadTimeRange_Start.Enabled = false;
            }
            if (txtDownloadTimeRange_End.Tag == null || (string)txtDownloadTimeRange_End.Tag == "False")
            {
                txtDownloadTimeRange_End.Enabled = false;
            }

            if (cboDownloadDirection.Tag == null || (string)cboDownloadDirection.Tag == "False")
            {
                cboDownloadDirection.Enabled = false;
            }

            if (cboFileDownloadMode.Tag == null || (string)cboFileDownloadMode.Tag == "False")
            {
                cboFileDownloadMode.Enabled = false;
            }
            if (txtIncomingDirectorySizeLimit.Tag == null || (string)txtIncomingDirectorySizeLimit.Tag == "False")
            {
                txtIncomingDirectorySizeLimit.Enabled = false;
            }

            if (chkIsBackupPQZIPsEnabled.Tag == null || (string)chkIsBackupPQZIPsEnabled.Tag == "False")
            {
                chkIsBackupPQZIPsEnabled.Enabled = false;
            }
            if (txtBackupPQZIPsDirectoryMaxSize.Tag == null || (string)txtBackupPQZIPsDirectoryMaxSize.Tag == "False")
            {
                txtBackupPQZIPsDirectoryMaxSize.Enabled = false;
            }
            if (txtBadPQZIPsDirectoryFileSizeLimit.Tag == null || (string)txtBadPQZIPsDirectoryFileSizeLimit.Tag == "False")
            {
                txtBadPQZIPsDirectoryFileSizeLimit.Enabled = false;
            }

            if (chkAllowTruncateDataAutomatically.Tag == null || (string)chkAllowTruncateDataAutomatically.Tag == "False")
            {
                chkAllowTruncateDataAutomatically.Enabled = false;
            }
            if (chkLimitDataSizeInDatabase.Tag == null || (string)chkLimitDataSizeInDatabase.Tag == "False")
            {
                chkLimitDataSizeInDatabase.Enabled = false;
            }
            if (txtDataMaxSizeInDatabase.Tag == null || (string)txtDataMaxSizeInDatabase.Tag == "False")
            {
                txtDataMaxSizeInDatabase.Enabled = false;
            }
            if (chkLimitDataTimeInDatabase.Tag == null || (string)chkLimitDataTimeInDatabase.Tag == "False")
            {
                chkLimitDataTimeInDatabase.Enabled = false;
            }
            if (txtDataMaxTimeInDatabase.Tag == null || (string)txtDataMaxTimeInDatabase.Tag == "False")
            {
                txtDataMaxTimeInDatabase.Enabled = false;
            }
            // The debug-parameters checkbox is the last field checked; nothing after it re-enables
            // any control.
            if (chkEnableDebugParameters.Tag == null || (string)chkEnableDebugParameters.Tag == "False")
            {
                chkEnableDebugParameters.Enabled = false;
                
            }
        }

        #endregion

        #region 数据下载区域
        /// <summary>
        /// CalculateTimeRange returns both bounds through out parameters, and this handler only
        /// copies them into the range editors. The other four preset handlers below differ only in
        /// the TimeRange value they pass.
        /// </summary>
        private void lastYearToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            System.DateTime startTime;
            System.DateTime endTime;
            // The LastYear value is passed to CalculateTimeRange, which fixes where the span
            // starts and ends.
            Winform.Utils.DateTimeUtils.CalculateTimeRange(Winform.Utils.DateTimeUtils.TimeRange.LastYear, out startTime, out endTime);
            txtDownloadTimeRange_Start.EditValue = startTime;
            txtDownloadTimeRange_End.EditValue = endTime;
        }

        /// <summary>
        /// Same pattern as the last-year handler, using the LastMonth span.
        /// </summary>
        private void lastMonthToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            System.DateTime startTime;
            System.DateTime endTime;
            Winform.Utils.DateTimeUtils.CalculateTimeRange(Winform.Utils.DateTimeUtils.TimeRange.LastMonth, out startTime, out endTime);
            txtDownloadTimeRange_Start.EditValue = startTime;
            txtDownloadTimeRange_End.EditValue = endTime;
        }

        /// <summary>
        /// Same pattern, using the LastWeek span.
        /// </summary>
        private void lastWeekToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            System.DateTime startTime;
            System.DateTime endTime;
            Winform.Utils.DateTimeUtils.CalculateTimeRange(Winform.Utils.DateTimeUtils.TimeRange.LastWeek, out startTime, out endTime);
            txtDownloadTimeRange_Start.EditValue = startTime;
            txtDownloadTimeRange_End.EditValue = endTime;
        }

        /// <summary>
        /// Same pattern, using the LastDay span.
        /// </summary>
        private void lastDayToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            System.DateTime startTime;
            System.DateTime endTime;
            Winform.Utils.DateTimeUtils.CalculateTimeRange(Winform.Utils.DateTimeUtils.TimeRange.LastDay, out startTime, out endTime);
            txtDownloadTimeRange_Start.EditValue = startTime;
            txtDownloadTimeRange_End.EditValue = endTime;
        }

        /// <summary>
        /// Same pattern, using the LastHour span.
        /// </summary>
        private void lastHourToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            System.DateTime startTime;
            System.DateTime endTime;
            Winform.Utils.DateTimeUtils.CalculateTimeRange(Winform.Utils.DateTimeUtils.TimeRange.LastHour, out startTime, out endTime);
            txtDownloadTimeRange_Start.EditValue = startTime;
            txtDownloadTimeRange_End.EditValue = endTime;
        }

        /// <summary>
        /// Returns early while IsLoadingData is set, so filling the box from stored settings is not
        /// counted as an edit. Otherwise it passes the field key "VirtualName" and the label that
        /// belongs to that field.
        /// </summary>
        private void txtVirtualName_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("VirtualName", lblVirtualName);
        }

        private void txtDescription_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("Description", lblDescription);
        }

        /// <summary>
        /// Hours and minutes together form one offset, so both editors report the same "GMTOffset"
        /// key and the same label.
        /// </summary>
        private void cmbGMTHours_EditValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;

            this.SetFieldChanged("GMTOffset", lblGMTOffset);
        }

        /// <summary>
        /// Mirrors cmbGMTHours_EditValueChanged. A change to either part marks the whole offset as
        /// changed.
        /// </summary>
        private void cmbGMTMins_EditValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("GMTOffset", lblGMTOffset);
        }

        /// <summary>
        /// The key "EnableDebugParameters" is paired with lblEnableParametersDebug; the label name
        /// is word-swapped relative to the key and the checkbox.
        /// </summary>
        private void chkEnableDebugParameters_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("EnableDebugParameters", lblEnableParametersDebug);
        }
        #endregion

        #region dev 区域



        /// <summary>
        /// Reveals the password only while the mouse button is held down. Setting PasswordChar to
        /// '\0' makes the editor show plain text.
        /// </summary>
        private void cmdShowPassword_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            txtDevicePassword.Properties.PasswordChar = '\0';
        }

        /// <summary>
        /// Masks the password again with '*' when the button is released.
        /// </summary>
        private void cmdShowPassword_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            txtDevicePassword.Properties.PasswordChar = '*';
        }

        #region 下载文件夹 IP地址选择

        /// <summary>
        /// Opens the device picker as a modal dialog owned by the form that hosts this control. A
        /// confirmed result is read as a Dictionary of IP address to name. A result of any other
        /// type becomes null through the 'as' cast, and an empty dictionary makes the handler
        /// return. The box is filled only when exactly one device was chosen, so a multi-device
        /// selection leaves the IP box unchanged.
        /// </summary>
        private void cmdSelectDeviceIP_Click(object sender, System.EventArgs e)
        {
            Winform.UIElements.Preferences.Utils.frmSelectBase<Winform.UIElements.Preferences.Utils.ucSelectDevices> frm =
            new Winform.UIElements.Preferences.Utils.frmSelectBase<Winform.UIElements.Preferences.Utils.ucSelectDevices>();
            // Loads the translated captions before ShowDialog so the dialog opens already
            // translated.
            frm.LoadLanguage();
            frm.ShowDialog(FindForm());
            // Canceled is read only after ShowDialog returns, because the modal call blocks until
            // the dialog closes.
            if (!frm.Canceled)
            {
                if (frm.SelectedItem != null)
                {
                    System.Collections.Generic.Dictionary<string, string> iPAddressNameDict = frm.SelectedItem as System.Collections.Generic.Dictionary<string, string>;
                    if (iPAddressNameDict == null || iPAddressNameDict.Count == 0)
                        return;
                    // With a Count of exactly 1, this loop body runs once. It is simply a way to
                    // reach the single key without indexing by an unknown key.
                    if (iPAddressNameDict.Count == 1)
                    {
                        //在使用 foreach 语句时，不要使用迭代变量修改枚举中的元素。
                        foreach (System.Collections.Generic.KeyValuePair<string, string> item in iPAddressNameDict)
                        {
                            // Only the key, the IP address, is used; the device name in the value
                            // is ignored. Setting Text raises TextChanged, so
                            // txtDeviceIP_TextChanged marks DeviceIP as changed unless data is
                            // loading.
                            txtDeviceIP.Text = item.Key;
                            // The IP string stored in Tag is what
                            // EnableControlsAccordingToMultiFlag later compares against "False".
                            txtDeviceIP.Tag = item.Key;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports the download direction under its own key and label, skipped while loading.
        /// </summary>
        private void cboDownloadDirection_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;

            this.SetFieldChanged("DownloadDirection", lblDownloadDirection);
        }

        private void cboFileDownloadMode_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("FileDownloadMode", lblFileDownloadMode);
        }

        private void txtPeriodicTimeGetFile_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;

            this.SetFieldChanged("PeriodicTimeGetFile", lblPeriodicTimeGetFile);
        }

        /// <summary>
        /// Accepts an empty box. Otherwise the text is read as a number of seconds that must be
        /// between 0 and one hour. For example, 3600 gives exactly one hour and passes because the
        /// check is strictly greater-than, 3601 is rejected and -5 is rejected. Setting e.Cancel
        /// keeps focus in the editor. Text that is not a valid decimal makes decimal.Parse throw a
        /// FormatException instead of cancelling.
        /// </summary>
        private void txtPeriodicTimeGetFile_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(txtPeriodicTimeGetFile.Text))
                return;
            decimal decValue = decimal.Parse(txtPeriodicTimeGetFile.Text);
            if (decValue < 0)
            {
                e.Cancel = true;
                return;
            }
            // The decimal is converted to double because TimeSpan.FromSeconds takes a double. The
            // limit is then checked as a TimeSpan rather than as a raw number.
            System.TimeSpan presetTime = System.TimeSpan.FromSeconds(decimal.ToDouble(decValue));
            if (presetTime > System.TimeSpan.FromHours(1))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The start time, end time and weekday selector of the download schedule all report to
        /// lblDownloadSchedule, each under its own key.
        /// </summary>
        private void txtDownloadSchedule_TimeStart_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;

            this.SetFieldChanged("ActivateDownload_TimeStart", lblDownloadSchedule);
        }

        private void txtDownloadSchedule_TimeEnd_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("ActivateDownload_TimeEnd", lblDownloadSchedule);
        }

        /// <summary>
        /// The range start and end, and the enable checkbox, all share lblDownloadTimeRange.
        /// </summary>
        private void txtDownloadTimeRange_Start_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("DownloadTimeRange_Start", lblDownloadTimeRange);
        }

        private void txtDownloadTimeRange_End_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;

            this.SetFieldChanged("DownloadTimeRange_End", lblDownloadTimeRange);
        }

        /// <summary>
        /// Treats the translated empty-message text as a placeholder rather than a value. When the
        /// text equals that placeholder, nothing is marked and the gray color set in Leave stays.
        /// Any other text turns black and marks DeviceIP as changed. The early return while loading
        /// means loaded text does not reset the color here either.
        /// </summary>
        private void txtDeviceIP_TextChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            if (txtDeviceIP.Text != LanguageManager.Translate("NodeFileFetcher_Config_DeviceIP_EmptyMsg"))
            {
                txtDeviceIP.ForeColor = System.Drawing.Color.Black;
                this.SetFieldChanged("DeviceIP", lblDeviceIP);
            }
        }

        /// <summary>
        /// Clears the placeholder when the box gains focus so the user types into an empty field.
        /// Setting Text to empty fires TextChanged first, and because "" differs from the
        /// placeholder, that marks DeviceIP. The label is reset to Default afterwards, so this
        /// order keeps focusing from leaving the label flagged.
        /// </summary>
        private void txtDeviceIP_Enter(object sender, System.EventArgs e)
        {
            if (txtDeviceIP.Text == LanguageManager.Translate("NodeFileFetcher_Config_DeviceIP_EmptyMsg"))
            {
                txtDeviceIP.Text = string.Empty;
                txtDeviceIP.ForeColor = System.Drawing.Color.Black;
                this.SetLabelStatus(lblDeviceIP, LabelStatus.Default);
            }
        }
        /// <summary>
        /// Restores the gray placeholder when focus leaves an empty box. Setting the placeholder
        /// fires TextChanged, which recognises it and marks nothing, and the label is then reset.
        /// Text made only of spaces is not empty, so it stays as typed.
        /// </summary>
        private void txtDeviceIP_Leave(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(txtDeviceIP.Text))
            {
                txtDeviceIP.Text = LanguageManager.Translate("NodeFileFetcher_Config_DeviceIP_EmptyMsg");
                txtDeviceIP.ForeColor = System.Drawing.Color.Gray;
                this.SetLabelStatus(lblDeviceIP, LabelStatus.Default);
            }
        }

        private void txtDeviceUserName_TextChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;

            this.SetFieldChanged("DeviceUserName", lblDeviceUserName);
        }

        private void txtDevicePassword_TextChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;

            this.SetFieldChanged("DevicePassword", lblDevicePassword);
        }

        private void txtDevicePQZIPDirectoryPath_TextChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("DevicePQZIPDirectoryPath", lblDevicePQZIPDirectoryPath);
        }

        private void cboFTPProtocol_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("FTPProtocol", lblFTPProtocol);
        }

        /// <summary>
        /// Clicking the week selector marks the scheduled weekdays under "ActivateDownload_Days",
        /// sharing the schedule label with the start and end times.
        /// </summary>
        private void ucWeekSelector1_eWeekViewMouseClicked(object o, Winform.UIElements.Main.WeekSelector.ucWeekSelector.WeekViewMouseClickedEvent e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("ActivateDownload_Days", lblDownloadSchedule);
        }

        private void txtIncomingDirectorySizeLimit_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("IncomingDirectorySizeLimit", lblIncomingDirectorySizeLimit);
        }

        /// <summary>
        /// Allows 0 to 999999 inclusive. For example, 999999 passes and 1000000 is rejected, which
        /// is one lower than the two PQZIP size limits below. Empty text is accepted, and
        /// non-numeric text throws from decimal.Parse.
        /// </summary>
        private void txtIncomingDirectorySizeLimit_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(txtIncomingDirectorySizeLimit.Text))
                return;
            decimal tmpValue = decimal.Parse(txtIncomingDirectorySizeLimit.Text);
            if (tmpValue < 0 || tmpValue > 999999)
                e.Cancel = true;
        }

        /// <summary>
        /// Records the on/off state of the time range under "TimeRangeActive", sharing the range
        /// label. Enabling of the editors is handled separately in CheckStateChanged.
        /// </summary>
        private void chkEnableTimeRange_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;

            this.SetFieldChanged("TimeRangeActive", lblDownloadTimeRange);
        }

        /// <summary>
        /// Has no IsLoadingData check, so it also runs when settings are loaded. The start and end
        /// editors therefore always follow the checkbox, whether the check came from the user or
        /// from loaded data.
        /// </summary>
        private void chkEnableTimeRange_CheckStateChanged(object sender, System.EventArgs e)
        {
            if (chkEnableTimeRange.Checked)
            {
                txtDownloadTimeRange_Start.Enabled = true;
                txtDownloadTimeRange_End.Enabled = true;
            }
            else
            {
                txtDownloadTimeRange_Start.Enabled = false;
                txtDownloadTimeRange_End.Enabled = false;
            }
        }


        /// <summary>
        /// The enable toggle sits after the IsLoadingData return, so loading a value does not
        /// change whether the max-size editor is enabled. Only user clicks toggle it. The backup
        /// flag and its size limit both report to lblLimitBackupPQZIPs.
        /// </summary>
        private void chkIsBackupPQZIPsEnabled_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            if (chkIsBackupPQZIPsEnabled.Checked)
            {
                txtBackupPQZIPsDirectoryMaxSize.Enabled = true;
            }
            else
            {
                txtBackupPQZIPsDirectoryMaxSize.Enabled = false;
            }

            this.SetFieldChanged("IsBackupPQZIPsEnabled", lblLimitBackupPQZIPs);
        }

        private void txtBackupPQZIPsDirectoryMaxSize_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;

            this.SetFieldChanged("BackupPQZIPsDirectoryMaxSize", lblLimitBackupPQZIPs);
        }

        /// <summary>
        /// Allows 0 to 1000000 inclusive. For example, 1000000 passes and 1000001 is rejected.
        /// Empty text is accepted.
        /// </summary>
        private void txtBackupPQZIPsDirectoryMaxSize_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(txtBackupPQZIPsDirectoryMaxSize.Text))
                return;
            decimal tmpValue = decimal.Parse(txtBackupPQZIPsDirectoryMaxSize.Text);
            if (tmpValue < 0 || tmpValue > 1000000)
                e.Cancel = true;
        }

        /// <summary>
        /// The key passed is "BadPQZIPsDirectoryFileSizeLimitInMB", which carries an InMB suffix
        /// that the control name lacks. SetFieldChanged receives exactly this key.
        /// </summary>
        private void txtBadPQZIPsDirectoryFileSizeLimit_ValueChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;

            this.SetFieldChanged("BadPQZIPsDirectoryFileSizeLimitInMB", lblBadPQZIPsDirectoryFileSizeLimit);
        }

        /// <summary>
        /// Uses the same 0 to 1000000 inclusive range as the backup size limit.
        /// </summary>
        private void txtBadPQZIPsDirectoryFileSizeLimit_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(txtBadPQZIPsDirectoryFileSizeLimit.Text))
                return;
            decimal tmpValue = decimal.Parse(txtBadPQZIPsDirectoryFileSizeLimit.Text);
            if (tmpValue < 0 || tmpValue > 1000000)
                e.Cancel = true;
        }


        /// <summary>
        /// Marks the cycle-by-cycle master switch. Enabling its sub-options is done in
        /// chkCycleByCycle_CheckStateChanged.
        /// </summary>
        private void chkCycleByCycle_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("CycleByCycle", lblCycleByCycle);
        }

        private void chkWaveform_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;

            this.SetFieldChanged("Waveform", lblWaveform);
        }

        private void chkFrequency_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("Frequency", lblFrequency);
        }

        private void chkActiveAndReactive_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            // The handler is named ActiveAndReactive but reports the "CBCActiveAndReactive" key
            // and label of chkCBCActiveAndReactive.
            this.SetFieldChanged("CBCActiveAndReactive", lblCBCActiveAndReactive);
        }

        private void chkCBCVoltageAndCurrent_CheckedChanged(object sender, System.EventArgs e)
        {
            
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("CBCVoltageAndCurrent", lblCBCVoltageAndCurrent);
        }

        private void chkFundamtenalAndHarmonics_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("FundamentalAndHarmonics", lblFundamentalAndHarmonics);
        }

        /// <summary>
        /// Each sub-option calls DisableChkBoxGrayState with itself whenever its check state
        /// changes. The unchecked branch of chkCycleByCycle_CheckStateChanged makes the same call
        /// for all seven sub-options.
        /// </summary>
        private void chkFundamtenalAndHarmonics_CheckStateChanged(object sender, System.EventArgs e)
        {
            this.DisableChkBoxGrayState(chkFundamtenalAndHarmonics);
        }

        /// <summary>
        /// Drives the seven sub-options from the master's three states. Checked enables them and
        /// leaves their values alone. Indeterminate and Unchecked both disable and clear them, and
        /// only the Unchecked branch also calls DisableChkBoxGrayState on each. This handler has no
        /// IsLoadingData check. Clearing a sub-option that was checked fires its CheckedChanged
        /// handler, which marks that field changed unless data is loading.
        /// </summary>
        private void chkCycleByCycle_CheckStateChanged(object sender, System.EventArgs e)
        {
            
            if (chkCycleByCycle.CheckState == System.Windows.Forms.CheckState.Checked)
            {
                // chkCBCVoltageAndCurrent is assigned twice in this branch, and all seven
                // sub-options end up enabled.
                chkFrequency.Enabled = true;
                chkWaveform.Enabled = true;
                chkCBCVoltageAndCurrent.Enabled = true;
                chkHarmonicsOnly.Enabled = true;
                chkFundamentalOnly.Enabled = true;
                chkFundamtenalAndHarmonics.Enabled = true;
                chkCBCVoltageAndCurrent.Enabled = true;
                chkCBCActiveAndReactive.Enabled = true;
            }
            else if (chkCycleByCycle.CheckState == System.Windows.Forms.CheckState.Indeterminate)
            {
                //此时多选，不同class存在着差异
                //所以所有二级checkbok都变为灰色，但是不设置方法。

                chkFrequency.Enabled = false;
                // Unchecking while disabling stops a hidden sub-option from keeping a stale true
                // value that differs across the selected items.
                chkFrequency.Checked = false;
                chkWaveform.Enabled = false;
                chkWaveform.Checked = false;
                chkCBCVoltageAndCurrent.Enabled = false;
                chkCBCVoltageAndCurrent.Checked = false;

                chkCBCActiveAndReactive.Enabled = false;
                chkCBCActiveAndReactive.Checked = false;
                chkHarmonicsOnly.Enabled = false;
                chkHarmonicsOnly.Checked = false;
                chkFundamentalOnly.Enabled = false;
                chkFundamentalOnly.Checked = false;
                chkFundamtenalAndHarmonics.Enabled = false;
                chkFundamtenalAndHarmonics.Checked = false;
            }
            else
            {
                // Unchecked branch: it clears the same seven sub-options as the indeterminate
                // branch, with chkFundamtenalAndHarmonics cleared twice, then passes each one to
                // DisableChkBoxGrayState.
                chkFrequency.Enabled = false;
                chkFrequency.Checked = false;
                chkWaveform.Enabled = false;
                chkWaveform.Checked = false;
                chkCBCVoltageAndCurrent.Enabled = false;
                chkCBCVoltageAndCurrent.Checked = false;
                chkCBCActiveAndReactive.Enabled = false;
                chkCBCActiveAndReactive.Checked = false;
                chkFundamtenalAndHarmonics.Enabled = false;
                chkFundamtenalAndHarmonics.Checked = false;
                chkHarmonicsOnly.Enabled = false;
                chkHarmonicsOnly.Checked = false;
                chkFundamentalOnly.Enabled = false;
                chkFundamentalOnly.Checked = false;
                chkFundamtenalAndHarmonics.Enabled = false;
                chkFundamtenalAndHarmonics.Checked = false;

                this.DisableChkBoxGrayState(chkFrequency);
                this.DisableChkBoxGrayState(chkWaveform);
                this.DisableChkBoxGrayState(chkCBCVoltageAndCurrent);
                this.DisableChkBoxGrayState(chkCBCActiveAndReactive);
                this.DisableChkBoxGrayState(chkFundamtenalAndHarmonics);
                this.DisableChkBoxGrayState(chkFundamentalOnly);
                this.DisableChkBoxGrayState(chkHarmonicsOnly);

            }
            // Runs after every state change, including an indeterminate state set during loading.
            // From then on, clicking the master cycles only between checked and unchecked and
            // cannot return to gray.
            chkCycleByCycle.Properties.AllowGrayed = false;
        }



        /// <summary>
        /// Same self-call pattern as the other sub-options, here for chkWaveform.
        /// </summary>
        private void chkWaveform_CheckStateChanged(object sender, System.EventArgs e)
        {
            this.DisableChkBoxGrayState(chkWaveform);
        }

        private void chkActiveAndReactive_CheckStateChanged(object sender, System.EventArgs e)
        {
            this.DisableChkBoxGrayState(chkCBCActiveAndReactive);
        }

        private void chkFrequency_CheckStateChanged(object sender, System.EventArgs e)
        {
            this.DisableChkBoxGrayState(chkFrequency);
        }

        private void chkCBCVoltageAndCurrent_CheckStateChanged(object sender, System.EventArgs e)
        {
            this.DisableChkBoxGrayState(chkCBCVoltageAndCurrent);
        }



        /// <summary>
        /// Harmonics-only and fundamental-only are both sub-options of cycle-by-cycle and are
        /// cleared together with the rest when the master is turned off.
        /// </summary>
        private void chkHarmonicsOnly_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;

            this.SetFieldChanged("HarmonicsOnly", lblHarmonicsOnly);
        }

        private void chkFundamentalOnly_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("FundamentalOnly", lblFundamentalOnly);
        }

        private void chkHarmonicsOnly_CheckStateChanged(object sender, System.EventArgs e)
        {
            this.DisableChkBoxGrayState(chkHarmonicsOnly);
        }

        private void chkFundamentalOnly_CheckStateChanged(object sender, System.EventArgs e)
        {
            this.DisableChkBoxGrayState(chkFundamentalOnly);
        }

        /// <summary>
        /// Marks the ClassA option under its own key and label, skipped while loading.
        /// </summary>
        private void chkClassA_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.IsLoadingData)
                return;
            this.SetFieldChanged("ClassA", lblClassA);
        }






        #endregion

        #endregion
    }
}
