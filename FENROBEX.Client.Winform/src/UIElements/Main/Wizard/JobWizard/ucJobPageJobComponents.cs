/*
 * A wizard page that shows the components under a root record as a checkbox tree and records which
 * ones the job should monitor. InitializePage seeds the selection into both this page and the
 * tree. Each checkbox change then flips an entry in a dictionary of physical name to virtual name.
 * The tree's checkmarks are re-applied from that dictionary whenever the tree finishes loading or
 * LoadData runs. Validation reads the tree's own checked set and rejects an empty one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Main.TreeList;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.UIElements.Main.Wizard;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    /// <summary>
    /// This control is used for selecting the compoentes that the FENROBEX job should monitor
    /// </summary>
    public class ucJobPageJobComponents : ucWizardPageBase
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraEditors.SimpleButton cmdHideShowUnselectedComponents;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraEditors.SimpleButton cmdRefresh;
        private ucMainTreeList existingNodesTreelist;

        protected ImageList _ImageList;
        /// <summary>
        /// Tracked selection, keyed by physical name with the virtual name as value; kept in step
        /// with checkbox events and used to restore checkmarks after reloads.
        /// </summary>
        private Dictionary<string, string> _SelectedNodes;
        /// <summary>
        /// True while unselected nodes are shown; the hide/show button reads and flips it to choose
        /// its next action and caption.
        /// </summary>
        private bool _IsUnselectedVisible;

        public Dictionary<string, string> SelectedNodes
        {
            get
            {
                return _SelectedNodes;
            }
        }

        #region Constructor

        /// <summary>
        /// Sets the page index and name directly instead of through the base constructor, and
        /// starts with an empty selection and unselected nodes visible.
        /// </summary>
        public ucJobPageJobComponents(SolsaVelRecord comp)
        {
            InitializeComponent();

            _SelectedNodes = new Dictionary<string,string>();
            _IsUnselectedVisible = true;

            _PageIndex = 5;
            _PageName = "SelectNodesForEvents";
            existingNodesTreelist.IsSingleColumnTree = true;
            existingNodesTreelist.RootComponent = (SolsaVelRecord)comp;
            cmdHideShowUnselectedComponents.Visible = false;
        }

        /// <summary>
        /// Same setup as the other constructor, but the page index and name come from the caller
        /// through the base constructor.
        /// </summary>
        public ucJobPageJobComponents(SolsaVelRecord comp, int pageIndex, string pageName)
            :base(pageIndex, pageName)
        {
            InitializeComponent();

            existingNodesTreelist.RootComponent = (SolsaVelRecord)comp;
            existingNodesTreelist.IsSingleColumnTree = true;

            _SelectedNodes = new Dictionary<string, string>();
            _IsUnselectedVisible = true;
            cmdHideShowUnselectedComponents.Visible = false;
        }

        #endregion Constructor

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.cmdHideShowUnselectedComponents = new DevExpress.XtraEditors.SimpleButton();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.cmdRefresh = new DevExpress.XtraEditors.SimpleButton();
            this.existingNodesTreelist = new FENROBEX.Client.Winform.UIElements.Main.TreeList.ucMainTreeList();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.existingNodesTreelist);
            this.pnlFill.Controls.Add(this.cmdRefresh);
            this.pnlFill.Controls.Add(this.cmdHideShowUnselectedComponents);
            this.pnlFill.Controls.Add(this.lblDescription);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlFill.Size = new System.Drawing.Size(494, 315);
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(40, 30);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(403, 16);
            this.lblDescription.TabIndex = 0;
            this.lblDescription.Text = "Check the nodes that need to monitor the previously selected events";
            // 
            // cmdHideShowUnselectedComponents
            // 
            this.cmdHideShowUnselectedComponents.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdHideShowUnselectedComponents.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdHideShowUnselectedComponents.Appearance.Options.UseFont = true;
            this.cmdHideShowUnselectedComponents.Location = new System.Drawing.Point(40, 236);
            this.cmdHideShowUnselectedComponents.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdHideShowUnselectedComponents.Name = "cmdHideShowUnselectedComponents";
            this.cmdHideShowUnselectedComponents.Size = new System.Drawing.Size(103, 23);
            this.cmdHideShowUnselectedComponents.TabIndex = 4;
            this.cmdHideShowUnselectedComponents.Text = "Hide unselected";
            this.cmdHideShowUnselectedComponents.Click += new System.EventHandler(this.cmdHideShowUnselectedComponents_Click);
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // cmdRefresh
            // 
            this.cmdRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdRefresh.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRefresh.Appearance.Options.UseFont = true;
            this.cmdRefresh.Location = new System.Drawing.Point(376, 236);
            this.cmdRefresh.Name = "cmdRefresh";
            this.cmdRefresh.Size = new System.Drawing.Size(75, 23);
            this.cmdRefresh.TabIndex = 5;
            this.cmdRefresh.Text = "Refresh";
            this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
            // 
            // existingNodesTreelist
            // 
            this.existingNodesTreelist.AllowDragAndDrop = true;
            this.existingNodesTreelist.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.existingNodesTreelist.AutoRefreshInterval = 1000;
            this.existingNodesTreelist.CurrentTreeListView = FENROBEX.Client.Winform.UIElements.Main.TreeList.ucMainTreeList.TreeListView.NodesSitesView;
            this.existingNodesTreelist.IsErrorLoadingTree = false;
            this.existingNodesTreelist.IsParentLockOpen = false;
            this.existingNodesTreelist.IsSingleColumnTree = false;
            this.existingNodesTreelist.Location = new System.Drawing.Point(40, 52);
            this.existingNodesTreelist.Name = "existingNodesTreelist";
            this.existingNodesTreelist.RefreshInterval = 1000;
            this.existingNodesTreelist.RootComponent = null;
            this.existingNodesTreelist.SetGroupPanelBorder = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.existingNodesTreelist.ShowCheckboxes = false;
            this.existingNodesTreelist.ShowColumnHeaders = true;
            this.existingNodesTreelist.Size = new System.Drawing.Size(411, 178);
            this.existingNodesTreelist.TabIndex = 1;
            // 
            // ucJobPageJobComponents
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "ucJobPageJobComponents";
            this.Size = new System.Drawing.Size(494, 315);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.pnlFill.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Designer

        #region Control Events Handlers and Overrides

        /// <summary>
        /// Turns the tree into a read-only picker by disabling drag and drop, showing checkboxes
        /// and switching to the single-site view. It then subscribes to checkbox and load-finished
        /// events.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            existingNodesTreelist.AllowDragAndDrop = false;
            existingNodesTreelist.ShowCheckboxes = true;
            existingNodesTreelist.SwitchViewInTreeList(ucMainTreeList.TreeListView.SingleSiteNodes);

            // Wires the toggle handler that keeps _SelectedNodes in step with the user's clicks.
            existingNodesTreelist.eCheckedBoxCheckedChanged += new ucMainTreeList.eCheckedBoxCheckedChanged__delegate(existingNodesTreelist_eCheckedBoxCheckedChanged);
            existingNodesTreelist.SwitchViewInTreeList(ucMainTreeList.TreeListView.SingleSiteNodes);
            existingNodesTreelist.eTreeLoadFinished += new ucMainTreeList.NotifyTreeLoadFinished__delegate(existingNodesTreelist_eTreeLoadFinished);
        }

        /// <summary>
        /// Re-checks every key in _SelectedNodes once the tree has loaded, so the checkmarks shown
        /// match the tracked selection.
        /// </summary>
        void existingNodesTreelist_eTreeLoadFinished()
        {
            existingNodesTreelist.SetCheckedComponents(_SelectedNodes.Keys.ToList<string>(), true);
        }

        /// <summary>
        /// Loads all screen texts into the current language
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguagePack.Instance.Translate("WizardJob_PageJobComponents_Description");
            cmdHideShowUnselectedComponents.Text = LanguagePack.Instance.Translate("WizardJob_PageJobComponents_HideUnselectedNodes");
        }

        #endregion Control Events Handlers and Overrides

        # region Public Methods

        /// <summary>
        /// Order matters here: the listener is activated and the tree loaded before checkmarks are
        /// applied, so the keys have nodes to match.
        /// </summary>
        public void LoadData()
        {
            existingNodesTreelist.ActivateRepositoryListener();

            existingNodesTreelist.TreeLoadData();
            existingNodesTreelist.SetCheckedComponents(_SelectedNodes.Keys.ToList<string>(), true);
            existingNodesTreelist.SwitchViewInTreeList(ucMainTreeList.TreeListView.SingleSiteNodes);
        }

        /// <summary>
        /// Replaces any previous selection in both the page and the tree with the entries in
        /// parameters[0].
        /// </summary>
        public override void InitializePage(params object[] parameters)
        {
            _SelectedNodes.Clear();
            existingNodesTreelist.SelectedNodes.Clear();

            // parameters[0] must be a Dictionary<string, string> keyed by physical name; any other
            // type throws on the cast. The tree's own SelectedNodes is cleared above as well, so
            // calling this again with the same keys does not throw on Add.
            foreach (KeyValuePair<string, string> item in ((Dictionary<string, string>)parameters[0]))
            {
                existingNodesTreelist.SelectedNodes.Add(item.Key, item.Value);
                _SelectedNodes.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Reads the checked set from the tree itself rather than from _SelectedNodes; the two can
        /// differ if checkmarks change without a checkbox event.
        /// </summary>
        public Dictionary<string,string> GetSelectedComponents()
        {
            return existingNodesTreelist.GetCheckedComponents();
        }

        /// <summary>
        /// Same as GetSelectedComponents, but the tree builds each name starting from
        /// RootComponentName.
        /// </summary>
        public Dictionary<string,string> GetSelectedComponentsWithFullPath(string RootComponentName)
        {
            return existingNodesTreelist.GetCheckedComponentsFullName(RootComponentName);            
        }

        /// <summary>
        /// If nothing is checked, GetSelectedComponents returns an empty dictionary and the count
        /// is 0. The translated error is then shown modally and false is returned, so the page does
        /// not pass validation.
        /// </summary>
        public override bool ValidateData()
        {
            bool bRetVal = true;
            string errorMsg = string.Empty;

            //check that something has been selected in the tree
            if (GetSelectedComponents().Count == 0)
            {
                errorMsg = LanguagePack.Instance.Translate("WizardJob_PageJobComponents_ErrorMsg");
                bRetVal = false;
            }

            if (!bRetVal)
            {
                MessageBox.Show(this, errorMsg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns the physical name of the root record given to the constructor.
        /// </summary>
        public string GetRootComponent()
        {
            return existingNodesTreelist.RootComponent.PhysicalName;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The event carries no checked state, so membership is toggled. The first event for "A"
        /// adds A, the next removes it, and so on. Because Add runs only when the key is absent, a
        /// duplicate key is never inserted.
        /// </summary>
        private void existingNodesTreelist_eCheckedBoxCheckedChanged(string physicalName, string virtualName)
        {
            if (_SelectedNodes.ContainsKey(physicalName))
            {
                _SelectedNodes.Remove(physicalName);
            }
            else
            {
                _SelectedNodes.Add(physicalName, virtualName);
            }

        }

        private void existingNodesTreelist_eTreeChanged()
        {
            existingNodesTreelist.SaveSelectedNodes();
            existingNodesTreelist.RefreshData();
        }

        private void Instance_eRepositoryChanged()
        {
            this.Refresh();
        }

        private void cmdRefresh_Click(object sender, EventArgs e)
        {
            // Refreshes the whole shared repository rather than only this tree.
            FENROBEXRepository.Instance.CleanAndRefreshAll();
        }

        /// <summary>
        /// Toggles between hiding and showing unchecked nodes. From the initial visible state, one
        /// click hides them, sets the caption to "show" and stores false; the next click reverses
        /// all three.
        /// </summary>
        private void cmdHideShowUnselectedComponents_Click(object sender, EventArgs e)
        {
            if (_IsUnselectedVisible)
            {
                existingNodesTreelist.HideOrShowUnSelectedNodes(true);
                cmdHideShowUnselectedComponents.Text = LanguagePack.Instance.Translate("WizardJob_PageJobComponents_ShowUnselectedNodes");
                _IsUnselectedVisible = false;
            }
            else
            {
                existingNodesTreelist.HideOrShowUnSelectedNodes(false);
                cmdHideShowUnselectedComponents.Text = LanguagePack.Instance.Translate("WizardJob_PageJobComponents_HideUnselectedNodes");
                _IsUnselectedVisible = true;
            }
        }


        #endregion Private Methods    
    }
}
