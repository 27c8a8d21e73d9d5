/*
 * Console message severity from Debug (1) to Fatal (5); a larger value means more severe.
 */
namespace FENROBEX.Server.Common.Data.Event
{
    public enum ConsoleLevelType
    {
        Debug = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        Fatal = 5
    }
}
