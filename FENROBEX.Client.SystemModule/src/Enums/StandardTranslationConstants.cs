// Written for the build: the first commit uses these translation keys (by their names, through ToString) but holds
// no declaration of them. Only the keys its callers use.
namespace FENROBEX.Client.SystemModule
{
    public enum StandardTranslationConstants
    {
        Common_NotDefined,
        System_Units_DeletingData,
        System_Units_WaitForData,
        System_Units_Disabled
    }
}
