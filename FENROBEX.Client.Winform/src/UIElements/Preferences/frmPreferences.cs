/*
 * Hosts four settings pages in one dialog, with a tree on the left that picks which page is in
 * front. The constructor creates the pages, wires their change events to this form and builds the
 * tree; the pages themselves are only docked into the right-hand panel in OnLoad. From then on,
 * the tree's focus changes, the help button and the help keyword all follow _SelectedPage. Each
 * page's change event is re-raised as an event of this form, so callers subscribe here and not on
 * the pages. Apply pushes all pages' data. Closing asks about unsaved edits first.
 */
namespace FENROBEX.Client.Winform.UIElements.Preferences
{
    using DevExpress.XtraEditors;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Columns;
    using DevExpress.XtraTreeList.Nodes;
    using FENROBEX.Server.Common;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class frmPreferences : XtraForm
    {
        /// <summary>
        /// Each page is created once in the constructor and kept for the form's lifetime; switching
        /// pages only changes z-order and never recreates them.
        /// </summary>
        private ucGeneralSettings _ucGeneralSettings;
        private ucRegionalSettings _ucRegionalSettings;
        private ucAppearanceSettings _ucAppearanceSettings;
        private ucSecuritySettings _ucSecuritySettings;

        /// <summary>
        /// Page that is shown and whose help topic is used; it defaults to the general page and may
        /// be set by the option constructor before any page is loaded into the panel.
        /// </summary>
        private ucPrefConfigBase _SelectedPage = null;
        private IContainer components;

        /// <summary>
        /// Starts true; within this class it is only ever assigned true, in cmdCancel_Click.
        /// </summary>
        private bool _Cancelled = true;
        private SimpleButton cmdApply;
        private SimpleButton cmdCancel;
        private TreeList tlNavigator;
        private Panel pnlFill;
        private TableLayoutPanel tableLayoutPanel1;
        private HelpProvider hpPreferences;

        public delegate void NotifyServerToClientCommunicationMethodChanged__delegate();
        public event NotifyServerToClientCommunicationMethodChanged__delegate eServerToClientCommunicationMethodChanged;

        public bool Cancelled
        {
            get
            {
                return this._Cancelled;
            }
            protected set
            {
                this._Cancelled = value;
            }
        }

        /// <summary>
        /// Returns the shared LanguagePack singleton; BuildTree uses it to translate node captions.
        /// </summary>
        protected LanguagePack LanguageManager
        {
            get
            {
                return LanguagePack.Instance;
            }
        }

        /// <summary>
        /// InitializeComponent must run first, because the buttons and tree it creates are used by
        /// the steps below.
        /// </summary>
        public frmPreferences()
        {
            this.InitializeComponent();

            this._ucGeneralSettings = new ucGeneralSettings();

            this._ucRegionalSettings = new ucRegionalSettings();

            this._ucAppearanceSettings = new ucAppearanceSettings();

            this._ucSecuritySettings = new ucSecuritySettings();            

            // Page events are hooked here, before the pages are loaded, so that no notification is
            // missed once OnLoad adds them.
            this._ucGeneralSettings.eRestToDefaultEnabled += new ucGeneralSettings.NotifyRestToDefaultEnabled__delegate(this._ucGeneralSettings_eRestToDefaultEnabled);

            this._ucRegionalSettings.eAppTimeHasChanged += new ucRegionalSettings.AppTimeHasChangedHandler(this._ucRegionalSettings_eAppTimeHasChanged);
            this._ucRegionalSettings.eLanguageChanged += new ucRegionalSettings.NotifyLanguageChangedHandler(this._ucRegionalSettings_eLanguageChanged);

            this._ucAppearanceSettings.eSkinChanged += new ucAppearanceSettings.NotifySkinChanged__delegate(this._ucAppearanceSettings_eSkinChanged);
            this._ucAppearanceSettings.eRefreshScreenIntervalChanged += new ucAppearanceSettings.NotifyRefreshScreenIntervalChanged__delegate(this._ucAppearanceSettings_eRefreshScreenIntervalChanged);
            this._ucAppearanceSettings.eFontCorrectionChanged += new ucAppearanceSettings.NotifyFontCorrectionChanged__delegate(this._ucAppearanceSettings_eFontCorrectionChanged);
            this._ucAppearanceSettings.eMaxPopupChanged += new ucAppearanceSettings.NotifyMaxPopupChanged__delegate(this._ucAppearanceSettings_eMaxPopupChanged);

            this._ucSecuritySettings.eSecurityLevelChanged += new ucSecuritySettings.NotifySecurityLevelChanged__delegate(this._ucSecuritySettings_eSecurityLevelChanged);

            // Apply stays off until a loaded page reports a local change through SetButtonsState.
            this.cmdApply.Enabled = false;

            this._SelectedPage = this._ucGeneralSettings;

            // The tree is built here, not in OnLoad, so that the option constructor can already
            // find nodes by visible index.
            this.BuildTree();

            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmPreferences_HelpButtonClicked);
        }       
        /// <summary>
        /// Preselects a page by name; the visible indexes 0 to 3 follow the append order in
        /// BuildTree. An unknown option leaves the tree selection empty and _SelectedPage on the
        /// general page.
        /// </summary>
        public frmPreferences(string option)
            : this()
        {            
            this.tlNavigator.Selection.Clear();

            switch (option)
            {
                case "General":
                    // 0
                    TreeListNode node0 = this.tlNavigator.GetNodeByVisibleIndex(0);
                    this.tlNavigator.Selection.Add(node0);
                    // Focusing the node also raises FocusedNodeChanged, but the page is not in
                    // pnlFill yet; OnLoad later brings _SelectedPage to the front.
                    this.tlNavigator.SetFocusedNode(node0);
                    this._SelectedPage = this._ucGeneralSettings;
                    break;

                case "RegionalSettings":
                    // 1
                    TreeListNode node1 = this.tlNavigator.GetNodeByVisibleIndex(1);
                    this.tlNavigator.Selection.Add(node1);
                    this.tlNavigator.SetFocusedNode(node1);
                    this._SelectedPage = this._ucRegionalSettings;
                    break;

                // The option string here is "Security" while the node's tag is "SecuritySettings";
                // both lead to the security page.
                case "Security":
                    // 2
                    TreeListNode node2 = this.tlNavigator.GetNodeByVisibleIndex(2);
                    this.tlNavigator.Selection.Add(node2);
                    this.tlNavigator.SetFocusedNode(node2);
                    this._SelectedPage = this._ucSecuritySettings;
                    break;

                case "Appearance":
                    // 3
                    TreeListNode node3 = this.tlNavigator.GetNodeByVisibleIndex(3);
                    this.tlNavigator.Selection.Add(node3);
                    this.tlNavigator.SetFocusedNode(node3);
                    this._SelectedPage = this._ucAppearanceSettings;
                    break;

            }           
               
        }

