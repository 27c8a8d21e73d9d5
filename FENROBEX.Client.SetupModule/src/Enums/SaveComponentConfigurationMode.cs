/*
 * Declares three modes for saving component configuration: unit, PQ, or common.
 */
namespace FENROBEX.Client.SetupModule.Enums
{
    public enum SaveComponentConfigurationMode
    {
        UnitConfiguration,
        PQConfiguration,
        CommonConfiguration
    }
}
