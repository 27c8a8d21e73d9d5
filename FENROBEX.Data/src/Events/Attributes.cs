/*
 * Eight names, EventsAndCustomEvents to NoEVents, numbered implicitly 0 to 7.
 */
namespace FENROBEX.Data.Events
{
    public enum Attributes
    {
      EventsAndCustomEvents,

        Events,

        Event,

        CustomEvents,

        CustomEvent,

        EventClass,

        EventConfigID,

      NoEVents,

    }
}
