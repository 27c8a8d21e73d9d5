/*
 * Four string constants, an intent filter code, two action names and a service name, kept together
 * so every user reads the same text.
 */
namespace FENROBEX.Mobile.Core.Services
{
    public static class ServerConsts
    {
        public const string INTENT_FILTER_CODE = "FENROBEX.UpdateService";

        public const string UPDATE_COMPONENTS_ACTION = "ComponentsUpdateArrived";
        public const string NEW_EVENTS_ARRIVED_ACTION = "NewEventsArrived";

        public const string FENROBEX_SERVICE_NAME = "FENROBEX.Service";
    }
}
