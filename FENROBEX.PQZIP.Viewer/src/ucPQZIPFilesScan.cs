/*
 * Scans PQZip files on a BackgroundWorker to find which record types each file holds, then raises
 * ePQZIPFilesAnalysisComplete with the files that were read and a map of failed paths to messages.
 * Callers set the selection properties before the control loads, because OnLoad copies them into a
 * BackgroundWorkerArgs and starts the worker. DoWork either fully imports each explicitly selected
 * file, or reads only the header and info records of each *.PQZip in the folder and keeps the
 * files that match SelectedRecordTypes. The worker updates the label and the current bar through
 * Invoke helpers, and overall progress arrives through ReportProgress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.PQZIPImporter;
using PQZIPRecordType = FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations.PQZIPRecordType;

namespace FENROBEX.PQZIP.Viewer
{
    public class ucPQZIPFilesScan : UserControl
    {
        #region [ Members ]

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.PanelControl pnlFill;
        private DevExpress.XtraEditors.LabelControl lblProcessingFile;
        private DevExpress.XtraEditors.ProgressBarControl progressBarOverallProgress;
        private DevExpress.XtraEditors.LabelControl lblCurrentProgress;
        private DevExpress.XtraEditors.LabelControl lblOverallProgress;
        private DevExpress.XtraEditors.ProgressBarControl progressBarCurrentProgress;
        private System.ComponentModel.BackgroundWorker bgWorker;

        /// <summary>
        /// Paths to scan. When non-empty they take priority over the folder, but they are scanned
        /// only if SelectedFolder is also set, because OnLoad returns early without a folder.
        /// </summary>
        private List<string> _SelectedFiles;
        private string _SelectedFolder;
        /// <summary>
        /// Filter used only in folder mode. A folder file is kept if any of its mapped types is in
        /// this set, so an empty set keeps no folder files.
        /// </summary>
        private HashSet<RecordTypes> _RecordTypes;
        private bool _IsScanRecursive;
        /// <summary>
        /// Results keyed by FileInfo objects created during the scan. Entries build up across runs,
        /// because DoWork clears only _ErrorFiles at its start.
        /// </summary>
        private Dictionary<FileInfo, List<RecordTypes>> _ProcessedFiles;
        /// <summary>
        /// Maps a failed file to its message. In file mode the key is the path as given; in folder
        /// mode it is the full path.
        /// </summary>
        private Dictionary<string, string> _ErrorFiles;

        #endregion [ Members ]

        #region [ Properties ]

        public List<string> SelectedFiles
        {
            get { return _SelectedFiles; }
            set { _SelectedFiles = value; }
        }

        public string SelectedFolder
        {
            get { return _SelectedFolder; }
            set { _SelectedFolder = value; }
        }

        public HashSet<RecordTypes> SelectedRecordTypes
        {
            get { return _RecordTypes; }
            set { _RecordTypes = value; }
        }

        public bool IsRecursiveScan
        {
            get{ return _IsScanRecursive;}
            set{_IsScanRecursive = value;}
        }

        /// <summary>
        /// The setter is private. The dictionary is created once in the constructor and the worker
        /// fills it in place.
        /// </summary>
        public Dictionary<FileInfo, List<RecordTypes>> ProcessedFiles
        {
            get { return _ProcessedFiles; }
            private set { _ProcessedFiles = value; }
        }

        #endregion [ Properties ]

        #region [ Constructors ]

        /// <summary>
        /// Creating the collections here means the properties and the worker never see null;
        /// recursion starts off as false.
        /// </summary>
        public ucPQZIPFilesScan()
        {
            this.InitializeComponent();

            _IsScanRecursive = false;
            _RecordTypes = new HashSet<RecordTypes>();
            _ProcessedFiles = new Dictionary<FileInfo, List<RecordTypes>>();
            _ErrorFiles = new Dictionary<string, string>();
        }

        #endregion [ Constructors ]

        #region [ Component Designer ]

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlFill = new DevExpress.XtraEditors.PanelControl();
            this.progressBarCurrentProgress = new DevExpress.XtraEditors.ProgressBarControl();
            this.lblProcessingFile = new DevExpress.XtraEditors.LabelControl();
            this.progressBarOverallProgress = new DevExpress.XtraEditors.ProgressBarControl();
            this.lblCurrentProgress = new DevExpress.XtraEditors.LabelControl();
            this.lblOverallProgress = new DevExpress.XtraEditors.LabelControl();
            this.bgWorker = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarCurrentProgress.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarOverallProgress.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlFill.Controls.Add(this.progressBarCurrentProgress);
            this.pnlFill.Controls.Add(this.lblProcessingFile);
            this.pnlFill.Controls.Add(this.progressBarOverallProgress);
            this.pnlFill.Controls.Add(this.lblCurrentProgress);
            this.pnlFill.Controls.Add(this.lblOverallProgress);
            this.pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFill.Location = new System.Drawing.Point(0, 0);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new System.Drawing.Size(421, 98);
            this.pnlFill.TabIndex = 0;
            // 
            // progressBarCurrentProgress
            // 
            this.progressBarCurrentProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarCurrentProgress.Location = new System.Drawing.Point(10, 69);
            this.progressBarCurrentProgress.Name = "progressBarCurrentProgress";
            this.progressBarCurrentProgress.Size = new System.Drawing.Size(400, 15);
            this.progressBarCurrentProgress.TabIndex = 5;
            // 
            // lblProcessingFile
            // 
            this.lblProcessingFile.Location = new System.Drawing.Point(102, 50);
            this.lblProcessingFile.Name = "lblProcessingFile";
            this.lblProcessingFile.Size = new System.Drawing.Size(63, 13);
            this.lblProcessingFile.TabIndex = 4;
            this.lblProcessingFile.Text = "Processing...";
            // 
            // progressBarOverallProgress
            // 
            this.progressBarOverallProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarOverallProgress.Location = new System.Drawing.Point(10, 29);
            this.progressBarOverallProgress.Name = "progressBarOverallProgress";
            this.progressBarOverallProgress.Size = new System.Drawing.Size(400, 15);
            this.progressBarOverallProgress.TabIndex = 2;
            // 
            // lblCurrentProgress
            // 
            this.lblCurrentProgress.Location = new System.Drawing.Point(10, 50);
            this.lblCurrentProgress.Name = "lblCurrentProgress";
            this.lblCurrentProgress.Size = new System.Drawing.Size(86, 13);
            this.lblCurrentProgress.TabIndex = 1;
            this.lblCurrentProgress.Text = "Current Progress:";
            // 
            // lblOverallProgress
            // 
            this.lblOverallProgress.Location = new System.Drawing.Point(10, 10);
            this.lblOverallProgress.Name = "lblOverallProgress";
            this.lblOverallProgress.Size = new System.Drawing.Size(83, 13);
            this.lblOverallProgress.TabIndex = 0;
            this.lblOverallProgress.Text = "Overall Progress:";
            // 
            // bgWorker
            // 
            this.bgWorker.WorkerReportsProgress = true;
            this.bgWorker.WorkerSupportsCancellation = true;
            this.bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWork_DoWork);
            this.bgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWork_RunWorkerCompleted);
            this.bgWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWork_ProgressChanged);
            // 
            // ucPQZIPFilesScan
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlFill);
            this.Name = "ucPQZIPFilesScan";
            this.Size = new System.Drawing.Size(421, 98);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.pnlFill.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarCurrentProgress.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarOverallProgress.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion [ Component Designer ]

        #region [ Overrides ]

        /// <summary>
        /// The scan runs only when SelectedFolder is non-empty, even if SelectedFiles is set. It
        /// starts when the control first loads, so the properties must be assigned before then.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (string.IsNullOrEmpty(_SelectedFolder) == true)
                return;

            BackgroundWorkerArgs args = new BackgroundWorkerArgs();

            // AddRange copies the paths into the args' own list, so later changes to the
            // SelectedFiles list do not affect a scan that is already running.
            if (_SelectedFiles != null)
                args.SelectedFiles.AddRange(_SelectedFiles);

            args.SelectedFolder = _SelectedFolder;
            bgWorker.RunWorkerAsync(args);
        }

        #endregion [ Overrides ]

        #region [ BackgroundWork Routines ]

        /// <summary>
        /// Runs on the worker thread. It branches on the copied args rather than the live
        /// properties, and it writes to the shared result dictionaries directly.
        /// </summary>
        private void backgroundWork_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorkerArgs args = e.Argument as BackgroundWorkerArgs;

            // A missing argument marks the run as cancelled. RunWorkerCompleted still raises the
            // completion event with the dictionaries as they stand.
            if (args == null)
            {
                e.Cancel = true;
                return;
            }

            // Errors are reset for each run; processed files are not.
            _ErrorFiles.Clear();

			// When both files and a folder are given, the explicit files are scanned.
			if (args.SelectedFiles != null && args.SelectedFiles.Count > 0)
            {
                #region [ Scan Selected Files ]

                // Each file is an equal share of 100. With 4 files portionOfWork is 25, so
                // successes report 25, 50, 75 and 100; a file that throws adds nothing, so one
                // failure among four leaves the bar at 75.
                double portionOfWork = (1.0/args.SelectedFiles.Count)*100.0;
                double totalProgress = 0;

                foreach (string fileName in args.SelectedFiles)
                {
                    UpdateLabelText(lblProcessingFile, fileName);
                    // Resets the current bar for this file. The ProgressChanged handler fills it
                    // to 100 once this file's progress is reported.
                    UpdateProgressBar(progressBarCurrentProgress, 0);

                    FENROBEX.PQZIPImporter.PQZIPImporter importer = new FENROBEX.PQZIPImporter.PQZIPImporter(fileName);

					try
					{
					    importer.eNotifyFileSize += PQZIPImporter_eNotifyFileSize;
					    importer.eNotifyNumOfRecordsRead += PQZIPImporter_eNotifyNumOfRecordsRead;
					    importer.eNotifyFinishedReading += PQZIPImporter_eNotifyFinishedReading;
                        importer.OpenStream(Properties.Settings.Default.EnableTimeFragmentation, Properties.Settings.Default.DisableFormatException);
                        // The whole file is imported here, unlike folder mode, which sets
                        // ReadHeaderAndInfoRecordsOnly first.
                        importer.Import(0);

                        List<RecordTypes> recordTypes = new List<RecordTypes>();

                        foreach (PQZIPRecordType recordType in importer.AvailableRecordTypes)
                        {
                            // Data and Data2 both map to Binaries, so a file holding both lists
                            // Binaries twice; the default case skips any other record type.
                            switch (recordType)
                            {
                                case PQZIPRecordType.Data:
                                    recordTypes.Add(RecordTypes.Binaries);
                                    break;
                                case PQZIPRecordType.Energy:
                                    recordTypes.Add(RecordTypes.Energy);
                                    break;
                                case PQZIPRecordType.Event:
                                    //ADD EVENTS TO PQ EVENTS RECORD TYPE BECAUSE THERE CAN BE DUPLICATES OVERLAP BETWEEN THEM
                                    recordTypes.Add(RecordTypes.PQEvents);
                                    recordTypes.Add(RecordTypes.SystemEvents);
                                    break;
                                case PQZIPRecordType.Data2:
                                    recordTypes.Add(RecordTypes.Binaries);
                                    break;
                                default:
                                    continue;
                            }
                        }

                        FileInfo fileInfo = new FileInfo(fileName);
                        // In this mode each file that reads without error is added, whatever
                        // SelectedRecordTypes holds.
                        _ProcessedFiles.Add(fileInfo, recordTypes);

                        totalProgress += portionOfWork;
                        bgWorker.ReportProgress((Int32) totalProgress);
                    }
					catch
					{
					    // Any exception from opening, importing or mapping lands here, so the file
					    // is recorded with a format message and the loop moves on to the next
					    // file.
					    _ErrorFiles.Add(fileName, "Incorrect file format... Skipped file.");
					}
                    finally
					{
                        // Runs for successful and failed files alike, closing the stream before
                        // the next importer is created.
                        importer.CloseStream();
					}
                }

                #endregion [ Scan Selected Files ]
            }
			else if (string.IsNullOrEmpty(args.SelectedFolder) == false)
            {
                #region [ Scan Selected Folder ]

                DirectoryInfo directoryInfo = new DirectoryInfo(args.SelectedFolder);
                // GetFiles without a SearchOption lists only the folder's top level, filtered by
                // the extension pattern.
                FileInfo[] allSelectedFiles = directoryInfo.GetFiles("*.PQZip");

                // An empty folder finishes at once: progress jumps to 100 and the result is set to
                // true, while the label is not changed to Complete.
                if (allSelectedFiles.Length == 0)
                {
                    e.Result = true;
                    bgWorker.ReportProgress(100);
                    return;
                }

                double portionOfWork = (1.0/allSelectedFiles.Length)*100.0;
                double totalWork = 0;

                foreach (FileInfo fileInfo in allSelectedFiles)
                {
                    UpdateLabelText(lblProcessingFile, fileInfo.Name);
                    UpdateProgressBar(progressBarCurrentProgress, 0);

					FENROBEX.PQZIPImporter.PQZIPImporter importer = new FENROBEX.PQZIPImporter.PQZIPImporter(fileInfo.FullName);
					try
					{
					    importer.eNotifyFileSize += PQZIPImporter_eNotifyFileSize;
					    importer.eNotifyNumOfRecordsRead += PQZIPImporter_eNotifyNumOfRecordsRead;
					    importer.eNotifyFinishedReading += PQZIPImporter_eNotifyFinishedReading;
                        importer.OpenStream(Properties.Settings.Default.EnableTimeFragmentation, Properties.Settings.Default.DisableFormatException);
                        // Set after OpenStream and before Import, so the import reads only header
                        // and info records before AvailableRecordTypes is enumerated.
                        importer.ReadHeaderAndInfoRecordsOnly = true;

                        importer.Import(0);

                        List<RecordTypes> recordTypes = new List<RecordTypes>();

                        foreach (PQZIPRecordType recordType in importer.AvailableRecordTypes)
                        {
                            switch (recordType)
                            {
                                case PQZIPRecordType.Data:
                                    recordTypes.Add(RecordTypes.Binaries);
                                    break;
                                case PQZIPRecordType.Energy:
                                    recordTypes.Add(RecordTypes.Energy);
                                    break;
                                case PQZIPRecordType.Event:
                                    // Unlike file mode, events map to the single Events type here,
                                    // and this list is what gets matched against
                                    // SelectedRecordTypes.
                                    recordTypes.Add(RecordTypes.Events);
                                    break;
                                case PQZIPRecordType.Data2:
                                    recordTypes.Add(RecordTypes.Binaries);
                                    break;
                                default:
                                    continue;
                            }
                        }

                        // Keeps the file if any of its types is selected, and the break after Add
                        // stores it only once. For example, types [Binaries, Energy] with
                        // selection {Energy} skip Binaries, match Energy and store the full list
                        // [Binaries, Energy].
                        foreach (RecordTypes recordType in recordTypes)
                        {
                            bool found = false;

                            foreach (RecordTypes selectedRecordType in _RecordTypes)
                            {
                                if (selectedRecordType == recordType)
                                {
                                    found = true;
                                    break;
                                }
                            }

                            if (found)
                            {
                                _ProcessedFiles.Add(fileInfo, recordTypes);
                                break;
                            }
                        }

						
                        // Progress advances for each file that imports, whether or not it passed
                        // the filter.
                        totalWork += portionOfWork;
                        bgWorker.ReportProgress((Int32)totalWork);
                    }
					catch
					{
					    _ErrorFiles.Add(fileInfo.FullName, "Incorrect file format... Skipped file.");
					}
                    finally
					{
                        importer.CloseStream();
					}
                }

                // Only folder mode sets this final label.
                UpdateLabelText(lblProcessingFile, "Complete");

                #endregion [ Scan Selected Folder ]
            }
        }

        /// <summary>
        /// Runs on the UI thread, so it writes to the bars directly. Each report also fills the
        /// current bar, which marks the latest file as done.
        /// </summary>
        private void backgroundWork_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            progressBarOverallProgress.EditValue = e.ProgressPercentage;
            progressBarCurrentProgress.EditValue = 100;
        }

        /// <summary>
        /// Fires after DoWork ends, including after cancellation or an unhandled exception, and
        /// forwards the shared dictionaries as they stand.
        /// </summary>
        private void backgroundWork_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            NotifyPQZIPFilesAnalysisComplete(_ProcessedFiles, _ErrorFiles);
        }

        #endregion [ BackgroundWork Routines ]

        #region [ PQZIPReader Routines ]

        void PQZIPImporter_eNotifyFinishedReading(bool isError)
        {
        }

        void PQZIPImporter_eNotifyNumOfRecordsRead(Int64 size)
        {
        }

        void PQZIPImporter_eNotifyFileSize(Int64 size)
        {
        }

        #endregion [ PQZIPReader Routines ]

        #region [ Thread Routines ]

        delegate void UpdateProgressBarText__delegate(DevExpress.XtraEditors.LabelControl label, string text);

        delegate void UpdateProgressBar__delegate(DevExpress.XtraEditors.ProgressBarControl progress, int val);

        /// <summary>
        /// Invoke blocks the worker until the UI thread has applied the value, so bar updates stay
        /// in step with the scan.
        /// </summary>
        private void UpdateProgressBar(DevExpress.XtraEditors.ProgressBarControl progress, int val)
        {
            if (InvokeRequired)
            {
                UpdateProgressBar__delegate d = new UpdateProgressBar__delegate(UpdateProgressBar__thread);
                Invoke(d, new object[] { progress, val });
                return;
            }

            UpdateProgressBar__thread(progress, val);
        }

        private void UpdateProgressBar__thread(DevExpress.XtraEditors.ProgressBarControl progress, int val)
        {
            progress.EditValue = val;
        }

        /// <summary>
        /// Uses the same marshalling as UpdateProgressBar and is used for the file-name label and
        /// the Complete text.
        /// </summary>
        private void UpdateLabelText(DevExpress.XtraEditors.LabelControl label, string text)
        {
            if (InvokeRequired)
            {
                UpdateProgressBarText__delegate d = new UpdateProgressBarText__delegate(UpdateLabelText__thread);
                Invoke(d, new object[] { label, text });
                return;
            }

            UpdateLabelText__thread(label, text);
        }

        private void UpdateLabelText__thread(DevExpress.XtraEditors.LabelControl label, string text)
        {
            label.Text = text;
        }

        #endregion [ Thread Routines ]

        #region [ BackgroundWorkerArgs ]

        /// <summary>
        /// Snapshot of the selection passed to RunWorkerAsync. The constructor starts it with an
        /// empty list and an empty folder, so neither is null.
        /// </summary>
        private class BackgroundWorkerArgs
        {
            #region [ Members ]

            public List<string> SelectedFiles;
            public string SelectedFolder;

            #endregion [ Members ]

            #region [ Constructors ]

            public BackgroundWorkerArgs()
            {
                SelectedFiles = new List<string>();
                SelectedFolder = string.Empty;
            }

            #endregion [ Constructors ]
        }

        #endregion [ BackgroundWorkerArgs ]

        #region [ Event Handling ]

        #region [ PQZIPFilesAnalysisComplete ]

        public delegate void NotifyPQZIPFilesAnalysisComplete__delegate(Dictionary<FileInfo, List<RecordTypes>> ProcessedFiles, Dictionary<string, string> Errors);

        public event NotifyPQZIPFilesAnalysisComplete__delegate ePQZIPFilesAnalysisComplete;

        /// <summary>
        /// Copies the event to a local before the null check, so an unsubscribe between the check
        /// and the call cannot cause a null invocation. Handlers receive the live dictionaries, not
        /// copies.
        /// </summary>
        private void NotifyPQZIPFilesAnalysisComplete(Dictionary<FileInfo, List<RecordTypes>> ProcessedFiles, Dictionary<string, string> Errors)
        {
            
                NotifyPQZIPFilesAnalysisComplete__delegate j = ePQZIPFilesAnalysisComplete;

                if (j != null)
                    j(ProcessedFiles, Errors);
            
        }

        #endregion [ PQZIPFilesAnalysisComplete ]

        #endregion [ Event Handling ]
    }
}
