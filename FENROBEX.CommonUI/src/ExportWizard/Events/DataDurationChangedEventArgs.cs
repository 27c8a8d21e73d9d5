/*
 * Carries the next execution time, the shift before it, the data duration with its unit, and the
 * wait for data in hours from the interval view model to the chart behavior. The behavior stores
 * these values and redraws its timeline from them.
 */
using System;
using FENROBEX.Data.Tasks.Enums;

namespace FENROBEX.CommonUI.ExportWizard.Events
{
    public class DataDurationChangedEventArgs : EventArgs
    {
        public DateTime NextExeTime { get; set; }

        public double ShiftFromExecution { get; set; }

        public double DataDurationAccordingToDataLengthType { get; set; }

        public DataDurationLength DataLengthType { get; set; }

        public double WaitForDataInHours { get; set; }

        public DataDurationChangedEventArgs(DateTime nextExeTime, double shiftFromExecution, double dataDurationAccordingToDataLengthType, DataDurationLength dataLengthType, double waitForDataInHours)
        {
            NextExeTime = nextExeTime;
            ShiftFromExecution = shiftFromExecution;
            DataDurationAccordingToDataLengthType = dataDurationAccordingToDataLengthType;
            DataLengthType = dataLengthType;
            WaitForDataInHours = waitForDataInHours;
        }
    }
}
