namespace FENROBEX.Mobile.Data
{
    /// <summary>
    /// The event class numbers of the device event families the app filters and draws: each family is an
    /// inclusive range of class values, from its first member to its _Double member (the event filter asks for
    /// min..max), and the members between are the classes the app treats on their own.
    /// </summary>
    public enum EventClassEnum : ushort
    {
        EventsEmergency = 20000,
        EventsEmergency_V3 = 20001,
        EventsEmergency_Volatge_V3 = 20002,
        EventsEmergency_Current_V3 = 20003,
        EventsEmergency_Current_V1_OnlyTrippingEmergency = 20004,
        EventsEmergency_Double = 20999,
        EventsSag_Swell = 21000,
        EventsSag_SwellV1 = 21001,
        EventsSag_Swell_Double = 21999,
        EventsOther = 22000,
        Eventsv1_Harmonics = 22001,
        Eventsv2_Harmonics = 22002,
        EventsPLT_V1 = 22003,
        EventsOther_Double = 22999,
        EventsAlerts_V3 = 28000
    }
}
