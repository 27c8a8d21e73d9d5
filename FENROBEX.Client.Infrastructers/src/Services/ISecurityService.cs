/*
 * Contract that extends IUISecurityProvider with permission and license checks, mostly per server
 * identified by a ServerCompositeKey. It answers whether components can be added, deleted or
 * written, whether users and tags can be managed, which features and databases are allowed, and
 * whether the license or maintenance has expired.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Security;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common.Values;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Services
{
    public interface ISecurityService : IUISecurityProvider
    {
        object GetUserPermissions(string userName, Guid serverGuid);
        bool IsComponentWritable(ServerCompositeKey server, Guid componentID);
        /// <summary>
        /// Overload that checks a whole set of component IDs at once instead of a single one.
        /// </summary>
        bool IsComponentWritable(ServerCompositeKey serverKey, IEnumerable<Guid> iEnumerable);
        /// <summary>
        /// The result is nullable, so callers must handle a third state besides true and false.
        /// </summary>
        bool? IsAdmin(ServerCompositeKey serverKey);
        bool CanAddComponents(ServerCompositeKey serverKey);
        bool IsTagValueWritable(ServerCompositeKey serverCompositeKey, ConfigurationParameterBase configurationParameterBase, BaseValue baseValue);
        bool IsUserManagementAllowed(ServerCompositeKey serverCompositeKey);
        bool IsSupportAutorization(ServerCompositeKey serverKey);
        bool IsScatterChartSupported();
        bool IsPhasorChartSupported();
        bool OnlySQLLITEAllowed(ServerCompositeKey serverKey);
        bool DoesSupportDataAqiusition(ServerCompositeKey serverKey);
        /// <summary>
        /// The only member here that returns a count; like the chart checks, it takes no server
        /// key.
        /// </summary>
        int GetMaxNumOfAllowedComponentsInInvestigation();
        bool CanDeleteComponents(ServerCompositeKey parentServerKey);
        bool CanShowGeoCoordinates(ServerCompositeKey serverKey);
        bool IsMaintenanceExpired(ServerCompositeKey serverCompositeKey);
        bool CanAddExistingComponents(ServerCompositeKey serverKey);
        bool IsLicenseExpired(ServerCompositeKey serverKey);
    }
}
