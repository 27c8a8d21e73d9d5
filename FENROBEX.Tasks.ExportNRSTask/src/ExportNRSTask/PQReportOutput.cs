/*
 * Describes one produced report output by full name and type. RelatedComponents is a one-element
 * list holding the component Guid passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportNRSTask
{
    internal class PQReportOutput : IOutput
    {
        public string OutputFullName { get; private set; }
        public string OutputType { get; private set; }
        public Stream OutputStream { get { throw new NotImplementedException(); } }
        public IEnumerable<Guid> RelatedComponents { get; private set; }

        public PQReportOutput(Guid comp, string outputFullName, string outputType)
        {
            OutputFullName = outputFullName;
            OutputType = outputType;
            RelatedComponents = new List<Guid>{comp};
        }
    }
}
