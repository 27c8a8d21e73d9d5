namespace FENROBEX.Common.Data.Event
{
    /// <summary>Enumeration of all available event types</summary>
    public enum EventType
    {
        /// <summary>
        /// The members after G4K_SYSTEM are numbered implicitly from 1 to 7, and reordering them
        /// changes the stored values.
        /// </summary>
        G4K_SYSTEM = 0,
        G4K_PQ,
        User,
        Initialization,
        MeteringEnergy,
        MeteringFlickering,
        MeteringTemperature,
        MeteringCompliance
    }
}
