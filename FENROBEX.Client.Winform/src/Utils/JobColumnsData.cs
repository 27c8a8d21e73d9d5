/*
 * Keeps per-job values (triggered event count, associated job and progress) that are pushed in
 * from a background update collection, and returns the display text for tree list cells. Values
 * are matched by variable name. The job status column is handed to the JobRecord's own status
 * formatting.
 */
using System;

using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.Utils
{
    public partial class JobColumnsData
    {
        public JobColumnsData()
        {

        }

        /// <summary>
        /// Starts at 0, so the cell shows "0" before any update arrives; a NaN value is shown as
        /// "###".
        /// </summary>
        private double _TriggeredEventCount = 0;
        private string _AssociatedJob;
        private double _Progress;



        public void SetComponentStatus(ComponentDataBgWorker.VariableUpdateCollection updateCollection, out double maxBranchUpdateTimeStamp, out bool isStandardValuesUpdated)
        {
            // Both out values are only given these defaults and are never changed in this method.
            isStandardValuesUpdated = false;
            maxBranchUpdateTimeStamp = double.MinValue;

            object val = null;
            foreach (ComponentDataBgWorker.VariableUpdate varUpdate in updateCollection)
            {
                varUpdate.Variable.TryGetValue(out val);

                // Variables with other names are ignored. A null value becomes 0 for the numeric
                // fields and an empty string for the associated job.
                switch (varUpdate.Variable.VariableID.Name)
                {
                    case "TriggeredEventCount":
                        _TriggeredEventCount = Convert.ToDouble(val);
                        break;

                    case "AssociatedJob":
                        _AssociatedJob = Convert.ToString(val);
                        break;

                    case "Progress":
                        _Progress = Convert.ToDouble(val);
                        break;

                }
            }
        }

        public object GetDataForCell(Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders Column, out double ProgressVal, out string RealValue, out bool bCritical, JobRecord jobData, out bool blockKey)
        {
            // These defaults are what callers get for any column that has no case below. Such
            // columns return "###".
            blockKey = true;
            ProgressVal = double.NaN;
            RealValue = "###";
            bCritical = false;

            switch (Column)
            {
                case Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders.EventTriggerCount:
                    if( double.IsNaN(_TriggeredEventCount))
                    {
                        RealValue = "###";
                    }
                    else
                    {
                        RealValue = _TriggeredEventCount.ToString ();
                    }
                    break;

                case Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders.JobAssociateJob:
                    RealValue = _AssociatedJob;
                    break;

                case Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnHeaders.JobStatus:
                    // The job status column is handed to the JobRecord, which fills ProgressVal
                    // and RealValue itself, so jobData must not be null for this column.
                    return jobData.GetComponentStatuseForCell (Column, out ProgressVal, out RealValue);

            }
            return RealValue;
        }
    }
}
