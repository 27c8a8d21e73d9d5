/*
 * Event arguments carrying a progress value and a status. The parameterless form leaves both at
 * their default values.
 */
using FENROBEX.Data.Common;
using System;

namespace FENROBEX.Mobile.Data
{
    public class ProgressInfo:EventArgs
    {
        public float Progress { get; private set; }
        public PQZStatus Status { get; private set; }
        public ProgressInfo()
        {
        }
        public ProgressInfo(float progress,PQZStatus status) {
            this.Progress = progress;
            this.Status = status;
        }
    }
}
