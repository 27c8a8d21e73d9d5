using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Configuration;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using FENROBEX.Client.Winform;
using FENROBEX.Client.Winform.UIElements.Main;
using FENROBEX.Client.Winform.UIElements.Preferences;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;

using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using Xunit;

namespace FENROBEX.ClientWinform.Tests
{
    // The Windows Forms client (FENROBEX.Client.Winform) under Xvfb: its main window, adding a server, the preferences'
    // language.
    public class ClientWinformTests
    {
        private static void LoadLanguage(string lang, LanguagePack.Language language)
        {
            using (Stream stream = typeof(frmMain).Assembly.GetManifestResourceStream("FENROBEX.Client.Winform.Messages." + lang + ".FENROBEXClient.xml"))
            using (StreamReader reader = new StreamReader(stream))
                LanguagePack.Instance.InitializeLanguage(reader.ReadToEnd(), language);
        }

        // Answers as FENROBEX.Manager's manager does the two calls adding a server makes (Ping, GetServerDescriptor),
        // over the SOAP of FENROBEX.Server.Common's FENROBEXManagerProxy (BasicHttp), and any other call with a SOAP
        // fault, as a WCF host does an operation it can't serve (FENROBEX.Manager's own host can't open under Mono).
        private static HttpListener StartManager(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                for (HttpListenerContext c; (c = Next(listener)) != null;)
                    ThreadPool.QueueUserWorkItem(context => Answer((HttpListenerContext)context), c);
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext c)
        {
            try
            {
                string action = (c.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"'), body;
                if (action == "FENROBEXManager/IPQSManager/Ping")
                    body = "<PingResponse xmlns='FENROBEXManager'><PingResult>Pong</PingResult></PingResponse>";
                else if (action == "FENROBEXManager/IPQSManager/GetServerDescriptor")
                    body = "<GetServerDescriptorResponse xmlns='FENROBEXManager'><GetServerDescriptorResult xmlns:a='http://schemas.datacontract.org/2004/07/FENROBEX.Server.Common.SolsaVel'>"
                        + "<a:PhysicalName>TESTSERVER</a:PhysicalName></GetServerDescriptorResult></GetServerDescriptorResponse>";
                else
                {
                    c.Response.StatusCode = 500;
                    body = "<s:Fault><faultcode>s:Client</faultcode><faultstring>not served here</faultstring></s:Fault>";
                }
                byte[] bytes = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/'><s:Body>" + body + "</s:Body></s:Envelope>");
                c.Response.ContentType = "text/xml; charset=utf-8";
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
            catch (Exception) { } // the caller went away
        }

        private static HttpListenerContext Next(HttpListener listener)
        {
            try { return listener.GetContext(); } catch (Exception) { return null; } // closed
        }

        // A message box where the job should go on would block the run: it is closed (Cancel) and counted.
        private static System.Windows.Forms.Timer CloseMessageBoxes(System.Collections.Generic.List<string> shown)
        {
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box != null) { shown.Add(string.Join(" ", box.Controls.Cast<Control>().Select(c => c.Text))); box.Close(); }
            };
            closer.Start();
            return closer;
        }

        // A left click as Mono's message loop gets it from X: button down and up at a point of the control.
        private static void Click(Control control, System.Drawing.Point at)
        {
            Assembly forms = typeof(Control).Assembly;
            MethodInfo post = forms.GetType("System.Windows.Forms.XplatUI").GetMethods(BindingFlags.NonPublic | BindingFlags.Static).First(m => m.Name == "PostMessage" && m.GetParameters().Length == 4);
            Type msg = forms.GetType("System.Windows.Forms.Msg");
            IntPtr xy = (IntPtr)(at.Y << 16 | at.X);
            post.Invoke(null, new object[] { control.Handle, Enum.ToObject(msg, 0x201), (IntPtr)1, xy }); // WM_LBUTTONDOWN
            post.Invoke(null, new object[] { control.Handle, Enum.ToObject(msg, 0x202), IntPtr.Zero, xy }); // WM_LBUTTONUP
        }

