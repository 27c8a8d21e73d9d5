/*
 * Declares the data-access contract for component records: listing every record, fetching one,
 * inserting, deleting, and changing a record's connection string or status, each addressed by
 * PhysicalName.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common;
using SolsaVel = FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Logger;
using FENROBEX.Server.DAL.DalComponents.Interfaces;
using FENROBEX.DBFramework;
using FENROBEX.Server.DAL.DalComponents.Shared;

namespace FENROBEX.Server.DAL.DalComponents.Interfaces
{
    /// <summary>
    /// Component records are keyed by PhysicalName.
    /// </summary>
    public interface IComponents
    {
        ICollection<ComponentRecord> GetComponents();
        ComponentRecord GetComponentData(string PhysicalName);
        /// <summary>
        /// The type parameter comes from SolsaVel, which the alias maps to the
        /// FENROBEX.Server.Common namespace.
        /// </summary>
        void InsertComponent(string PhysicalName, string BaseDirectory, DataSourceType DataSourceType, SolsaVel.SolsaVelType type, string ConnectionString);
        void DeleteComponent(string PhysicalName);
        /// <summary>
        /// Changes one field of the record named by PhysicalName.
        /// </summary>
        void UpdateComponentConnectionString(string PhysicalName, string NewConnectionString);
        void UpdateComponentStatus(string PhysicalName, SolsaVel.SolsaVelStatus Status);
    }
}
