/*
 * Keeps a live set of record-type keys that tracks the check boxes. OnLoad seeds the set from
 * whichever boxes are already checked, and each box's CheckedChanged handler adds or removes its
 * key through ModifySelection. Callers read the result through RecordTypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace FENROBEX.PQZIP.Viewer
{
    public partial class ucFindDuplicateRecordsSelection : UserControl
    {

        /// <summary>
        /// Holds one fixed key string per checked box. A key is present exactly while its box is
        /// checked, once OnLoad has run.
        /// </summary>
        private HashSet<string> _RecordTypes;

        /// <summary>
        /// Returns the set itself, not a copy, so a caller holding it sees later check-box changes.
        /// </summary>
        public HashSet<string> RecordTypes
        {
            get { return _RecordTypes; }
        }


        public ucFindDuplicateRecordsSelection()
        {
            InitializeComponent();

            // The set is created after InitializeComponent. This works because the designer sets
            // Binary Record's initial check before wiring its handler, so no handler fires while
            // the set is still null.
            _RecordTypes = new HashSet<string>();

        }


        /// <summary>
        /// Needed because initial check states set by the designer do not raise CheckedChanged.
        /// Without this pass, Binary Record, which is checked by default, would be missing from the
        /// set until the user toggled it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (chkFileHeader.Checked)
                ModifySelection("FileHeaderRecord", true);
            if (chkInfoRecord.Checked)
                ModifySelection("DeviceInfoRecord", true);
            if (chkBinaryRecord.Checked)
                ModifySelection("BinaryRecord", true);
            if (chkEnergyRecord.Checked)
                ModifySelection("EnergyRecord", true);
            if (chkComplianceRecord.Checked)
                ModifySelection("ComplianceRecord", true);
            if (chkFlickeringRecord.Checked)
                ModifySelection("FlickeringRecord", true);
            if (chkTemperatureRecord.Checked)
                ModifySelection("TemperatureRecord", true);
            if (chkSysEvents.Checked)
                ModifySelection("SysEventRecord", true);
            if (chkPQEvent.Checked)
                ModifySelection("PQEventRecord", true);
        }


        /// <summary>
        /// Adding a key that is already present leaves the set unchanged, and removing an absent
        /// key does nothing. This lets OnLoad and the handlers apply the same key twice safely.
        /// </summary>
        private void ModifySelection(string selection,bool add)
        {
            if (add)
            {
                if (!_RecordTypes.Contains(selection))
                    _RecordTypes.Add(selection);
            }
            
            else 
            {
                _RecordTypes.Remove(selection);
            }
            
        }


        #region Manage the record types
        /// <summary>
        /// Each handler in this region sends the box's new state to ModifySelection. The key
        /// strings here must match the ones in OnLoad, or a default-checked box and its toggles
        /// would update different entries.
        /// </summary>
        private void chkFileHeader_CheckedChanged(object sender, EventArgs e)
        {
            if (chkFileHeader.Checked)
                ModifySelection("FileHeaderRecord", true);
            else
                ModifySelection("FileHeaderRecord", false);
        }

        private void chkInfoRecord_CheckedChanged(object sender, EventArgs e)
        {
            if (chkInfoRecord.Checked)
                ModifySelection("DeviceInfoRecord", true);
            else
                ModifySelection("DeviceInfoRecord", false);
        }

        private void chkBinaryRecord_CheckedChanged(object sender, EventArgs e)
        {
            if (chkBinaryRecord.Checked)
                ModifySelection("BinaryRecord", true);
            else
                ModifySelection("BinaryRecord", false);
        }

        private void chkEnergyRecord_CheckedChanged(object sender, EventArgs e)
        {
            if (chkEnergyRecord.Checked)
                ModifySelection("EnergyRecord", true);
            else
                ModifySelection("EnergyRecord", false);
        }

        private void chkComplianceRecord_CheckedChanged(object sender, EventArgs e)
        {
            if (chkComplianceRecord.Checked)
                ModifySelection("ComplianceRecord", true);
            else
                ModifySelection("ComplianceRecord", false);
        }

        private void chkFlickeringRecord_CheckedChanged(object sender, EventArgs e)
        {
            if (chkFlickeringRecord.Checked)
                ModifySelection("FlickeringRecord", true);
            else
                ModifySelection("FlickeringRecord", false);
        }

        private void chkTemperatureRecord_CheckedChanged(object sender, EventArgs e)
        {
            if (chkTemperatureRecord.Checked)
                ModifySelection("TemperatureRecord", true);
            else
                ModifySelection("TemperatureRecord", false);
        }

        private void chkSysEvents_CheckedChanged(object sender, EventArgs e)
        {
            if (chkSysEvents.Checked)
                ModifySelection("SysEventRecord", true);
            else
                ModifySelection("SysEventRecord", false);
        }

        private void chkPQEvent_CheckedChanged(object sender, EventArgs e)
        {
            if (chkPQEvent.Checked)
                ModifySelection("PQEventRecord", true);
            else
                ModifySelection("PQEventRecord", false);
        }
        #endregion










    }
}
