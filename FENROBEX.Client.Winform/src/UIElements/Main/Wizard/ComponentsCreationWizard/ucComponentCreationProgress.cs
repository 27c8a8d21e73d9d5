/*
 * Creates a server, then a site under it, then a node, on a background worker so the wizard page
 * stays responsive. CreateComponents copies the wizard's dictionary into a WorkerArgs and hands it
 * to bgWorker; DoWork calls the repository for each step, records a thrown exception in that
 * step's failure flag, and reports 100 percent after each call that returns. ProgressChanged reads
 * the shared _CreationPhase and failure flags to fill the matching bar and icon.
 * RunWorkerCompleted turns the worker's result into one bool and a translated message and raises
 * eCreationFinished.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using FENROBEX.DBFramework;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Server;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Proxy;

using FENROBEX.Client.Winform.Utils;


namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.ComponentsCreationWizard
{
    public partial class ucComponentCreationProgress : ucWizardPageBase
    {

        #region worker arguments
        /// <summary>
        /// Carries the wizard's values from the UI thread into DoWork as the single argument of
        /// RunWorkerAsync, so the worker never reads the dictionary itself.
        /// </summary>
        private class WorkerArgs
        {
            /// <summary>
            /// Database engine.
            /// </summary>
            public string DatabaseEngineName;
            /// <summary>
            /// Username.
            /// </summary>
            public string Username;
            /// <summary>
            /// Password.
            /// </summary>
            public string Password;
            /// <summary>
            /// Server name.
            /// </summary>
            public string ServerName;
            /// <summary>
            /// Site name.
            /// </summary>
            public string SiteName;
            /// <summary>
            /// Node name.
            /// </summary>
            public string NodeName;
            /// <summary>
            /// Node IP Address.
            /// </summary>
            public string IPAddress;
            /// <summary>
            /// URL.
            /// </summary>
            public Uri URL;
            /// <summary>
            /// GMTOffset.
            /// </summary>
            public long GMTOffset;            
        }
        #endregion worker arguments

        #region enums
        /// <summary>
        /// in what phase are we in component creation.
        /// </summary>
        private enum CreatePhase { ServerPhase, SitePhase, NodePhase }
        #endregion enums

        #region fields
        /// <summary>
        /// locker for error results.
        /// </summary>
        object _PhaseLock = new object();

        /// <summary>
        /// wheather the server failed creation.
        /// </summary>
        bool _ServerFailedCreation;
        /// <summary>
        /// whether the site failed creation.
        /// </summary>
        bool _SiteFailedCreation;
        /// <summary>
        /// whether the node failed creation.
        /// </summary>
        bool _NodeFailedCreation;

        /// <summary>
        /// Creation phase.
        /// </summary>
        CreatePhase _CreationPhase;
        #endregion fields

        #region delegates & events
        /// <summary>
        /// notify creation finished delegate.
        /// </summary>
        /// <param name="result">result oif the process.</param>
        /// <param name="msg">message.</param>
        public delegate void NotifyCreationFinished__delegate(bool result,string msg);
        /// <summary>
        /// event fired when the component creation has finished.
        /// </summary>
        public event NotifyCreationFinished__delegate eCreationFinished;
        /// <summary>
        /// notify listeners that component creation has finished.
        /// </summary>
        /// <param name="result">whether operation succeded or not.</param>
        /// <param name="msg">message.</param>
        private void NotifyCreationFinished(bool result,string msg)
        {
            // With no subscribers the event field is null, so the check avoids a
            // NullReferenceException when nobody listens.
            if (eCreationFinished != null)
            {
                eCreationFinished(result,msg);
            }
        }
        #endregion delegates & events

        #region properties
        #endregion properties

        #region constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public ucComponentCreationProgress()
        {
            // InitializeComponent also attaches the three bgWorker handlers, so the worker is
            // ready before CreateComponents can be called.
            InitializeComponent();

            // All three flags start false; DoWork only ever sets them to true, and the final
            // result needs all of them still false.
            _ServerFailedCreation = false;
            _SiteFailedCreation = false;
            _NodeFailedCreation = false;
        }
        #endregion constructors

        #region properties
        /// <summary>
        /// Load language.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            // Replaces the designer's English defaults with translated texts and appends "..." to
            // each.
            lblTitle.Text = LanguageManager.Translate("WizardComponentsCreation_CreationProgressPage_Title") + "...";
            lblServerProgress.Text = LanguageManager.Translate("WizardComponentsCreation_CreationProgressPage_ServerProgress") + "...";
            lblSiteProgress.Text = LanguageManager.Translate("WizardComponentsCreation_CreationProgressPage_SiteProgress") + "...";
            lblNodeProgress.Text = LanguageManager.Translate("WizardComponentsCreation_CreationProgressPage_NodeProgress") + "...";
        }
        #endregion properties
        #region methods
        /// <summary>
        /// Create components with the following data.
        /// </summary>
        /// <param name="data">data to create.</param>
        public void CreateComponents(Dictionary<string, object> data)
        {
            // An empty dictionary starts no worker, so eCreationFinished is not raised for that
            // call.
            if (data.Count == 0)
            {
                return;
            }
            
            // Every key must be present, or the dictionary indexer throws KeyNotFoundException;
            // "as" turns a value of the wrong type into null, while the GMTOffset unboxing throws
            // InvalidCastException unless the stored object is a boxed long (a boxed int fails).
            WorkerArgs args = new WorkerArgs()
            {
               DatabaseEngineName = data["ServerEngine"] as string, Username = data["Username"] as string,                
               Password = data["Password"] as string, ServerName = data["ServerName"] as string, SiteName = data["SiteName"] as string,
               NodeName = data["NodeName"] as string, IPAddress = data["IPAddress"] as string, URL = data["URL"] as Uri, GMTOffset = (long)data["GMTOffset"]               
            };

            // The handlers run on the worker thread, and RunWorkerAsync throws
            // InvalidOperationException if the worker is still busy from an earlier call.
            bgWorker.RunWorkerAsync(args);            
        }
        #endregion methods

        #region event handler


        #region bgWorker event handler

        /// <summary>
        /// Background worker do work event handler.
        /// </summary>
        /// <param name="sender">source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // One NodeCreationData is reused for all three create calls; its fields are rewritten
            // before each step, so any field not rewritten keeps its value from the step before.
            NodeCreationData nodeData = new NodeCreationData();
            WorkerArgs worker = e.Argument as WorkerArgs;                       
            string parentPhysicalName = string.Empty;
            string serverEngine = worker.DatabaseEngineName;
            string userName = worker.Username;
            string password = worker.Password;
            string serverName = worker.ServerName;
            string siteName = worker.SiteName;
            string nodeName = worker.NodeName;
            string ipAddress = worker.IPAddress;
            Uri url = worker.URL;
            long gmtOffset = worker.GMTOffset;
            double increment = 0.3333333333333333;
            string serverUrl = url.ToString();
          

            // For the server step the record carries the server name and an empty parent, because
            // the server is the top of the hierarchy.
            nodeData.DatabaseServerName = serverEngine;
            nodeData.DatabaseUserID = userName;
            nodeData.DatabasePassword = password;
            nodeData.ParentPhysicalName = string.Empty;
            nodeData.NodeName = serverName;
            //first create server, because node and site depend on it.
            this._CreationPhase = CreatePhase.ServerPhase;
            try
            {
                // The URL is passed both as a Uri and as its string form.
                FENROBEXRepository.Instance.CreateServer(url, DataSourceType.MsSQL_Local, serverUrl, nodeData);

                // Progress is reported only when the create call returns; when it throws, no
                // progress is reported and the bar stays empty.
                bgWorker.ReportProgress(100);
            }
            catch
            {
                
                // The exception is logged and swallowed, so the run still goes on to look up the
                // server and try the site and node.
                Globals.Log.Report(LogType.FileOnly, "Error creating Server with new database", "system");
                _ServerFailedCreation = true;
            }

            FENROBEXProxyFactory.Bindings serverBindings;
            // The server is read back by URL even if its creation threw; an exception here or
            // below ends DoWork and reaches RunWorkerCompleted as e.Error.
            SolsaVelServerRecord newServ = FENROBEXRepository.Instance.GetServer(url, out serverBindings);

            FENROBEXRepository.Instance.GetManager(newServ.PhysicalName);

            // The refresh happens before the site is created, and its physical name becomes the
            // site's parent.
            FENROBEXRepository.Instance.ServerCleanAndRefreshAll(newServ.PhysicalName);
            parentPhysicalName = newServ.PhysicalName;
            //set names in "nodeData"
            nodeData.DatabaseServerName = serverEngine;
            nodeData.DatabaseUserID = userName;
            nodeData.DatabasePassword = password;
            nodeData.ParentPhysicalName = parentPhysicalName;
            // The site reuses the wizard's database credentials but takes its name from SiteName
            // and its parent from the server's physical name.
            nodeData.NodeName = siteName;
            string user, pass;
            //get user and password from Configuration.
            FENROBEXRepository.Instance.GetUserCredentialsFromConfiguration(serverUrl,
                    out user, out pass);
            try
            {
                // The site and node calls authenticate with the credentials read from
                // configuration for this server URL, not with the wizard's user name and password,
                // which only go into nodeData.
                FENROBEXRepository.Instance.CreateSite(user,pass,ServerOperation.Start, DataSourceType.MsSQL_Local, newServ.PhysicalName, nodeData);

                // The phase switches only after CreateSite returns, so a throwing CreateSite
                // leaves it at ServerPhase.
                _CreationPhase = CreatePhase.SitePhase;
                bgWorker.ReportProgress(100);
            }
            catch
            {
                Globals.Log.Report(LogType.FileOnly, "Error while trying to create site with new database.", "system");
                _SiteFailedCreation = true;
            }

            //set names in "nodeData"
            nodeData.DatabaseServerName = serverEngine;
            nodeData.DatabaseUserID = userName;
            nodeData.DatabasePassword = password;
            // Only the node step sets DeviceIP and GMTOffset.
            nodeData.NodeName = nodeName;
            nodeData.DeviceIP = ipAddress;
            nodeData.GMTOffset = gmtOffset;

            Dictionary<string, string> serverURLs;
            // The node is parented to the first local component of the new server, so site
            // creation has to come first.
            List<SolsaVelDescriptor> servers = newServ.GetLocalComponents(out serverURLs);

            // With no local component there is no parent for the node, so the run ends as failed
            // here and skips the final refresh and pause.
            if (servers == null || servers.Count == 0)
            {
                e.Result = false;
                return;
            }
            else
            {
                parentPhysicalName = servers[0].PhysicalName;
            }

            //set parent for node to be created.
            nodeData.ParentPhysicalName = parentPhysicalName;
           
            try
            {
                // As with the site, the phase moves to NodePhase only after CreateNode returns.
                FENROBEXRepository.Instance.CreateNode(user,pass, DataSourceType.MsSQL_Local, newServ.PhysicalName, nodeData);
                _CreationPhase = CreatePhase.NodePhase;
                bgWorker.ReportProgress(100);
            }
            catch
            {
                Globals.Log.Report(LogType.FileOnly, "Failed to create node with new database.", "system");
                _NodeFailedCreation = true;

            }

            FENROBEXRepository.Instance.ServerCleanAndRefreshAll(newServ.PhysicalName);
            // This pauses the worker thread, not the UI thread, for two seconds before the result
            // is set and RunWorkerCompleted runs.
            System.Threading.Thread.Sleep(2000);
            // Example: if only CreateSite threw, _SiteFailedCreation is true and the result is
            // false, even though the server and node calls returned normally.
            if (_ServerFailedCreation == false && _SiteFailedCreation == false && _NodeFailedCreation == false)
            {
                e.Result = true;
            }
            else
            {
                e.Result = false;
            }

        }

        /// <summary>
        /// background worker progress changed event handler.
        /// </summary>
        /// <param name="sender">source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this handler on the UI thread, so the controls can be
            // changed here; the bar is chosen by the shared _CreationPhase field, not by anything
            // carried in the event arguments.
            switch (_CreationPhase)
            {
                case CreatePhase.ServerPhase:
                    // DoWork always reports 100, so the bar jumps from empty to full.
                    progressBarServer.EditValue = (int)e.ProgressPercentage;
                    if (_ServerFailedCreation)
                    {
                        peResultServer.Image = Properties.Resources.error1;
                    }
                    else
                    {
                        peResultServer.Image = Properties.Resources.check;
                    }
                    break;

                case CreatePhase.SitePhase:
                    // The site bar is filled only after _CreationPhase has moved to SitePhase.
                    progressBarSite.EditValue = (int)e.ProgressPercentage;
                    if (_SiteFailedCreation)
                    {
                        peResultSite.Image = Properties.Resources.error1;
                    }
                    else
                    {
                        peResultSite.Image = Properties.Resources.check;
                    }
                    break;
                case CreatePhase.NodePhase:
                    progressBarNode.EditValue = (int)e.ProgressPercentage;
                    if (_NodeFailedCreation)
                    {
                        peResultNode.Image = Properties.Resources.error1;
                    }
                    else
                    {
                        peResultNode.Image = Properties.Resources.check;

                    }
                    break;

            }
        }

        /// <summary>
        /// BackgroundWorker run worker completed event handler.
        /// </summary>
        /// <param name="sender">souce of the event</param>
        /// <param name="e">Event args.</param>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {            
            // A failure in any step, or an exception, marks all three icons as errors, even for
            // steps that succeeded.
            string msg = string.Empty;
            // The cast assumes DoWork set e.Result whenever it completed without an error. If
            // DoWork threw, e.Result is not read and the run is reported as failed.
            bool result = e.Error == null && (bool)e.Result;
            if (result)
            {
                 msg = LanguageManager.Translate("WizardComponentCreation_FinishedSuccessfullyMsg");
            }
            else
            {
                peResultNode.Image = Properties.Resources.error1;
                peResultServer.Image = Properties.Resources.error1;
                peResultSite.Image = Properties.Resources.error1;
                msg = LanguageManager.Translate("WizardComponentCreation_FailedMsg");    
            }

            // Listeners get the same bool that decided the message, plus the translated text to
            // show.
            NotifyCreationFinished(result, msg);
        }

        #endregion bgWorker event handler

        #endregion event handler
    }
}
