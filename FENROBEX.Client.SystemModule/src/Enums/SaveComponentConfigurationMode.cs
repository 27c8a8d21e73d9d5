/*
 * Assigns the explicit numbers 0 to 2 to three configuration save modes.
 */
namespace FENROBEX.Client.SystemModule.Enums
{
    public enum SaveComponentConfigurationMode
    {
        UnitConfiguration = 0,
        PQConfiguration = 1,
        CommonConfiguration = 2,
    }
}
