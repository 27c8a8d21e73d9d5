using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportIEEE519.Output
{
	internal class PQReportOutput : IOutput
	{
        /// <summary>
        /// Path to directory where output files are stored
        /// </summary>
        public string OutputFullName { get; private set; }

        /// <summary>
        /// Path for PQReport folder.
        /// </summary>
        public string OutputType { get; private set; }

        /// <summary>
        /// Output file stream
        /// </summary>
        public Stream OutputStream { get { throw new NotImplementedException(); } }

        /// <summary>
        /// Components that assigned to the task output (first element is a main component)
        /// </summary>
        public IEnumerable<Guid> RelatedComponents { get; private set; }

        public PQReportOutput(Guid comp, string outputFullName, string outputType)
		{
			OutputFullName = outputFullName;
			OutputType = outputType;
			// The given component is the single related component, and so it is also the main one.
			RelatedComponents = new List<Guid>() { comp };
		}
	}
}
