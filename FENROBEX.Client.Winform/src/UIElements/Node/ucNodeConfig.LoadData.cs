/*
 * Fills the node configuration form from parameter values fetched for one or more components.
 * OnUILoadData first flattens the incoming per-component dictionaries into one map from each
 * NodeParameter to a list of values, through StoreMultiParameterValue. With exactly one component,
 * each parameter it recognises is decoded from its boxed object into the matching text box, combo,
 * date editor, week selector or check box, and in nearly every case its label is reset through
 * SetLabelStatus. With two or more components, only the check-box options are shown, and a box
 * turns Indeterminate wherever AreParameterValsHomogenous returns false. Unless DataObj has the
 * wrong shape, the changed-field record and IsLocallyChanged are reset last, after the controls
 * are filled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Forms;
using System.Linq;

using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Node;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors.Controls;
using FTPAutoFileFetcher = FENROBEX.Server.Common.Node.FTPAutoFileFetcher;

namespace FENROBEX.Client.Winform.UIElements.Node
{
    public partial class ucNodeConfig : ucComponentConfigBase
    {
        /// <summary>
        /// Expects DataObj to hold one inner dictionary per component, keyed by a string, each
        /// mapping NodeParameter to a boxed value. The values are decoded inside the switches, so a
        /// value of the wrong boxed type throws InvalidCastException at its cast. A null value
        /// throws NullReferenceException wherever ToString or an unboxing cast is applied to it.
        /// Either exception ends the load part-way, before ClearChangedFields is reached.
        /// </summary>
        protected override void OnUILoadData(Progress Progress, object DataObj, List<SolsaVelRecord> Components)
        {
            // Collects the values that every component sent for each parameter. It is filled
            // before either branch runs, and both branches read only from this map, never from
            // dataDic directly. With a single component, Value[0] of each list is that component's
            // value.
            Dictionary<NodeParameter, List<object>> mapParamToValuesObjectList = new Dictionary<NodeParameter, List<object>>();

            // The as-cast yields null for a null DataObj or one of any other type. The method then
            // returns at once: no control changes, and the change record is left as it was because
            // the reset at the end is skipped.
            Dictionary<string, Dictionary<NodeParameter, object>> dataDic = DataObj as Dictionary<string, Dictionary<NodeParameter, object>>;
            if (dataDic is null)
                return;

            //Load values from multiple icomponents
            foreach (KeyValuePair<string, Dictionary<NodeParameter, object>> kv in dataDic)
            {
                // StoreMultiParameterValue gets the shared map plus one parameter/value pair per
                // call. The component key kv.Key is not passed on, so the map keeps no record of
                // which component a value came from.
                foreach (KeyValuePair<NodeParameter, object> kvInner in kv.Value)
                    StoreMultiParameterValue(mapParamToValuesObjectList, kvInner.Key, kvInner.Value);
            }

            // The component count picks the branch. Exactly one component gives the full editor,
            // and two or more give the reduced check-box view. An empty dictionary also falls into
            // the else branch, where the empty map makes the loop do nothing, so such a load only
            // resets the change record.
            if (dataDic.Count == 1)     //A single icomponent
            {
                //In Client, the data I get from the server is A PARAMETER (in database the parameter id) and AN OBJECT VALUE. The parameter must be translated.
                foreach (KeyValuePair<NodeParameter, List<object>> parameterPair in mapParamToValuesObjectList)
                {
                    // Every case reads Value[0] only. List<T> throws ArgumentOutOfRangeException
                    // on an empty list, so each list reaching this switch must hold a value.
                    // Parameters come in the map's enumeration order. Cases that share a label all
                    // set it to LabelStatus.Default, so their order does not change the label's
                    // final state.
                    switch (parameterPair.Key)
                    {
                        case NodeParameter.VirtualName:
                            // A null value passes the string cast and leaves the box empty. A
                            // value of any other type throws InvalidCastException.
                            this.txtVirtualName.Text = (string)parameterPair.Value[0];
                            // The field's label goes back to LabelStatus.Default as soon as its
                            // stored value is shown. Almost every case below ends this way;
                            // EnableTimeRange is the one case in this switch that sets no label.
                            SetLabelStatus(this.lblVirtualName, LabelStatus.Default);
                            break;

                        case NodeParameter.Description:
                            // The description is shown as stored, with no "#NULL#" mapping like
                            // the device fields below, so that text would appear literally in this
                            // box.
                            this.txtDescription.Text = (string)parameterPair.Value[0];
                            SetLabelStatus(this.lblDescription, LabelStatus.Default);
                            break;

                        case NodeParameter.GMT_Offset:
                            // The offset is stored as a tick count. Only its hours and minutes
                            // reach the two combos, so seconds are dropped. Example: 2 h 30 min
                            // gives "02" and "30". A negative offset gives "-02" and "30", since
                            // the minutes list has no sign.
                            TimeSpan _timeSpanGmtOffset = new TimeSpan((long)parameterPair.Value[0]);

                            // The unboxing cast above needs a boxed long; a boxed int throws
                            // InvalidCastException. TimeSpan.Hours leaves out whole days, so a
                            // stored offset of 25 hours would show as "01" in the hours combo.
                            this.cboGMTHours.EditValue = _timeSpanGmtOffset.Hours.ToString("D2");
                            this.cboGMTMins.EditValue = Math.Abs(_timeSpanGmtOffset.Minutes).ToString("D2");

                            SetLabelStatus(this.lblGMTOffset, LabelStatus.Default);
                            break;

                        case NodeParameter.EnableDebugParameters:
                            // Unlike the check boxes further down, which compare the value's text
                            // with "True" and "False", this one unboxes the value. Only a boxed
                            // bool works here, and anything else throws InvalidCastException.
                            bool _enableDebugParameters = (bool)parameterPair.Value[0];
                            this.chkEnableDebugParameters.Checked = _enableDebugParameters;

                            SetLabelStatus(this.lblEnableParametersDebug, LabelStatus.Default);
                            break;

                        case NodeParameter.PeriodicTimeGetFile:
                            // The value's text goes through Int64.TryParse with
                            // NumberStyles.Integer and the invariant culture. Surrounding white
                            // space and a leading sign are accepted, but group separators and
                            // decimals are not. For example, 300 or "300" shows "300", while "5.5"
                            // or "abc" fails and the box is emptied. A null value throws before
                            // parsing, because ToString is called on it.
                            if (Int64.TryParse(parameterPair.Value[0].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long _periodicTimeGetFile))
                            {
                                // Formatting the parsed number again normalises the text, so " +42
                                // " is shown as "42".
                                this.txtPeriodicTimeGetFile.Text = _periodicTimeGetFile.ToString();
                            }
                            else
                                this.txtPeriodicTimeGetFile.Text = null;

                            // The label is reset after both outcomes. A value that failed to parse
                            // therefore leaves an empty box next to a Default label.
                            SetLabelStatus(this.lblPeriodicTimeGetFile, LabelStatus.Default);
                            break;

                        case NodeParameter.DeviceIP:
                            string _deviceIP = (string)parameterPair.Value[0];
                            // "#NULL#" in the stored data is mapped to null, so it joins the empty
                            // case below instead of being shown literally.
                            if (_deviceIP == "#NULL#")
                                _deviceIP = null;

                            // Null and empty both put a translated hint into the box in gray. The
                            // hint is written into Text itself, so Text is not empty afterwards;
                            // only the gray ForeColor set here sets it apart from a real address.
                            if (String.IsNullOrEmpty(_deviceIP))
                            {
                                this.txtDeviceIP.Text = LanguageManager.Translate("NodeFileFetcher_Config_DeviceIP_EmptyMsg");
                                this.txtDeviceIP.ForeColor = Color.Gray;
                            }
                            else
                                this.txtDeviceIP.Text = _deviceIP;

                            // The label is reset whichever text ended up in the box, hint or
                            // address.
                            SetLabelStatus(this.lblDeviceIP, LabelStatus.Default);
                            break;

                        case NodeParameter.FileDownloadMode:
                            // The stored value must unbox to FTPAutoFileFetcher.DownloadMode. Each
                            // known member is written to the combo as its own name, so
                            // DownloadMode.All becomes the string "All".
                            switch ((FTPAutoFileFetcher.DownloadMode)parameterPair.Value[0])
                            {
                                case FTPAutoFileFetcher.DownloadMode.All:
                                    this.cboFileDownloadMode.EditValue = "All";
                                    break;
                                case FTPAutoFileFetcher.DownloadMode.PQZipLiteOnly:
                                    this.cboFileDownloadMode.EditValue = "PQZipLiteOnly";
                                    break;
                                default:
                                    // Casting a number to an enum does not check that the number
                                    // names a member. An undefined value therefore reaches this
                                    // default too, and leaves the combo with no selection.
                                    this.cboFileDownloadMode.EditValue = null;
                                    break;
                            }
                            SetLabelStatus(this.lblFileDownloadMode, LabelStatus.Default);
                            break;

                        case NodeParameter.FTPProtocol:
                            // This follows the same pattern for the FTP mode: Active and Passive
                            // become the strings "Active" and "Passive", and any other value
                            // empties the combo. A null value throws NullReferenceException at the
                            // unboxing cast.
                            switch ((FTPAutoFileFetcher.FTPProtocolMode)parameterPair.Value[0])
                            {
                                case FTPAutoFileFetcher.FTPProtocolMode.Active:
                                    this.cboFTPProtocol.EditValue = "Active";
                                    break;
                                case FTPAutoFileFetcher.FTPProtocolMode.Passive:
                                    this.cboFTPProtocol.EditValue = "Passive";
                                    break;
                                default:
                                    this.cboFTPProtocol.EditValue = null;
                                    break;
                            }
                            SetLabelStatus(this.lblFTPProtocol, LabelStatus.Default);
                            break;

                        case NodeParameter.DevicePQZIPDirectoryPath:
                            // The same "#NULL#" mapping is used as for the device IP. There is no
                            // gray hint here, so a missing path simply leaves the box empty.
                            string _devicePQZIPDirectoryPath = (string)parameterPair.Value[0];
                            if (_devicePQZIPDirectoryPath == "#NULL#")
                                _devicePQZIPDirectoryPath = null;

                            this.txtDevicePQZIPDirectoryPath.Text = _devicePQZIPDirectoryPath;

                            SetLabelStatus(this.lblDevicePQZIPDirectoryPath, LabelStatus.Default);
                            break;

                        case NodeParameter.IncomingDirectorySizeLimit:
                            // The object is unboxed to int before being wrapped in int?, so it
                            // must be a boxed int. A null value throws NullReferenceException at
                            // this cast, and a boxed long throws InvalidCastException.
                            int? _incomingDirectorySize = (int?)(int)parameterPair.Value[0];
                            if (!_incomingDirectorySize.HasValue)
                                _incomingDirectorySize = null;

                            // The number is shown as plain digits, so a stored 2048 gives "2048".
                            this.txtIncomingDirectorySizeLimit.Text = _incomingDirectorySize.ToString();
                            SetLabelStatus(this.lblIncomingDirectorySizeLimit, LabelStatus.Default);
                            break;

                        case NodeParameter.FTPConnectionUserName:
                            // The user name is mapped the same way: the sentinel becomes null, and
                            // any other string is placed in the box unchanged.
                            string _fTPConnectionUserName = (string)parameterPair.Value[0];
                            if (_fTPConnectionUserName == "#NULL#")
                                _fTPConnectionUserName = null;

                            this.txtDeviceUserName.Text = _fTPConnectionUserName;
                            SetLabelStatus(this.lblDeviceUserName, LabelStatus.Default);
                            break;

                        case NodeParameter.FTPConnectionPassword:
                            // The password is treated exactly like the user name. After the
                            // "#NULL#" mapping, the string goes into txtDevicePassword as it is.
                            string _fTPConnectionPassword = (string)parameterPair.Value[0];
                            if (_fTPConnectionPassword == "#NULL#")
                                _fTPConnectionPassword = null;

                            this.txtDevicePassword.Text = _fTPConnectionPassword;
                            SetLabelStatus(this.lblDevicePassword, LabelStatus.Default);
                            break;

                        case NodeParameter.DownloadDirection:
                            // This is the third enum-to-combo mapping: OldestFirst and NewestFirst
                            // are written as their names, and any other value leaves the combo
                            // with no selection.
                            switch ((FTPAutoFileFetcher.DownloadDirectionType)parameterPair.Value[0])
                            {
                                case FTPAutoFileFetcher.DownloadDirectionType.OldestFirst:
                                    this.cboDownloadDirection.EditValue = "OldestFirst";
                                    break;
                                case FTPAutoFileFetcher.DownloadDirectionType.NewestFirst:
                                    this.cboDownloadDirection.EditValue = "NewestFirst";
                                    break;
                                default:
                                    this.cboDownloadDirection.EditValue = null;
                                    break;
                            }
                            SetLabelStatus(this.lblDownloadDirection, LabelStatus.Default);
                            break;

                        case NodeParameter.EnableTimeRange:
                            // This switch compares the value's text, so both a boxed bool, whose
                            // ToString gives "True" or "False", and those exact strings work.
                            // There is no default branch: any other text leaves the two date
                            // editors and the check box as they were. lblDownloadTimeRange is
                            // reset by the two date-range cases instead.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    // The start and end editors follow the check box and can be
                                    // edited only while the range is on.
                                    this.txtDownloadTimeRange_Start.Enabled = true;
                                    this.txtDownloadTimeRange_End.Enabled = true;
                                    this.chkEnableTimeRange.Checked = true;
                                    break;

                                // False disables both editors. The stored start and end dates are
                                // still loaded into them by the cases below, but cannot be
                                // changed.
                                case "False":
                                    this.txtDownloadTimeRange_Start.Enabled = false;
                                    this.txtDownloadTimeRange_End.Enabled = false;
                                    this.chkEnableTimeRange.Checked = false;
                                    break;
                            }
                            break;

                        case NodeParameter.DateTimeRangeStart:
                            // A non-null value must be a boxed DateTime. It is passed through
                            // Globals.FromUTCToLocalTime before display, so the stored value is
                            // handled as UTC. A null value empties the editor through its Text.
                            if (parameterPair.Value[0] != null)
                                this.txtDownloadTimeRange_Start.DateTime = Globals.FromUTCToLocalTime((DateTime)parameterPair.Value[0]);
                            else
                                this.txtDownloadTimeRange_Start.Text = null;

                            SetLabelStatus(this.lblDownloadTimeRange, LabelStatus.Default);
                            break;

                        case NodeParameter.DateTimeRangeEnd:
                            // This mirrors the start case for the end of the range. Both cases
                            // share lblDownloadTimeRange and both set it to Default, so their
                            // order has no effect on it.
                            if (parameterPair.Value[0] != null)
                                this.txtDownloadTimeRange_End.DateTime = Globals.FromUTCToLocalTime((DateTime)parameterPair.Value[0]);
                            else
                                this.txtDownloadTimeRange_End.Text = null;

                            SetLabelStatus(this.lblDownloadTimeRange, LabelStatus.Default);
                            break;

                        case NodeParameter.DownloadScheduleStartTime:
                                // The value's text must parse as a TimeSpan, or else the editor is
                                // emptied. The date part is not taken from the stored value but
                                // from what the editor already holds, moved to midnight of the
                                // next day. For example, with the editor on day D, +08:15:00 gives
                                // 08:15:00 on D+1, and -00:30:00 gives midnight of D+1 minus 30
                                // minutes, which is 23:30 on D.
                                if (TimeSpan.TryParse(parameterPair.Value[0].ToString(), out TimeSpan _downloadScheduleTimeStart))
                                {
                                    // WE MIGHT HAVE A **TimeSpan.Ticks < TimeSpan.0 **
                                    DateTime _selectedTimeSpanTimeStart = this.txtDownloadSchedule_TimeStart.Time;
                                    // The day is added before the time is cut to midnight so that
                                    // a negative span steps back into day D rather than into the
                                    // day before it.
                                    _selectedTimeSpanTimeStart = _selectedTimeSpanTimeStart.AddDays(1d);
                                    // Rebuilding the value from Year, Month and Day drops the time
                                    // of day and leaves the DateTime with Kind Unspecified.
                                    _selectedTimeSpanTimeStart = new DateTime(_selectedTimeSpanTimeStart.Year, _selectedTimeSpanTimeStart.Month, _selectedTimeSpanTimeStart.Day);
                                    // in case that the .Ticks < 0 => it's like we are going back in time
                                    if (_downloadScheduleTimeStart.Ticks < 0)
                                        _selectedTimeSpanTimeStart = _selectedTimeSpanTimeStart.Add(_downloadScheduleTimeStart);
                                    else
                                        _selectedTimeSpanTimeStart = new DateTime(_selectedTimeSpanTimeStart.Year, _selectedTimeSpanTimeStart.Month, _selectedTimeSpanTimeStart.Day, _downloadScheduleTimeStart.Hours, _downloadScheduleTimeStart.Minutes, _downloadScheduleTimeStart.Seconds);
                                    // The two branches above differ in reach. The negative branch
                                    // adds the whole span, days and fractions included, so
                                    // -1.02:00:00 moves back 26 hours. The non-negative branch
                                    // keeps only Hours, Minutes and Seconds, so both 1.02:00:00
                                    // and 02:00:00.500 give 02:00:00. The result then passes
                                    // through Globals.FromUTCToLocalTime.
                                    this.txtDownloadSchedule_TimeStart.Time = Globals.FromUTCToLocalTime(_selectedTimeSpanTimeStart);
                                }
                                else
                                    this.txtDownloadSchedule_TimeStart.Text = null;

                                // The start time, end time and days cases all reset the same
                                // lblDownloadSchedule.
                                SetLabelStatus(this.lblDownloadSchedule, LabelStatus.Default);
                            break;

                        case NodeParameter.DownloadScheduleEndTime:
                                // This uses the same construction as the start time, based on the
                                // current value of txtDownloadSchedule_TimeEnd. AddTicks with the
                                // negative tick count has the same effect as the Add call used for
                                // the start.
                                if (TimeSpan.TryParse(parameterPair.Value[0].ToString(), out TimeSpan _downloadScheduleTimeEnd))
                                {
                                    // WE MIGHT HAVE A **TimeSpan.Ticks < TimeSpan.0 **
                                    DateTime _selectedTimeSpanTimeEnd = this.txtDownloadSchedule_TimeEnd.Time;
                                    _selectedTimeSpanTimeEnd = _selectedTimeSpanTimeEnd.AddDays(1d);
                                    _selectedTimeSpanTimeEnd = new DateTime(_selectedTimeSpanTimeEnd.Year, _selectedTimeSpanTimeEnd.Month, _selectedTimeSpanTimeEnd.Day);
                                    // in case that the .Ticks < 0 => it's like we are going back in time
                                    if (_downloadScheduleTimeEnd.Ticks < 0)
                                        _selectedTimeSpanTimeEnd = _selectedTimeSpanTimeEnd.AddTicks(_downloadScheduleTimeEnd.Ticks);
                                    else
                                        _selectedTimeSpanTimeEnd = new DateTime(_selectedTimeSpanTimeEnd.Year, _selectedTimeSpanTimeEnd.Month, _selectedTimeSpanTimeEnd.Day, _downloadScheduleTimeEnd.Hours, _downloadScheduleTimeEnd.Minutes, _downloadScheduleTimeEnd.Seconds);
                                    // For example, a stored -02:00:00 with the editor on day D
                                    // gives 22:00 on D before the UTC-to-local conversion is
                                    // applied.
                                    this.txtDownloadSchedule_TimeEnd.Time = Globals.FromUTCToLocalTime(_selectedTimeSpanTimeEnd);
                                }
                                else
                                    this.txtDownloadSchedule_TimeEnd.Text = null;

                                SetLabelStatus(this.lblDownloadSchedule, LabelStatus.Default);
                            break;

                        case NodeParameter.DownloadScheduleDays:
                            // The unqualified IsNullOrEmpty call resolves to a member of this
                            // class or its base, not String.IsNullOrEmpty. Only a string of
                            // exactly seven characters reaches SetWeekDays: "1111100" is passed
                            // on, while "11" clears every day. A value that is not a string throws
                            // InvalidCastException at the casts.
                            if (IsNullOrEmpty((string)parameterPair.Value[0]) || ((string)parameterPair.Value[0]).Length != 7)
                                this.ucWeekSelector1.ClearWeekDays();
                            else
                                this.ucWeekSelector1.SetWeekDays((string)parameterPair.Value[0]);

                            SetLabelStatus(this.lblDownloadSchedule, LabelStatus.Default);
                            break;

                        case NodeParameter.BadPQZIPsDirectorySizeLimitMB:
                            // The raw object goes straight into EditValue without a cast, so the
                            // editor receives whatever numeric type arrived. A null value leaves
                            // the editor with no value.
                            if (parameterPair.Value[0] != null)
                                this.txtBadPQZIPsDirectoryFileSizeLimit.EditValue = parameterPair.Value[0];
                            else
                                this.txtBadPQZIPsDirectoryFileSizeLimit.EditValue = null;

                            SetLabelStatus(this.lblBadPQZIPsDirectoryFileSizeLimit, LabelStatus.Default);
                            break;

                        case NodeParameter.BackupPQZIPsDirectoryMaxSizeMB:
                            // The backup directory size is handled the same way. Its editor is
                            // enabled or disabled by the EnableBackupPQZIPsDirectory case, which
                            // also resets the same lblLimitBackupPQZIPs.
                            if (parameterPair.Value[0] != null)
                                this.txtBackupPQZIPsDirectoryMaxSize.EditValue = parameterPair.Value[0];
                            else
                                this.txtBackupPQZIPsDirectoryMaxSize.EditValue = null;

                            SetLabelStatus(this.lblLimitBackupPQZIPs, LabelStatus.Default);
                            break;

                        case NodeParameter.EnableBackupPQZIPsDirectory:
                            // True and False decide both the check box and whether the size editor
                            // and its label can be used. Any other text, such as "true" in lower
                            // case, shows an error box and sets the check box Indeterminate,
                            // leaving the editor's Enabled state untouched. A null value throws at
                            // ToString instead.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkIsBackupPQZIPsEnabled.CheckState = CheckState.Checked;

                                    this.txtBackupPQZIPsDirectoryMaxSize.Enabled = true;
                                    this.lblLimitBackupPQZIPs.Enabled = true;

                                    break;
                                case "False":
                                    this.chkIsBackupPQZIPsEnabled.CheckState = CheckState.Unchecked;

                                    this.txtBackupPQZIPsDirectoryMaxSize.Enabled = false;
                                    this.lblLimitBackupPQZIPs.Enabled = false;

                                    break;

                                default:
                                    // MessageBox.Show blocks until the user closes it, so the
                                    // remaining parameters are not loaded until that dialog is
                                    // dismissed. The dialog is owned by this control.
                                    MessageBox.Show(this, "Error getting value for Backup PQZIP Enabled", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    this.chkIsBackupPQZIPsEnabled.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            // The label is reset on every path, including after the error dialog.
                            SetLabelStatus(this.lblLimitBackupPQZIPs, LabelStatus.Default);
                            break;

                        case NodeParameter.EnableDataSizeInDatabase:
                            // This switch controls the database size limit. True enables
                            // txtDataMaxSizeInDatabase, False disables it, and any other text
                            // shows an error and marks the check box Indeterminate. The editor's
                            // number itself comes from the DataMaxSizeInDatabaseInGB case, in
                            // whichever order the two parameters arrive.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkLimitDataSizeInDatabase.CheckState = CheckState.Checked;
                                    this.txtDataMaxSizeInDatabase.Enabled = true;
                                    break;
                                case "False":
                                    this.chkLimitDataSizeInDatabase.CheckState = CheckState.Unchecked;
                                    this.txtDataMaxSizeInDatabase.Enabled = false;
                                    break;
                                default:
                                    // This is the same blocking dialog as for the backup switch,
                                    // shown over this control before loading continues.
                                    MessageBox.Show(this, "Error getting value for DataSize", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    this.chkLimitDataSizeInDatabase.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblLimitDataSizeInDatabase, LabelStatus.Default);
                            break;

                        case NodeParameter.EnableDataTimeInDatabase:
                            // The time limit uses the same three-way handling. The number shown in
                            // txtDataMaxTimeInDatabase comes from the DataMaxTimeInDatabaseInDays
                            // case.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkLimitDataTimeInDatabase.CheckState = CheckState.Checked;
                                    this.txtDataMaxTimeInDatabase.Enabled = true;
                                    break;
                                case "False":
                                    this.chkLimitDataTimeInDatabase.CheckState = CheckState.Unchecked;
                                    this.txtDataMaxTimeInDatabase.Enabled = false;
                                    break;
                                default:
                                    MessageBox.Show(this, "Error getting value for DataTime", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    this.chkLimitDataTimeInDatabase.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblLimitDataTimeInDatabase, LabelStatus.Default);
                            break;

                        case NodeParameter.DataMaxSizeInDatabaseInGB:
                            // The raw value is written into EditValue unconverted, and a null
                            // value leaves the editor with no value.
                            if (parameterPair.Value[0] != null)
                                this.txtDataMaxSizeInDatabase.EditValue = parameterPair.Value[0];
                            else
                                this.txtDataMaxSizeInDatabase.EditValue = null;

                            SetLabelStatus(this.lblLimitDataSizeInDatabase, LabelStatus.Default);
                            break;

                        case NodeParameter.DataMaxTimeInDatabaseInDays:
                            if (parameterPair.Value[0] != null)
                            {
                                // A non-null value must be a boxed TimeSpan. TotalDays is rounded
                                // up, so any fraction of a day counts as a whole day: 36 hours is
                                // 1.5 days and shows 2, while exactly 30 days shows 30. A null
                                // value shows 0.0 rather than an empty editor.
                                TimeSpan _dataMaxTimeInDatabaseInDays = (TimeSpan)parameterPair.Value[0];
                                txtDataMaxTimeInDatabase.EditValue = Math.Ceiling(_dataMaxTimeInDatabaseInDays.TotalDays);
                            }
                            else
                                txtDataMaxTimeInDatabase.EditValue = 0.0;

                            // The units caption is set whenever this parameter is present, null or
                            // not, from the days translation key.
                            lblLimitDataTimeInDatabaseUnits.Text = LanguagePack.Instance.Translate("NodeDatabase_Config_Units_LimitDataTimeInDatabaseInDays");

                            SetLabelStatus(this.lblLimitDataTimeInDatabase, LabelStatus.Default);
                            break;

                        case NodeParameter.EnableDataTruncate:
                            // True and False affect only the truncate check box, and no editor's
                            // Enabled state depends on it here.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkAllowTruncateDataAutomatically.CheckState = CheckState.Checked;
                                    break;
                                case "False":
                                    this.chkAllowTruncateDataAutomatically.CheckState = CheckState.Unchecked;
                                    break;
                                default:
                                    this.chkLimitDataTimeInDatabase.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            // The label is reset whichever branch ran.
                            SetLabelStatus(this.lblAllowTruncateDataAutomatically, LabelStatus.Default);
                            break;

                        case NodeParameter.ClassAEnabled:
                            // From here on, each measurement option follows one pattern. The text
                            // "True" or "False" sets both CheckState and Checked to the same
                            // state, any other text makes the box Indeterminate, and the label is
                            // reset. A null value throws NullReferenceException at ToString, which
                            // stops the whole load.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkClassA.CheckState = CheckState.Checked;
                                    this.chkClassA.Checked = true;
                                    break;
                                case "False":
                                    this.chkClassA.CheckState = CheckState.Unchecked;
                                    this.chkClassA.Checked = false;
                                    break;
                                default:
                                    this.chkClassA.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblClassA, LabelStatus.Default);
                            break;

                        case NodeParameter.ThreeSecondsAggEnabled:
                            // Three-second aggregation uses the same text test. Its check box is
                            // the only control it touches, so no editor is enabled or disabled.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkThreeSecondsAgg.CheckState = CheckState.Checked;
                                    this.chkThreeSecondsAgg.Checked = true;
                                    break;
                                case "False":
                                    this.chkThreeSecondsAgg.CheckState = CheckState.Unchecked;
                                    this.chkThreeSecondsAgg.Checked = false;
                                    break;
                                default:
                                    this.chkThreeSecondsAgg.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblThreeSecondsAgg, LabelStatus.Default);
                            break;

                        case NodeParameter.TenMinutesAggEnabled:
                            // Ten-minute aggregation is independent of the three-second option, so
                            // both or neither may be checked depending on the stored values.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkTenMinutesAgg.CheckState = CheckState.Checked;
                                    this.chkTenMinutesAgg.Checked = true;
                                    break;
                                case "False":
                                    this.chkTenMinutesAgg.CheckState = CheckState.Unchecked;
                                    this.chkTenMinutesAgg.Checked = false;
                                    break;
                                default:
                                    this.chkTenMinutesAgg.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblTenMinutesAgg, LabelStatus.Default);
                            break;

                        case NodeParameter.CurrentEnabled:
                            // The current option affects only chkCurrent and lblCurrent.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkCurrent.CheckState = CheckState.Checked;
                                    this.chkCurrent.Checked = true;
                                    break;
                                case "False":
                                    this.chkCurrent.CheckState = CheckState.Unchecked;
                                    this.chkCurrent.Checked = false;
                                    break;
                                default:
                                    this.chkCurrent.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblCurrent, LabelStatus.Default);
                            break;

                        case NodeParameter.HarmonicsClassAEnabled:
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkHarmonicsClassA.CheckState = CheckState.Checked;
                                    this.chkHarmonicsClassA.Checked = true;
                                    break;
                                case "False":
                                    this.chkHarmonicsClassA.CheckState = CheckState.Unchecked;
                                    this.chkHarmonicsClassA.Checked = false;
                                    break;
                                default:
                                    this.chkHarmonicsClassA.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblHarmonicsClassA, LabelStatus.Default);
                            break;

                        case NodeParameter.InterHarmonicsEnabled:
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkInterHarmonics.CheckState = CheckState.Checked;
                                    this.chkInterHarmonics.Checked = true;
                                    break;
                                case "False":
                                    this.chkInterHarmonics.CheckState = CheckState.Unchecked;
                                    this.chkInterHarmonics.Checked = false;
                                    break;
                                default:
                                    this.chkInterHarmonics.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblInterHarmonics, LabelStatus.Default);
                            break;

                        case NodeParameter.InterHarmonicsAngleEnabled:
                            // In this branch the angle box's Enabled property is never set. The
                            // multi-component branch below disables it when values differ, so
                            // whatever Enabled state it already had stays in place here.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkInterHarmonicsAngle.CheckState = CheckState.Checked;
                                    this.chkInterHarmonicsAngle.Checked = true;
                                    break;
                                case "False":
                                    this.chkInterHarmonicsAngle.CheckState = CheckState.Unchecked;
                                    this.chkInterHarmonicsAngle.Checked = false;
                                    break;
                                default:
                                    this.chkInterHarmonicsAngle.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblInterHarmonicsAngle, LabelStatus.Default);
                            break;

                        case NodeParameter.NoneStandardParametersEnabled:
                            // The non-standard parameters box has the same three states as the
                            // others, and text outside "True" and "False" shows as Indeterminate.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkNoneStandardParameters.CheckState = CheckState.Checked;
                                    this.chkNoneStandardParameters.Checked = true;
                                    break;
                                case "False":
                                    this.chkNoneStandardParameters.CheckState = CheckState.Unchecked;
                                    this.chkNoneStandardParameters.Checked = false;
                                    break;
                                default:
                                    this.chkNoneStandardParameters.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblNoneStandardParams, LabelStatus.Default);
                            break;

                        case NodeParameter.CycleByCycleEnabled:
                            // The cycle-by-cycle option is loaded on its own. The CBC voltage,
                            // power and frequency options below each have their own parameter and
                            // check box.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkCycleByCycle.CheckState = CheckState.Checked;
                                    this.chkCycleByCycle.Checked = true;
                                    break;
                                case "False":
                                    this.chkCycleByCycle.CheckState = CheckState.Unchecked;
                                    this.chkCycleByCycle.Checked = false;
                                    break;
                                default:
                                    this.chkCycleByCycle.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblCycleByCycle, LabelStatus.Default);
                            break;

                        case NodeParameter.FrequencyEnabled:
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkFrequency.CheckState = CheckState.Checked;
                                    this.chkFrequency.Checked = true;
                                    break;
                                case "False":
                                    this.chkFrequency.CheckState = CheckState.Unchecked;
                                    this.chkFrequency.Checked = false;
                                    break;
                                default:
                                    this.chkFrequency.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblFrequency, LabelStatus.Default);
                            break;

                        case NodeParameter.WaveformEnabled:
                            // The waveform option is loaded with the same True/False/other test as
                            // the options before it.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkWaveform.CheckState = CheckState.Checked;
                                    this.chkWaveform.Checked = true;
                                    break;
                                case "False":
                                    this.chkWaveform.CheckState = CheckState.Unchecked;
                                    this.chkWaveform.Checked = false;
                                    break;
                                default:
                                    this.chkWaveform.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblWaveform, LabelStatus.Default);
                            break;

                        case NodeParameter.CBCVoltageCurrentEnabled:
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkCBCVoltageAndCurrent.CheckState = CheckState.Checked;
                                    this.chkCBCVoltageAndCurrent.Checked = true;
                                    break;
                                case "False":
                                    this.chkCBCVoltageAndCurrent.CheckState = CheckState.Unchecked;
                                    this.chkCBCVoltageAndCurrent.Checked = false;
                                    break;
                                default:
                                    this.chkCBCVoltageAndCurrent.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblCBCVoltageAndCurrent, LabelStatus.Default);
                            break;

                        case NodeParameter.CBCActiveReactiveEnabled:
                            // CBC active/reactive and CBC voltage/current are separate parameters,
                            // so either may be checked without the other.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkCBCActiveAndReactive.CheckState = CheckState.Checked;
                                    this.chkCBCActiveAndReactive.Checked = true;
                                    break;
                                case "False":
                                    this.chkCBCActiveAndReactive.CheckState = CheckState.Unchecked;
                                    this.chkCBCActiveAndReactive.Checked = false;
                                    break;
                                default:
                                    this.chkCBCActiveAndReactive.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblCBCActiveAndReactive, LabelStatus.Default);
                            break;

                        case NodeParameter.FundamentalAndHarmonicsEnabled:
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkFundamtenalAndHarmonics.CheckState = CheckState.Checked;
                                    this.chkFundamtenalAndHarmonics.Checked = true;
                                    break;
                                case "False":
                                    this.chkFundamtenalAndHarmonics.CheckState = CheckState.Unchecked;
                                    this.chkFundamtenalAndHarmonics.Checked = false;
                                    break;
                                default:
                                    this.chkFundamtenalAndHarmonics.CheckState = CheckState.Indeterminate;
                                    break;
                            }

                            SetLabelStatus(this.lblFundamentalAndHarmonics, LabelStatus.Default);
                            break;

                        case NodeParameter.FundamentalOnlyEnabled:
                            // The fundamental-only, harmonics-only and combined options are each
                            // loaded independently. Nothing here stops more than one of them being
                            // checked at once, so the stored combination is shown as is.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkFundamentalOnly.CheckState = CheckState.Checked;
                                    this.chkFundamentalOnly.Checked = true;
                                    break;
                                case "False":
                                    this.chkFundamentalOnly.CheckState = CheckState.Unchecked;
                                    this.chkFundamentalOnly.Checked = false;
                                    break;
                                default:
                                    this.chkFundamentalOnly.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblFundamentalOnly, LabelStatus.Default);
                            break;

                        case NodeParameter.HarmonicsOnlyEnabled:
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkHarmonicsOnly.CheckState = CheckState.Checked;
                                    this.chkHarmonicsOnly.Checked = true;
                                    break;
                                case "False":
                                    this.chkHarmonicsOnly.CheckState = CheckState.Unchecked;
                                    this.chkHarmonicsOnly.Checked = false;
                                    break;
                                default:
                                    this.chkHarmonicsOnly.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblHarmonicsOnly, LabelStatus.Default);
                            break;

                        case NodeParameter.ClassAFundamentalOnlyEnabled:
                            // The Class A variants of the fundamental and harmonics options are
                            // loaded the same way, each from its own parameter into its own check
                            // box.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkClassAFundamentalOnly.CheckState = CheckState.Checked;
                                    this.chkClassAFundamentalOnly.Checked = true;
                                    break;
                                case "False":
                                    this.chkClassAFundamentalOnly.CheckState = CheckState.Unchecked;
                                    this.chkClassAFundamentalOnly.Checked = false;
                                    break;
                                default:
                                    this.chkClassAFundamentalOnly.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblClassAFundamentalOnly, LabelStatus.Default);
                            break;


                        case NodeParameter.ClassAFundamentalHarmonicsEnabled:
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkClassAFundamentalAndHarmonics.CheckState = CheckState.Checked;
                                    this.chkClassAFundamentalAndHarmonics.Checked = true;
                                    break;
                                case "False":
                                    this.chkClassAFundamentalAndHarmonics.CheckState = CheckState.Unchecked;
                                    this.chkClassAFundamentalAndHarmonics.Checked = false;
                                    break;
                                default:
                                    this.chkClassAFundamentalAndHarmonics.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblClassAFundamentalAndHarmonics, LabelStatus.Default);
                            break;


                        // This parameter drives chkClassAHarmonicsOnly and lblClassAHarmonicsOnly
                        // with the same text test.
                        case NodeParameter.ClassAHarmoincsOnlyEnabled:
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkClassAHarmonicsOnly.CheckState = CheckState.Checked;
                                    this.chkClassAHarmonicsOnly.Checked = true;
                                    break;
                                case "False":
                                    this.chkClassAHarmonicsOnly.CheckState = CheckState.Unchecked;
                                    this.chkClassAHarmonicsOnly.Checked = false;
                                    break;
                                default:
                                    this.chkClassAHarmonicsOnly.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblClassAHarmonicsOnly, LabelStatus.Default);
                            break;

                        case NodeParameter.EnableStatistics:
                            // The statistics option is loaded like the measurement options and
                            // enables nothing else here.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkEnableStatistics.CheckState = CheckState.Checked;
                                    this.chkEnableStatistics.Checked = true;
                                    break;
                                case "False":
                                    this.chkEnableStatistics.CheckState = CheckState.Unchecked;
                                    this.chkEnableStatistics.Checked = false;
                                    break;
                                default:
                                    this.chkEnableStatistics.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblEnableStatistics, LabelStatus.Default);
                            break;

                        case NodeParameter.CBCFrequencyEnabled:
                            // Cycle-by-cycle frequency has its own check box, separate from
                            // chkFrequency above.
                            switch (parameterPair.Value[0].ToString())
                            {
                                case "True":
                                    this.chkFrequencyCBC.CheckState = CheckState.Checked;
                                    this.chkFrequencyCBC.Checked = true;
                                    break;
                                case "False":
                                    this.chkFrequencyCBC.CheckState = CheckState.Unchecked;
                                    this.chkFrequencyCBC.Checked = false;
                                    break;
                                default:
                                    this.chkFrequencyCBC.CheckState = CheckState.Indeterminate;
                                    break;
                            }
                            SetLabelStatus(this.lblFrequencyCBC, LabelStatus.Default);
                            break;

                        // INFO & ADVANCED TAB PARAMETERS

                        case NodeParameter.Model:                   // Info Tab
                        case NodeParameter.Manufacture:             // Info Tab
                        case NodeParameter.Software:                // Info Tab
                        case NodeParameter.Firmware:                // Info Tab
                        case NodeParameter.PhysicalDimensions:      // Info Tab
                        case NodeParameter.Weight:                  // Info Tab
                        case NodeParameter.SerialNumber:            // Info Tab
                        case NodeParameter.InOperationSince:        // Info Tab
                        case NodeParameter.FirmwareVersion:        // Info Tab
                        case NodeParameter.MasterNodeWinformVersion:   // Info Tab
                        case NodeParameter.AssetTag:                // Info Tab
                        case NodeParameter.InOperationSinceCustom:  // Info Tab
                        case NodeParameter.Geolocation:             // Info Tab
                        case NodeParameter.FENROBEXClientVersion:        // Info Tab
                        case NodeParameter.VDCOversample:           // Advanced Tab
                        case NodeParameter.VACOversample:           // Advanced Tab
                        case NodeParameter.Current1Oversample:      // Advanced Tab
                        case NodeParameter.Current2Oversample:      // Advanced Tab
                        case NodeParameter.NeutralCurrentOversample:// Advanced Tab
                        case NodeParameter.DigitalOversampleNumber: // Advanced Tab
                        case NodeParameter.VDCOversampleNumber:     // Advanced Tab
                        case NodeParameter.VACOversampleNumber:     // Advanced Tab
                        case NodeParameter.Current1OversampleNumber:    // Advanced Tab
                        case NodeParameter.Current2OversampleNumber:    // Advanced Tab
                        case NodeParameter.NeutralCurrentOversampleNumber: // Advanced Tab
                        case NodeParameter.DigitalOversample:           // Advanced Tab
                        case NodeParameter.Neutral:                         // DO NOT USE THIS PARAMETER!
                        case NodeParameter.NeutralOversample:               // DO NOT USE THIS PARAMETER!
                        case NodeParameter.DigitalOversampleInSamplesPerSecond: // DO NOT USE IT - COULD CHANGE
                        case NodeParameter.OutputVoltageRange:          // DO NOT USE THIS PARAMETER!
                        case NodeParameter.OutputCurrentRange:          // DO NOT USE THIS PARAMETER!
                        case NodeParameter.Module1Model:
                        case NodeParameter.Module1Serial:
                        case NodeParameter.Module2Model:
                        case NodeParameter.Module2Serial:
                        case NodeParameter.Module3Model:
                        case NodeParameter.Module3Serial:
                        case NodeParameter.Module4Model:
                        case NodeParameter.Module4Serial:
                        case NodeParameter.Module5Model:
                        case NodeParameter.Module5Serial:
                        case NodeParameter.Module6Model:
                        case NodeParameter.Module6Serial:
                        case NodeParameter.Module7Model:
                        case NodeParameter.Module7Serial:
                        default:

                            // Every parameter listed above, and any value not named anywhere in
                            // this switch, lands here and changes nothing. Info and Advanced tab
                            // values are therefore not shown by this method, and a new
                            // NodeParameter shows nothing until it gets its own case.
                            break;
                    }
                }

            }
            else    //Multi icomponent
            {
                //  -> We have a Mapping from each parameter to a list of the values (There is more than one icomponent)
                foreach (KeyValuePair<NodeParameter, List<object>> pairParamListValues in mapParamToValuesObjectList)
                {
                    // Only the check-box options are handled in this branch. Each one is shown
                    // only when AreParameterValsHomogenous returns true, and Value[0] then stands
                    // for the whole list. Otherwise the box is set to Indeterminate, so no single
                    // component's value is shown as if it were shared.
                    switch (pairParamListValues.Key)
                    {
                        #region STANDAR GRABBING
                        case NodeParameter.ClassAEnabled:
                            // Each case passes the complete list of values for its parameter, one
                            // entry per value collected from the components.
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                // Value[0] is read only after the check passes. With three
                                // components the list holds three entries, and the first one is
                                // used for all of them.
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkClassA.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkClassA.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkClassA.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkClassA.CheckState = CheckState.Indeterminate;

                            // The label is reset in both outcomes, whether the values agreed or
                            // not.
                            SetLabelStatus(this.lblClassA, LabelStatus.Default);
                            break;

                        case NodeParameter.CurrentEnabled:
                            // Same pattern for chkCurrent: an agreed text of "True" or "False"
                            // picks the state, and anything else is Indeterminate.
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkCurrent.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkCurrent.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkCurrent.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkCurrent.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblCurrent, LabelStatus.Default);
                            break;

                        case NodeParameter.HarmonicsClassAEnabled:
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkHarmonicsClassA.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkHarmonicsClassA.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkHarmonicsClassA.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkHarmonicsClassA.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblHarmonicsClassA, LabelStatus.Default);
                            break;

                        case NodeParameter.InterHarmonicsEnabled:
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkInterHarmonics.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkInterHarmonics.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkInterHarmonics.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkInterHarmonics.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblInterHarmonics, LabelStatus.Default);
                            break;

                        case NodeParameter.InterHarmonicsAngleEnabled:
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkInterHarmonicsAngle.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkInterHarmonicsAngle.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkInterHarmonicsAngle.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                            {
                                // InterHarmonicsAngle is the one option that is also disabled when
                                // its values differ, so it cannot be edited for the whole group.
                                // Nothing in this branch enables it again when the values agree.
                                this.chkInterHarmonicsAngle.CheckState = CheckState.Indeterminate;
                                this.chkInterHarmonicsAngle.Enabled = false;
                            }

                            SetLabelStatus(this.lblInterHarmonicsAngle, LabelStatus.Default);
                            break;

                        case NodeParameter.NoneStandardParametersEnabled:
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkNoneStandardParameters.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkNoneStandardParameters.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkNoneStandardParameters.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkNoneStandardParameters.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblNoneStandardParams, LabelStatus.Default);
                            break;

                        case NodeParameter.CycleByCycleEnabled:
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkCycleByCycle.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkCycleByCycle.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkCycleByCycle.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkCycleByCycle.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblCycleByCycle, LabelStatus.Default);
                            break;

                        case NodeParameter.FrequencyEnabled:
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkFrequency.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkFrequency.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkFrequency.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkFrequency.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblFrequency, LabelStatus.Default);
                            break;

                        case NodeParameter.WaveformEnabled:
                            // Waveform follows the same agree-or-Indeterminate rule, and only
                            // CheckState is set.
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkWaveform.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkWaveform.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkWaveform.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkWaveform.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblWaveform, LabelStatus.Default);
                            break;

                        case NodeParameter.CBCVoltageCurrentEnabled:
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkCBCVoltageAndCurrent.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkCBCVoltageAndCurrent.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkCBCVoltageAndCurrent.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkCBCVoltageAndCurrent.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblCBCVoltageAndCurrent, LabelStatus.Default);
                            break;

                        case NodeParameter.CBCActiveReactiveEnabled:
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                // From CBCActiveReactiveEnabled down to
                                // ClassAHarmoincsOnlyEnabled, the agreed value sets Checked as
                                // well as CheckState, as in the single-component branch. The ten
                                // options above this one and the four after
                                // ClassAHarmoincsOnlyEnabled set CheckState only.
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkCBCActiveAndReactive.CheckState = CheckState.Checked;
                                        this.chkCBCActiveAndReactive.Checked = true;
                                        break;
                                    case "False":
                                        this.chkCBCActiveAndReactive.CheckState = CheckState.Unchecked;
                                        this.chkCBCActiveAndReactive.Checked = false;
                                        break;
                                    default:
                                        this.chkCBCActiveAndReactive.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkCBCActiveAndReactive.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblCBCActiveAndReactive, LabelStatus.Default);
                            break;

                        case NodeParameter.FundamentalAndHarmonicsEnabled:
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkFundamtenalAndHarmonics.CheckState = CheckState.Checked;
                                        this.chkFundamtenalAndHarmonics.Checked = true;
                                        break;
                                    case "False":
                                        this.chkFundamtenalAndHarmonics.CheckState = CheckState.Unchecked;
                                        this.chkFundamtenalAndHarmonics.Checked = false;
                                        break;
                                    default:
                                        this.chkFundamtenalAndHarmonics.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkFundamtenalAndHarmonics.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblFundamentalAndHarmonics, LabelStatus.Default);
                            break;

                        case NodeParameter.HarmonicsOnlyEnabled:
                            // Harmonics-only is decided separately from the fundamental options,
                            // so mixed values on one leave the others as their own lists decide.
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkHarmonicsOnly.CheckState = CheckState.Checked;
                                        this.chkHarmonicsOnly.Checked = true;
                                        break;
                                    case "False":
                                        this.chkHarmonicsOnly.CheckState = CheckState.Unchecked;
                                        this.chkHarmonicsOnly.Checked = false;
                                        break;
                                    default:
                                        this.chkHarmonicsOnly.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkHarmonicsOnly.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblHarmonicsOnly, LabelStatus.Default);
                            break;

                        case NodeParameter.FundamentalOnlyEnabled:
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkFundamentalOnly.CheckState = CheckState.Checked;
                                        this.chkFundamentalOnly.Checked = true;
                                        break;
                                    case "False":
                                        this.chkFundamentalOnly.CheckState = CheckState.Unchecked;
                                        this.chkFundamentalOnly.Checked = false;
                                        break;
                                    default:
                                        this.chkFundamentalOnly.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkFundamentalOnly.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblFundamentalOnly, LabelStatus.Default);
                            break;


                        case NodeParameter.ClassAFundamentalOnlyEnabled:
                            // The Class A fundamental-only option gets the same agree check, and
                            // on agreement it sets both state properties.
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkClassAFundamentalOnly.CheckState = CheckState.Checked;
                                        this.chkClassAFundamentalOnly.Checked = true;
                                        break;
                                    case "False":
                                        this.chkClassAFundamentalOnly.CheckState = CheckState.Unchecked;
                                        this.chkClassAFundamentalOnly.Checked = false;
                                        break;
                                    default:
                                        this.chkClassAFundamentalOnly.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkClassAFundamentalOnly.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblClassAFundamentalOnly, LabelStatus.Default);
                            break;


                        case NodeParameter.ClassAFundamentalHarmonicsEnabled:
                            // The Class A combined option is handled like the Class A
                            // fundamental-only option above.
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkClassAFundamentalAndHarmonics.CheckState = CheckState.Checked;
                                        this.chkClassAFundamentalAndHarmonics.Checked = true;
                                        break;
                                    case "False":
                                        this.chkClassAFundamentalAndHarmonics.CheckState = CheckState.Unchecked;
                                        this.chkClassAFundamentalAndHarmonics.Checked = false;
                                        break;
                                    default:
                                        this.chkClassAFundamentalAndHarmonics.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkClassAFundamentalAndHarmonics.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblClassAFundamentalAndHarmonics, LabelStatus.Default);
                            break;

                        case NodeParameter.ClassAHarmoincsOnlyEnabled:
                            // The Class A harmonics-only option is handled like the other Class A
                            // options.
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkClassAHarmonicsOnly.CheckState = CheckState.Checked;
                                        this.chkClassAHarmonicsOnly.Checked = true;
                                        break;
                                    case "False":
                                        this.chkClassAHarmonicsOnly.CheckState = CheckState.Unchecked;
                                        this.chkClassAHarmonicsOnly.Checked = false;
                                        break;
                                    default:
                                        this.chkClassAHarmonicsOnly.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkClassAHarmonicsOnly.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblClassAHarmonicsOnly, LabelStatus.Default);
                            break;

                        // The two aggregation options come after the measurement options in this
                        // switch, unlike in the single-component switch. The order of cases in a
                        // switch does not change which one runs.
                        case NodeParameter.ThreeSecondsAggEnabled:
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkThreeSecondsAgg.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkThreeSecondsAgg.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkThreeSecondsAgg.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkThreeSecondsAgg.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblThreeSecondsAgg, LabelStatus.Default);
                            break;

                        case NodeParameter.TenMinutesAggEnabled:
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkTenMinutesAgg.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkTenMinutesAgg.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkTenMinutesAgg.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkTenMinutesAgg.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblTenMinutesAgg, LabelStatus.Default);
                            break;

                        case NodeParameter.EnableStatistics:
                            // Statistics sets CheckState only. With mixed values the box is
                            // Indeterminate, and its Enabled state is left as it was.
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkEnableStatistics.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkEnableStatistics.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkEnableStatistics.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkEnableStatistics.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblEnableStatistics, LabelStatus.Default);
                            break;

                        case NodeParameter.CBCFrequencyEnabled:
                            // The CBC frequency option is the last check box handled here, with
                            // the same agree-or-Indeterminate rule.
                            if (AreParameterValsHomogenous(pairParamListValues.Value))
                            {
                                switch (pairParamListValues.Value[0].ToString())
                                {
                                    case "True":
                                        this.chkFrequencyCBC.CheckState = CheckState.Checked;
                                        break;
                                    case "False":
                                        this.chkFrequencyCBC.CheckState = CheckState.Unchecked;
                                        break;
                                    default:
                                        this.chkFrequencyCBC.CheckState = CheckState.Indeterminate;
                                        break;
                                }
                            }
                            else
                                this.chkFrequencyCBC.CheckState = CheckState.Indeterminate;

                            SetLabelStatus(this.lblFrequencyCBC, LabelStatus.Default);
                            break;

                        case NodeParameter.EnableDebugParameters:
                        case NodeParameter.VirtualName:
                        case NodeParameter.Description:
                        case NodeParameter.IncomingDirectorySizeLimit:
                        case NodeParameter.PeriodicTimeGetFile:
                        case NodeParameter.GMT_Offset:
                        case NodeParameter.DeviceIP:
                        case NodeParameter.FileDownloadMode:
                        case NodeParameter.FTPProtocol:
                        case NodeParameter.DevicePQZIPDirectoryPath:
                        case NodeParameter.FTPConnectionUserName:
                        case NodeParameter.FTPConnectionPassword:
                        case NodeParameter.DownloadDirection:
                        case NodeParameter.EnableTimeRange:
                        case NodeParameter.DateTimeRangeStart:
                        case NodeParameter.DateTimeRangeEnd:
                        case NodeParameter.DownloadScheduleStartTime:
                        case NodeParameter.DownloadScheduleEndTime:
                        case NodeParameter.DownloadScheduleDays:
                        case NodeParameter.BadPQZIPsDirectorySizeLimitMB:
                        case NodeParameter.BackupPQZIPsDirectoryMaxSizeMB:
                        case NodeParameter.EnableBackupPQZIPsDirectory:
                        case NodeParameter.EnableDataSizeInDatabase:
                        case NodeParameter.EnableDataTimeInDatabase:
                        case NodeParameter.DataMaxSizeInDatabaseInGB:
                        case NodeParameter.DataMaxTimeInDatabaseInDays:
                        case NodeParameter.EnableDataTruncate:
                        default:

                            // Every text, combo, date, schedule and limit parameter lands here
                            // when several components are selected. Those controls keep whatever
                            // they showed before this load, and their labels are not reset. Only
                            // the check boxes above reflect the selected components, and any
                            // parameter not listed also ends here.
                            break;
                        #endregion
                    }
                }
            }

            // This runs after both branches finish, so the changed-field record is cleared of
            // whatever it holds once the controls have been set. Moving it before the switch would
            // let the control assignments above run after the clear.
            ClearChangedFields();
            // The flag is lowered together with the cleared field record, so a successful load
            // leaves the form reporting no local change in either the single- or multi-component
            // case.
            IsLocallyChanged = false;
        }
    }
}
