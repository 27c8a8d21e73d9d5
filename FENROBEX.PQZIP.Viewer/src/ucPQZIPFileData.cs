/*
 * Displays one PQZIP file as a tree and lets the user filter, jump to, compare and search its
 * records. LoadData creates a PQZIPImporter and starts a thread that imports a Package. That
 * thread then marshals to the UI thread to build the tree: a package node, one level-1 node per
 * record with the record in Tag, and field rows holding value, byte length and description. Hidden
 * Error and Compare columns and a "_dup" label suffix carry markings, which the cell-style and
 * tooltip handlers turn into colours and messages. LoadData and FindDuplicateRecords check the
 * shared _IsOperationInProgress flag before starting work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.ToStorage;
using FENROBEX.PQZIPImporter;
using System.Threading;
using System.IO;
using System.Text;
using FENROBEX.Node.Common.Data.ToStorage;
using FENROBEX.Node.Common.Data;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Nodes;
using System.Drawing;
using FENROBEX.PQZIP.Viewer.Utils;

namespace FENROBEX.PQZIP.Viewer
{
  public partial class ucPQZIPFileData : UserControl
  {
    /// <summary>
    /// Upper bound of the status-bar progress bar. PopulateTreeList and bgWorker_DoWork spread
    /// whatever remains below it across their loops, and LoadTreeList__thread sets the bar to it
    /// once the tree is built.
    /// </summary>
    private const int MAX_PROGRESSBAR_VALUE = 100;
    /// <summary>
    /// Compared against the upper-cased first dropped path in pqzipTreeList_DragOver, so
    /// "log.pqzip" matches. The test is Contains rather than EndsWith, so the text may also appear
    /// in the middle of a path.
    /// </summary>
    private const string PQZIP_FILE_SUFFIX = ".PQZIP";

    #region Variables

    /// <summary>
    /// Set by _PQZIPImporter_eNotifyFileSize to the size the importer reports.
    /// </summary>
    private long _FileSize;
    /// <summary>
    /// Running sum of the counts passed to _PQZIPImporter_eNotifyNumOfRecordsRead. It starts at 0
    /// in the constructor and is only ever added to.
    /// </summary>
    private long _RecordsRead;
    /// <summary>
    /// Built in OnLoad and assigned as the tree's StateImageList. The order of the Add calls fixes
    /// the StateImageIndex values used in PopulateTreeList, from 0 for the file header to 5 for
    /// errors.
    /// </summary>
    private ImageList _ImageList;
    /// <summary>
    /// Maps the 0-based position of each record that produced a node to that node's Id.
    /// PopulateTreeList refills it on every build, and btnGo_Click only checks that the typed
    /// number is one of its keys.
    /// </summary>
    private Dictionary<int, int> _NodeRecordsIndexes;
    /// <summary>
    /// Binary records keyed by the Id of their level-1 tree node. It is cleared at the start of
    /// each accepted LoadData and filled in PopulateTreeList; its sorted keys drive the binary pass
    /// of bgWorker_DoWork.
    /// </summary>
    private Dictionary<int, PQBinaryRecord> _BinariesDict;
    /// <summary>
    /// Raised by FillRecordsData when a record lists InvalidData entries or is an ErrorRecord, and
    /// also assigned from the isError argument of _PQZIPImporter_eNotifyFinishedReading. When true,
    /// PopulateTreeList shows the error total and a warning.
    /// </summary>
    private bool _IsInvalidDataPresent;
    /// <summary>
    /// Path of the loaded file. It is set at the start of LoadData even when the load is then
    /// refused because an operation is running, and RefreshData and the export offer reuse it.
    /// </summary>
    private string _PQZIPFile;
    /// <summary>
    /// Busy flag shared by the import thread and the duplicate search. LoadData and
    /// FindDuplicateRecords refuse to start new work while it is true.
    /// </summary>
    private bool _IsOperationInProgress;
    /// <summary>
    /// Importer for the current file, replaced on every accepted LoadData. Its stream is closed in
    /// the finally block of DoImport__thread and by Close.
    /// </summary>
    private FENROBEX.PQZIPImporter.PQZIPImporter _PQZIPImporter;
    /// <summary>
    /// Result of the last import. PopulateTreeList walks its Items to build nodes, and
    /// LoadTreeList__thread counts them for the status bar.
    /// </summary>
    private Package _Package;
    /// <summary>
    /// Stored from the isCompared argument of LoadData; RefreshData always reloads with false.
    /// </summary>
    private bool _IsCompared;

    #endregion

    #region Properties

    /// <summary>
    /// Binary records indexed by their node id
    /// </summary>
    public Dictionary<int, PQBinaryRecord> Binaries
    {
      // Returns the live dictionary rather than a copy, so callers see later clears and refills.
      get
      {
        return this._BinariesDict;
      }
    }

    /// <summary>
    /// Loaded file
    /// </summary>
    public string PQZIPFile
    {
      // Null until the first LoadData call with a non-empty name.
      get
      {
        return this._PQZIPFile;
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Fields are set after InitializeComponent so that the designer-created controls already
    /// exist. The file label's designer text "File:" is blanked until a file is loaded.
    /// </summary>
    public ucPQZIPFileData()
    {
      InitializeComponent();
      // Both dictionaries live as long as the control and are cleared, not recreated, on reload.
      _NodeRecordsIndexes = new Dictionary<int, int>();
      _BinariesDict = new Dictionary<int, PQBinaryRecord>();
      this._FileSize = 0;
      this._RecordsRead = 0;
      this._IsOperationInProgress = false;
      this._PQZIPImporter = null;
      this._IsCompared = false;
      this._IsInvalidDataPresent = false;
      this.lblPQZIPFile.Text = "";
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Finishes setup that needs the created controls: tree options, status items, state images,
    /// the record-type filter list and the columns. The filter and jump controls stay disabled
    /// until LoadTreeList__thread enables them after the first tree is built.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      this.pqzipTreeList.OptionsView.ShowIndicator = false;
      this.pqzipTreeList.OptionsBehavior.EnableFiltering = false;
      this.pqzipTreeList.OptionsBehavior.ShowEditorOnMouseUp = false;
      this.pqzipTreeList.OptionsBehavior.AutoSelectAllInEditor = false;
      // Editing is switched on for the tree as a whole, but CreateColumns leaves only the Value
      // column editable.
      this.pqzipTreeList.OptionsBehavior.Editable = true;

      // Every status item except the text starts hidden. LoadData, PopulateTreeList and
      // LoadTreeList__thread show them as results arrive.
      this.statusText.Caption = "Idle";
      this.totalErrors.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
      this.streamPercentRead.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
      this.totalRecords.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
      this.progressBar.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;

      // The keys are only labels; the tree looks images up by position. Inserting an image here
      // would shift every StateImageIndex used in PopulateTreeList.
      this._ImageList = new ImageList();
      this._ImageList.Images.Add("FileHeader", Properties.Resources.FileHeaderRecord);
      this._ImageList.Images.Add("InfoRecord", Properties.Resources.InfoRecord);
      this._ImageList.Images.Add("BinaryRecord", Properties.Resources.BinaryRecord);
      this._ImageList.Images.Add("EventRecord", Properties.Resources.EventRecord);
      this._ImageList.Images.Add("Stream", Properties.Resources.Stream);
      this._ImageList.Images.Add("ErrorHeader", Properties.Resources.ErrorRecord);
      this.pqzipTreeList.Painter.NodeDragImages.Images.Add(Properties.Resources.EmptyIcon1);
      this.pqzipTreeList.StateImageList = this._ImageList;

      // Each row text must match a case label in FilterNodesOperation.Execute exactly. A text with
      // no matching case leaves the tree as it is.
      System.Data.DataTable recordTypesTable = new System.Data.DataTable("RecordType");
      recordTypesTable.Columns.Add("Value", typeof(string));
      recordTypesTable.Rows.Add(new object[] { "All" });
      recordTypesTable.Rows.Add(new object[] { "File Header" });
      recordTypesTable.Rows.Add(new object[] { "Info" });
      recordTypesTable.Rows.Add(new object[] { "Binary" });
      recordTypesTable.Rows.Add(new object[] { "System Event" });
      recordTypesTable.Rows.Add(new object[] { "PQ Event" });
      recordTypesTable.Rows.Add(new object[] { "Energy" });
      recordTypesTable.Rows.Add(new object[] { "Flickering" });
      recordTypesTable.Rows.Add(new object[] { "Temperature" });
      recordTypesTable.Rows.Add(new object[] { "Flickering + Temperature" });
      recordTypesTable.Rows.Add(new object[] { "Compliance" });

      // The lookup shows the Value column, and leRecordType_EditValueChanged reads the shown text
      // rather than an id.
      this.leRecordType.Properties.DataSource = recordTypesTable;
      this.leRecordType.Properties.DisplayMember = "Value";

      // Columns are created before any node is appended, because node data arrays are matched to
      // columns by position.
      CreateColumns();
      // Nothing is loaded yet, so filtering and jumping start disabled.
      EnableFilter(false);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Enable or disable the filter and jump controls
    /// </summary>
    /// <param name="enable">True to enable</param>
    public void EnableFilter(bool enable)
    {
      // chkExpandAll and btnRefresh are not affected here; LoadData and LoadTreeList__thread
      // handle the Expand All box separately.
      this.lblFilter.Enabled = enable;
      this.lblRecord.Enabled = enable;
      this.leRecordType.Enabled = enable;
      this.txtJumpRecord.Enabled = enable;
      this.btnGo.Enabled = enable;
    }

    /// <summary>
    /// Close the opened stream
    /// </summary>
    public void Close()
    {
      // Does nothing before the first accepted LoadData, while the importer is still null.
      if (this._PQZIPImporter != null)
        this._PQZIPImporter.CloseStream();
    }

    /// <summary>
    /// Load PQZIPFile data
    /// </summary>
    /// <param name="filename">Filename to read</param>
    /// <param name="isCompared">True if the file is compared with other file</param>
    public void LoadData(string filename, bool isCompared)
    {
      // A null or empty name returns before any state changes, so the previous file and tree stay
      // in place.
      if (String.IsNullOrEmpty(filename))
        return;
      try
      {
        // The name and compare flag are stored before the busy check, so a refused call still
        // changes PQZIPFile.
        this._PQZIPFile = filename;
        this._IsCompared = isCompared;

        // The flag is raised only inside DoImport__thread. It is lowered in that method's finally
        // block and by _PQZIPImporter_eNotifyFinishedReading.
        if (!this._IsOperationInProgress)
        {
          // Listeners are told first. The matching eNotifyLoadingFinished comes from the finally
          // block of DoImport__thread, or from the catch below if setup throws.
          NotifyLoadingStarted(this);
          // Expand All stays disabled until LoadTreeList__thread enables it again after the new
          // tree is built.
          this.chkExpandAll.Enabled = false;
          Cursor.Current = Cursors.WaitCursor;
          this.totalRecords.Caption = String.Empty;
          this.totalRecords.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;

          this.streamPercentRead.Caption = String.Empty;
          this.streamPercentRead.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;

          // The bar restarts at 0 and is shown. The importer's record-count events move it, and
          // PopulateTreeList continues from wherever it was left.
          initializeProgressBar();
          this.progressBar.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
          UpdateStatusText("Reading data from file...");
          this.lblPQZIPFile.Text = this._PQZIPFile;

          // Binary entries are keyed by node Ids of the old tree, so they are dropped before the
          // new tree is built.
          this._BinariesDict.Clear();

          // A new importer is created for every load, and the three handlers are attached before
          // the stream is opened and the import thread starts.
          this._PQZIPImporter = new FENROBEX.PQZIPImporter.PQZIPImporter(this._PQZIPFile);
          this._PQZIPImporter.eNotifyFileSize += new FENROBEX.PQZIPImporter.PQZIPImporter.NotifyFileSize(_PQZIPImporter_eNotifyFileSize);
          this._PQZIPImporter.eNotifyNumOfRecordsRead += new FENROBEX.PQZIPImporter.PQZIPImporter.NotifyNumOfRecordsRead(_PQZIPImporter_eNotifyNumOfRecordsRead);
          this._PQZIPImporter.eNotifyFinishedReading += new FENROBEX.PQZIPImporter.PQZIPImporter.NotifyFinishedReading(_PQZIPImporter_eNotifyFinishedReading);
          this._PQZIPImporter.OpenStream(Properties.Settings.Default.EnableTimeFragmentation, Properties.Settings.Default.DisableFormatException);


          // The import runs on a plain thread rather than the BackgroundWorker, so every UI change
          // it makes goes through the Invoke helpers at the end of this class. The argument 0 is
          // unboxed to int in DoImport__thread and handed to Import.
          Thread readOperationnThread = new Thread(new ParameterizedThreadStart(DoImport__thread));
          readOperationnThread.Start(0);
        }
        else
        {
          // A refused load shows this message and leaves the current tree untouched.
          MessageBox.Show("A previous requested operation is currently running.");
        }
      }
      catch (Exception)
      {
        // Reached only when setup throws before the thread starts, for example in the importer
        // constructor or OpenStream. The bar is hidden, and listeners are told that loading ended.
        InitProgressBar();
        UpdateStatusText("Idle");
        NotifyLoadingFinished(this);
      }
      finally
      {
        // Runs as soon as the thread has been started, so the wait cursor covers only the setup,
        // not the import itself.
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Export data to a text file
    /// </summary>
    /// <param name="sourceFile">Source stream filename</param>
    /// <param name="destFilename">Destination filename</param>
    public void ExportToFile(string sourceFile, string destFilename)
    {
      // Dumps the raw bytes of sourceFile as comma-separated text; it is offered when an import
      // fails. An empty source or destination name returns without any prompt.
      if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(destFilename))
        return;

      bool isCheckedChecked = true;
      // Yes writes each byte in decimal, so 255 becomes "255,". No writes lowercase hex without
      // padding, so 10 becomes "0xa,".
      DialogResult result = MessageBox.Show(null, "Do you want to save the file in decimal format? (clicking 'No' will save the file in Hex format)", "",
      MessageBoxButtons.YesNo, MessageBoxIcon.Question);
      if (result == DialogResult.No)
      {
        isCheckedChecked = false;
      }

      UpdateStatusText("Exporting corrupt file to a text file...");
      // Both streams are declared outside the try so the inner finally can close whichever was
      // opened, even if the second open fails.
      FileStream inFile = null;
      StreamWriter outFile = null;
      try
      {
      try
      {
     
         inFile = File.OpenRead(sourceFile);
         outFile = File.CreateText(destFilename);

        initializeProgressBar();
        double val = ((100.0 / inFile.Length) * 8);
        double aux = 0;
        // Reads one byte per pass until the position reaches the length. ReadByte therefore never
        // returns -1 here, and the UInt16 conversion never sees a negative value.
        while (inFile.Position < inFile.Length)
        {
          if (isCheckedChecked)
            outFile.Write(Convert.ToUInt16(inFile.ReadByte()));
          else
            outFile.Write("0x" + Convert.ToString(inFile.ReadByte(), 16));
          // Every value, including the last, is followed by a comma.
          outFile.Write(',');

          aux += val;
          UpdateProgressBar(aux);
        }

      }
      finally
      {
        // Closing the writer flushes its buffer; without this the text file could be left
        // incomplete.
        if (inFile != null)
          inFile.Close();
        if (outFile != null)
          outFile.Close();
      }
        // The success message appears only if reading, writing and closing finished without an
        // IOException.
        MessageBox.Show("Export complete.");
      }
      catch (IOException)
      {
        // Only IOException is caught, which covers open, read, write and close failures. Any other
        // exception leaves the method without resetting the bar or the status.
        MessageBox.Show("Export could not be completed.");
      }
        // Runs after either caught outcome, leaving the bar at 0 but still visible and the status
        // set to Idle.
        initializeProgressBar();
        UpdateStatusText("Idle");
    }

    /// <summary>
    /// Compare trees that are loaded
    /// </summary>
    /// <param name="destinationTreeListControl">Other file tree list</param>
    public void Compare(ucPQZIPFileData destinationTreeListControl)
    {
      // The status is shown on the other control, because that control's tree receives the
      // markings.
      destinationTreeListControl.UpdateStatusText("Comparing data...");
      try
      {
        // Both lists hold every descendant of each package node in iterator order. Rows are
        // therefore paired by position, not by record identity.
        CollectChildNodesOperation op1 = new CollectChildNodesOperation(this.pqzipTreeList.Nodes[0]);
        pqzipTreeList.NodesIterator.DoOperation(op1);
        List<TreeListNode> sourceNodesList = op1.ChildNodes;

        CollectChildNodesOperation op2 = new CollectChildNodesOperation(destinationTreeListControl.pqzipTreeList.Nodes[0]);
        destinationTreeListControl.pqzipTreeList.NodesIterator.DoOperation(op2);
        List<TreeListNode> destinationNodesList = op2.ChildNodes;

        // Only the shorter length is walked. For example, lists of 500 and 480 rows compare the
        // first 480, and the 20 extra rows are not marked.
        int totalNodes = 0;
        if (sourceNodesList.Count > destinationNodesList.Count)
          totalNodes = destinationNodesList.Count;
        else
          totalNodes = sourceNodesList.Count;

        for (int i = 0; i < totalNodes; i++)
        {
          try
          {
            // Labels are compared first; a differing label marks the destination row and skips the
            // value check.
            object sourceValue = sourceNodesList[i].GetValue("PQZIP Items");
            object destinationValue = destinationNodesList[i].GetValue("PQZIP Items");

            #region Markings for different values

            // A null label throws here, and the inner catch skips that row without marking it.
            if (sourceValue.ToString() != destinationValue.ToString())
            {
              // Sets the hidden Compare column to "value". UpdatePQZIPItemsColumnStyle then draws
              // the row in orange, and the tooltip explains the mismatch.
              UpdateNodeValue(destinationNodesList[i], "Compare", "value");
            }
            else
            {
              // With equal labels, the Value cells decide. Two nulls match and one null differs;
              // otherwise their ToString texts are compared, so the number 5 and the text "5"
              // count as equal.
              sourceValue = sourceNodesList[i].GetValue("Value");
              destinationValue = destinationNodesList[i].GetValue("Value");

              if ((sourceValue == null) && (destinationValue == null)) // same value
              {

              }
              else if ((sourceValue == null) && (destinationValue != null)) //different values (or)
              {
                UpdateNodeValue(destinationNodesList[i], "Compare", "value");
              }
              else if ((sourceValue != null) && (destinationValue == null)) //different values (or)
              {
                UpdateNodeValue(destinationNodesList[i], "Compare", "value");
              }
              else

                if (sourceValue.ToString() != destinationValue.ToString()) //different values
                {
                  UpdateNodeValue(destinationNodesList[i], "Compare", "value");
                }
            }
            #endregion
          }
          catch
          {
            //Can't mark
          }
        }
      }
      catch
      {
        //Can't do the iteration, do nothing
      }
      // Markings set earlier are not cleared, so a second compare only adds to them.
      destinationTreeListControl.UpdateStatusText("Idle");
    }

    /// <summary>
    /// Find duplicate blocks
    /// </summary>
    /// <param name="recordTypes">HashSet with the types to search</param>
    public void FindDuplicateRecords(HashSet<string> recordTypes)
    {
      // Refuses to start while a load or search is running. Otherwise the check and the flag are
      // both set on the UI thread before the worker starts.
      if (!this._IsOperationInProgress)
      {
        // The default button is No, so pressing Enter cancels the search.
        DialogResult result = MessageBox.Show(this,
          "This operation might take a long time depending on the size of the file. Do you want to continue?", 
          string.Empty,
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Question,
          MessageBoxDefaultButton.Button2);

        if (result == DialogResult.No)
          return;

        // The flag is raised before the worker starts and is cleared inside bgWorker_DoWork, or
        // in RunWorkerCompleted when the search fails.
        this._IsOperationInProgress = true;
        UpdateStatusText("Searching for duplicate records...");
        initializeProgressBar();
        this.progressBar.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
        // The set of record class names reaches bgWorker_DoWork as e.Argument.
        this.bgWorker.RunWorkerAsync(recordTypes);
      }
      else
      {
        MessageBox.Show(this,
          "A previous requested operation is currently running.",
          string.Empty,
          MessageBoxButtons.OK,
          MessageBoxIcon.Warning);
      }
    }

    /// <summary>
    /// Clean duplicate markings on the tree
    /// </summary>
    public void CleanMarkings()
    {
      // Only level-1 record nodes are collected, because bgWorker_DoWork appends the suffix only
      // to those. The method reads Nodes[0] first, so it needs a loaded tree.
      CollectChildNodesAtLevelOperation op_recordTypes = new CollectChildNodesAtLevelOperation(this.pqzipTreeList.Nodes[0], this.pqzipTreeList.Nodes[0].Level + 1);
      pqzipTreeList.NodesIterator.DoOperation(op_recordTypes);
      List<TreeListNode> listNodes = op_recordTypes.ChildNodes;
 
      // PopulateTreeList writes labels at this level without underscores, so the first part of the
      // split is the original label. For example, "BinaryRecord_dup" becomes "BinaryRecord", and
      // "BinaryRecord_dup_dup" collapses to the same label.
      foreach(TreeListNode node in listNodes)
        if (node.GetValue("PQZIP Items").ToString().Contains("_dup"))
        {
          string value = node.GetValue("PQZIP Items").ToString();
          string[] values = value.Split('_');
          UpdateNodeValue(node, "PQZIP Items", values[0]);
        }
     }

    #endregion

    #region Private Methods

    #region Configuration Methods

    /// <summary>
    /// Initializes variables
    /// </summary>
    private void initializeProgressBar()
    {
      // Sets the value to 0 but, unlike InitProgressBar, keeps the bar's visibility. It does not
      // marshal, so it must run on the UI thread.
      this.progressBar.EditValue = 0;
      this.progressBar.Reset();
      this.progressBar.Refresh();
    }

    /// <summary>
    /// Populate tree list
    /// </summary>
    private void PopulateTreeList()
    {
      // Runs on the UI thread, reached through LoadTreeList__thread. The old nodes and the
      // record-number map are cleared first so that Ids from the previous file do not linger.
      this.pqzipTreeList.ClearNodes();
      this.pqzipTreeList.Refresh();

      this.totalErrors.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
      this.streamPercentRead.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;

      this._NodeRecordsIndexes.Clear();

      UpdateStatusText("Populating the TreeList...");

      // Unbound-load mode batches the appends below. LoadTreeList__thread also wraps this whole
      // call in its own Begin/End pair.
      this.pqzipTreeList.BeginUnboundLoad();

      // The root row shows only the file name, without the folder. Its second cell, "PQZIPFile",
      // goes into the hidden blank column.
      FileInfo packageInfo = new FileInfo(this._PQZIPFile);
      TreeListNode packageNode = this.pqzipTreeList.AppendNode(new object[] { packageInfo.Name, "PQZIPFile" }, 1);
      // Index 4 is the "Stream" image, the fifth one added in OnLoad.
      packageNode.StateImageIndex = 4;

      double step = 0;
      double aux = 0;
      // EditValue is parsed as an integer. A fractional value left by the record-count events
      // fails the parse, step stays 0, and the bar does not move while the tree is populated.
      if (Int32.TryParse(progressBar.EditValue.ToString(), out int value))
      {
        //in case if the progressbar is at 50%, the remaining increment should be 50% to fill the progress bar            
        
        double totalValue = MAX_PROGRESSBAR_VALUE - value;

        // A value above 100 gives a negative remainder, so the bar is restarted and the full range
        // is used.
        if (totalValue < 0)
        {
          initializeProgressBar();
          totalValue = MAX_PROGRESSBAR_VALUE;
        }

       
        // Double division spreads the remainder over the items; for example, a bar at 40 with 120
        // items gives 60 / 120 = 0.5 per item. An empty package gives infinity without throwing,
        // and the loop then has nothing to iterate.
        step = totalValue / _Package.Items.Count;//each iteration increment value
        aux = 0;
      }

      int numRecord = 0;
      int numErrorRecords = 0;
      // Remembers the most recent info node so that later descriptor records nest under it. A
      // descriptor that comes before any info record gets no node.
      TreeListNode deviceInfoNode = null;
      foreach (DataRecord item in this._Package.Items)
      {
        TreeListNode node = null;
        // The first matching type decides the label and image. An EventRecord whose item is
        // neither a SystemEvent nor a PQEvent gets no node, and any other unknown type becomes an
        // Error node.
        if (item is FileHeaderRecord)
        {
          node = this.pqzipTreeList.AppendNode(new object[] { "FileHeader", "FileHeader" }, packageNode);
          node.StateImageIndex = 0;
        }
        else if (item is DeviceInfoRecord)
        {
          node = this.pqzipTreeList.AppendNode(new object[] { "InfoRecord", "InfoRecord" }, packageNode);
          deviceInfoNode = node;
          node.StateImageIndex = 1;
        }
        else if (item is DeviceIODescriptorRecord)
        {
          if (deviceInfoNode != null)
            node = this.pqzipTreeList.AppendNode(new object[] { "Descriptors", "Descriptors" }, deviceInfoNode);
        }
        else if (item is PQBinaryRecord)
        {
          node = this.pqzipTreeList.AppendNode(new object[] { "BinaryRecord", "BinaryRecord" }, packageNode);
          node.StateImageIndex = 2;

          // ContainsKey keeps Add from throwing on a key that is already present.
          if (!this._BinariesDict.ContainsKey(node.Id))
            this._BinariesDict.Add(node.Id, (PQBinaryRecord)item);
        }
        else if (item is EventRecord)
        {
          if (((EventRecord)item).EventItem is SystemEvent)
          {
            node = this.pqzipTreeList.AppendNode(new object[] { "SystemEvent", "SystemEvent" }, packageNode);
            node.StateImageIndex = 3;
          }
          else if (((EventRecord)item).EventItem is PQEvent)
          {
            node = this.pqzipTreeList.AppendNode(new object[] { "PQEvent", "PQEvent" }, packageNode);
            node.StateImageIndex = 3;
          }
        }
        else if (item is EnergyRecord)
        {
          node = this.pqzipTreeList.AppendNode(new object[] { "EnergyRecord", "EnergyRecord" }, packageNode);
          node.StateImageIndex = 3;
        }
        else if (item is FlickeringRecord)
        {
          node = this.pqzipTreeList.AppendNode(new object[] { "FlickeringRecord", "FlickeringRecord" }, packageNode);
          node.StateImageIndex = 3;
        }
        else if (item is TemperatureRecord)
        {
          node = this.pqzipTreeList.AppendNode(new object[] { "TemperatureRecord", "TemperatureRecord" }, packageNode);
          node.StateImageIndex = 3;
        }
        else if (item is RecordOfRecords)
        {
          node = this.pqzipTreeList.AppendNode(new object[] { "FlickeringTemperatureRecord", "FlickeringTemperatureRecord" }, packageNode);
          node.StateImageIndex = 3;
        }
        else if (item is ComplianceRecord)
        {
          node = this.pqzipTreeList.AppendNode(new object[] { "ComplianceRecord", "ComplianceRecord" }, packageNode);
          node.StateImageIndex = 3;
        }
        else
        {
          // Unrecognised records count toward the error total shown after loading and use image
          // index 5, the error image.
          node = this.pqzipTreeList.AppendNode(new object[] { "Error", "Error" }, packageNode);
          numErrorRecords++;
          node.StateImageIndex = 5;
        }

        // Nodes that are not created, such as orphan descriptors and unknown events, neither fill
        // children nor take a record number. Record numbers therefore count only shown records.
        if (node != null)
        {
          // The record is kept in Tag. Filtering, the duplicate search, FillColumnData and the
          // double-click handler all decide what to do from the type of Tag.
          node.Tag = item;
          if (item != null)
            FillRecordsData(null, item, node); //Fill Records data

          //Add relationship between node index to FileRecord index (between TreeList and DataRecords)
          _NodeRecordsIndexes.Add(numRecord, node.Id);
          numRecord++;
        }

        // The bar is set before aux grows, so the last item shows (count - 1) * step.
        // LoadTreeList__thread later fills it to the maximum.
        UpdateProgressBar(aux);
        aux += step;
      }

      // Only the root is expanded, so each record stays collapsed unless Expand All is checked.
      packageNode.Expanded = true;

      this.pqzipTreeList.EndUnboundLoad();
      
      // The flag may have been raised by invalid fields or by the importer's finished event. The
      // warning can therefore report 0 errors, because numErrorRecords counts only unrecognised
      // records.
      if (this._IsInvalidDataPresent)
      {
        this.totalErrors.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
        this.totalErrors.Caption = "Total Errors: " + numErrorRecords.ToString();

        MessageBox.Show(null, "A total of " + numErrorRecords.ToString() + " errors were located in the loaded file.",
          string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }

      this.streamPercentRead.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
      // The importer reports a fraction; 0.98765, for example, becomes 98.765 and is shown with
      // three decimals.
      double percentageRead = (this._PQZIPImporter.PercentageOfStreamRead * 100);
      this.streamPercentRead.Caption = "% Read: " + percentageRead.ToString("F3");

      // Any value under 100 means less than the whole stream was read, and the user is warned.
      if (percentageRead < 100)
      {
        MessageBox.Show(null, "Only " + (percentageRead.ToString("F3")) + "% were read from the PQZIP file, due to invalid PQZIP format.",
          string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    #endregion

    #region Thread Methods


    /// <summary>
    /// Import data thread
    /// </summary>
    /// <param name="obj">Object</param>
    private void DoImport__thread(object obj)
    {
      // Runs on the thread started by LoadData; everything here that touches controls goes through
      // the Invoke-based helpers.
      try
      {
        int parsedObj = (int)obj;
        // The busy flag is raised here on the import thread and lowered in the finally block,
        // whatever the outcome.
        this._IsOperationInProgress = true;
        // Import receives the 0 passed to Thread.Start, and the tree is built from the package it
        // returns.
        this._Package = this._PQZIPImporter.Import(parsedObj);

        // Builds the tree on the UI thread through Invoke and waits for it to finish before the
        // background colour changes.
        LoadTreeList();

        // Modifying Background Color
        ModifyTreeListBackgroundColor();
        // Hides the bar after a successful build. On the failure path the catch resets it, unless
        // the user chooses to export, in which case ExportToFile leaves it visible at 0.
        InitProgressBar();
      }
      catch
      {
        // Any exception from the import or the tree build lands here, and the user may dump the
        // raw bytes instead. This MessageBox.Show runs on the import thread with no owner window.
        DialogResult result = MessageBox.Show(null, "Incorrect file format. Would you like to export the file contents into a text file?", "",
        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
        if (result == DialogResult.OK)
        {
          // The save dialog is marshalled to the UI thread, and ExportToFile then runs there as
          // well.
          UseSaveFileDialog(_PQZIPFile);
        }
        else
        {
          InitProgressBar();
          UpdateStatusText("Idle");
        }
      }
      finally
      {
        // Runs after success, failure and export alike. The stream is closed, and listeners
        // receive eNotifyLoadingFinished on this import thread, not on the UI thread.
        this._IsOperationInProgress = false;
        this._PQZIPImporter.CloseStream();
        NotifyLoadingFinished(this);
      }
    }

    #endregion

    #region TreeList Methods

    /// <summary>
    /// Create columns
    /// </summary>
    private void CreateColumns()
    {
      // Column order fixes which cell each element of an AppendNode data array fills: 0 PQZIP
      // Items, 1 blank, 2 Value, 3 Length, 4 Description, 5 Error, 6 Compare. Most rows pass two
      // values, so the second one lands in the hidden blank column, which the tooltip reads by
      // index 1.
      this.pqzipTreeList.Columns.Clear();

      #region PQZIP Items Column

      DevExpress.XtraTreeList.Columns.TreeListColumn columnPQZIPItems = this.pqzipTreeList.Columns.Add();//Record Type
      columnPQZIPItems.OptionsColumn.ReadOnly = true;
      columnPQZIPItems.OptionsColumn.AllowEdit = false;
      columnPQZIPItems.Name = "PQZIPItems";
      columnPQZIPItems.Caption = "PQZIP Items";
      columnPQZIPItems.FieldName = "PQZIP Items";
      columnPQZIPItems.Visible = true;
      // Count already includes the column just added, so visible positions follow the order of
      // creation.
      columnPQZIPItems.VisibleIndex = this.pqzipTreeList.Columns.Count;
      columnPQZIPItems.OptionsColumn.AllowSize = true;
      columnPQZIPItems.Width = 70;
      columnPQZIPItems.OptionsColumn.AllowMove = false;//Not allowed column movement
      columnPQZIPItems.OptionsColumn.AllowSort = false;

      #endregion

      #region Value Column

      // Hidden column at index 1 that receives the second element of every node data array.
      DevExpress.XtraTreeList.Columns.TreeListColumn columnblank = this.pqzipTreeList.Columns.Add();
      columnblank.OptionsColumn.ReadOnly = true;
      columnblank.OptionsColumn.AllowEdit = false;
      columnblank.Name = "blank";
      columnblank.Width = 5;
      columnblank.Caption = "blank";
      columnblank.FieldName = "blank";
      columnblank.Visible = false;
      columnPQZIPItems.OptionsColumn.AllowMove = false;//Not allowed column movement

      // Value is the only editable column. No handler in this class writes edits back to the
      // record held in Tag.
      DevExpress.XtraTreeList.Columns.TreeListColumn columnValue = this.pqzipTreeList.Columns.Add();
      columnValue.OptionsColumn.ReadOnly = false;
      columnValue.OptionsColumn.AllowEdit = true;
      columnValue.Name = "Value";
      columnValue.Caption = "Value";
      columnValue.FieldName = "Value";
      columnValue.Visible = true;
      columnValue.VisibleIndex = this.pqzipTreeList.Columns.Count;
      columnValue.OptionsColumn.AllowSize = true;
      columnValue.Width = 70;
      columnValue.OptionsColumn.AllowMove = false;//Not allowed column movement
      columnValue.OptionsColumn.AllowSort = false;

      #endregion

      #region Length Column

      DevExpress.XtraTreeList.Columns.TreeListColumn columnLength = this.pqzipTreeList.Columns.Add(); //Length
      columnLength.OptionsColumn.ReadOnly = true;
      columnLength.OptionsColumn.AllowEdit = false;
      columnLength.Name = "Length";
      columnLength.Caption = "Length (bytes)";
      columnLength.FieldName = "Length";
      columnLength.Visible = true;
      columnLength.VisibleIndex = this.pqzipTreeList.Columns.Count;
      columnLength.OptionsColumn.AllowSize = true;
      columnLength.Width = 70;
      columnLength.OptionsColumn.AllowMove = false;//Not allowed column movement
      columnLength.OptionsColumn.AllowSort = false;

      #endregion

      #region Description Column

      DevExpress.XtraTreeList.Columns.TreeListColumn columnDescript = this.pqzipTreeList.Columns.Add(); //Description
      columnDescript.OptionsColumn.ReadOnly = true;
      columnDescript.OptionsColumn.AllowEdit = false;
      columnDescript.Name = "Description";
      columnDescript.Caption = "Description";
      columnDescript.FieldName = "Description";
      columnDescript.Visible = true;
      columnDescript.VisibleIndex = this.pqzipTreeList.Columns.Count;
      columnDescript.OptionsColumn.AllowSize = true;
      columnDescript.Width = 70;
      columnDescript.OptionsColumn.AllowMove = false;//Not allowed column movement
      columnDescript.OptionsColumn.AllowSort = false;

      #endregion

      #region Error Column

      // Hidden marker column; the text "Error" here turns the row red and changes its tooltip.
      DevExpress.XtraTreeList.Columns.TreeListColumn columnError = this.pqzipTreeList.Columns.Add(); //Error
      columnError.OptionsColumn.ReadOnly = true;
      columnError.OptionsColumn.AllowEdit = false;
      columnError.Name = "Error";
      columnError.Width = 5;
      columnError.Caption = "Error";
      columnError.FieldName = "Error";
      columnError.Visible = false;
      columnError.OptionsColumn.AllowMove = false;//Not allowed column movement

      #endregion

      #region Compare Column

      // Hidden marker column set to "value" by Compare. It turns the row orange and takes
      // precedence over the red error colour.
      DevExpress.XtraTreeList.Columns.TreeListColumn columnComparison = this.pqzipTreeList.Columns.Add(); //Compare
      columnComparison.OptionsColumn.ReadOnly = true;
      columnComparison.OptionsColumn.AllowEdit = false;
      columnComparison.Name = "Compare";
      columnComparison.Width = 5;
      columnComparison.Caption = "Compare";
      columnComparison.FieldName = "Compare";
      columnComparison.Visible = false;
      columnComparison.OptionsColumn.AllowMove = false;//Not allowed column movement

      #endregion
    }

    #region Fill Column Data

    /// <summary>
    /// Fill the value, length and description columns of a node
    /// </summary>
    /// <param name="node">Node to fill</param>
    /// <param name="description">Field of the record shown by the node</param>
    private void FillColumnData(TreeListNode node, RecordDescription description)
    {
      // Dispatches first on the runtime type of node.Tag, then on description; a description with
      // no case for that type leaves the cells empty. Length holds the field size in bytes, mostly
      // taken from BitConverter.GetBytes, so an int gives 4, a long 8 and a short 2.
      if (node.Tag is FileHeaderRecord)
      {
        FileHeaderRecord record = node.Tag as FileHeaderRecord;
        switch (description)
        {
          case RecordDescription.FileType:
            {
              // Value shows the integer as lowercase hex; 16, for example, becomes "0x10".
              node.SetValue("Value", "0x" + Convert.ToString((int)record.FileType, 16));
              // The int cast applies only to the hex text. Length comes from the raw field's own
              // type.
              node.SetValue("Length", BitConverter.GetBytes(record.FileType).Length);
              break;
            }
          case RecordDescription.FileFormat:
            {
              node.SetValue("Value", "0x" + Convert.ToString(record.FileFormatVersion, 16));
              node.SetValue("Length", BitConverter.GetBytes(record.FileFormatVersion).Length);
              break;
            }

          // The endian field is cast to short for its length, so Length always shows 2. A value of
          // 0 is described as big endian, and any other value as little endian.
          case RecordDescription.Endian:
            {
              node.SetValue("Value", record.Endian);
              node.SetValue("Length", BitConverter.GetBytes((short)record.Endian).Length);
              if (((int)record.Endian) == 0)
                node.SetValue("Description", "Big Endian");
              else
                node.SetValue("Description", "Little Endian");
              break;
            }
          case RecordDescription.SessionSequence:
            {
              node.SetValue("Value", record.SessionSequence);
              node.SetValue("Length", BitConverter.GetBytes(record.SessionSequence).Length);
              break;
            }
          case RecordDescription.FileSequence:
            {
              node.SetValue("Value", record.FileSequence);
              node.SetValue("Length", BitConverter.GetBytes(record.FileSequence).Length);
              break;
            }
          case RecordDescription.RTCStart:
            {
              // RTCStart is a tick count, turned into a DateTime for the description. The text is
              // short date, long time and a three-digit millisecond, so 7 ms shows as ".007".
              DateTime recordValue = new DateTime(record.RTCStart);

              node.SetValue("Value", record.RTCStart);
              node.SetValue("Length", BitConverter.GetBytes(record.RTCStart).Length);

              node.SetValue("Description", recordValue.ToShortDateString() + " " + recordValue.ToLongTimeString() + "." +
                recordValue.Millisecond.ToString("D3"));
              break;
            }
          case RecordDescription.RTCStartOffset:
            {
              node.SetValue("Value", record.RTCStartOffset);
              node.SetValue("Length", BitConverter.GetBytes(record.RTCStartOffset).Length);
              break;
            }
          case RecordDescription.ReasonForClosing:
            {
              node.SetValue("Value", record.ReasonForClosingFile);
              // The close reason is cast to short, giving a length of 2.
              node.SetValue("Length", BitConverter.GetBytes((short)record.ReasonForClosingFile).Length);
              break;
            }
          case RecordDescription.RTCEnd:
            {
              DateTime recordValue = new DateTime(record.RTCEnd);

              node.SetValue("Value", record.RTCEnd);
              node.SetValue("Length", BitConverter.GetBytes(record.RTCEnd).Length);

              node.SetValue("Description", recordValue.ToShortDateString() + " " + recordValue.ToLongTimeString() + "." +
                recordValue.Millisecond.ToString("D3"));
              break;
            }
          case RecordDescription.RTCEndOffset:
            {
              node.SetValue("Value", record.RTCEndOffset);
              node.SetValue("Length", BitConverter.GetBytes(record.RTCEndOffset).Length);
              break;
            }
          case RecordDescription.ClosingString:
            {
              node.SetValue("Value", record.ClosingString);
              // String length counts characters, not encoded bytes.
              node.SetValue("Length", record.ClosingString.Length);
              break;
            }
        }
      }
      else if (node.Tag is DeviceInfoRecord)
      {
        DeviceInfoRecord record = node.Tag as DeviceInfoRecord;
        switch (description)
        {
          case RecordDescription.InfoRecordVersion:
            {
              node.SetValue("Value", record.Info.InfoVersion);
              // The version is narrowed through int to short, so its length is always 2; network
              // topology and nominal below follow the same rule.
              node.SetValue("Length", BitConverter.GetBytes((short)((int)record.Info.InfoVersion)).Length);
              break;
            }
          case RecordDescription.AnalyzerDeviceSerialNumber:
            {
              node.SetValue("Value", record.Info.AnalyzerDeviceSerialNumber);
              node.SetValue("Length", record.Info.AnalyzerDeviceSerialNumber.Length);
              break;
            }
          case RecordDescription.AnalyzerHardwareVersion:
            {
              node.SetValue("Value", record.Info.AnalyzerHardwareVersion);
              node.SetValue("Length", record.Info.AnalyzerHardwareVersion.Length);
              break;
            }
          case RecordDescription.AnalyzerProductName:
            {
              node.SetValue("Value", record.Info.AnalyzerProductName);
              node.SetValue("Length", record.Info.AnalyzerProductName.Length);
              break;
            }
          case RecordDescription.AnalyzerSoftwareVersion:
            {
              node.SetValue("Value", record.Info.AnalyzerSoftwareVersion);
              node.SetValue("Length", record.Info.AnalyzerSoftwareVersion.Length);
              break;
            }
          case RecordDescription.CompanyName:
            {
              node.SetValue("Value", record.Info.CompanyName);
              node.SetValue("Length", record.Info.CompanyName.Length);
              break;
            }
          case RecordDescription.ConnectionPoint:
            {
              node.SetValue("Value", record.Info.ConnectionPoint);
              node.SetValue("Length", record.Info.ConnectionPoint.Length);
              break;
            }
          case RecordDescription.NetworkTopology:
            {
              node.SetValue("Value", record.Info.NetworkTopology);
              node.SetValue("Length", BitConverter.GetBytes((short)((int)record.Info.NetworkTopology)).Length);
              break;
            }
          case RecordDescription.NetworkNominal:
            {
              node.SetValue("Value", record.Info.NetworkNominal);
              node.SetValue("Length", BitConverter.GetBytes((short)((int)record.Info.NetworkNominal)).Length);
              break;
            }
          case RecordDescription.SiteName:
            {
              node.SetValue("Value", record.Info.SiteName);
              node.SetValue("Length", record.Info.SiteName.Length);
              break;
            }
          case RecordDescription.Technology:
            {
              node.SetValue("Value", record.Info.Technology);
              node.SetValue("Length", BitConverter.GetBytes(record.Info.Technology).Length);
              break;
            }
          case RecordDescription.UserName:
            {
              node.SetValue("Value", record.Info.UserName);
              node.SetValue("Length", record.Info.UserName.Length);
              break;
            }
        }
      }
      else if (node.Tag is PQBinaryRecord)
      {
        PQBinaryRecord record = node.Tag as PQBinaryRecord;
        switch (description)
        {
          case RecordDescription.RecordType:
            {
              // The record type row gets empty strings rather than null in Value and Length, which
              // the value comparisons treat as text.
              node.SetValue("Value", "");
              node.SetValue("Length", "");
              break;
            }
          case RecordDescription.NumberOfCycles:
            {
              node.SetValue("Value", record.NumberOfCycles);
              node.SetValue("Length", BitConverter.GetBytes(record.NumberOfCycles).Length);
              break;
            }
          case RecordDescription.RTCStart:
            {
              // Binary times come as DateTime values. Value shows their Ticks, and Length is fixed
              // at 8, the size of a long.
              DateTime recordValue = record.StartTime;
              long value = recordValue.Ticks;

              node.SetValue("Value", value);
              node.SetValue("Length", 8);

              node.SetValue("Description", record.StartTime.ToShortDateString() + " " + record.StartTime.ToLongTimeString() + "." +
                record.StartTime.Millisecond.ToString("D3"));
              break;
            }
          case RecordDescription.RTCEnd:
            {
              DateTime recordValue = record.EndTime;
              long value = recordValue.Ticks;

              node.SetValue("Value", value);
              node.SetValue("Length", 8);

              node.SetValue("Description", record.EndTime.ToShortDateString() + " " + record.EndTime.ToLongTimeString() + "." +
                record.EndTime.Millisecond.ToString("D3"));
              break;
            }
          case RecordDescription.RTCStartOffset:
            {
              node.SetValue("Value", record.StartTimeOffsetTicks);
              node.SetValue("Length", 8);

              break;
            }
          case RecordDescription.RTCEndOffset:
            {
              node.SetValue("Value", record.EndTimeOffsetTicks);
              node.SetValue("Length", 8);
              break;
            }
          case RecordDescription.TimeQuality:
            {
              node.SetValue("Value", record.TimeQuality);
              node.SetValue("Length", 1);
              break;
            }
          // Builds a sub-tree for each signal: a parameter row labelled by the dictionary key,
          // with a CompressedData row under it. Both rows carry the signal object in Tag, so a
          // double-click on either one can open frmSignalData.
          case RecordDescription.Signals:
            {
              foreach (var item in record.BinaryData)
              {
                // The key goes into the hidden blank column and is also written to Value as text.
                TreeListNode parameterNode = pqzipTreeList.AppendNode(new object[2] { "BinaryParameter", item.Key }, node);
                parameterNode.SetValue("Value", item.Key.ToString());
                parameterNode.SetValue("Length", "");

                parameterNode.Tag = item.Value; 

                TreeListNode infoNode = pqzipTreeList.AppendNode(new object[2] { "CompressedData", "CompressedData" }, parameterNode);
                // Only the four known signal classes get the "DATA" text and the hint. Any other
                // class leaves the CompressedData row empty and without a Tag.
                if (item.Value is BinaryCurrentVoltageSignal)
                {
                  BinaryCurrentVoltageSignal temp = (BinaryCurrentVoltageSignal)item.Value;
                  infoNode.SetValue("Value", "DATA");
                  infoNode.SetValue("Length", "");
                  infoNode.SetValue("Description", "Click on binary data for more information");
                  infoNode.Tag = temp;
                }
                else if (item.Value is BinaryFrequencySignal)
                {
                  BinaryFrequencySignal temp = (BinaryFrequencySignal)item.Value;
                  infoNode.SetValue("Value", "DATA");
                  infoNode.SetValue("Length", "");
                  infoNode.SetValue("Description", "Click on binary data for more information");
                  infoNode.Tag = temp;
                }
                else if (item.Value is BinaryIODigitalSignal)
                {
                  BinaryIODigitalSignal temp = (BinaryIODigitalSignal)item.Value;
                  infoNode.SetValue("Value", "DATA");
                  infoNode.SetValue("Length", "");
                  infoNode.SetValue("Description", "Click on binary data for more information");
                  infoNode.Tag = temp;
                }
                else if (item.Value is BinarySimpleParameterSignal)
                {
                  BinarySimpleParameterSignal temp = (BinarySimpleParameterSignal)item.Value;
                  infoNode.SetValue("Value", "DATA");
                  infoNode.SetValue("Length", "");
                  infoNode.SetValue("Description", "Click on binary data for more information");
                  infoNode.Tag = temp;
                }
              }
              break;
            }
        }
      }
      else if (node.Tag is EventBase)
      {
        // Event rows first get the fields shared through EventBase; the SystemEvent or PQEvent
        // block below then adds the type-specific ones. A description handled by neither leaves
        // the row empty.
        EventBase record = node.Tag as EventBase;
        switch (description)
        {
          case RecordDescription.RecordType:
            {
              // The event type is shown as its integer value with a length of 1.
              node.SetValue("Value", (int)record.EventType);
              node.SetValue("Length", 1);
              break;
            }
          case RecordDescription.EventCode:
            {
              node.SetValue("Value", record.Code);
              node.SetValue("Length", 2);
              break;
            }
          case RecordDescription.RTCStart:
            {
              long value = record.StartTime.Ticks;

              node.SetValue("Value", value);
              node.SetValue("Length", 8);
              node.SetValue("Description", record.StartTime.ToShortDateString() + " " + record.StartTime.ToLongTimeString() + "." +
                 record.StartTime.Millisecond.ToString("D3"));
              break;
            }
        }
        if (node.Tag is SystemEvent)
        {
          SystemEvent record2 = node.Tag as SystemEvent;
          switch (description)
          {
            case RecordDescription.EventData:
              {
                // Value reads "DATA" only when extra bytes exist, which the Value tooltip checks
                // for. Length is their count, and 0 when there are none.
                if (record2.AditionalBinaryData.Length > 0)
                {
                  node.SetValue("Value", "DATA");
                  node.SetValue("Description", "Click on event data for more information");
                }
                node.SetValue("Length", (record2.AditionalBinaryData.Length));
                break;
              }
          }

        }
        else if (node.Tag is PQEvent)
        {
          PQEvent record2 = node.Tag as PQEvent;
          switch (description)
          {
            case RecordDescription.Severity:
              {
                node.SetValue("Value", record2.Severity);
                node.SetValue("Length", BitConverter.GetBytes(record2.Severity).Length);
                break;
              }
            case RecordDescription.EventDuration:
              {
                node.SetValue("Value", record2.Duration);
                // Duration is measured through its Ticks, a long, so Length is 8.
                node.SetValue("Length", BitConverter.GetBytes(record2.Duration.Ticks).Length);
                break;
              }
            case RecordDescription.EventValue:
              {
                node.SetValue("Value", record2.Value);
                node.SetValue("Length", BitConverter.GetBytes(record2.Value).Length);
                break;
              }
            case RecordDescription.EventMagDeviation:
              {
                node.SetValue("Value", record2.Deviation);
                node.SetValue("Length", BitConverter.GetBytes(record2.Deviation).Length);
                break;
              }
            case RecordDescription.EventPhaseIndex:
              {
                node.SetValue("Value", record2.PhasesString);
                node.SetValue("Length", record2.PhasesString.Length);
                break;
              }
          }
        }
      }
      else if (node.Tag is DataRecord)
      {
        // Reached for records that are neither header, info, binary nor event items; each subtype
        // below reads its fields from the record in Tag.
        if (node.Tag is EnergyRecord)
        {
          EnergyRecord record = node.Tag as EnergyRecord;
          switch (description)
          {
            case RecordDescription.RTCEnd:
              {
                // Energy times are tick counts turned into a DateTime for the description, as for
                // the file header.
                DateTime recordValue = new DateTime(record.EndTime);
                node.SetValue("Value", record.EndTime);

                node.SetValue("Length", BitConverter.GetBytes(record.EndTime).Length);
                node.SetValue("Description", recordValue.ToShortDateString() + " " + recordValue.ToLongTimeString() + "." +
                  recordValue.Millisecond.ToString("D3"));
                break;
              }
            case RecordDescription.RTCStart:
              {
                DateTime recordValue = new DateTime(record.StartTime);
                node.SetValue("Value", record.StartTime);

                node.SetValue("Length", BitConverter.GetBytes(record.StartTime).Length);
                node.SetValue("Description", recordValue.ToShortDateString() + " " + recordValue.ToLongTimeString() + "." +
                  recordValue.Millisecond.ToString("D3"));
                break;
              }
            case RecordDescription.RTCStartOffset:
              {
                // The energy start offset row is filled with empty strings.
                node.SetValue("Value", "");
                node.SetValue("Length", "");

                break;
              }
            case RecordDescription.TotalKW_in:
              {
                node.SetValue("Value", record.Kw_in);
                node.SetValue("Length", BitConverter.GetBytes(record.Kw_in).Length);
                break;
              }
            case RecordDescription.TotalKW_out:
              {
                node.SetValue("Value", record.Kw_out);
                node.SetValue("Length", BitConverter.GetBytes(record.Kw_out).Length);
                break;
              }
            case RecordDescription.Total_KVA:
              {
                node.SetValue("Value", record.KVA);
                node.SetValue("Length", BitConverter.GetBytes(record.KVA).Length);
                break;
              }
            case RecordDescription.Total_KVAr_in:
              {
                node.SetValue("Value", record.KVAr_in);
                node.SetValue("Length", BitConverter.GetBytes(record.KVAr_in).Length);
                break;
              }
            case RecordDescription.Total_KVAr_out:
              {
                node.SetValue("Value", record.KVAr_out);
                node.SetValue("Length", BitConverter.GetBytes(record.KVAr_out).Length);
                break;
              }
           }
        }
        else if (node.Tag is FlickeringRecord)
        {
          FlickeringRecord record = node.Tag as FlickeringRecord;
          switch (description)
          {
            case RecordDescription.PST_V12:
              {
                node.SetValue("Value", record.Flickering_V12);
                node.SetValue("Length", BitConverter.GetBytes(record.Flickering_V12).Length);
                break;
              }
            case RecordDescription.PST_V23:
              {
                node.SetValue("Value", record.Flickering_V23);
                node.SetValue("Length", BitConverter.GetBytes(record.Flickering_V23).Length);
                break;
              }
            case RecordDescription.PST_V31:
              {
                node.SetValue("Value", record.Flickering_V31);
                node.SetValue("Length", BitConverter.GetBytes(record.Flickering_V31).Length);
                break;
              }
            case RecordDescription.PST_V1:
              {
                node.SetValue("Value", record.Flickering_V1);
                node.SetValue("Length", BitConverter.GetBytes(record.Flickering_V1).Length);
                break;
              }
            case RecordDescription.PST_V2:
              {
                node.SetValue("Value", record.Flickering_V2);
                node.SetValue("Length", BitConverter.GetBytes(record.Flickering_V2).Length);
                break;
              }
            case RecordDescription.PST_V3:
              {
                node.SetValue("Value", record.Flickering_V3);
                node.SetValue("Length", BitConverter.GetBytes(record.Flickering_V3).Length);
                break;
              }
          }
        }
        else if (node.Tag is TemperatureRecord)
        {
          TemperatureRecord record = node.Tag as TemperatureRecord;
          switch (description)
          {
            case RecordDescription.DSP:
              {
                node.SetValue("Value", record.InternalTempratureDSP);
                node.SetValue("Length", BitConverter.GetBytes(record.InternalTempratureDSP).Length);
                break;
              }
            case RecordDescription.PSU:
              {
                node.SetValue("Value", record.InternalTempraturePSU);
                node.SetValue("Length", BitConverter.GetBytes(record.InternalTempraturePSU).Length);
                break;
              }
            case RecordDescription.ExternalTemperature:
              {
                node.SetValue("Value", record.ExternalTemprature);
                node.SetValue("Length", BitConverter.GetBytes(record.ExternalTemprature).Length);
                break;
              }
          }
        }
        else if (node.Tag is ComplianceRecord)
        {
          ComplianceRecord record = node.Tag as ComplianceRecord;
          switch (description)
          {
            case RecordDescription.EventVersion:
              {
                node.SetValue("Value", record.Version);
                node.SetValue("Length", BitConverter.GetBytes((short)record.Version).Length);
                break;
              }
            case RecordDescription.PeriodInSeconds:
              {
                node.SetValue("Value", record.DurationInSeconds);
                node.SetValue("Length", BitConverter.GetBytes(record.DurationInSeconds).Length);
                break;
              }
            case RecordDescription.NumOfParameters:
              {
                node.SetValue("Value", "");
                node.SetValue("Length", "");
                break;
              }
           }
        }
        else if (node.Tag is ErrorRecord)
        {
          // The description is ignored here: every byte of the error record becomes its own ERROR
          // child with length 1. A record with 12 bytes, for example, gets 12 rows under the node.
          ErrorRecord record = node.Tag as ErrorRecord;
          for (int i = 0; i < record.BinaryData.Count; i++)
          {
            TreeListNode errorNode = pqzipTreeList.AppendNode(new object[2] { "ErrorByte", "ERROR" }, node);
            errorNode.SetValue("Value", record.BinaryData[i]);
            errorNode.SetValue("Length", 1);
            errorNode.Tag = record;
          }
        }
      }
    }

    /// <summary>
    /// Fill data rows with values
    /// </summary>
    /// <param name="eventRecord">Event record</param>
    /// <param name="eventRecord2">Data record</param>
    /// <param name="parent">Parent node</param>
    private void FillRecordsData(FENROBEX.Common.Data.Event.EventBase eventRecord, DataRecord eventRecord2, TreeListNode parent)
    {
      #region FileHeaderRecord Data

      // Routes a package item to the filler for its type and raises _IsInvalidDataPresent when the
      // record lists invalid fields.
      if (eventRecord2 is FileHeaderRecord)
      {
        FileHeaderRecord record = eventRecord2 as FileHeaderRecord;
        this.FillFileHeader(record, parent);

        //Used to handle invalid data in the file being read
        if (eventRecord2.InvalidData.Count > 0)
        {
          this._IsInvalidDataPresent = true;
        }
      }
      #endregion

      #region DeviceInfoRecord Data

      // This if starts a new chain, so a FileHeaderRecord handled above also falls through to the
      // final else below.
      if (eventRecord2 is DeviceInfoRecord)
      {
        DeviceInfoRecord record = eventRecord2 as DeviceInfoRecord;
        FillInfoRecordData(record, parent);

        //Used to handle invalid data in the file being read
        if (eventRecord2.InvalidData.Count > 0)
        {
          this._IsInvalidDataPresent = true;
        }
      }
      #endregion

      #region DeviceIODescriptorRecord Data

      else if (eventRecord2 is DeviceIODescriptorRecord)
      {
        DeviceIODescriptorRecord record = eventRecord2 as DeviceIODescriptorRecord;
        FillDescriptorData(record, parent);

        //Used to handle invalid data in the file being read
        if (eventRecord2.InvalidData.Count > 0)
        {
          this._IsInvalidDataPresent = true;
        }
      }
      #endregion

      #region PQBinaryRecord Data

      else if (eventRecord2 is PQBinaryRecord)
      {
        PQBinaryRecord record = eventRecord2 as PQBinaryRecord;
        this.FillBinaryRecordData(record, parent);

        //Used to handle invalid data in the file being read
        if (eventRecord2.InvalidData.Count > 0)
        {
          this._IsInvalidDataPresent = true;
        }
      }
      #endregion

      #region EventRecord Data
      else if (eventRecord2 is EventRecord)
      {
      }

      #endregion

      #region SystemEvent Data
      else
      {
        // Every record not matched by the chain, including file headers and ErrorRecords, reaches
        // this call. FillEventRecordData adds rows only for energy, combined, flickering,
        // temperature and compliance records, so for the others it adds nothing.
        this.FillEventRecordData(null, eventRecord2, parent);

        //Used to handle invalid data in the file being read
        if (eventRecord2.InvalidData.Count > 0)
        {
          this._IsInvalidDataPresent = true;
        }
      }


      // EventRecords pass the chain through an empty branch and are filled here from their
      // EventItem, given as the event argument with no data record. Their InvalidData list is not
      // consulted.
      if (eventRecord2 is EventRecord)
      {
        if (((EventRecord)eventRecord2).EventItem is SystemEvent)
        {
          SystemEvent record = ((EventRecord)eventRecord2).EventItem as SystemEvent;
          this.FillEventRecordData(record, null, parent);
        }
        else if (((EventRecord)eventRecord2).EventItem is PQEvent)
        {
          PQEvent record = ((EventRecord)eventRecord2).EventItem as PQEvent;
          this.FillEventRecordData(record, null, parent);
        }
      }
       #endregion

      #region ErrorRecord Data

      // An ErrorRecord always marks the file as containing invalid data, even when its InvalidData
      // list is empty.
      if (eventRecord2 is ErrorRecord)
      {
        ErrorRecord record = eventRecord2 as ErrorRecord;
        this.FillErrorRecordData(record, parent);
        this._IsInvalidDataPresent = true;
      }
      #endregion
    }

    /// <summary>
    /// Fill file header
    /// </summary>
    /// <param name="record">Record to read data from</param>
    /// <param name="parent">Parent node</param>
    private void FillFileHeader(FileHeaderRecord record, TreeListNode parent)
    {
      // Adds eleven header rows, each tagged with the header so FillColumnData can read it. A
      // field name listed in InvalidData sets the hidden Error column. The second cell holds a
      // field key such as "RTCStart", in which the tooltip looks for "RTC".
      TreeListNode node = null;
      node = this.pqzipTreeList.AppendNode(new object[2] { "File Type", "FileType" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.FileType);
      if (record.InvalidData.Contains("FileType"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "File Format", "FileVersion" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.FileFormat);
      if (record.InvalidData.Contains("FileVersion"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "Endian", "Endian" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.Endian);
      if (record.InvalidData.Contains("FileType"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "Session Sequence", "SessionSequence" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.SessionSequence);
      if (record.InvalidData.Contains("SessionSequence"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "File Sequence", "FileSequence" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.FileSequence);
      if (record.InvalidData.Contains("FileSequence"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "RTC Start", "RTCStart" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.RTCStart);
      if (record.InvalidData.Contains("RTCStart"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "RTC Start Offset", "RTCStartOffset" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.RTCStartOffset);
      if (record.InvalidData.Contains("RTCStartOffset"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "Reason For Closing", "CloseReason" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.ReasonForClosing);
      if (record.InvalidData.Contains("CloseReason"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "RTC End", "RTCEnd" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.RTCEnd);
      if (record.InvalidData.Contains("RTCEnd"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "RTC End Offset", "RTCEndOffset" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.RTCEndOffset);
      if (record.InvalidData.Contains("RTCEndOffset"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "Closing String", "ClosingString" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.ClosingString);
      if (record.InvalidData.Contains("ClosingString"))
      {
        node.SetValue("Error", "Error");
      }
    }

    /// <summary>
    /// Fill info record data
    /// </summary>
    /// <param name="record">Record to read data from</param>
    /// <param name="parent">Parent node</param>
    private void FillInfoRecordData(DeviceInfoRecord record, TreeListNode parent)
    {
      // Adds twelve info rows whose second cell holds the field value itself rather than a key.
      // Only the network topology and network nominal rows can be marked as errors.
      TreeListNode node = null;
      node = this.pqzipTreeList.AppendNode(new object[2] { "Info Record Version", record.Info.InfoVersion }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.InfoRecordVersion);

      node = this.pqzipTreeList.AppendNode(new object[2] { "Technology", record.Info.Technology }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.Technology);

      node = this.pqzipTreeList.AppendNode(new object[2] { "Site Name", record.Info.SiteName }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.SiteName);

      node = this.pqzipTreeList.AppendNode(new object[2] { "Connection Point", record.Info.ConnectionPoint }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.ConnectionPoint);

      node = this.pqzipTreeList.AppendNode(new object[2] { "Product Name", record.Info.AnalyzerProductName }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.AnalyzerProductName);

      node = this.pqzipTreeList.AppendNode(new object[2] { "Hardware Version", record.Info.AnalyzerHardwareVersion }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.AnalyzerHardwareVersion);

      node = this.pqzipTreeList.AppendNode(new object[2] { "Software Version", record.Info.AnalyzerSoftwareVersion }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.AnalyzerSoftwareVersion);

      node = this.pqzipTreeList.AppendNode(new object[2] { "Device Serial Number", record.Info.AnalyzerDeviceSerialNumber }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.AnalyzerDeviceSerialNumber);

      node = this.pqzipTreeList.AppendNode(new object[2] { "User Name", record.Info.UserName }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.UserName);

      node = this.pqzipTreeList.AppendNode(new object[2] { "Company Name", record.Info.CompanyName }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.CompanyName);

      node = this.pqzipTreeList.AppendNode(new object[2] { "Network Topology", record.Info.NetworkTopology }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.NetworkTopology);
      if (record.InvalidData.Contains("NetworkTopology"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "Network Nominal", record.Info.NetworkNominal }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.NetworkNominal);
      if (record.InvalidData.Contains("NetworkNominal"))
      {
        node.SetValue("Error", "Error");
      }
    }

    /// <summary>
    /// Fill descriptor data
    /// </summary>
    /// <param name="record">Record to read data from</param>
    /// <param name="parent">Parent node</param>
    private void FillDescriptorData(DeviceIODescriptorRecord record, TreeListNode parent)
    {
      TreeListNode node = null;

      // j walks channel numbers from 0 while i counts the channels found; a missing number undoes
      // the increment of i. For example, channels 0, 2 and 3 give rows "Channel 0", "Channel 2"
      // and "Channel 3". The loop ends only after Contains has matched Count numbers.
      int j = -1;
      for (int i = 0; i < record.Channels.Count; i++)
      {
        j++;
        if (record.Contains(j))
        {
          node = this.pqzipTreeList.AppendNode(new object[2] { "Channel " + j.ToString(), j.ToString() }, parent);
          node.Tag = record;
          // Every channel row is marked when "Units" is invalid, because the check is made per
          // record, not per channel.
          if (record.InvalidData.Contains("Units"))
          {
            node.SetValue("Error", "Error");
          }
        }
        else
          i--;
      }
    }

    /// <summary>
    /// Fill binary record data
    /// </summary>
    /// <param name="record">Record to read data from</param>
    /// <param name="parent">Parent node</param>
    private void FillBinaryRecordData(PQBinaryRecord record, TreeListNode parent)
    {
      // Adds eight rows for the binary record. The last, Signals, expands through FillColumnData
      // into one sub-tree per signal.
      TreeListNode node = null;

      node = this.pqzipTreeList.AppendNode(new object[2] { "Record Type", "" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.RecordType);
      if (record.InvalidData.Contains("RecordType"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "Number Of Cycles", record.NumberOfCycles }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.NumberOfCycles);
      if (record.InvalidData.Contains("Cycles"))
      {
        node.SetValue("Error", "Error");
      }

      // The second cell carries the raw tick count into the hidden column; FillColumnData then
      // writes the ticks and a readable date.
      node = this.pqzipTreeList.AppendNode(new object[2] { "RTC Start", record.StartTimeTicks }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.RTCStart);
      if (record.InvalidData.Contains("RTCStart"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "RTC End", record.EndTimeTicks }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.RTCEnd);
      if (record.InvalidData.Contains("RTCEnd"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "RTC Start Offset", record.StartTimeOffsetTicks }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.RTCStartOffset);
      if (record.InvalidData.Contains("RTCStartOffset"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "RTC End Offset", record.EndTimeOffsetTicks }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.RTCEndOffset);
      if (record.InvalidData.Contains("RTCEndOffset"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "Time Quality", "" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.TimeQuality);
      if (record.InvalidData.Contains("TimeQuality"))
      {
        node.SetValue("Error", "Error");
      }

      node = this.pqzipTreeList.AppendNode(new object[2] { "Signals", "Signals" }, parent);
      node.Tag = record;
      FillColumnData(node, RecordDescription.Signals);
      if (record.InvalidData.Contains("Signals"))
      {
        node.SetValue("Error", "Error");
      }
    }

    /// <summary>
    /// Fill event record data
    /// </summary>
    /// <param name="eventRecord">Event to read data from</param>
    /// <param name="eventRecord2">Record to read data from</param>
    /// <param name="parent">Parent node</param>
    private void FillEventRecordData(EventBase eventRecord, DataRecord eventRecord2, TreeListNode parent)
    {
      // Called in two modes: with an event and no data record, or with a data record and no event.
      // Event mode adds type, code and start rows plus the subtype rows. Data-record mode adds
      // rows only for the five measurement types below.
      TreeListNode node = null;

      if (eventRecord != null)
      {
        node = this.pqzipTreeList.AppendNode(new object[2] { "Record Type", "" }, parent);
        node.Tag = eventRecord;
        FillColumnData(node, RecordDescription.RecordType);
      }

      if (eventRecord != null)
      {
        node = this.pqzipTreeList.AppendNode(new object[2] { "Event Code", eventRecord.Code }, parent);
        node.Tag = eventRecord;
        FillColumnData(node, RecordDescription.EventCode);

        // The start time goes into the hidden cell as a DateTime; FillColumnData then writes its
        // ticks to Value.
        node = this.pqzipTreeList.AppendNode(new object[2] { "RTC Start", eventRecord.StartTime }, parent);
        node.Tag = eventRecord;
        FillColumnData(node, RecordDescription.RTCStart);

        if (eventRecord is SystemEvent)
        {
          SystemEvent record = eventRecord as SystemEvent;
        
          node = this.pqzipTreeList.AppendNode(new object[2] { "Event Data", record.AditionalBinaryData }, parent);
          node.Tag = eventRecord;
          FillColumnData(node, RecordDescription.EventData);
        }
        else if (eventRecord is PQEvent)
        {
          PQEvent record = eventRecord as PQEvent;

          node = this.pqzipTreeList.AppendNode(new object[2] { "Severity", record.Severity }, parent);
          node.Tag = eventRecord;
          FillColumnData(node, RecordDescription.Severity);

          node = this.pqzipTreeList.AppendNode(new object[2] { "Duration", record.Duration }, parent);
          node.Tag = eventRecord;
          FillColumnData(node, RecordDescription.EventDuration);

          node = this.pqzipTreeList.AppendNode(new object[2] { "Value", record.Value }, parent);
          node.Tag = eventRecord;
          FillColumnData(node, RecordDescription.EventValue);

          node = this.pqzipTreeList.AppendNode(new object[2] { "Mag Deviation", record.Deviation }, parent);
          node.Tag = eventRecord;
          FillColumnData(node, RecordDescription.EventMagDeviation);

          node = this.pqzipTreeList.AppendNode(new object[2] { "Phase Index", record.PhasesString }, parent);
          node.Tag = eventRecord;
          FillColumnData(node, RecordDescription.EventPhaseIndex);

          // Its Tag is the PQEvent, so double-clicking this row opens frmSignalData for the event.
          node = this.pqzipTreeList.AppendNode(new object[2] { "Event Data", record }, parent);
          node.Tag = eventRecord;
          FillColumnData(node, RecordDescription.EventData);
        }
      }

      if (eventRecord2 != null)
      {
        if (node != null && eventRecord2.InvalidData.Contains("RecordType"))
        {
          node.SetValue("Error", "Error");
        }

        if (eventRecord2 is EnergyRecord)
        {
          EnergyRecord record = eventRecord2 as EnergyRecord;

          // The start row's hidden cell holds the key "RTCStart", which contains the "RTC" text
          // the tooltip looks for. The offset and end rows carry raw values instead.
          node = this.pqzipTreeList.AppendNode(new object[2] { "RTC Start", "RTCStart" }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.RTCStart);
          if (eventRecord2.InvalidData.Contains("RTCStart"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "RTC Start Offset", record.StartTime }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.RTCStartOffset);
          if (eventRecord2.InvalidData.Contains("RTCStartOffset"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "RTC End", record.EndTime }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.RTCEnd);
          if (eventRecord2.InvalidData.Contains("RTCEnd"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "Total KW in", record.Kw_in }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.TotalKW_in);
          if (eventRecord2.InvalidData.Contains("TotalKW_in"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "Total KW out", record.Kw_out }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.TotalKW_out);
          if (eventRecord2.InvalidData.Contains("TotalKW_out"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "Total KVA", record.KVA }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.Total_KVA);
          if (eventRecord2.InvalidData.Contains("Total_KVA"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "Total KVAr in", record.KVAr_in }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.Total_KVAr_in);
          if (eventRecord2.InvalidData.Contains("TotalKVAr_in"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "Total KVAr out", record.KVAr_out }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.Total_KVAr_out);
          if (eventRecord2.InvalidData.Contains("TotalKVAr_out"))
          {
            node.SetValue("Error", "Error");
          }
        }
        else if (eventRecord2 is RecordOfRecords)
        {
          // Combined records are read by position: Records[0] must be a FlickeringRecord and
          // Records[1] a TemperatureRecord, otherwise the casts throw.
          RecordOfRecords record = eventRecord2 as RecordOfRecords;

          node = this.pqzipTreeList.AppendNode(new object[2] { "PST V12", ((FlickeringRecord)record.Records[0]).Flickering_V12 }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PST_V12);
          if (eventRecord2.InvalidData.Contains("PST_V12"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "PST V23", ((FlickeringRecord)record.Records[0]).Flickering_V23 }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PST_V23);
          if (eventRecord2.InvalidData.Contains("PST_V23"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "PST V31", ((FlickeringRecord)record.Records[0]).Flickering_V31 }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PST_V31);
          if (eventRecord2.InvalidData.Contains("PST_V31"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "PST V1", ((FlickeringRecord)record.Records[0]).Flickering_V1 }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PST_V1);
          if (eventRecord2.InvalidData.Contains("PST_V1"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "PST V2", ((FlickeringRecord)record.Records[0]).Flickering_V2 }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PST_V2);
          if (eventRecord2.InvalidData.Contains("PST_V2"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "PST V3", ((FlickeringRecord)record.Records[0]).Flickering_V3 }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PST_V3);
          if (eventRecord2.InvalidData.Contains("PST_V3"))
          {
            node.SetValue("Error", "Error");
          }

          // The three temperature rows read from the second sub-record, Records[1].
          node = this.pqzipTreeList.AppendNode(new object[2] { "DSP", ((TemperatureRecord)record.Records[1]).InternalTempratureDSP }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.DSP);
          if (eventRecord2.InvalidData.Contains("DSP"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "PSU", ((TemperatureRecord)record.Records[1]).InternalTempraturePSU }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PSU);
          if (eventRecord2.InvalidData.Contains("PSU"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "External Temperature", ((TemperatureRecord)record.Records[1]).ExternalTemprature }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.ExternalTemperature);
          if (eventRecord2.InvalidData.Contains("ExternalTemperature"))
          {
            node.SetValue("Error", "Error");
          }
        }
        else if (eventRecord2 is FlickeringRecord)
        {
          FlickeringRecord record = eventRecord2 as FlickeringRecord;
          node = this.pqzipTreeList.AppendNode(new object[2] { "PST V12", record.Flickering_V12 }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PST_V12);
          if (eventRecord2.InvalidData.Contains("PST_V12"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "PST V23", record.Flickering_V23 }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PST_V23);
          if (eventRecord2.InvalidData.Contains("PST_V23"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "PST V31", record.Flickering_V31 }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PST_V31);
          if (eventRecord2.InvalidData.Contains("PST_V31"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "PST V1", record.Flickering_V1 }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PST_V1);
          if (eventRecord2.InvalidData.Contains("PST_V1"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "PST V2", record.Flickering_V2 }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PST_V2);
          if (eventRecord2.InvalidData.Contains("PST_V2"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "PST V3", record.Flickering_V3 }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PST_V3);
          if (eventRecord2.InvalidData.Contains("PST_V3"))
          {
            node.SetValue("Error", "Error");
          }
        }
        else if (eventRecord2 is TemperatureRecord)
        {
          TemperatureRecord record = eventRecord2 as TemperatureRecord;

          node = this.pqzipTreeList.AppendNode(new object[2] { "DSP", record.InternalTempratureDSP }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.DSP);
          if (eventRecord2.InvalidData.Contains("DSP"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "PSU", record.InternalTempraturePSU }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PSU);
          if (eventRecord2.InvalidData.Contains("PSU"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "External Temperature", record.ExternalTemprature }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.ExternalTemperature);
          if (eventRecord2.InvalidData.Contains("ExternalTemperature"))
          {
            node.SetValue("Error", "Error");
          }
        }
        else if (eventRecord2 is ComplianceRecord)
        {
          ComplianceRecord record = eventRecord2 as ComplianceRecord;

          node = this.pqzipTreeList.AppendNode(new object[2] { "Version", record.Version }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.EventVersion);
          if (eventRecord2.InvalidData.Contains("EventVersion"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "Periods In Seconds", record.DurationInSeconds }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.PeriodInSeconds);
          if (eventRecord2.InvalidData.Contains("PeriodInSeconds"))
          {
            node.SetValue("Error", "Error");
          }

          node = this.pqzipTreeList.AppendNode(new object[2] { "Number Of Parameters", "" }, parent);
          node.Tag = eventRecord2;
          FillColumnData(node, RecordDescription.NumOfParameters);
          if (eventRecord2.InvalidData.Contains("NumOfParameters"))
          {
            node.SetValue("Error", "Error");
          }
        }
      }
    }

    /// <summary>
    /// Fill error record data
    /// </summary>
    /// <param name="errRecord">Error record</param>
    /// <param name="parent">Parent node</param>
    private void FillErrorRecordData(ErrorRecord errRecord, TreeListNode parent)
    {
      // The RAW_DATA row is tagged with the error record, so FillColumnData reaches its
      // ErrorRecord case whatever description is passed. It then appends one child per byte under
      // this row.
      TreeListNode node = null;

      if (errRecord != null)
      {
        node = this.pqzipTreeList.AppendNode(new object[2] { "RAW_DATA", "" }, parent);
        node.Tag = errRecord;
        FillColumnData(node, RecordDescription.RecordType);
      }
    }

    #endregion

    /// <summary>
    /// Refresh data
    /// </summary>
    private void RefreshData()
    {
      // Reloads the same file from disk; eLoadingStarted is raised here and again inside LoadData.
      NotifyLoadingStarted(this);
      this.pqzipTreeList.ClearNodes();
      this.pqzipTreeList.Refresh();

      this.totalRecords.Caption = String.Empty;
      this.totalRecords.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;

      this.totalErrors.Caption = String.Empty;
      this.totalErrors.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;

      // The compare flag is reset to false on refresh.
      LoadData(this._PQZIPFile, false);
    }

    /// <summary>
    /// Display child nodes on a specific level
    /// </summary>
    public class DisplayChildNodesOperation : TreeListOperation
    {
      private TreeListNode parentNode;
      private List<TreeListNode> childNodes;
      private int level;

      public DisplayChildNodesOperation(TreeListNode parentNode, int lvl)
      {
        this.parentNode = parentNode;
        this.level = lvl;
        this.childNodes = new List<TreeListNode>();
      }

      /// <summary>
      /// NeedsVisitChildren always returns true, so every node is visited. Those exactly at the
      /// given level, wherever they are in the tree, are made visible and collected.
      /// </summary>
      public override void Execute(TreeListNode node)
      {
        if (node.Level == this.level)
        {
          this.childNodes.Add(node);
          node.Visible = true;
        }
      }

      public override bool NeedsVisitChildren(TreeListNode node)
      {
        return true;
      }

      public List<TreeListNode> ChildNodes
      {
        get
        {
          return this.childNodes;
        }
      }
    }

    /// <summary>
    /// Jump to specific child node
    /// </summary>
    public class JumpToChildNodesOperation : TreeListOperation
    {
      private List<TreeListNode> childNodes;
      private TreeListNode parentNode;
      private int num;
      private int counter;

      public JumpToChildNodesOperation(TreeListNode node, int nodeNum)
      {
        this.childNodes = new List<TreeListNode>();
        this.parentNode = node;
        this.num = nodeNum;
        // The counter starts at 1, so nodeNum is a 1-based position among tagged level-1 nodes
        // under the given parent.
        this.counter = 1;
      }

      /// <summary>
      /// Each tagged level-1 node either matches the current count or advances it; nodeNum 3, for
      /// example, skips two records and collects the third. After a match the counter stops
      /// advancing, so every later record is collected too, and callers use the first entry.
      /// </summary>
      public override void Execute(TreeListNode node)
      {
        if (node.Tag != null && node.HasAsParent(this.parentNode))
        {
          if (this.counter == this.num && node.Level == 1)
          {
            this.childNodes.Add(node);
          }
          else
          {
            if (node.Level == 1)
              this.counter++;
          }
        }
      }

      public override bool NeedsVisitChildren(TreeListNode node)
      {
        return true;
      }

      public List<TreeListNode> ChildNodes
      {
        get
        {
          return this.childNodes;
        }
      }
    }

    /// <summary>
    /// Filter nodes by a record type
    /// </summary>
    public class FilterNodesOperation : TreeListOperation
    {
      private List<TreeListNode> childNodes;
      private TreeListNode parentNode;
      private string recordType;

      public FilterNodesOperation(TreeListNode node, string type)
      {
        this.childNodes = new List<TreeListNode>();
        this.parentNode = node;
        this.recordType = type;
      }

      public override void Execute(TreeListNode node)
      {
        // Maps the lookup text to a record class name. Text not listed leaves typeToFilter empty,
        // and the node is left untouched.
        string typeToFilter = String.Empty;
        switch (this.recordType)
        {
          case "All":
            typeToFilter = "All";
            break;
          case "File Header":
            typeToFilter = "FileHeaderRecord";
            break;
          case "Info":
            typeToFilter = "DeviceInfoRecord";
            break;
          case "Binary":
            typeToFilter = "PQBinaryRecord";
            break;
          case "System Event":
            typeToFilter = "SystemEvent";
            break;
          case "PQ Event":
            typeToFilter = "PQEvent";
            break;
          case "Energy":
            typeToFilter = "EnergyRecord";
            break;
          case "Flickering":
            typeToFilter = "FlickeringRecord";
            break;
          case "Temperature":
            typeToFilter = "TemperatureRecord";
            break;
          case "Flickering + Temperature":
            typeToFilter = "RecordOfRecords";
            break;
          case "Compliance":
            typeToFilter = "ComplianceRecord";
            break;
        }

        if (!String.IsNullOrEmpty(typeToFilter))
        {
          if (node.Tag != null)
          {
            Type myType = node.Tag.GetType();
            // For "All", every tagged level-1 node is shown; nodes at other levels keep their
            // visibility.
            if (this.recordType == "All")
            {
              if (node.Level == 1)
              {
                this.childNodes.Add(node);
                node.Visible = true;
              }
            }
            else
            {
              // A level-1 node is shown when its record class name equals the target; "Energy",
              // for example, matches EnergyRecord.
              if (node.HasAsParent(this.parentNode) && myType.Name == typeToFilter)
              {
                if (node.Level == 1)
                {
                  this.childNodes.Add(node);
                  node.Visible = true;
                }
              }
              else
              {
                if (node.Level == 1)
                {
                  // EventRecords are matched by the class of their EventItem, because the list
                  // offers system and PQ events separately while both share one record class.
                  if (myType.Name == "EventRecord")
                  {
                    if ((((EventRecord)node.Tag).EventItem is SystemEvent) && typeToFilter == "SystemEvent")
                    {
                      this.childNodes.Add(node);
                      node.Visible = true;
                    }
                    else if ((((EventRecord)node.Tag).EventItem is PQEvent) && typeToFilter == "PQEvent")
                    {
                      this.childNodes.Add(node);
                      node.Visible = true;
                    }
                    else
                      node.Visible = false;
                  }
                  else
                    node.Visible = false;
                }
              }
            }
          }
        }
      }

      public override bool NeedsVisitChildren(TreeListNode node)
      {
        return true;
      }

      public List<TreeListNode> ChildNodes
      {
        get
        {
          return this.childNodes;
        }
      }
    }

    /// <summary>
    /// Collect child nodes of a node
    /// </summary>
    public class CollectChildNodesOperation : TreeListOperation
    {
      private TreeListNode parentNode;
      private List<TreeListNode> childNodes;

      public CollectChildNodesOperation(TreeListNode parentNode)
      {
        this.parentNode = parentNode;
        this.childNodes = new List<TreeListNode>();
      }

      /// <summary>
      /// Collects descendants at any depth, in the order the iterator visits them.
      /// </summary>
      public override void Execute(TreeListNode node)
      {
        if (node.HasAsParent(this.parentNode))
          this.childNodes.Add(node);
      }

      public override bool NeedsVisitChildren(TreeListNode node)
      {
        return true;
      }

      public List<TreeListNode> ChildNodes
      {
        get
        {
          return this.childNodes;
        }
      }
    }

    /// <summary>
    /// Collect child nodes of a node on a certain level
    /// </summary>
    public class CollectChildNodesAtLevelOperation : TreeListOperation
    {
      private TreeListNode ParentNode;
      private int Level;
      private List<TreeListNode> childNodes;

      public CollectChildNodesAtLevelOperation(TreeListNode parentNode, int level)
      {
        ParentNode = parentNode;
        Level = level;
        this.childNodes = new List<TreeListNode>();
      }

      /// <summary>
      /// Keeps only nodes at the given level that descend from the parent. CleanMarkings passes the
      /// package node's level plus one to get the record nodes.
      /// </summary>
      public override void Execute(TreeListNode node)
      {
        if (node.Level == Level && node.HasAsParent(ParentNode))
          this.childNodes.Add(node);
      }

      public override bool NeedsVisitChildren(TreeListNode node)
      {
        return true;
      }

      public List<TreeListNode> ChildNodes
      {
        get
        {
          return this.childNodes;
        }
      }
    }

    /// <summary>
    /// Collect child nodes of a node on a certain level and of the given record types
    /// </summary>
    public class CollectChildNodesAtLevelAndOfTypeOperation : TreeListOperation
    {
      private TreeListNode ParentNode;
      private HashSet<string> RecordTypes;
      private int Level;
      private List<TreeListNode> childNodes;

      public CollectChildNodesAtLevelAndOfTypeOperation(TreeListNode parentNode, int level, HashSet<string> recordTypes)
      {
        ParentNode = parentNode;
        Level = level;
        // The caller's set is copied, so later changes to it do not affect this operation.
        RecordTypes = new HashSet<string>();
        foreach (string recordType in recordTypes)
        {
          this.RecordTypes.Add(recordType);
        }
        this.childNodes = new List<TreeListNode>();
      }

      public override void Execute(TreeListNode node)
      {
        if (node.Level == Level)
        {
          // GetType is called before the parent check, so every node at this level must have a
          // Tag; PopulateTreeList sets one on each record node. The set holds class names such as
          // "EnergyRecord".
          Type myType = node.Tag.GetType();
          if (node.HasAsParent(ParentNode) && RecordTypes.Contains(myType.Name))
            this.childNodes.Add(node);
        }
      }

      public override bool NeedsVisitChildren(TreeListNode node)
      {
        return true;
      }

      public List<TreeListNode> ChildNodes
      {
        get
        {
          return this.childNodes;
        }
      }
    }

    #endregion

    #endregion

    #region Event Methods

    #region PQZIPImporter Events
    /// <summary>
    /// Lowers the busy flag when the importer reports that reading has finished; DoImport__thread
    /// also lowers it in its finally block.
    /// </summary>
    private void _PQZIPImporter_eNotifyFinishedReading(bool isError)
    {
      //Used to handle invalid data in the file being read
      this._IsInvalidDataPresent = isError;
      this._IsOperationInProgress = false;
    }

    /// <summary>
    /// The reported count is added to _RecordsRead, but the bar is set to the reported count
    /// itself, not to the running total.
    /// </summary>
    private void _PQZIPImporter_eNotifyNumOfRecordsRead(long size)
    {
      this._RecordsRead = this._RecordsRead + size;
      this.UpdateProgressBar(size);
    }

    /// <summary>
    /// Keeps the size the importer reports.
    /// </summary>
    private void _PQZIPImporter_eNotifyFileSize(long size)
    {
      this._FileSize = size;
    }

    #endregion

    #region ToolTip Events

    private void toolTipController1_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
      // Builds tooltips for tree cells. Error and compare markers come first; then RTC rows in the
      // label and Value columns show a tick count, and DATA rows show a double-click hint. Any
      // exception, such as a date that fails to parse, is swallowed and no tooltip appears.
      TreeListHitInfo th = pqzipTreeList.CalcHitInfo(e.ControlMousePosition);
      TreeListNode node = th.Node;

      try
      {
        if (node != null)
        {
          if (th.Column != null)
          {
            string customTooltip;

            DevExpress.Utils.SuperToolTip superTooltip = new DevExpress.Utils.SuperToolTip();

            // The error text wins over the compare text when both markers are set, while in the
            // row colour the compare marker wins instead.
            if ((string)node.GetValue("Error") == "Error")
            {
              customTooltip = "There was an error reading this value.";
              e.Info = new DevExpress.Utils.ToolTipControlInfo(node.Tag, customTooltip);
              e.Info.SuperTip = superTooltip;
            }
            else if ((string)node.GetValue("Compare") == "value")
            {
              customTooltip = "This value does not match the opposite value in the left TreeList.";
              e.Info = new DevExpress.Utils.ToolTipControlInfo(node.Tag, customTooltip);
              e.Info.SuperTip = superTooltip;
            }
            else
            {
              if (th.Column.Name == "PQZIPItems")
              {
                // Index 1 is the hidden blank column holding the field key, such as "RTCStart";
                // index 2 is the Value column.
                string ticksTitle = node.GetValue(1) as string;

                if ((!String.IsNullOrEmpty(ticksTitle)) && ticksTitle.Contains("RTC"))
                {
                  string datetimeValue = node.GetValue(2) as string;
                  if (!String.IsNullOrEmpty(datetimeValue))
                  {
                    // The Value text is parsed as a date in the current culture, assuming local
                    // time, and its Ticks are shown. A parse failure falls into the catch below.
                    DateTime totalTicks = DateTime.Parse(datetimeValue, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AssumeLocal);
                    customTooltip = "Total Ticks: " + totalTicks.Ticks.ToString();
                    e.Info = new DevExpress.Utils.ToolTipControlInfo(node.Tag, customTooltip);
                    e.Info.SuperTip = superTooltip;
                  }
                }
              }
              else if (th.Column.Name == "Value")
              {
                // The type test comes first, so non-string values skip the cast.
                if (node.GetValue("Value") is string && (string)node.GetValue("Value") == "DATA")
                {
                  customTooltip = "Double click to open the Signal Data";
                  e.Info = new DevExpress.Utils.ToolTipControlInfo(node.Tag, customTooltip);
                  e.Info.SuperTip = superTooltip;
                }
                else
                {
                  string ticksTitle = node.GetValue(1) as string;

                  if ((!String.IsNullOrEmpty(ticksTitle)) && ticksTitle.Contains("RTC"))
                  {
                    string datetimeValue = node.GetValue(2) as string;
                    if (!String.IsNullOrEmpty(datetimeValue))
                    {
                      DateTime totalTicks = DateTime.Parse(datetimeValue, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AssumeLocal);
                      customTooltip = "Total Ticks: " + totalTicks.Ticks.ToString();
                      e.Info = new DevExpress.Utils.ToolTipControlInfo(node.Tag, customTooltip);
                      e.Info.SuperTip = superTooltip;
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch
      {
        //Can not produce tooltip, do nothing
      }
    }

    private void toolTipController2_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
      // Shows the full text of the file label, which is cut with an ellipsis when the path is
      // long. When the tree reports any hit at that point, no tooltip is produced.
      TreeListHitInfo info = this.pqzipTreeList.CalcHitInfo(e.ControlMousePosition);
      if (info.HitInfoType == DevExpress.XtraTreeList.HitInfoType.None)
      {
        DevExpress.XtraEditors.LabelControl label = e.SelectedControl as DevExpress.XtraEditors.LabelControl;
        if (label != null && String.IsNullOrEmpty(label.Text) == false)
        {
          e.Info = new DevExpress.Utils.ToolTipControlInfo(label, label.Text);
        }
      }
    }

    #endregion

    #region TreeList Events

    private void pqzipTreeList_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      // Opens frmSignalData for rows whose Tag is a signal or an event; other rows do nothing. The
      // control is disabled around the modal dialog and enabled again after it closes.
      TreeListHitInfo hInfo = this.pqzipTreeList.CalcHitInfo(e.Location);
      TreeListNode focusedNode = hInfo.Node;

      if (focusedNode == null)
        return;

      // Disabled before the type checks, so even a row without a matching Tag toggles Enabled off
      // and back on.
      this.Enabled = false;

      if (hInfo.Node.Tag is BinaryCurrentVoltageSignal)
      {
        BinaryCurrentVoltageSignal signal = hInfo.Node.Tag as BinaryCurrentVoltageSignal;

        if (hInfo.Column != null && focusedNode != null)
        {
          this.progressBar.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
          this.UpdateStatusText("Loading signal data...");

          // frmSignalData reports progress and completion through events, which drive this
          // control's bar and reset the status to Idle.
          frmSignalData frm = new frmSignalData(signal);
          frm.eProgressChanged += new frmSignalData.NotifyProgressChanged__delegate(frm_eProgressChanged);
          frm.eLoadFinished += new frmSignalData.NotifyLoadFinished__delegate(frm_eLoadFinished);
          // ShowDialog blocks until the dialog closes, so Enabled is restored only afterwards.
          frm.ShowDialog(this);
        }
      }
      else if (hInfo.Node.Tag is BinaryFrequencySignal)
      {
        BinaryFrequencySignal signal = hInfo.Node.Tag as BinaryFrequencySignal;

        if (hInfo.Column != null && focusedNode != null)
        {
          this.progressBar.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
          this.UpdateStatusText("Loading signal data...");

          frmSignalData frm = new frmSignalData(signal);
          frm.eProgressChanged += new frmSignalData.NotifyProgressChanged__delegate(frm_eProgressChanged);
          frm.eLoadFinished += new frmSignalData.NotifyLoadFinished__delegate(frm_eLoadFinished);
          frm.ShowDialog(this);
        }
      }
      else if (hInfo.Node.Tag is BinaryIODigitalSignal)
      {
        BinaryIODigitalSignal signal = hInfo.Node.Tag as BinaryIODigitalSignal;

        if (hInfo.Column != null && focusedNode != null)
        {
          this.progressBar.Visibility =DevExpress.XtraBars.BarItemVisibility.Always;
          this.UpdateStatusText("Loading signal data...");

          frmSignalData frm = new frmSignalData(signal);
          frm.eProgressChanged += new frmSignalData.NotifyProgressChanged__delegate(frm_eProgressChanged);
          frm.eLoadFinished += new frmSignalData.NotifyLoadFinished__delegate(frm_eLoadFinished);
          frm.ShowDialog(this);
        }
      }
      else if (hInfo.Node.Tag is BinarySimpleParameterSignal)
      {
        BinarySimpleParameterSignal signal = hInfo.Node.Tag as BinarySimpleParameterSignal;

        if (hInfo.Column != null && focusedNode != null)
        {
          this.progressBar.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
          this.UpdateStatusText("Loading signal data...");

          frmSignalData frm = new frmSignalData(signal);
          frm.eProgressChanged += new frmSignalData.NotifyProgressChanged__delegate(frm_eProgressChanged);
          frm.eLoadFinished += new frmSignalData.NotifyLoadFinished__delegate(frm_eLoadFinished);
          frm.ShowDialog(this);
        }
      }
      else if (hInfo.Node.Tag is SystemEvent)
      {
        SystemEvent signal = hInfo.Node.Tag as SystemEvent;

        if (hInfo.Column != null && focusedNode != null)
        {
          this.progressBar.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
          this.UpdateStatusText("Loading event data...");

          frmSignalData frm = new frmSignalData(signal);
          frm.eProgressChanged += new frmSignalData.NotifyProgressChanged__delegate(frm_eProgressChanged);
          frm.eLoadFinished += new frmSignalData.NotifyLoadFinished__delegate(frm_eLoadFinished);
          frm.ShowDialog(this);
        }
      }
      else if (hInfo.Node.Tag is PQEvent)
      {
        PQEvent signal = hInfo.Node.Tag as PQEvent;

        if (hInfo.Column != null && focusedNode != null)
        {
          this.progressBar.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
          this.UpdateStatusText("Loading event data...");

          frmSignalData frm = new frmSignalData(signal);
          frm.eProgressChanged += new frmSignalData.NotifyProgressChanged__delegate(frm_eProgressChanged);
          frm.eLoadFinished += new frmSignalData.NotifyLoadFinished__delegate(frm_eLoadFinished);
          frm.ShowDialog(this);
        }
      }
      this.Enabled = true;
    }

    /// <summary>
    /// Called by frmSignalData when its loading ends; it hides the bar and sets the status back to
    /// Idle.
    /// </summary>
    private void frm_eLoadFinished()
    {
      this.InitProgressBar();
      this.UpdateStatusText("Idle");
    }

    private void frm_eProgressChanged(int progress)
    {
      this.UpdateProgressBar(progress);
    }

    private void pqzipTreeList_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
    {
      this.UpdatePQZIPItemsColumnStyle(e);
    }

    /// <summary>
    /// Update PQZIPItems column color based on type
    /// </summary>
    /// <param name="e">arguments</param>
    private void UpdatePQZIPItemsColumnStyle(GetCustomNodeCellStyleEventArgs e)
    {
      // Colours the whole row, since the column is not checked. Rows without a label keep the
      // default appearance.
      object col_value = e.Node.GetValue("PQZIP Items");
      if (col_value == null)
        return;

      string value = col_value.ToString();
      // Any label carrying the suffix is treated as "duplicate" and drawn purple.
      if (value.Contains("_dup"))
      {
        value = "duplicate";
      }

      // Record labels come from PopulateTreeList. Field rows such as "File Type" fall to the
      // default case and stay black.
      switch (value)
      {
        case "duplicate":
          {
            e.Appearance.ForeColor = Color.Purple;
            break;
          }
        case "FileHeader":
          {
            e.Appearance.ForeColor = Color.Brown;
            break;
          }
        case "InfoRecord":
          {
            e.Appearance.ForeColor = Color.FromArgb(225, 000, 227);
            break;
          }
        case "BinaryRecord":
          {
            e.Appearance.ForeColor = Color.Blue;
            break;
          }
        case "SystemEvent":
          {
            e.Appearance.ForeColor = Color.DarkSeaGreen;
            break;
          }
        case "PQEvent":
          {
            e.Appearance.ForeColor = Color.DarkSeaGreen;
            break;
          }
        case "EnergyRecord":
          {
            e.Appearance.ForeColor = Color.Green;
            break;
          }
        case "FlickeringRecord":
          {
            e.Appearance.ForeColor = Color.Green;
            break;
          }
        case "TemperatureRecord":
          {
            e.Appearance.ForeColor = Color.Green;
            break;
          }
        case "FlickeringTemperatureRecord":
          {
            e.Appearance.ForeColor = Color.Green;
            break;
          }
        case "ComplianceRecord":
          {
            e.Appearance.ForeColor = Color.Green;
            break;
          }
        default:
          {
            e.Appearance.ForeColor = Color.Black;
            break;
          }
      }

      // Order of precedence: the type colour, then red for any Error value, then orange for a
      // Compare value of "value".
      col_value = e.Node.GetValue("Error");
      if (col_value != null)
        e.Appearance.ForeColor = Color.Red;

      col_value = e.Node.GetValue("Compare");
      if (col_value != null)
      {
        if (e.Node.GetValue("Compare").ToString() == "value")
        {
          e.Appearance.ForeColor = Color.Orange;
        }
      }
    }

    #endregion

    #region ExpandAll Events

    private void chkExpandAll_CheckStateChanged(object sender, EventArgs e)
    {
      // Setting Checked in code, as LoadTreeList__thread does, also raises this handler.
      if (chkExpandAll.Checked)
        this.pqzipTreeList.ExpandAll();
      else
        this.pqzipTreeList.CollapseAll();
    }

    #endregion

    #region GoTo Events

    private void btnGo_Click(object sender, EventArgs e)
    {
      // The typed number must be a key of _NodeRecordsIndexes, whose keys run from 0 to the record
      // count minus 1. It is then used as the 1-based position for JumpToChildNodesOperation.
      if (Int32.TryParse(this.txtJumpRecord.Text, out int value) && _NodeRecordsIndexes.ContainsKey(value))
      {
        JumpToChildNodesOperation op1 = new JumpToChildNodesOperation(pqzipTreeList.Nodes[0], value);
        this.pqzipTreeList.NodesIterator.DoOperation(op1);

        if (op1.ChildNodes.Count > 0)
        {
          // Focus moves to the first collected node; any later entries are ignored.
          this.pqzipTreeList.FocusedNode = op1.ChildNodes[0];
        }
      }
    }

    #endregion

    #region FilterRecords Events

    private void leRecordType_EditValueChanged(object sender, EventArgs e)
    {
      // Filtering needs a non-empty choice and a loaded tree. The package node Nodes[0] is the
      // parent, and the first matching record receives focus.
      if (!String.IsNullOrEmpty(this.leRecordType.Text) && this.pqzipTreeList.AllNodesCount > 0)
      {
        FilterNodesOperation op1 = new FilterNodesOperation(pqzipTreeList.Nodes[0], this.leRecordType.Text);
        this.pqzipTreeList.NodesIterator.DoOperation(op1);

        if (op1.ChildNodes.Count > 0)
        {
          this.pqzipTreeList.FocusedNode = op1.ChildNodes[0];
        }
      }
    }

    #endregion

    #region Refresh Events

    private void btnRefresh_Click(object sender, EventArgs e)
    {
      // Does nothing before a file has been loaded.
      if (String.IsNullOrEmpty(this._PQZIPFile))
        return;

      RefreshData();
    }

    #endregion

    #region ContextMenuStrip Events

    /// <summary>
    /// Close ContextMenu on mouse down
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">arguments</param>
    private void pqzipTreeList_MouseDown(object sender, MouseEventArgs e)
    {
      // The following code closes the contectmenustrip opened on the previous xtratreelist.
      this.contextMenuStripTreeList.Hide();
    }

    /// <summary>
    /// Find duplicates event
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">arguments</param>
    private void findDuplicatesToolStripMenuItem_Click(object sender, EventArgs e)
    {
    }

    #endregion

    #region Drag & Drop Events

    /// <summary>
    /// Handle Drag & Drop operation
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">arguments</param>
    private void pqzipTreeList_DragDrop(object sender, DragEventArgs e)
    {
      // Only the first dropped file is loaded. The suffix test in DragOver sets no drop effect for
      // other files.
      object dragObj = e.Data.GetData(DataFormats.FileDrop);
      string[] dragStr = dragObj as string[];

      // Non-file data gives null and is ignored.
      if (dragStr == null)
        return;

      LoadData(dragStr[0], false);
    }

    /// <summary>
    /// Handle drag over operation
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">arguments</param>
    private void pqzipTreeList_DragOver(object sender, DragEventArgs e)
    {
      object dragObj = e.Data.GetData(DataFormats.FileDrop);
      string[] dragStr = dragObj as string[];

      if (dragStr == null)
        return;

      // Upper-casing makes the suffix test case-insensitive, so "data.pqzip" is accepted.
      if (e.Data.GetDataPresent(DataFormats.FileDrop) && dragStr[0].ToUpper().Contains(PQZIP_FILE_SUFFIX))
      {
        e.Effect = DragDropEffects.Copy;
      }
      else
        e.Effect = DragDropEffects.None;
    }

    /// <summary>
    /// Calculate Drag/Drop image
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">arguments</param>
    private void pqzipTreeList_CalcNodeDragImageIndex(object sender, CalcNodeDragImageIndexEventArgs e)
    {
      e.ImageIndex = 3;
    }

    #endregion

    #endregion

    #region Invokes

    /// <summary>
    /// Update progress bar
    /// </summary>
    /// <param name="size">Progress bar value</param>
    private void UpdateProgressBar(double size)
    {
      // Marshals to the UI thread with Invoke, which blocks the caller until the update is done;
      // on the UI thread it updates directly. The other helpers below follow the same pattern.
      if (this.InvokeRequired)
      {
        this.Invoke(new UpdateProgressBar__delegate(UpdateProgressBar__thread), new object[] { size });
      }
      else
        UpdateProgressBar__thread(size);
    }
    private delegate void UpdateProgressBar__delegate(double size);
    private void UpdateProgressBar__thread(double size)
    {
      // EditValue is stored as a double, so fractional values such as 37.5 can appear, and these
      // later fail the integer parsing in PopulateTreeList and bgWorker_DoWork.
      this.progressBar.EditValue = size;
      this.progressBar.Refresh();
    }

    /// <summary>
    /// Update status text
    /// </summary>
    /// <param name="text">Text to update</param>
    public void UpdateStatusText(string text)
    {
      // Public so that another control can set this one's status, as Compare does.
      if (this.InvokeRequired)
      {
        this.Invoke(new UpdateStatusText__delegate(UpdateStatusText__thread), new object[] { text });
      }
      else
        UpdateStatusText__thread(text);
    }
    private delegate void UpdateStatusText__delegate(string text);
    private void UpdateStatusText__thread(string text)
    {
      this.statusText.Caption = text;
      this.statusText.Refresh();
    }

    /// <summary>
    /// Update message box and return the result
    /// </summary>
    /// <param name="text">Message text</param>
    /// <param name="buttons">Message box buttons</param>
    /// <param name="icon">Message box icon</param>
    /// <param name="defaultButton">Default message button</param>
    /// <returns>Result of the MessageBox</returns>
    public DialogResult UpdateMessageBox(string text, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
      object sender = null;
      if (this.InvokeRequired)
      {
        sender = this.Invoke(new UpdateMessageBox__delegate(UpdateMessageBox__thread), new object[] { text, buttons, icon, defaultButton });
      }
      else
        sender = UpdateMessageBox__thread(text, buttons, icon, defaultButton);

      // Invoke returns the result boxed as object; its text, such as "OK", is parsed back into a
      // DialogResult.
      DialogResult result = (DialogResult)Enum.Parse(typeof(DialogResult), sender.ToString());
      return result;
    }
    private delegate object UpdateMessageBox__delegate(string text, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
    private object UpdateMessageBox__thread(string text, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
      // Owned by this control, unlike the MessageBox.Show calls made in DoImport__thread.
      DialogResult result = MessageBox.Show(this, text, string.Empty, buttons, icon, defaultButton);
      return result;
    }

    /// <summary>
    /// Use Save File Dialog event
    /// </summary>
    /// <param name="filename">Filename</param>
    private void UseSaveFileDialog(string filename)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new UseSaveFileDialog__delegate(UseSaveFileDialog__thread), new object[] { filename });
      }
      else
        UseSaveFileDialog__thread(filename);
    }
    private delegate void UseSaveFileDialog__delegate(string filename);
    private void UseSaveFileDialog__thread(string filename)
    {
      // Suggests the source path plus ".Exported"; "a.pqzip", for example, becomes
      // "a.pqzip.Exported".
      this.saveFileDialog1.FileName = filename + ".Exported";
      DialogResult result = this.saveFileDialog1.ShowDialog();
      if (result == DialogResult.OK)
      {
        // The export reads the source file again from disk rather than using the importer's
        // stream.
        ExportToFile(filename, this.saveFileDialog1.FileName);
      }
    }

    /// <summary>
    /// Set columns
    /// </summary>
    private void LoadTreeList()
    {
      if (this.InvokeRequired)
      {
        // Invoke waits until the whole tree is built, so DoImport__thread continues only after
        // LoadTreeList__thread returns.
        this.Invoke(new LoadTreeList__delegate(LoadTreeList__thread));
      }
      else
        LoadTreeList__thread();
    }
    private delegate void LoadTreeList__delegate();
    private void LoadTreeList__thread()
    {
      // The outer Begin/End pair makes the tree leave unbound-load mode even if PopulateTreeList
      // throws. The exception then reaches the catch in DoImport__thread through Invoke.
      this.pqzipTreeList.BeginUnboundLoad();

      try
      {
        this.PopulateTreeList();
        if (this.chkExpandAll.Checked)
          this.pqzipTreeList.ExpandAll();
      }
      finally
      {
        this.pqzipTreeList.EndUnboundLoad();
      }
      // Fills the bar to the maximum before InitProgressBar hides it in DoImport__thread.
      this.UpdateProgressBar(MAX_PROGRESSBAR_VALUE);
      // Setting Checked raises chkExpandAll_CheckStateChanged, which collapses the tree when the
      // box was checked before.
      this.chkExpandAll.Checked = false;
      this.chkExpandAll.Enabled = true;
      this.EnableFilter(true);
      // The caption is set directly rather than through UpdateStatusText because this method runs
      // on the UI thread.
      this.statusText.Caption = "Idle";

      this.totalRecords.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
      // Info records are not counted; 50 items that include one DeviceInfoRecord, for example,
      // show "Total records read: 49".
      int totalRecords = this._Package.Items.Count;
      foreach (var dcInfo in (from dc in this._Package.Items.OfType<DeviceInfoRecord>() select dc).ToList())
      {
        totalRecords--;
      }

      this.totalRecords.Caption = "Total records read: " + totalRecords.ToString();
    }

    /// <summary>
    /// Update node value in the tree
    /// </summary>
    /// <param name="node">TreeList node</param>
    /// <param name="colName">Column name to update</param>
    /// <param name="val">Value to set</param>
    public void UpdateNodeValue(TreeListNode node, string colName, string val)
    {
      // Public so that Compare can mark the other control's nodes; the duplicate search also calls
      // it from the worker thread.
      if (this.InvokeRequired)
      {
        this.Invoke(new UpdateNodeValue__delegate(UpdateNodeValue__thread), new object[] { node, colName, val });
      }
      else
        UpdateNodeValue__thread(node, colName, val);
    }
    private delegate void UpdateNodeValue__delegate(TreeListNode node, string colName, string val);
    private void UpdateNodeValue__thread(TreeListNode node, string colName, string val)
    {
      node.SetValue(colName, val);
    }

    /// <summary>
    /// Modify background color
    /// </summary>
    private void ModifyTreeListBackgroundColor()
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new ModifyTreeListBackgroundColor__delegate(ModifyTreeListBackgroundColor__thread));
      }
      else
        ModifyTreeListBackgroundColor__thread();
    }
    private delegate void ModifyTreeListBackgroundColor__delegate();
    private void ModifyTreeListBackgroundColor__thread()
    {
      this.SuspendLayout();
      try
      {
        // Replaces the transparent empty-area colour set in the designer, through which the
        // drag-and-drop background image shows.
        this.pqzipTreeList.Appearance.Empty.BackColor = Color.White;
      }
      finally
        {
          this.ResumeLayout();
      }
    }

    /// <summary>
    /// Reset and hide the progress bar
    /// </summary>
    private void InitProgressBar()
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new InitProgressBar__delegate(InitProgressBar__thread));
      }
      else
        InitProgressBar__thread();
    }
    private delegate void InitProgressBar__delegate();
    private void InitProgressBar__thread()
    {
      // Unlike initializeProgressBar, this also hides the bar, and it can be called from any
      // thread.
      this.progressBar.EditValue = 0;
      this.progressBar.Reset();
      this.progressBar.Refresh();
      this.progressBar.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
    }
    #endregion

    #region Background worker methods

    #region DoWork
    /// <summary>
    /// Handles background work
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">arguments</param>
    private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      // Runs on the worker thread. It collects level-1 record nodes of the requested classes and
      // marks duplicates by appending "_dup" to their labels through UpdateNodeValue.
      // duplicatedRecords maps each counted duplicate's Id to the Id of the record it repeats, and
      // its size is the reported total.
      HashSet<string> recordTypes = e.Argument as HashSet<string>;

      Dictionary<int, int> duplicatedRecords = new Dictionary<int, int>();

      CollectChildNodesAtLevelAndOfTypeOperation opRecords = new CollectChildNodesAtLevelAndOfTypeOperation(this.pqzipTreeList.Nodes[0], this.pqzipTreeList.Nodes[0].Level + 1, recordTypes);
      this.pqzipTreeList.NodesIterator.DoOperation(opRecords);
      List<TreeListNode> listNodes = opRecords.ChildNodes;

      double incrementStepValue = 0;
      double progressCount = 0;
      double totalValue = 0;
      // Same remainder logic as PopulateTreeList; a bar at 0 with 200 nodes, for example, gives
      // 100 / 200 = 0.5 per node.
      if (Int32.TryParse(this.progressBar.EditValue.ToString(), out int value))
      {
        //in case if the progressbar is at 50%, the remaining increment should be 50% to fill the progress bar            
        totalValue = MAX_PROGRESSBAR_VALUE - value;

        if (totalValue < 0)
        {
          this.initializeProgressBar();
          totalValue = MAX_PROGRESSBAR_VALUE;
        }

        incrementStepValue = totalValue / listNodes.Count;//each iteration increment value
        progressCount = 0;
      }
      // Binary records get a separate pass. Keys are sorted by node Id, and each record is
      // compared only with the next one through ViewerUtils.CompareRecordsStartTime.
      if (recordTypes.Contains("BinaryRecord"))
      {
        //sort all binaries
        List<int> sortedList = this._BinariesDict.Keys.ToList();
        sortedList.Sort();

        for (int i = 0; i < sortedList.Count; i++)
        {
          int key = sortedList[i];
          int nextKey = 0;
          // The last key has no successor, so the pass fills the bar and stops there.
          if (i + 1 < sortedList.Count)
          {
            nextKey = sortedList[i + 1];
          }
          else
          {
            this.UpdateProgressBar(100);
            break;
          }

          PQBinaryRecord current = this._BinariesDict[key];
          PQBinaryRecord next = this._BinariesDict[nextKey];

          // On a match, the earlier node is marked without being counted, and the later one is
          // marked and counted unless already listed. Three consecutive matching records, for
          // example, give two counted duplicates and three marked labels.
          if (ViewerUtils.CompareRecordsStartTime(current, next))
          {
            TreeListNode currentNode = pqzipTreeList.FindNodeByID(key);
            TreeListNode nextNode = pqzipTreeList.FindNodeByID(nextKey);
            if (!duplicatedRecords.ContainsKey(currentNode.Id))
            {
              string valueStr = currentNode.GetValue("PQZIP Items").ToString();
              valueStr = valueStr + "_dup";
              UpdateNodeValue(currentNode, "PQZIP Items", valueStr);
            }
            if (!duplicatedRecords.ContainsKey(nextNode.Id))
            {
              duplicatedRecords.Add(nextNode.Id, currentNode.Id);

              string valueStr = nextNode.GetValue("PQZIP Items").ToString();
              valueStr = valueStr + "_dup";
              UpdateNodeValue(nextNode, "PQZIP Items", valueStr);
            }
          }

          UpdateProgressBar(progressCount);
          progressCount += incrementStepValue;
        }

        // When binary records were the only type asked for, the search ends here with its own
        // report and lowers the busy flag itself.
        if (recordTypes.Count == 1)
        {
          this.UpdateStatusText("Idle");
          this.InitProgressBar();
          StringBuilder report = new StringBuilder();
          report.AppendLine("Duplicate Binary Records search complete.");
          report.AppendFormat("Found {0} duplicate records.", duplicatedRecords.Count);
          this.UpdateMessageBox(report.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);

          this._IsOperationInProgress = false;
          return;
        }
      }

      // The general pass compares every unmarked node with each later node, so its cost grows with
      // the square of the count. A node already listed as a duplicate is skipped as a candidate.
      incrementStepValue = totalValue / listNodes.Count;//each iteration increment value
      for (int i = 0; i < listNodes.Count; i++)
      {
        TreeListNode currentNode = listNodes[i];
        UpdateProgressBar(progressCount);
        progressCount += incrementStepValue;

        {
          // A node already marked, by the binary pass or as a duplicate of an earlier node, never
          // becomes the reference for new matches.
          if (!((string)currentNode.GetValue("PQZIP Items")).Contains("_dup"))
          {
            for (int j = i; j < listNodes.Count; j++)
            {
              
              TreeListNode nextNode = listNodes[j];

              if ((!duplicatedRecords.ContainsKey(nextNode.Id))
                 && (!((string)nextNode.GetValue("PQZIP Items")).Contains("_dup"))
                 && (currentNode.Id != nextNode.Id))
              {
                // Candidates must share the Tag class, or have a null Tag, and the exact label;
                // their whole sub-trees are then compared row by row.
                if ((currentNode.Tag == null) || (nextNode.Tag == null) || (currentNode.Tag.GetType() == nextNode.Tag.GetType()))
                {
                  // The labels are compared by their text.
                  if (object.Equals(currentNode.GetValue("PQZIP Items"), nextNode.GetValue("PQZIP Items")))
                  {
                    #region Verify if both nodes contain the same information
                    
                    CollectChildNodesOperation op1 = new CollectChildNodesOperation(currentNode);
                    pqzipTreeList.NodesIterator.DoOperation(op1);
                    List<TreeListNode> currentNodeChildNodes = op1.ChildNodes;

                    CollectChildNodesOperation op2 = new CollectChildNodesOperation(nextNode);
                    pqzipTreeList.NodesIterator.DoOperation(op2);
                    List<TreeListNode> nextNodeChildNodes = op2.ChildNodes;

                    // Sub-trees with different row counts are never duplicates; equal counts are
                    // compared position by position.
                    if (currentNodeChildNodes.Count == nextNodeChildNodes.Count)
                    {
                      bool allNodesAreTheSame = true;
                      for (int kk = 0; kk < currentNodeChildNodes.Count; kk++)
                      {
                        if (currentNodeChildNodes[kk].GetValue("PQZIP Items") == nextNodeChildNodes[kk].GetValue("PQZIP Items"))
                        {
                          // Values are compared as text when both exist. One null against a value
                          // counts as a difference, and two nulls count as equal.
                          if ((currentNodeChildNodes[kk].GetValue("Value") != null) && (nextNodeChildNodes[kk].GetValue("Value") != null))
                          {
                            if (currentNodeChildNodes[kk].GetValue("Value").ToString() != nextNodeChildNodes[kk].GetValue("Value").ToString())
                            {
                              allNodesAreTheSame = false;
                            }
                          }
                          else if ((currentNodeChildNodes[kk].GetValue("Value") == null) && (nextNodeChildNodes[kk].GetValue("Value") != null))
                          {
                            allNodesAreTheSame = false;
                          }
                          else if ((currentNodeChildNodes[kk].GetValue("Value") != null) && (nextNodeChildNodes[kk].GetValue("Value") == null))
                          {
                            allNodesAreTheSame = false;
                          }
                        }
                      }

                      // The first node of a matching group stays unmarked and appears only as the
                      // target of the duplicate's entry.
                      if ((allNodesAreTheSame) && (!duplicatedRecords.ContainsKey(nextNode.Id)))
                      {
                        duplicatedRecords.Add(nextNode.Id, currentNode.Id);
                        string valueStr = nextNode.GetValue("PQZIP Items").ToString();
                        valueStr = valueStr + "_dup";
                        UpdateNodeValue(nextNode, "PQZIP Items", valueStr);
                      }
                    }
                    #endregion
                  }                  
                }
              }
            }
          }
        }
      }

      this.UpdateProgressBar(100);

      // The count is the number of marked duplicates and does not include the first record of each
      // group.
      if (duplicatedRecords.Count == 0)
        this.UpdateMessageBox("No duplicate records found!", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
      else
      {
        StringBuilder report = new StringBuilder();
        report.AppendLine("Duplicate Records search complete.");
        report.AppendFormat("Found {0} duplicate records.", duplicatedRecords.Count);
        this.UpdateMessageBox(report.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
      }
      this.UpdateStatusText("Idle");
      this.InitProgressBar();
      // The busy flag set in FindDuplicateRecords is cleared only at the end of this method or in
      // the binary-only early return; after an exception RunWorkerCompleted clears it.
      this._IsOperationInProgress = false;
    }
    #endregion

    #region ProgressChanged
    /// <summary>
    /// Update progress bar when background process is changing
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">arguments</param>
    private void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {

    }
    #endregion

    #region RunWorkerCompleted
    /// <summary>
    /// Update status bar when Bachground Worker operation has ended
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">arguments</param>
    private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // On success DoWork has already reset the UI, so only a failure needs handling. This handler
      // runs on the UI thread, where the message box is shown.
      if (e.Error != null)
      {
        this.InitProgressBar();
        this.UpdateStatusText("Idle");
        this._IsOperationInProgress = false;
        MessageBox.Show(this,
          "The duplicate records search could not be completed.",
          string.Empty,
          MessageBoxButtons.OK,
          MessageBoxIcon.Warning);
      }
    }
    #endregion
    #endregion

    /// <summary>
    /// Raised from DoImport__thread on the import thread after every load attempt, and from the
    /// catch in LoadData on the caller's thread. Handlers that touch controls must marshal for
    /// themselves.
    /// </summary>
    public delegate void NotifyLoadingFinished__delegate(ucPQZIPFileData control);
    public event NotifyLoadingFinished__delegate eNotifyLoadingFinished;

    private void NotifyLoadingFinished(ucPQZIPFileData control)
    {
      if (this.eNotifyLoadingFinished != null) this.eNotifyLoadingFinished(control);
    }

    public delegate void NotifyLoadingStarted__delegate(ucPQZIPFileData control);
    /// <summary>
    /// Raised by LoadData before a load starts, and by RefreshData before it calls LoadData.
    /// </summary>
    public event NotifyLoadingStarted__delegate eLoadingStarted;

    private void NotifyLoadingStarted(ucPQZIPFileData control)
    {
      if (this.eLoadingStarted != null) this.eLoadingStarted(control);
    }

    /// <summary>
    /// Selects which field FillColumnData writes for a row. The enum is private, so its numbers
    /// only need to stay distinct for the switch statements in this class.
    /// </summary>
    private enum RecordDescription
    {
      #region File Header Record

      FileType = 0,
      FileFormat = 1,
      Endian = 2,
      SessionSequence = 3,
      FileSequence = 4,
      ReasonForClosing = 5,
      ClosingString = 6,

      #endregion

      #region Info Record

      InfoRecordVersion = 7,
      CompressionType = 8,
      MaxBlockLenghInSeconds = 9,
      AnalyzerDeviceSerialNumber = 10,
      AnalyzerHardwareVersion = 11,
      AnalyzerProductName = 12,
      AnalyzerSoftwareVersion = 13,
      CompanyName = 14,
      ConnectionPoint = 15,
      NetworkTopology = 16,
      NetworkNominal = 17,
      SiteName = 18,
      Technology = 19,
      UserName = 20,

      #endregion

      #region PQBinaryRecord

      RecordType = 21,
      RecordLength = 22,
      NumberOfCycles = 23,
      RTCStart = 24,
      RTCEnd = 25,
      RTCStartOffset = 26,
      RTCEndOffset = 27,
      TimeQuality = 28,
      Signals = 29,
      Parameters = 30,

      #endregion

      #region EventRecord

      EventCode = 31,
      EventData = 32,
      Severity = 33,
      EventDuration = 34,
      EventValue = 35,
      EventMagDeviation = 36,
      EventPhaseIndex = 37,

      #endregion

      #region EnergyRecord

      TotalKW_in = 38,
      TotalKW_out = 39,
      Total_KVA = 40,
      Total_KVAr_in = 41,
      Total_KVAr_out = 42,
      

      #endregion

      #region FlickeringRecord

      PST_V12 = 43,
      PST_V23 = 44,
      PST_V31 = 45,
      PST_V1 = 46,
      PST_V2 = 47,
      PST_V3 = 48,

      #endregion

      #region TemperatureRecord

      DSP = 49,
      PSU = 50,
      ExternalTemperature = 51,

      #endregion

      #region ComplianceRecord

      EventVersion = 52,
      PeriodInSeconds = 53,
      NumOfParameters = 54,

      #endregion
    }
  }
}
