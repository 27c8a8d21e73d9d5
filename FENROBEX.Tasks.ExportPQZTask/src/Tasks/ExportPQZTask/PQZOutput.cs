/*
 * Describes one PQZ output tied to a single component. Its type label is set to PQZ at
 * construction, while its name and stream are left for the caller to fill in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportPQZTask {
    class PQZOutput : IOutput {
        public string OutputFullName {
            get;
            set;
        }

        public string OutputType {
            get;
            set;
        }

        public Stream OutputStream {
            get;
            set;
        }

        public IEnumerable<Guid> RelatedComponents {
            get;
            set;
        }

        public PQZOutput( Guid comp ) {
            // The list starts with exactly one entry, and the setter can replace it.
            RelatedComponents = new List<Guid> { comp };
            OutputType = "PQZ";
        }
    }
}
