/*
 * A generic modal dialog hosts one selection control of type TUserControl. The constructor creates
 * the control, sizes the window to fit it and docks it into the fill panel. The control drives the
 * form through four events: selection changes enable Select and switch the Close label between
 * Close and Cancel, load start and finish disable and re-enable Reload and Close, and a close
 * request ends the dialog as accepted. Loading the form and pressing Reload both call RefreshData
 * on the control, and Reload and Close stay disabled until it reports that loading has finished.
 */
using System;
using System.Windows.Forms;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
    /// <summary>
    /// Form base to select any object, based on the type TUserControl (ex: ucSelectDevice)
    /// </summary>
    /// <typeparam name="TUserControl">Type of the UserControl allowing to select an object</typeparam>
    /// <remarks></remarks>
    public class frmSelectBase<TUserControl> : frmModalFormBase where TUserControl : ucSelectBase, new()
    {
        #region " Windows Form Designer generated code "

        private System.ComponentModel.IContainer components;

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        private DevExpress.XtraEditors.SimpleButton cmdSelect;
        private DevExpress.XtraEditors.SimpleButton cmdReload;
        private DevExpress.XtraEditors.SimpleButton cmdClose;
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the three buttons to the button group inherited from the base form. Select and
        /// Close are anchored bottom-right and Reload bottom-left, so they keep to their corners on
        /// resize. AcceptButton and CancelButton map Enter to Select and Esc to Close.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdSelect = new DevExpress.XtraEditors.SimpleButton();
            this.cmdClose = new DevExpress.XtraEditors.SimpleButton();
            this.cmdReload = new DevExpress.XtraEditors.SimpleButton();

            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.BackColor = System.Drawing.Color.Transparent;
            this.grpButtons.Controls.Add(this.cmdReload);
            this.grpButtons.Controls.Add(this.cmdClose);
            this.grpButtons.Controls.Add(this.cmdSelect);
            this.grpButtons.Location = new System.Drawing.Point(0, 187);
            this.grpButtons.Size = new System.Drawing.Size(539, 50);
            this.grpButtons.Controls.SetChildIndex(this.cmdSelect, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdClose, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdReload, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.Location = new System.Drawing.Point(-1, 1);
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(1732, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFormFill.Appearance.Options.UseBackColor = true;
            this.pnlFormFill.Size = new System.Drawing.Size(539, 187);
            // 
            // cmdSelect
            // 
            this.cmdSelect.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cmdSelect.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSelect.Appearance.Options.UseFont = true;
            this.cmdSelect.Location = new System.Drawing.Point(371, 15);
            this.cmdSelect.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSelect.Name = "cmdSelect";
            this.cmdSelect.Size = new System.Drawing.Size(75, 23);
            this.cmdSelect.TabIndex = 6;
            this.cmdSelect.Text = "Select";
            this.cmdSelect.TextChanged += new System.EventHandler(this.cmdSelect_TextChanged);
            this.cmdSelect.Click += new System.EventHandler(this.cmdSelect_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cmdClose.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdClose.Appearance.Options.UseFont = true;
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(452, 15);
            this.cmdClose.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 7;
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // cmdReload
            // 
            this.cmdReload.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.cmdReload.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdReload.Appearance.Options.UseFont = true;
            this.cmdReload.Location = new System.Drawing.Point(12, 15);
            this.cmdReload.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdReload.Name = "cmdReload";
            this.cmdReload.Size = new System.Drawing.Size(75, 23);
            this.cmdReload.TabIndex = 8;
            this.cmdReload.Text = "Reload";
            this.cmdReload.Click += new System.EventHandler(this.cmdReload_Click);
            // 
            // frmSelectBase
            // 
            this.AcceptButton = this.cmdSelect;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(539, 237);
            this.Name = "frmSelectBase";

            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private bool _UseManagerProxy;
        private bool _EnableMultiSelection;
        /// <summary>
        /// Protected so that subclasses can configure the control in their own constructors. It is
        /// assigned once in the base constructor, before any subclass constructor body runs.
        /// </summary>
        protected TUserControl _UserControl;

        #region " Properties "

        /// <summary>
        /// In/Out Parameter. Indicates if manager proxies are to be used for every sub-requests
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool UseManagerProxy
        {
            get
            {
                return _UseManagerProxy;
            }
            // The value is always stored here, but it reaches the control only when that control
            // is a ucSelectDevices. The constructor sets the field without forwarding it, so the
            // control keeps its own default until this setter is called.
            set
            {
                _UseManagerProxy = value;

                if (_UserControl is ucSelectDevices)
                {
                    ucSelectDevices UserControl = _UserControl as ucSelectDevices;

                    UserControl.UseManagerProxy = value;
                }
            }
        }

        /// <summary>
        /// Allow to enable or disable multi-selection
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool EnableMultiSelection
        {
            get
            {
                return _EnableMultiSelection;
            }
            // Forwarded the same way as UseManagerProxy. The constructor's initial true is stored
            // here only, so a ucSelectDevices control gets a value only through an explicit set.
            set
            {
                _EnableMultiSelection = value;

                if (_UserControl is ucSelectDevices)
                {
                    ucSelectDevices UserControl = _UserControl as ucSelectDevices;

                    UserControl.EnableMultiSelection = value;
                }
            }
        }

        /// <summary>
        /// Get or set the component for parameter selection (if applicable)
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public SolsaVelRecord Component
        {
            get
            {
                return _UserControl.Component;
            }
            // Pure pass-through to the hosted control; the form keeps no copy of the component.
            set
            {
                _UserControl.Component = value;
            }
        }
        #endregion
        #region " Constructors / Destructors "

        /// <summary>
        /// Contructor
        /// </summary>
        /// <remarks></remarks>
        public frmSelectBase()
        {
            // Must run first so that grpButtons and pnlFormFill exist before their size is read
            // and the control is added below.
            InitializeComponent();

            _UseManagerProxy = false;
            _EnableMultiSelection = true;
            // The new() constraint lets the form build the control itself, and the control's
            // designed Width and Height then decide the dialog size.
            _UserControl = new TUserControl();

            // Adjust Sizes
            ClientSize = new System.Drawing.Size(_UserControl.Width, _UserControl.Height + grpButtons.Height + 2);
            // The client area was sized from the control: a 500×300 control with the 50-pixel
            // button group gives 500×352. The minimum size is then raised to the resulting window
            // size, keeping any larger existing minimum, so the dialog cannot shrink below the
            // control's design size.
            _UserControl.Dock = DockStyle.Fill;

            // Set minimum size
            this.MinimumSize = new System.Drawing.Size(Math.Max(Width, this.MinimumSize.Width), Math.Max(Height, this.MinimumSize.Height));

            // These subscriptions are the only path by which the control's state reaches the
            // buttons and the dialog's result.
            _UserControl.eSelectedItemChanged += UserControl_eSelectedItemChanged;
            _UserControl.eClosedParentChanged += _UserControl_eClosedParentChanged;
            _UserControl.eLoadStarted += _UserControl_eNotifyLoadStarted;
            _UserControl.eNotifyLoadFinished += _UserControl_eNotifyLoadFinished;

            // Add User control
            pnlFormFill.Controls.Add(_UserControl);
        }

        #endregion

        /// <summary>
        /// Reload and Close are disabled before loading starts and come back only when the control
        /// raises eNotifyLoadFinished.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            cmdReload.Enabled = false;
            cmdClose.Enabled = false;

            _UserControl.RefreshData();
        }

        /// <summary>
        /// Allow the getting the item selected by the user
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public object SelectedItem
        {
            get
            {
                return _UserControl.SelectedItem;
            }
        }

        protected override void OnUILoadLanguage()
        {
            bool HasItemSelected = !(_UserControl.SelectedItem == null);

            SetButtonsState(HasItemSelected);
            cmdClose.Text = LanguagePack.Instance.Translate("General_Select_Cmd_Close");
            cmdSelect.Text = LanguagePack.Instance.Translate("General_Select_Cmd_Select");
            cmdReload.Text = LanguagePack.Instance.Translate("General_Select_Cmd_Reload");

            // The title is chosen by the control's runtime type, tested in this order. A control
            // that matches none of the three keeps the current title.
            if (_UserControl is ucSelectDatabaseServers)
            {
                this.Text = LanguagePack.Instance.Translate("General_SelectDatabaseServers_Title");
            }
            else if (_UserControl is ucSelectDevices)
            {
                this.Text = LanguagePack.Instance.Translate("General_SelectDevices_Title");
            }
            else if (_UserControl is ucSelectDatabase)
            {
                this.Text = LanguagePack.Instance.Translate("General_SelectDatabase_Title");
            }

            _UserControl.LoadLanguage();
        }

        /// <summary>
        /// Control events may arrive off the UI thread. Invoke marshals the update to the UI thread
        /// and blocks until it has run, which keeps button changes on the thread that owns them.
        /// </summary>
        private void SetButtonsState(bool HasSelectedItem)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SetButtonsState_delegate(SetButtonsState__thread), new object[] { HasSelectedItem });
                return;
            }

            SetButtonsState__thread(HasSelectedItem);
        }

        private delegate void SetButtonsState_delegate(bool HasSelectedItem);

        /// <summary>
        /// With an item selected, Select is enabled and Close is relabeled Cancel; with none,
        /// Select is disabled and the label returns to Close.
        /// </summary>
        private void SetButtonsState__thread(bool HasSelectedItem)
        {
            if (HasSelectedItem)
            {
                cmdClose.Text = LanguagePack.Instance.Translate("General_Select_Cmd_Cancel");
                cmdSelect.Enabled = true;
            }
            else
            {
                cmdClose.Text = LanguagePack.Instance.Translate("General_Select_Cmd_Close");
                cmdSelect.Enabled = false;
            }
        }

        private void UserControl_eSelectedItemChanged(ucSelectBase Sender, object SelectedItem)
        {
            // Reads the control's current SelectedItem rather than the event argument, so the
            // button state always matches what SelectedItem will return.
            bool HasItemSelected = !(_UserControl.SelectedItem == null);

            SetButtonsState(HasItemSelected);
        }

        private void _UserControl_eClosedParentChanged(ucSelectBase Sender, bool CloseParent)
        {
            // A false CloseParent is ignored. A true one closes the dialog as accepted, just as
            // Select does.
            if (CloseParent)
            {
                Canceled = false;
                Close();
            }
        }

        private void _UserControl_eNotifyLoadFinished()
        {
            try
            {
                // Ends the busy state begun by OnLoad, Reload or a load-start event.
                cmdReload.Enabled = true;
                cmdClose.Enabled = true;
            }
            catch
            {
                // Ignore errors
            }
        }

        private void _UserControl_eNotifyLoadStarted()
        {
            cmdReload.Enabled = false;
            cmdClose.Enabled = false;
        }

        private void cmdSelect_Click(object sender, EventArgs e)
        {
            // Closing with Canceled false marks the dialog accepted, and callers then read
            // SelectedItem. Without a selection, the click does nothing.
            if (_UserControl.SelectedItem != null)
            {
                Canceled = false;
                Close();
            }
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            // The Enabled check keeps the dialog open while a load is running, since Close is
            // disabled from load start until load finish.
            if (cmdClose.Enabled == true)
            {
                Canceled = true;
                Close();
            }
        }

        private void cmdReload_Click(object sender, EventArgs e)
        {
            // Follows the same disable-then-refresh order as OnLoad, so the buttons come back only
            // through the control's load-finished event.
            cmdReload.Enabled = false;
            cmdClose.Enabled = false;

            _UserControl.RefreshData();
        }

        // Button text changed dynamically
        private void cmdSelect_TextChanged(object sender, EventArgs e)
        {
            // Runs whenever the Select text changes, for example after translation. It passes the
            // button and cmdClose to Globals.ResizeAndMoveButtonControl.
            DevExpress.XtraEditors.SimpleButton Btn = sender as DevExpress.XtraEditors.SimpleButton;
            Globals.ResizeAndMoveButtonControl(Btn, cmdClose);
        }
    }
}
