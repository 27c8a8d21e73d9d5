// Written from their callers (the template wizard, the energy job wizard, ucTemplatePageParametersSelection, ucMainTreeList's security
// synchronisation; the original definitions are not in the sources). Each of these is passed where the site or
// manager call takes its timeout in seconds, so each stands for such a timeout.
namespace FENROBEX.Client.Winform.Utils
{
    public enum GUCommandID
    {
        GU_EVENTTEMPLATES_INIT = 15,
        GU_ADD_EVENTTEMPLATE = 15
    }

    public static class TemplateType
    {
        public const int PowerQuality = 15;
    }

    public static class ClientMessageType
    {
        public const int AddJob = 15;
    }

    public enum ManagerOperations
    {
        SyncSecurityClient = 15
    }
}
