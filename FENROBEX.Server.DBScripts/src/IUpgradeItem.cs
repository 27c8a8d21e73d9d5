/*
 * Declares what an upgrade step must supply: the version it starts from, the version it ends at,
 * the database kind it targets, and the action that applies it.
 */
using FENROBEX.DBFramework;

namespace FENROBEX.Server.DBScripts
{
    public interface IUpgradeItem
    {
        string FromVersion { get; }
        string ToVersion { get; }
        DatabaseType DBType { get; }
        void DoUpgrade(DataAgent dataAgent);
    }

    public enum DatabaseType
    {
        NodeDB = 1,
        SiteDB = 2,
        ServerDB = 3,
        CommonDB = 4,
    }
}
