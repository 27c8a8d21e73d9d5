/*
 * Keeps the node configuration panel's measurement and database-retention checkboxes consistent
 * with each other and reports user edits. The CheckStateChanged handlers cascade: a parent box
 * (Class A, inter-harmonics, statistics, the two database limits) enables or clears its dependent
 * controls. The CheckedChanged and ValueChanged handlers pass a field key and its label to
 * SetFieldChanged, but only while IsLoadingData is false, so values filled in programmatically
 * during loading are not reported as edits. The file also tracks the selected tab, shows dialogs
 * on the control's own thread, and disposes designer components.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

using DevExpress.Skins;
using DevExpress.LookAndFeel;
using FENROBEX.Common;

namespace FENROBEX.Client.Winform.UIElements.Node
{
    public partial class ucNodeConfig : ucComponentConfigBase
    {
        #region 
        /// <summary>
        /// Master switch for the Class A group. Clearing a child box here raises that child's
        /// CheckedChanged handler below, so outside loading each cleared option is also reported
        /// through SetFieldChanged.
        /// </summary>
        private void chkClassA_CheckStateChanged(object sender, EventArgs e)
        {
            // Checked only re-enables the children and leaves their values as they were.
            // chkInterHarmonicsAngle is not enabled here; chkInterHarmonics_CheckStateChanged
            // controls it.
            if (chkClassA.CheckState == CheckState.Checked)
            {
                chkNoneStandardParameters.Enabled = true;
                chkCurrent.Enabled = true;
                chkInterHarmonics.Enabled = true;
                chkHarmonicsClassA.Enabled = true;
                chkThreeSecondsAgg.Enabled = true;
                chkTenMinutesAgg.Enabled = true;
                chkClassAFundamentalOnly.Enabled = true;
                chkClassAHarmonicsOnly.Enabled = true;
                chkClassAFundamentalAndHarmonics.Enabled = true;
            }

            else if (chkClassA.CheckState == CheckState.Indeterminate)
            {
                // The indeterminate branch disables and clears the same ten children as the
                // unchecked branch. It differs only in skipping the DisableChkBoxGrayState calls.
                chkNoneStandardParameters.Enabled = false;
                chkNoneStandardParameters.Checked = false;
                chkCurrent.Enabled = false;
                chkCurrent.Checked = false;
                chkInterHarmonics.Enabled = false;
                chkInterHarmonics.Checked = false;
                chkHarmonicsClassA.Enabled = false;
                chkHarmonicsClassA.Checked = false;
                chkThreeSecondsAgg.Enabled = false;
                chkThreeSecondsAgg.Checked = false;
                chkTenMinutesAgg.Enabled = false;
                chkTenMinutesAgg.Checked = false;
                chkClassAFundamentalOnly.Enabled = false;
                chkClassAFundamentalOnly.Checked = false;
                chkClassAHarmonicsOnly.Enabled = false;
                chkClassAHarmonicsOnly.Checked = false;
                chkClassAFundamentalAndHarmonics.Enabled = false;
                chkClassAFundamentalAndHarmonics.Checked = false;
                chkInterHarmonicsAngle.Enabled = false;
                chkInterHarmonicsAngle.Checked = false;


            }
            else
            {
                chkNoneStandardParameters.Enabled = false;
                chkNoneStandardParameters.Checked = false;
                chkCurrent.Enabled = false;
                chkCurrent.Checked = false;
                chkInterHarmonics.Enabled = false;
                chkInterHarmonics.Checked = false;
                chkHarmonicsClassA.Enabled = false;
                chkHarmonicsClassA.Checked = false;
                chkThreeSecondsAgg.Enabled = false;
                chkThreeSecondsAgg.Checked = false;
                chkTenMinutesAgg.Enabled = false;
                chkTenMinutesAgg.Checked = false;
                chkClassAFundamentalOnly.Enabled = false;
                chkClassAFundamentalOnly.Checked = false;
                chkClassAHarmonicsOnly.Enabled = false;
                chkClassAHarmonicsOnly.Checked = false;
                chkClassAFundamentalAndHarmonics.Enabled = false;
                chkClassAFundamentalAndHarmonics.Checked = false;
                chkInterHarmonicsAngle.Enabled = false;
                chkInterHarmonicsAngle.Checked = false;
                // Runs only in the unchecked branch, once every child has been cleared, and covers
                // the same ten children.
                this.DisableChkBoxGrayState(chkNoneStandardParameters);
                this.DisableChkBoxGrayState(chkCurrent);
                this.DisableChkBoxGrayState(chkInterHarmonics);
                this.DisableChkBoxGrayState(chkHarmonicsClassA);
                this.DisableChkBoxGrayState(chkThreeSecondsAgg);
                this.DisableChkBoxGrayState(chkTenMinutesAgg);
                this.DisableChkBoxGrayState(chkClassAFundamentalAndHarmonics);
                this.DisableChkBoxGrayState(chkClassAFundamentalOnly);
                this.DisableChkBoxGrayState(chkClassAHarmonicsOnly);
                this.DisableChkBoxGrayState(chkInterHarmonicsAngle);

            }
            // Runs after every branch. Once the user changes the box, clicks cycle only between
            // checked and unchecked, so the indeterminate branch above can be reached only if
            // AllowGrayed is set true elsewhere.
            chkClassA.Properties.AllowGrayed = false;
        }
        private void chkNoneStandardParams_CheckedChanged(object sender, EventArgs e)
        {




            // Skips the report while a configuration is being loaded. This guard, repeated in each
            // CheckedChanged and ValueChanged handler below, keeps programmatic fills from
            // appearing as user edits.
            if (IsLoadingData == true)
            {
                return;
            }
            // The string is the field key passed to SetFieldChanged, and the label is the control
            // tied to that key. Each handler pairs its own key with its own label.
            this.SetFieldChanged("NoneStandardParams", lblNoneStandardParams);
        }

        private void chkCurrent_CheckedChanged(object sender, EventArgs e)
        {

            if (IsLoadingData == true)
            {
                return;
            }
            this.SetFieldChanged("Current", lblCurrent);
         
        }

        private void chkInterHarmonics_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            this.SetFieldChanged("InterHarmonics", lblInterHarmonics);
           
        }

        private void chkInterHarmonicsAngle_CheckedChanged(object sender, EventArgs e)
        {

            if (IsLoadingData == true)
            {
                return;
            }
            this.SetFieldChanged("InterHarmonicsAngle", lblInterHarmonicsAngle);

        }

        private void chkHarmonics_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            // The key "Harmonics" is paired with the Class A harmonics label, not a label named
            // after the key.
            this.SetFieldChanged("Harmonics", lblHarmonicsClassA);
        }

        /// <summary>
        /// The CheckStateChanged handlers that only call DisableChkBoxGrayState run on every state
        /// change of their box, including the clear done by a parent handler.
        /// </summary>
        private void chkHarmonics_CheckStateChanged(object sender, EventArgs e)
        {
            this.DisableChkBoxGrayState(chkHarmonicsClassA);
        }

        private void chkThreeSecondsAgg_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            this.SetFieldChanged("ThreeSecondsAgg", lblThreeSecondsAgg);
        }

        private void chkTenMinutesAgg_CheckedChanged(object sender, EventArgs e)
        {


            if (IsLoadingData == true)
            {
                return;
            }
            this.SetFieldChanged("TenMinutesAgg", lblTenMinutesAgg);
        }

        private void chkThreeSecondsAgg_CheckStateChanged(object sender, EventArgs e)
        {
            this.DisableChkBoxGrayState(chkThreeSecondsAgg);
        }

        private void chkTenMinutesAgg_CheckStateChanged(object sender, EventArgs e)
        {
            this.DisableChkBoxGrayState(chkTenMinutesAgg);
        }

        private void chkCurrent_CheckStateChanged(object sender, EventArgs e)
        {
            this.DisableChkBoxGrayState(chkCurrent);
        }

        private void chkNoneStandardParameters_CheckStateChanged(object sender, EventArgs e)
        {
            this.DisableChkBoxGrayState(chkNoneStandardParameters);
        }

        /// <summary>
        /// Second-level dependency inside the Class A group: the angle option is usable only while
        /// inter-harmonics is checked. Clearing the angle box here raises
        /// chkInterHarmonicsAngle_CheckedChanged, which reports the change outside loading.
        /// </summary>
        private void chkInterHarmonics_CheckStateChanged(object sender, EventArgs e)
        {
            if (chkInterHarmonics.Checked)
            {
                chkInterHarmonicsAngle.Enabled = true;

            }
            else if (chkInterHarmonics.CheckState == CheckState.Indeterminate)
            {
                chkInterHarmonicsAngle.Enabled = false;
                chkInterHarmonicsAngle.Checked = false;
            }
            else
            {
                chkInterHarmonicsAngle.Enabled = false;
                chkInterHarmonicsAngle.Checked = false;
                this.DisableChkBoxGrayState(chkInterHarmonicsAngle);
              

            }
            // As with Class A, grayed is disabled after the first state change, so the
            // indeterminate branch is reached only while AllowGrayed is still true.
            chkInterHarmonics.Properties.AllowGrayed = false;
        }

        private void chkInterHarmonicsAngle_CheckStateChanged(object sender, EventArgs e)
        {
            this.DisableChkBoxGrayState(chkInterHarmonicsAngle);
        }
        private void chkClassAFundamentalAndHarmonics_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            // Field keys do not always match control names. This one puts "Harmonics" before
            // "Fundamental".
            this.SetFieldChanged("ClassAHarmonicsAndFundamental", lblClassAFundamentalAndHarmonics);
        }

        private void chkClassAHarmonicsOnly_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            this.SetFieldChanged("ClassAHarmonicsOnly", lblClassAHarmonicsOnly);
        }

        private void chkClassAFundamentalOnly_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            this.SetFieldChanged("ClassAFundamentalOnly", lblClassAFundamentalOnly);
        }



        private void chkClassAFundamentalAndHarmonics_CheckStateChanged(object sender, EventArgs e)
        {
            this.DisableChkBoxGrayState(chkClassAFundamentalAndHarmonics);
        }

        private void chkClassAHarmonicsOnly_CheckStateChanged(object sender, EventArgs e)
        {
            this.DisableChkBoxGrayState(chkClassAHarmonicsOnly);
        }

        private void chkClassAFundamentalOnly_CheckStateChanged(object sender, EventArgs e)
        {


            this.DisableChkBoxGrayState(chkClassAFundamentalOnly);
        }

        private void chkEnableStatistics_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            this.SetFieldChanged("EnableStatistics", lblEnableStatistics);
        }

        /// <summary>
        /// Frequency CBC depends on statistics: checking only enables it, while indeterminate or
        /// unchecked disables and clears it. Only unchecked also calls DisableChkBoxGrayState on
        /// it.
        /// </summary>
        private void chkEnableStatistics_CheckStateChanged(object sender, EventArgs e)
        {
            if (chkEnableStatistics.Checked)
            {
                chkFrequencyCBC.Enabled = true;

            }
            else if (chkEnableStatistics.CheckState == CheckState.Indeterminate)
            {
                chkFrequencyCBC.Enabled = false;
                chkFrequencyCBC.Checked = false;
            }
            else
            {
                chkFrequencyCBC.Enabled = false;
                chkFrequencyCBC.Checked = false;
                this.DisableChkBoxGrayState(chkFrequencyCBC);
              

            }
            // Same one-time grayed cutoff as the other parent boxes.
            chkEnableStatistics.Properties.AllowGrayed = false;
        }

        private void chkFrequencyCBC_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            this.SetFieldChanged("FrequencyCBC", lblFrequencyCBC);
        }

        private void chkFrequencyCBC_CheckStateChanged(object sender, EventArgs e)
        {
            this.DisableChkBoxGrayState(chkFrequencyCBC);
        }
        #endregion

        private void chkLimitDataSizeInDatabase_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            this.SetFieldChanged("LimitDataSizeInDatabase", lblLimitDataSizeInDatabase);
        }

        private void txtDataMaxSizeInDatabase_ValueChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            // The size value reports under its own key but shares the label of the size-limit
            // checkbox.
            this.SetFieldChanged("DataMaxSizeInDatabase", lblLimitDataSizeInDatabase);
        }
        private void chkLimitDataTimeInDatabase_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            this.SetFieldChanged("LimitDataTimeInDatabase", lblLimitDataTimeInDatabase);
        }
       
        private void txtDataMaxTimeInDatabase_ValueChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            // Likewise the time value shares the label of the time-limit checkbox.
            this.SetFieldChanged("DataMaxTimeInDatabase", lblLimitDataTimeInDatabase);
        }
        /// <summary>
        /// Only toggles whether the size input can be edited. Unlike the checkbox groups above, the
        /// input keeps its value when disabled and is not reset. Indeterminate counts as not
        /// Checked, so it disables the input too.
        /// </summary>
        private void chkLimitDataSizeInDatabase_CheckStateChanged(object sender, EventArgs e)
        {
            if (chkLimitDataSizeInDatabase.Checked)
            {
                txtDataMaxSizeInDatabase.Enabled = true;

            }
            else 
            {
                txtDataMaxSizeInDatabase.Enabled = false;
            }
        }

        /// <summary>
        /// Same rule for the time input: enabled only while the time-limit box is checked, and its
        /// value is kept when disabled.
        /// </summary>
        private void chkLimitDataTimeInDatabase_CheckStateChanged(object sender, EventArgs e)
        {
            if (chkLimitDataTimeInDatabase.Checked)
            {
                txtDataMaxTimeInDatabase.Enabled = true;

            }
            else 
            {
                txtDataMaxTimeInDatabase.Enabled = false;
            }
        }
        private void chkAllowTruncateDataAutomatically_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoadingData == true)
            {
                return;
            }
            this.SetFieldChanged("AllowTruncateDataAutomatically", lblAllowTruncateDataAutomatically);
        }

        /// <summary>
        /// Stores the page name before notifying, so code that reacts to the notification and reads
        /// _SelectedTab sees the new page.
        /// </summary>
        private void xtraTabControl1_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            _SelectedTab = this.xtraTabControl1.SelectedTabPage.Name;

            NotifySelectedTabChanged(this.xtraTabControl1.SelectedTabPage.Name);
        }

        /// <summary>
        /// Signature used to marshal ShowDialog__thread through Control.Invoke.
        /// </summary>
        private delegate void ShowDialog__delegate(Form child, Form parent);
        /// <summary>
        /// Open a Dialog.
        /// </summary>
        /// <param name="child">the child Form.</param>
        /// <param name="parent">the parent Form.</param>
        private void ShowDialog(Form child, Form parent)
        {
            // When called from a worker thread, Invoke runs the dialog on the thread that owns
            // this control and blocks the caller until the modal dialog closes. The return
            // prevents the dialog from opening a second time.
            if (this.InvokeRequired)
            {
                this.Invoke(new ShowDialog__delegate(ShowDialog__thread), new object[] { child, parent });
                return;
            }
            ShowDialog__thread(child, parent);
        }
        /// <summary>
        /// Open a Dialog.
        /// </summary>
        /// <param name="child">the child Form.</param>
        /// <param name="parent">the parent Form.</param>
        private void ShowDialog__thread(Form child, Form parent)
        {
            // Modal call with parent as owner: it returns only after the child form is closed.
            child.ShowDialog(parent);
        }
        /// <summary>
        /// Follows the usual Windows Forms pattern. Designer-created components are released only
        /// on an explicit dispose, not during finalization, and then base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