        /// <summary>
        /// Rebuilds the navigator from scratch; the clears keep a second call, made on a language
        /// change, from adding duplicate columns or nodes.
        /// </summary>
        private void BuildTree()
        {
            base.SuspendLayout();
            try
            {
                this.tlNavigator.Columns.Clear();

                this.tlNavigator.Nodes.Clear();

                // The visible column shows the translated caption, which is the first value of
                // each node's data array.
                TreeListColumn colData = this.tlNavigator.Columns.Add();

                colData.OptionsColumn.ReadOnly = true;
                colData.OptionsColumn.AllowEdit = false;
                colData.Name = "Options";
                colData.Caption = "Options";
                colData.FieldName = "Options";
                colData.Visible = true;
                colData.VisibleIndex = 1;
                colData.OptionsColumn.AllowSize = false;
                colData.Width = 40;
                colData.OptionsColumn.AllowMove = false;

                // The hidden column holds the untranslated key as the second value; the Tag set on
                // each node carries that same key for tlNavigator_FocusedNodeChanged.
                TreeListColumn colInvisible = this.tlNavigator.Columns.Add();
                colInvisible.OptionsColumn.ReadOnly = true;
                colInvisible.OptionsColumn.AllowEdit = false;
                colInvisible.Name = "Invisible";
                colInvisible.Caption = "Invisible";
                colInvisible.FieldName = "Invisible";
                colInvisible.Visible = false;

                // Append order sets visible indexes 0 General, 1 RegionalSettings, 2
                // SecuritySettings, 3 Appearance, which the option constructor depends on.
                TreeListNode node = this.tlNavigator.AppendNode(new object[] { LanguageManager.Translate("Preferences_TreeList_Options_General"), "General" }, null);
                node.Tag = "General";

                node = this.tlNavigator.AppendNode(new object[] { LanguageManager.Translate("Preferences_TreeList_Options_RegionalSettings"), "RegionalSettings" }, null);
                node.Tag = "RegionalSettings";

                node = this.tlNavigator.AppendNode(new object[] { LanguageManager.Translate("Preferences_TreeList_Options_SecuritySettings"), "SecuritySettings" }, null);
                node.Tag = "SecuritySettings";

                node = this.tlNavigator.AppendNode(new object[] { LanguageManager.Translate("Preferences_TreeList_Options_Appearance"), "Appearance" }, null);
                node.Tag = "Appearance";                             

                this.tlNavigator.BestFitColumns(true);
                

            }
            finally
            {
                base.ResumeLayout();
            }
        }

