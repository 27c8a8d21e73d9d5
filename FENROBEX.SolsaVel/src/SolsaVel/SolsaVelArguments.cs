/*
 * Plain settings holder for starting a SolsaVel component: names, data root, database connection
 * and version, all set directly by callers.
 */
using System;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Common;

namespace FENROBEX.SolsaVel {
    /// <summary>
    /// Start-up settings for a SolsaVel component.
    /// </summary>
    public class SolsaVelArguments {

     
        public string PhysicalName;
        public string DataRootDirectory;
        public string DatabaseConnectionString;
        public DataSourceType DatabaseSourceType;
        public Version Version;
        public SolsaVelArguments() {
            // Every other field keeps its default, usually null, until a caller sets it.
            DatabaseSourceType = DataSourceType.Unknown;
        }
    }
}
