/*
 * Holds one PQDIF export result whose type and related component are fixed by the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportPQDIFTask.Data
{
    public class PQDIFOutput : IOutput
    {
        public string OutputFullName { get; set; }
        public string OutputType { get; set; }
        public Stream OutputStream { get; set; }

        public IEnumerable<Guid> RelatedComponents { get; set; }

        public PQDIFOutput(Guid comp)
        {
            // Starts with exactly one component, though the setter lets the whole sequence be
            // replaced later.
            RelatedComponents = new List<Guid> { comp };
            OutputType = "PQDIF";
        }
    }
}
