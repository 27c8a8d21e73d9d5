/*
 * Describes one Excel output. Both constructors set OutputType to "Excel" and differ only in
 * whether RelatedComponents starts with one given component ID or starts empty. OutputFullName and
 * OutputStream stay null until a caller sets them.
 */
using FENROBEX.AddOn.Views.Tasks;
using System;
using System.Collections.Generic;
using System.IO;

namespace FENROBEX.Tasks.ExportExcelTask.Data
{
    public class ExcelOutput : IOutput
    {
        public string OutputFullName { get; set; }

        public string OutputType { get; set; }

        public Stream OutputStream { get; set; }

        public IEnumerable<Guid> RelatedComponents { get; set; }

        public ExcelOutput(Guid comp)
        {
            RelatedComponents = new List<Guid> { comp };
            OutputType = "Excel";
        }

        public ExcelOutput()
        {
            RelatedComponents = new List<Guid>();
            OutputType = "Excel";
        }
    }
}
