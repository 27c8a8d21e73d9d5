/*
 * A WinForms control that shows a server-held output file's name, type and size, then downloads it
 * either to a path the user picks (Save) or to a temp file that is then launched (Open). OnLoad
 * fills the labels and asks the server for the byte size, which the download loop later uses as
 * its end point. Save and Open set _OpenOnly, start the background worker with a DownloadArgs, and
 * block on a progress dialog whose cancel button requests worker cancellation. The worker pulls
 * the file in fixed-size chunks through DownloadFile, then compares a local MD5 of the written
 * file with a hash fetched from the server. Completion raises the control's events, deletes the
 * file on failure or cancel, and for Open starts the file. _IsSiteProvided decides whether every
 * request goes out as an event request (ID plus site) or a notification request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using System.Security.Cryptography;
using System.IO;
using System.Diagnostics;
using DevExpress.XtraEditors;
using System.Threading;
using System.Globalization;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common;
using ByteConverter = FENROBEX.Server.Common.ByteConverter;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Logger;

namespace FENROBEX.Client.Winform.UIElements.Main {
    public class ucOpenSaveFile : ucBase {
        /// <summary>
        /// Chunk size in bytes (16 KiB) for each download request to a remote server.
        /// </summary>
        private const int DEFAULT_BUFFER_SIZE = 16384;
        /// <summary>
        /// Chunk size in bytes (256 KiB) used instead when the server URL contains "localhost".
        /// </summary>
        private const int DEFAULT_LOCAL_BUFFER_SIZE = 262144;

        private string _FileName;
        /// <summary>
        /// Destination the worker writes to; for Open it is replaced by a temp-folder path, and
        /// completion deletes or launches whatever path this holds.
        /// </summary>
        private string _FullFilePath;
        private object _ID;
        private string _ServerPhysicalName;
        private string _SitePhysicalName;
        private bool _IsSiteProvided;

        /// <summary>
        /// Total byte count reported by the server in GetDownloadFileSize; stays 0 until that call
        /// succeeds.
        /// </summary>
        private double _DownloadFileSize;
        private int _NumRetries;
        /// <summary>
        /// A chunk request may fail this many times before the download is aborted; the counter is
        /// a field and is not reset between downloads.
        /// </summary>
        private int _MaxRetries = 50;
        /// <summary>
        /// Human-readable total size shown as the second half of the "Transferred x / y" progress
        /// text.
        /// </summary>
        private string _FileSizeDescription;

        private string _LocalFileHash;
        private string _RemoteFileHash;
        private System.Threading.Thread _HashThread;
        private bool _OpenOnly;

        public string FileName {
            get { return _FileName; }
            set { _FileName = value; }
        }
        public object ID {
            get { return _ID; }
            set { _ID = value; }
        }
        public string ServerPhysicalName {
            get { return _ServerPhysicalName; }
            set { _ServerPhysicalName = value; }
        }
        /// <summary>
        /// Setting a non-empty value switches all later server requests to the event form; setting
        /// null or empty afterwards does not switch it back.
        /// </summary>
        public string SitePhysicalName {
            get { return _SitePhysicalName; }
            set {
                _SitePhysicalName = value;
                if (!string.IsNullOrEmpty(_SitePhysicalName)) {
                    _IsSiteProvided = true;
                }
            }
        }

        public ucOpenSaveFile() {
            InitializeComponent();
            _IsSiteProvided = false;
            _OpenOnly = false;
        }

        protected override void OnUILoadLanguage() {
            lblText.Text = LanguageManager.Translate("OpenSaveFile_Description");
            lblName.Text = LanguageManager.Translate("OpenSaveFile_Name") + ":";
            lblType.Text = LanguageManager.Translate("OpenSaveFile_Type") + ":";
            lblSize.Text = LanguageManager.Translate("OpenSaveFile_Size") + ":";
        }

        /// <summary>
        /// Does nothing, including no size lookup, when no file name was given; otherwise shows the
        /// extension without its dot, so "report.pdf" shows "pdf" and a name with no dot shows an
        /// empty type.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            if (string.IsNullOrEmpty(_FileName)) {
                return;
            }
            txtName.Text = _FileName;
            FileInfo fi = new FileInfo(_FileName);
            txtType.Text = fi.Extension.Length > 0 ? fi.Extension.Remove(0, 1) : string.Empty;
            GetDownloadFileSize();
        }

        /// <summary>
        /// Returns without downloading if the user cancels the save dialog.
        /// </summary>
        public void Save() {
            saveFileDialog1.FileName = _FileName;
            DialogResult result = saveFileDialog1.ShowDialog(this);
            if (result == DialogResult.Cancel) {
                return;
            }

            //DOWNLOAD AND SAVE
            var da = new DownloadArgs();
            da.Path = this.saveFileDialog1.FileName;
            this._OpenOnly = false;

            // With the overwrite prompt on and an existing target, the offset records that file's
            // current length; otherwise the download starts at 0.
            if (saveFileDialog1.OverwritePrompt && File.Exists(this.saveFileDialog1.FileName)) {
                da.Offset = new FileInfo(saveFileDialog1.FileName).Length;
            } else {
                da.Offset = 0;
            }

            // The worker is started before the modal progress dialog is shown, so ShowDialog
            // blocks here while the download runs; if starting the worker throws
            // InvalidOperationException, a warning box is shown instead.
            try {
                bgWorker.RunWorkerAsync(da);
                frmProgressStatus frm = new frmProgressStatus(this, LanguageManager.Translate("OpenSaveFile_DownloadingFileMsg"), true, true, false, frmProgressStatus.StatusIcon.NoIcon);
                frm.eOperationCancelled += new frmProgressStatus.NotifyOperationCancelled__delegate(frm_eOperationCancelled);
                frm.LoadLanguage();
                frm.ShowDialog(this);
            } catch (InvalidOperationException) {
                MessageBox.Show(this, LanguageManager.Translate("General_Msg_OperationError4"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Path is set to the server file name only so the worker can take its extension; the
        /// worker replaces it with a temp-folder path.
        /// </summary>
        public void Open() {
            var da = new DownloadArgs();
            da.Path = this._FileName;
            da.Offset = 0;

            try {
                this._OpenOnly = true;
                bgWorker.RunWorkerAsync(da);
                frmProgressStatus frm = new frmProgressStatus(this, LanguageManager.Translate("OpenSaveFile_DownloadingFileMsg"), true, true, false, frmProgressStatus.StatusIcon.NoIcon);
                frm.eOperationCancelled += new frmProgressStatus.NotifyOperationCancelled__delegate(frm_eOperationCancelled);
                frm.LoadLanguage();
                frm.ShowDialog(this);
            } catch (InvalidOperationException) {
                MessageBox.Show(this, LanguageManager.Translate("General_Msg_OperationError4"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Runs on the worker thread; any exception reaching the outer catch ends with a false
        /// result and a 100% progress report, and an early return leaves e.Result unset, which
        /// completion treats as failure.
        /// </summary>
        protected override void OnDoBackgroundWork(DoWorkEventArgs e) {
            try {
                base.OnDoBackgroundWork(e);
                DownloadArgs da = e.Argument as DownloadArgs;
                long offset = da.Offset;
                this._FullFilePath = da.Path;

                FileStream file;
                SolsaVelServerRecord server;
                string progMsg = string.Empty;
                int lastPct = 0;
                bool isLocalHost = false;

                // With no server registered under ServerPhysicalName, the method returns with no
                // result set.
                server = FENROBEXRepository.Instance.GetServer(ServerPhysicalName);
                if (server == null) { return; }

                //when running on localhost, download in larger chunks
                if (server.ServerURL.ToString().ToLower().Contains("localhost")) {
                    isLocalHost = true;
                }

                //OPEN FILE
                if (this._OpenOnly) {
                    string file_ext = string.Empty;
                    // The last dot anywhere in the path is used, so "report.pdf" gives ".pdf" and
                    // the temp file becomes "<new guid>.pdf", letting the shell pick the program
                    // by extension.
                    int index = this._FullFilePath.LastIndexOf(".");
                    if (index >= 0) {
                        //extract the file extension
                        file_ext = this._FullFilePath.Substring(index);
                    }
                    //generate a random filename using the original file's extension
                    string temp_filename = System.Guid.NewGuid().ToString() + file_ext;
                    try {
                        //retrieve the path to the windows temp folder
                        string temp_path = System.IO.Path.GetTempPath();
                        //set the destination of the file the the temp folder
                        this._FullFilePath = System.IO.Path.Combine(temp_path, temp_filename);
                    } catch {
                        // Path failures are logged, progress is pushed to 100 so the dialog can
                        // finish, and the result stays unset, so completion reports a download
                        // error.
                        Globals.Log.Report(LogType.Error, "Failed to write file data to Windows temporary folder.", "system");
                        //stop the progress bar
                        bgWorker.ReportProgress(100);
                        //quit
                        return;
                    }
                }

                //SAVE FILE
                else {
                    if (File.Exists(_FullFilePath)) {
                        // File.Create truncates an existing file to zero length and is closed at
                        // once, so the OpenOrCreate stream below starts on an empty file and no
                        // old bytes remain past the new end.
                        File.Create(_FullFilePath).Close();
                    }
                }

                using (file = new FileStream(_FullFilePath, FileMode.OpenOrCreate, FileAccess.Write)) {
                    // The write always starts from byte 0 regardless of the offset in
                    // DownloadArgs.
                    offset = 0;
                    file.Seek(offset, SeekOrigin.Begin);
                    // If the server size was never fetched or is 0, an empty file is left, the
                    // result is true and no hash check is made.
                    if (_DownloadFileSize == 0) {
                        bgWorker.ReportProgress(100);
                        e.Result = true;
                        return;
                    }
                    // Cancellation is only checked between chunks, so a chunk in flight finishes
                    // before the loop stops.
                    while (offset < _DownloadFileSize && !bgWorker.CancellationPending) {
                        try {
                            OutputFileData outputFile = null;
                            if (isLocalHost) {
                                // DownloadFile returns null on failure, so outputFile.Data then
                                // throws and the catch counts the attempt as a retry with the same
                                // offset.
                                outputFile = DownloadFile((int)_ID, _FileName, offset, DEFAULT_LOCAL_BUFFER_SIZE);
                            } else {
                                outputFile = DownloadFile((int)_ID, _FileName, offset, DEFAULT_BUFFER_SIZE);
                            }
                            file.Write(outputFile.Data, 0, outputFile.Data.Length);
                            offset += outputFile.Data.Length;
                        } catch (Exception ex) {
                            // Post-increment means the first 50 failures are retried and the 51st
                            // throws; the exception reaches the outer catch and the result becomes
                            // false.
                            if (_NumRetries++ >= _MaxRetries) {
                                file.Close();
                                throw new Exception("Error occurred during upload, too many retries."
                                + "\r\n" + ex.Message);
                            }
                        }
                        progMsg = string.Format("Transferred {0} / {1}", CalcFileSize(offset), _FileSizeDescription);
                        // Percent is offset over total times 100, truncated; for example 16384 of
                        // 65536 bytes reports 25.
                        bgWorker.ReportProgress((int)(((decimal)offset / (decimal)_DownloadFileSize) * 100), progMsg);
                        lastPct++;
                    }
                }

                // Only when the loop ended short of the total, such as after cancellation, is 99%
                // posted with the hash message.
                if ((decimal)offset < (decimal)_DownloadFileSize) {
                    bgWorker.ReportProgress(99, "Checking file hash...");
                }

                //run hash calc and hash remote request in concurrent threads
                if (isLocalHost) {
                    //if running on localhost, doing both serially is faster
                    CheckLocalFileHash();
                    if (_IsSiteProvided) {
                        _RemoteFileHash = server.GetRemoteFileHashByEventID((int)_ID, _SitePhysicalName);
                    } else {
                        _RemoteFileHash = server.GetRemoteFileHashByNotification((int)_ID, _FileName);
                    }
                } else {
                    //start a thread to check the hash of the MD5 file
                    _HashThread = new Thread(new ThreadStart(CheckLocalFileHash));
                    _HashThread.Start();

                    //wait for the remote file hash to be downloaded
                    if (_IsSiteProvided) {
                        _RemoteFileHash = server.GetRemoteFileHashByEventID((int)_ID, _SitePhysicalName);
                    } else {
                        _RemoteFileHash = server.GetRemoteFileHashByNotification((int)_ID, _FileName);
                    }
                    //wait for the hashing thread to finish
                    _HashThread.Join();
                }

                //compare the file hash to the check file hash
                if (_LocalFileHash == _RemoteFileHash) {
                    e.Result = true;
                } else {
                    e.Result = false;
                }
            } catch {
                e.Result = false;
                bgWorker.ReportProgress(100);
            }
        }

        protected override string OnBackgroundWorkComplete(object result, bool isCancelled, Exception exception) {
            // A missing or non-bool result, as left by an early return in the worker, counts as
            // failure.
            if (!(result is bool)) { result = false; }
            NotifyDownloadFinished((bool)result);

            string Message = string.Empty;
            // Success is checked first, so a true result wins even if cancellation was requested;
            // any other outcome deletes the partly written file.
            if ((bool)result) { Message = LanguageManager.Translate("OpenSaveFile_DownloadSuccessfulMsg"); }
            else if (isCancelled) {
                Message = LanguageManager.Translate("OpenSaveFile_DownloadCancelledErrorMsg");
                if (File.Exists(this._FullFilePath)) {
                    File.Delete(this._FullFilePath);
                }
            } else {
                Message = LanguageManager.Translate("OpenSaveFile_DownloadErrorMsg");
                if (File.Exists(this._FullFilePath)) {
                    File.Delete(this._FullFilePath);
                }
            }
            NotifyOperationComplete(result, isCancelled, exception, Message);

            // Runs for Open whatever the outcome; any exception from starting the process is
            // ignored.
            if (this._OpenOnly) {
                //Open the file
                var app = new Process();
                var si = new ProcessStartInfo(this._FullFilePath);
                app.StartInfo = si;
                try {
                    app.Start();
                } catch {}
            }

            return Message;
        }

        protected override string OnBackgroundWorkerProgressChanged(int progress) {
            return base.OnBackgroundWorkerProgressChanged(progress);
        }

        /// <summary>
        /// Requests one chunk of dataLength bytes starting at offset and returns null when the
        /// server is unknown, the reply is not OutputFileData, or the request throws.
        /// </summary>
        private OutputFileData DownloadFile(int id, string filename, long offset, int dataLength) {
            SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(ServerPhysicalName);
            if (server == null) { return null; }

            OutputFileData fileData = null;
            try {
                Dictionary<string, object> args = new Dictionary<string, object>();
                // Event requests send EventID and SitePhysicalName; notification requests send
                // NotificationID; both send file name, offset and length.
                if (_IsSiteProvided) {
                    args.Add("EventID", _ID);
                    args.Add("FileName", _FileName);
                    args.Add("SitePhysicalName", _SitePhysicalName);
                    args.Add("Offset", offset);
                    args.Add("DataLength", dataLength);
                    object obj = server.RequestOperation(OperationRequestType.GetEventOutputFile, args, 15);
                    fileData = obj as OutputFileData;
                } else {
                    args.Add("NotificationID", _ID);
                    args.Add("FileName", _FileName);
                    args.Add("Offset", offset);
                    args.Add("DataLength", dataLength);
                    object obj = server.RequestOperation(OperationRequestType.GetNotificationOutputFile, args, 15);
                    fileData = obj as OutputFileData;
                }
                if (fileData == null) { return null; }
            } catch {
                // The error box and finished event only fire when called on the UI thread; from
                // the worker InvokeRequired is true and the failure is left to the retry loop.
                if (!InvokeRequired) {
                    MessageBox.Show(this, LanguageManager.Translate("OpenSaveFile_DownloadErrorMsg") + " " + _FileName,
                        string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    NotifyDownloadFinished(false);
                }
                return null;
            }
            return fileData;
        }

        /// <summary>
        /// Called from OnLoad on the UI thread; on success it sets the size label,
        /// _DownloadFileSize and _FileSizeDescription, and on failure it shows an error and raises
        /// eDownloadFinished(false).
        /// </summary>
        private void GetDownloadFileSize() {
            SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(ServerPhysicalName);
            if (server == null) { return; }

            OutputFileData fileData = null;
            try {
                Dictionary<string, object> args = new Dictionary<string, object>();
                if (_IsSiteProvided) {
                    args.Add("EventID", _ID);
                    args.Add("FileName", _FileName);
                    args.Add("SitePhysicalName", _SitePhysicalName);
                    object obj = server.RequestOperation(OperationRequestType.GetEventOutputFileSize, args, 15);
                    fileData = obj as OutputFileData;
                } else {
                    args.Add("NotificationID", _ID);
                    args.Add("FileName", _FileName);
                    object obj = server.RequestOperation(OperationRequestType.GetNotificationOutputFileSize, args, 15);
                    fileData = obj as OutputFileData;
                }
                if (fileData == null) { return; }

                string file_size = string.Empty;
                // Thresholds are 1 KiB, 1 MiB and 1 GiB in bytes; values below 1024 are shown as
                // whole bytes, larger ones with one decimal in invariant culture, and a converted
                // value under 1 is shown as 1.
                if (fileData.Size < 1024) {
                    file_size = fileData.Size.ToString(CultureInfo.InvariantCulture) + LanguageManager.Translate("General_Bytes");
                } else if (fileData.Size >= 1024 && fileData.Size < 1048576) {
                    double size = ByteConverter.ConvertBytesTo(fileData.Size, ByteConverter.ByteGroup.KB);
                    if (size < 1) {
                        file_size = string.Concat(1, LanguageManager.Translate("General_KBytes"));
                    } else {
                        file_size = size.ToString("F1", CultureInfo.InvariantCulture) + LanguageManager.Translate("General_KBytes");
                    }
                } else if (fileData.Size >= 1048576 && fileData.Size < 1073741824) {
                    double size = ByteConverter.ConvertBytesTo(fileData.Size, ByteConverter.ByteGroup.MB);
                    if (size < 1) {
                        file_size = string.Concat(1, LanguageManager.Translate("General_MegaBytes"));
                    } else {
                        file_size = size.ToString("F1", CultureInfo.InvariantCulture) + LanguageManager.Translate("General_MegaBytes");
                    }
                } else {
                    double size = ByteConverter.ConvertBytesTo(fileData.Size, ByteConverter.ByteGroup.GB);
                    file_size = size.ToString("F1", CultureInfo.InvariantCulture) + LanguageManager.Translate("General_GigaBytes");
                }
                txtSize.Text = file_size;
                this._DownloadFileSize = fileData.Size;
                this._FileSizeDescription = file_size;
            } catch {
                MessageBox.Show(this, LanguageManager.Translate("OpenSaveFile_DownloadErrorMsg") + " " + _FileName,
                    string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                NotifyDownloadFinished(false);
            }
        }
        /// <summary>
        /// Carries the target path and start offset into the worker through RunWorkerAsync's
        /// argument.
        /// </summary>
        private class DownloadArgs {
            public long Offset;
            public string Path;
        }

        #region ### Loading Bar ###
        /// <summary>
        /// Raised by the progress dialog's cancel; the download loop sees the request before its
        /// next chunk.
        /// </summary>
        void frm_eOperationCancelled() { bgWorker.CancelAsync(); }

        public delegate void NotifyOperationComplete__delegate(object Result, bool IsCancelled, Exception Error, string Message);
        public event NotifyOperationComplete__delegate eOperationComplete;
        /// <summary>
        /// Raised from completion with the final result and the translated message; nothing happens
        /// without subscribers.
        /// </summary>
        private void NotifyOperationComplete(object Result, bool IsCancelled, Exception Error, string Message) {
            if (eOperationComplete != null) { eOperationComplete(Result, IsCancelled, Error, Message); }
        }

        public delegate void NotifyDownloadFinished__delegate(bool success);
        public event NotifyDownloadFinished__delegate eDownloadFinished;
        /// <summary>
        /// Raised with the download outcome from completion and from the UI-thread error paths of
        /// size lookup and chunk download.
        /// </summary>
        private void NotifyDownloadFinished(bool success) {
            if (eDownloadFinished != null) { eDownloadFinished(success); }
        }
        #endregion

        #region ### File Info functions ###

        /// <summary>
        /// Sizes strictly above 1 GiB show in GB and above 1 MiB in MB with two decimals, the rest
        /// in whole KB; 1048576 bytes exactly gives "1024 KB", and 500 bytes rounds to "0 KB",
        /// which is shown as "1 KB".
        /// </summary>
        public static string CalcFileSize(Int64 numBytes) {
            string result = "";

            if (numBytes > 1073741824) {
                result = string.Format("{0:0.00} GB", (numBytes / 1073741824.0));
            } else if (numBytes > 1048576) {
                result = string.Format("{0:0.00} MB", (numBytes / 1048576.0));
            } else {
                result = string.Format("{0:0} KB", (numBytes / 1024.0));
            }

            if (result == "0 KB") {
                result = "1 KB";
            }

            return result;
        }

        /// <summary>
        /// Streams the file through MD5 with shared read access and a 4096-byte buffer and returns
        /// the digest as hyphen-separated uppercase hex pairs; it throws if the file cannot be
        /// opened.
        /// </summary>
        public static string CalcFileHash(string FilePath) {
            MD5CryptoServiceProvider check = new MD5CryptoServiceProvider();
            Byte[] hash;
            using (FileStream source_stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096)) {
                hash = check.ComputeHash(source_stream);
            }

            return BitConverter.ToString(hash);
        }

        /// <summary>
        /// Runs either inline or as the hash thread's entry point, reading _FullFilePath and
        /// storing the result for the comparison in the worker.
        /// </summary>
        protected void CheckLocalFileHash() {
            this._LocalFileHash = CalcFileHash(_FullFilePath);
        }
        #endregion

        #region ### Component Designer generated code ###

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl lblText;
        private DevExpress.XtraEditors.LabelControl txtName;
        private DevExpress.XtraEditors.LabelControl lblType;
        private DevExpress.XtraEditors.LabelControl txtType;
        private DevExpress.XtraEditors.LabelControl lblSize;
        private DevExpress.XtraEditors.LabelControl txtSize;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private DevExpress.XtraEditors.LabelControl lblName;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; lblText's default text is replaced by OnUILoadLanguage, and txtName,
        /// txtType and txtSize are overwritten with the file's values in OnLoad and
        /// GetDownloadFileSize.
        /// </summary>
        private void InitializeComponent() {
            this.lblText = new DevExpress.XtraEditors.LabelControl();
            this.txtName = new DevExpress.XtraEditors.LabelControl();
            this.lblType = new DevExpress.XtraEditors.LabelControl();
            this.txtType = new DevExpress.XtraEditors.LabelControl();
            this.lblSize = new DevExpress.XtraEditors.LabelControl();
            this.txtSize = new DevExpress.XtraEditors.LabelControl();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.lblName = new DevExpress.XtraEditors.LabelControl();
            this.SuspendLayout();
            // 
            // lblText
            // 
            this.lblText.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblText.Appearance.Options.UseFont = true;
            this.lblText.Location = new System.Drawing.Point(10, 10);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(178, 13);
            this.lblText.TabIndex = 0;
            this.lblText.Text = "Do you want to open or save this file?";
            // 
            // txtName
            // 
            this.txtName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtName.Appearance.Options.UseFont = true;
            this.txtName.AutoEllipsis = true;
            this.txtName.Location = new System.Drawing.Point(57, 39);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(31, 13);
            this.txtName.TabIndex = 2;
            this.txtName.Text = "Name:";
            // 
            // lblType
            // 
            this.lblType.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblType.Appearance.Options.UseFont = true;
            this.lblType.Location = new System.Drawing.Point(20, 58);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(27, 13);
            this.lblType.TabIndex = 3;
            this.lblType.Text = "Type:";
            // 
            // txtType
            // 
            this.txtType.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtType.Appearance.Options.UseFont = true;
            this.txtType.Location = new System.Drawing.Point(57, 58);
            this.txtType.Name = "txtType";
            this.txtType.Size = new System.Drawing.Size(27, 13);
            this.txtType.TabIndex = 4;
            this.txtType.Text = "Type:";
            // 
            // lblSize
            // 
            this.lblSize.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSize.Appearance.Options.UseFont = true;
            this.lblSize.Location = new System.Drawing.Point(20, 77);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(23, 13);
            this.lblSize.TabIndex = 5;
            this.lblSize.Text = "Size:";
            // 
            // txtSize
            // 
            this.txtSize.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSize.Appearance.Options.UseFont = true;
            this.txtSize.Location = new System.Drawing.Point(57, 77);
            this.txtSize.Name = "txtSize";
            this.txtSize.Size = new System.Drawing.Size(23, 13);
            this.txtSize.TabIndex = 6;
            this.txtSize.Text = "Size:";
            // 
            // lblName
            // 
            this.lblName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblName.Appearance.Options.UseFont = true;
            this.lblName.Location = new System.Drawing.Point(20, 39);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(31, 13);
            this.lblName.TabIndex = 1;
            this.lblName.Text = "Name:";
            // 
            // ucOpenSaveFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtSize);
            this.Controls.Add(this.lblSize);
            this.Controls.Add(this.txtType);
            this.Controls.Add(this.lblType);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.lblText);
            this.Name = "ucOpenSaveFile";
            this.Size = new System.Drawing.Size(348, 103);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
