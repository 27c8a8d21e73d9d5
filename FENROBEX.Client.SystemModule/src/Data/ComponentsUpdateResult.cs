/*
 * Carries the result of a component update for one server: the Guids and status models of updated,
 * added and deleted components, their configurations, the server configuration and key, a status,
 * and flags for replace, server change and full clean-up.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Data.Common;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.Data
{
    public class ComponentsUpdateResult
    {
        public IEnumerable<ComponentStatusModel> Updated { get; set; }
        public IEnumerable<Guid> Deleted { get; set; }
        public IEnumerable<ComponentStatusModel> Added { get; set; }
        public IServerConfigurationDataSource ServerConfiguration { get; set; }
        public PQZStatus Status;
        public bool Replace { get; set; }
        public bool IsServerChanged;
        public IEnumerable<ComponentConfigurationContainer> Configurations;
        public ServerCompositeKey ServerKey;
        /// <summary>
        /// Only code in this assembly can set this flag; other callers can only read it.
        /// </summary>
        public bool CleanUpAll { get; internal set; }
    }
}
