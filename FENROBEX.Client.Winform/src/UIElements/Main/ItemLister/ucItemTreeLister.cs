// Written from their callers (ucTemplateDefinition; the original controls are not in the sources): a titled
// list of items (key and text) with Add and Remove buttons; the event lister loads a component's events.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.ItemLister
{
    public class ucItemTreeLister : UserControl
    {
        private readonly Dictionary<string, string> _Items = new Dictionary<string, string>();
        private GroupControl grpTitle;
        private ListBox lstItems;
        private SimpleButton cmdAdd;
        private SimpleButton cmdRemove;

        public ucItemTreeLister()
        {
            grpTitle = new GroupControl();
            grpTitle.Dock = DockStyle.Fill;
            lstItems = new ListBox();
            lstItems.Dock = DockStyle.Fill;
            cmdAdd = new SimpleButton();
            cmdAdd.Dock = DockStyle.Bottom;
            cmdRemove = new SimpleButton();
            cmdRemove.Dock = DockStyle.Bottom;
            cmdRemove.Click += new EventHandler(cmdRemove_Click);
            grpTitle.Controls.Add(lstItems);
            grpTitle.Controls.Add(cmdAdd);
            grpTitle.Controls.Add(cmdRemove);
            Controls.Add(grpTitle);
        }

        /// <summary>The items by key, with the text shown for each.</summary>
        public Dictionary<string, string> Items { get { return _Items; } }

        public string TitleText { get { return grpTitle.Text; } set { grpTitle.Text = value; } }
        public string AddButtonText { get { return cmdAdd.Text; } set { cmdAdd.Text = value; } }
        public string RemoveButtonText { get { return cmdRemove.Text; } set { cmdRemove.Text = value; } }

        public bool MultiSelect
        {
            get { return lstItems.SelectionMode == SelectionMode.MultiExtended; }
            set { lstItems.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One; }
        }

        /// <summary>True once the user has removed an item since the list was loaded.</summary>
        public bool IsLocallyChanged { get; set; }

        /// <summary>Shows the items.</summary>
        public void LoadData()
        {
            lstItems.Items.Clear();
            foreach (KeyValuePair<string, string> item in _Items)
                lstItems.Items.Add(item.Value);
            IsLocallyChanged = false;
        }

        private void cmdRemove_Click(object sender, EventArgs e)
        {
            List<string> removed = new List<string>();
            foreach (object text in lstItems.SelectedItems)
                removed.Add((string)text);
            foreach (string text in removed)
            {
                foreach (KeyValuePair<string, string> item in new List<KeyValuePair<string, string>>(_Items))
                    if (item.Value == text) _Items.Remove(item.Key);
                lstItems.Items.Remove(text);
                IsLocallyChanged = true;
            }
        }
    }

    public class ucEventTreeLister : ucItemTreeLister
    {
        private SolsaVelRecord _Component;

        /// <summary>The component whose events the list holds.</summary>
        public SolsaVelRecord Component { get { return _Component; } }

        public void LoadData(SolsaVelRecord component)
        {
            _Component = component;
            LoadData();
        }
    }
}
