/*
 * Shows two sorted list boxes side by side and moves the selected strings between them with the >>
 * and << buttons, keeping the lists _LeftItems and _RightItems in step with what each box shows.
 * Callers supply items through the second constructor or the LeftItems and RightItems setters,
 * which append them to the boxes and then ask for the buttons to be refreshed. The Enabled state
 * of each button follows its source list's count, through a private event that is wired up in
 * OnLoad, so refresh requests made before the control loads do nothing. Helpers that touch
 * controls use Invoke to run on the UI thread when called from another thread. A string-to-string
 * dictionary, created in OnLoad, is filled through PopulateDictionary.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform.UIElements.Main.MultiItemSelector
{
    public class ucMultiItemSelector : UserControl
    {
        #region Designer

        private IContainer components = null;
        private SplitContainer splitContainer1;
        private Panel pnlFillLeft;
        private Panel pnlFillRight;
        private ListBoxControl lstLeftItems;
        private ListBoxControl lstRightItems;
        private SimpleButton cmdAdd;
        private SimpleButton cmdRemove;
        private LabelControl lblLeftSide;
        private LabelControl lblRightSide;

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and list initialization are suspended while the controls are built, then resumed
        /// at the end, so that docking and anchoring are computed once.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new SplitContainer();
            this.cmdAdd = new SimpleButton();
            this.cmdRemove = new SimpleButton();
            this.lblLeftSide = new LabelControl();
            this.pnlFillLeft = new Panel();
            this.lstLeftItems = new ListBoxControl();
            this.lblRightSide = new LabelControl();
            this.pnlFillRight = new Panel();
            this.lstRightItems = new ListBoxControl();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.pnlFillLeft.SuspendLayout();
            ((ISupportInitialize)(this.lstLeftItems)).BeginInit();
            this.pnlFillRight.SuspendLayout();
            ((ISupportInitialize)(this.lstRightItems)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.cmdAdd);
            this.splitContainer1.Panel1.Controls.Add(this.cmdRemove);
            this.splitContainer1.Panel1.Controls.Add(this.lblLeftSide);
            this.splitContainer1.Panel1.Controls.Add(this.pnlFillLeft);
            this.splitContainer1.Panel2.Controls.Add(this.lblRightSide);
            this.splitContainer1.Panel2.Controls.Add(this.pnlFillRight);
            this.splitContainer1.Size = new Size(414, 446);
            this.splitContainer1.SplitterDistance = 223;
            this.splitContainer1.TabIndex = 0;
            // 
            // cmdAdd
            // 
            this.cmdAdd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmdAdd.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmdAdd.Appearance.Options.UseFont = true;
            this.cmdAdd.Location = new Point(192, 26);
            this.cmdAdd.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new Size(28, 23);
            this.cmdAdd.TabIndex = 23;
            this.cmdAdd.Text = ">>";
            this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
            // 
            // cmdRemove
            // 
            this.cmdRemove.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmdRemove.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.cmdRemove.Appearance.Options.UseFont = true;
            this.cmdRemove.Location = new Point(193, 54);
            this.cmdRemove.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdRemove.Name = "cmdRemove";
            this.cmdRemove.Size = new Size(28, 23);
            this.cmdRemove.TabIndex = 22;
            this.cmdRemove.Text = "<<";
            this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
            // 
            // lblLeftSide
            // 
            this.lblLeftSide.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblLeftSide.Appearance.Options.UseFont = true;
            this.lblLeftSide.Location = new Point(5, 6);
            this.lblLeftSide.Name = "lblLeftSide";
            this.lblLeftSide.Size = new Size(61, 13);
            this.lblLeftSide.TabIndex = 21;
            this.lblLeftSide.Text = "labelControl1";
            // 
            // pnlFillLeft
            // 
            this.pnlFillLeft.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlFillLeft.Controls.Add(this.lstLeftItems);
            this.pnlFillLeft.Location = new Point(0, 25);
            this.pnlFillLeft.Name = "pnlFillLeft";
            this.pnlFillLeft.Size = new Size(187, 418);
            this.pnlFillLeft.TabIndex = 0;
            // 
            // lstLeftItems
            // 
            this.lstLeftItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lstLeftItems.Location = new Point(3, 1);
            this.lstLeftItems.LookAndFeel.SkinName = "FENROBEXDefault";
            this.lstLeftItems.LookAndFeel.UseDefaultLookAndFeel = false;
            this.lstLeftItems.Name = "lstLeftItems";
            this.lstLeftItems.SelectionMode = SelectionMode.MultiExtended;
            this.lstLeftItems.Size = new Size(183, 416);
            this.lstLeftItems.SortOrder = SortOrder.Ascending;
            this.lstLeftItems.TabIndex = 0;
            this.lstLeftItems.MouseMove += new MouseEventHandler(this.lstLeftItems_MouseMove);
            this.lstLeftItems.MouseDown += new MouseEventHandler(this.lstLeftItems_MouseDown);
            this.lstLeftItems.DragLeave += new System.EventHandler(this.lstLeftItems_DragLeave);
            // 
            // lblRightSide
            // 
            this.lblRightSide.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblRightSide.Appearance.Options.UseFont = true;
            this.lblRightSide.Location = new Point(5, 6);
            this.lblRightSide.Name = "lblRightSide";
            this.lblRightSide.Size = new Size(61, 13);
            this.lblRightSide.TabIndex = 22;
            this.lblRightSide.Text = "labelControl1";
            // 
            // pnlFillRight
            // 
            this.pnlFillRight.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlFillRight.Controls.Add(this.lstRightItems);
            this.pnlFillRight.Location = new Point(3, 25);
            this.pnlFillRight.Name = "pnlFillRight";
            this.pnlFillRight.Size = new Size(184, 418);
            this.pnlFillRight.TabIndex = 0;
            // 
            // lstRightItems
            // 
            this.lstRightItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lstRightItems.Appearance.BorderColor = Color.Blue;
            this.lstRightItems.Appearance.Options.UseBorderColor = true;
            this.lstRightItems.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.lstRightItems.Location = new Point(2, 0);
            this.lstRightItems.LookAndFeel.SkinName = "FENROBEXDefault";
            this.lstRightItems.LookAndFeel.UseDefaultLookAndFeel = false;
            this.lstRightItems.Name = "lstRightItems";
            this.lstRightItems.SelectionMode = SelectionMode.MultiExtended;
            this.lstRightItems.Size = new Size(181, 418);
            this.lstRightItems.SortOrder = SortOrder.Ascending;
            this.lstRightItems.TabIndex = 3;
            // 
            // ucMultiItemSelector
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ucMultiItemSelector";
            this.Size = new Size(414, 446);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.pnlFillLeft.ResumeLayout(false);
            ((ISupportInitialize)(this.lstLeftItems)).EndInit();
            this.pnlFillRight.ResumeLayout(false);
            ((ISupportInitialize)(this.lstRightItems)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Tells AddItemsToList which list box to fill from which backing list.
        /// </summary>
        private enum SelectedList
        {
            LeftList,
            RightList
        }        

        /// <summary>
        /// Backing lists that mirror the two list boxes; the button handlers update them alongside
        /// the boxes.
        /// </summary>
        private List<string> _LeftItems;
        private List<string> _RightItems;
        /// <summary>
        /// Null until OnLoad creates it, so PopulateDictionary needs the control to have loaded
        /// first.
        /// </summary>
        private Dictionary<string, string> _ItemsKeys;
        private bool _AutomaticallyRefreshLeftList;
        private bool _AutomaticallyRefreshRightList;

        /// <summary>
        /// Holds the position of the last left-button press in the left list, or null after a press
        /// with any other button.
        /// </summary>
        private Point? _LastMouseDown = null;
        
        #endregion

        #region Public properties

        [Category("Behavior"), Description("The text that appears on top of the left listview.")]
        public string LabelLeftSide
        {
            get { return lblLeftSide.Text; }
            set { lblLeftSide.Text = value; }
        }

        [Category("Behavior"), Description("The text that appears on top of the right listview.")]
        public string LabelRightSide
        {
            get { return lblRightSide.Text; }
            set { lblRightSide.Text = value; }
        }

        [Category("Behavior"), Description("Whether or not the left list allows multi columns.")]
        public bool LeftListViewMultiColumn
        {
            get { return lstLeftItems.MultiColumn; }
            set { lstLeftItems.MultiColumn = value; }
        }

        [Category("Behavior"), Description("Whether or not the right list allows multi columns.")]
        public bool RightListViewStyle
        {
            get { return lstRightItems.MultiColumn; }
            set { lstRightItems.MultiColumn = value; }
        }

        [Category("Behavior"), Description("The selection mode of the right list.")]
        public SelectionMode RightSelectionMode
        {
            get { return lstRightItems.SelectionMode; }
            set { lstRightItems.SelectionMode = value; }
        }

        [Category("Behavior"), Description("The selection mode of the left list.")]
        public SelectionMode LeftSelectionMode
        {
            get { return lstLeftItems.SelectionMode; }
            set { lstLeftItems.SelectionMode = value; }
        }

        [Category("Behavior"), Description("Whether or not the left list should be refreshed.")]
        public bool AutomaticallyRefreshLeftList
        {
            get { return _AutomaticallyRefreshLeftList; }
            set { _AutomaticallyRefreshLeftList = value; }
        }

        [Category("Behavior"), Description("Whether or not the right list should be refreshed.")]
        public bool AutomaticallyRefreshRightList
        {
            get { return _AutomaticallyRefreshRightList; }
            set { _AutomaticallyRefreshRightList = value; }
        }

        /// <summary>
        /// Setting a non-null list appends its strings to the left box without clearing what is
        /// already shown; call ClearLeftList first to replace the contents.
        /// </summary>
        public List<string> LeftItems
        {
            get { return _LeftItems; }
            set
            {
                _LeftItems = value;
                if (_LeftItems != null)
                    AddItemsToList(SelectedList.LeftList);

                NotifyRefreshButtons();
            }
        }

        public List<string> RightItems
        {
            get { return _RightItems; }
            set
            {
                _RightItems = value;
                if (RightItems != null)
                    AddItemsToList(SelectedList.RightList);

                NotifyRefreshButtons();
            }
        }

        /// <summary>
        /// Read-only from outside; entries come only from PopulateDictionary.
        /// </summary>
        public Dictionary<string, string> ItemsKeys { get { return _ItemsKeys; } }    

        #endregion

        #region Constructors

        public ucMultiItemSelector()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Both lists are kept by reference, so moves made through the buttons also change the
        /// caller's lists.
        /// </summary>
        public ucMultiItemSelector(List<string> AvailItems, List<string> RightItems)
        {
            InitializeComponent();
            _LeftItems = AvailItems;
            _RightItems = RightItems;

            AddItemsToList(SelectedList.LeftList);
            AddItemsToList(SelectedList.RightList);
            // Enables each button only if its source list has items; for example, an empty
            // RightItems disables <<.
            SetButtons();
        }

        #endregion

        #region Public Methods

        public void ClearLists() 
        { 
            lstLeftItems.Items.Clear();
            lstRightItems.Items.Clear();
        }
        
        public void ClearLeftList() { lstLeftItems.Items.Clear(); }
        
        public void ClearRightList() { lstRightItems.Items.Clear(); }

        #endregion

        #region Protected methods

        /// <summary>
        /// Replaces null lists with empty ones and disables a button whose source list is empty. It
        /// then subscribes the handler that turns later refresh requests into SetButtons calls.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            if (_LeftItems == null)
                _LeftItems = new List<string>();

            if (_RightItems == null)
                _RightItems = new List<string>();

            if (_RightItems.Count == 0)
                cmdRemove.Enabled = false;

            if (_LeftItems.Count == 0)
                cmdAdd.Enabled = false;

            _ItemsKeys = new Dictionary<string, string>();
            eRefreshButtons += new RefreshButtons__delegate(ucMultiItemSelector_eRefreshButtons);
        }        

        #endregion

        #region Multi-Treading-Safe

        /// <summary>
        /// Runs SetButtons__thread on the UI thread: Invoke when called from another thread,
        /// directly otherwise.
        /// </summary>
        void SetButtons() { if (this.InvokeRequired) { Invoke(new SetButtons__delegate(SetButtons__thread)); } else SetButtons__thread(); }
        private delegate void SetButtons__delegate();
        void SetButtons__thread() 
        {
            if (_RightItems.Count == 0)
                cmdRemove.Enabled = false;
            else
                cmdRemove.Enabled = true;

            if (_LeftItems.Count == 0)
                cmdAdd.Enabled = false;
            else
                cmdAdd.Enabled = true;
        }

        /// <summary>
        /// Same UI-thread pattern as SetButtons. The helper adds every string of the chosen backing
        /// list to its box and clears nothing.
        /// </summary>
        void AddItemsToList(SelectedList list) { if (this.InvokeRequired) { Invoke(new AddItemsToLeftList__delegate(AddItemsToLeftList__thread), list); } else AddItemsToLeftList__thread(list); }
        private delegate void AddItemsToLeftList__delegate(SelectedList list);
        void AddItemsToLeftList__thread(SelectedList list) 
        {
            if (list == SelectedList.LeftList)
            {
                foreach (string s in _LeftItems)
                    lstLeftItems.Items.Add(s);
            }
            else
            {
                foreach (string s in _RightItems)
                    lstRightItems.Items.Add(s);
            }
        }        

        #endregion

        #region Public_functions

        /// <summary>
        /// Copies each pair into ItemsKeys; Dictionary.Add throws if a key is already present, so
        /// filling twice with the same keys fails.
        /// </summary>
        public void PopulateDictionary(Dictionary<string, string> Values) 
        {
            foreach (KeyValuePair<string, string> entry in Values)
                _ItemsKeys.Add(entry.Key, entry.Value);
        }

        #endregion

        #region Private

        void ucMultiItemSelector_eRefreshButtons()
        {
            SetButtons();
        }

        /// <summary>
        /// Moves every selected left entry to the right box and list. The moved strings are
        /// collected first so that removal from the left box happens only after the enumeration of
        /// SelectedItems has finished. Removing inside that loop would change the selection being
        /// enumerated.
        /// </summary>
        private void cmdAdd_Click(object sender, System.EventArgs e)
        {
            List<string> listitems = new List<string>();

            foreach (string s in lstLeftItems.SelectedItems)
            {
                lstRightItems.Items.Add(s); 
                _RightItems.Add(s);
                listitems.Add(s);
            }

            foreach (string s in listitems) 
            { 
                lstLeftItems.Items.Remove(s); 
                // List.Remove drops only the first matching string, so if a name appears twice in
                // the left list, one copy remains after moving it once.
                _LeftItems.Remove(s); 
            }

            // Re-evaluates both buttons; for example, after moving the last left item, >> becomes
            // disabled and << enabled.
            NotifyRefreshButtons();
        }

        /// <summary>
        /// Mirror of cmdAdd_Click, moving the selected right entries back to the left.
        /// </summary>
        private void cmdRemove_Click(object sender, System.EventArgs e)
        {
            List<string> listitems = new List<string>();

            foreach (string s in lstRightItems.SelectedItems)
            { 
                lstLeftItems.Items.Add(s); 
                _LeftItems.Add(s);
                listitems.Add(s);
            }

            foreach (string s in listitems) 
            { 
                lstRightItems.Items.Remove(s);
                _RightItems.Remove(s); 
            }

            NotifyRefreshButtons();
        }
        #endregion

        #region delegate construct

        private delegate void RefreshButtons__delegate();

        /// <summary>
        /// Custom accessors store handlers in cb so that NotifyRefreshButtons can raise them.
        /// </summary>
        private event RefreshButtons__delegate eRefreshButtons
        {
            add { cb += value; }
            remove { cb -= value; }
        }

        /// <summary>
        /// Does nothing while no handler is attached, which is the case before OnLoad.
        /// </summary>
        private void NotifyRefreshButtons() { if (cb != null) cb(); }

        private RefreshButtons__delegate cb;

        #endregion

        #region mouse_events_left

        private void lstLeftItems_DragLeave(object sender, System.EventArgs e)
        {
            
        }

        /// <summary>
        /// Only a left-button press records a position; any other button resets it.
        /// </summary>
        private void lstLeftItems_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                _LastMouseDown = e.Location;
            else
                _LastMouseDown = null;
        }

        private void lstLeftItems_MouseMove(object sender, MouseEventArgs e)
        {

        }
        #endregion
    }
}
