/*
 * Shows a grid of PQZIP files filtered by processing status and capped at a result count, and lets
 * a parent form trigger reloads and deletions. On load it fills the status lookup from a small
 * key/text table and sets defaults. It then pushes the node record, result limit and filter into
 * the grid before asking the grid to load. The search button and the public LoadData follow the
 * same push-then-load order. Grid events flow back: finished loading updates the record count
 * label, and selection changes are forwarded to the parent through eSelectionChanged.
 */
using System;
using System.ComponentModel;
using System.Data;
using DevExpress.XtraEditors;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Logger;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucPQZIPViewer : ucBase
    {
        /// <summary>
        /// The grid receives this record only in InitGridData, so setting the property takes effect
        /// on the next load or search, not at once.
        /// </summary>
        private SolsaVelNodeRecord _FENROBEXNodeComponent;
        public SolsaVelNodeRecord FENROBEXNodeComponent { get { return _FENROBEXNodeComponent; } set { _FENROBEXNodeComponent = value; } }

        public delegate void NotifySelectionChanged__delegate(bool isAnySelected);
        public event NotifySelectionChanged__delegate eSelectionChanged;

        /// <summary>
        /// Used as the starting spin box text and as the fallback when that text cannot be parsed.
        /// </summary>
        private const int DEFAULT_TOTAL_RESULTS = 100;

        /// <summary>
        /// These numbers are the int keys stored in the status lookup's "key" column, and
        /// InitGridData casts the selected key back to this enum, so they must match the rows built
        /// in InitPQZIPViewer.
        /// </summary>
        public enum Filter
        {
            All = 0,
            Processed = 1,
            Unprocessed = 2
        }

        public ucPQZIPViewer()
        {
            this.InitializeComponent();

            // Wired after InitializeComponent, because grdPQZIPFiles exists only once that has
            // run.
            this.grdPQZIPFiles.eFileLoadingFinished += new ucMultiProgressPQZIPFiles.NotifyFileLoadingFinished__delegate(grdPQZIPFiles_eFileLoadingFinished);
            this.grdPQZIPFiles.eSelectionChanged += new ucMultiProgressPQZIPFiles.NotifySelectionChanged__delegate(grdPQZIPFiles_eSelectionChanged);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.lblTotalRecords.Visible = false;
            this.lblNumOfRecords.Visible = false;

            this.txtTotalResults.Text = DEFAULT_TOTAL_RESULTS.ToString();
            // Stored as a boxed int so it matches the int "key" column and the enum cast in
            // InitGridData.
            this.cboStatus.EditValue = (int)Filter.All;

            this.InitPQZIPViewer();

            // Shows the grid's count before loading; grdPQZIPFiles_eFileLoadingFinished replaces
            // it once loading ends.
            this.lblNumOfRecords.Text = this.grdPQZIPFiles.TotalRecordsLoaded.ToString();

            this.lblTotalRecords.Visible = true;
            this.lblNumOfRecords.Visible = true;

            this.InitGridData();
            this.grdPQZIPFiles.LoadData();
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();

            this.grpFilter.Text = LanguageManager.Translate("PQZIPViewer_Grp_Text");

            this.lblFilterSelection.Text = LanguageManager.Translate("PQZIPViewer_FilterSelection") + ":";
            this.lblTotalResults.Text = LanguageManager.Translate("PQZIPViewer_TotalResults") + ":";
            this.lblTotalRecords.Text = LanguageManager.Translate("PQZIPViewer_TotalRecords") + ":";

            this.cmdSearch.Text = LanguageManager.Translate("PQZIPViewer_Button_Search");

            this.grdPQZIPFiles.LoadLanguage();
        }

        public void LoadData()
        {
            this.InitGridData();
            this.grdPQZIPFiles.LoadData();
        }

        public void DeletePQZIPFiles()
        {
            this.grdPQZIPFiles.DeletePQZIPFiles();
        }

        private void InitPQZIPViewer()
        {
            DataTable dt = new DataTable();
            DataColumn dc;

            dc = new DataColumn("key", typeof(int));
            dt.Columns.Add(dc);

            dc = new DataColumn("text", typeof(string));
            dt.Columns.Add(dc);

            // Row order sets the lookup's display order, and the three rows give QueryPopUp a
            // drop-down height of 3.
            dt.Rows.Add((int)Filter.All, LanguageManager.Translate("PQZIPViewer_Filter_All"));
            dt.Rows.Add((int)Filter.Processed, LanguageManager.Translate("PQZIPViewer_Filter_Processed"));
            dt.Rows.Add((int)Filter.Unprocessed, LanguageManager.Translate("PQZIPViewer_Filter_Unprocessed"));

            this.cboStatus.Properties.DataSource = dt;
            this.cboStatus.Properties.DisplayMember = "text";
            this.cboStatus.Properties.ValueMember = "key";
        }

        private void InitGridData()
        {
            this.grdPQZIPFiles.FENROBEXNodeComponent = this._FENROBEXNodeComponent;
            // The default is used if the spin box text is empty or not a whole number; the mask
            // limits input to at most nine digits, which always fits in an int.
            int totalResults;
            if (!int.TryParse(this.txtTotalResults.Text, out totalResults)) totalResults = DEFAULT_TOTAL_RESULTS;
            this.grdPQZIPFiles.TotalResults = totalResults;

            // A null EditValue, which shows as blank because NullText is empty, falls back to All.
            if (this.cboStatus.EditValue == null)
            {
                this.grdPQZIPFiles.PQZIPFilter = Filter.All;
            }
            else
            {
                // The boxed int from the "key" column unboxes directly to the enum, since Filter
                // is int-based.
                this.grdPQZIPFiles.PQZIPFilter = (Filter)this.cboStatus.EditValue;
            }
        }

        private void grdPQZIPFiles_eSelectionChanged(bool isAnySelected)
        {
            this.NotifySelectionChanged(isAnySelected);
        }

        private void grdPQZIPFiles_eFileLoadingFinished(int totalFiles)
        {
            this.lblNumOfRecords.Text = totalFiles.ToString();
        }

        private void cmdSearch_Click(object sender, EventArgs e)
        {
            this.InitGridData();
            this.grdPQZIPFiles.LoadData();
        }

        private void cboStatus_QueryPopUp(object sender, CancelEventArgs e)
        {
            LookUpEdit lu = sender as LookUpEdit;
            if (lu.Properties.DataSource as DataTable == null) return;
            // The designer sets DropDownRows to 1, so each popup resizes it to the row count; for
            // example, 3 rows gives a 3-row list without scrolling.
            lu.Properties.DropDownRows = ((DataTable)lu.Properties.DataSource).Rows.Count;
        }

        //Notify events for parent form
        private void NotifySelectionChanged(bool isAnySelected)
        {
            // With no subscriber, the selection change is silently dropped.
            if (this.eSelectionChanged != null)
            {
                this.eSelectionChanged(isAnySelected);
            }
        }
    }
}
