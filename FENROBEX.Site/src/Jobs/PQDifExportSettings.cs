using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Node;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Server.Common.RequestResponse.Utils;
using FENROBEX.Site.Common.Configuration;

namespace FENROBEX.Site.Jobs
{
    /// <summary>
    /// Immutable description of one PQDIF export: the target file, whether to append to it, and the
    /// data source, which is either a graph response or an event.
    /// </summary>
    public class PQDifExportSettings
    {
        /// <summary>
        /// Node source 
        /// </summary>
        public readonly GraphResponse GraphResponse;

        /// <summary>
        /// Full path
        /// </summary>
        public readonly string FilePath;

        /// <summary>
        /// Writing PQDiff as event
        /// </summary>
        public readonly bool WriteAsEvent;

        /// <summary>
        /// Event
        /// </summary>
        public readonly EventBase Event;

        /// <summary>
        /// Export to PQDif, Appending to Existing file
        /// </summary>
        public readonly bool Append;

        /// <summary>
        /// PQView compatibility mode
        /// </summary>
        public readonly bool IsPQViewCompatibilityMode;

        /// <summary>
        /// Record file and source of data example Graph Response or Event
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="append"></param>
        /// <param name="response"></param>
        public PQDifExportSettings(string filePath, bool append, GraphResponse response, bool writeAsEvent, EventBase e, bool isPQViewCompatibilityMode)
        {
            // All fields are readonly, so a settings object cannot change after it is built. Event
            // is only meaningful when WriteAsEvent is true.
            this.GraphResponse = response;
            this.FilePath = filePath;
            this.WriteAsEvent = writeAsEvent;
            this.Event = e;
            this.Append = append;
            IsPQViewCompatibilityMode = isPQViewCompatibilityMode;
        }

        /// <summary>
        /// Graph-only export: WriteAsEvent is false and Event is null.
        /// </summary>
        public PQDifExportSettings(string filePath, bool append, GraphResponse response, bool isPQViewCompatibilityMode)
            : this(filePath, append, response, false, null, isPQViewCompatibilityMode)
        {
        }
    }
}