        private static void Pump(Func<bool> done)
        {
            for (int i = 0; i < 750 && !done(); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
        }

        [Fact]
        public void MainWindowBuildsFromItsDesignerAndResources()
        {
            using (frmMain form = new frmMain())
            {
                form.Show();
                Application.DoEvents();
                Assert.NotNull(form.Icon);
                Assert.True(form.Ribbon.Pages.Count >= 2);
                form.Close();
            }
        }

        [Fact]
        public void ConnectingToAServerStoresItInTheRepositoryAndTheServersFile()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string url = "http://127.0.0.1:" + port + "/FENROBEX";
            LoadLanguage("en", LanguagePack.Language.English);
            LanguagePack.Instance.SetDefaultLanguage(LanguagePack.Language.English);

            HttpListener manager = StartManager("http://127.0.0.1:" + port + "/");
            var messages = new System.Collections.Generic.List<string>();
            System.Windows.Forms.Timer closer = CloseMessageBoxes(messages);
            try
            {
                using (frmConnectToServer form = new frmConnectToServer())
                {
                    form.Show();
                    ((ucAddServerWithURL)form.Controls.Find("ucAddServerWithURL1", true)[0]).ServerURL = url;
                    ((Button)form.Controls.Find("cmdConnect", true)[0]).PerformClick();
                    Pump(() => !form.Visible);
                    Assert.Empty(messages);

                    // The server's own name (from the manager's descriptor) keys it; the dialog closes.
                    Assert.Equal(new Uri(url), FENROBEXRepository.Instance.GetServerConfiguration("TESTSERVER").ServerURL);
                    Assert.False(FENROBEXRepository.Instance.IsRepositoryEmpty);
                    Assert.Contains(url, File.ReadAllText(FENROBEXRepository.Instance.ConfigurationFile));
                    Assert.False(form.Visible);
                }
            }
            finally
            {
                FENROBEXRepository.Instance.StopSyncRepositories(TimeSpan.FromSeconds(10));
                FENROBEXRepository.Instance.RemoveServerFromConfigurationAndRepository("TESTSERVER");
                FENROBEXRepository.Instance.DeleteServersConfigurationFile();
                closer.Stop();
                manager.Close();
            }
        }

        [Fact]
        public void AServerLoginIsKeptAsTypedInMemoryAndAcrossTheServersFile()
        {
            FENROBEXRepository repository = FENROBEXRepository.Instance;
            repository.ServerConfigurations["LOGINSERVER"] = new ServerConfigDetails { PhysicalName = "LOGINSERVER", ServerURL = new Uri("http://127.0.0.1:1/FENROBEX") };
            try
            {
                // As the login dialog stores them; then the servers file is read again, as a next start does.
                repository.UpdateServerConfiguration("LOGINSERVER", "operator", "secret");
                string user, password;
                repository.GetUserCredentialsFromConfiguration("LOGINSERVER", out user, out password);
                Assert.Equal("secret", password);
                Assert.DoesNotContain("secret", File.ReadAllText(repository.ConfigurationFile));

                repository.LoadServersConfigurations();
                repository.GetUserCredentialsFromConfiguration("LOGINSERVER", out user, out password);
                Assert.Equal("operator", user);
                Assert.Equal("secret", password);
            }
            finally
            {
                repository.RemoveServerFromConfigurationAndRepository("LOGINSERVER");
                repository.DeleteServersConfigurationFile();
            }
        }

