using System;
using System.Collections.Generic;

namespace FENROBEX.AddOn.HostView.Tasks
{
    /// <summary>
    /// Represents Task Output
    /// </summary>
    public interface IOutput
    {
        /// <summary>
        /// Full path to Output file
        /// </summary>
        string FullPath { get; }

        /// <summary>
        /// Output type which was initiates by theDevelopr of the task
        /// </summary>
        string OutputType { get;}

        /// <summary>
        /// Related Components to the task output
        /// </summary>
        IEnumerable<Guid> RelatedComponents { get; }
    }
}
