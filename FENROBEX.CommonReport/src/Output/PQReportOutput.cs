/*
 * Describes one report output by full name and type, tied to a single component id; it carries no
 * stream, so reading OutputStream throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.CommonReport.Output
{
    public class PQReportOutput : IOutput
    {
        public string OutputFullName { get; set; }
        public string OutputType { get; private set; }
        public Stream OutputStream { get { throw new NotImplementedException(); } }
        public IEnumerable<Guid> RelatedComponents { get; private set; }

        public PQReportOutput(Guid comp, string outputFullName, string outputType)
        {
            OutputFullName = outputFullName;
            OutputType = outputType;

            // The related-components list holds just the one Guid given here.
            RelatedComponents = new List<Guid>(){comp};
        }
    }
}
