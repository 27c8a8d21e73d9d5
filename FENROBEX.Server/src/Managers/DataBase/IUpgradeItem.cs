using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.Managers.DataBase.Enums;
namespace FENROBEX.Server.Managers.DataBase
{
    /// <summary>
    /// Each item covers a single step from FromVersion to ToVersion, for one DatabaseScriptType
    /// group.
    /// </summary>
    public interface IUpgradeItem
    {
        /// <summary>
        /// Info about from which version to which version this IUpgradeTask item works.
        /// </summary>
        string FromVersion { get; }
        string ToVersion { get; }
        /// <summary>
        /// The script group this item belongs to: Component, Server or Common.
        /// </summary>
        DatabaseScriptType DBScriptType { get; }
        /// <summary>
        /// Works on a IUpgradeItem task. This task is called once from a IUpgradeItem's IUpgradeTask library.
        /// </summary>
        void DoUpgrade(DataAgent dataAgent);
    }
}
