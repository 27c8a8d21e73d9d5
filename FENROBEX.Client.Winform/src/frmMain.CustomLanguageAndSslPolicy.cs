/*
 * Imports translated UI text from a spreadsheet and reacts to security, SSL, login and
 * tree-selection events on the main form. LoadCustomLanguage wraps the path in a PathObject and
 * gives LoadExcelFile__thread to an OperationWithProgress. The worker reads the path back from
 * ProgressData.ObjectData, and ReadExcelData fills the form's _CustomLanguage collection.
 * operationLang_eOperationFinished then installs that collection into LanguagePack and refreshes
 * the UI. Handlers that may run off the UI thread show dialogs through ShowMessage, which marshals
 * with Invoke. SSL prompts share the form flags _IsHandlingSSLMessage,
 * _DisplayedMediumLevelSecurityMsg and _DisplayedHighLevelSecurityMsg so that repeated errors do
 * not show repeated dialogs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Diagnostics;
using System.Threading;
using System.ServiceModel;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.Security;
using SecurityMode = FENROBEX.Server.Common.Security.SecurityMode;
using FENROBEX.Logger;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.NewUserWizard;

namespace FENROBEX.Client.Winform
{
    public partial class frmMain
    {
        #region Event Handlers

        void OnBarButtonItemPressed(DevExpress.XtraBars.BarButtonItem item)
        {

        }

        /// <summary>
        /// Restart the application
        /// </summary>
        private void RestartApplication()
        {
            // Launches a second process from the same executable path. This method does not end
            // the current process.
            try
            {
                string appPath = Application.ExecutablePath;
                System.Diagnostics.Process newProcess = new System.Diagnostics.Process();
                System.Diagnostics.ProcessStartInfo processInfo = new ProcessStartInfo(appPath);
                newProcess.StartInfo = processInfo;                
                newProcess.Start();
                
            }
            catch (Exception ex)
            {
                // A failed start shows a translated error and logs the exception, so no exception
                // leaves this method.
                MessageBox.Show(this, LanguagePack.Instance.Translate("Preferences_SecuritySettings_FailedRestartMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Globals.Log.Report(LogType.Error, "Failed to restart PQSCADA Management Studio.", ex, "system");
            }
        }

        #endregion

        #region Excel

        /// <summary>
        /// Wraps the path so the worker can recover it from ProgressData.ObjectData. A null or
        /// empty path returns before any operation is built, so no progress dialog appears and no
        /// finished event fires.
        /// </summary>
        public void LoadCustomLanguage(string path)
        {
            PathObject pathObj = new PathObject();
            pathObj.Path = path;

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            OperationWithProgress.DoOperationDelegate theDelegate = new OperationWithProgress.DoOperationDelegate(LoadExcelFile__thread);
            OperationWithProgress operationLang = new OperationWithProgress("LoadCustomLanguageThread", LanguagePack.Instance.Translate("MAINForm_CustomLanguage_LoadCustomLanguageMsg"), theDelegate);

            // Subscribing before DoOperation means the finish notification cannot be missed.
            operationLang.eOperationFinished += new OperationWithProgress.NotifyOperationFinishedHandler(operationLang_eOperationFinished);

            operationLang.DoOperation(pathObj);
        }

        /// <summary>
        /// Reports its outcome only by setting fields on the ProgressData it receives: Result,
        /// Message, IsCancelled and Error.
        /// </summary>
        private void LoadExcelFile__thread(object pathObj)
        {
            Microsoft.Office.Interop.Excel.Workbook workbook = null;
            Microsoft.Office.Interop.Excel.ApplicationClass app = null;
            OperationWithProgress.ProgressData pd = (pathObj as OperationWithProgress.ProgressData);

            Globals.Log.Report(LogType.Debug, "Loading of custom language is in progress...", "system");
            try
            {

                string path = ((PathObject)pd.ObjectData).Path;
                if (string.IsNullOrEmpty(path))
                {
                    return;
                }
                // A missing file marks the run as failed and cancelled with a translated message,
                // and stops before Excel is started.
                if (!System.IO.File.Exists(path))
                {
                    pd.Message = LanguagePack.Instance.Translate("MAINForm_CustomLanguage_FileNotExists");
                    pd.Result = false;
                    pd.IsCancelled = true;
                    Globals.Log.Report(LogType.Warning, "Loading of custom language failed. File does not exist.", "system");
                    return;

                }
                try
                {
                    // Starts a hidden Excel instance through COM interop. Type.Missing fills every
                    // optional parameter of Workbooks.Open, so Excel's defaults apply.
                    app = new Microsoft.Office.Interop.Excel.ApplicationClass();
                    app.Visible = false;
                    workbook = app.Workbooks.Open(path,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                    // Result and 100% progress are set only after the whole sheet has been read.
                    // Any exception while opening or reading goes to the catch below with Result
                    // false.
                    ReadExcelData(pd, workbook);
                    pd.Result = true;
                    pd.Progress = 100;
                    pd.Message = LanguagePack.Instance.Translate("MAINForm_CustomLanguage_LoadCustomLanguageFinished");
                    Globals.Log.Report(LogType.Debug, "Loading of custom language finished successfully.", "system");

                }
                catch (Exception ex)
                {
                    pd.Error = ex;
                    pd.Result = false;
                    pd.Message = LanguagePack.Instance.Translate("MAINForm_CustomLanguage_ExcelError");
                    pd.IsCancelled = true;
                    Globals.Log.Report(LogType.Error, "There was a problem with opening the Excel file.", "system");
                }
                finally
                {
                    // Quit runs on success and on failure so the hidden Excel instance is asked to
                    // exit. The workbook itself is closed inside ReadExcelData, not here.
                    if (app != null)
                    {
                        app.Quit();
                    }
                }
            }
            catch
                (System.Threading.ThreadAbortException)
            {
                // If the worker thread is aborted, the run is flagged as failed and cancelled
                // instead of letting the abort go unlogged.
                pd.Result = false;
                pd.IsCancelled = true;
                Globals.Log.Report(LogType.Error, "Loading of custom language was canceled.", "system");
            }
        }

        /// <summary>
        /// Treats result as the worker's boolean Result. Null means no result was produced, and the
        /// user gets the Excel error message.
        /// </summary>
        void operationLang_eOperationFinished(object result, bool isCancelled, Exception error)
        {
            if (result == null)
            {
                UIUtils.ShowMessage(this, LanguagePack.Instance.Translate("MAINForm_CustomLanguage_ExcelError"), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The custom language is applied only on success with at least one entry read, so an
            // empty sheet leaves the current language unchanged.
            if ((bool)result && _CustomLanguage.Count > 0)
            {

                // The current default is saved in tmp before switching. If SetDefaultLanguage
                // throws for the custom value, the previous language is restored and the UI keeps
                // a usable language.
                LanguagePack.Instance.InitializeLanguage(_CustomLanguage);
                    LanguagePack.Language tmp = LanguagePack.Instance.GetDefaultLanguage;
                try
                {
                    LanguagePack.Instance.SetDefaultLanguage((LanguagePack.Language)9000);
                }
                catch 
                {
                    LanguagePack.Instance.SetDefaultLanguage(tmp);
                }

                    // Redraws form texts so the newly selected language becomes visible.
                    RefreshUI();
            }
            else
            {
                UIUtils.ShowMessage(this, LanguagePack.Instance.Translate("MAINForm_CustomLanguage_ExcelError"), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Reads the first worksheet, with keys in column A and translations in column C, and skips
        /// sheet row 1. The loop reads sheet rows 2 through UsedRange.Rows.Count. For example, with
        /// 101 used rows it reads rows 2–101, each step adds 1/101*100 ≈ 0.99%, and progress ends
        /// at (int)99.0099 = 99; the worker then sets 100. Only string keys are stored. An empty
        /// translation cell gives a null Value2, which is stored as a null translation.
        /// </summary>
        private void ReadExcelData(OperationWithProgress.ProgressData progressData, Microsoft.Office.Interop.Excel.Workbook workbook)

        {

            // Clearing first makes a reload replace earlier entries instead of merging with them.
            // If reading fails partway, the partial contents are never applied, because the
            // finished handler requires Result true.
            _CustomLanguage.Clear();

            // Excel interop collections are 1-based, so index 1 is the first sheet.
            Microsoft.Office.Interop.Excel.Worksheet worksheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[1];

            // The zero-based column numbers have 1 added when the cells are read, giving sheet
            // columns 1 and 3.
            int firstColumn = 0;

            int secondColumn = 2;

            Microsoft.Office.Interop.Excel.Range range = worksheet.UsedRange;
            double percentPerCycle = ((1d / (double)range.Rows.Count )* 100d);
            double progressValue = 0d;
            for (int i = 1; i < (range.Rows.Count); i++)
            {
                Microsoft.Office.Interop.Excel.Range keyCell = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[i + 1, firstColumn + 1];

                Microsoft.Office.Interop.Excel.Range translationCell = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[i + 1, secondColumn + 1];

                object keyCellValue = keyCell.Cells.Value2;

                object translationCellValue = translationCell.Cells.Value2;

                if (keyCellValue is string)
                {
                    // Keeps only the text after the last dot. "Form.Section.Title" becomes
                    // "Title". A key without a dot gets LastIndexOf = -1, so Substring(0) keeps
                    // the whole string.
                    int lastIndex = ((string)keyCellValue).LastIndexOf(".");

                    string key = ((string)keyCellValue).Substring(lastIndex + 1);

                    _CustomLanguage.Add(key, (string)translationCellValue);
                }
                progressValue += percentPerCycle;
                progressData.Progress = (int)progressValue;
            }

            // Closes without saving (false), so the source file is left unchanged.
            workbook.Close(false, ((PathObject)progressData.ObjectData).Path, null);

        }

        #endregion

        #region FormEvents

        private void frmMain_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Opens the form's help file at the "View Console" topic.
            Help.ShowHelp(this, hlpMainForm.HelpNamespace, hlpMainForm.GetHelpNavigator(this), "View Console");
        }


        #endregion

        #region FilterBar

        private void ucUserManager_eDeleteUser()
        {
        }

        /// <summary>
        /// Acts only when exactly one tree node is selected, that node is a server node, its record
        /// exists in the repository, and security is on. Every other case returns silently, except
        /// a warning when security is disabled.
        /// </summary>
        private void ucUserManager_eAddUser()
        {
            List<object> SelectedComponents = treeContainer.GetSelectedComponents();
            if (SelectedComponents.Count != 1)
            {
                return;
            }

            DevExpress.XtraTreeList.Nodes.TreeListNode Node = (SelectedComponents[0] as DevExpress.XtraTreeList.Nodes.TreeListNode);
            if ((TreeObject.TreeNodeType)Node.Tag != TreeObject.TreeNodeType.FENROBEXServer)
            {
                return;
            }

            // The node's physical name is the repository key for the server record.
            string phisicalName = treeContainer.GetNodePhysicalName(Node);
            SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(phisicalName);

            if (server == null)
            {
                return;
            }

            if (!server.IsSecurityEnabled)
            {
                MessageBox.Show(this, LanguagePack.Instance.Translate("UserManager_SecurityDisabledErrorMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            frmNewUserWizard wizard = new frmNewUserWizard(server);
            // Shown modally, so this handler returns only after the wizard closes.
            wizard.ShowDialog(this);
        }

        #endregion

        #region Misc

        void barManager_HighlightedLinkChanged(object sender, DevExpress.XtraBars.HighlightedLinkChangedEventArgs e)
        {

        }

        /// <summary>
        /// Switches a server to the secure TCP binding when security is turned on with
        /// changeBinding set and the known binding is not already TCP_SECURE. Choosing Cancel at
        /// the certificate warning (the default button) returns before the final refresh. Every
        /// other path ends by updating the repository, quietly logging out of that server and
        /// rebuilding the tree.
        /// </summary>
        void frm_eSecurityOptionModified(SolsaVelServerRecord server, bool isOn, bool changeBinding)
        {
            FENROBEXProxyFactory.Bindings? clientToSvrBinding = FENROBEXRepository.Instance.GetClientToServerBinding(server.PhysicalName);

            if (isOn)
            {
                if (changeBinding)
                {
                    if (clientToSvrBinding != null && clientToSvrBinding != FENROBEXProxyFactory.Bindings.TCP_SECURE)
                    {

                        StringBuilder stringBuilder = new StringBuilder();
                        if (!server.CheckIfCertificatesInstalledOnServerMachine())
                        {
                            stringBuilder.Clear();
                            // The translated text is split on '$' into lines. Only the first
                            // segment gets the physical name through string.Format, so
                            // placeholders in later segments stay literal.
                            string[] strings = LanguagePack.Instance.Translate("General_MissingServerCertificatesMsg").Split('$');

                            for (int i = 0; i < strings.Length; i++)
                            {
                                if (i == 0)
                                {
                                    string s = string.Format(strings[i], server.PhysicalName);
                                    stringBuilder.AppendLine(s);
                                }
                                else
                                {
                                    stringBuilder.AppendLine(strings[i]);
                                }

                            }


                            DialogResult dr = MessageBox.Show(this, stringBuilder.ToString(), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

                            if (dr == DialogResult.Cancel)
                            {
                                return;
                            }
                        }

                        // Order matters here. The local configuration is stored first, then the
                        // server is asked to use TCP binding, then its cached components are
                        // cleaned and refreshed so no state from the old binding remains.
                        FENROBEXRepository.Instance.UpdateServerConfiguration(server.PhysicalName, FENROBEXProxyFactory.Bindings.TCP_SECURE);

                        server.RequestOperation
                        (OperationRequestType.OPERATION_USE_TCP_BINDING
                        , null
                        , 15);
                        FENROBEXRepository.Instance.ServerCleanAndRefreshAll(server.PhysicalName);
                    }
                }
            }

            FENROBEXRepository.Instance.UpdateRepository(server.PhysicalName);
            LogOutQuietMode(server);
            HardRefreshTreeList();
        }
        void frm_eAdminPasswordChanged(SolsaVelServerRecord server)
        {
            // Ends the "admin" session on that server after its password changes.
            server.LogOut("admin");
        }
        void frmLogin_eLoginResult(string physicalName, bool success)
        {
            if (success)
            {
                // A successful login queues the server for a repository refresh, with its physical
                // name used for both the component and the server.
                FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(
                    physicalName,
                    physicalName,
                    FENROBEX.Server.Common.Network.SolsaVel.SolsaVelInfo.ComponentType.ComponentType_Server);
            }
        }

        #endregion

        private void barButtonItem_DownChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            OnBarButtonItemPressed((DevExpress.XtraBars.BarButtonItem)e.Item);
        }

        void frm_eMaxPopupChanged(int amount)
        {
            // Stores the popup limit for later display logic. Nothing here checks the range.
            _MaxDisplayedPopups = amount;
        }

        #region Bar button functions

        /// <summary>
        /// Runs at most one request. The node, site and manager operations are checked in that
        /// order, so only the first non-null one runs. Each component is cast with 'as', so it must
        /// match the operation kind.
        /// </summary>
        private void operation__thread(object args)
        {
            OperationArguments operationArgs = args as OperationArguments;

            if (operationArgs == null)
            {
                return;
            }

            if (operationArgs.NodeOperation != null)
            {
                SolsaVelNodeRecord node = operationArgs.Component as SolsaVelNodeRecord;
                object result = node.RequestOperation(operationArgs.NodeOperation.Value, null,
operationArgs.TimeInterval);

                // Only node results are inspected. A result whose text is "Error" shows a message
                // through ShowMessage, which marshals to the UI thread.
                if (result != null && result.ToString() == "Error")
                {
                    ShowMessage(
                        LanguagePack.Instance.Translate("General_Msg_OperationError"),
                        MessageBoxIcon.Error,
                        MessageBoxButtons.OK,
                        MessageBoxDefaultButton.Button1);
                }
            }
            else if (operationArgs.SiteOperation != null)
            {
                SolsaVelSiteRecord site = operationArgs.Component as SolsaVelSiteRecord;

                site.RequestOperation(operationArgs.SiteOperation.Value, null,
                    operationArgs.TimeInterval);
            }
            else if (operationArgs.ManagerOperation != null)
            {
                SolsaVelManagerRecord manager = operationArgs.Component as SolsaVelManagerRecord;

                Dictionary<string, object> input = new Dictionary<string, object>();

                manager.RequestOperation(operationArgs.ManagerOperation.Value, null,
                    operationArgs.TimeInterval);

            }
        }

        #endregion

        /// <summary>
        /// When called off the UI thread, Invoke blocks the caller until the user closes the box,
        /// and then returns its DialogResult.
        /// </summary>
        DialogResult ShowMessage(string msg, MessageBoxIcon icon,
           MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            DialogResult dr;
            if (this.InvokeRequired)
            {
                dr = (DialogResult)this.Invoke(
                new ShowMessage__delegate(ShowMessage__thread), msg, icon, buttons, defaultButton);
            }
            else
            {
                dr = ShowMessage__thread(msg, icon, buttons, defaultButton);
            }

            return dr;


        }
        DialogResult ShowMessage__thread(string msg, MessageBoxIcon icon,
           MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            // Uses the form as owner so the box stays modal to it, with an empty caption.
            return MessageBox.Show(this, msg, "", buttons, icon, defaultButton);
        }

        /// <summary>
        /// Same marshalling pattern as ShowMessage: the z-order change always runs on the UI
        /// thread.
        /// </summary>
        void ShowStartTipLabel(bool show)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ShowStartTipLabel__delegate(ShowStartTipLabel__thread), show);
            }
            else
            {
                ShowStartTipLabel__thread(show);
            }
        }
        void ShowStartTipLabel__thread(bool show)
        {
            if (show)
            {
                // Bringing the label to the front shows the tip over other controls, and sending
                // it back hides it behind them.
                lblStartTip.BringToFront();
            }
            else
            {
                lblStartTip.SendToBack();
            }
        }

        #region Clock
        private void ClockTimer_Tick(object sender, EventArgs e)
        {
            // Exceptions from TimeChanged are swallowed so a failing update cannot stop the timer
            // or raise dialogs on every tick.
            try { TimeChanged(); }
            catch { }
        }
        #endregion

        private void treeContainer_eSslPolicyErrors(Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors)
        {
            // Reentrancy guard: an SSL event that arrives while another is being handled is
            // dropped.
            if (_IsHandlingSSLMessage)
            {
                return;
            }
            _IsHandlingSSLMessage = true;
            switch (Globals.SecurityMode)
            {
                // Secure mode shows nothing and clears the high-level flag, so a later error in
                // unsecured mode can show its message again.
                case SecurityMode.SRTP_SECURITY:
                    _DisplayedHighLevelSecurityMsg = false;

                    break;
                case SecurityMode.TRTP_SECURITY:
                    _DisplayedHighLevelSecurityMsg = false;
                    // In this mode, any SSL error prompts once with Yes/No. Yes sets the global
                    // IgnoreSSLErrors, after which later errors return at once. The shown flag is
                    // set whatever the answer, so the prompt appears only once.
                    if (!IsValid(policyErrors))
                    {
                        if (Globals.IgnoreSSLErrors)
                        {
                            return;
                        }
                        if (!_DisplayedMediumLevelSecurityMsg)
                        {
                            // The whole text is formatted with the server URI before the split, so
                            // a placeholder in any segment receives the URI.
                            string tmp = string.Format(LanguagePack.Instance.Translate("General_MissingServerCertificatesMsg"), serverUri);

                            string[] strings = tmp.Split('$');
                            StringBuilder stringBuilder = new StringBuilder();
                            for (int i = 0; i < strings.Length; i++)
                            {
                                stringBuilder.AppendLine(strings[i]);
                            }
                            DialogResult dr = ShowMessage(
                                stringBuilder.ToString(),
                                MessageBoxIcon.Warning,
                                MessageBoxButtons.YesNo,
                                MessageBoxDefaultButton.Button1

                            );
                            if (dr == DialogResult.Yes)
                            {
                                Globals.IgnoreSSLErrors = true;

                            }

                            _DisplayedMediumLevelSecurityMsg = true;

                        }
                    }
                    break;
                case SecurityMode.UNSECURED:
                    // Any policy error shows only the first message segment as an error, at most
                    // once until SRTP or TRTP handling clears the flag.
                    if (policyErrors != System.Net.Security.SslPolicyErrors.None)
                    {
                        string tmp = string.Format(LanguagePack.Instance.Translate("General_MissingServerCertificatesMsg"), serverUri);

                        string[] strings = tmp.Split('$');

                        if (!_DisplayedHighLevelSecurityMsg)
                        {
                            ShowMessage(
                                strings[0],
                                MessageBoxIcon.Error,
                                MessageBoxButtons.OK,
                                MessageBoxDefaultButton.Button1

                            );

                        }

                        _DisplayedHighLevelSecurityMsg = true;
                    }

                    break;
            }

            _IsHandlingSSLMessage = false;
        }

        /// <summary>
        /// Only None counts as valid. Combined flags such as
        /// RemoteCertificateNameMismatch|RemoteCertificateChainErrors (2|4 = 6) match no case and
        /// stay false, the same as each single error.
        /// </summary>
        private bool IsValid(System.Net.Security.SslPolicyErrors policyErrors)
        {
            bool valid = false;

            switch (policyErrors)
            {
                case System.Net.Security.SslPolicyErrors.None:
                    valid = true;
                    break;
                case System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable:
                    valid = false;
                    break;
                case System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch:
                    valid = false;
                    break;
                case System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors:
                    valid = false;
                    break;
            }

            return valid;
        }


        /// <summary>
        /// Warns that a server has security on over a non-SSL binding. The display name is the
        /// virtual name with the physical name in brackets, for example "Plant [srv01]". The
        /// physical name alone is used when the virtual name is empty or equal to it. The first
        /// message segment receives that name and the binding's enum name.
        /// </summary>
        void treeContainer_eSecurityEnabledWithoutSSL(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding)
        {
            SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(serverPhysicalName);
            if (server == null)
            {
                return;
            }

            string serverName = server.VirtualName;
            if (string.IsNullOrEmpty(serverName) || serverName == serverPhysicalName)
            {
                serverName = serverPhysicalName;
            }
            else
            {
                serverName = serverName + " [" + serverPhysicalName + "]";
            }
            string[] strings = LanguagePack.Instance.Translate("Server_UnsecureProtocolErrorMsg").Split('$');

            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < strings.Length; i++)
            {

                if (i == 0)
                {
                    string s = string.Format(strings[i], serverName, binding.ToString());
                    stringBuilder.AppendLine(s);
                }
                else
                {
                    stringBuilder.AppendLine(strings[i]);
                }
            }

            ShowMessage(stringBuilder.ToString(),
                MessageBoxIcon.Warning,
                MessageBoxButtons.OK,
                MessageBoxDefaultButton.Button1
                );

        }

        void treeContainer_eComponentSelectionChanged(List<object> SelectedComponents)
        {
            // Menu buttons are reset before the null check, so even a null selection updates them.
            ResetMenuButtons(treeContainer.CurrentTreeListView, SelectedComponents);

            if (SelectedComponents == null)
            {
                return;
            }

            object PhysicalName;
            
            // Stops at the first selected node with a recognised type. Any exception for one node
            // is swallowed and the loop moves to the next node.
            foreach (object o in SelectedComponents)
            {
                try
                {
                    DevExpress.XtraTreeList.Nodes.TreeListNode node = o as DevExpress.XtraTreeList.Nodes.TreeListNode;
                    PhysicalName = node.GetValue(UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());
                    // The root node's physical name identifies the server, and together with the
                    // component's physical name it locates the site record.
                    string serverPhysicalName = (string)node.RootNode.GetValue(UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());
                    if (node.Tag == null)
                    {
                        continue;
                    }
                    if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.FENROBEXServer)
                    {
                        if (barButtonItemLockUnlockComponents.Down) barEditItemBrightnessEditor.Enabled = false;

                        break;

                    }
                    else if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.FENROBEXSite)
                    {
                        SolsaVelRecord compRecord;
                        if (FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, (string)PhysicalName, out compRecord))
                        {
                            bool hasMap = ((SolsaVelSiteRecord)compRecord).HasMap;
                            // The brightness editor is enabled only for a site that has a map
                            // while the lock/unlock button is down. Otherwise it is disabled.
                            if (barButtonItemLockUnlockComponents.Down && hasMap == true) 
                            {
                                barEditItemBrightnessEditor.Enabled = true;
                            }
                            else
                            {
                                barEditItemBrightnessEditor.Enabled = false;
                            }
                        }
                        break;
                    }
                    else if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.FENROBEXNode)
                    {
                        if (barButtonItemLockUnlockComponents.Down) barEditItemBrightnessEditor.Enabled = false;

                        DevExpress.XtraTreeList.Nodes.TreeListNode parent = node.ParentNode;
                        // A node without a parent does not end the loop, so the next selected item
                        // is examined.
                        if (parent == null)
                        {
                            continue;
                        }
                        break;
                    }
                    else if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.Template)
                    {
                        DevExpress.XtraTreeList.Nodes.TreeListNode parent = node.ParentNode;
                        if (parent == null)
                        {
                            continue;
                        }

                        DevExpress.XtraTreeList.Nodes.TreeListNode grandparent = node.ParentNode.ParentNode;

                        string grandparentPhysicalName = (string)grandparent.GetValue(1);
                        break;
                    }
                }
                catch { }
            }
        }

        void treeContainer_eContextMenuItemActivated(object Sender, UIElements.Main.TreeList.ucMainTreeList.ColumnOperations Op, List<object> SelectedComponents)

        {
            // Passes context-menu actions to the shared handler unchanged.
            OnContextMenuItemActivated(Sender, Op, SelectedComponents);
        }


        #region Tooltip

        private void treeContainer_eColumnToolTipChanged(object Component, UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders Column, string ToolTip)
        {
            // Tooltip changes are ignored while the tree is loading, while the manager is
            // unavailable, or for anything that is not a node-type tree node.
            if (treeContainer.IsTreeListLoading || _IsManagerUnavailable)
            {
                return;
            }
            if (Component == null)
            {
                return;
            }

            DevExpress.XtraTreeList.Nodes.TreeListNode node = Component as DevExpress.XtraTreeList.Nodes.TreeListNode;
            if (node == null)
            {
                return;
            }

            if ((TreeObject.TreeNodeType)node.Tag != TreeObject.TreeNodeType.FENROBEXNode)
            {
                return;
            }

            string statusBarValue = treeContainer.GetStatusBarValue(node, Column);


            // Cuts the tooltip at the first '$', so "Temp$detail" becomes "Temp". A '$' at index
            // 0, or no '$' at all, leaves it unchanged because endBar must be positive.
            int endBar = ToolTip.IndexOf("$");
            if (endBar > 0)
            {
                ToolTip = ToolTip.Substring(0, endBar);
            }

            string nodeName = treeContainer.GetNodeName(node);
        }



        #endregion

        void treeContainer_eErrorLoadingTree()
        {
            // After a failed tree load, the add and delete buttons for nodes and sites and the
            // upgrade button are disabled. They are not re-enabled here.
            barButtonItemDeleteNode.Enabled = false;
            barButtonItemDeleteSite.Enabled = false;
            barButtonItemAddNode.Enabled = false;
            barButtonItemAddSite.Enabled = false;
            barButtonItemUpgrade.Enabled = false;
        }
    }
}
