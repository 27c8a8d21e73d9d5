/*
 * Script kind reported by IUpgradeItem.DBScriptType; numbering starts at one.
 */
namespace FENROBEX.Server.Managers.DataBase.Enums
{
    public enum DatabaseScriptType
    {
        Component = 1,
        Server = 2,
        Common = 3
    }
}