        /// <summary>
        /// Records the page and sets the matching F1 help keyword; page types with no case fall
        /// back to the generic "Preferences" topic.
        /// </summary>
        private void SelectControl(ucPrefConfigBase Control)
        {
            this._SelectedPage = Control;

            if (this._SelectedPage is ucAppearanceSettings)
            {
                this.hpPreferences.SetHelpKeyword(this, "Appearance Preferences");                
            }
            else if (this._SelectedPage is ucGeneralSettings)
            {
                this.hpPreferences.SetHelpKeyword(this, "General Preferences");                
            }
            else if (this._SelectedPage is ucRegionalSettings)
            {
                this.hpPreferences.SetHelpKeyword(this, "Regional Settings Preferences");                
            }
            else if (this._SelectedPage is ucSecuritySettings)
            {
                this.hpPreferences.SetHelpKeyword(this, "Security Settings Preferences");                
            }
            else
            {
                this.hpPreferences.SetHelpKeyword(this, "Preferences");                
            }

            // All pages are docked Fill in the same panel, so the one brought to the front is the
            // only one visible.
            Control.BringToFront();
        }

        /// <summary>
        /// Sets up keyword-index help, then docks all four pages and shows _SelectedPage.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.hpPreferences.HelpNamespace = Globals.HelpNamespace;
            this.hpPreferences.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.KeywordIndex);
            this.hpPreferences.SetHelpKeyword(this, "Preferences");

            base.SuspendLayout();
            try
            {
                // After all four LoadControl calls, SelectControl brings the chosen page to the
                // front whatever order they were added in.
                LoadControl(this._ucGeneralSettings);
                LoadControl(this._ucRegionalSettings);
                LoadControl(this._ucSecuritySettings);
                LoadControl(this._ucAppearanceSettings);

                this.SelectControl(this._SelectedPage);
            }
            catch
            {
                return;
            }
            finally
            {
                base.ResumeLayout();
            }

        }

        /// <summary>
        /// Relays to NotifyServerToClientCommunicationMethodChanged, which raises the form's event
        /// only when it has subscribers.
        /// </summary>
        private void _ucNetworkSettings_eServerToClientCommunicationMethodChanged()
        {
            this.NotifyServerToClientCommunicationMethodChanged();
        }

        private void NotifyServerToClientCommunicationMethodChanged()
        {
            if (this.eServerToClientCommunicationMethodChanged != null)
            {
                this.eServerToClientCommunicationMethodChanged();
            }
        }
        /// <summary>
        /// Passes the page's flag on unchanged; the form, not the page, becomes the sender of the
        /// re-raised event.
        /// </summary>
        private void _ucRegionalSettings_eAppTimeHasChanged(object sender, bool AppTimeHasChanged)
        {
            this.NotifyAppTimeHasChanged(AppTimeHasChanged);
        }

        public delegate void AppTimeHasChangedHandler(object sender, bool AppTimeHasChanged);
        public event AppTimeHasChangedHandler eAppTimeHasChanged;

        protected void NotifyAppTimeHasChanged(bool AppTimeHasChanged)
        {
            if (this.eAppTimeHasChanged != null)
            {
                this.eAppTimeHasChanged(this, AppTimeHasChanged);
            }
        }

        protected delegate void LoadLanguage_delegate();

        /// <summary>
        /// Skipped in the designer. When called from a non-UI thread, the work is marshalled with a
        /// blocking Invoke so that controls are touched only on their own thread.
        /// </summary>
        public void LoadLanguage()
        {
            if (base.DesignMode)
            {
                return;
            }
            if (base.InvokeRequired)
            {
                base.Invoke(new LoadLanguage_delegate(this.OnUILoadLanguage));
            }
            else
            {
                this.OnUILoadLanguage();
            }
        }

        /// <summary>
        /// Rebuilding the tree is what re-translates the node captions; focus is then set to the
        /// node whose ID is 1, which raises FocusedNodeChanged and so may switch the shown page.
        /// </summary>
        protected virtual void OnUILoadLanguage()
        {
            this.Text = LanguagePack.Instance.Translate("Preferences_Title");            
            this.cmdApply.Text = LanguagePack.Instance.Translate("Preferences_Cmd_Apply");
            this.cmdCancel.Text = LanguagePack.Instance.Translate("Preferences_Cmd_Cancel");

            this.BuildTree();
            TreeListNode _Node = this.tlNavigator.FindNodeByID(1);
            this.tlNavigator.SetFocusedNode(_Node);
                       

            // Each page translates its own controls after the form's texts are done.
            this._ucGeneralSettings.LoadLanguage();
            this._ucRegionalSettings.LoadLanguage();
            this._ucSecuritySettings.LoadLanguage();
            this._ucAppearanceSettings.LoadLanguage();
            
        }


        private delegate void SetButtonsState_delegate(bool IsLocallyChanged);

        /// <summary>
        /// Same marshalling pattern as LoadLanguage, so page events from any thread can update the
        /// buttons.
        /// </summary>
        private void SetButtonsState(bool IsLocallyChanged)
        {
            if (base.InvokeRequired)
            {
                base.Invoke(new SetButtonsState_delegate(this.SetButtonsState__thread), new object[] { IsLocallyChanged });
            }
            else
            {
                this.SetButtonsState__thread(IsLocallyChanged);
            }
        }
        /// <summary>
        /// With local edits Cancel reads as "Cancel" and Apply is enabled; without them it reads as
        /// "Close" and Apply is disabled.
        /// </summary>
        private void SetButtonsState__thread(bool IsLocallyChanged)
        {
            if (IsLocallyChanged)
            {
                this.cmdCancel.Text = LanguagePack.Instance.Translate("General_Config_Cmd_Cancel");
                this.cmdApply.Enabled = true;
            }
            else
            {
                this.cmdCancel.Text = LanguagePack.Instance.Translate("General_Config_Cmd_Close");
                this.cmdApply.Enabled = false;
            }
        }

        private void _ucSecuritySettings_eSecurityLevelChanged(int level)
        {
            NotifySecurityLevelChanged(level);
        }

        /// <summary>
        /// Reloads data on all four pages, then applies appearance defaults last so that the reload
        /// of that page does not replace them.
        /// </summary>
        private void _ucGeneralSettings_eRestToDefaultEnabled()
        {
            this._ucGeneralSettings.LoadData();
            this._ucRegionalSettings.LoadData();
            this._ucAppearanceSettings.LoadData();

            this._ucSecuritySettings.LoadData();

            this._ucAppearanceSettings.LoadDefaultValues();
        }

        /// <summary>
        /// Opens the topic matching the current page's type, the same mapping as SelectControl,
        /// using the namespace and navigator set in OnLoad.
        /// </summary>
        private void frmPreferences_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            if (this._SelectedPage is ucAppearanceSettings)
            {
                Help.ShowHelp(this, this.hpPreferences.HelpNamespace, this.hpPreferences.GetHelpNavigator(this), "Appearance Preferences"); 
            }
            else if (this._SelectedPage is ucGeneralSettings)
            {
                Help.ShowHelp(this, this.hpPreferences.HelpNamespace, this.hpPreferences.GetHelpNavigator(this), "General Preferences"); 
            }            
            else if (this._SelectedPage is ucSecuritySettings)
            {
                Help.ShowHelp(this, this.hpPreferences.HelpNamespace, this.hpPreferences.GetHelpNavigator(this), "Security Settings Preferences"); 
            }
            else if (this._SelectedPage is ucRegionalSettings)
            {
                Help.ShowHelp(this, this.hpPreferences.HelpNamespace, this.hpPreferences.GetHelpNavigator(this), "Regional Settings Preferences"); 
            }
            else
            {
                Help.ShowHelp(this, this.hpPreferences.HelpNamespace, this.hpPreferences.GetHelpNavigator(this), "Preferences"); 
            }
        }

        private void _ucAppearanceSettings_eSkinChanged(string Skin)
        {
            // Wraps the skin name in a StyleChangedEvent and re-raises it with this form as
            // sender.
            NotifySkinChanged(this, new StyleChangedEvent (Skin));
        }
        private void _ucRegionalSettings_eLanguageChanged(object sender, LanguagePack.Language lang)
        {
            // The form's own texts and pages are re-translated before listeners hear of the new
            // language.
            this.LoadLanguage();
            this.NotifyLanguageChanged(lang);            
        }
        private void _ucAppearanceSettings_eFontCorrectionChanged(bool val)
        {
            NotifyFontCorrectionChanged(val);
        }

        private void _ucReportsSettings_eNotifyReportSettingsChanged()
        {
            NotifyReportSettingsChanged();
        }
        private void _ucAppearanceSettings_eRefreshScreenIntervalChanged(int interval)
        {
            NotifyRefreshScreenIntervalChanged(interval);
        }

        private void _ucAppearanceSettings_eMaxPopupChanged(int amount)
        {
            NotifyMaxPopupChanged(amount);
        } 

        /// <summary>
        /// Any loaded page reporting a change of its flag updates the shared buttons; the latest
        /// report wins, whichever page sent it.
        /// </summary>
        private void UserControl_eIsLocallyChangedFlagChanged(ucConfigBase Sender, bool IsLocallyChanged)
        {
            this.SetButtonsState(IsLocallyChanged);
        }

        private void tlNavigator_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // A null node or a node without a Tag, as can happen while BuildTree clears and
            // refills nodes, leaves the page unchanged.
            if ((e.Node == null) || (e.Node.Tag == null))
            {
                return;
            }

            switch (e.Node.Tag.ToString())
            {
                case "General":
                    this.SelectControl(this._ucGeneralSettings);
                    break;
                case "RegionalSettings":
                    this.SelectControl(this._ucRegionalSettings);
                    break;
                case "SecuritySettings":
                    this.SelectControl(this._ucSecuritySettings);
                    break;
                case "Appearance":
                    this.SelectControl(this._ucAppearanceSettings);
                    break;

                // "Reports" and any other unmatched tag leave the shown page as it is.
                case "Reports":
                    break;
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Close still goes through OnClosing, which can cancel it when there are unsaved
            // edits.
            this.Cancelled = true;
            base.Close();
        }
       
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// Every button is disabled while the pages apply in the order regional, appearance,
        /// security, general, each with a null argument.
        /// </summary>
        private void cmdApply_Click(object sender, EventArgs e)
        {
            {
                try
                {
                    cmdApply.Enabled = false;
                    cmdCancel.Enabled = false;
                    _ucRegionalSettings.DisableButtons();
                    _ucAppearanceSettings.DisableButtons();
                    _ucGeneralSettings.DisableButtons();
                    _ucSecuritySettings.DisableButtons();
                    _ucRegionalSettings.ApplyData(null);
                    _ucAppearanceSettings.ApplyData(null);
                    _ucSecuritySettings.ApplyData(null);
                    _ucGeneralSettings.ApplyData(null);
                }
                finally
                {
                    _ucRegionalSettings.EnableButtons();
                    _ucAppearanceSettings.EnableButtons();
                    _ucGeneralSettings.EnableButtons();
                    _ucSecuritySettings.EnableButtons();
                    cmdApply.Enabled = true;
                    cmdCancel.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Only the general, regional and appearance pages' flags are checked. If any is set, a
        /// Yes/No prompt is shown, and No cancels the close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (
                    this._ucGeneralSettings.IsLocallyChanged
                    ||
                    this._ucRegionalSettings.IsLocallyChanged
                    ||
                    this._ucAppearanceSettings.IsLocallyChanged
                    )
            {
                DialogResult dlgRes = UIUtils.ShowMessage(
                    this,
                    LanguagePack.Instance.Translate("General_Config_UnsavedDataExists") + " " + LanguagePack.Instance.Translate("General_Config_AskDiscardChanges"),
                    "",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.None);

                if (dlgRes == System.Windows.Forms.DialogResult.No )
                {
                    e.Cancel = true;
                }
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// When Apply's caption changes, for example after translation, the Globals helper resizes
        /// it and repositions Cancel next to it.
        /// </summary>
        private void cmdApply_TextChanged(object sender, EventArgs e)
        {
            SimpleButton btn = sender as SimpleButton;
            Globals.ResizeAndMoveButtonControl(btn, this.cmdCancel);
        }

        private delegate void LoadControl__delegate (ucPrefConfigBase Control);
        
        /// <summary>
        /// Marshals to the UI thread like LoadLanguage, since the page is added to pnlFill's
        /// control collection.
        /// </summary>
        private void LoadControl(ucPrefConfigBase Control)
        {
            if (base.InvokeRequired)
            {
                base.Invoke(new LoadControl__delegate(this.LoadControl__thread), new object[] { Control });
            }
            else
            {
                this.LoadControl__thread(Control);
            }
        }

        private void LoadControl__thread (ucPrefConfigBase Control)
        {
            // The page's minimum size is the larger of the panel's current and minimum size in
            // each dimension: with the designer panel of 0x1a0 by 0x10b (416 by 267) and a zero
            // minimum, the page gets 416 by 267.
            Control.MinimumSize = new Size( Math.Max(this.pnlFill.Width, this.pnlFill.MinimumSize.Width), Math.Max( this.pnlFill.Height, this.pnlFill.MinimumSize.Height) );
            Control.Dock = DockStyle.Fill;
            this.pnlFill.Controls.Add(Control);

            // Subscribing here links each loaded page to the shared Apply and Cancel state through
            // UserControl_eIsLocallyChangedFlagChanged.
            Control.eIsLocallyChangedFlagChanged += new ucConfigBase.IsLocallyChangedFlagChangedHandler(this.UserControl_eIsLocallyChangedFlagChanged);
            Control.LoadLanguage();
        }

        public delegate void NotifyReportSettingsChanged__delegate();
        public event NotifyReportSettingsChanged__delegate eNotifyReportSettingsChanged;
        /// <summary>
        /// Each Notify method raises its event only when it has subscribers, so nothing happens
        /// when no one listens.
        /// </summary>
        private void NotifyReportSettingsChanged()
        {
            if (eNotifyReportSettingsChanged != null)
            {
                eNotifyReportSettingsChanged();
            }
        }

        public delegate void NotifySkinChanged__delegate(object sender, StyleChangedEvent e);      
        public event NotifySkinChanged__delegate eSkinChanged;
        /// <summary>
        /// Called from _ucAppearanceSettings_eSkinChanged with this form as sender.
        /// </summary>
        private void NotifySkinChanged(object sender, StyleChangedEvent e)
        {
            if (eSkinChanged != null)
            {
                eSkinChanged(sender ,e );
            }
        }
		
        public delegate void NotifyRefreshScreenIntervalChanged__delegate (int interval);
        public event NotifyRefreshScreenIntervalChanged__delegate eRefreshScreenIntervalChanged;
        private void NotifyRefreshScreenIntervalChanged(int interval)
        {
            if (eRefreshScreenIntervalChanged != null)
            {
                eRefreshScreenIntervalChanged(interval);
            }
        }
		
        public delegate void NotifyFontCorrectionChanged__delegate(bool val);
        public event NotifyFontCorrectionChanged__delegate eFontCorrectionChanged;
        private void NotifyFontCorrectionChanged(bool val)
        {
            if (eFontCorrectionChanged != null)
            {
                eFontCorrectionChanged(val);
            }
        }

        public delegate void NotifyLanguageChangedHandler(LanguagePack.Language lang);
        public event NotifyLanguageChangedHandler eLanguageChanged;
        /// <summary>
        /// Raised after LoadLanguage has re-translated this form and its pages.
        /// </summary>
        protected void NotifyLanguageChanged(LanguagePack.Language lang)
        {
            if (eLanguageChanged != null)
            {
                eLanguageChanged(lang);
            }
        }

        public delegate void NotifyMaxPopupChanged__delegate(int amount);
        public event NotifyMaxPopupChanged__delegate eMaxPopupChanged;
        private void NotifyMaxPopupChanged(int amount)
        {
            if (eMaxPopupChanged != null)
            {
                eMaxPopupChanged(amount);
            }
        }
        public delegate void NotifySecurityLevelChanged__delegate(int amount);
        public event NotifySecurityLevelChanged__delegate eSecurityLevelChanged;
        /// <summary>
        /// Passes on the level received from the security page as amount, unchanged.
        /// </summary>
        private void NotifySecurityLevelChanged(int amount)
        {
            if (eSecurityLevelChanged != null)
            {
                eSecurityLevelChanged(amount);
            }
        }

        /// <summary>
        /// Disposes the designer container when it exists, then defers to the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a two-column table with the tree in column 0 and the page panel in column 1.
        /// Apply is the AcceptButton and Cancel the CancelButton, so Enter applies and Escape
        /// cancels. The client area is 0x259 by 0x137, which is 601 by 311 pixels.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdApply = new SimpleButton();
            this.cmdCancel = new SimpleButton();
            this.tlNavigator = new TreeList();
            this.pnlFill = new Panel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.hpPreferences = new HelpProvider();
            ((ISupportInitialize)(this.tlNavigator)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            base.SuspendLayout();
            this.cmdApply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdApply.Appearance.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.cmdApply.Appearance.Options.UseFont = true;
            this.cmdApply.Location = new Point(0x1b1, 280);
            this.cmdApply.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdApply.Name = "cmdApply";
            this.cmdApply.Size = new Size(0x4b, 0x17);
            this.cmdApply.TabIndex = 5;
            this.cmdApply.Text = "Apply";
            this.cmdApply.TextChanged += new EventHandler(this.cmdApply_TextChanged);
            this.cmdApply.Click += new EventHandler(this.cmdApply_Click);
            this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdCancel.Appearance.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.DialogResult = DialogResult.Cancel;
            this.cmdCancel.Location = new Point(0x202, 280);
            this.cmdCancel.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new Size(0x4b, 0x17);
            this.cmdCancel.TabIndex = 6;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new EventHandler(this.cmdCancel_Click);
            this.tlNavigator.Appearance.Empty.BackColor = Color.White;
            this.tlNavigator.Appearance.Empty.BackColor2 = Color.Transparent;
            this.tlNavigator.Appearance.Empty.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.tlNavigator.Appearance.Empty.Options.UseBackColor = true;
            this.tlNavigator.Appearance.FocusedCell.BackColor = Color.FromArgb(0xff, 0xc4, 0x44);
            this.tlNavigator.Appearance.FocusedCell.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.tlNavigator.Appearance.FocusedCell.Options.UseBackColor = true;
            this.tlNavigator.Appearance.FocusedCell.Options.UseFont = true;
            this.tlNavigator.Appearance.Row.BackColor = Color.White;
            this.tlNavigator.Appearance.Row.BackColor2 = Color.Transparent;
            this.tlNavigator.Appearance.Row.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.tlNavigator.Appearance.Row.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.tlNavigator.Appearance.Row.Options.UseBackColor = true;
            this.tlNavigator.Appearance.Row.Options.UseFont = true;
            this.tlNavigator.Appearance.SelectedRow.BackColor = Color.FromArgb(0xff, 0xc4, 0x44);
            this.tlNavigator.Appearance.SelectedRow.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.tlNavigator.Appearance.SelectedRow.Options.UseBackColor = true;
            this.tlNavigator.Appearance.SelectedRow.Options.UseFont = true;
            this.tlNavigator.Dock = DockStyle.Fill;
            this.tlNavigator.Location = new Point(3, 3);
            this.tlNavigator.Name = "tlNavigator";
            this.tlNavigator.OptionsBehavior.Editable = false;
            this.tlNavigator.OptionsBehavior.ExpandNodeOnDrag = false;
            this.tlNavigator.OptionsMenu.EnableColumnMenu = false;
            this.tlNavigator.OptionsMenu.EnableFooterMenu = false;
            this.tlNavigator.OptionsView.ShowColumns = false;
            this.tlNavigator.OptionsView.ShowHorzLines = false;
            this.tlNavigator.OptionsView.ShowIndicator = false;
            this.tlNavigator.OptionsView.ShowRoot = false;
            this.tlNavigator.OptionsView.ShowVertLines = false;
            this.tlNavigator.Size = new Size(170, 0x10b);
            this.tlNavigator.TabIndex = 5;
            this.tlNavigator.FocusedNodeChanged += new FocusedNodeChangedEventHandler(this.tlNavigator_FocusedNodeChanged);
            this.pnlFill.Dock = DockStyle.Fill;
            this.pnlFill.Location = new Point(0xb3, 3);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new Size(0x1a0, 0x10b);
            this.pnlFill.TabIndex = 4;
            this.tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.tlNavigator, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.pnlFill, 1, 0);
            this.tableLayoutPanel1.Location = new Point(2, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(0x255, 0x111);
            this.tableLayoutPanel1.TabIndex = 8;
            base.AcceptButton = this.cmdApply;            
            base.Appearance.ForeColor = SystemColors.ControlText;
            base.Appearance.Options.UseForeColor = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            base.CancelButton = this.cmdCancel;
            base.ClientSize = new Size(0x259, 0x137);
            base.Controls.Add(this.tableLayoutPanel1);
            base.Controls.Add(this.cmdCancel);
            base.Controls.Add(this.cmdApply);
            this.DoubleBuffered = true;
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.HelpButton = true;
            base.KeyPreview = true;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            this.MinimumSize = new Size(0x205, 0x151);
            base.Name = "frmPreferences";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Preferences";
            ((ISupportInitialize)(this.tlNavigator)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
