using FENROBEX.Common.Data;
using FENROBEX.Data.ConfigurationInfo;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.DataInfo;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Conditions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.TelroLor;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataManagersForFENROBEX.ModbusRequestManager;
using FENROBEX.Server.Events;
using FENROBEX.Server.Events.EventConditions;
using FENROBEX.Server.Expressions;
using FENROBEX.Server.Factory;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.Helpers;
using FENROBEX.Server.Managers.Model;
using FENROBEX.Server.Managers.StandardMeasurement;
using FENROBEX.Server.Managers.StatisticalMeasurements;
using System;
using FENROBEX.Server.Managers.ConfigurationManager;
using FENROBEX.Server.Managers.Events.EventAggregationBySnippets;
using FENROBEX.Server.Managers.GroupManagers;
using FENROBEX.Server.Managers.ModbusManager;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// this class abstracts all ’local’ component related actions.
    /// </summary>
    public abstract partial class FENROBEXLocalComponentDAL : DAL.PQSDAL, IDisposable
    {
    }
}
