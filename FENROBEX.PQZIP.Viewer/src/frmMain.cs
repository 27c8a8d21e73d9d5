using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FENROBEX.PQZIP.Viewer
{
    /// <summary>
    /// Written for the build (the part came without its main form): the search settings, the scan
    /// progress and the files found on the left, the opened file's records on the right. A scan
    /// fills the selector; clicking a file name there loads the file into the file data control.
    /// </summary>
    public class frmMain : Form
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.PanelControl pnlLeft;
        private DevExpress.XtraEditors.PanelControl pnlButtons;
        private DevExpress.XtraEditors.PanelControl pnlScan;
        private DevExpress.XtraEditors.SimpleButton cmdScan;
        private DevExpress.XtraEditors.SimpleButton cmdFindDuplicates;
        private DevExpress.XtraEditors.SimpleButton cmdSave;
        private ucFindPQZIPFiles ucFindPQZIPFiles1;
        private ucPQZIPFilesSelector ucPQZIPFilesSelector1;
        private ucPQZIPFileData ucPQZIPFileData1;

        private string _StartFolder;

        public frmMain()
            : this(null)
        {
        }

        public frmMain(string folder)
        {
            InitializeComponent();

            _StartFolder = folder;
            this.Text = Globals.ApplicationCaption;
            this.Icon = Properties.Resources.PQZIPIcon;
        }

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
            this.pnlLeft = new DevExpress.XtraEditors.PanelControl();
            this.pnlButtons = new DevExpress.XtraEditors.PanelControl();
            this.pnlScan = new DevExpress.XtraEditors.PanelControl();
            this.cmdScan = new DevExpress.XtraEditors.SimpleButton();
            this.cmdFindDuplicates = new DevExpress.XtraEditors.SimpleButton();
            this.cmdSave = new DevExpress.XtraEditors.SimpleButton();
            this.ucFindPQZIPFiles1 = new ucFindPQZIPFiles();
            this.ucPQZIPFilesSelector1 = new ucPQZIPFilesSelector();
            this.ucPQZIPFileData1 = new ucPQZIPFileData();
            this.SuspendLayout();
            // 
            // cmdScan
            // 
            this.cmdScan.Location = new System.Drawing.Point(5, 6);
            this.cmdScan.Name = "cmdScan";
            this.cmdScan.Size = new System.Drawing.Size(100, 23);
            this.cmdScan.Text = "Scan...";
            this.cmdScan.Click += new EventHandler(this.cmdScan_Click);
            // 
            // cmdFindDuplicates
            // 
            this.cmdFindDuplicates.Enabled = false;
            this.cmdFindDuplicates.Location = new System.Drawing.Point(111, 6);
            this.cmdFindDuplicates.Name = "cmdFindDuplicates";
            this.cmdFindDuplicates.Size = new System.Drawing.Size(130, 23);
            this.cmdFindDuplicates.Text = "Find Duplicates...";
            this.cmdFindDuplicates.Click += new EventHandler(this.cmdFindDuplicates_Click);
            // 
            // cmdSave
            // 
            this.cmdSave.Enabled = false;
            this.cmdSave.Location = new System.Drawing.Point(247, 6);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(108, 23);
            this.cmdSave.Text = "Save As Text...";
            this.cmdSave.Click += new EventHandler(this.cmdSave_Click);
            // 
            // pnlButtons
            // 
            this.pnlButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlButtons.Controls.Add(this.cmdScan);
            this.pnlButtons.Controls.Add(this.cmdFindDuplicates);
            this.pnlButtons.Controls.Add(this.cmdSave);
            this.pnlButtons.Dock = DockStyle.Top;
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(360, 35);
            // 
            // pnlScan
            // 
            this.pnlScan.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlScan.Dock = DockStyle.Top;
            this.pnlScan.Name = "pnlScan";
            this.pnlScan.Size = new System.Drawing.Size(360, 98);
            // 
            // ucFindPQZIPFiles1
            // 
            this.ucFindPQZIPFiles1.Dock = DockStyle.Top;
            this.ucFindPQZIPFiles1.Name = "ucFindPQZIPFiles1";
            this.ucFindPQZIPFiles1.Size = new System.Drawing.Size(360, 225);
            // 
            // ucPQZIPFilesSelector1
            // 
            this.ucPQZIPFilesSelector1.Dock = DockStyle.Fill;
            this.ucPQZIPFilesSelector1.Name = "ucPQZIPFilesSelector1";
            this.ucPQZIPFilesSelector1.ePQZIPFileOpened += new ucPQZIPFilesSelector.NotifyPQZIPFileOpened__delegate(this.ucPQZIPFilesSelector1_ePQZIPFileOpened);
            // 
            // pnlLeft
            // 
            this.pnlLeft.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlLeft.Controls.Add(this.ucPQZIPFilesSelector1);
            this.pnlLeft.Controls.Add(this.pnlScan);
            this.pnlLeft.Controls.Add(this.pnlButtons);
            this.pnlLeft.Controls.Add(this.ucFindPQZIPFiles1);
            this.pnlLeft.Dock = DockStyle.Left;
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.Size = new System.Drawing.Size(360, 650);
            // 
            // ucPQZIPFileData1
            // 
            this.ucPQZIPFileData1.Dock = DockStyle.Fill;
            this.ucPQZIPFileData1.Name = "ucPQZIPFileData1";
            this.ucPQZIPFileData1.eLoadingStarted += new ucPQZIPFileData.NotifyLoadingStarted__delegate(this.ucPQZIPFileData1_eLoadingStarted);
            this.ucPQZIPFileData1.eNotifyLoadingFinished += new ucPQZIPFileData.NotifyLoadingFinished__delegate(this.ucPQZIPFileData1_eNotifyLoadingFinished);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 650);
            this.Controls.Add(this.ucPQZIPFileData1);
            this.Controls.Add(this.pnlLeft);
            this.Name = "frmMain";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // A folder given on the command line is scanned whole, for every record type.
            if (!string.IsNullOrEmpty(_StartFolder))
                StartScan(_StartFolder, null, new HashSet<RecordTypes>((RecordTypes[])Enum.GetValues(typeof(RecordTypes))), false);
        }

        private void cmdScan_Click(object sender, EventArgs e)
        {
            if (ucFindPQZIPFiles1.IsWholeFolderScan)
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        StartScan(dialog.SelectedPath, null, ucFindPQZIPFiles1.SelectedRecordTypes, ucFindPQZIPFiles1.IsRecursiveScan);
                }
            }
            else
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Filter = "PQZIP files (*.PQZip)|*.PQZip|All files (*.*)|*.*";
                    dialog.Multiselect = true;
                    // The scan needs a folder even for a list of files.
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        StartScan(Path.GetDirectoryName(dialog.FileNames[0]), dialog.FileNames.ToList(), ucFindPQZIPFiles1.SelectedRecordTypes, false);
                }
            }
        }

        /// <summary>
        /// A scan control scans once, from its OnLoad, so each scan gets a new one in place of the
        /// last.
        /// </summary>
        private void StartScan(string folder, List<string> files, HashSet<RecordTypes> recordTypes, bool recursive)
        {
            ucPQZIPFilesScan scan = new ucPQZIPFilesScan();
            scan.Dock = DockStyle.Fill;
            scan.SelectedFolder = folder;
            scan.SelectedFiles = files;
            scan.SelectedRecordTypes = recordTypes;
            scan.IsRecursiveScan = recursive;
            scan.ePQZIPFilesAnalysisComplete += new ucPQZIPFilesScan.NotifyPQZIPFilesAnalysisComplete__delegate(scan_ePQZIPFilesAnalysisComplete);

            cmdScan.Enabled = false;
            pnlScan.Controls.Clear();
            pnlScan.Controls.Add(scan);
        }

        private void scan_ePQZIPFilesAnalysisComplete(Dictionary<FileInfo, List<RecordTypes>> ProcessedFiles, Dictionary<string, string> Errors)
        {
            cmdScan.Enabled = true;
            ucPQZIPFilesSelector1.PopuplateGrid(ProcessedFiles, Errors);
        }

        private void ucPQZIPFilesSelector1_ePQZIPFileOpened(FileInfo openFile)
        {
            ucPQZIPFileData1.LoadData(openFile.FullName, false);
        }

        private void ucPQZIPFileData1_eLoadingStarted(ucPQZIPFileData control)
        {
            cmdFindDuplicates.Enabled = false;
            cmdSave.Enabled = false;
        }

        private void ucPQZIPFileData1_eNotifyLoadingFinished(ucPQZIPFileData control)
        {
            // Raised on the import thread as well as on this one.
            BeginInvoke(new MethodInvoker(delegate { cmdFindDuplicates.Enabled = cmdSave.Enabled = true; }));
        }

        private void cmdFindDuplicates_Click(object sender, EventArgs e)
        {
            using (frmFindDuplicateRecordsSelection frm = new frmFindDuplicateRecordsSelection())
            {
                frm.ShowDialog(this);

                if (frm.RecordTypes.Count == 0)
                    return;

                ucPQZIPFileData1.CleanMarkings();
                ucPQZIPFileData1.FindDuplicateRecords(frm.RecordTypes);
            }
        }

        /// <summary>
        /// Writes the opened file's bytes as text, in decimal or hex, as the file data control offers
        /// for a file it cannot read.
        /// </summary>
        private void cmdSave_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.FileName = ucPQZIPFileData1.PQZIPFile + ".Exported";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    ucPQZIPFileData1.ExportToFile(ucPQZIPFileData1.PQZIPFile, dialog.FileName);
            }
        }
    }
}
