namespace FENROBEX.Server
{
    using FENROBEX.DBFramework;
    using FENROBEX.Logger;
    using FENROBEX.SolsaVel;
    using FENROBEX.Server.Common;
    using FENROBEX.Server.Common.Configuration;

    using FENROBEX.Server.DAL.DalComponents.Server;

    public partial class FENROBEXServer
    {
    }
}
