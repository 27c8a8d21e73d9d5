/*
 * A search-options panel where a radio group picks a whole-folder scan or selected files, and
 * check boxes build the set of record types read through SelectedRecordTypes. Every filter box
 * maps to Binaries or Events in one shared HashSet, so an Events entry stays while any event box
 * remains checked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace FENROBEX.PQZIP.Viewer
{
    public partial class ucFindPQZIPFiles : UserControl
    {
        public ucFindPQZIPFiles()
        {
            InitializeComponent();

            // Starts empty, so no record type is selected until a box is checked.
            _RecordTypes = new HashSet<RecordTypes>();
        }

        private void Filter_CheckedChanged(object sender, EventArgs e)
        {
            CheckEdit cb = sender as CheckEdit;
            RecordTypes? rt = null;

            // Matching is by control Name, so renaming a box in the designer must be mirrored
            // here.
            if (cb.Name == "chkBinaries")
                rt = RecordTypes.Binaries;
            else if (cb.Name == "chkSystemEvents")
                rt = RecordTypes.Events;
            else if (cb.Name == "chkPQEvents")
                rt = RecordTypes.Events;
            else if (cb.Name == "chkEnergy")
                rt = RecordTypes.Events;
            else if (cb.Name == "chkFlickering")
                rt = RecordTypes.Events;
            else if (cb.Name == "chkTemperature")
                rt = RecordTypes.Events;
            else if (cb.Name == "chkFlickeringAndTemperature")
                rt = RecordTypes.Events;
            else if (cb.Name == "chkCompliance")
                rt = RecordTypes.Events;

            // Example: with PQ Events and Energy checked, unchecking Energy keeps Events, because
            // AnyEventFilterChecked still sees PQ Events checked.
            if (cb.Checked)
                _RecordTypes.Add(rt.Value);
            else if (rt.Value != RecordTypes.Events || !AnyEventFilterChecked())
                _RecordTypes.Remove(rt.Value);
        }

        private bool AnyEventFilterChecked()
        {
            return chkSystemEvents.Checked || chkPQEvents.Checked || chkEnergy.Checked
                || chkFlickering.Checked || chkTemperature.Checked
                || chkFlickeringAndTemperature.Checked || chkCompliance.Checked;
        }

        private void chkRecursiveScan_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void rgSearchType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the whole-folder item; disabling the box leaves its Checked value
            // unchanged.
            if (rgSearchType.SelectedIndex == 0)
                chkRecursiveScan.Enabled = true;
            else
                chkRecursiveScan.Enabled = false;
        }
    }
}
