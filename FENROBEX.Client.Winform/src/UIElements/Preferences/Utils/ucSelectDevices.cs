/*
 * Lists the devices found on the network in a grid and turns the user's row selection into the
 * base class's SelectedItem. OnUILoadLanguage sets the translated title and then calls
 * NotifyLoadStarted. OnGetData asks the repository for devices with a five-second timeout and
 * returns null on any error. OnUILoadData casts that result back to a device list and shows one of
 * three things: a red error, a gray "none found" message, or a table of IP address, description
 * and hex serial number sorted numerically by IP. It then calls NotifyLoadFinished and restores
 * the cursor. Click, key release and double-click all read the grid through GetSelectedDevice, and
 * a double-click also sets CloseParent.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid;

namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
    public partial class ucSelectDevices : FENROBEX.Client.Winform.UIElements.Preferences.Utils.ucSelectBase
    {
        #region Members

        private bool _UseManagerProxy;
        /// <summary>
        /// Defaults to true in the constructor. It reaches the grid only in OnLoad, so a change
        /// made after the control has loaded does not alter the grid's selection mode.
        /// </summary>
        private bool _EnableMultiSelection;

        #endregion

        #region Properties

        public bool UseManagerProxy
        {
            get { return _UseManagerProxy; }
            set { _UseManagerProxy = value; }
        }

        public bool EnableMultiSelection
        {
            get
            {
                return _EnableMultiSelection;
            }
            set
            {
                _EnableMultiSelection = value;
            }
        }

        #endregion

        public ucSelectDevices()
        {
            InitializeComponent();
            _UseManagerProxy = false;
            _EnableMultiSelection = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            // This copies the flag over the MultiSelect value set in InitializeComponent.
            gvDevicesList.OptionsSelection.MultiSelect = _EnableMultiSelection;
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();

            lblDescription.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("General_SelectDevices_TitleDescription");
            
            // Called after the title is translated, so the label text is in place before loading
            // starts.
            NotifyLoadStarted();
        }

        protected override void OnUIBeforeGetData(Progress Progress, params object[] Parameters)
        {
            UpdateMouseIcon(System.Windows.Forms.Cursors.WaitCursor);

            // This temporary text stays until OnUILoadData puts the title back.
            lblDescription.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("General_SelectDevices_SearchingDescription");
        }

        protected override object OnGetData(Progress Progress, params object[] Parameters)
        {
            try
            {
                // The search waits up to five seconds. Any exception is logged and turned into
                // null, which OnUILoadData shows as the red error message.
                return FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.FindDevices(TimeSpan.FromSeconds(5));
            }
            catch
            {
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Error while searching for available devices.", "system");
                return null;
            }
        }

        protected override void OnUILoadData(Progress Progress, object DataObj, params object[] Parameters)
        {
            // The "as" cast gives null both for a null result and for data of any other type, and
            // both cases take the error branch.
            List<FENROBEX.Server.Common.Network.Device.DeviceInfo> DevicesAvailableList = DataObj as List<FENROBEX.Server.Common.Network.Device.DeviceInfo>;

            // Replaces the "searching" text set in OnUIBeforeGetData.
            lblDescription.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("General_SelectDevices_TitleDescription");

            if (DevicesAvailableList == null)
            {
                lblMessage.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("General_SelectDevices_ErrorLocatingDevices");
                lblMessage.Appearance.ForeColor = System.Drawing.Color.Red;
                lblMessage.Visible = true;
                grdDevicesList.Visible = false;
            }
            else if (DevicesAvailableList.Count == 0)
            {
                // An empty list is shown in gray as a normal outcome, unlike the red null case.
                lblMessage.Text = FENROBEX.Server.Common.LanguagePack.Instance.Translate("General_SelectDevices_NoDevicesFound");
                lblMessage.Appearance.ForeColor = System.Drawing.Color.Gray;
                lblMessage.Visible = true;
                grdDevicesList.Visible = false;
            }
            else
            {
                // Bind the available devices
                DataTable DevicesDataTable = new DataTable();
                DevicesDataTable.BeginInit();

                // The column names "IPAddress" and "Description" are the keys GetSelectedDevice
                // reads back. IPAddress is added first, so it is grid column 0, which gets the
                // custom sort below.
                DataColumn ipAddressColumn = new DataColumn("IPAddress", typeof(System.String));
                ipAddressColumn.Caption = FENROBEX.Server.Common.LanguagePack.Instance.Translate("General_SelectDevices_Column_IPAddress");
                DevicesDataTable.Columns.Add(ipAddressColumn);

                DataColumn descriptionColumn = new DataColumn("Description", typeof(System.String));
                descriptionColumn.Caption = FENROBEX.Server.Common.LanguagePack.Instance.Translate("General_SelectDevices_Column_Description");
                DevicesDataTable.Columns.Add(descriptionColumn);

                DataColumn serialNumberColumn = new DataColumn("SerialNumber", typeof(System.String));
                serialNumberColumn.Caption = FENROBEX.Server.Common.LanguagePack.Instance.Translate("General_SelectDevices_Column_SerialNumber");
                DevicesDataTable.Columns.Add(serialNumberColumn);

                DevicesDataTable.EndInit();

                DataRow deviceDataRow;
                foreach (FENROBEX.Server.Common.Network.Device.DeviceInfo device in DevicesAvailableList)
                {
                    deviceDataRow = DevicesDataTable.NewRow();

                    deviceDataRow.BeginEdit();

                    deviceDataRow["IPAddress"] = device.IPAddress;
                    deviceDataRow["Description"] = device.Description;

                    // Each serial byte becomes two upper-case hex digits followed by a space. For
                    // example, bytes {0x0A, 0xFF} become "0A FF " with a trailing space.
                    byte[] serialNumber = device.SerialNumber;
                    StringBuilder serialNumberStr = new StringBuilder();
                    for (int i = 0; i < serialNumber.Length; i++)
                    {
                        serialNumberStr.Append(serialNumber[i].ToString("X2"));
                        serialNumberStr.Append(' ');
                    }
                    deviceDataRow["SerialNumber"] = serialNumberStr.ToString();

                    deviceDataRow.EndEdit();

                    DevicesDataTable.Rows.Add(deviceDataRow);
                }

                DataView view = DevicesDataTable.DefaultView;
                view.Sort = "IPAddress";
                grdDevicesList.DataSource = view;

                grdDevicesList.Visible = true;
                lblMessage.Visible = false;

                // The focused-row highlight stays off until the user clicks or presses a key;
                // those handlers turn it back on.
                gvDevicesList.OptionsSelection.EnableAppearanceFocusedRow = false;
                // Set a custom sorting method for the first column (IP Address)
                gvDevicesList.Columns[0].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
                // With SortMode set to Custom, the grid raises CustomColumnSort for this column
                // and uses the result from View_CustomColumnSort.
                gvDevicesList.Columns[0].SortMode = ColumnSortMode.Custom;
                gvDevicesList.Columns[0].View.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(View_CustomColumnSort);
                gvDevicesList.RefreshData();
            }

            // Notify that the data was loaded
            NotifyLoadFinished();

            // Restore default cursor
            UpdateMouseIcon(System.Windows.Forms.Cursors.Default);
        }

        /// <summary>
        /// Returns a dictionary that has as key the currently selected IP Address 
        /// and as value the description of the device that is currently selected
        /// or null if the list is empty
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetSelectedDevice()
        {
            // Returns null for an empty grid and an empty dictionary when no row is selected. A
            // single selection gives one IP-to-description entry. Several selected rows give their
            // entries plus an extra entry with an empty key and empty value. Two selected rows
            // with the same IP make Dictionary.Add throw.
            Dictionary<string, string> val = new Dictionary<string,string>();

            if (grdDevicesList.Views[0].RowCount == 0)
                return null;

            int[] rows = gvDevicesList.GetSelectedRows();

            if (rows.Length == 1)
            {
                for (int i = 0; i < rows.Length; i++)
                {
                    val.Add(gvDevicesList.GetRowCellValue(rows[i], "IPAddress").ToString(), gvDevicesList.GetRowCellValue(rows[i], "Description").ToString());
                }
            }
            else if (rows.Length > 1)
            {
                for (int i = 0; i < rows.Length; i++)
                {
                    val.Add(gvDevicesList.GetRowCellValue(rows[i], "IPAddress").ToString(), gvDevicesList.GetRowCellValue(rows[i], "Description").ToString());
                }
                val.Add(string.Empty, string.Empty);
            }

            return val;
        }

        /// <summary>
        /// Compares two IP Address and returns x-y, if x 
        /// is higher than y in the hierarchic order of the
        /// IP Address
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private int Sort(object x, object y)
        {
            try
            {
                string[] left = x.ToString().Split(new char[] { '.' });
                string[] right = y.ToString().Split(new char[] { '.' });

                int xVal;
                int yVal;

                xVal = int.Parse(left[0]);
                yVal = int.Parse(right[0]);

                if (xVal != yVal)
                    return xVal - yVal;

                xVal = int.Parse(left[1]);
                yVal = int.Parse(right[1]);

                if (xVal != yVal)
                    return xVal - yVal;

                xVal = int.Parse(left[2]);
                yVal = int.Parse(right[2]);

                if (xVal != yVal)
                    return xVal - yVal;

                xVal = int.Parse(left[3]);
                yVal = int.Parse(right[3]);

                if (xVal != yVal)
                    return xVal - yVal;
            }
            catch
            {
                ;
            }

            return 0;
        }

        private class IPAdressComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                try
                {
                    string[] left = x.ToString().Split(new char[] { '.' });
                    string[] right = y.ToString().Split(new char[] { '.' });

                    int xVal;
                    int yVal;

                    xVal = int.Parse(left[0]);
                    yVal = int.Parse(right[0]);

                    if (xVal != yVal)
                        return xVal - yVal;

                    xVal = int.Parse(left[1]);
                    yVal = int.Parse(right[1]);

                    if (xVal != yVal)
                        return xVal - yVal;

                    xVal = int.Parse(left[2]);
                    yVal = int.Parse(right[2]);

                    if (xVal != yVal)
                        return xVal - yVal;

                    xVal = int.Parse(left[3]);
                    yVal = int.Parse(right[3]);

                    if (xVal != yVal)
                        return xVal - yVal;

                    return 0;
                }
                catch
                {
                    return 0;
                }
            }
        }

        #region Event Handlers

        /// <summary>
        /// Keyboard navigation changes the selection, so SelectedItem is recomputed on each key
        /// release. An empty selection is reported as null.
        /// </summary>
        private void grdDevicesList_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            gvDevicesList.OptionsSelection.EnableAppearanceFocusedRow = true;

            Dictionary<string, string> newSelectedItem = GetSelectedDevice();
            if ((newSelectedItem == null) || (newSelectedItem.Count == 0))
                newSelectedItem = null;

            SelectedItem = newSelectedItem;
        }

        private void View_CustomColumnSort(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs e)
        {
            // Handled must be true, or the grid ignores Result and falls back to its own
            // comparison.
            e.Handled = true;

            e.Result = Sort(e.Value1, e.Value2);
        }

        /// <summary>
        /// Wired to the grid's Click event. An empty selection becomes null before it is stored in
        /// SelectedItem.
        /// </summary>
        private void grdDevicesList_AfterRowActivate(object sender, EventArgs e)
        {
            Dictionary<string, string> newSelectedItem = GetSelectedDevice();
            if ((newSelectedItem == null) || (newSelectedItem.Count == 0))
                newSelectedItem = null;

            SelectedItem = newSelectedItem;

            gvDevicesList.OptionsSelection.EnableAppearanceFocusedRow = true;
        }

        private void grdDevicesList_BeforeRowDeactivate(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SelectedItem = null;
        }

        private void grdDevicesList_DoubleClick(object sender, EventArgs e)
        {
            // Unlike the click and key handlers, an empty dictionary is passed on as-is rather
            // than turned into null. CloseParent is then set so the hosting dialog can close.
            SelectedItem = GetSelectedDevice();
            CloseParent = true;
        }


        #endregion
    }
}
