/*
 * Describes one CSV export result: its name, its type (fixed to "CSV" at construction), its data
 * stream, and the single component it belongs to.
 */
using FENROBEX.AddOn.Views.Tasks;
using System;
using System.Collections.Generic;
using System.IO;

namespace FENROBEX.Tasks.ExportCSVTask.Data
{
    public class CSVOutput : IOutput
    {
        public string OutputFullName { get; set; }
        public string OutputType { get; set; }
        public Stream OutputStream { get; set; }

        public CSVOutput(Guid comp)
        {
            RelatedComponents = new List<Guid> { comp };
            OutputType = "CSV";
        }
        public IEnumerable<Guid> RelatedComponents { get;  set; }
    }
}
