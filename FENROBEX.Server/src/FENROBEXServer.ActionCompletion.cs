namespace FENROBEX.Server
{
    using FENROBEX.DBFramework;
    using FENROBEX.Logger;
    using FENROBEX.SolsaVel;
    using FENROBEX.Server.Common;
    using FENROBEX.Server.Common.Configuration;


    public partial class FENROBEXServer
    {
    }
}
