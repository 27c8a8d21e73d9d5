/*
 * Supplies one tree-list column that shows either a component's IP address or a status message,
 * and builds that column's right-click menu. OnGetStatusForCell looks the component up in
 * FENROBEXRepository and works through a fixed priority of manager, server and record states. It
 * returns a short code string and fills the display text, tooltip and style. Codes such as
 * "INITIALIZING" and "NOIP" that it returns are the same strings OnCreateContextMenu checks in
 * cellValue to hide or disable items. The menu click handlers only forward an operation identifier
 * through NotifyContextMenuItemActivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common;
using System.Windows.Forms;
using static FENROBEX.Client.Winform.Utils.TreeObject;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Logger;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Proxy;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    /// <summary>
    /// Column that maps a component record to an address or status cell, and offers open-in and IP
    /// setup actions for device rows.
    /// </summary>
    public class IPAddressColumn : ColumnBase
    {
        public IPAddressColumn()
            : base()
        {
        }
        /// <summary>
        /// The header text comes from the language pack, so it follows the active translation.
        /// </summary>
        protected override String OnLoadLanguage()
        {
            return LanguagePack.Instance.Translate("TreeList_Column_FileFetcher_DeviceIP");
        }

        /// <summary>
        /// Adds items only when all of these hold: the selection is non-empty and of one kind, the
        /// first row is not a server or site, the component is in the repository, the cell is not
        /// initializing, and no upgrade is required. It then appends an "Open in..." submenu, a
        /// separator and an IP setup item, disabling them by selection count and state.
        /// </summary>
        protected override void OnCreateContextMenu(ContextMenuStrip contextMenu, ucMainTreeList.TreeListView treeView, string ServerPhysicalName, List<Object> selectedObjects, bool isListHomogenous, bool isListHasSingleRoot, bool isObjectParent, string cellValue, Object statusValue, bool isUpgradeRequired, bool isLockOpen)
        {
            ToolStripMenuItem m;
            ToolStripSeparator t;
            // Set when several rows of the same kind are selected; items are still added but
            // disabled, since the actions act on a single device.
            bool multipleItems = false;
            bool heterogeneousItems = false;
            int index = 0;

            if (selectedObjects != null && selectedObjects.Count > 0)
            {

                // A mixed selection gets no items from this column at all, while a uniform
                // multi-selection only greys the items out.
                if (selectedObjects.Count > 1)
                {
                    if (isListHomogenous)
                        multipleItems = true;
                    else
                        heterogeneousItems = true;
                }
                if (heterogeneousItems)
                {
                    return;
                }

                else
                {
                    #region Create context menu for components

                    // The first selected object is read as a tree node, and its Tag holds the
                    // TreeNodeType used to tell server and site rows from component rows.
                    DevExpress.XtraTreeList.Nodes.TreeListNode parent = selectedObjects[0] as DevExpress.XtraTreeList.Nodes.TreeListNode;

                    // Server and site rows get no menu from this column.
                    if (parent != null && ((TreeNodeType)parent.Tag == TreeNodeType.FENROBEXServer ||
                        (TreeNodeType)parent.Tag == TreeNodeType.FENROBEXSite))
                    {
                        return;
                    }

                    // The component name is read from the row's ComponentPhysicalName column and,
                    // together with ServerPhysicalName, forms the repository lookup key.
                    string ComponentPhysicalName = (string)parent.GetValue(ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());

                    SolsaVelRecord nodeRecord;

                    // A component missing from the repository yields no menu, the same as the
                    // blank cell OnGetStatusForCell shows for it.
                    if (FENROBEXRepository.Instance.TryGetComponent(ServerPhysicalName, ComponentPhysicalName, out nodeRecord) == false)
                    {
                        return;
                    }

                    // Only node records carry a ChannelType parameter; for any other record the
                    // cast gives null and DatabaseOffline stays false.
                    SolsaVelNodeRecord nodeRecord2 = nodeRecord as SolsaVelNodeRecord;

                    bool DatabaseOffline = false;
                    if (nodeRecord2 != null && nodeRecord2[NodeParameter.ChannelType] != null && nodeRecord2[NodeParameter.ChannelType].ToString() == "DatabaseOffline")
                        DatabaseOffline = true;

                    // "INITIALIZING" is the code OnGetStatusForCell returns while data is still
                    // loading, so no actions are offered until it settles.
                    if (cellValue == "INITIALIZING")
                    {
                        return;
                    }
                    // When an upgrade is required, the method adds nothing and the menu stays as
                    // the caller built it.
                    if (isUpgradeRequired == false)
                    {
                        ToolStripMenuItem tsmiOpenIE
                          = new ToolStripMenuItem
                              (LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FileFetcherDeviceIP_OpenInIExplorer"), null,
                              new EventHandler(tsmiOpenIExplorer_Click));

                        ToolStripMenuItem tsmiOpenInFTP
                          = new ToolStripMenuItem
                              (LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FileFetcherDeviceIP_OpenInFTP"), null,
                              new EventHandler(tsmiOpenInFTP_Click));

                        // The browser and FTP entries are grouped under one "Open in..." parent,
                        // so enabling or disabling the parent covers both.
                        m = new ToolStripMenuItem
                              (LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_OpenIn") + "...", null,
                              new ToolStripItem[]{ 
                                        tsmiOpenIE,tsmiOpenInFTP
                          });
                        //group menu items 
                        if (contextMenu.Items.Contains(m) == false)
                        {
                            // Add returns the position of the new item, which index keeps so the
                            // item can be disabled just below.
                            index = contextMenu.Items.Add(m);
                        }
                        // "NOIP" is the code returned when the node has no address, so there is
                        // nothing to open; a multi-selection disables the submenu too.
                        if (cellValue == "NOIP")
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (multipleItems)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        // The separator sits between the open actions and IP setup.
                        t = new ToolStripSeparator();
                        contextMenu.Items.Add(t);

                        //Add IPSetup on top of the Component.FileFetcher.IPAddressColumn
                        m = new ToolStripMenuItem
                                 (LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FileFetcherDeviceIP_IPSetup"), null,
                                 new EventHandler(tsmiOpenIPSetup_Click));

                        if (contextMenu.Items.Contains(m) == false)
                        {
                            index = contextMenu.Items.Add(m);
                        }
                        // IP setup is disabled, in this order, for a multi-selection, for a node
                        // whose channel type is "DatabaseOffline", or when the string form of
                        // statusValue is "Stopped".
                        if (multipleItems)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (DatabaseOffline == true)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (statusValue.ToString() == "Stopped")
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Each handler passes only its ColumnOperations value; the sender and event data are not
        /// used.
        /// </summary>
        private void tsmiOpenIExplorer_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.OpenIE);
        }
        private void tsmiOpenInFTP_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.OpenFTP);
        }
        private void tsmiOpenIPSetup_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.IPSetup);

        }

        /// <summary>
        /// Returns a code string for the cell and sets the text, tooltip and style through out
        /// parameters. Checks run in a fixed order and the first match returns: repository lookup,
        /// record type, the server-record chain, the general status values, then the node's IP
        /// address. DisplayProgress stays 0 on every path.
        /// </summary>
        protected override string OnGetStatusForCell(string ServerPhysicalName, string ComponentPhysicalName, out Object DisplayCell, out double DisplayProgress, out string DisplayTooltip,
            out ucMainTreeList.CellStatusStyle CellStyle, bool ReturnDisplayCell, bool ReturnDisplayTooltip)
        {
            // The defaults satisfy the out-parameter assignment rule; every return path below sets
            // its own DisplayCell.
            DisplayCell = "###";
            DisplayTooltip = String.Empty;
            DisplayProgress = 0;
            CellStyle = ucMainTreeList.CellStatusStyle.Normal;

            FENROBEX.Server.Common.SolsaVel.SolsaVelStatus statusID;
            Object value = null;
            String returnValue = String.Empty;

            SolsaVelRecord component = null;
            // An unknown component shows an empty cell with an empty code.
            if (FENROBEXRepository.Instance.TryGetComponent(ServerPhysicalName, ComponentPhysicalName, out component) == false)
            {
                DisplayCell = String.Empty;
                return returnValue;
            }

            // Only node, site and server records are handled; any other record type shows an empty
            // cell.
            if ((component is SolsaVelNodeRecord) == false &&
                (component is SolsaVelSiteRecord) == false &&
                (component is SolsaVelServerRecord) == false)
            {
                DisplayCell = String.Empty;
                return returnValue;
            }
            statusID = component.Status;
            // For a server row the manager is checked first, because its state decides whether the
            // server's own status can be trusted.
            if (component is SolsaVelServerRecord)
            {
                SolsaVelManagerRecord mgr = FENROBEXRepository.Instance.GetManager(ServerPhysicalName);
                SolsaVelServerRecord server = component as SolsaVelServerRecord;
                // Both a missing manager and a stopped manager give "CONNECTING" with the
                // manager-offline text and tooltip.
                if (mgr == null)
                {
                    DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_IPAddress_ManagerOffline");
                    returnValue = "CONNECTING";
                    DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_ManagerOffline");
                    return returnValue;
                }
                if (mgr.IsManagerRunning == false)
                {
                    DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_IPAddress_ManagerOffline");
                    returnValue = "CONNECTING";
                    DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_ManagerOffline");
                    return returnValue;
                }
                // While the server is not running, the cell explains why: missing database,
                // upgrade, newer version, loading, or otherwise database offline.
                if (mgr.IsServerRunning == false)
                {

                    bool databasefound = mgr.IsLocalServerHasDatabase;

                    // After a failed last connection, a missing local database takes priority and
                    // is shown with the error style; after that come upgrade, newer version and
                    // finally "CONNECTING".
                    if (server.IsLastConnectionSuccessful == false)
                    {
                        if (databasefound == false)
                        {
                            DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_IPAddress_DatabaseMissing");
                            CellStyle = ucMainTreeList.CellStatusStyle.Error;
                            returnValue = "DatabaseMissing";
                            DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_IPAddress_DatabaseMissing");
                            return returnValue;
                        }
                        if (mgr.DoesServerNeedUpgrade)
                        {
                            DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_ComponentNeedsUpgrade");
                            returnValue = "UPGRADE";
                            return returnValue;
                        }
                        else if (mgr.DoesServerNeedUpgrade)
                        {
                            DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_ComponentNeedsUpgrade");
                            returnValue = "UPGRADE";
                            return returnValue;
                        }
                        else if (mgr.IsVersionNewer)
                        {
                            DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_ServerIsNewer");
                            CellStyle = ucMainTreeList.CellStatusStyle.Attention;
                            returnValue = "NEWERVERSION";
                            return returnValue;
                        }
                        else
                        {
                            DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_IPAddress_ManagerOffline");
                            returnValue = "CONNECTING";
                            DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_ManagerOffline");
                            return returnValue;
                        }
                    }
                    else if (statusID == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Upgrade || mgr.DoesServerNeedUpgrade)
                    {
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_ComponentNeedsUpgrade");
                        returnValue = "UPGRADE";
                        return returnValue;
                    }
                    else if (mgr.DoesServerNeedUpgrade)
                    {
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_ComponentNeedsUpgrade");
                        returnValue = "UPGRADE";
                        return returnValue;
                    }
                    else if (statusID == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Newer)
                    {
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_ServerIsNewer");
                        CellStyle = ucMainTreeList.CellStatusStyle.Attention;
                        returnValue = "NEWERVERSION";
                        return returnValue;
                    }
                    else if (mgr.IsVersionNewer)
                    {
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_ServerIsNewer");
                        CellStyle = ucMainTreeList.CellStatusStyle.Attention;
                        returnValue = "NEWERVERSION";
                        return returnValue;
                    }
                    else
                    {
                        // A server that is loading after a successful connection shows
                        // "INITIALIZING". A loading server without a successful connection falls
                        // through to "DatabaseOffline".
                        bool isServerLoading = ((SolsaVelServerRecord)component).IsLoading;
                        bool isServerLastConnectionSuccessful = ((SolsaVelServerRecord)component).IsLastConnectionSuccessful;
                        if (isServerLoading)
                        {
                            if (isServerLastConnectionSuccessful)
                            {
                                DisplayCell = LanguagePack.Instance.Translate("MAIN_Msg_LoadingData");
                                returnValue = "INITIALIZING";
                                return returnValue;
                            }
                        }

                    }




                    // This is reached for a stopped server when none of the cases above matched.
                    DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_IPAddress_DatabaseOffline");
                    returnValue = "DatabaseOffline";
                    return returnValue;
                }

                else if (statusID == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Newer)
                {
                    DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_ComponentIsNewer");
                    returnValue = String.Empty;
                    return returnValue;
                }
                else if (server.IsLastConnectionSuccessful && component.IsStatusValid == false)
                {
                    DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_Initializing") + "...";
                    returnValue = "INITIALIZING";
                    return returnValue;
                }
                else if (Globals.RestartRequired == true)
                {
                    DisplayCell = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTreeServerRestartRequired");
                    CellStyle = ucMainTreeList.CellStatusStyle.Attention;
                    returnValue = "RESTART_REQUIRED";
                    return returnValue;
                }
                else if (server.Binding == FENROBEXProxyFactory.Bindings.NetTCPWindowsBinding)
                {
                    if (Globals.SecurityMode == SecurityMode.RemoteSecurityServer || Globals.SecurityMode == SecurityMode.LocalSecurityServer)
                    {
                        if (Globals.IgnoreSSLErrors == false && Globals.RestartRequired == false && Globals.IsCertificateValid == false)
                        {
                            DisplayCell = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTreeServerConnectionUntrusted");
                            CellStyle = ucMainTreeList.CellStatusStyle.Attention;
                            returnValue = "UNTRUSTED_CONNECTION";
                            return returnValue;
                        }
                    }
                }
                // IsLoginRequired is nullable. Null means the login outcome is not known yet and
                // gives "LOGGINGIN"; true gives "LOGIN". Both apply only when security is enabled.
                if (server.IsSecurityEnabled == true && server.IsLoginRequired == null)
                {
                    DisplayCell = LanguagePack.Instance.Translate("Attempting to login");
                    CellStyle = ucMainTreeList.CellStatusStyle.Attention;
                    returnValue = "LOGGINGIN";
                    return returnValue;
                }
                else if (server.IsSecurityEnabled == true && server.IsLoginRequired != null && server.IsLoginRequired == true)
                {
                    DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_LoginRequired");
                    CellStyle = ucMainTreeList.CellStatusStyle.Attention;
                    returnValue = "LOGIN";
                    return returnValue;
                }
                else if (server.TryGetStatus(ServerParameter.IsRunning, out value) == true)
                {
                    if ((Boolean)value == false)
                    {
                        // A stopped server shows blank when an admin is logged in; otherwise it
                        // shows the remote-security-server-down text with the "SERVERDOWN" code.
                        if (((SolsaVelServerRecord)component).IsAdminLoggedIn == true)
                        {
                            DisplayCell = String.Empty;
                            returnValue = String.Empty;
                        }
                        else
                        {
                            DisplayCell = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTree_RemoteSecurityServerIsDown");
                            CellStyle = ucMainTreeList.CellStatusStyle.Attention;
                            returnValue = "SERVERDOWN";
                        }
                        return returnValue;
                    }
                    else
                    {
                        // A running server with no other condition shows a blank cell and an empty
                        // code.
                        DisplayCell = String.Empty;
                        return returnValue;
                    }
                }
                else
                {
                    DisplayCell = String.Empty;
                    returnValue = String.Empty;
                    return returnValue;
                }



            }
            else if (statusID == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Database)
            {
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_GeneralError");
                CellStyle = ucMainTreeList.CellStatusStyle.Error;
                returnValue = "DATABASE_ERROR";
                return returnValue;
            }
            else if (statusID == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Stopped)
            {
                DisplayCell = LanguagePack.Instance.Translate("General_Components_Status_Stopped");
                CellStyle = ucMainTreeList.CellStatusStyle.Attention;
                returnValue = "STOPPED";
                return returnValue;
            }
            else if (statusID == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Stopping)
            {
                DisplayCell = LanguagePack.Instance.Translate("General_Components_Status_Stopping");
                CellStyle = ucMainTreeList.CellStatusStyle.Attention;
                returnValue = "STOPPING";
                return returnValue;

            }
            else if (statusID == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Upgrade)
            {
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_ComponentNeedsUpgrade");
                returnValue = "UPGRADE";
                return returnValue;
            }
            else if (statusID == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Newer)
            {
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_ComponentIsNewer");
                returnValue = String.Empty;
                return returnValue;
            }
            else if (component is SolsaVelSiteRecord)
            {
                DisplayCell = String.Empty;
                returnValue = String.Empty;
                return returnValue;
            }

            else if (component.IsStatusValid == false)
            {
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_Initializing") + "...";
                returnValue = "INITIALIZING";
                return returnValue;
            }
            // chArray holds the string form of the node's IP address parameter, or stays empty
            // when there is none.
            String chArray = String.Empty;

            // The tooltip is built only when the caller asks for it, and only for node records.
            if (ReturnDisplayTooltip == true)
            {
                if (component is SolsaVelNodeRecord)
                {
                    if (statusID == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Database)
                    {
                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Database_GeneralError");
                    }
                    else
                    {
                        ((SolsaVelNodeRecord)component).TryGetStatus(NodeParameter.IPAddress, out value);
                        if (value != null)
                        {
                            chArray = value.ToString();
                        }
                        if ((value == null || chArray == "NOIP"))
                            DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_IPAddress_NoIPDefined");
                        else
                            DisplayTooltip = value + "$" + LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_CTRLandMouse");
                    }

                }
            }

            if ((component is SolsaVelNodeRecord))
            {
                if (((SolsaVelNodeRecord)component).TryGetStatus(NodeParameter.IPAddress, out value) == false)
                {
                    DisplayCell = "INITIALIZING";
                    returnValue = "###";
                }

                if (value != null)
                {
                    chArray = value.ToString();
                }
                // Any value beginning with "NOIP" is reduced to exactly "NOIP", so the menu's
                // equality check on cellValue matches it.
                if (chArray.StartsWith("NOIP"))
                {
                    chArray = "NOIP";
                }
                // A "NOIP", null or empty address shows the translated no-IP text with the "NOIP"
                // code. Any other address is used as both the text and the code.
                if ((chArray == "NOIP") || (value == null) || (String.IsNullOrEmpty(chArray) == true))
                {
                    DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_IPAddress_NoIPDefined");
                    returnValue = "NOIP";//used in TreeListView while determining context menu status
                }
                else
                {
                    DisplayCell = chArray;
                    returnValue = chArray; //used in TreeListView while determining context menu status
                }


            }
            // For node records this returns either "NOIP" or the address itself.
            return returnValue;

        }
    }
}
