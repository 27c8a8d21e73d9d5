using FENROBEX.Common.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.DataFetcher;
using System;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// this class abstracts all ’local’ component related actions.
    /// </summary>
    public abstract partial class FENROBEXLocalComponentDAL : DAL.PQSDAL, IDisposable
    {
    }
}