        private static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void SwitchingToTheTasksViewUnselectsMeasurementNodes()
        {
            using (frmMain main = new frmMain())
            {
                main.Show();
                Application.DoEvents();
                // A server's site with a measurement node, as the tree lays them out from a server (none runs here).
                TreeList tree = (TreeList)Field(Field(Field(main, "treeContainer"), "treeList"), "treeList");
                TreeListNode server = tree.AppendNode(new object[] { "Server", "SERVER1" }, null, TreeObject.TreeNodeType.FENROBEXServer);
                TreeListNode site = tree.AppendNode(new object[] { "Site", "SITE1" }, server, TreeObject.TreeNodeType.FENROBEXSite);
                TreeListNode node = tree.AppendNode(new object[] { "Node", "NODE1" }, site, TreeObject.TreeNodeType.FENROBEXNode);
                try
                {
                    // Tasks: a selected measurement node is unselected (the jobs view doesn't show it).
                    tree.Selection.Add(node);
                    ((DevExpress.XtraBars.BarButtonItem)Field(main, "barButtonItemTasks")).Down = true; // as a click leaves the check button
                    typeof(frmMain).GetMethod("barButtonItemTasks_ItemClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { null, null });
                    Assert.False(tree.Selection.Contains(node));
                }
                finally
                {
                    tree.ClearNodes();
                    main.Close();
                }
            }
        }

        [Fact]
        public void AParameterWithoutACategoryCanBeMovedToTheChosenSide()
        {
            using (Form form = new Form())
            {
                // Filled from its Load event as a wizard page fills it: one parameter under its category, one that
                // matches no category (a top-level item).
                var selector = new FENROBEX.Client.Winform.UIElements.Main.MultiItemTreeListSelector.ucMultiItemTreeListSelector { DisplayCheckboxesInTreeLists = false, Dock = DockStyle.Fill };
                selector.Load += (s, e) =>
                {
                    selector.ItemsKeys.Add("RMS_V1", "RMS V1");
                    selector.ItemsDictionary.Add("RMS_V1", "RMS V1");
                    selector.ItemsParents.Add("RMS_V1", "Parameters_Category_RMS");
                    selector.ItemsDictionary.Add("Parameters_Category_RMS", "RMS");
                    selector.ItemsKeys.Add("KFACTOR", "K factor");
                    selector.ItemsDictionary.Add("KFACTOR", "K factor");
                    selector.LoadData();
                };
                form.Controls.Add(selector);
                form.Show();
                Application.DoEvents();
                try
                {
                    TreeList left = (TreeList)Field(selector, "leftTreeList");
                    TreeListNode item = left.FindNodeByFieldValue("InvisibleParameters", "KFACTOR");
                    Assert.NotNull(item);
                    Assert.True(item.Visible);

                    // Selected on the left and moved with ">>".
                    left.Selection.Clear();
                    left.Selection.Add(item);
                    ((SimpleButton)Field(selector, "cmdAdd")).PerformClick();
                    Assert.Contains("KFACTOR", selector.SelectedItems);
                    Assert.True(((TreeList)Field(selector, "rightTreeList")).FindNodeByFieldValue("InvisibleParameters", "KFACTOR").Visible);
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void AnEnergyTaskOpenedForEditingKeepsItsGmtOffsetAndRecordDuration()
        {
            using (Form form = new Form())
            {
                var page = new FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobEnergyWizard.ucJobPageEnergyData { Dock = DockStyle.Fill };
                form.Controls.Add(page);
                form.Show();
                Application.DoEvents();
                try
                {
                    // A task saved at GMT-05:30 with one energy record an hour, opened for editing.
                    page.InitializePage(new FENROBEX.Server.Common.Jobs.JobEnergyMeterParameters { GMTOffset = new TimeSpan(-5, -30, 0).Ticks, EnergyRecordDuration = TimeSpan.FromMinutes(60).Ticks });
                    Assert.Equal("-05", ((LookUpEdit)Field(page, "cboGMTHours")).EditValue);
                    Assert.Equal("30", ((LookUpEdit)Field(page, "cboGMTMins")).EditValue);
                    Assert.Equal(new TimeSpan(-5, -30, 0).Ticks, page.GMTOffset);
                    Assert.Equal(TimeSpan.FromMinutes(60).Ticks, page.RecordDuration);
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void TemplateParametersListedTwiceStillFillTheTree()
        {
            using (Form form = new Form())
            {
                var page = new FENROBEX.Client.Winform.UIElements.Main.Wizard.TemplateWizard.ucTemplatePageParametersSelection { Dock = DockStyle.Fill };
                form.Controls.Add(page);
                form.Show();
                Application.DoEvents();
                try
                {
                    // The site's generated parameter list names RMS_V1 twice.
                    var data = new System.Collections.Generic.Dictionary<FENROBEX.Server.Common.Site.SiteParameter, object>
                    {
                        { FENROBEX.Server.Common.Site.SiteParameter.GeneratedParameters, new System.Collections.Generic.List<string> { "RMS_V1", "THD_V1", "RMS_V1" } }
                    };
                    page.GetType().GetMethod("OnUILoadData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { null, data, new object[0] });
                    TreeList left = (TreeList)Field(Field(page, "ucMultiItemTreeListSelector1"), "leftTreeList");
                    Assert.NotNull(left.FindNodeByFieldValue("InvisibleParameters", "RMS_V1"));
                    Assert.NotNull(left.FindNodeByFieldValue("InvisibleParameters", "THD_V1"));
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void AFileDroppedOnTheMapIsIgnored()
        {
            using (Form form = new Form())
            {
                var map = new FENROBEX.Client.Winform.UIElements.Main.Map.ucMap { Dock = DockStyle.Fill };
                form.Controls.Add(map);
                form.Show();
                Application.DoEvents();
                try
                {
                    // A file from the desktop dragged over the map (which allows Move) and dropped on it.
                    PictureEdit picture = (PictureEdit)Field(map, "peMap");
                    MethodInfo dragOver = typeof(Control).GetMethod("OnDragOver", BindingFlags.NonPublic | BindingFlags.Instance);
                    MethodInfo dragDrop = typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance);
                    DataObject file = new DataObject(DataFormats.FileDrop, new[] { Path.Combine(Path.GetTempPath(), "site.png") });
                    DragEventArgs over = new DragEventArgs(file, 0, 10, 10, DragDropEffects.All, DragDropEffects.None);
                    dragOver.Invoke(picture, new object[] { over });
                    Assert.Equal(DragDropEffects.Move, over.Effect);
                    dragDrop.Invoke(picture, new object[] { new DragEventArgs(file, 0, 10, 10, DragDropEffects.All, over.Effect) });
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void AUserDefinedNegativeOffsetWithMinutesKeepsItsSign()
        {
            using (ucRegionalSettings regional = new ucRegionalSettings())
            {
                // GMT -05:30 picked in the two lists, as a user in a half-hour zone west of UTC does.
                ((LookUpEdit)Field(regional, "cmbGMTHours")).EditValue = "-05";
                ((LookUpEdit)Field(regional, "cmbGMTMins")).EditValue = "30";
                typeof(ucRegionalSettings).GetMethod("SetUserDefinedTime", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(regional, null);
                Assert.Equal(new TimeSpan(-5, -30, 0).Ticks, (long)Field(regional, "_GMTTicks"));
            }
        }

        [Fact]
        public void ABlankRowInTheServersListIsLeftOut()
        {
            using (Form form = new Form())
            {
                var servers = new FENROBEX.Client.Winform.UIElements.Preferences.Utils.ucSelectFENROBEXServers { Dock = DockStyle.Fill };
                form.Controls.Add(servers);
                form.Show();
                try
                {
                    servers.LoadData();
                    // A row the user added to the grid and left empty.
                    System.Data.DataTable table = (System.Data.DataTable)((DevExpress.XtraGrid.GridControl)Field(servers, "grdServersList")).DataSource;
                    table.Rows.Clear();
                    table.Rows.Add(table.NewRow());
                    table.Rows.Add("http://127.0.0.1/FENROBEX");
                    Assert.Equal(new[] { "http://127.0.0.1/FENROBEX" }, servers.ServersUrls);
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void AComponentCreationThatFailsIsReportedToTheWizard()
        {
            using (var progress = new FENROBEX.Client.Winform.UIElements.Main.Wizard.ComponentsCreationWizard.ucComponentCreationProgress())
            {
                bool? finished = null;
                progress.eCreationFinished += (result, msg) => finished = result;
                // The worker ended with an error, e.g. the server read back nothing after a failed creation.
                var completed = new System.ComponentModel.RunWorkerCompletedEventArgs(null, new NullReferenceException(), false);
                typeof(FENROBEX.Client.Winform.UIElements.Main.Wizard.ComponentsCreationWizard.ucComponentCreationProgress)
                    .GetMethod("bgWorker_RunWorkerCompleted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(progress, new object[] { null, completed });
                Assert.Equal(false, finished);
            }
        }

        [Fact]
        public void UncheckingSaveSettingsForADatabaseConnectionKeepsTheOtherPreferences()
        {
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(frmMain).Assembly.GetType("FENROBEX.Client.Winform.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["Language"] = "French";
            settings["DatabaseServerName"] = "DBHOST"; // saved before, so the box opens checked
            using (Form form = new Form())
            {
                var connection = new ucModifyCompConnectionToDB { Dock = DockStyle.Fill };
                form.Controls.Add(connection);
                form.Show();
                Application.DoEvents();
                try
                {
                    CheckEdit save = (CheckEdit)Field(connection, "chkSaveSettings");
                    Assert.True(save.Checked);
                    save.Checked = false;
                    Assert.Equal("127.0.0.1", settings["DatabaseServerName"]);
                    Assert.Equal("French", settings["Language"]);
                }
                finally
                {
                    settings["Language"] = "English";
                    settings["DatabaseServerName"] = "127.0.0.1";
                    settings.Save();
                    form.Close();
                }
            }
        }

        [Fact]
        public void SavingTheDatabaseSettingsOfANewSiteKeepsThePasswordEncrypted()
        {
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(frmMain).Assembly.GetType("FENROBEX.Client.Winform.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["DatabasePassword"] = "secret"; // saved in clear by an earlier client
            using (Form form = new Form())
            {
                var site = new ucAddSite { Dock = DockStyle.Fill };
                form.Controls.Add(site);
                form.Show();
                Application.DoEvents();
                try
                {
                    Assert.Equal("secret", ((TextEdit)Field(site, "txtDatabasePassword")).Text);
                    ((TextEdit)Field(site, "txtDatabasePassword")).Text = "other";
                    ((CheckEdit)Field(site, "chkSaveSettings")).Checked = true;
                    Assert.NotEqual("other", settings["DatabasePassword"]);
                    Assert.Equal("other", settings.GetType().GetProperty("DatabasePassword").GetValue(settings));
                }
                finally
                {
                    settings["DatabasePassword"] = "";
                    settings.Save();
                    form.Close();
                }
            }
        }

        [Fact]
        public void AnAttachmentWithoutAnExtensionOpensItsSaveDialog()
        {
            using (Form form = new Form())
            {
                var file = new ucOpenSaveFile { FileName = "README", Dock = DockStyle.Fill };
                form.Controls.Add(file);
                form.Show();
                Application.DoEvents();
                try
                {
                    Assert.Equal("README", ((Control)Field(file, "txtName")).Text);
                    Assert.Equal(string.Empty, ((Control)Field(file, "txtType")).Text);
                }
                finally
                {
                    form.Close();
                }
            }
        }
        [Fact]
        public void CancelClosesTheProgressWindowOfAnOperationThatAllowsIt()
        {
            using (frmProgressStatus form = new frmProgressStatus(new Progress { AllowCancel = true }, "Working", frmProgressStatus.StatusIcon.NoIcon))
            {
                form.Show();
                Application.DoEvents();
                ((SimpleButton)Field(form, "cmdCancel")).PerformClick();
                Application.DoEvents();
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void AnOperationFailingUnderAProgressWindowReportsItsError()
        {
            Exception error = null;
            bool finished = false;
            var operation = new OperationWithProgress("FailingOperation", "Working", o => { throw new InvalidOperationException("broken"); });
            operation.eOperationFinished += (result, cancelled, e) => { error = e; finished = true; };

            // The window is closed as a user does once the operation has ended (stuck: after 5 s).
            int ticks = 0;
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                if (finished || ++ticks > 50)
                    foreach (Form f in Application.OpenForms.OfType<frmProgressStatus>().ToList()) f.Close();
            };
            closer.Start();
            Application.DoEvents(); // messages left by windows closed before; queued, they can end the dialog's loop at once
            try
            {
                operation.DoOperation(null);
            }
            finally
            {
                closer.Stop();
            }
            Assert.True(finished);
            Assert.IsType<InvalidOperationException>(error);
        }

        [Fact]
        public void PreferencesChangingTheLanguageTranslateTheMainWindow()
        {
            // As Program.Main loads them; the French file (English until translated) gets one French text.
            LoadLanguage("en", LanguagePack.Language.English);
            LanguagePack.Instance.SetDefaultLanguage(LanguagePack.Language.English);
            LoadLanguage("fr", LanguagePack.Language.French);
            LanguagePack.Instance.InitializeLanguage("<Messages><Message Id=\"MAIN_FormName\">Gestion PQSCADA</Message></Messages>", LanguagePack.Language.French);
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(frmMain).Assembly.GetType("FENROBEX.Client.Winform.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["Language"] = "English"; // as a first start finds it
            using (frmMain main = new frmMain())
            {
                main.Show();
                Application.DoEvents();
                Assert.DoesNotContain("Gestion PQSCADA", main.Text);
                string preferencesTitle = null;
                var messages = new System.Collections.Generic.List<string>();
                System.Windows.Forms.Timer closer = CloseMessageBoxes(messages);

                // The ribbon's Preferences button opens the dialog modally. A timer does as a user does, one step a tick
                // so that the dialog's own message loop takes the clicks: Regional Settings, the language drop-down
                // opened, French clicked in its list, a click elsewhere in the dialog, Apply.
                int step = 0, ticks = 0;
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    frmPreferences dialog = Application.OpenForms.OfType<frmPreferences>().FirstOrDefault();
                    if (dialog == null) return;
                    if (++ticks > 150) { timer.Stop(); dialog.Close(); return; } // stuck: the asserts below tell where
                    ucRegionalSettings regional = dialog.Controls.Find("ucRegionalSettings", true).OfType<ucRegionalSettings>().First();
                    PropertyInfo loading = typeof(ucBase).GetProperty("IsLoadingData", BindingFlags.NonPublic | BindingFlags.Instance);
                    LookUpEdit language = (LookUpEdit)regional.Controls.Find("cmbLanguage", true)[0];
                    ToolStripDropDown dropDown = (ToolStripDropDown)typeof(PopupBaseEdit).GetField("dropDown", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(language);
                    if (step == 0 && language.EditValue != null && !(bool)loading.GetValue(regional)) // the stored language is shown
                    {
                        TreeList navigator = (TreeList)dialog.Controls.Find("tlNavigator", true)[0];
                        navigator.SetFocusedNode(navigator.GetNodeByVisibleIndex(1));
                        Control button = language.Controls.Cast<Control>().First(); // the drop-down button
                        Click(button, new System.Drawing.Point(button.Width / 2, button.Height / 2));
                        step++;
                    }
                    else if (step == 1 && dropDown != null && dropDown.Visible)
                    {
                        ListView list = (ListView)((ToolStripControlHost)dropDown.Items[0]).Control;
                        ListViewItem french = list.Items.Cast<ListViewItem>().First(i => i.Text.Contains("French"));
                        Control items = (Control)typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list); // Mono's item area
                        System.Drawing.Rectangle r = french.Bounds;
                        Click(items, items.PointToClient(list.PointToScreen(new System.Drawing.Point(r.X + 5, r.Y + r.Height / 2))));
                        step++;
                    }
                    else if (step == 2 && !dropDown.Visible) { Click(regional, new System.Drawing.Point(5, regional.Height - 5)); step++; }
                    else if (step == 3)
                    {
                        timer.Stop();
                        ((Button)dialog.Controls.Find("cmdApply", true)[0]).PerformClick();
                        Pump(() => main.Text.StartsWith("Gestion PQSCADA") && !regional.IsLocallyChanged); // the apply has ended
                        preferencesTitle = dialog.Text;
                        dialog.DialogResult = DialogResult.Cancel; // ends its modal loop
                    }
                };
                timer.Start();
                try
                {
                    typeof(frmMain).GetMethod("barButtonItemPreferences_ItemClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { null, null });

                    Assert.Empty(messages);
                    Assert.StartsWith("Gestion PQSCADA", main.Text);
                    Assert.Equal("French", settings["Language"]);
                    // Texts the French file lacks come from English.
                    Assert.Equal("Preferences", preferencesTitle);
                }
                finally
                {
                    LanguagePack.Instance.SetDefaultLanguage(LanguagePack.Language.English);
                    settings["Language"] = "English";
                    settings.Save();
                    timer.Stop();
                    closer.Stop();
                    main.Close();
                }
            }
        }
    }
}
