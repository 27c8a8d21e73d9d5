/*
 * Shows DevExpress alert popups for incoming notify messages and handles what the user does with
 * them, plus the tray notify icon's menu and restore behaviour. Each popup carries its
 * NotifyMessage in the AlertInfo Tag, and every popup handler reads the message back from there.
 * Acknowledge, snooze and close all update the shared _SnoozedAlerts, _DisplayedAlerts and _Alerts
 * dictionaries, keyed by NotifyMessageID, under _AlertsLock. Snooze start times are taken from
 * _NotificationSW elapsed time, not the wall clock. The notify icon menu is rebuilt on every right
 * mouse down, and ResetMenuButtons marshals its work onto the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraGrid.Columns;

using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.NotificationMessages;
using FENROBEX.Server.Common.Server;
using FENROBEX.Client.Winform.UIElements.Main.Containers;
using NotificationService = FENROBEX.Server.Common.NotificationService;

namespace FENROBEX.Client.Winform {
    public partial class frmMain : DevExpress.XtraBars.Ribbon.RibbonForm {

        //  Custom handlers
        private void CreateAlertControl__thread(NotifyMessage message) {

            //  Create alert control and configure
            AlertControl popup = new AlertControl();
            // The popup closes itself after POPUP_MAX_DISPLAY_INTERVAL. With the pin button hidden
            // it cannot be pinned open, so it leaves only through that delay, the close button or
            // a button handler below.
            popup.AutoFormDelay  = POPUP_MAX_DISPLAY_INTERVAL;
            popup.ShowPinButton  = false;
            popup.ShowCloseButton = true;
            string caption = String.Empty;

            //  Create cmdAck button
            AlertButton cmdAck = new AlertButton();
            // Button Name is the key popup_ButtonClick compares against, so renaming any button
            // here breaks its dispatch there.
            cmdAck.Name    = "cmdAck";
            cmdAck.Style   = AlertButtonStyle.Button;
            cmdAck.Hint    = LanguagePack.Instance.Translate("Popup_Cmd_Acknowledge");
            cmdAck.Image   = Properties.Resources.Check2_16x16;

            //  Create cmdDetails button
            AlertButton cmdDetails = new AlertButton();
            cmdDetails.Name    = "cmdDetails";
            cmdDetails.Style   = AlertButtonStyle.Button;
            cmdDetails.Hint    = LanguagePack.Instance.Translate("Popup_Cmd_Details");
            cmdDetails.Image   = Properties.Resources.message;

            //  Create cmdSnooze button
            AlertButton cmdSnooze = new AlertButton();
            cmdSnooze.Name    = "cmdSnooze";
            cmdSnooze.Style   = AlertButtonStyle.Button;
            cmdSnooze.Hint    = LanguagePack.Instance.Translate("Popup_Cmd_Snooze");
            cmdSnooze.Image   = Properties.Resources.snooze_16x16;

            //  Create cmdAttachment button
            if (message.Attachments.Count > 0) {
                // Added only when the message has attachments. It is added before the ack, details
                // and snooze buttons, so it comes first in the Buttons collection.
                AlertButton cmdAttachment = new AlertButton();
                cmdAttachment.Name    = "cmdAttachment";
                cmdAttachment.Style   = AlertButtonStyle.Button;
                cmdAttachment.Hint    = LanguagePack.Instance.Translate("Popup_Cmd_Attachment");
                cmdAttachment.Image   = Properties.Resources.attachment_16x16;
                popup.Buttons.Add(cmdAttachment);
            }
            // caption starts empty, so a subject of "Disk full" gives the caption " - Disk full".
            caption += " - " + message.Subject;
            // Only the alert text has its HTML tags stripped. The Tag keeps the untouched
            // NotifyMessage, which the details and attachment views use.
            AlertInfo info = new AlertInfo(caption, Globals.ClearHTMLTags(message.Body));
            info.Tag = message;

            //  Add buttons
            popup.Buttons.Add(cmdAck);
            popup.Buttons.Add(cmdDetails);
            popup.Buttons.Add(cmdSnooze);
            // Each popup is a new AlertControl, so these handlers are subscribed once per shown
            // alert.
            popup.AlertClick += popup_AlertClick;
            popup.BeforeFormShow += new AlertFormEventHandler(popup_BeforeFormShow);
            popup.ButtonClick += new AlertButtonClickEventHandler(popup_ButtonClick);
            popup.FormClosing += new AlertFormClosingEventHandler(popup_FormClosing);

            popup.Show(this, info);
        }

        //  Alert popup event definition
        void popup_FormClosing(object sender, AlertFormClosingEventArgs e) {
            //  If form closed before callback triggered we need to make sure we don't show it over and over
            NotifyMessage message = e.AlertForm.Info.Tag as NotifyMessage;
            // 14600 days (about 40 years) acts as a snooze that never runs out, so a closed alert
            // is parked rather than shown again.
            TimeSpan timeout = TimeSpan.FromDays(14600);

            // An existing entry, such as one just written by frm_eSnoozeClicked before the snoozed
            // popup closes, is kept. Dictionary.Add would throw on a duplicate key.
            if (!_SnoozedAlerts.ContainsKey(message.NotifyMessageID)) {

                TimeToSnooze item   = new TimeToSnooze();
                item.SnoozeInterval = timeout;
                // Expiry is measured against _NotificationSW elapsed time, so anything comparing
                // SnoozeStart must use the same stopwatch.
                item.SnoozeStart    = _NotificationSW.Elapsed;

                lock(_AlertsLock) {
                    // Both dictionaries change inside one lock so readers holding _AlertsLock
                    // never see the alert as both snoozed and displayed.
                    _SnoozedAlerts.Add(message.NotifyMessageID, item);
                    _DisplayedAlerts.Remove(message.NotifyMessageID);
                }
            }
        }

        //  Alert popup event definition
        void popup_BeforeFormShow(object sender, AlertFormEventArgs e) {
            // Left padding 9, top TEXT_MARGIN, right and bottom 3.
            e.AlertForm.Padding = new Padding(9, TEXT_MARGIN, 3, 3);
        }

        //  Alert popup event definition
        void popup_ButtonClick(object sender, AlertButtonClickEventArgs e) {
            // The empty catch at the end swallows any exception from these branches. A failure
            // leaves the popup open and shows no message.
            try {
                NotifyMessage message = e.Info.Tag as NotifyMessage;

                //  Cleanup by closing the alert on any button click
                if (e.ButtonName == "cmdAck") {

                    //  Persist ACK'ed time back to server objects
                    DateTime now = System.DateTime.Now;
                    DateTime utc = Globals.FromLocalTimeToUTC(now);

                    // If the repository has no server with this physical name, the alert is closed
                    // with no acknowledgement recorded.
                    Utils.SolsaVelServerRecord server = Utils.FENROBEXRepository.Instance.GetServer(message.ServerPhysicalName);
                    if (server == null) {
                        e.AlertForm.Close();
                        return;
                    }

                    // Every recipient on the message is stamped with the same UTC time. The loop
                    // returns at the first failure, so earlier recipients may already be
                    // acknowledged while later ones are not, and the popup stays open.
                    foreach (NotificationService.Recipient reg in message.Recipients) {

                        //  Authenticate and validate permissions if security enabled
                        if (server.IsSecurityEnabled) {
                            //  Validate component alert access - at least operate
                            if (!AuthenticateUserAndAuthrizeAction(server, message.PhysicalName, ServerOperation.AlertAccessOperate)) {
                                // A refused authorization returns without closing the popup or
                                // showing a message.
                                return;
                            }
                        }

                        // UpdateRecipientAck returning false is reported to the user as
                        // insufficient access rights.
                        if (!server.UpdateRecipientAck(message.NotifyMessageID, reg.RecipientID, utc)) {
                            MessageBox.Show(this, LanguagePack.Instance.Translate("Server_InsufficientAccessRightsMsg"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }

                    //  Synch client
                    server.RefreshNotifications(null, null, NotifyMessage.MessageType.Active, false);

                    //  Remove alert from current display buffers
                    lock(_AlertsLock) {
                        // Acknowledgement removes the alert from both buffers. Snooze and close
                        // only remove it from _DisplayedAlerts and park it in _SnoozedAlerts.
                        _DisplayedAlerts.Remove(message.NotifyMessageID);
                        _Alerts.Remove(message.NotifyMessageID);
                    }

                    //  Close alert
                    e.AlertForm.Close();
                }
                else if (e.ButtonName == "cmdDetails") {

                    // Details does nothing when the alert text is empty or whitespace.
                    // popup_AlertClick applies the same check.
                    if (String.IsNullOrEmpty(e.AlertForm.Info.Text.Trim()))
                        return;

                    //  Display message
                    UIElements.Main.frmMessageData frm = new UIElements.Main.frmMessageData();
                    // The message shown comes from the popup's Tag, not from the local variable
                    // above, though both read the same Tag.
                    frm.Message  = e.AlertForm.Info.Tag as NotifyMessage;
                    frm.StartPosition = FormStartPosition.CenterScreen;
                    frm.ShowDialog(this);
                }
                else if (e.ButtonName == "cmdSnooze") {

                    // Choosing a period raises eSnoozeClicked, and frm_eSnoozeClicked records the
                    // snooze. The popup closes only if the dialog was not cancelled, and that
                    // close then runs popup_FormClosing, which finds the entry already present and
                    // leaves it.
                    frmSnoozeSelect frm = new frmSnoozeSelect();
                    frm.MessageID       = message.NotifyMessageID;
                    frm.eSnoozeClicked += new frmSnoozeSelect.NotifySnoozeClicked__delegate(frm_eSnoozeClicked);
                    frm.StartPosition   = FormStartPosition.CenterScreen;
                    frm.ShowDialog();

                    //  Close popup if snooze completed
                    if (!frm.IsCancelled)
                        e.AlertForm.Close();
                }
                else if (e.ButtonName == "cmdAttachment") {

                    // Removes any LookUpEdit controls from the alert form before the dropdown is
                    // opened. The layout suspend and resume apply to the main form.
                    SuspendLayout();


                    try {
                        foreach (Control ctrl in e.AlertForm.Controls) {
                            if (ctrl is DevExpress.XtraEditors.LookUpEdit) {
                                e.AlertForm.Controls.Remove(ctrl);
                            }
                        }
                    }
                    finally {
                        ResumeLayout();
                    }

                    // Each attachment becomes one row: "key" is the attachment name and "data"
                    // repeats the message ID. For example, attachments a.txt and b.log on message
                    // 42 give the rows (a.txt, 42) and (b.log, 42).
                    DataTable dataSource = new DataTable();
                    DataColumn column = new DataColumn("key", typeof(string));
                    dataSource.Columns.Add(column);
                    column = new DataColumn("data", typeof(int));
                    dataSource.Columns.Add(column);

                    foreach (NotificationService.Attachment att in message.Attachments) {
                        dataSource.Rows.Add(new object[] { att.Name, message.NotifyMessageID });
                    }

                    UIElements.Main.frmAttachmentsDropDown frm = new UIElements.Main.frmAttachmentsDropDown();
                    // The dropdown closes itself when it loses focus, through frm_Deactivate.
                    frm.Deactivate += frm_Deactivate;
                    frm.Table = dataSource;
                    frm.ServerPhysicalName = message.ServerPhysicalName;

                    // Places the dropdown directly under the alert, matching its width.
                    // ParentPopup links it back to the alert form.
                    frm.Location = new Point(e.AlertForm.Location.X, e.AlertForm.Location.Y + e.AlertForm.Height);
                    frm.Width = e.AlertForm.Width;
                    frm.ParentPopup = e.AlertForm;
                    frm.Show();
                }
            }
            catch { }
        }

        void frm_Deactivate(object sender, EventArgs e) {
            UIElements.Main.frmAttachmentsDropDown frm = sender as UIElements.Main.frmAttachmentsDropDown;
            // Closes only when the dropdown reports itself as displayed. Otherwise a Deactivate
            // event leaves it alone.
            if (frm.IsDisplayed ) {
                frm.Close();
            }
        }

        //  Snooze event trigger
        private void frm_eSnoozeClicked(int messageID, ucSnoozeSelect.SnoozePeriod period) {
            // The SnoozePeriod value is passed as an int index. For example, index 2 maps to 30
            // minutes.
            TimeSpan timeout = ConvertSnoozeValuesToTimeSpan((int)period);

            // Uses the same guard as popup_FormClosing: a message that already has a snooze entry
            // keeps its first interval.
            if (!_SnoozedAlerts.ContainsKey(messageID)) {

                TimeToSnooze item   = new TimeToSnooze();
                item.SnoozeInterval = timeout;
                // Uses the same stopwatch base as popup_FormClosing, so both kinds of entry expire
                // on one clock.
                item.SnoozeStart    = _NotificationSW.Elapsed;

                lock(_AlertsLock) {
                    _SnoozedAlerts.Add(messageID, item);
                    _DisplayedAlerts.Remove(messageID);
                }
            }
        }

        //  If the show details button is enabled, allow the popup to be clicked
        private void popup_AlertClick(object sender, AlertClickEventArgs e) {

            //  Check that the associated text is not empty before displaying the popup
            if (String.IsNullOrEmpty(e.AlertForm.Info.Text.Trim()))
                return;

            //  Cast popup form to message object
            NotifyMessage message = e.AlertForm.Info.Tag as NotifyMessage;

            //  Display message
            UIElements.Main.frmMessageData frm = new UIElements.Main.frmMessageData();
            // Clicking the popup body opens the same details dialog as the cmdDetails button.
            frm.Message       = message;
            frm.StartPosition = FormStartPosition.CenterScreen;
            frm.ShowDialog(this);
        }

        //  Convert snooze values to notification timeout
        private TimeSpan ConvertSnoozeValuesToTimeSpan(int index) {

            // A new TimeSpan is zero, so an index outside 0 to 6 returns TimeSpan.Zero. For
            // example, index 3 gives one hour and index 7 gives zero.
            TimeSpan timeout = new TimeSpan();

            switch (index) {
                case 0: {
                    timeout = TimeSpan.FromMinutes(5);
                    break;
                }
                case 1: {
                    timeout = TimeSpan.FromMinutes(15);
                    break;
                }
                case 2: {
                    timeout = TimeSpan.FromMinutes(30);
                    break;
                }
                case 3: {
                    timeout = TimeSpan.FromHours(1);
                    break;
                }
                case 4: {
                    timeout = TimeSpan.FromHours(4);
                    break;
                }
                case 5: {
                    timeout = TimeSpan.FromHours(8);
                    break;
                }
                case 6: {
                    timeout = TimeSpan.FromHours(12);
                    break;
                }
                default:
                    break;
            }
            return timeout;
        }

        //  Restore normal size of window if minimized
        private void RestoreWindowSize() {

            //  Restore previous size of parent form
            if (this.WindowState == FormWindowState.Minimized) {
                // Only Normal and Maximized are restored. Any other _LastWindowState leaves the
                // window minimized, and the button updates below still run.
                switch (_LastWindowState) {
                    case FormWindowState.Normal:
                        this.WindowState = FormWindowState.Normal;
                        break;
                    case FormWindowState.Maximized:
                        this.WindowState = FormWindowState.Maximized;
                        break;
                }
                // Brings the main panel forward and syncs the ribbon toggle buttons with the
                // tree's current view. The map button is cleared in both known views, and other
                // views change nothing here.
                if (treeContainer.CurrentTreeListView == UIElements.Main.TreeList.ucMainTreeList.TreeListView.NodesAndSitesView) {
                    pnlFormFill.BringToFront();
                    barButtonItemNodesAndSites.Down = true;
                    barButtonItemTasks.Down = false;
                    barButtonItemMap.Down   = false;
                }
                else if (treeContainer.CurrentTreeListView == UIElements.Main.TreeList.ucMainTreeList.TreeListView.JobsView) {
                    pnlFormFill.BringToFront();
                    barButtonItemNodesAndSites.Down = false;
                    barButtonItemTasks.Down = true;
                    barButtonItemMap.Down = false;
                }
            }
        }

        //  Build notify icon context menu
        private void CreateNotifyIconContextMenu() {

            //  Temporary contextmenuitem
            ToolStripMenuItem tsmi  = null;
            // The menu is cleared and rebuilt each time, so items never pile up across openings.
            ToolStripSeparator tss = null;

            //  Clean old items collection
            cmStripNotifyIcon.Items.Clear();

            //  Restore item
            tsmi = new ToolStripMenuItem (LanguagePack.Instance.Translate("Restore"), null, tsmiRestore_Click);
            cmStripNotifyIcon.Items.Add(tsmi);

            // Restore is enabled only while the window is minimized, because RestoreWindowSize
            // acts only in that state.
            if (this.WindowState != FormWindowState.Minimized) {
                tsmi.Enabled = false;
            }
            else {
                tsmi.Enabled = true;
            }

            //  Separator
            tss  = new ToolStripSeparator ();
            cmStripNotifyIcon.Items.Add(tss);

            //  Exit item
            tsmi  = new ToolStripMenuItem (LanguagePack.Instance.Translate("Exit"), null, tsmiExit_Click);
            // Exit closes the form directly, unlike closing from the window's own close box.
            cmStripNotifyIcon.Items.Add(tsmi);
        }

        //  Context menu item clicked
        private void tsmiRestore_Click(object sender, EventArgs e) {
            //  Restore size and make tree visible
            RestoreWindowSize();

            // After restoring, the tree is refreshed and then invalidated so it repaints at its
            // restored size.
            HardRefreshTreeList();
            //  Ensure visible properly
            this.treeContainer.Invalidate();
        }

        //  Context menu item clicked
        private void tsmiExit_Click(object sender, EventArgs e) {
            //  Forcably close the parent form - if user clicks to close icon the form will hide
            this.Close();
        }

        //  Fire before contextmenustrip opens
        private void cmStripNotifyIcon_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                // The menu is rebuilt on right mouse down, before it opens, so the Restore item's
                // enabled state matches the window state at that moment.
                CreateNotifyIconContextMenu();
            }
        }

        //  Double click to restore window
        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e) {
            //  Restore window
            RestoreWindowSize();

            // Uses the same restore, refresh and repaint sequence as the Restore menu item.
            HardRefreshTreeList();
            //  Ensure visible properly
            this.treeContainer.Invalidate();
        }

        //  ReCreate Menu Buttons
        private void ResetMenuButtons(UIElements.Main.TreeList.ucMainTreeList.TreeListView view, List<object> SelectedComponents) {
            // Called from non-UI threads. Invoke runs ResetMenuButtons__thread on the UI thread
            // synchronously, so the caller waits until the buttons are rebuilt.
            if (this.InvokeRequired) {
                base.Invoke(new ResetMenuButtons__delegate(ResetMenuButtons__thread), new object[] { view, SelectedComponents });
                return;
            }
            ResetMenuButtons__thread(view, SelectedComponents);
        }
    }
}
