/*
 * Describes one produced output tied to a single component: the constructor makes
 * RelatedComponents a one-element list holding that Guid and sets OutputType to "Comtrade",
 * leaving name, stream and path type for the caller to fill in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Data.Tasks.Enums;

namespace FENROBEX.Tasks.ExportComtradeTask.Data
{
    public class ComtradeOutput : IOutput
    {
        public string OutputFullName { get; set; }
        public string OutputType { get; set; }
        public Stream OutputStream { get; set; }
        public IEnumerable<Guid> RelatedComponents { get; set; }
        public TaskOutputPathTypeEnum TaskOutputPathType { get; set; }

        public ComtradeOutput(Guid comp)
        {
            RelatedComponents = new List<Guid> { comp };
            OutputType = "Comtrade";
        }
    }
}
