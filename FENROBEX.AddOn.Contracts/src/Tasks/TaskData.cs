using System;

namespace FENROBEX.AddOn.Contracts.Tasks
{
    /// <summary>
    /// A task's state as it crosses the pipeline; the state code by its name, since the host view's and the
    /// add-in view's TaskStateCode lists differ in members and order.
    /// </summary>
    [Serializable]
    public sealed class TaskStateData
    {
        public string StateCode { get; set; }

        public string Description { get; set; }

        public double Progress { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public Guid TaskID { get; set; }

        public string AdditionalData { get; set; }

        public string SMSNotificationMessage { get; set; }

        public string EmailNotificationMessage { get; set; }
    }

    /// <summary>An output of a task as it crosses the pipeline.</summary>
    [Serializable]
    public sealed class OutputData
    {
        public string FullPath { get; set; }

        public string OutputType { get; set; }

        public Guid[] RelatedComponents { get; set; }
    }
}
