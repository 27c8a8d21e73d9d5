/*
 * Handles the tree-driven commands of the main form: creating, stopping, rerunning, editing,
 * deleting and refreshing jobs and viewing their events; creating, editing and deleting templates;
 * and opening server and manager dialogs. Most job and template commands take the same path: read
 * the selection from treeContainer, resolve a site record through FENROBEXRepository, confirm the
 * related server answers CheckServerConnection, pass AuthenticateUserAndAuthrizeAction for the
 * matching ServerOperation, then show a modal wizard or confirmation and call the site record.
 * Successful adds and deletes queue the site in the repository refresh queue as a Configuration
 * component, while job edits hard-refresh the tree instead. Server commands resolve a manager from
 * the first selected node's second column and require it to be running before opening their
 * dialog.
 */
#region [ Using Directives ]

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.ComponentsCreationWizard;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Server;

#endregion

namespace FENROBEX.Client.Winform
{
    public partial class frmMain
    {
        #region Job

        /// <summary>
        /// Opens the job type wizard for exactly one selected site. The selection may be a record
        /// itself or a tree node; zero or several selected items leave componentRecord null and the
        /// method returns with no message.
        /// </summary>
        private void AddJob()
        {
            List<object> selectedItems = treeContainer.GetSelectedComponents();
            SolsaVelRecord componentRecord;
            if (selectedItems == null || selectedItems.Count == 0 || selectedItems.Count > 1)
                componentRecord = null;
            else
            {
                componentRecord = selectedItems[0] as SolsaVelRecord;
                if (componentRecord == null)
                {
                    TreeListNode node = selectedItems[0] as TreeListNode;
                    if (node != null)
                    {
                        // Column 1 of the node holds a colon-separated string, and only its first
                        // part is the component key; for example "A:B" gives info[0] = "A", and a
                        // value with no colon is used whole.
                        string connectionInfo = (string)node.GetValue(1);
                        string[] info = connectionInfo.Split(':');
                        string rootName = (string)node.RootNode.GetValue(1);

                        // The root node's column 1 is passed as the first lookup argument and the
                        // key from the selected node as the second; a failed lookup ends the
                        // action silently.
                        if (!FENROBEXRepository.Instance.TryGetComponent(rootName, info[0], out componentRecord))
                            return;
                    }
                }
            }

            if (componentRecord == null)
                return;

            // Only site records can own jobs, so any other kind of component ends the action here.
            if (componentRecord != null && !(componentRecord is SolsaVelSiteRecord))
                return;

            // The server is fetched from the repository by the physical name of the site's related
            // server; a null result stops the action without a message.
            SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(componentRecord.RelatedServer.PhysicalName);
            if (server == null)
                return;

            // Reachability is checked before authorization, so a server that is down produces a
            // translated warning naming its VirtualName instead of an authorization attempt.
            if (!server.CheckServerConnection())
            {
                string message = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
                MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Adding a job is authorized as AddConfigurations on this site's physical name; on
            // refusal the method just returns.
            if (!AuthenticateUserAndAuthrizeAction(server, componentRecord.PhysicalName, ServerOperation.AddConfigurations))
                return;

            // Tree status is saved under the site's physical name before the modal wizard runs and
            // before the refresh that may follow it.
            treeContainer.SaveTreeListStatus(componentRecord.PhysicalName);
            // The wizard needs LoadLanguage and LoadData called before it is shown modally.
            frmJobTypeSelectorWizard jobTypeSelectorWizard = new frmJobTypeSelectorWizard(componentRecord);
            jobTypeSelectorWizard.LoadLanguage();
            jobTypeSelectorWizard.LoadData();
            jobTypeSelectorWizard.Owner = this;

            jobTypeSelectorWizard.ShowDialog(this);

            // Only a completed wizard queues the site for a repository refresh and resets the menu
            // buttons for the Jobs view.
            if (!jobTypeSelectorWizard.Canceled)
            {
                // Add this server to repository refreash queue
                FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(server.PhysicalName, componentRecord.PhysicalName, Server.Common.Network.SolsaVel.SolsaVelInfo.ComponentType.Configuration);

                // Reset Trees
                ResetMenuButtons(UIElements.Main.TreeList.ucMainTreeList.TreeListView.JobsView, null);
            }
        }

        /// <summary>
        /// Stops the selected job after a Yes/No confirmation. It has no authorization step, and
        /// although every check runs for any non-empty selection, the stop itself happens only when
        /// exactly one item is selected.
        /// </summary>
        private void StopJob()
        {
            SolsaVelRecord componentRecord;
            List<object> selectedItems = treeContainer.GetSelectedComponents();
            if (selectedItems == null || selectedItems.Count == 0)
                return;
            // The first selected item must be a job node with a parent; the parent's column 1
            // yields the site key and the root's column 1 the repository name.
            TreeListNode node = selectedItems[0] as TreeListNode;
            TreeListNode parentNode = node.ParentNode;
            string connectionInfo = (string)parentNode.GetValue(1);
            string[] info = connectionInfo.Split(':');
            string rootName = (string)node.RootNode.GetValue(1);

            if (!FENROBEXRepository.Instance.TryGetComponent(rootName, info[0], out componentRecord))
                return;

            if (!(componentRecord is SolsaVelSiteRecord))
                return;

            // Unlike AddJob, the server is taken straight from the site's RelatedServer rather
            // than fetched again from the repository.
            SolsaVelServerRecord server = componentRecord.RelatedServer;
            if (server == null)
                return;

            if (!server.CheckServerConnection())
            {
                string message = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
                MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (selectedItems.Count == 1)
            {
                // Job nodes store their string id in column 1, and the site's Jobs collection is
                // indexed by that id.
                string id = (string)(node).GetValue(1);
                JobRecord job = (componentRecord as SolsaVelSiteRecord).Jobs[id];

                // Button2 makes No the default answer, so pressing Enter does not stop the job.
                DialogResult message = MessageBox.Show(this, LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_StopJob_Message"), string.Empty,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                if (message == DialogResult.Yes)
                {
                    (componentRecord as SolsaVelSiteRecord).StopJob(job, 120);

                    // This acknowledgement is shown once StopJob returns, whatever the server did
                    // with the request.
                    MessageBox.Show(this, LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_StopJobReceived_Message"), string.Empty,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Reruns the selected job after authorization as ReProcessJobResults, with no confirmation
        /// dialog. The site is resolved the same way as in StopJob, and the call is made only for a
        /// single selection.
        /// </summary>
        private void RerunJob()
        {
            SolsaVelRecord componentRecord;
            List<object> selectedItems = treeContainer.GetSelectedComponents();
            if (selectedItems == null || selectedItems.Count == 0)
                return;
            TreeListNode node = selectedItems[0] as TreeListNode;
            TreeListNode parentNode = node.ParentNode;
            string connectionInfo = (string)parentNode.GetValue(1);
            string[] info = connectionInfo.Split(':');
            string rootName = (string)node.RootNode.GetValue(1);

            if (!FENROBEXRepository.Instance.TryGetComponent(rootName, info[0], out componentRecord))
                return;

            if (!(componentRecord is SolsaVelSiteRecord))
                return;

            // Here the server is looked up by the root node's column 1 value, the same name used
            // as the first argument of the component lookup.
            SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(rootName);
            if (server == null)
                return;

            if (!server.CheckServerConnection())
            {
                string message = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
                MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A refused authorization returns silently before any job is read.
            if (!AuthenticateUserAndAuthrizeAction(server, componentRecord.PhysicalName, ServerOperation.ReProcessJobResults))
                return;

            if (selectedItems.Count == 1)
            {
                string id = (string)(node).GetValue(1);
                // The job is read through GetJobConfiguration by id rather than through the Jobs
                // indexer used by StopJob and DeleteJob.
                JobRecord job = (componentRecord as SolsaVelSiteRecord).GetJobConfiguration(id);
                (componentRecord as SolsaVelSiteRecord).RerunJob(job, 120);
            }
        }

        /// <summary>
        /// Opens the edit wizard that matches the job's JobEnumType. Each case builds the wizard
        /// around the job, calls LoadLanguage and LoadData, shows it modally and copies its
        /// Canceled flag. A null job returns at once.
        /// </summary>
        private void ModifyJob(JobRecord job)
        {
            if (job == null)
                return;
            
            // Starts false, so a job type with no case below shows no dialog and still leads to a
            // hard refresh of the tree.
            bool canceled = false;

            switch (job.Job.JobEnumType)
            {
                case UIElements.Main.Wizard.JobWizard.JobType.COMTRADE:
                    UIElements.Main.Wizard.JobWizard.JobCOMTRADEWizard.frmJobCOMTRADEWizard frmJobCOMTRADEWizard = new UIElements.Main.Wizard.JobWizard.JobCOMTRADEWizard.frmJobCOMTRADEWizard(job);
                    frmJobCOMTRADEWizard.LoadLanguage();
                    frmJobCOMTRADEWizard.LoadData();
                    frmJobCOMTRADEWizard.ShowDialog(this);
                    canceled = frmJobCOMTRADEWizard.Canceled;
                    break;
                case UIElements.Main.Wizard.JobWizard.JobType.PQZIP:
                    UIElements.Main.Wizard.JobWizard.JobPQZIPWizard.frmJobPQZIPWizard frmJobPQZIPWizard = new UIElements.Main.Wizard.JobWizard.JobPQZIPWizard.frmJobPQZIPWizard(job);
                    frmJobPQZIPWizard.LoadLanguage();
                    frmJobPQZIPWizard.LoadData();
                    frmJobPQZIPWizard.ShowDialog(this);
                    canceled = frmJobPQZIPWizard.Canceled;
                    break;
                case UIElements.Main.Wizard.JobWizard.JobType.PQDIF:
                    UIElements.Main.Wizard.JobWizard.JobPQDIFWizard.frmJobPQDIFWizard frmJobPQDIFWizard = new UIElements.Main.Wizard.JobWizard.JobPQDIFWizard.frmJobPQDIFWizard(job);
                    frmJobPQDIFWizard.LoadLanguage();
                    frmJobPQDIFWizard.LoadData();
                    frmJobPQDIFWizard.ShowDialog(this);
                    canceled = frmJobPQDIFWizard.Canceled;
                    break;
                case UIElements.Main.Wizard.JobWizard.JobType.Notification:
                    UIElements.Main.Wizard.JobWizard.JobNotificationWizard.frmJobNotificationWizard frmJobNotificationWizard = new UIElements.Main.Wizard.JobWizard.JobNotificationWizard.frmJobNotificationWizard(job);
                    frmJobNotificationWizard.LoadLanguage();
                    frmJobNotificationWizard.LoadData();
                    frmJobNotificationWizard.ShowDialog(this);
                    canceled = frmJobNotificationWizard.Canceled;
                    break;

                case UIElements.Main.Wizard.JobWizard.JobType.Report:
                    UIElements.Main.Wizard.JobWizard.JobReportWizard.frmJobReportWizard frmJobReportWizard = new UIElements.Main.Wizard.JobWizard.JobReportWizard.frmJobReportWizard(job);
                    frmJobReportWizard.LoadLanguage();
                    frmJobReportWizard.LoadData();
                    frmJobReportWizard.ShowDialog(this);
                    canceled = frmJobReportWizard.Canceled;
                    break;

                case UIElements.Main.Wizard.JobWizard.JobType.DeviceFirmwareAndConfigurationUpdate:
                    UIElements.Main.Wizard.JobWizard.JobDeviceFirmwareAndConfigurationUpdateWizard.frmJobDeviceFirmwareAndConfigurationUpdateWizard frmJobEmailNotificationWizard = new UIElements.Main.Wizard.JobWizard.JobDeviceFirmwareAndConfigurationUpdateWizard.frmJobDeviceFirmwareAndConfigurationUpdateWizard(job);
                    frmJobEmailNotificationWizard.LoadLanguage();
                    frmJobEmailNotificationWizard.LoadData();
                    frmJobEmailNotificationWizard.ShowDialog(this);
                    canceled = frmJobEmailNotificationWizard.Canceled;
                    break;
                case UIElements.Main.Wizard.JobWizard.JobType.Energy:
                    UIElements.Main.Wizard.JobWizard.JobEnergyWizard.frmJobEnergyWizard frmJobEnergyWizard = new UIElements.Main.Wizard.JobWizard.JobEnergyWizard.frmJobEnergyWizard(job);
                    frmJobEnergyWizard.LoadLanguage();
                    frmJobEnergyWizard.LoadData();
                    frmJobEnergyWizard.ShowDialog(this);
                    canceled = frmJobEnergyWizard.Canceled;
                    break;
            }

            // After an edit the tree is rebuilt directly with HardRefreshTreeList instead of
            // queuing the site for a repository refresh.
            if (!canceled)
                HardRefreshTreeList();

            
        }

        /// <summary>
        /// Deletes one or several selected jobs of a site after the connection and
        /// DeleteConfigurations checks. The site is resolved from the first node only, so every
        /// selected job is looked up in that one site. Errors inside the delete step are logged,
        /// not shown to the user.
        /// </summary>
        private void DeleteJob()
        {
            SolsaVelRecord componentRecord;
            List<object> selectedItems = treeContainer.GetSelectedComponents();
            if (selectedItems == null || selectedItems.Count == 0)
                return;
            TreeListNode node = selectedItems[0] as TreeListNode;
            TreeListNode parentNode = node.ParentNode;
            string connectionInfo = (string)parentNode.GetValue(1);
            string[] info = connectionInfo.Split(':');
            string rootName = (string)node.RootNode.GetValue(1);

            if (!FENROBEXRepository.Instance.TryGetComponent(rootName, info[0], out componentRecord))
                return;

            if (!(componentRecord is SolsaVelSiteRecord))
                return;

            SolsaVelServerRecord server = componentRecord.RelatedServer;
            if (server == null)
                return;

            if (!server.CheckServerConnection())
            {
                string message = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
                MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!AuthenticateUserAndAuthrizeAction(server, componentRecord.PhysicalName, ServerOperation.DeleteConfigurations))
                return;

            try
            {   
                // A single selection asks for confirmation here; several selections go to the
                // multi-progress dialog instead.
                if (selectedItems.Count == 1)
                {
                    string id = (string)(node).GetValue(1);
                    // ContainsKey skips a job node whose id is no longer in the site, so nothing
                    // is shown and nothing is deleted.
                    if ((componentRecord as SolsaVelSiteRecord).Jobs.ContainsKey(id))
                    {
                        JobRecord job = (componentRecord as SolsaVelSiteRecord).Jobs[id];
                        DialogResult message = MessageBox.Show(this, LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_DeleteJob_Message"), string.Empty,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                        if (message == DialogResult.Yes)
                        {
                            (componentRecord as SolsaVelSiteRecord).DeleteJob(job, 120);

                            // Add this server to repository refreash queue
                            FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(componentRecord.RelatedServer.PhysicalName, componentRecord.PhysicalName, Server.Common.Network.SolsaVel.SolsaVelInfo.ComponentType.Configuration);
                        }

                    }
                }
                else
                {
                    // Builds an id-to-JobRecord map from every selected node; a selected item that
                    // is not a TreeListNode, an id missing from Jobs, or a repeated id throws, and
                    // the catch below logs it.
                    Dictionary<object, object> jobs = new Dictionary<object, object>();
                    foreach (TreeListNode jobRow in selectedItems)
                    {
                        string id = (string)jobRow.GetValue(1);
                        JobRecord job = (componentRecord as SolsaVelSiteRecord).Jobs[id];
                        jobs.Add(id, job);
                    }

                    // The map and the DeleteJobs operation are handed to a modal multi-progress
                    // dialog.
                    UIElements.Main.frmMultiProgressJobs frmMultiProgressJobs =
                        new UIElements.Main.frmMultiProgressJobs(ucMutliProgressBase.Operation.DeleteJobs, jobs);

                    frmMultiProgressJobs.LoadLanguage();
                    frmMultiProgressJobs.ShowDialog(this);

                    // The site is queued for refresh only when that dialog was not canceled.
                    if (!frmMultiProgressJobs.Canceled)
                        FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(componentRecord.RelatedServer.PhysicalName, componentRecord.PhysicalName, Server.Common.Network.SolsaVel.SolsaVelInfo.ComponentType.Configuration);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the single or multi path ends up here and is logged as an
                // Error under "system".
                Globals.Log.Report(LogType.Error, "There was a problem deleting a task.", ex, "system");
            }
            
        }

        /// <summary>
        /// Queues a repository refresh for a selected site record. A tree node selection casts to
        /// null and fails the site check, and no connection or authorization check is made.
        /// </summary>
        private void RefreshJob()
        {
            List<object> selectedItems = treeContainer.GetSelectedComponents();
            if (selectedItems == null || selectedItems.Count == 0)
                return;

            SolsaVelRecord componentRecord = selectedItems[0] as SolsaVelRecord;

            if (!(componentRecord is SolsaVelSiteRecord))
                return;

            // Even with several records selected, only a single selection queues the refresh.
            if (selectedItems.Count == 1)
            {
                // Add this server to repository refreash queue
                FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(componentRecord.RelatedServer.PhysicalName, componentRecord.PhysicalName, Server.Common.Network.SolsaVel.SolsaVelInfo.ComponentType.Configuration);
            }
        }

        // Event Log
        private void EventLog(JobRecord job)
        {
            if (job == null)
                return;

            // The parent's physical name is used whole for the repository lookup, while only its
            // part before the first colon is sent with the event request.
            string rootName = job.ParentComponent.PhysicalName;
            string[] rootInfo = rootName.Split(':');
            SolsaVelServerRecord server = job.ParentComponent.RelatedServer;

            // The request covers the job's events over the widest possible time range, from
            // DateTime.MinValue to DateTime.MaxValue, sorted newest first by timestamp.
            EventRequest request = new EventRequest(Guid.Empty);
            request.JobName = job.Job.JobID;
            request.Filter = EventRequest.EventsFilterEnum.JobEvents;
            request.StartTime = DateTime.MinValue;
            request.EndTime = DateTime.MaxValue;
            request.PrimarySortField = EventRequest.EventSortField.EventTimestamp;
            request.PrimarySortDirection = EventRequest.SortDirection.Descending;
            // The events are requested from the server before the viewer form is created.
            server.GetComponentEvents(rootInfo[0], request);

            UIElements.Main.frmEventViewer frmEventLogs = new UIElements.Main.frmEventViewer();
            SolsaVelRecord component;
            // The lookup takes the server's physical name first and the full parent name second;
            // if it fails, the viewer's Component is left unset.
            if (FENROBEXRepository.Instance.TryGetComponent(server.PhysicalName, rootName, out component))
                frmEventLogs.Component = component;

            // The viewer is restricted to job events before its language is loaded and it is
            // shown.
            frmEventLogs.View = UIElements.Main.ucEventViewerData.EventView.JobsOnly;

            frmEventLogs.LoadLanguage();
            frmEventLogs.ShowDialog(this);
        }

        #endregion

        #region Template

        /// <summary>
        /// Opens the template wizard for exactly one selected site, resolving the selection the
        /// same way as AddJob but taking the server from RelatedServer and authorizing AddTemplate.
        /// </summary>
        private void AddTemplate()
        {
            List<object> selectedItems = treeContainer.GetSelectedComponents();
            SolsaVelRecord componentRecord;
            if (selectedItems == null || selectedItems.Count == 0 || selectedItems.Count > 1)
                componentRecord = null;
            else
            {
                componentRecord = selectedItems[0] as SolsaVelRecord;
                if (componentRecord == null)
                {
                    TreeListNode node = selectedItems[0] as TreeListNode;
                    if (node != null)
                    {
                        string connectionInfo = (string)node.GetValue(1);
                        string[] info = connectionInfo.Split(':');
                        string rootName = (string)node.RootNode.GetValue(1);

                        if (!FENROBEXRepository.Instance.TryGetComponent(rootName, info[0], out componentRecord))
                            return;
                    }
                }
            }

            if (componentRecord == null)
                return;
            
            if (componentRecord != null && !(componentRecord is SolsaVelSiteRecord))
                return;

            SolsaVelServerRecord server = componentRecord.RelatedServer;
            if (server == null)
                return;

            if (!server.CheckServerConnection())
            {
                string message = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
                MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!AuthenticateUserAndAuthrizeAction(server, componentRecord.PhysicalName, ServerOperation.AddTemplate))
                return;

            // As in AddJob, the tree status is saved before the modal wizard runs.
            treeContainer.SaveTreeListStatus(componentRecord.PhysicalName);
            // This constructor takes the site record, while ModifyTemplate passes an existing
            // TemplateRecord; only LoadLanguage is called before showing.
            UIElements.Main.Wizard.TemplateWizard.frmTemplateWizard frmTemplateWizard = new UIElements.Main.Wizard.TemplateWizard.frmTemplateWizard(componentRecord);
            frmTemplateWizard.LoadLanguage();
            frmTemplateWizard.ShowDialog(this);

            if (!frmTemplateWizard.Canceled)
            {
                // On success the menu buttons are reset first and the site is then queued for
                // refresh, the reverse of the order in AddJob.
                ResetMenuButtons(UIElements.Main.TreeList.ucMainTreeList.TreeListView.JobsView, null);

                // Add this server to repository refreash queue
                FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(componentRecord.RelatedServer.PhysicalName, componentRecord.PhysicalName, Server.Common.Network.SolsaVel.SolsaVelInfo.ComponentType.Configuration);
            }
        }

        /// <summary>
        /// Opens the template wizard on an existing template. No server check, authorization or
        /// tree refresh happens here, and a null template returns at once.
        /// </summary>
        private void ModifyTemplate(TemplateRecord template)
        {
            if (template == null)
                return;

            UIElements.Main.Wizard.TemplateWizard.frmTemplateWizard frmTemplateWizard = new UIElements.Main.Wizard.TemplateWizard.frmTemplateWizard(template);
            frmTemplateWizard.LoadLanguage();
            frmTemplateWizard.ShowDialog(this);

            bool canceled = frmTemplateWizard.Canceled;
        }

        /// <summary>
        /// Deletes one or several selected templates of a site after the connection and
        /// DeleteTemplate checks, resolving the site from the first node as DeleteJob does. There
        /// is no try/catch, so exceptions reach the caller.
        /// </summary>
        private void DeleteTemplate()
        {
            SolsaVelRecord componentRecord;
            List<object> selectedItems = treeContainer.GetSelectedComponents();
            if (selectedItems == null || selectedItems.Count == 0)
                return;
            TreeListNode node = selectedItems[0] as TreeListNode;
            TreeListNode parentNode = node.ParentNode;
            string connectionInfo = (string)parentNode.GetValue(1);
            string[] info = connectionInfo.Split(':');
            string rootName = (string)node.RootNode.GetValue(1);

            if (!FENROBEXRepository.Instance.TryGetComponent(rootName, info[0], out componentRecord))
                return;

            if (!(componentRecord is SolsaVelSiteRecord))
                return;

            SolsaVelServerRecord server = componentRecord.RelatedServer;
            if (server == null)
                return;

            if (!server.CheckServerConnection())
            {
                string message = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
                MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (!AuthenticateUserAndAuthrizeAction(server, componentRecord.PhysicalName, ServerOperation.DeleteTemplate))
                return;

            if (selectedItems.Count == 1)
            {
                DialogResult message = MessageBox.Show(this, LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_DeleteTemplate_Message"), string.Empty,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (message == DialogResult.Yes)
                {
                    // Template nodes hold a boxed int id in column 1, unlike the string ids of job
                    // nodes, so the cast must be to int.
                    int id = (int)(node).GetValue(1);
                    (componentRecord as SolsaVelSiteRecord).DeleteTemplate(id, 120);

                    // Add this server to repository refreash queue
                    FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(componentRecord.RelatedServer.PhysicalName, componentRecord.PhysicalName, Server.Common.Network.SolsaVel.SolsaVelInfo.ComponentType.Configuration);
                }
            }
            else
            {
                // Every selected node is cast to TreeListNode and its int id is looked up in
                // Templates; a repeated id makes Add throw.
                Dictionary<object, object> cTemplates = new Dictionary<object, object>();
                foreach (TreeListNode templateRow in selectedItems)
                {
                    int id = (int)(templateRow).GetValue(1);
                    TemplateRecord cTemplate = (componentRecord as SolsaVelSiteRecord).Templates[id];
                    cTemplates.Add(id, cTemplate);
                }
                // The id-to-TemplateRecord map goes to a modal multi-progress dialog with the
                // DeleteTemplates operation; no refresh is queued after it.
                UIElements.Main.frmMultiProgressTemplates frmMultiProgressTemplates =
                    new UIElements.Main.frmMultiProgressTemplates(ucMutliProgressBase.Operation.DeleteTemplates, cTemplates);

                
                frmMultiProgressTemplates.LoadLanguage();
                frmMultiProgressTemplates.ShowDialog(this);
            }
            
        }

        #endregion Template

        #region Server
        /// <summary>
        /// Opens the add-server dialog. When a tree node is selected, its column 1 must name a
        /// known manager that is running; with no node selected the dialog opens without that
        /// check.
        /// </summary>
        private void AddServer()
        {
            // OfType keeps only tree nodes, so a record in the selection is ignored.
            List<DevExpress.XtraTreeList.Nodes.TreeListNode> sender = treeContainer.GetSelectedComponents().OfType<DevExpress.XtraTreeList.Nodes.TreeListNode>().ToList();
            if (sender != null && sender.Count > 0)
            {
                string connectionInfo = (string)(sender[0]).GetValue(1);
                SolsaVelManagerRecord manager = FENROBEXRepository.Instance.GetManager(connectionInfo);
                if (manager == null)
                    return;

                // A stopped manager shows a translated warning and the dialog is not opened.
                if (!manager.IsManagerRunning)
                {
                    string message = LanguagePack.Instance.Translate("Manager_NotRunningMsg");
                    MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            UIElements.Main.frmAddServerWithURL frmAddServerWithURL = new UIElements.Main.frmAddServerWithURL();
            frmAddServerWithURL.LoadLanguage();
            frmAddServerWithURL.ShowDialog(this);
        }

        /// <summary>
        /// Opens the add-server dialog for the server named by the selected node, after the same
        /// manager checks as AddServer. With no node selected nothing happens.
        /// </summary>
        private void CreateDatabase()
        {
            List<DevExpress.XtraTreeList.Nodes.TreeListNode> sender = treeContainer.GetSelectedComponents().OfType<DevExpress.XtraTreeList.Nodes.TreeListNode>().ToList();
            if (sender != null && sender.Count > 0)
            {
                string connectionInfo = (string)(sender[0]).GetValue(1);
                SolsaVelManagerRecord manager = FENROBEXRepository.Instance.GetManager(connectionInfo);
                if (manager == null)
                    return;

                if (!manager.IsManagerRunning)
                {
                    string message = LanguagePack.Instance.Translate("Manager_NotRunningMsg");
                    MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                try
                {
                    // The same column 1 value is used as the manager key and as the server key.
                    SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(connectionInfo);
                    UIElements.Main.frmAddServer frmAddServer = new UIElements.Main.frmAddServer(server);
                    frmAddServer.LoadLanguage();
                    frmAddServer.ShowDialog(this);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Opens the components creation wizard for the server named by the selected node, after
        /// the same manager checks as CreateDatabase; exceptions are discarded in the same way.
        /// </summary>
        private void RunComponentsWizard()
        {
            List<DevExpress.XtraTreeList.Nodes.TreeListNode> sender = treeContainer.GetSelectedComponents().OfType<DevExpress.XtraTreeList.Nodes.TreeListNode>().ToList();
            if (sender != null && sender.Count > 0)
            {
                string connectionInfo = (string)(sender[0]).GetValue(1);
                SolsaVelManagerRecord manager = FENROBEXRepository.Instance.GetManager(connectionInfo);
                if (manager == null)
                    return;

                if (!manager.IsManagerRunning)
                {
                    string message = LanguagePack.Instance.Translate("Manager_NotRunningMsg");
                    MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                try
                {
                    SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(connectionInfo);
                    frmComponentsCreationWizard frmComponentsCreationWizard = new frmComponentsCreationWizard();
                    frmComponentsCreationWizard.LoadLanguage();
                    frmComponentsCreationWizard.LoadData();
                    // Server is assigned after LoadData and before the dialog is shown, so
                    // LoadData runs without it.
                    frmComponentsCreationWizard.Server = server;
                    frmComponentsCreationWizard.ShowDialog(this);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Opens the binding selection dialog for the server named by the first selected node. No
        /// manager or connection check is made, and the repository's result is passed on as
        /// returned.
        /// </summary>
        private void ChangeCommunicationBinding()
        {
            List<DevExpress.XtraTreeList.Nodes.TreeListNode> sender = treeContainer.GetSelectedComponents().OfType<DevExpress.XtraTreeList.Nodes.TreeListNode>().ToList();
            if (sender != null && sender.Count > 0)
            {
                string connectionInfo = (string)(sender[0]).GetValue(1);
                SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(connectionInfo);
                UIElements.Main.frmClientBindingSelection frmClientBindingSelection = new UIElements.Main.frmClientBindingSelection();
                frmClientBindingSelection.Server = server;
                frmClientBindingSelection.LoadLanguage();
                frmClientBindingSelection.ShowDialog(this);
            }
        }
        #endregion Server

    }
}
