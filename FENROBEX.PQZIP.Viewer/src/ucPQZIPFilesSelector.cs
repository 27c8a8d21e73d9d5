/*
 * Shows a grid of chosen files, listing each file's record types and any error text, and reports
 * when the user clicks a filename. OnLoad creates the grid columns. PopuplateGrid then binds a
 * DataTable whose column names match the columns' FieldNames, both taken from ColumnHeaders. A
 * click on a filename link reads the hidden FilePath cell of the focused row and raises
 * ePQZIPFileOpened with that path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;


namespace FENROBEX.PQZIP.Viewer
{
    public partial class ucPQZIPFilesSelector : UserControl
    {

        public delegate void NotifyPQZIPFileOpened__delegate(FileInfo openFile);

        /// <summary>
        /// Raised with the FileInfo of the file whose name link was clicked.
        /// </summary>
        public event NotifyPQZIPFileOpened__delegate ePQZIPFileOpened;

        /// <summary>
        /// Each name is both a DataTable column name and a grid FieldName, so renaming one entry
        /// changes both sides together.
        /// </summary>
        enum ColumnHeaders { Select, Filename, FilePath, AvailableRecordTypes, Remarks };

        public ucPQZIPFilesSelector()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            CreateGridColumns();
        }

        /// <summary>
        /// Load all selected files into the grid
        /// </summary>
        /// <param name="SelectedFiles"></param>
        /// <param name="Errors"></param>
        public void PopuplateGrid(Dictionary<FileInfo, List<RecordTypes>> SelectedFiles, Dictionary<string,string> Errors)
        {
            // An empty input returns early and leaves any earlier data source bound.
            if (SelectedFiles.Count == 0)
                return;

            DataTable pTable = new DataTable();

            DataColumn pColumn = new DataColumn(ColumnHeaders.Select.ToString(), typeof(Boolean));
            pTable.Columns.Add(pColumn);

            pColumn = new DataColumn(ColumnHeaders.Filename.ToString(), typeof(string));
            pTable.Columns.Add(pColumn);

            pColumn = new DataColumn(ColumnHeaders.FilePath.ToString(), typeof(string));
            pTable.Columns.Add(pColumn);
            
            pColumn = new DataColumn(ColumnHeaders.AvailableRecordTypes.ToString(), typeof(string));
            pTable.Columns.Add(pColumn);

            pColumn = new DataColumn(ColumnHeaders.Remarks.ToString(), typeof(string));
            pTable.Columns.Add(pColumn);


            // Builds a comma-separated list, skipping any name already present in the text. For
            // example, the types X, Y, X give "X,Y,", and the trailing comma is then cut to "X,Y".
            string pRecordTypes = "";
            string pErrorMessage = "";
            foreach (KeyValuePair<FileInfo, List<RecordTypes>> pItem in SelectedFiles)
            {
                pRecordTypes = string.Empty;
                foreach (RecordTypes pRecordType in pItem.Value)
                {
                    if (!pRecordTypes.Contains(pRecordType.ToString()))
                        pRecordTypes += pRecordType.ToString() + ",";
                }
                if(!string.IsNullOrEmpty(pRecordTypes))
                    pRecordTypes = pRecordTypes.Remove(pRecordTypes.LastIndexOf(','));

                pErrorMessage = string.Empty;
                // Errors is keyed by full path. A file with no entry gets an empty Remarks cell.
                if (Errors.ContainsKey(pItem.Key.FullName))
                    pErrorMessage = Errors[pItem.Key.FullName];


                // Values must follow the column order above. Select always starts unchecked.
                pTable.Rows.Add( false, pItem.Key.Name, pItem.Key.FullName, pRecordTypes, pErrorMessage);
            }

            grdFiles.DataSource = pTable;
            gvFiles.BestFitColumns();

        }

        /// <summary>
        /// Create the available columns for the grid.
        /// </summary>
        private void CreateGridColumns()
        {

            //Create disply columns
            CreateColumn(ColumnHeaders.Select, "Select", true);
            CreateColumn(ColumnHeaders.Filename, "Filename", true);
            CreateColumn(ColumnHeaders.FilePath, "FilePath", false);
            CreateColumn(ColumnHeaders.AvailableRecordTypes, "Available Record Types", true);
            CreateColumn(ColumnHeaders.Remarks, "Remarks", true);



        }

        /// <summary>
        /// Binding works through FieldName, so each column matches the DataTable column of the same
        /// enum name.
        /// </summary>
        private GridColumn CreateColumn(ColumnHeaders name,string caption,bool isVisible)
        {
            GridColumn pColumn = gvFiles.Columns.Add();
            pColumn.Name = name.ToString();
            pColumn.Caption = caption;
            pColumn.FieldName = name.ToString();
            // Count already includes the column just added, so the indexes run 1 to 5, which keeps
            // the creation order on screen.
            pColumn.VisibleIndex = gvFiles.Columns.Count;
            pColumn.OptionsColumn.ReadOnly = true;
            pColumn.OptionsColumn.AllowEdit = false;
            // FilePath is hidden but still bound, which lets linkEdit_OpenLink read the full path
            // from the row.
            if (!isVisible)
                pColumn.Visible = false;

            if (name == ColumnHeaders.Select)
            {
                pColumn.OptionsColumn.AllowEdit = true;
                pColumn.OptionsColumn.ReadOnly = false;
                RepositoryItemCheckEdit pCheck = new RepositoryItemCheckEdit();
                pColumn.ColumnEdit = pCheck;
                pCheck.CheckedChanged += new EventHandler(checkEdit_CheckedChanged); 
                

            }
            else if (name == ColumnHeaders.Filename)
            {
                // Filename must be editable, or the hyperlink editor would not receive the click
                // that raises OpenLink.
                pColumn.OptionsColumn.ReadOnly = false;
                pColumn.OptionsColumn.AllowEdit = true;
                RepositoryItemHyperLinkEdit pURL = new RepositoryItemHyperLinkEdit();  
                pColumn.ColumnEdit = pURL;
                pURL.OpenLink += new OpenLinkEventHandler(linkEdit_OpenLink);

            }
                
            return pColumn;
 
        }

        void linkEdit_OpenLink(object sender, OpenLinkEventArgs e)
        {
            // Marks the link as handled so the editor does not run its own action on the filename
            // text. The click is turned into the event instead.
            e.Handled = true;
            int pFocusedRowHandle = gvFiles.FocusedRowHandle;
            // A negative handle means no data row is focused, so there is no path to read.
            if (pFocusedRowHandle < 0)
                return;


            // The grid is bound to a DataTable, so each row object is a DataRowView.
            DataRowView pRowView = gvFiles.GetRow(pFocusedRowHandle) as DataRowView;
            string pFilePath = (string)pRowView[ColumnHeaders.FilePath.ToString()];

            NotifyPQZIPFileOpened(new FileInfo(pFilePath));

        }

        void checkEdit_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void NotifyPQZIPFileOpened(FileInfo openFile)
        {
            // The null check covers the case where nothing has subscribed to the event.
            if (ePQZIPFileOpened != null)
                ePQZIPFileOpened(openFile);
        }

        

    }
}
