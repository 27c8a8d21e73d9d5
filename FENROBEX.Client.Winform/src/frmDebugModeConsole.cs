/*
 * A debug dialog that collects eleven on/off switches from the embedded ucDebugModeConsole control
 * and copies them into the matching static settings on Globals only when Apply is clicked. Each
 * console event writes one private flag field, so the fields act as a pending copy; Cancel closes
 * the form and leaves Globals unchanged. Apply prints every value to the standard console output
 * and then closes the form. All flags start false and are never read from Globals, so a switch
 * whose event has not fired before Apply is written to Globals as false.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace FENROBEX.Client.Winform
{
    /// <summary>
    /// This forms allows the user to control the debug console
    /// </summary>
    public class frmDebugModeConsole : frmModalFormBase
    {
        private DevExpress.XtraEditors.SimpleButton cmdCancel;
        private DevExpress.XtraEditors.SimpleButton cmdApply;


        /// <summary>
        /// Pending values, one per Globals setting. They are filled only by the console's events
        /// and consumed by cmdApply_Click.
        /// </summary>
        bool _ActivateStatusUpdate = false;
        bool _ActivateTreelistRefresh = false;
        bool _ActivateTimeUpdate = false;
        bool _ActivateRepositoryUpdate = false;
        bool _ActivateNotificationMonitoring = false;
        bool _AllowManagerStatusRefresh = false;
        bool _AllowServerStatusRefresh = false;
        bool _AllowComponentsStatusRefresh = false;
        bool _ActivateComponentsRefresh = false;
        bool _AllowServerRefresh = false;
        bool _AllowComponentsRefresh = false;
        ucDebugModeConsole ucDebugModeConsole1;

        public frmDebugModeConsole()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent has created ucDebugModeConsole1. Event and
            // field names do not always match: eUpdateStatuses fills _ActivateStatusUpdate,
            // eRepositoryMonitoring fills _ActivateRepositoryUpdate, and eNotificationsCheckup
            // fills _ActivateNotificationMonitoring.
            ucDebugModeConsole1.eNotificationsCheckup +=new ucDebugModeConsole.EnableNotificationsCheckup__delegate(ucDebugModeConsole1_eNotificationsCheckup);
            ucDebugModeConsole1.eRepositoryMonitoring +=new ucDebugModeConsole.RepositoryMonitoring__delegate(ucDebugModeConsole1_eRepositoryMonitoring);
            ucDebugModeConsole1.eTimeUpdate +=new ucDebugModeConsole.EnableTimeUpdate__delegate(ucDebugModeConsole1_eTimeUpdate);
            ucDebugModeConsole1.eTreelistRefresh += new ucDebugModeConsole.EnableTreelistRefresh__delegate(ucDebugModeConsole1_eTreelistRefresh);
            ucDebugModeConsole1.eUpdateStatuses +=new ucDebugModeConsole.EnableUpdateStatuses__delegate(ucDebugModeConsole1_eUpdateStatuses);
            ucDebugModeConsole1.eAllowManagerStatusRefresh +=new ucDebugModeConsole.AllowManagerStatusRefresh__delegate(ucDebugModeConsole1_eAllowManagerStatusRefresh);
            ucDebugModeConsole1.eAllowServerStatusRefresh += new ucDebugModeConsole.AllowServerStatusRefresh__delegate(ucDebugModeConsole1_eAllowServerStatusRefresh);
            ucDebugModeConsole1.eAllowComponentsStatusRefresh += new ucDebugModeConsole.AllowComponentsStatusRefresh__delegate(ucDebugModeConsole1_eAllowComponentsStatusRefresh);
            ucDebugModeConsole1.eAllowComponentsRefresh += new ucDebugModeConsole.AllowComponentsRefresh__delegate(ucDebugModeConsole1_eAllowComponentsRefresh);
            ucDebugModeConsole1.eAllowServerRefresh +=new ucDebugModeConsole.AllowServerRefresh__delegate(ucDebugModeConsole1_eAllowServerRefresh);
            ucDebugModeConsole1.eEnableComponentsRefresh +=new ucDebugModeConsole.EnableComponentsRefresh__delegate(ucDebugModeConsole1_eEnableComponentsRefresh);
        }

        /// <summary>
        /// Raised as eEnableComponentsRefresh but stored in _ActivateComponentsRefresh, which is a
        /// separate setting from _AllowComponentsRefresh, set by eAllowComponentsRefresh.
        /// </summary>
        void ucDebugModeConsole1_eEnableComponentsRefresh(bool isMonitored)
        {
            _ActivateComponentsRefresh = isMonitored;
        }

        void ucDebugModeConsole1_eAllowServerRefresh(bool isMonitored)
        {
            _AllowServerRefresh = isMonitored;
        }

        void ucDebugModeConsole1_eAllowComponentsRefresh(bool isMonitored)
        {
            _AllowComponentsRefresh = isMonitored;
        }

        void ucDebugModeConsole1_eAllowComponentsStatusRefresh(bool isMonitored)
        {
            _AllowComponentsStatusRefresh = isMonitored;
        }

        void ucDebugModeConsole1_eAllowServerStatusRefresh(bool isMonitored)
        {
            _AllowServerStatusRefresh = isMonitored;
        }

        void ucDebugModeConsole1_eAllowManagerStatusRefresh(bool isMonitored)
        {
            _AllowManagerStatusRefresh = isMonitored;
        }

        void ucDebugModeConsole1_eUpdateStatuses(bool isMonitored)
        {
            _ActivateStatusUpdate = isMonitored;
        }

        void ucDebugModeConsole1_eTreelistRefresh(bool isEnabled)
        {
            _ActivateTreelistRefresh = isEnabled;
        }

        void ucDebugModeConsole1_eTimeUpdate(bool isMonitored)
        {
            _ActivateTimeUpdate = isMonitored;
        }

        void ucDebugModeConsole1_eRepositoryMonitoring(bool isMonitored)
        {
            _ActivateRepositoryUpdate = isMonitored;
        }

        void ucDebugModeConsole1_eNotificationsCheckup(bool isMonitored)
        {
            _ActivateNotificationMonitoring = isMonitored;
        }

        /// <summary>
        /// Discards the pending flags. The button also carries DialogResult.Cancel and is the
        /// form's CancelButton, so pressing Esc ends up here too.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// All eleven Globals settings are overwritten together, including ones the user never
        /// touched, which receive false unless their event fired. Because AcceptButton is cmdApply,
        /// pressing Enter applies as well.
        /// </summary>
        private void cmdApply_Click(object sender, EventArgs e)
        {
            Globals.ActivateStatusUpdate = _ActivateStatusUpdate;
            Globals.ActivateTreelistRefresh = _ActivateTreelistRefresh;
            Globals.ActivateTimeUpdate = _ActivateTimeUpdate;
            Globals.ActivateRepositoryUpdate = _ActivateRepositoryUpdate;
            Globals.ActivateNotificationMonitoring = _ActivateNotificationMonitoring;
            Globals.AllowManagerStatusRefresh = _AllowManagerStatusRefresh;
            Globals.AllowServerStatusRefresh = _AllowServerStatusRefresh;
            Globals.AllowComponentsStatusRefresh = _AllowComponentsStatusRefresh;
            Globals.ActivateComponentsRefresh = _ActivateComponentsRefresh;
            Globals.AllowServerRefresh = _AllowServerRefresh;
            Globals.AllowComponentsRefresh = _AllowComponentsRefresh;

            // The log lists the same eleven values just assigned, though ActivateTreelistRefresh
            // is printed before ActivateStatusUpdate, unlike the assignment order.
            Console.WriteLine("Debug Mode Console Settings");
            Console.WriteLine("===========================");
            Console.WriteLine("ActivateTreelistRefresh is " + _ActivateTreelistRefresh.ToString());
            Console.WriteLine("ActivateStatusUpdate is " + _ActivateStatusUpdate.ToString());
            Console.WriteLine("ActivateTimeUpdate is " + _ActivateTimeUpdate.ToString());
            Console.WriteLine("ActivateNotificationMonitoring is " + _ActivateNotificationMonitoring.ToString());
            Console.WriteLine("ActivateRepositoryUpdate is " + _ActivateRepositoryUpdate.ToString());
            Console.WriteLine("AllowManagerStatusRefresh is " + _AllowManagerStatusRefresh.ToString());
            Console.WriteLine("AllowServerStatusRefresh is " + _AllowServerStatusRefresh.ToString());
            Console.WriteLine("AllowComponentsStatusRefresh is " + _AllowComponentsStatusRefresh.ToString());            
            Console.WriteLine("ActivateComponentsRefresh is " + _ActivateComponentsRefresh.ToString());
            Console.WriteLine("AllowServerRefresh is " + _AllowServerRefresh.ToString());
            Console.WriteLine("AllowComponentsRefresh is " + _AllowComponentsRefresh.ToString());
            this.Close();
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// grpButtons, grpButtonsDivider and pnlFormFill are inherited from frmModalFormBase. This
        /// method only sizes them and fills them with the console control and the two buttons,
        /// whose Click handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucDebugModeConsole1 = new FENROBEX.Client.Winform.ucDebugModeConsole();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.cmdApply = new DevExpress.XtraEditors.SimpleButton();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdApply);
            this.grpButtons.Controls.Add(this.cmdCancel);
            this.grpButtons.Location = new System.Drawing.Point(0, 375);
            this.grpButtons.Size = new System.Drawing.Size(370, 54);
            this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdApply, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucDebugModeConsole1);
            this.pnlFormFill.Size = new System.Drawing.Size(370, 375);
            // 
            // ucDebugModeConsole1
            // 
            this.ucDebugModeConsole1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucDebugModeConsole1.Location = new System.Drawing.Point(2, 2);
            this.ucDebugModeConsole1.Name = "ucDebugModeConsole1";
            this.ucDebugModeConsole1.Size = new System.Drawing.Size(366, 371);
            this.ucDebugModeConsole1.TabIndex = 0;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(283, 19);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdApply
            // 
            this.cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdApply.Location = new System.Drawing.Point(202, 19);
            this.cmdApply.Name = "cmdApply";
            this.cmdApply.Size = new System.Drawing.Size(75, 23);
            this.cmdApply.TabIndex = 2;
            this.cmdApply.Text = "Apply";
            this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // frmDebugModeConsole
            // 
            this.AcceptButton = this.cmdApply;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(370, 429);
            this.Name = "frmDebugModeConsole";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Debug Mode Console";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
