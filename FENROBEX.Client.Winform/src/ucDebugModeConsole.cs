/*
 * Shows a panel of debug check boxes that mirror switches held in Globals and reports each toggle
 * to whoever subscribes. On load, each box is set from its Globals value. Each box's
 * CheckedChanged handler reads the box's new Checked state and passes it to a private raiser,
 * which fires the matching public event only when it has subscribers. This control does not write
 * back to Globals; acting on a flag is left to the event subscribers. Two boxes,
 * chkRefreshComponents and chkComponentsRefresh, share one Globals source and one event,
 * eAllowComponentsRefresh.
 */
using System;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform
{
    public partial class ucDebugModeConsole : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the group boxes and check boxes and attaches every
        /// CheckedChanged handler, so the handlers are live before OnLoad assigns any value.
        /// </summary>
        public ucDebugModeConsole()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Checked assignments below run after the handlers are attached. A value that differs
        /// from a box's current state raises CheckedChanged, so subscribers already attached
        /// receive the loaded Globals value through the matching event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            chkEnableTimeUpdate.Checked = Globals.ActivateTimeUpdate;
            chkEnableRepository.Checked = Globals.ActivateRepositoryUpdate;
            chkEnableTreelistRefresh.Checked = Globals.ActivateTreelistRefresh;
            chkEnableNotificationsCheckup.Checked = Globals.ActivateNotificationMonitoring;
            chkEnableUpdateStatuses.Checked = Globals.ActivateStatusUpdate;
            chkRefreshManagerStatus.Checked = Globals.AllowManagerStatusRefresh;
            chkRefreshServerStatus.Checked = Globals.AllowServerStatusRefresh;
            chkRefreshComponentsStatus.Checked = Globals.AllowComponentsStatusRefresh;
            // This box and chkRefreshComponents both read Globals.AllowComponentsRefresh, so they
            // start out equal. Toggling either one later fires eAllowComponentsRefresh, and after
            // that the two boxes can differ.
            chkComponentsRefresh.Checked = Globals.AllowComponentsRefresh;
            chkRefreshServer.Checked = Globals.AllowServerRefresh;
            chkRefreshComponents.Checked = Globals.AllowComponentsRefresh;
            // Calling the base method last means Load subscribers see every box already filled
            // from Globals.
            base.OnLoad(e);
        }

        #region Repository Monitoring

        /// <summary>
        /// Each region below repeats one pattern: a delegate that takes the box's new state, a
        /// public event of that type, a private raiser that fires the event only when someone has
        /// subscribed, and a CheckedChanged handler that forwards the box's Checked value. With no
        /// subscriber, toggling a box changes only its display.
        /// </summary>
        public delegate void RepositoryMonitoring__delegate(bool isMonitored);
        public event RepositoryMonitoring__delegate eRepositoryMonitoring;
        private void RepositoryMonitoring(bool isMonitored)
        {
            if (eRepositoryMonitoring != null)
            {
                eRepositoryMonitoring(isMonitored);
            }
        }

        /// <summary>
        /// Checked true reports monitoring on and false reports it off; for example, clearing
        /// Enable Repository calls eRepositoryMonitoring(false).
        /// </summary>
        private void chkEnableRepository_CheckedChanged(object sender, EventArgs e)
        {
            this.RepositoryMonitoring(this.chkEnableRepository.Checked);
        }

        #endregion

        #region Treelist Refresh

        /// <summary>
        /// Driven by chkEnableTreelistRefresh in the UI group, which is loaded from
        /// Globals.ActivateTreelistRefresh.
        /// </summary>
        public delegate void EnableTreelistRefresh__delegate(bool isEnabled);
        public event EnableTreelistRefresh__delegate eTreelistRefresh;
        private void EnableTreelistRefresh(bool isEnabled)
        {
            if (eTreelistRefresh != null)
            {
                eTreelistRefresh(isEnabled);
            }
        }

        private void chkEnableTreelistRefresh_CheckedChanged(object sender, EventArgs e)
        {
            this.EnableTreelistRefresh(this.chkEnableTreelistRefresh.Checked);
        }

        #endregion

        #region Notifications Checkup

        /// <summary>
        /// Driven by chkEnableNotificationsCheckup, which is loaded from
        /// Globals.ActivateNotificationMonitoring.
        /// </summary>
        public delegate void EnableNotificationsCheckup__delegate(bool isMonitored);
        public event EnableNotificationsCheckup__delegate eNotificationsCheckup;
        private void EnableNotificationsCheckup(bool isMonitored)
        {
            if (eNotificationsCheckup != null)
            {
                eNotificationsCheckup(isMonitored);
            }
        }

        private void chkEnableNotificationsCheckup_CheckedChanged(object sender, EventArgs e)
        {
            this.EnableNotificationsCheckup(this.chkEnableNotificationsCheckup.Checked);
        }

        #endregion

        #region Update Statuses

        public delegate void EnableUpdateStatuses__delegate(bool isMonitored);
        public event EnableUpdateStatuses__delegate eUpdateStatuses;
        private void EnableUpdateStatuses(bool isMonitored)
        {
            if (eUpdateStatuses != null)
            {
                eUpdateStatuses(isMonitored);
            }
        }

        private void chkEnableUpdateStatuses_CheckedChanged(object sender, EventArgs e)
        {
            this.EnableUpdateStatuses(this.chkEnableUpdateStatuses.Checked);
        }

        #endregion

        #region Time Update

        /// <summary>
        /// Driven by chkEnableTimeUpdate, which is loaded from Globals.ActivateTimeUpdate.
        /// </summary>
        public delegate void EnableTimeUpdate__delegate(bool isMonitored);
        public event EnableTimeUpdate__delegate eTimeUpdate;
        private void EnableTimeUpdate(bool isMonitored)
        {
            if (eTimeUpdate != null)
            {
                eTimeUpdate(isMonitored);
            }
        }

        private void chkEnableTimeUpdate_CheckedChanged(object sender, EventArgs e)
        {
            this.EnableTimeUpdate(this.chkEnableTimeUpdate.Checked);
        }

        #endregion

        #region Refresh Manager Status

        /// <summary>
        /// The manager, server and components status boxes are indented under Enable Components
        /// Update Statuses in the layout, but the code creates no link between them. Each one fires
        /// its own event whatever the state of chkEnableUpdateStatuses.
        /// </summary>
        public delegate void AllowManagerStatusRefresh__delegate(bool isMonitored);
        public event AllowManagerStatusRefresh__delegate eAllowManagerStatusRefresh;
        private void AllowManagerStatusRefresh(bool isMonitored)
        {
            if (eAllowManagerStatusRefresh != null)
            {
                eAllowManagerStatusRefresh(isMonitored);
            }
        }

        private void chkRefreshManagerStatus_CheckedChanged(object sender, EventArgs e)
        {
            this.AllowManagerStatusRefresh(this.chkRefreshManagerStatus.Checked);
        }

        #endregion

        #region Refresh Server Status

        public delegate void AllowServerStatusRefresh__delegate(bool isMonitored);
        public event AllowServerStatusRefresh__delegate eAllowServerStatusRefresh;
        private void AllowServerStatusRefresh(bool isMonitored)
        {
            if (eAllowServerStatusRefresh != null)
            {
                eAllowServerStatusRefresh(isMonitored);
            }
        }

        private void chkRefreshServerStatus_CheckedChanged(object sender, EventArgs e)
        {
            this.AllowServerStatusRefresh(this.chkRefreshServerStatus.Checked);
        }

        #endregion

        #region Refresh Components Status

        public delegate void AllowComponentsStatusRefresh__delegate(bool isMonitored);
        public event AllowComponentsStatusRefresh__delegate eAllowComponentsStatusRefresh;
        private void AllowComponentsStatusRefresh(bool isMonitored)
        {
            if (eAllowComponentsStatusRefresh != null)
            {
                eAllowComponentsStatusRefresh(isMonitored);
            }
        }

        private void chkRefreshComponentsStatus_CheckedChanged(object sender, EventArgs e)
        {
            this.AllowComponentsStatusRefresh(this.chkRefreshComponentsStatus.Checked);
        }

        #endregion

        #region Enable Components Refresh

        public delegate void EnableComponentsRefresh__delegate(bool isMonitored);
        public event EnableComponentsRefresh__delegate eEnableComponentsRefresh;
        private void EnableComponentsRefresh(bool isMonitored)
        {
            if (eEnableComponentsRefresh != null)
            {
                eEnableComponentsRefresh(isMonitored);
            }
        }

        #endregion

        #region Refresh Server

        public delegate void AllowServerRefresh__delegate(bool isMonitored);
        public event AllowServerRefresh__delegate eAllowServerRefresh;
        private void AllowServerRefresh(bool isMonitored)
        {
            if (eAllowServerRefresh != null)
            {
                eAllowServerRefresh(isMonitored);
            }
        }

        /// <summary>
        /// Uses chkRefreshServer, which is loaded from Globals.AllowServerRefresh.
        /// </summary>
        private void chkRefreshServer_CheckedChanged(object sender, EventArgs e)
        {
            this.AllowServerRefresh(this.chkRefreshServer.Checked);
        }

        #endregion

        #region Refresh Components

        /// <summary>
        /// Two boxes route here, chkRefreshComponents and chkComponentsRefresh, so a subscriber
        /// receives only the new state and cannot tell which box changed.
        /// </summary>
        public delegate void AllowComponentsRefresh__delegate(bool isMonitored);
        public event AllowComponentsRefresh__delegate eAllowComponentsRefresh;
        private void AllowComponentsRefresh(bool isMonitored)
        {
            if (eAllowComponentsRefresh != null)
            {
                eAllowComponentsRefresh(isMonitored);
            }
        }

        private void chkRefreshComponents_CheckedChanged(object sender, EventArgs e)
        {
            this.AllowComponentsRefresh(this.chkRefreshComponents.Checked);
        }

        #endregion

        /// <summary>
        /// Handler for the second Refresh Components box; it forwards that box's state through the
        /// same raiser that chkRefreshComponents_CheckedChanged uses.
        /// </summary>
        private void chkComponentsRefresh_CheckedChanged(object sender, EventArgs e)
        {
            this.AllowComponentsRefresh(this.chkComponentsRefresh.Checked);
        }
    }
}
