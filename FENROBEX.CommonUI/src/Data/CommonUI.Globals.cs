/*
 * Numeric bounds for event identifier ranges by category. The device and server debug ranges lie
 * inside the system range, whose end equals the server debug end at 28999. The PQ, IO and custom
 * ranges follow in ascending order without overlapping.
 */
namespace FENROBEX.CommonUI.Data
{
    public static class CommonUIGlobals
    {
        public const int SYSTEM_EVENT_START_RANGE = 0;
        public const int SYSTEM_EVENT_START_RANGE_OF_DEVICE_DEBUG_EVENTS = 22999;
        public const int SYSTEM_EVENT_END_RANGE_OF_DEVICE_DEBUG_EVENTS = 23999;

        public const int SYSTEM_EVENT_START_RANGE_OF_SERVER_DEBUG_EVENTS = 27999;
        public const int SYSTEM_EVENT_END_RANGE_OF_SERVER_DEBUG_EVENTS = 28999;

        public const int SYSTEM_EVENT_END_RANGE = 28999;

        public const int PQ_EVENT_START_RANGE = 30000;
        public const int PQ_EVENT_END_RANGE = 30999;

        public const int IO_EVENT_START_RANGE = 31000;
        public const int IO_EVENT_END_RANGE = 32999;

        public const int CUSTOM_START_RANGE = 40000;
        public const int CUSTOM_END_RANGE = 42000;
    }
}
