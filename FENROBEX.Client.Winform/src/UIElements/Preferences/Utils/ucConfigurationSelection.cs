/*
 * User control with four check boxes, one per configuration file. Each CheckedChanged handler adds
 * its ConfigurationType to, or removes it from, one shared HashSet, which the hosting form reads
 * through ConfigurationTypes. The constructor resolves every file path once: the manager file
 * under the common application data folder, the servers file from FENROBEXRepository, and the two
 * .exe.config files in the folder of the running executable. If resolving a path throws, its field
 * stays null and its check box is disabled. InitializeComponent must run before these lookups
 * because their catch blocks use the check boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
	/// <summary>
	/// This is a class wrapper for a user control for the configuration selection page
	/// </summary>
    public class ucConfigurationSelection : System.Windows.Forms.UserControl
	{
		#region Constants

		/// <summary>
		/// Relative to the common application data folder, so the resolved path is
		/// &lt;CommonApplicationData&gt;\FENROBEX\Manager.config.
		/// </summary>
		private const string MANAGER_CONFIG      = "FENROBEX\\Manager.config";
		private const string SERVERS_CONFIG      = "Servers.config";
		/// <summary>
		/// Also used as the check box caption, so the label shows the exact file name that is
		/// opened.
		/// </summary>
		private const string MANAGEMENT_CONFIG   = "FENROBEX.Client.Winform.exe.config";
		private const string SERVICE_CONFIG      = "FENROBEX.Server.WinService.exe.config";

		#endregion

        #region Private Fields

		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.LabelControl lblTitle;
		private DevExpress.XtraEditors.CheckEdit chkManagerConfig;
		private DevExpress.XtraEditors.CheckEdit chkServerConfig;
		private DevExpress.XtraEditors.CheckEdit chkManangementAppConfig;
		private DevExpress.XtraEditors.CheckEdit chkServerAppConfig;

		/// <summary>
		/// Each path is set only in the constructor; a field stays null when its lookup threw.
		/// </summary>
		private string _ManagerConfigPath;
        private string _ServersConfigPath;
		private string _ManagementAppConfigPath;
		private string _ServiceAppConfigPath;

		/// <summary>
		/// Holds each type at most once, so checking, unchecking and checking again still leaves a
		/// single entry. The handlers need it to exist, so no box may be toggled before the
		/// constructor creates it.
		/// </summary>
		private HashSet<ConfigurationType> _ConfigurationTypes;
		
		#endregion

        #region Event Handlers

		/// <summary>
		/// HashSet Add ignores a type already present and Remove ignores one that is absent, so the
		/// set always matches the checked boxes. The three handlers below follow the same pattern.
		/// </summary>
		private void chkManagerConfig_CheckedChanged(object sender, EventArgs e)
		{
			if (chkManagerConfig.Checked)
				_ConfigurationTypes.Add(ConfigurationType.Manager);
			else
				_ConfigurationTypes.Remove(ConfigurationType.Manager);
		}

		private void chkServerConfig_CheckedChanged(object sender, EventArgs e)
		{
			if (chkServerConfig.Checked)
				_ConfigurationTypes.Add(ConfigurationType.Servers);
			else
				_ConfigurationTypes.Remove(ConfigurationType.Servers);
		}

		private void chkManangementAppConfig_CheckedChanged(object sender, EventArgs e)
		{
			if (chkManangementAppConfig.Checked)
				_ConfigurationTypes.Add(ConfigurationType.Management);
			else
				_ConfigurationTypes.Remove(ConfigurationType.Management);
		}

		private void chkServerAppConfig_CheckedChanged(object sender, EventArgs e)
		{
			if (chkServerAppConfig.Checked)
				_ConfigurationTypes.Add(ConfigurationType.Service);
			else
				_ConfigurationTypes.Remove(ConfigurationType.Service);
		}

		#endregion

        #region Public/Internal Members

        /// <summary>
        /// Enumerated value for a type of configuration to load
        /// </summary>
		public enum ConfigurationType
		{
			/// <summary>
			/// Manager belongs to chkManagerConfig, Servers to chkServerConfig, Management to
			/// chkManangementAppConfig and Service to chkServerAppConfig.
			/// </summary>
			Manager,
			Servers,
			Management,
			Service
		}

		/// <summary>
		/// Returns a list of configuration files edit
		/// </summary>
		/// <value>The configuration types.</value>
		public HashSet<ConfigurationType> ConfigurationTypes
		{
			// Returns the live field, so the caller sees later check changes and any change it
			// makes alters the control's own selection.
			get { return _ConfigurationTypes; }
			private set { _ConfigurationTypes = value; }
		}

		/// <summary>
		/// Returns the path to the Manager.Config file
		/// </summary>
		/// <value>The manager config path.</value>
		public string ManagerConfigPath
		{
			get { return _ManagerConfigPath; }
		}

		/// <summary>
		/// Returns the path to the Servers.Config file
		/// </summary>
		/// <value>The servers config path.</value>
		public string ServersConfigPath
        {
            get { return _ServersConfigPath; }
        }

		/// <summary>
		/// Returns the path to the application configuration file for FENROBEX.Client.Winform.exe
		/// </summary>
		/// <value>The management app config path.</value>
		public string ManagementAppConfigPath
        {
            get { return _ManagementAppConfigPath; }
        }

		/// <summary>
		/// Returns the path to the application configuration file for FENROBEX.Server.WinService.exe
		/// </summary>
		/// <value>The service app config path.</value>
		public string ServiceAppConfigPath
        {
            get { return _ServiceAppConfigPath; }
        }
        #endregion

        #region Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="ucConfigurationSelection"/> class.
		/// </summary>
        public ucConfigurationSelection ()
        {
            // Runs first so the check boxes exist before any catch block below disables one.
            InitializeComponent ();

            _ConfigurationTypes = new HashSet<ConfigurationType>();

            try
            {
                // No existence check is made, so the path can point to a file that isn't there.
                _ManagerConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), MANAGER_CONFIG);
            }catch(Exception)
            {
                chkManagerConfig.Enabled = false;
            }

			try
			{
				// Any exception raised while reading the repository's ConfigurationFile disables
				// only the servers check box.
				_ServersConfigPath = FENROBEXRepository.Instance.ConfigurationFile;
            }catch(Exception)
            {
                chkServerConfig.Enabled = false;
            }

            try
            {
				// StartupPath is the folder of the running executable; for a startup folder C:\App
				// the result is C:\App\FENROBEX.Client.Winform.exe.config.
				_ManagementAppConfigPath = Path.Combine (Application.StartupPath, MANAGEMENT_CONFIG);
			}
			catch (Exception)
			{
				chkManangementAppConfig.Enabled = false;
			}

			try
            {
                // Built from the same startup folder as the management path, so the service's
                // config is looked for beside this executable.
                _ServiceAppConfigPath = Path.Combine(Application.StartupPath, SERVICE_CONFIG);
            }catch(Exception)
            {
                chkServerAppConfig.Enabled = false;
            }
        }

        #endregion

        #region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblTitle = new DevExpress.XtraEditors.LabelControl();
			this.chkManagerConfig = new DevExpress.XtraEditors.CheckEdit();
			this.chkServerConfig = new DevExpress.XtraEditors.CheckEdit();
			this.chkManangementAppConfig = new DevExpress.XtraEditors.CheckEdit();
			this.chkServerAppConfig = new DevExpress.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkManagerConfig.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkServerConfig.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkManangementAppConfig.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkServerAppConfig.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(10, 10);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(163, 13);
			this.lblTitle.TabIndex = 0;
			this.lblTitle.Text = "Select which configuration to edit:";
			// 
			// chkManagerConfig
			// 
			this.chkManagerConfig.Location = new System.Drawing.Point(15, 38);
			this.chkManagerConfig.Name = "chkManagerConfig";
			this.chkManagerConfig.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.chkManagerConfig.Properties.Appearance.Options.UseFont = true;
			this.chkManagerConfig.Properties.Caption = "Manager.Config";
			this.chkManagerConfig.Size = new System.Drawing.Size(253, 19);
			this.chkManagerConfig.TabIndex = 1;
			this.chkManagerConfig.CheckedChanged += new System.EventHandler(this.chkManagerConfig_CheckedChanged);
			// 
			// chkServerConfig
			// 
			this.chkServerConfig.Location = new System.Drawing.Point(15, 63);
			this.chkServerConfig.Name = "chkServerConfig";
			this.chkServerConfig.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.chkServerConfig.Properties.Appearance.Options.UseFont = true;
			this.chkServerConfig.Properties.Caption = "Server.Config";
			this.chkServerConfig.Size = new System.Drawing.Size(253, 19);
			this.chkServerConfig.TabIndex = 2;
			this.chkServerConfig.CheckedChanged += new System.EventHandler(this.chkServerConfig_CheckedChanged);
			// 
			// chkManangementAppConfig
			// 
			this.chkManangementAppConfig.Location = new System.Drawing.Point(15, 88);
			this.chkManangementAppConfig.Name = "chkManangementAppConfig";
			this.chkManangementAppConfig.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.chkManangementAppConfig.Properties.Appearance.Options.UseFont = true;
			this.chkManangementAppConfig.Properties.Caption = MANAGEMENT_CONFIG;
			this.chkManangementAppConfig.Size = new System.Drawing.Size(253, 19);
			this.chkManangementAppConfig.TabIndex = 3;
			this.chkManangementAppConfig.CheckedChanged += new System.EventHandler(this.chkManangementAppConfig_CheckedChanged);
			// 
			// chkServerAppConfig
			// 
			this.chkServerAppConfig.Location = new System.Drawing.Point(15, 113);
			this.chkServerAppConfig.Name = "chkServerAppConfig";
			this.chkServerAppConfig.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.chkServerAppConfig.Properties.Appearance.Options.UseFont = true;
			this.chkServerAppConfig.Properties.Caption = SERVICE_CONFIG;
			this.chkServerAppConfig.Size = new System.Drawing.Size(253, 19);
			this.chkServerAppConfig.TabIndex = 4;
			this.chkServerAppConfig.CheckedChanged += new System.EventHandler(this.chkServerAppConfig_CheckedChanged);
			// 
			// ucConfigurationSelection
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.chkServerAppConfig);
			this.Controls.Add(this.chkManangementAppConfig);
			this.Controls.Add(this.chkServerConfig);
			this.Controls.Add(this.chkManagerConfig);
			this.Controls.Add(this.lblTitle);
			this.Name = "ucConfigurationSelection";
			this.Size = new System.Drawing.Size(286, 147);
			((System.ComponentModel.ISupportInitialize)(this.chkManagerConfig.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkServerConfig.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkManangementAppConfig.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkServerAppConfig.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

        #endregion
    }
}
