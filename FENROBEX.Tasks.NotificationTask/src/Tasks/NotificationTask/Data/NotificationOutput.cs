/*
 * Describes one notification output linked to a single component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.NotificationTask.Data
{
    public class NotificationOutput : IOutput
    {
        public string OutputFullName { get; set; }

        public string OutputType { get; set; }

        public Stream OutputStream { get; set; }
        public IEnumerable<Guid> RelatedComponents { get; set; }
        /// <summary>
        /// Only the related component and the output type are set here; OutputFullName and
        /// OutputStream stay null until the caller assigns them.
        /// </summary>
        public NotificationOutput(Guid comp)
        {
            RelatedComponents = new List<Guid>() { comp };
            OutputType = "Notification";
        }
    }
}
