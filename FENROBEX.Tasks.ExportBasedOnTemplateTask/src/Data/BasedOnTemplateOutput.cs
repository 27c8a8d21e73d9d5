/*
 * Carries one task output: its type, name and stream, plus the component IDs it relates to. One
 * constructor links the output to a single component; the other leaves it linked to none.
 */
using FENROBEX.AddOn.Views.Tasks;
using System;
using System.Collections.Generic;
using System.IO;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Data
{
    public class BasedOnTemplateOutput : IOutput
    {
        public string OutputFullName { get; set; }
        public string OutputType { get; set; }
        public Stream OutputStream { get; set; }
        public IEnumerable<Guid> RelatedComponents { get; set; }

        /// <summary>
        /// OutputFullName and OutputStream stay null after either constructor until a caller sets
        /// them.
        /// </summary>
        public BasedOnTemplateOutput(Guid comp, string outputType)
        {
            this.RelatedComponents = new List<Guid>() { comp };
            this.OutputType = outputType;
        }

        /// <summary>
        /// The component list is empty here, not null, so callers can enumerate it without
        /// checking.
        /// </summary>
        public BasedOnTemplateOutput(string outputType)
        {
            this.RelatedComponents = new List<Guid>();
            this.OutputType = outputType;
        }
    }
}
