/*
 * Holds one component's row as public fields filled in by the component reader, plus a
 * name-to-value parameter map that each instance starts with empty; DataSourceType gives the
 * numeric codes for the data source column.
 */
using System.Collections.Generic;

using FENROBEX.Server.Common;
using SolsaVel = FENROBEX.Server.Common.SolsaVel;

namespace FENROBEX.Server.DAL.DalComponents.Interfaces
{
    public class ComponentRecord
    {
        public string PhysicalName;
        public DataSourceType DataSource;
        public SolsaVel.SolsaVelType ComponentType;
        public string Path;
        public string ConnectionString;
        /// <summary>
        /// Only a getter is exposed, so callers can change the map's entries but cannot replace the
        /// map.
        /// </summary>
        private Dictionary<string, string> _Parameters;

        public ComponentRecord()
        {
            this._Parameters = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Parameters { get { return this._Parameters; } }

        #region Nested Types
        public enum DataSourceType
        {
            Unknown = -1,
            SqlServer = 0,
            Oracle = 1,
            VistaDB = 2,
            // Names the server and other parts use.
            Empty = 3,
            OleDB = 4,
            ODBC = 5
        }
        #endregion
    }
}
